/*
 * Edits or deletes one stored campad. The constructor shows the Campad's values in the form. Each
 * action then reloads the settings XML, finds the campadSettings element whose id attribute equals
 * campad.Id, changes it and saves the file. Deleting also removes every inputDeviceSettings entry
 * that refers to the campad. Key configuration opens a window chosen from the device ID and the
 * key count.
 */
using Camera_Control.Input_Devices.Campads.Campads_Keyboards;
using Camera_Control.Resources;
using Camera_Control_Common;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Xml.Linq;

namespace Camera_Control.Input_Devices.Campads
{
    /// <summary>
    /// Interaction logic for ModifyCampad.xaml
    /// </summary>
    public partial class ModifyCampad : Window
    {
        private Campad campad;
        private readonly static NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
        private System.Resources.ResourceManager resourceManager;

        public ModifyCampad(Campad campad)
        {
            InitializeComponent();
            log.Info("User started to edit a campad (ID: " + campad.Id + ").");
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            title.Content = resourceManager.GetString("StrModifyCampad") + " #" + campad.Number;
            CampadName.Text = campad.Name;
            CampadNumber.Text = campad.Number.ToString();
            CampadDeviceID.Text = campad.DeviceID;

            // Only 24 and 48 keys preselect an entry; any other count leaves the combo box's
            // default selection.
            if (campad.KeysNumber == 24)
            {
                CampadKeysNumber.SelectedIndex = 0;
            }
            else if (campad.KeysNumber == 48)
            {
                CampadKeysNumber.SelectedIndex = 1;
            }

            // Kept for the handlers: its Id finds the XML element, and its DeviceID and KeysNumber
            // pick the key window.
            this.campad = campad;
        }

        private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The campad won't be edited.");
            this.Close();
        }

        private void ButtonConfigureKeys_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Checked first: IO-Warrior IDs built in CampadDiscover contain "IO-Warrior", and
            // these use IOWarriorKeyboard whatever the key count. Other devices with neither 24
            // nor 48 keys open no window.
            if (campad.DeviceID.Contains("IO-Warrior"))
            {
                var advKeysWindow = new IOWarriorKeyboard(campad);
                advKeysWindow.Show();
                return;
            }
            else if (campad.KeysNumber == 24)
            {
                var advKeysWindow = new ControlPad24(campad);
                advKeysWindow.Show();
                return;
            }
            else if (campad.KeysNumber == 48)
            {
                var advKeysWindow = new ControlPad48(campad);
                advKeysWindow.Show();
                return;
            }
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User pressed the button to delete a campad (ID: " + campad.Id + ").");
            if (System.Windows.MessageBox.Show(resourceManager.GetString("StrDeleteCampad"), resourceManager.GetString("StrDeleteCampadTitle"), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning)
    == MessageBoxResult.Yes)
            {
                log.Info("User choose to delete the campad.");
                // The file is reloaded here, so changes saved elsewhere since this window opened
                // are kept; a missing file is logged and thrown.
                if (File.Exists(App.settings_file_path))
                {
                    var settingsDocument = XDocument.Load(App.settings_file_path);

                    // Removes only the first element with this id; the break follows Remove at
                    // once, so the live enumeration is not advanced afterwards.
                    foreach (XElement element in settingsDocument.Element("cameracontrolsettings").Element("campadSettings").Elements())
                    {
                        if (int.Parse(element.Attribute("id").Value) == campad.Id)
                        {
                            element.Remove();
                            break;
                        }
                    }

                    // ToList takes a snapshot because several entries may be removed: removing
                    // from the live Elements() sequence while enumerating it would skip the
                    // element after each removed one. int.Parse throws if a CampadID is not a
                    // number.
                    foreach (XElement element in settingsDocument.Element("cameracontrolsettings").Element("inputDeviceSettings").Elements().ToList())
                    {
                        if (int.Parse(element.Element("CampadID").Value) == campad.Id)
                        {
                            element.Remove();
                        }
                    }

                    // Saved once, after both removals, and only then does the window close.
                    settingsDocument.Save(App.settings_file_path);
                    log.Info("User deleted a campad (ID: " + campad.Id + ") and all input devices that were composed of it.");
                    this.Close();
                }
                else
                {
                    log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                }
            }
            else
            {
                log.Info("User choose not to delete the campad.");
            }
        }

        /// <summary>
        /// Validates the number before writing the name, number and key count into the matched
        /// element; the device ID shown is not written. The window closes only after a save, and
        /// each failed check shows a message and leaves the file as it was.
        /// </summary>
        private void ButtonModify_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                var settingsDocument = XDocument.Load(App.settings_file_path);

                foreach (XElement element in settingsDocument.Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    if (int.Parse(element.Attribute("id").Value) == campad.Id)
                    {
                        if (IsDigitsOnly(CampadNumber.Text))
                        {
                            // IsDigitsOnly returns true for an empty string, so emptiness needs
                            // its own check.
                            if (CampadNumber.Text != "")
                            {
                                long num = 0;
                                // TryParse fails when the digits overflow a long, so
                                // "99999999999999999999" gets the too-big message; the strict
                                // bounds also reject exactly 9223372036854775807.
                                if (long.TryParse(CampadNumber.Text, out num) && long.Parse(CampadNumber.Text) > long.MinValue && long.Parse(CampadNumber.Text) < long.MaxValue)
                                {
                                    element.Element("CampadName").Value = CampadName.Text;
                                    element.Element("CampadNumber").Value = CampadNumber.Text;
                                    // Stores the combo box's displayed text for the selected entry
                                    // as it reads.
                                    element.Element("CampadNumberOfKeys").Value = CampadKeysNumber.Text;

                                    settingsDocument.Save(App.settings_file_path);
                                    log.Info("User edited a campad (ID: " + campad.Id + ").");
                                    this.Close();
                                }
                                else
                                {
                                    log.Warn("User tried to edit a campad providing a value to be assigned to campad's number that is too big.");
                                    System.Windows.MessageBox.Show(resourceManager.GetString("StrCampadNumberTooBig"), resourceManager.GetString("StrCampadNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                log.Warn("User tried to edit a campad not providing campad's number.");
                                System.Windows.MessageBox.Show(resourceManager.GetString("StrCampadNumberEmpty"), resourceManager.GetString("StrCampadNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            log.Warn("User tried to edit a campad providing campad's number as a string not entirely made of digits.");
                            System.Windows.MessageBox.Show(resourceManager.GetString("StrCampadNumberNotDigits"), resourceManager.GetString("StrCampadNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Accepts only ASCII '0' to '9', so a sign, spaces or other Unicode digits fail; the empty
        /// string passes.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
    }
}
