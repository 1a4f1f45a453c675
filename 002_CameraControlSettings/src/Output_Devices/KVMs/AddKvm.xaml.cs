/*
 * Window that validates the fields for a new KVM and appends it as a kvm element under kvmSettings
 * in the XML settings file. The add handler loads the file, finds the highest existing id, then
 * runs a fixed chain of checks on the number, IP address and port fields. The first failing check
 * logs a warning and shows a localized error box, and the window stays open for correction. Only
 * when every check passes is the element written with id maxId + 1, the file saved and the window
 * closed. IsDigitsOnly and ValidateIPv4 are the two helpers behind the checks.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.IO;
using System.Globalization;
using NLog;
using System.Resources;

namespace Camera_Control.Output_Devices.KVMs
{
    /// <summary>
    /// Logica di interazione per AddKvm.xaml
    /// </summary>
    public partial class AddKVM : Window
    {
        // Create a logger for use in this class
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Supplies the localized texts of the error message boxes.
        /// </summary>
        private ResourceManager resourceManager;

        /// <summary>
        /// Instantiates a form to create a new KVM with custom IP Address.
        /// </summary>
        public AddKVM()
        {
            InitializeComponent();
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            log.Info("User started to create a new KVM");
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The KVM won't be created.");

            Close();
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Create new KVM in XML file
            XDocument document;

            // Without the settings file the method logs and throws FileNotFoundException before
            // any validation runs.
            if(File.Exists(App.settings_file_path))
                document = XDocument.Load(App.settings_file_path);
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }


            int maxId = 0;

            // Find the highest id of the created kvms
            foreach (XElement el in document.Element("cameracontrolsettings").Element("kvmSettings").Elements())
            {
                // Each existing kvm needs an integer id attribute or int.Parse throws; ids 1, 3
                // and 2 give maxId 3 and a new id of 4, and an empty list gives 1.
                maxId = Math.Max(maxId, int.Parse(el.Attribute("id").Value));
            }

            // The checks run in this order and stop at the first failure. An empty number with a
            // bad IP address therefore reports the IP error, because IsDigitsOnly accepts the
            // empty string and the emptiness test comes later.
            if (IsDigitsOnly(KvmNumber.Text))
            {
                if(ValidateIPv4(KvmIPAddress.Text))
                {
                    if (KvmNumber.Text != "")
                    {
                        // Ports must be non-empty and made only of the digits 0 to 9; their size
                        // is not checked here.
                        if (KvmPortsIn.Text != "" && KvmPortsOut.Text != "" && IsDigitsOnly(KvmPortsIn.Text) && IsDigitsOnly(KvmPortsOut.Text))
                        {
                            // Check if the kvm number isn't too big
                            long result = 0;
                            // Digits-only input is never negative, so this mainly catches values
                            // above long.MaxValue, which TryParse rejects; because the comparison
                            // is strict, 9223372036854775807 itself is also refused.
                            if (long.TryParse(KvmNumber.Text, out result) && long.Parse(KvmNumber.Text) > long.MinValue && long.Parse(KvmNumber.Text) < long.MaxValue)
                            {
                                // Create the XML to be added
                                XElement toAdd = new XElement("kvm");
                                // The number, name, description, address and ports are stored as
                                // the raw field texts, not as parsed values.
                                toAdd.Add(new XAttribute("id", (maxId + 1).ToString()));
                                toAdd.Add(new XElement("KVMNumber", KvmNumber.Text));
                                toAdd.Add(new XElement("KVMName", KvmName.Text));
                                toAdd.Add(new XElement("KVMDescription", KvmDescription.Text));
                                toAdd.Add(new XElement("KVMIPAddress", KvmIPAddress.Text));
                                toAdd.Add(new XElement("KVMPortsIn", KvmPortsIn.Text));
                                toAdd.Add(new XElement("KVMPortsOut", KvmPortsOut.Text));

                                document.Element("cameracontrolsettings").Element("kvmSettings").Add(toAdd);

                                document.Save(App.settings_file_path);

                                log.Info("User created a new kvm (ID: " + (maxId + 1).ToString() + ").");

                                Close();
                            }
                            else
                            {
                                log.Warn("User tried to create a kvm providing a value to be assigned to kvm's number that is too big.");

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
                        log.Warn("User tried to create a kvm not providing kvm's number.");

                        MessageBox.Show(resourceManager.GetString("StrKvmNumberEmpty"), resourceManager.GetString("StrKvmNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    log.Warn("User tried to create a kvm providing a wrong IP address.");

                    MessageBox.Show(resourceManager.GetString("StrKvmWrongIPAddress"), resourceManager.GetString("StrKvmWrongIPAddressTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                log.Warn("User tried to create a kvm providing kvm's number as a string not entirely made of digits.");

                MessageBox.Show(resourceManager.GetString("StrKvmNumberNotDigits"), resourceManager.GetString("StrKvmNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Accepts only ASCII digits: "0420" returns true, while "12a" and "-1" return false. An
        /// empty string has no characters to reject and returns true, which is why callers test for
        /// emptiness separately.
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

        private bool ValidateIPv4(string ipString)
        {
            // Exactly four dot-separated parts are required, so "10.0.1" and "10.0.0.1.5" fail.
            String[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            foreach(String str in splitValues)
            {
                if (!byte.TryParse(str, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing))
                    return false;
            }

            return true;
        }
    }
}
