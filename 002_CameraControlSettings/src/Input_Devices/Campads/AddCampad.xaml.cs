/*
 * Collects a new campad's name, number and key count in a dialog and appends them as a campad
 * entry to the XML settings file, with the device ID passed in by the caller. The Add handler
 * validates the campad number and key count and shows a localized error box for the first failed
 * check. Only if every check passes is the XML file rewritten and the window closed. Every close,
 * whether after saving, by Cancel or by the window frame, raises Closing, which makes the shared
 * InputDevicesConfiguration re-read its campad data.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using NLog;

namespace Camera_Control.Input_Devices.Campads
{
    /// <summary>
    /// Interaction logic for AddCampad.xaml
    /// </summary>
    public partial class AddCampad : Window
    {
        /// <summary>
        /// Supplies the localized titles and texts for the error message boxes.
        /// </summary>
        ResourceManager resourceManager;
        private static Logger log = LogManager.GetCurrentClassLogger();

        private string campadDeviceID;

        private InputDevicesConfiguration idc;

        public AddCampad(string campadDeviceID, InputDevicesConfiguration idc)
        {
            // The ID can be stored before InitializeComponent, but the CampadDeviceID text box
            // only exists after it, so the text is filled in afterwards.
            this.campadDeviceID = campadDeviceID;
            InitializeComponent();

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            this.CampadDeviceID.Text = campadDeviceID;

            this.idc = idc;

            // Hooking Closing here means the refresh below runs on every way the window can close,
            // not only after a successful add.
            Closing += ClosingRefresh;

            log.Info("User started to create a new campad with device ID: " + campadDeviceID);
        }

        /// <summary>
        /// Always refresh the informations when a window gets closed.
        /// </summary>
        private void ClosingRefresh(object sender, CancelEventArgs e)
        {
            // Re-reads the campad data through the caller's configuration object, so the caller
            // picks up a campad that was just written to the file.
            idc.readCampadInformation();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The campad won't be created.");
            this.Close();
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            XDocument xmlDoc;
            // The settings file must already exist; a missing file ends the add with a logged
            // error and an exception rather than creating a new file.
            if (File.Exists(App.settings_file_path))
            {
                xmlDoc = XDocument.Load(App.settings_file_path); //reads the config file
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            var cameracontrolsettingsEl = xmlDoc.Element("cameracontrolsettings"); //selects camera settings
            var campadSettingsEl = cameracontrolsettingsEl.Element("campadSettings"); //selects campad settings

            // Starting at 0 makes the first campad in an empty campadSettings element get id 1.
            int lastId = 0; //used to store the highest campad id from the settings file

            //The new campad takes the id after the highest one in the settings file.
            //Will never find any element the first time save.
            foreach (var ca in campadSettingsEl.Elements())
            {
                // Each child's id attribute must parse as an integer. For example, existing ids 1,
                // 3 and 7 leave lastId at 7, so the new campad gets id 8 even though 2 is free.
                lastId = Math.Max(lastId, Int32.Parse(ca.Attribute("id").Value));
            }

            // IsDigitsOnly accepts the empty string, so an empty number passes this check and is
            // caught by the separate empty test just inside.
            if (IsDigitsOnly(this.CampadNumber.Text))
            {
                if (this.CampadNumber.Text != "") //campad number given
                {
                    long p = 0;
                    // TryParse rejects digit strings that overflow a long, such as a twenty-digit
                    // number, which leads to the "too big" message. A value that parses is
                    // non-negative here because only digits are allowed.
                    if (Int64.TryParse(this.CampadNumber.Text, out p) && Int64.Parse(this.CampadNumber.Text) > long.MinValue && Int64.Parse(this.CampadNumber.Text) < long.MaxValue)
                    {
                        // The key count only has to be non-empty; its contents are written to the
                        // file as they are.
                        if (this.CampadKeysNumber.Text != null && this.CampadKeysNumber.Text != "")
                        {
                            XElement campad = new XElement("campad");
                            campad.Add(new XAttribute("id", (lastId + 1).ToString()));
                            campad.Add(new XElement("CampadName", this.CampadName.Text));
                            campad.Add(new XElement("CampadNumber", this.CampadNumber.Text));
                            campad.Add(new XElement("CampadDeviceID", this.CampadDeviceID.Text));
                            campad.Add(new XElement("CampadNumberOfKeys", this.CampadKeysNumber.Text));
                            // An empty key-assignment element is created so the new campad has a
                            // place for key actions.
                            campad.Add(new XElement("CampadKeyAssignment"));
                            // The new element is appended after the existing campads, and nothing
                            // is saved to disk until the Save call below.
                            campadSettingsEl.Add(campad);

                            // Save changes to the existing XML file.
                            xmlDoc.Save(App.settings_file_path);

                            log.Info("User created a new campad (ID: " + (lastId + 1) + ").");
                            this.Close();
                        }
                        else
                        {
                            log.Warn("User tried to create a campad without selecting campad's number of keys.");

                            MessageBox.Show(resourceManager.GetString("StrCampadNumberofKeysNotSelected"), resourceManager.GetString("StrCampadNumberofKeysNotSelectedTitle"),
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        log.Warn("User tried to create a campad providing a value to be assigned to campad's number that is too big.");

                        MessageBox.Show(resourceManager.GetString("StrCampadNumberTooBig"), resourceManager.GetString("StrCampadNumberTooBigTitle"),
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    log.Warn("User tried to create a campad not providing campad's number.");

                    MessageBox.Show(resourceManager.GetString("StrCampadNumberEmpty"), resourceManager.GetString("StrCampadNumberEmptyTitle"),
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                log.Warn("User tried to create a campad providing campad's number as a string not entirely made of digits.");

                MessageBox.Show(resourceManager.GetString("StrCampadNumberNotDigits"), resourceManager.GetString("StrCampadNumberNotDigitsTitle"),
                                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Verify that a string is made only by digits
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            // A character outside '0'..'9', including a sign, space or decimal point, returns
            // false at once. A string with no characters returns true.
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
    }
}
