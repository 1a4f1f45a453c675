/*
 * Edits one joystick entry of the settings XML, or deletes it together with every input device
 * that refers to it. The constructor fills the form from the passed Joystick and keeps it, so each
 * handler can find the entry by its id attribute. Both saving handlers reload the file from
 * App.settings_file_path at click time, change the loaded document, save it back and close the
 * window. If the file is missing, they throw FileNotFoundException. Before anything is written,
 * the number passes three checks in turn: digits only, then not empty, then range.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Xml.Linq;
using NLog;
using Camera_Control_Common;
using Camera_Control.Input_Devices.Joysticks.Jostick_Keyboards;

namespace Camera_Control.Input_Devices.Joysticks
{
    /// <summary>
    /// Interaction logic for ModifyJoystick.xaml
    /// </summary>
    public partial class ModifyJoystick : Window
    {
        /// <summary>
        /// Assigned at the end of the constructor. The handlers use its Id to pick the XML entry
        /// and pass it on to the keys window.
        /// </summary>
        private Joystick joystick;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private ResourceManager resourceManager;

        public ModifyJoystick(Joystick joystick)
        {
            InitializeComponent();
            log.Info("User started to edit a joystick (ID: " + joystick.Id + ").");
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // For Number 5 the title is the localized StrModifyJoystick text followed by " #5".
            title.Content = resourceManager.GetString("StrModifyJoystick") + " #" + joystick.Number;
            JoystickName.Text = joystick.Name;
            JoystickNumber.Text = joystick.Number.ToString();
            JoystickGUID.Text = joystick.InstanceGuid;

            // Lists both fixed layouts and preselects the one whose Id equals the joystick's
            // ButtonsLayoutId. If no Id matches, nothing is preselected.
            foreach (JoystickButtonsLayout layout in JoystickButtonsLayout.GetButtonLayouts())
            {
                JoystickLayout.Items.Add(layout);
                if (layout.Id == joystick.ButtonsLayoutId)
                {
                    JoystickLayout.SelectedItem = layout;
                }
            }

            this.joystick = joystick;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The joystick won't be edited.");
            this.Close();
        }

        private void ButtonConfigureKeys_Click(object sender, RoutedEventArgs e)
        {
            // Show, not ShowDialog, so the keys window opens alongside this one and this one stays
            // usable.
            var keysWindow = new JoystickKeys(joystick);
            keysWindow.Show();
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User pressed the button to delete a joystick (ID: " + joystick.Id + ").");
            // The file is left untouched unless the user answers Yes.
            if (MessageBox.Show(resourceManager.GetString("StrDeleteJoystick"), resourceManager.GetString("StrDeleteJoystickTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                log.Info("User choose to delete the joystick.");
                if (File.Exists(App.settings_file_path))
                {
                    log.Info("Started deleting a joystick (ID: " + joystick.Id + ").");

                    var settingsDocument = XDocument.Load(App.settings_file_path);

                    // Only the first element with a matching id is removed. The break leaves the
                    // loop right after Remove, so the live Elements() sequence is not enumerated
                    // past the changed node.
                    foreach (XElement element in settingsDocument.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                    {
                        if (int.Parse(element.Attribute("id").Value) == joystick.Id)
                        {
                            element.Remove();
                            break;
                        }
                    }

                    // Remove every input device composed of the deleted joystick
                    var inputDevices = settingsDocument.Element("cameracontrolsettings").Element("inputDeviceSettings").Elements().ToList();
                    // The devices were copied with ToList first, so several of them can be removed
                    // in one pass without disturbing the enumeration.
                    foreach (XElement element in inputDevices)
                    {
                        // JoystickID is parsed as an int. A device element that lacks it or holds
                        // non-numeric text throws here, before anything is saved.
                        if (int.Parse(element.Element("JoystickID").Value) == joystick.Id)
                        {
                            element.Remove();
                        }
                    }

                    // Both removals happened only in memory. The file is written once, here, so an
                    // exception earlier leaves it as it was.
                    settingsDocument.Save(App.settings_file_path);
                    log.Info("User deleted a joystick (ID: " + joystick.Id + ") and all input devices that were composed of it.");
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
                log.Info("User choose not to delete the joystick.");
            }
        }

        private void ButtonModify_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                // The file is read again at click time rather than kept from the constructor, so
                // other entries saved since the window opened are preserved.
                var settingsDocument = XDocument.Load(App.settings_file_path);

                foreach (XElement element in settingsDocument.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                {
                    if (int.Parse(element.Attribute("id").Value) == joystick.Id)
                    {
                        // IsDigitsOnly accepts an empty string, which is why the emptiness check
                        // follows. A sign or a space fails here, as in "-3" or " 4".
                        if (IsDigitsOnly(JoystickNumber.Text))
                        {
                            if (JoystickNumber.Text != "")
                            {
                                long num = 0;
                                // Digits only means the value can never be negative. TryParse
                                // fails above long.MaxValue, for example on "9223372036854775808".
                                // The strict comparison also turns away exactly
                                // "9223372036854775807", and both cases lead to the too-big
                                // message.
                                if (long.TryParse(JoystickNumber.Text, out num) && long.Parse(JoystickNumber.Text) > long.MinValue && long.Parse(JoystickNumber.Text) < long.MaxValue)
                                {
                                    log.Info("Started writing the changes of a joystick (ID: " + joystick.Id + ").");

                                    element.Element("JoystickName").Value = JoystickName.Text;
                                    // The text is stored as typed, so leading zeros such as "007"
                                    // remain in the file.
                                    element.Element("JoystickNumber").Value = JoystickNumber.Text;
                                    // Files written before the layout existed have no JoystickButtonsLayoutId: SetElementValue adds it
                                    element.SetElementValue("JoystickButtonsLayoutId", ((JoystickButtonsLayout)JoystickLayout.SelectedItem).Id.ToString());

                                    settingsDocument.Save(App.settings_file_path);
                                    log.Info("User edited a joystick (ID: " + joystick.Id + ").");
                                    this.Close();
                                }
                                else
                                {
                                    log.Warn("User tried to edit a joystick providing a value to be assigned to joystick's number that is too big.");
                                    MessageBox.Show(resourceManager.GetString("StrJoystickNumberTooBig"), resourceManager.GetString("StrJoystickNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                log.Warn("User tried to edit a joystick not providing joystick's number.");
                                MessageBox.Show(resourceManager.GetString("StrJoystickNumberEmpty"), resourceManager.GetString("StrJoystickNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            log.Warn("User tried to edit a joystick providing joystick's number as a string not entirely made of digits.");
                            MessageBox.Show(resourceManager.GetString("StrJoystickNumberNotDigits"), resourceManager.GetString("StrJoystickNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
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
        /// Compares each char with the ASCII range '0' to '9' only, so other Unicode digits are
        /// rejected, while an empty string passes.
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
