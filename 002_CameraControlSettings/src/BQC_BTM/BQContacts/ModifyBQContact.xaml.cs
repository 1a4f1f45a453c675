/*
 * A window for editing or deleting one BQ contact kept in the XML settings file at
 * App.settings_file_path. The constructor copies the contact's number, name, description and IP
 * address into text boxes. Saving reloads the file, checks the edited number and address, rewrites
 * the element whose "id" attribute equals the contact's Id, and saves. Deleting asks for
 * confirmation, then removes that element and every SELECT_BQ_CONTACT key action pointing at the
 * same Id from campad and joystick assignments before saving. Both paths throw
 * FileNotFoundException when the file is missing, and a further button opens BQContactInputPorts
 * for the same contact.
 */
using Camera_Control_Common;
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows;
using System.Xml.Linq;
using NLog;
using System.Resources;
using System.Net.Sockets;
using System.Collections.Generic;
using Camera_Control.BQC_BTM.BQContacts.BQContactsActions;

namespace Camera_Control.BQC_BTM.BQContacts
{
    /// <summary>
    /// Interaction logic for ModifyBQContact.xaml
    /// </summary>
    public partial class ModifyBQContact : Window
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();
        private ResourceManager resourceManager;
        /// <summary>
        /// The contact being edited. Its Id is the key matched against each element's "id"
        /// attribute, and saving changes only the file, not this object.
        /// </summary>
        private BQContact BQContact;

        public ModifyBQContact(BQContact BQContact)
        {
            this.BQContact = BQContact;
            InitializeComponent();
            // A null contact fails here, at the first member access, after the controls are built.
            log.Info("User started to edit a BQ Contact (ID: " + BQContact.Id.ToString() + ").");
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            // The heading is the localized string followed by " #" and the contact's number as it
            // was when the window opened.
            title.Content = resourceManager.GetString("StrModifyBQContact") + " #" + BQContact.Number.ToString();
            BQContactNumber.Text = BQContact.Number.ToString();
            BQContactName.Text = BQContact.Name;
            BQContactDescription.Text = BQContact.Description;
            BQContactIPAddress.Text = BQContact.IPAddress;
        }

