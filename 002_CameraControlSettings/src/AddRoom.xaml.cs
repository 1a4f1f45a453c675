/*
 * Handles the window that adds a room to the XML settings file. Clicking Add reloads the file and
 * finds the highest room id in use. It then checks the typed room number and asks the user whether
 * a number already in use is acceptable. Finally it appends a new room element with default
 * content and saves the whole document. A failed check shows a localized message and leaves the
 * window open, and a missing settings file throws FileNotFoundException.
 */
using System;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace Camera_Control {
    /// <summary>
    /// Interaction logic for AddRoom.xaml
    /// </summary>
    public partial class AddRoom : Window {
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
        private ResourceManager resourceManager;
        public AddRoom() {
            InitializeComponent();
            resourceManager = Camera_Control.Resources.Resources.ResourceManager; // To get localized strings
            log.Info("User started to create a new room");
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            log.Info("User closed the window without saving. The room won't be created.");
            this.Close();
        }

        /// <summary>
        /// Looks through every room in the settings file for one with the same number but a
        /// different id. The first match shows an OK/Cancel prompt, and that answer is the result:
        /// OK gives true and Cancel gives false. With no match the result is true, so true means
        /// the save may go ahead.
        /// </summary>
        private bool checkIfRoomNumberAlreadyExists(int idCaller, long number) {
            if (File.Exists(App.settings_file_path)) {
                XDocument doc = XDocument.Load(App.settings_file_path);
                var rooms = doc.Element("cameracontrolsettings").Element("roomSettings").Elements();
                foreach (var room in rooms) {
                    if (long.Parse(room.Element("RoomNumber").Value) == number && int.Parse(room.Attribute("id").Value) != idCaller) {
                        if (MessageBox.Show(resourceManager.GetString("StrRoomNumberAlreadyExists"), resourceManager.GetString("StrRoomNumberAlreadyExistsTitle"), MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.OK) {
                            return true;
                        } else {
                            return false;
                        }
                    }
                }
                log.Info("Finished reading information for a room number (number: " + number + ").");
                return true;
            } else {
                log.Error("Settings file not found while trying to read room information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);

            }
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e) {
            if (!File.Exists(App.settings_file_path)) {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            XDocument doc = XDocument.Load(App.settings_file_path);
            var rooms = doc.Element("cameracontrolsettings").Element("roomSettings").Elements();
            // Ends as the largest id in use. With no rooms it stays 0, so the first room gets id
            // 1. Ids 1, 3 and 7 give a new id of 8, even though 2 is free.
            int id = 0;

            foreach (var room in rooms) {
                id = Math.Max(id, int.Parse(room.Attribute("id").Value));
            }

            // This check runs before the empty check because an empty string passes IsDigitsOnly,
            // so only the next check catches an empty field.
            if (!IsDigitsOnly(RoomNumber.Text)) {
                log.Warn("User tried to create a room providing room's number as a string not entirely made of digits.");
                MessageBox.Show(resourceManager.GetString("StrRoomNumberNotDigits"), resourceManager.GetString("StrRoomNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (RoomNumber.Text == "") {
                log.Warn("User tried to create a room not providing room's number.");
                MessageBox.Show(resourceManager.GetString("StrRoomNumberEmpty"), resourceManager.GetString("StrRoomNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (!RoomNumber.Text.Equals("")) {
                long number = 0;
                // At this point the text is non-empty ASCII digits, so TryParse fails only on
                // overflow, as with 9223372036854775808. The equality test also turns away exactly
                // long.MaxValue.
                if (!long.TryParse(RoomNumber.Text, out number) || long.Parse(RoomNumber.Text) <= long.MinValue || long.Parse(RoomNumber.Text) >= long.MaxValue) {
                    log.Warn("User tried to create a room providing a value to be assigned to room's number that is too big.");
                    MessageBox.Show(resourceManager.GetString("StrRoomNumberTooBig"), resourceManager.GetString("StrRoomNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // id + 1 is the new room's id, and no existing room has it, so any room already using
            // this number triggers the prompt. A false result means the user cancelled and nothing
            // is written.
            if (!checkIfRoomNumberAlreadyExists(id + 1, long.Parse(RoomNumber.Text)))
                return;
            else {
                // Builds a room skeleton with an empty Cameras list and a RoomConfiguration. That
                // configuration has blank recording PC fields and four KVM output ports numbered 1
                // to 4, each with KVMId 0.
                XElement newRoom = new XElement("room");
                newRoom.Add(new XAttribute("id", (id + 1).ToString()));
                newRoom.Add(new XElement("RoomNumber", RoomNumber.Text));
                newRoom.Add(new XElement("RoomName", RoomName.Text));
                newRoom.Add(new XElement("RoomDescription", RoomDescription.Text));
                newRoom.Add(new XElement("Cameras"));

                XElement roomConfiguration = new XElement("RoomConfiguration");

                roomConfiguration.Add(new XElement("RecordingPCIPAddress"));
                roomConfiguration.Add(new XElement("RecordingPCDeviceId"));

                XElement kvmOutputPorts = new XElement("KVMOutputPorts");

                XElement kvmOutputPort1 = new XElement("KVMOutputPort");
                kvmOutputPort1.Add(new XAttribute("number", 1));
                kvmOutputPort1.Add(new XAttribute("KVMId", 0));

                XElement kvmOutputPort2 = new XElement("KVMOutputPort");
                kvmOutputPort2.Add(new XAttribute("number", 2));
                kvmOutputPort2.Add(new XAttribute("KVMId", 0));

                XElement kvmOutputPort3 = new XElement("KVMOutputPort");
                kvmOutputPort3.Add(new XAttribute("number", 3));
                kvmOutputPort3.Add(new XAttribute("KVMId", 0));

                XElement kvmOutputPort4 = new XElement("KVMOutputPort");
                kvmOutputPort4.Add(new XAttribute("number", 4));
                kvmOutputPort4.Add(new XAttribute("KVMId", 0));

                kvmOutputPorts.Add(kvmOutputPort1, kvmOutputPort2, kvmOutputPort3, kvmOutputPort4);
                roomConfiguration.Add(kvmOutputPorts);

                newRoom.Add(roomConfiguration);

                doc.Element("cameracontrolsettings").Element("roomSettings").Add(newRoom);

                // Rewrites the whole file. The window closes only after this save, so a check that
                // fails above keeps the typed values on screen for correction.
                doc.Save(App.settings_file_path);
                log.Info("User created a new room (ID: " + (id + 1) + ").");
                this.Close();
            }
        }

        /// <summary>
        /// Returns true for an empty string, since the loop never runs. Only '0' to '9' count, so a
        /// minus sign, a space or a non-ASCII digit makes it false.
        /// </summary>
        private bool IsDigitsOnly(string str) {
            foreach (char c in str) {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
    }
}
