/*
 * Edits or deletes one BoxTerminalMulti entry in the settings XML. The constructor fills the text
 * boxes from the BTM object it is given, not from the file. Modify reloads the file and finds the
 * BoxTerminalMultiSettings child whose id attribute equals BTM.Id. It then checks, in order, that
 * the number has only digits, that the IP is a valid IPv4 address, that the number is not empty
 * and that it parses as a long. Only then does it write four child elements, save and close.
 * Delete asks for confirmation, removes the matching element and saves. Configure keys opens
 * AddActionToBTM as a modal dialog.
 */
using Camera_Control.BQC_BTM.BoxTerminalMultis.BoxTerminalMultisActions;
using Camera_Control_Common;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows;
using System.IO;
using System.Globalization;
using System.Xml.Linq;

namespace Camera_Control.BQC_BTM.BoxTerminalMultis
{
    /// <summary>
    /// Interaction logic for ModifyBTM.xaml
    /// </summary>
    public partial class ModifyBTM : Window
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();
        private ResourceManager resourceManager;
        /// <summary>
        /// Gives the initial field values. Its Id, not its Number, is the key used to find the
        /// entry, so the number itself can be edited.
        /// </summary>
        private BoxTerminalMulti BTM;

        public ModifyBTM(BoxTerminalMulti BTM)
        {
            this.BTM = BTM;
            InitializeComponent();
            log.Info("User started to edit a BTM (ID: " + BTM.Id + ").");

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            title.Content = resourceManager.GetString("StrModifyBTM") + " #" + BTM.Number;
            // Appending "" turns the numeric Number into text for the TextBox.
            BTMNumber.Text = BTM.Number + "";
            BTMName.Text = BTM.Name;
            BTMDescription.Text = BTM.Description;
            BTMIPAddress.Text = BTM.IPAddress;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The BTM won't be edited.");
            Close();
        }

        private void ButtonModify_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                XDocument xdoc = XDocument.Load(App.settings_file_path);
                IEnumerable<XElement> settings = xdoc
                    .Element("cameracontrolsettings")
                    .Element("BoxTerminalMultiSettings")
                    .Elements();

                foreach (XElement setting in settings)
                {
                    if (int.Parse(setting.Attribute("id").Value) == BTM.Id)
                    {
                        // Because IsDigitsOnly("") is true, an empty number with a valid IP
                        // reaches the emptiness check. An empty number with an invalid IP shows
                        // the IP error first.
                        if (IsDigitsOnly(BTMNumber.Text))
                        {
                            if (ValidateIPv4(BTMIPAddress.Text))
                            {
                                if (BTMNumber.Text != "")
                                {
                                    long res;
                                    // TryParse fails for digit runs beyond the range of long, so
                                    // "9223372036854775808" leads to the too-big message.
                                    // "9223372036854775807" parses but fails the "< long.MaxValue"
                                    // test, so it also leads to that message.
                                    if (Int64.TryParse(BTMNumber.Text, out res) && long.Parse(BTMNumber.Text) > long.MinValue && long.Parse(BTMNumber.Text) < long.MaxValue)
                                    {
                                        setting.Element("BTMNumber").Value = BTMNumber.Text;
                                        // Name and description are written as typed, with no
                                        // checks, and either may be empty.
                                        setting.Element("BTMName").Value = BTMName.Text;
                                        setting.Element("BTMDescription").Value = BTMDescription.Text;
                                        setting.Element("BTMIPAddress").Value = BTMIPAddress.Text;

                                        xdoc.Save(App.settings_file_path);
                                        log.Info("User edited a BTM (ID: " + BTM.Id + ").");
                                        Close();
                                        // Leaves at the first entry whose id matches, so the loop
                                        // does not go on to later entries.
                                        return;
                                    }
                                    else
                                    {
                                        log.Warn("User tried to create a BTM providing a value to be assigned to BTM's number that is too big.");
                                        MessageBox.Show(resourceManager.GetString("StrBTMNumberTooBig"), resourceManager.GetString("StrBTMNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    log.Warn("User tried to create a BTM not providing BTM's number.");
                                    MessageBox.Show(resourceManager.GetString("StrBTMNumberEmpty"), resourceManager.GetString("StrBTMNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                log.Warn("User tried to create a BTM providing a wrong IP address.");
                                MessageBox.Show(resourceManager.GetString("StrBTMWrongIPAddress"), resourceManager.GetString("StrBTMWrongIPAddressTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            log.Warn("User tried to create a BTM providing BTM's number as a string not entirely made of digits.");
                            MessageBox.Show(resourceManager.GetString("StrBTMNumberNotDigits"), resourceManager.GetString("StrBTMNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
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

        private bool ValidateIPv4(string ipString)
        {
            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            // tempForParsing exists only as the required out target; the parsed values are thrown
            // away.
            return splitValues.All(r => byte.TryParse(r, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing));
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User pressed the button to delete a BTM (ID: " + BTM.Id + ").");
            // Only the Yes answer deletes. Any other result just logs and leaves the file as it
            // is.
            if (MessageBox.Show(resourceManager.GetString("StrDeleteBTM"), resourceManager.GetString("StrDeleteBTMTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                log.Info("User choose to delete the BTM.");
                if (File.Exists(App.settings_file_path))
                {
                    XDocument xdoc = XDocument.Load(App.settings_file_path);
                    IEnumerable<XElement> settings = xdoc
                        .Element("cameracontrolsettings")
                        .Element("BoxTerminalMultiSettings")
                        .Elements();

                    foreach (XElement setting in settings)
                    {
                        if (int.Parse(setting.Attribute("id").Value) == BTM.Id)
                        {
                            // Removes the whole entry with all its child elements, then stops at
                            // the first match.
                            setting.Remove();
                            break;
                        }
                    }
                    log.Info("User deleted a BTM (ID: " + BTM.Id + ") and all of its assignation in campads and joysticks' buttons.");
                    // Saving happens whether or not any element matched, and the window then
                    // closes.
                    xdoc.Save(App.settings_file_path);
                    Close();
                }
                else
                {
                    log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                }
            }
            else
            {
                log.Info("User choose not to delete the BTM.");
            }
        }

        /// <summary>
        /// Accepts only '0' to '9' and returns true for an empty string, which is why
        /// ButtonModify_Click checks emptiness separately.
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

        private void ButtonConfigureKeys_Click(object sender, RoutedEventArgs e)
        {
            AddActionToBTM configureKeyBTM = new AddActionToBTM(BTM);
            // ShowDialog blocks this window until the key editor is closed, unlike the non-modal
            // Show used by the BQ contact windows.
            configureKeyBTM.ShowDialog();
        }
    }
}
