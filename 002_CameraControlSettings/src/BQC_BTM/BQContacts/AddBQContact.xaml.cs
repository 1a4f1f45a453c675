/*
 * Dialog that adds one BQ Contact to the settings XML file. On Add it loads the file and picks the
 * new id as the highest existing id plus one. It then checks the contact number and the IPv4
 * address, and only when both pass does it append a BQContact element with six empty input ports,
 * save the file and close. Any rejected input shows a localized error box and keeps the dialog
 * open so the user can correct it. A missing settings file raises FileNotFoundException.
 */
using System;
using System.IO;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Xml.Linq;

using NLog;

using Camera_Control_Common;

namespace Camera_Control.BQC_BTM.BQContacts
{
    /// <summary>
    /// Interaction logic for AddBQContact.xaml
    /// </summary>
    public partial class AddBQContact : Window
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Supplies the localized message box texts by key.
        /// </summary>
        ResourceManager resourceManager;

        public AddBQContact()
        {
            InitializeComponent();

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            log.Info("User started to create a new BQ Contact");
        }

        /// <summary>
        /// Method used to handle the button that cancels the menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info($"User closed the window without saving. The BQ Contact won't be created.");

            // Closing raises the window's Closing event, so any handler attached by the opener
            // runs here as well.
            this.Close();
        }

        /// <summary>
        /// Method used to handle the button that confirms the creation of a new BQ Contact.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                XDocument xmlDoc = XDocument.Load(App.settings_file_path);

                // Starting at 0 gives the first contact id 1. With existing ids 1, 4 and 2 the new
                // id is 5, and gaps such as 3 are not reused.
                int highestId = 0;

                foreach (XElement bqcElement in xmlDoc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                {
                    // A contact without an id attribute, or with an id that is not an integer,
                    // makes this throw before any validation.
                    highestId = Math.Max(highestId, int.Parse(bqcElement.Attribute("id").Value));
                }

                // The checks run in this order: digits only, then the IP address, then emptiness.
                // An empty number passes IsDigitsOnly, so it only reaches the empty-number message
                // when the IP address is valid. With a bad IP address, the IP error is shown
                // first.
                if (IsDigitsOnly(BQContactNumber.Text))
                {
                    if (ValidateIPv4(BQContactIPAddress.Text))
                    {
                        if (BQContactNumber.Text.Equals(""))
                        {
                            log.Warn("User tried to create a BQ Contact not providing BQ Contact's number.");

                            MessageBox.Show(
                                resourceManager.GetString("StrBQContactNumberEmpty"),
                                resourceManager.GetString("StrBQContactNumberEmptyTitle"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                                );
                        } else
                        {
                            // The text is digits only, so TryParse fails only when the value
                            // exceeds long.MaxValue, for example "9223372036854775808". The
                            // MinValue comparison always holds for such input. The MaxValue
                            // comparison also turns away exactly 9223372036854775807, which gets
                            // the same too-big message.
                            if (long.TryParse(BQContactNumber.Text, out long bqContactNumber) &&
                                long.Parse(BQContactNumber.Text) > long.MinValue &&
                                long.Parse(BQContactNumber.Text) < long.MaxValue)
                            {
                                // Mirrors the layout that readBQContactsInformation reads back: an
                                // id attribute plus number, name, description and IP address
                                // elements. The raw text is stored, so "007" is saved as "007" and
                                // not as 7.
                                XElement newBQContact = new XElement("BQContact");
                                newBQContact.Add(new XAttribute("id", (highestId + 1).ToString()));
                                newBQContact.Add(new XElement("BQContactNumber", BQContactNumber.Text));
                                newBQContact.Add(new XElement("BQContactName", BQContactName.Text));
                                newBQContact.Add(new XElement("BQContactDescription", BQContactDescription.Text));
                                newBQContact.Add(new XElement("BQContactIPAddress", BQContactIPAddress.Text));

                                XElement bqContactInputPortsElement = new XElement("BQContactInputPorts");

                                // Creates six ports numbered 0 to 5. Each one starts with empty
                                // CONNECTED, TRANSITION and DISCONNECTED action containers and a
                                // transition time of 0.
                                for (int i = 0; i < 6; i++)
                                {
                                    XElement bqContactPort = new XElement("BQContactPort");

                                    bqContactPort.Add(new XAttribute("number", i));
                                    bqContactPort.Add(new XElement("BQContactCONNECTEDActions"));
                                    bqContactPort.Add(new XElement("BQContactTRANSITIONActions"));
                                    bqContactPort.Add(new XElement("BQContactTRANSITIONTime", 0));
                                    bqContactPort.Add(new XElement("BQContactDISCONNECTEDActions"));

                                    bqContactInputPortsElement.Add(bqContactPort);
                                }

                                newBQContact.Add(bqContactInputPortsElement);

                                // Appended as the last child, so the new contact appears last when
                                // the list is reloaded.
                                xmlDoc.Element("cameracontrolsettings").Element("BQContactSettings").Add(newBQContact);

                                // Saved before Close, so a Closing handler that rereads the file
                                // already sees the new contact.
                                xmlDoc.Save(App.settings_file_path);

                                log.Info($"User created a new BQ Contact (ID: {(highestId + 1).ToString()}).");

                                this.Close();
                            }
                            else
                            {
                                log.Warn("User tried to create a BQ Contact providing a value to be assigned to BQ Contact's number that is too big.");

                                MessageBox.Show(
                                    resourceManager.GetString("StrBQContactNumberTooBig"),
                                    resourceManager.GetString("StrBQContactNumberTooBigTitle"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error
                                    );
                            }
                        }
                    } else
                    {
                        log.Warn("User tried to create a BQ Contact providing a wrong IP address.");

                        MessageBox.Show(
                            resourceManager.GetString("StrBQContactWrongIPAddress"),
                            resourceManager.GetString("StrBQContactWrongIPAddressTitle"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error
                            );
                    }
                }
                else
                {
                    log.Warn("User tried to create a BQ Contact providing BQ Contact's number as a string not entirely made of digits.");

                    MessageBox.Show(
                        resourceManager.GetString("StrBQContactNumberNotDigits"),
                        resourceManager.GetString("StrBQContactNumberNotDigitsTitle"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                }


            }
            else
            {
                log.Error($"Settings file not found. It should be placed or created in: {App.settings_file_path}");

                throw new FileNotFoundException(
                    $"Settings file not found. It should be placed or created in: {App.settings_file_path}"
                    );
            }
        }

        /// <summary>
        /// Accepts only the ASCII characters '0' to '9'. For example, "12a" and "-5" are rejected.
        /// An empty string returns true because the loop never runs, which is why the empty case is
        /// handled separately.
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
            string[] splitValues = ipString.Split('.');

            if (splitValues.Length != 4)
                return false;

            byte tempForParsing;

            foreach (string splitValue in splitValues)
                if (!byte.TryParse(splitValue, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing))
                    return false;

            return true;
        }
    }
}
