/*
 * Edits the transition time of one input port of a BQ contact in the settings XML, and opens the
 * action editors for that port's three states. The constructor loads the settings file and follows
 * cameracontrolsettings, then BQContactSettings. It picks the child whose id attribute equals the
 * contact's Id, then the port whose number attribute equals inputNumber, and shows that port's
 * BQContactTRANSITIONTime in the text box. On OK the file is loaded again and the same path is
 * walked. The text is checked, written into that one element, and the whole document is saved.
 */
using Camera_Control_Common;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Windows;
using System.Xml.Linq;

namespace Camera_Control.BQC_BTM.BQContacts.BQContactsActions
{
    /// <summary>
    /// Logica di interazione per AddActionToBQContactInputPort.xaml
    /// </summary>
    public partial class AddActionToBQContactInputPort : Window
    {
        /// <summary>
        /// One NLog logger shared by all instances of this window.
        /// </summary>
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Supplies the localized strings for the title and for every error message box.
        /// </summary>
        private ResourceManager resourceManager;
        /// <summary>
        /// Together with inputNumber, this is the key used to find the matching id and number
        /// attributes in the XML.
        /// </summary>
        private BQContact BQContact;
        private int inputNumber;

        public AddActionToBQContactInputPort(BQContact BQContact, int inputNumber)
        {
            InitializeComponent();
            this.BQContact = BQContact;
            this.inputNumber = inputNumber;
            log.Info("User started to edit BQ Contact (ID: "+ BQContact.Id+ ")' actions.");

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            // With inputNumber 2 and contact Number 7, the title reads
            // StrConfigureActionsBQContact1 + "2" + StrConfigureActionsBQContact2 + " " +
            // StrConfigureActionsBQContact3 + " #7".
            title.Content = resourceManager.GetString("StrConfigureActionsBQContact1") + inputNumber + resourceManager.GetString("StrConfigureActionsBQContact2") + " " + resourceManager.GetString("StrConfigureActionsBQContact3") + " #" + BQContact.Number;

            //Legge l'attuale transition time della porta in input
            if (File.Exists(App.settings_file_path))
            {
                // If the file is missing, the text box keeps its XAML default and no error is
                // raised. int.Parse throws if an id or number attribute is not an integer.
                XDocument xdoc = XDocument.Load(App.settings_file_path);
                IEnumerable<XElement> settings = xdoc
                    .Element("cameracontrolsettings")
                    .Element("BQContactSettings")
                    .Elements();

                foreach (XElement setting in settings)
                {
                    if (int.Parse(setting.Attribute("id").Value) == BQContact.Id)
                    {
                        IEnumerable<XElement> ports = setting.Element("BQContactInputPorts").Elements();
                        foreach (XElement port in ports)
                        {
                            if (int.Parse(port.Attribute("number").Value) == inputNumber)
                            {
                                // If several ports share the same number, the last one read wins.
                                BQContactTransitionTime.Text = port.Element("BQContactTRANSITIONTime").Value;
                            }
                        }
                    }
                }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The BQ Contact won't be edited.");
            Close();
        }

        /// <summary>
        /// Reloads the file instead of keeping the constructor's document, so the change is applied
        /// to what is on disk when OK is pressed.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            //Scrive/modifica nel settings.xml il transition time
            if (File.Exists(App.settings_file_path))
            {
                XDocument xdoc = XDocument.Load(App.settings_file_path);
                IEnumerable<XElement> settings = xdoc
                    .Element("cameracontrolsettings")
                    .Element("BQContactSettings")
                    .Elements();

                foreach (XElement setting in settings)
                {
                    if (int.Parse(setting.Attribute("id").Value) == BQContact.Id)
                    {
                        IEnumerable<XElement> ports = setting.Element("BQContactInputPorts").Elements();
                        foreach (XElement port in ports)
                        {
                            if (int.Parse(port.Attribute("number").Value) == inputNumber)
                            {
                                // Emptiness has to be tested first, because IsDigitsOnly returns
                                // true for an empty string.
                                if (BQContactTransitionTime.Text != "")
                                {
                                    if (IsDigitsOnly(BQContactTransitionTime.Text))
                                    {
                                        // Only this one element changes, and Save rewrites the
                                        // whole file. The window closes only here, so after either
                                        // error message the user can correct the value.
                                        port.Element("BQContactTRANSITIONTime").Value = BQContactTransitionTime.Text;
                                        xdoc.Save(App.settings_file_path);
                                        Close();
                                    }
                                    else
                                    {
                                        log.Warn("User tried to edit a BQ Contact providing BQ Contact's transition time as a string not entirely made of digits.");
                                        MessageBox.Show(resourceManager.GetString("StrBQContactTransitionTimeNotDigits"), resourceManager.GetString("StrBQContactTransitionTimeNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    log.Warn("User tried to edit a BQ Contact not providing BQ Contact's transition time.");
                                    MessageBox.Show(resourceManager.GetString("StrBQContactTransitionTimeEmpty"), resourceManager.GetString("StrBQContactTransitionTimeEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                // The exception is thrown out of the click handler, so nothing catches it inside
                // this window.
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        private void ButtonConnectedActions_Click(object sender, RoutedEventArgs e)
        {
            // Each of the three buttons opens a non-modal editor for the same contact and port,
            // told apart only by the state string "CONNECTED", "TRANSITION" or "DISCONNECTED".
            new AddActionsToBQContact(BQContact, inputNumber, "CONNECTED").Show();
        }

        private void ButtonTransitionActions_Click(object sender, RoutedEventArgs e)
        {
            new AddActionsToBQContact(BQContact, inputNumber, "TRANSITION").Show();
        }

        private void ButtonDisconnectedActions_Click(object sender, RoutedEventArgs e)
        {
            new AddActionsToBQContact(BQContact, inputNumber, "DISCONNECTED").Show();
        }

        /// <summary>
        /// Accepts only the ASCII characters '0' to '9', with no limit on length. "120" returns
        /// true, "12a" returns false when it reaches 'a', and "" returns true because the loop
        /// never runs.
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
