/*
 * Lets the user edit or delete one camera of the settings XML file. The constructor copies the
 * camera's number, name, description and IP address into the form. Saving reloads the file from
 * App.settings_file_path, finds the camera element whose id attribute equals the camera's Id,
 * checks the fields and writes them back. Deleting asks for confirmation and then calls
 * DeleteCamera, which also removes every reference to the camera from rooms, campads and
 * joysticks. Each write reloads and saves the whole file, and a missing file raises
 * FileNotFoundException on either path.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Xml.Linq;
using NLog;
using Camera_Control_Common;
using Camera_Control.Cameras.CameraConfiguration;

namespace Camera_Control
{
    /// <summary>
    /// Interaction logic for ModifyCamera.xaml
    /// </summary>
    public partial class ModifyCamera : Window
    {
        // Create a logger for use in this class
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private Room room;

        /// <summary>
        /// The camera being edited. Its values fill the form; after that only its Id is used, to
        /// find the matching camera element, and saving changes the file, not this object.
        /// </summary>
        private Camera camera;

        /// <summary>
        /// Supplies the localized window title and every message box text and caption.
        /// </summary>
        private ResourceManager resourceManager;

        /// <summary>
        /// Instantiates a form to change or delete a camera.
        /// </summary>
        /// <param name="room">The room selected when the camera was chosen.</param>
        /// <param name="camera">The camera to be changed.</param>
        public ModifyCamera(Room room, Camera camera)
        {
            this.room = room;
            this.camera = camera;
            // InitializeComponent creates title and the four text boxes, so it must come before
            // the lines that fill them.
            InitializeComponent();
            log.Info("User started to edit a camera (ID: " + camera.Id + ") of a room (ID: " + room.Id + ").");
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // Set form's values with current camera's ones
            title.Content = resourceManager.GetString("StrModifyCamera") + " #" + camera.Number;
            CameraNumber.Text = camera.Number.ToString();
            CameraName.Text = camera.Name;
            CameraDescription.Text = camera.Description;
            CameraIPAddress.Text = camera.IPAddress;
        }

        private void ButtonConfigureCamera_Click(object sender, RoutedEventArgs e)
        {
            // Opens the camera's configuration window modally; ShowDialog blocks until that window
            // closes, and this form's fields are not read again afterwards.
            CameraConfiguration cameraConfiguration = new CameraConfiguration(camera);
            cameraConfiguration.ShowDialog();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The camera won't be edited.");

            Close();
        }

        private void ButtonModify_Click(object sender, RoutedEventArgs e)
        {
            // Save settings to XML file

            if (File.Exists(App.settings_file_path))
            {
                // The file is reloaded on each click, so changes that other windows saved since
                // this one opened are kept.
                XDocument document = XDocument.Load(App.settings_file_path);

                foreach (XElement el in document.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    // The id attribute must parse as an int or int.Parse throws FormatException.
                    // If no element matches, the click ends with no save and no message, and the
                    // window stays open.
                    if (int.Parse(el.Attribute("id").Value) == camera.Id)
                    {
                        // The checks run in this order: digits, IP address, empty number, range.
                        // An empty string passes IsDigitsOnly, so an empty number together with a
                        // bad IP address reports the IP error first.
                        if (IsDigitsOnly(CameraNumber.Text))
                        {
                            if (ValidateIPv4(CameraIPAddress.Text))
                            {
                                if (CameraNumber.Text != "")
                                {
                                    // Check if the camera number isn't too big
                                    long result = 0;
                                    // Only digits reach this line, so the number is never
                                    // negative. TryParse fails above long.MaxValue, and the strict
                                    // comparison also rejects long.MaxValue itself. So
                                    // 9223372036854775806 is the largest number accepted, while
                                    // 9223372036854775807 and 9223372036854775808 both show the
                                    // too-big message.
                                    if (long.TryParse(CameraNumber.Text, out result) && long.Parse(CameraNumber.Text) > long.MinValue && long.Parse(CameraNumber.Text) < long.MaxValue)
                                    {
                                        log.Info("Started writing the changes of a camera (ID: " + camera.Id + ").");

                                        // Each field is written as typed, even an empty name or
                                        // description. These child elements must exist, or Element
                                        // returns null and setting Value throws
                                        // NullReferenceException.
                                        el.Element("CameraNumber").Value = CameraNumber.Text;
                                        el.Element("CameraName").Value = CameraName.Text;
                                        el.Element("CameraDescription").Value = CameraDescription.Text;
                                        el.Element("CameraIPAddress").Value = CameraIPAddress.Text;

                                        // The whole document is written back in one save, after
                                        // all four values are set.
                                        document.Save(App.settings_file_path);

                                        log.Info("User edited a camera (ID: " + camera.Id + ").");

                                        Close();
                                        // Returning here ends the loop once the camera is saved.
                                        // After any failed check the element is left unchanged and
                                        // the window stays open for correction.
                                        return;
                                    }
                                    else
                                    {
                                        log.Warn("User tried to edit a camera providing a value to be assigned to camera's number that is too big.");

                                        MessageBox.Show(resourceManager.GetString("StrCameraNumberTooBig"), resourceManager.GetString("StrCameraNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    log.Warn("User tried to edit a camera not providing camera's number.");

                                    MessageBox.Show(resourceManager.GetString("StrCameraNumberEmpty"), resourceManager.GetString("StrCameraNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                log.Warn("User tried to edit a camera providing a wrong IP address.");

                                MessageBox.Show(resourceManager.GetString("StrCameraWrongIPAddress"), resourceManager.GetString("StrCameraWrongIPAddressTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            log.Warn("User tried to edit a camera providing camera's number as a string not entirely made of digits.");

                            MessageBox.Show(resourceManager.GetString("StrCameraNumberNotDigits"), resourceManager.GetString("StrCameraNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                // Thrown from the click handler; this form does not catch it.
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User pressed the button to delete a camera (ID: " + camera.Id + ").");

            // Only Yes deletes; No leaves the file and the window as they were.
            if (MessageBox.Show(resourceManager.GetString("StrDeleteCamera"), resourceManager.GetString("StrDeleteCameraTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                log.Info("User choose to delete the camera.");

                // DeleteCamera saves the file and closes this window itself.
                DeleteCamera();
            }
            else
            {
                // Do not delete the camera
                log.Info("User choose not to delete the camera.");
            }
        }

        /// <summary>
        /// Deletes the camera from the settings file: its camera element, its CameraID in every room
        /// and the "Select camera" actions of campads' and joysticks' keys that name it; then closes the window.
        /// Also called by ModifyRoom, without showing the window, for the cameras of a deleted room.
        /// </summary>
        public void DeleteCamera()
        {
            if (File.Exists(App.settings_file_path))
            {
                log.Info("Started deleting a camera (ID: " + camera.Id + ").");

                // All removals below are made in memory and saved once at the end. If a section
                // such as roomSettings or campadSettings is absent, Element returns null, a loop
                // throws NullReferenceException and the file is left untouched.
                XDocument document = XDocument.Load(App.settings_file_path);

                foreach (XElement el in document.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    if (int.Parse(el.Attribute("id").Value) == camera.Id)
                    {
                        el.Remove();
                        // The break stops enumerating the live Elements() sequence right after the
                        // removal, so only the first element with this id is removed.
                        break;
                    }
                }

                // Remove the deleted camera from every room
                foreach (XElement aroom in document.Element("cameracontrolsettings").Element("roomSettings").Elements())
                {
                    // ToList takes a snapshot of the CameraID elements, so removing one does not
                    // cut the loop short. Every matching CameraID is removed, duplicates included:
                    // with Cameras 7, 9, 7 and camera Id 7, only 9 remains.
                    var cameraIds = aroom.Element("Cameras").Elements().ToList();
                    foreach (XElement cameraId in cameraIds)
                    {
                        if (int.Parse(cameraId.Value) == camera.Id)
                            cameraId.Remove();
                    }
                }

                // For each CamPad's button assigned to "Select camera", check its parameter; if it's the same as the camera to be deleted's id, remove it from the settings file
                foreach (XElement campad in document.Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    foreach (XElement button in campad.Element("CampadKeyAssignment").Elements())
                    {
                        var actions = button.Elements().ToList();
                        foreach (XElement button_action in actions)
                        {
                            // The && stops before int.Parse for actions other than SELECT_CAMERA,
                            // so those actions need no param attribute. A SELECT_CAMERA action
                            // with param 7 is removed when the camera's Id is 7, and its key
                            // element stays even if it becomes empty.
                            if (button_action.Value == "SELECT_CAMERA" && int.Parse(button_action.Attribute("param").Value) == camera.Id)
                                button_action.Remove();
                        }
                    }
                }

                // For each joystick's button assigned to "Select camera", check its parameter; if it's the same as the camera to be deleted's id, remove it from the settings file
                foreach (XElement joystick in document.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                {
                    foreach (XElement button in joystick.Element("JoystickKeyAssignment").Elements())
                    {
                        var actions = button.Elements().ToList();
                        foreach (XElement button_action in actions)
                        {
                            // Same rule as for campads, applied to the JoystickKeyAssignment keys
                            // of every joystick.
                            if (button_action.Value == "SELECT_CAMERA" && int.Parse(button_action.Attribute("param").Value) == camera.Id)
                                button_action.Remove();
                        }
                    }
                }

                document.Save(App.settings_file_path);

                log.Info("User deleted a camera (ID: " + camera.Id + "), its place in every room and all of its assignation in campads and joysticks' buttons.");

                // Also when the window was never shown (ModifyRoom), so that it doesn't stay among the application's windows
                Close();
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        private bool IsDigitsOnly(string str)
        {
            // Compares against the ASCII range, so only 0 to 9 count. '12a' returns false at 'a'
            // and other Unicode digits are rejected. An empty string returns true because the loop
            // never runs.
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }

        private bool ValidateIPv4(string ipString)
        {
            // Split keeps empty parts: '1..2.3' gives four parts and fails only when the empty
            // part is parsed, while '1.2.3' fails the count.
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
    }
}
