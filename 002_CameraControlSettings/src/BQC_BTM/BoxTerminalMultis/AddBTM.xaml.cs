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
    /// Logica di interazione per AddBTM.xaml
    /// </summary>
    public partial class AddBTM : Window
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();
        ResourceManager resourceManager;

        public AddBTM()
        {
            InitializeComponent();
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            log.Info("User started to create a new BTM");
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The BTM won't be created.");
            Close();
        }

        /// <summary>
        /// The new id is one more than the highest id currently in the file. Ids 1, 2 and 5 give 6,
        /// and an empty BoxTerminalMultiSettings gives 1. The value is derived from the file on
        /// every click and is not kept in memory.
        /// </summary>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        { 
            if (!File.Exists(App.settings_file_path))
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            XDocument xdoc = XDocument.Load(App.settings_file_path);
            int idMax = 0;

            IEnumerable<XElement> settings = xdoc
                .Element("cameracontrolsettings")
                .Element("BoxTerminalMultiSettings")
                .Elements();
            foreach (XElement setting in settings)
            {
                // Every existing child needs an integer id attribute, or Parse throws before any
                // input is validated. Because the maximum starts at 0, negative ids never lower
                // the result.
                idMax = Math.Max(idMax, int.Parse(setting.Attribute("id").Value));
            }

            // The checks run in the same order as the contact editor. "" passes IsDigitsOnly and
            // the IPv4 test, so the empty check after them is what catches a missing number.
            if (IsDigitsOnly(BTMNumber.Text))
            {
                if(ValidateIPv4(BTMIPAddress.Text))
                {
                    if (BTMNumber.Text != "")
                    {
                        long res;
                        // Numbers outside the long range fail TryParse. With the strict
                        // comparison, the largest accepted value is 9223372036854775806.
                        if (Int64.TryParse(BTMNumber.Text, out res) && long.Parse(BTMNumber.Text) > long.MinValue && long.Parse(BTMNumber.Text) < long.MaxValue)
                        {
                            // The three action containers and BTMTRANSITIONTime are created here,
                            // empty and 0. AddActionsToBTMState reads and clears the containers by
                            // these exact names.
                            XElement BTM = new XElement("BoxTerminalMulti");
                            BTM.Add(new XAttribute("id", idMax + 1));
                            BTM.Add(new XElement("BTMNumber", BTMNumber.Text));
                            BTM.Add(new XElement("BTMName", BTMName.Text));
                            BTM.Add(new XElement("BTMDescription", BTMDescription.Text));
                            BTM.Add(new XElement("BTMIPAddress", BTMIPAddress.Text));
                            BTM.Add(new XElement("BTMCONNECTEDActions"));
                            BTM.Add(new XElement("BTMTRANSITIONActions"));
                            BTM.Add(new XElement("BTMTRANSITIONTime", 0));
                            BTM.Add(new XElement("BTMDISCONNECTEDActions"));

                            xdoc.Element("cameracontrolsettings")
                                .Element("BoxTerminalMultiSettings")
                                .Add(BTM);

                            // Nothing is written until every check passes. A failed check leaves
                            // both the file and this window as they were.
                            xdoc.Save(App.settings_file_path);
                            log.Info("User created a new BTM (ID: " + (idMax + 1) + ").");
                            Close();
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
            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            return splitValues.All(r => byte.TryParse(r, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing));
        }
    }
}
