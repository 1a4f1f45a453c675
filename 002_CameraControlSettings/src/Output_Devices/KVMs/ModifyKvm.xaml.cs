/*
 * Window that edits or deletes one KVM already stored in the XML settings file, identified by the
 * Id of the Kvm object passed to the constructor. The constructor copies that object's values into
 * the form. The modify handler finds the kvm element with the same id and applies the same
 * validation chain as the add window; when it passes, the handler overwrites the six child values,
 * saves and closes. The delete handler asks for confirmation, removes the kvm element, strips
 * every SELECT_KVM action pointing at its id from campad and joystick key assignments, then saves
 * once. Each handler reloads the file from disk, so the window never keeps its own copy of the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.IO;
using System.Globalization;
using NLog;
using System.Resources;
using Camera_Control_Common;

namespace Camera_Control.Output_Devices.KVMs
{
    /// <summary>
    /// Logica di interazione per ModifyKvm.xaml
    /// </summary>
    public partial class ModifyKvm : Window
    {
        // Create a logger for use in this class
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only its Id is used to locate the XML element; its other values just seed the form.
        /// </summary>
        private Kvm kvm;

        private ResourceManager resourceManager;

        /// <summary>
        /// Instantiates a form to change a KVM.
        /// </summary>
        /// <param name="kvm">The kvm to be changed.</param>
        public ModifyKvm(Kvm kvm)
        {
            this.kvm = kvm;
            InitializeComponent();
            log.Info("User started to edit a kvm (ID: " + kvm.Id.ToString() + ").");
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // Set form's values with current device's ones
            title.Content = resourceManager.GetString("StrModifyKvm") + " #" + kvm.Number.ToString();
            // Numeric values are turned into text with ToString; the name, description and IP
            // address are shown as stored.
            KvmNumber.Text = kvm.Number.ToString();
            KvmName.Text = kvm.Name;
            KvmDescription.Text = kvm.Description;
            KvmIPAddress.Text = kvm.IPAddress;
            KvmPortsIn.Text = kvm.PortsIn.ToString();
            KvmPortsOut.Text = kvm.PortsOut.ToString();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The kvm won't be edited.");

            Close();
        }

        private void ButtonModify_Click(object sender, RoutedEventArgs e)
        {
            // Save settings to XML file

            if (File.Exists(App.settings_file_path))
            {
                // The file is loaded fresh on every click, and only the matching kvm element is
                // changed below, so the rest of the document is saved back as read.
                XDocument document = XDocument.Load(App.settings_file_path);

                foreach (XElement el in document.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    // Validation only runs once an element with the matching id is found; if none
                    // matches, the click does nothing and the window stays open. Every element
                    // needs an integer id attribute or int.Parse throws.
                    if (int.Parse(el.Attribute("id").Value) == kvm.Id)
                    {
                        // Same order as in AddKVM: digits-only number, IPv4 address, non-empty
                        // number, digit-only ports, then the long range check. The first failure
                        // shows its message, and the loop moves on without saving.
                        if (IsDigitsOnly(KvmNumber.Text))
                        {
                            if (ValidateIPv4(KvmIPAddress.Text))
                            {
                                if (KvmNumber.Text != "")
                                {
                                    if (KvmPortsIn.Text != "" && KvmPortsOut.Text != "" && IsDigitsOnly(KvmPortsIn.Text) && IsDigitsOnly(KvmPortsOut.Text))
                                    {
                                        // Check if the kvm number isn't too big
                                        long result = 0;
                                        // As in AddKVM, values above long.MaxValue fail TryParse
                                        // and long.MaxValue itself fails the strict comparison.
                                        if (long.TryParse(KvmNumber.Text, out result) && long.Parse(KvmNumber.Text) > long.MinValue && long.Parse(KvmNumber.Text) < long.MaxValue)
                                        {
                                            // Each of the six child elements must already exist
                                            // under the kvm element. Element returns null for a
                                            // missing one, and setting Value on it throws.
                                            el.Element("KVMNumber").Value = KvmNumber.Text;
                                            el.Element("KVMName").Value = KvmName.Text;
                                            el.Element("KVMDescription").Value = KvmDescription.Text;
                                            el.Element("KVMIPAddress").Value = KvmIPAddress.Text;
                                            el.Element("KVMPortsIn").Value = KvmPortsIn.Text;
                                            el.Element("KVMPortsOut").Value = KvmPortsOut.Text;

                                            document.Save(App.settings_file_path);

                                            log.Info("User edited a kvm (ID: " + kvm.Id.ToString() + ").");

                                            Close();
                                            // Returning right after saving ends the loop, so no
                                            // further element is checked once the edit is stored.
                                            return;
                                        }
                                        else
                                        {
                                            log.Warn("User tried to edit a kvm providing a value to be assigned to kvm's number that is too big.");

                                            MessageBox.Show(resourceManager.GetString("StrKvmNumberTooBig"), resourceManager.GetString("StrKvmNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                    else
                                    {
                                        log.Warn("User tried to create a kvm providing kvm's ports as strings not entirely made of digits.");

                                        MessageBox.Show(resourceManager.GetString("StrKvmPortsNotDigits"), resourceManager.GetString("StrKvmPortsNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    log.Warn("User tried to edit a kvm not providing kvm's number.");

                                    MessageBox.Show(resourceManager.GetString("StrKvmNumberEmpty"), resourceManager.GetString("StrKvmNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                log.Warn("User tried to edit a kvm providing a wrong IP address.");

                                MessageBox.Show(resourceManager.GetString("StrKvmWrongIPAddress"), resourceManager.GetString("StrKvmWrongIPAddressTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            log.Warn("User tried to edit a kvm providing kvm's number as a string not entirely made of digits.");

                            MessageBox.Show(resourceManager.GetString("StrKvmNumberNotDigits"), resourceManager.GetString("StrKvmNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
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
            String[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            foreach (String str in splitValues)
            {
                if (!byte.TryParse(str, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing))
                    return false;
            }

            return true;
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            // Delete the clicked device from XML file too

            log.Info("User pressed the button to delete a kvm (ID: " + kvm.Id.ToString() + ").");

            // Nothing is read or changed unless the user answers Yes in the warning box; No only
            // logs.
            if (MessageBox.Show(resourceManager.GetString("StrDeleteKvm"), resourceManager.GetString("StrDeleteKvmTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                log.Info("User choose to delete the kvm.");

                if (File.Exists(App.settings_file_path))
                {
                    XDocument document = XDocument.Load(App.settings_file_path);

                    foreach (XElement el in document.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                    {
                        // Only the first element with the kvm's id is removed; breaking out right
                        // after Remove keeps the loop from walking on through a sequence it has
                        // just changed.
                        if (int.Parse(el.Attribute("id").Value) == kvm.Id)
                        {
                            el.Remove();
                            break;
                        }
                    }

                    // Remove references to the deleted kvm in Campads settings

                    foreach (XElement campadElement in document.Element("cameracontrolsettings").Element("campadSettings").Elements())
                    {
                        // Assignments are nested as campad, CampadKeyAssignment, key, then one
                        // element per action. Every campad needs a CampadKeyAssignment child, or
                        // Element returns null and the loop throws.
                        foreach (XElement keyElement in campadElement.Element("CampadKeyAssignment").Elements())
                        {
                            // ToList takes a snapshot of the actions, so several can be removed
                            // from the same key without disturbing the enumeration.
                            foreach (XElement actionElement in keyElement.Elements().ToList())
                            {
                                // The param attribute is parsed only for SELECT_KVM actions,
                                // thanks to the short-circuit &&, so other actions may lack it. A
                                // SELECT_KVM action whose param is "3" is removed when the deleted
                                // kvm has id 3, while one with param "4" stays.
                                if(actionElement.Value == "SELECT_KVM" && int.Parse(actionElement.Attribute("param").Value) == kvm.Id)
                                {
                                    actionElement.Remove();
                                }
                            }
                        }
                    }

                    // Remove references to the deleted kvm in Joysticks settings

                    foreach (XElement joystickElement in document.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                    {
                        // Joystick assignments follow the same layout under JoystickKeyAssignment
                        // and use the same snapshot and match rules as the campad loop.
                        foreach (XElement keyElement in joystickElement.Element("JoystickKeyAssignment").Elements())
                        {
                            foreach (XElement actionElement in keyElement.Elements().ToList())
                            {
                                if (actionElement.Value == "SELECT_KVM" && int.Parse(actionElement.Attribute("param").Value) == kvm.Id)
                                {
                                    actionElement.Remove();
                                }
                            }
                        }
                    }

                    log.Info("User deleted a kvm (ID: " + kvm.Id.ToString() + ") and all of its assignation in campads and joysticks' buttons.");

                    // The document is saved once, after all three removals, so the kvm and its
                    // references leave the file together.
                    document.Save(App.settings_file_path);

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
                // Do not delete the kvm
                log.Info("User choose not to delete the kvm.");
            }
        }

        /// <summary>
        /// Identical to AddKVM.IsDigitsOnly: true for empty or all-ASCII-digit strings, false at
        /// the first other character.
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