        /// <summary>
        /// The settings file is only loaded when Modify or Delete is clicked, so closing here
        /// leaves it as it was.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The BQ Contact won't be edited.");
            Close();
        }

        private void ButtonModify_Click(object sender, RoutedEventArgs e)
        {
            // Each save reloads the file from disk, so edits made elsewhere since the window
            // opened are kept, apart from the four fields written below.
            if (System.IO.File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                // int.Parse throws if an element lacks an integer "id". If no element matches,
                // nothing is written, no message is shown and the window stays open.
                foreach (var bqContactElement in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                {
                    if (int.Parse(bqContactElement.Attribute("id").Value) == BQContact.Id)
                    {
                        // The checks run in a fixed order: digits, IP, empty, range. IsDigitsOnly
                        // accepts "", so an empty number with a bad address reports the address
                        // first.
                        if (IsDigitsOnly(BQContactNumber.Text))
                        {
                            if (ValidateIPv4(BQContactIPAddress.Text))
                            {
                                if (BQContactNumber.Text != "")
                                {
                                    long n = 0;
                                    // Only digit characters reach this point, so TryParse fails
                                    // just on overflow: "9223372036854775808" is rejected, and so
                                    // is 9223372036854775807 itself, because the comparison with
                                    // Int64.MaxValue is strict.
                                    if (long.TryParse(BQContactNumber.Text, out n) && long.Parse(BQContactNumber.Text) > Int64.MinValue && long.Parse(BQContactNumber.Text) < Int64.MaxValue)
                                    {
                                        // Name and description are written as typed, empty text
                                        // included. Element returns null for a missing child, so a
                                        // contact element without one of these four children
                                        // throws here.
                                        bqContactElement.Element("BQContactNumber").Value = BQContactNumber.Text;
                                        bqContactElement.Element("BQContactName").Value = BQContactName.Text;
                                        bqContactElement.Element("BQContactDescription").Value = BQContactDescription.Text;
                                        bqContactElement.Element("BQContactIPAddress").Value = BQContactIPAddress.Text;
                                        // The whole document is written back, and the return keeps
                                        // any later element with the same id from being checked.
                                        doc.Save(App.settings_file_path);
                                        log.Info("User edited a BQ Contact (ID: " + BQContact.Id.ToString() + ").");
                                        Close();
                                        return;
                                    }
                                    else
                                    {
                                        log.Warn("User tried to edit a BQ Contact providing a value to be assigned to BQ Contact's number that is too big.");
                                        System.Windows.MessageBox.Show(resourceManager.GetString("StrBQContactNumberTooBig"), resourceManager.GetString("StrBQContactNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    log.Warn("User tried to edit a BQ Contact not providing BQ Contact's number.");
                                    System.Windows.MessageBox.Show(resourceManager.GetString("StrBQContactNumberEmpty"), resourceManager.GetString("StrBQContactNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                log.Warn("User tried to edit a BQ Contact providing a wrong IP address.");
                                System.Windows.MessageBox.Show(resourceManager.GetString("StrBQContactWrongIPAddress"), resourceManager.GetString("StrBQContactWrongIPAddressTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            log.Warn("User tried to edit a BQ Contact providing BQ Contact's number as a string not entirely made of digits.");
                            System.Windows.MessageBox.Show(resourceManager.GetString("StrBQContactNumberNotDigits"), resourceManager.GetString("StrBQContactNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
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

            // The parsed byte is thrown away, and All stops at the first part that fails.
            return splitValues.All(r => byte.TryParse(r, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing));
        }


        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User pressed the button to delete a BQ Contact (ID: " + BQContact.Id.ToString() + ").");
            // Any answer other than Yes only logs and leaves the file untouched.
            if (System.Windows.MessageBox.Show(resourceManager.GetString("StrDeleteBQContact"), resourceManager.GetString("StrDeleteBQContactTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                log.Info("User choose to delete the BQ Contact.");
                if (System.IO.File.Exists(App.settings_file_path))
                {
                    XDocument doc = XDocument.Load(App.settings_file_path);
                    foreach (var bqContactElement in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                    {
                        // The break ends the enumeration right after Remove, so only the first
                        // element with this id is deleted.
                        if (int.Parse(bqContactElement.Attribute("id").Value) == BQContact.Id)
                        {
                            bqContactElement.Remove();
                            break;
                        }
                    }
                    // Key actions live under campadSettings, then each campad's
                    // CampadKeyAssignment, then each assignment's children.
                    foreach (var campad in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
                    {
                        foreach (var campadAssignment in campad.Element("CampadKeyAssignment").Elements())
                        {
                            // ToList takes a copy of the children so that removing an action does
                            // not break the enumeration. Because of &&, param is parsed only for
                            // SELECT_BQ_CONTACT actions, and it throws if such an action has no
                            // integer param.
                            foreach (var action in campadAssignment.Elements().ToList())
                            {
                                if (action.Value == "SELECT_BQ_CONTACT" && int.Parse(action.Attribute("param").Value) == BQContact.Id)
                                {
                                    action.Remove();
                                }
                            }
                        }
                    }
                    // Joystick assignments are cleaned the same way, so no button keeps pointing
                    // at the deleted Id.
                    foreach (var joystick in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                    {
                        foreach (var joystickAssignment in joystick.Element("JoystickKeyAssignment").Elements())
                        {
                            foreach (var action in joystickAssignment.Elements().ToList())
                            {
                                if (action.Value == "SELECT_BQ_CONTACT" && int.Parse(action.Attribute("param").Value) == BQContact.Id)
                                {
                                    action.Remove();
                                }
                            }
                        }
                    }
                    log.Info("User deleted a BQ Contact (ID: " + BQContact.Id.ToString() + ") and all of its assignation in campads and joysticks' buttons.");
                    // The file is saved only after all removals, so an exception thrown above
                    // leaves it unchanged.
                    doc.Save(App.settings_file_path);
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
                log.Info("User choose not to delete the BQ Contact.");
            }
        }

        /// <summary>
        /// Only the ASCII characters '0' to '9' pass, so other Unicode digits are rejected. An
        /// empty string returns true, which is why the caller checks for emptiness separately.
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
            // The port window opens without blocking and gets the same contact object, and this
            // window stays open.
            new BQContactInputPorts(BQContact).Show();
        }
    }
}
