using System;
using System.IO;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Xml.Linq;
using NLog;
using Camera_Control_Common;

namespace Camera_Control
{
    /// <summary>
    /// Interaction logic for AddCamera.xaml
    /// </summary>
    public partial class AddCamera : Window
    {
        // Create a logger for use in this class
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private ResourceManager resourceManager;

        private Room room;

        /// <summary>
        /// Instantiates a form to create a new camera in a room.
        /// </summary>
        /// <param name="room">The room the new camera belongs to.</param>
        public AddCamera(Room room)
        {
            this.room = room;
            InitializeComponent();
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // room must not be null: its Id is read here and again when the camera is linked.
            log.Info("User started to create a new camera in a room (ID: " + room.Id + ").");
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The camera won't be created.");

            Close();
        }

        /// <summary>
        /// Reads the whole settings file, validates the form, appends the camera, links it to the
        /// room and writes the file back with one Save. Nothing is written when a check fails, and
        /// a missing file throws instead of showing a message.
        /// </summary>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Create new camera in XML file
            XDocument document;

            if (File.Exists(App.settings_file_path))
                document = XDocument.Load(App.settings_file_path);
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            // The new id is one above the highest existing camera id. With no cameras the first
            // gets 1, and with ids 1, 2 and 5 the next gets 6. Every camera element needs a
            // numeric id attribute or parsing throws.
            int maxId = 0;

            // Find the highest id of the created cameras
            foreach (XElement el in document.Element("cameracontrolsettings").Element("cameraSettings").Elements())
            {
                maxId = Math.Max(maxId, int.Parse(el.Attribute("id").Value));
            }

            // IsDigitsOnly returns true for an empty string. An empty number therefore passes
            // here, and the IP check runs next, so an empty number with a bad address shows the IP
            // message rather than the empty-number one.
            if (IsDigitsOnly(CameraNumber.Text))
            {
                if (ValidateIPv4(CameraIPAddress.Text))
                {
                    if (CameraNumber.Text != "")
                    {
                        // Check if the camera number isn't too big
                        long result = 0;
                        // Digits-only text is never negative. TryParse fails above 19 digits
                        // (anything over 9223372036854775807), and exactly long.MaxValue is
                        // refused as well, so both show the too-big message.
                        if (long.TryParse(CameraNumber.Text, out result) && long.Parse(CameraNumber.Text) > long.MinValue && long.Parse(CameraNumber.Text) < long.MaxValue)
                        {
                            log.Info("Started writing a new camera (ID: " + (maxId + 1).ToString() + ").");

                            // Create the XML to be added
                            XElement toAdd = new XElement("camera");
                            toAdd.Add(new XAttribute("id", (maxId + 1).ToString()));
                            toAdd.Add(new XElement("CameraNumber", CameraNumber.Text));
                            toAdd.Add(new XElement("CameraName", CameraName.Text));
                            toAdd.Add(new XElement("CameraDescription", CameraDescription.Text));
                            toAdd.Add(new XElement("CameraIPAddress", CameraIPAddress.Text));

                            XElement cameraConfiguration = new XElement("CameraConfiguration");
                            XElement kvmInputPort = new XElement("KVMInputPort");
                            kvmInputPort.Add(new XAttribute("KVMId", 0));
                            cameraConfiguration.Add(kvmInputPort);
                            toAdd.Add(cameraConfiguration);

                            // The camera goes under cameraSettings first and the room link is
                            // added next. Both changes reach the file only through the single Save
                            // below.
                            document.Element("cameracontrolsettings").Element("cameraSettings").Add(toAdd);

                            // Add the new camera to the room it was created in
                            foreach (XElement el in document.Element("cameracontrolsettings").Element("roomSettings").Elements())
                            {
                                // Only the first room whose id matches gets the CameraID. If none
                                // matches, the camera is still saved but belongs to no room.
                                if (int.Parse(el.Attribute("id").Value) == room.Id)
                                {
                                    el.Element("Cameras").Add(new XElement("CameraID", (maxId + 1).ToString()));
                                    break;
                                }
                            }

                            document.Save(App.settings_file_path);

                            log.Info("User created a new camera (ID: " + (maxId + 1).ToString() + ") in a room (ID: " + room.Id + ").");

                            Close();
                        }
                        else
                        {
                            log.Warn("User tried to create a camera providing a value to be assigned to camera's number that is too big.");

                            MessageBox.Show(resourceManager.GetString("StrCameraNumberTooBig"), resourceManager.GetString("StrCameraNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        log.Warn("User tried to create a camera not providing camera's number.");

                        MessageBox.Show(resourceManager.GetString("StrCameraNumberEmpty"), resourceManager.GetString("StrCameraNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    log.Warn("User tried to create a camera providing a wrong IP address.");

                    MessageBox.Show(resourceManager.GetString("StrCameraWrongIPAddress"), resourceManager.GetString("StrCameraWrongIPAddressTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                log.Warn("User tried to create a camera providing camera's number as a string not entirely made of digits.");

                MessageBox.Show(resourceManager.GetString("StrCameraNumberNotDigits"), resourceManager.GetString("StrCameraNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// True for an empty string. Only ASCII '0' to '9' count, so signs, spaces and other
        /// Unicode digits are refused.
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
            String[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            foreach (String str in splitValues)
            {
                // NumberStyles.None with the invariant culture rejects signs, whitespace and group
                // separators, so "+1" or " 1" fail.
                if (!byte.TryParse(str, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing))
                    return false;
            }

            return true;
        }
    }
}
