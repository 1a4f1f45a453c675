using Camera_Control_Common;
using Camera_Control.Rooms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace Camera_Control {
    /// <summary>
    /// Interaction logic for ModifyRoom.xaml
    /// </summary>
    public partial class ModifyRoom : Window {
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
        private Room room;
        ResourceManager resourceManager;
        /// <summary>
        /// room must be non-null, since its Id and fields are read during construction.
        /// </summary>
        public ModifyRoom(Room room) {
            this.room = room;
            InitializeComponent();
            log.Info("User started to edit a room (ID: " + room.Id + ").");
            resourceManager = Camera_Control.Resources.Resources.ResourceManager; // To get localized strings
            title.Content = resourceManager.GetString("StrModifyRoom") + " #" + room.Number;
            RoomNumber.Text = room.Number.ToString();
            RoomName.Text = room.Name;
            RoomDescription.Text = room.Description;
        }

        private void ButtonConfigureKeys_Click(object sender, RoutedEventArgs e) {
            RoomConfiguration roomConfiguration = new RoomConfiguration(room);
            roomConfiguration.ShowDialog();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            log.Info("User closed the window without saving. The room won't be edited.");
            this.Close();
        }

        /// <summary>
        /// Despite the name, true means "go ahead": either no other room has this number, or the
        /// user pressed OK on the warning. False means the user cancelled. idCaller excludes the
        /// edited room, so keeping its own number never prompts. Only the first conflicting room
        /// triggers the prompt.
        /// </summary>
        private bool CheckIfRoomNumberAlreadyExists(int idCaller, long number) {
            if (File.Exists(App.settings_file_path)) {
                XDocument doc = XDocument.Load(App.settings_file_path);
                var rooms = doc.Element("cameracontrolsettings").Element("roomSettings").Elements();
                foreach (var room in rooms) {
                    // Throws FormatException if any stored RoomNumber is not a valid long.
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
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);

            }
        }

        /// <summary>
        /// checks if the room number is valid and whether the user accepts a number already in use
        /// if so, the room is modified
        /// if not, it returns without doing anything
        /// </summary>
        private void ButtonModify_Click(object sender, RoutedEventArgs e) {

            if (File.Exists(App.settings_file_path)) {
                // Loaded again inside CheckIfRoomNumberAlreadyExists before this copy is saved, so
                // the duplicate check compares against the numbers stored on disk.
                XDocument doc = XDocument.Load(App.settings_file_path);
                var rooms = doc.Element("cameracontrolsettings").Element("roomSettings").Elements();

                foreach (var roomElement in rooms) {
                    if (int.Parse(roomElement.Attribute("id").Value) == room.Id) {
                        // Empty text passes IsDigitsOnly, so it is rejected by the check below.
                        if (!IsDigitsOnly(RoomNumber.Text)) {
                            log.Warn("User tried to edit a room providing room's number as a string not entirely made of digits.");
                            MessageBox.Show(resourceManager.GetString("StrRoomNumberNotDigits"), resourceManager.GetString("StrRoomNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (RoomNumber.Text == "") {
                            log.Warn("User tried to edit a room not providing room's number.");
                            MessageBox.Show(resourceManager.GetString("StrRoomNumberEmpty"), resourceManager.GetString("StrRoomNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (!RoomNumber.Text.Equals("")) {
                            long number = 0;
                            // Digits only means no sign. Text above 9223372036854775807 fails
                            // TryParse, and exactly that value fails >=.
                            if (!long.TryParse(RoomNumber.Text, out number) || long.Parse(RoomNumber.Text) <= long.MinValue || long.Parse(RoomNumber.Text) >= long.MaxValue) {
                                log.Warn("User tried to edit a room providing a value to be assigned to room's number that is too big.");
                                MessageBox.Show(resourceManager.GetString("StrRoomNumberTooBig"), resourceManager.GetString("StrRoomNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }

                        if (!CheckIfRoomNumberAlreadyExists(int.Parse(roomElement.Attribute("id").Value), long.Parse(RoomNumber.Text)))
                            return;
                        else {
                            // The text is stored as typed, so leading zeros are kept.
                            roomElement.Element("RoomNumber").Value = RoomNumber.Text;
                            roomElement.Element("RoomName").Value = RoomName.Text;
                            roomElement.Element("RoomDescription").Value = RoomDescription.Text;

                            doc.Save(App.settings_file_path);
                            log.Info("User edited a room (ID: " + room.Id + ").");

                            this.Close();
                            return;
                        }
                    }
                }
            } else {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e) {
            log.Info("User pressed the button to delete a room (ID: " + room.Id + ").");
            MessageBoxResult result = MessageBox.Show(resourceManager.GetString("StrDeleteRoom"), resourceManager.GetString("StrDeleteRoomTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes) {
                log.Info("User choose to delete the room.");
                if (File.Exists(App.settings_file_path)) {
                    XDocument doc = XDocument.Load(App.settings_file_path); // This is done as soon as the user clicks the button to delete a room
                    var rooms = doc.Element("cameracontrolsettings").Element("roomSettings").Elements().ToList();
                    // Built from every room before the target room is removed, so its camera list
                    // is still available after its element is gone.
                    Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>(); // This dictionary has key: room's id, value: list of the cameras' id for that room

                    // For each room in the settings file, add key and value to dictionary
                    // If the current room element is the one whose id is the same as the room's to be deleted, remove that element from the settings file
                    foreach (var roomElement in rooms) {
                        List<int> list = new List<int>();
                        // Descendants includes nested elements as well, and every one must parse
                        // as int.
                        var cameras = roomElement.Element("Cameras").Descendants();
                        foreach (var camera in cameras) {
                            list.Add(int.Parse(camera.Value));
                        }
                        int id = int.Parse(roomElement.Attribute("id").Value);
                        // Add throws ArgumentException if two rooms share an id.
                        dictionary.Add(id, list);
                        if (id == room.Id) {
                            // Removing inside the loop is fine here because rooms is a ToList
                            // snapshot.
                            roomElement.Remove();
                        }
                    }

                    // For each CamPad's button assigned to "Select room", check its parameter; if it's the same as the room to be deleted's id, remove it from the settings file
                    var campads = doc.Element("cameracontrolsettings").Element("campadSettings").Elements();
                    foreach (var campad in campads) {
                        var buttons = campad.Element("CampadKeyAssignment").Elements();
                        foreach (var button in buttons) {
                            // Snapshot, so removing an action does not end the enumeration early.
                            var actions = button.Elements().ToList();
                            foreach (var button_action in actions) {
                                if (button_action.Value == "SELECT_ROOM")
                                    if (int.Parse(button_action.Attribute("param").Value) == room.Id)
                                        button_action.Remove();
                            }
                        }
                    }

                    // For each joystick's button assigned to "Select room", check its parameter; if it's the same as the room to be deleted's id, remove it from the settings file
                    var joysticks = doc.Element("cameracontrolsettings").Element("joystickSettings").Elements();
                    foreach (var joystick in joysticks) {
                        var buttons = joystick.Element("JoystickKeyAssignment").Elements();
                        foreach (var button in buttons) {
                            var actions = button.Elements().ToList();
                            foreach (var button_action in actions) {
                                if (button_action.Value == "SELECT_ROOM")
                                    if (int.Parse(button_action.Attribute("param").Value) == room.Id)
                                        button_action.Remove();
                            }
                        }
                    }

                    log.Info("User deleted a room (ID: " + room.Id + ") and all of its assignation in campads and joysticks' buttons.");

                    // Save the changes
                    doc.Save(App.settings_file_path);

                    // Check if there are cameras in the room that are the only ones to belong to that room,
                    // if that's the case, the cameras are also permanently removed from the settings file
                    var cameraSettingsElements = doc.Element("cameracontrolsettings").Element("cameraSettings").Elements();
                    List<Camera> camerasToBeDeleted = new List<Camera>();
                    foreach (var camera in cameraSettingsElements) {
                        int cId = int.Parse(camera.Attribute("id").Value);
                        // Throws KeyNotFoundException if the room's id is missing from the file.
                        // Example: room 1 has cameras [3, 4] and room 2 has [4]; deleting room 1
                        // deletes only camera 3.
                        if (dictionary[room.Id].Contains(cId) && !dictionary.Any(x => x.Key != room.Id && x.Value.Contains(cId))) {
                            // If the current camera's id is contained in the list of camera id of the room to be deleted, but it's not contained in the camera id list of any other room
                            camerasToBeDeleted.Add(new Camera(camera));
                        }
                    }
                    foreach (var camera in camerasToBeDeleted) {
                        // The window is never shown. DeleteCamera loads, saves and closes it, so n
                        // cameras mean n load and save cycles.
                        ModifyCamera modifyCamera = new ModifyCamera(room, camera);
                        modifyCamera.DeleteCamera();
                    }

                    this.Close();
                    return;
                } else {
                    log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                }
            } else {
                log.Info("User choose not to delete the room.");
            }
        }

        private bool IsDigitsOnly(string str) {
            foreach (char c in str) {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
    }
}
