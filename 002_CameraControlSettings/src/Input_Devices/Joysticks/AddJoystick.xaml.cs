using System;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Windows;
using System.Xml.Linq;
using NLog;
using Camera_Control_Common;

namespace Camera_Control.Input_Devices.Joysticks
{
    /// <summary>
    /// Interaction logic for AddJoystick.xaml
    /// </summary>
    public partial class AddJoystick : Window
    {
        ResourceManager resourceManager;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private string joystickGUID;

        private InputDevicesConfiguration idc;

        /// <summary>
        /// Instantiates a form to create a new joystick.
        /// </summary>
        /// <param name="joystickGUID">The instance GUID of the connected joystick, or "Virtual Device".</param>
        /// <param name="idc">The input devices' window, refreshed when this one closes.</param>
        public AddJoystick(string joystickGUID, InputDevicesConfiguration idc)
        {
            // Stored for the write in ButtonAdd_Click. This field differs only by letter case from
            // the JoystickGUID text box filled below.
            this.joystickGUID = joystickGUID;
            InitializeComponent();

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            this.JoystickGUID.Text = joystickGUID;

            foreach (JoystickButtonsLayout layout in JoystickButtonsLayout.GetButtonLayouts())
            {
                this.JoystickLayout.Items.Add(layout);
            }
            // The default layout (Id 0) comes first
            this.JoystickLayout.SelectedIndex = 0;

            this.idc = idc;

            // Closing fires on Cancel, after a successful add, and on any other close, so the
            // owner is refreshed in every case.
            Closing += ClosingRefresh;

            log.Info("User started to create a new joystick with instance GUID: " + joystickGUID);
        }

        /// <summary>
        /// Always refresh the informations when a window gets closed.
        /// </summary>
        private void ClosingRefresh(object sender, CancelEventArgs e)
        {
            // ButtonAdd_Click saves before it calls Close, so the owner re-reads a file that
            // already holds the new joystick.
            idc.readJoystickInformation();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The joystick won't be created.");
            this.Close();
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            XDocument xmlDoc;
            // The settings file must already exist. Otherwise the handler throws
            // FileNotFoundException and nothing is written.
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
            var joystickSettingsEl = cameracontrolsettingsEl.Element("joystickSettings"); //selects joystick settings

            int lastId = 0; //used to store the highest joystick id from the settings file

            //The new joystick takes the id after the highest one in the settings file.
            foreach (var jo in joystickSettingsEl.Elements())
            {
                // Every existing joystick needs a numeric "id" attribute, or Parse throws before
                // anything is added. With ids 1, 4 and 2 the new joystick gets 5; with none it
                // gets 1. Ids freed by deleted joysticks are not reused.
                lastId = Math.Max(lastId, Int32.Parse(jo.Attribute("id").Value));
            }

            // IsDigitsOnly accepts the empty string, so the empty case is tested separately
            // inside. Signs and spaces are rejected here.
            if (IsDigitsOnly(this.JoystickNumber.Text))
            {
                if (this.JoystickNumber.Text != "") //joystick number given
                {
                    long p = 0;
                    // A digits-only value of 9223372036854775807 or more ends in the too-big
                    // message. Leading zeros pass, and "007" is stored exactly as typed.
                    if (Int64.TryParse(this.JoystickNumber.Text, out p) && Int64.Parse(this.JoystickNumber.Text) > long.MinValue && Int64.Parse(this.JoystickNumber.Text) < long.MaxValue)
                    {
                        log.Info("Started writing a new joystick (ID: " + (lastId + 1) + ").");

                        XElement joystick = new XElement("joystick");
                        joystick.Add(new XAttribute("id", (lastId + 1).ToString()));
                        joystick.Add(new XElement("JoystickName", this.JoystickName.Text));
                        joystick.Add(new XElement("JoystickNumber", this.JoystickNumber.Text));
                        joystick.Add(new XElement("JoystickGUID", joystickGUID));
                        // A layout must be selected, or the cast result is null and reading Id
                        // throws. The layout's Id is stored, not its position in the list.
                        joystick.Add(new XElement("JoystickButtonsLayoutId", ((JoystickButtonsLayout)this.JoystickLayout.SelectedItem).Id.ToString()));
                        // Written empty. AddActionToJoystickKey later adds one JoystickKey child
                        // here for each configured key.
                        joystick.Add(new XElement("JoystickKeyAssignment"));
                        joystickSettingsEl.Add(joystick);

                        // Save changes to the existing XML file.
                        xmlDoc.Save(App.settings_file_path);

                        log.Info("User created a new joystick (ID: " + (lastId + 1) + ").");
                        this.Close();
                    }
                    else
                    {
                        log.Warn("User tried to create a joystick providing a value to be assigned to joystick's number that is too big.");

                        MessageBox.Show(resourceManager.GetString("StrJoystickNumberTooBig"), resourceManager.GetString("StrJoystickNumberTooBigTitle"),
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    log.Warn("User tried to create a joystick not providing joystick's number.");

                    MessageBox.Show(resourceManager.GetString("StrJoystickNumberEmpty"), resourceManager.GetString("StrJoystickNumberEmptyTitle"),
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                log.Warn("User tried to create a joystick providing joystick's number as a string not entirely made of digits.");

                MessageBox.Show(resourceManager.GetString("StrJoystickNumberNotDigits"), resourceManager.GetString("StrJoystickNumberNotDigitsTitle"),
                                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Verify that a string is made only by digits
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            // Only the ASCII characters '0' to '9' pass. An empty string returns true because the
            // loop never runs.
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
    }
}
