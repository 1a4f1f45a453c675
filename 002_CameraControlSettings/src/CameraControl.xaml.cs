/*
 * Main settings window that lists rooms from the XML settings file and, for the selected room, the
 * cameras whose IDs it references. ReadRoomsInformation rebuilds the room list from the file. When
 * the file is missing, it offers to write an empty skeleton or closes the window. Each add or
 * modify dialog is shown modally with ClosingRefresh hooked to its Closing event, so the room list
 * is reread after every edit. The previously selected room, remembered by ID in a static field, is
 * then selected again. Selecting a room triggers a camera lookup that reloads the file once per
 * camera ID.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using Camera_Control_Common;
using System.Windows.Controls;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using NLog;
using System.Resources;
using System.Security;
using Camera_Control.Input_Devices;
using Camera_Control.Output_Devices;
using Camera_Control.BQC_BTM;
using Camera_Control.Settings;

namespace Camera_Control
{
    /// <summary>
    /// Interaction logic for CameraControl.xaml
    /// </summary>
    public partial class CameraControl : Window
    {
        private static readonly NLog.ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Room ID to reselect after the list is rebuilt; -1 disables reselection. Being static, it
        /// keeps its value across instances of this window.
        /// </summary>
        private static int idLastSelectedRoom = -1;

        private ResourceManager resourceManager;

        public CameraControl()
        {
            InitializeComponent();

            // The same banner is written at each level from Trace to Error, so it appears in the
            // log whichever minimum level the NLog configuration uses.
            log.Trace(" ===================== APPLICATION STARTED ===================== ");
            log.Debug(" ===================== APPLICATION STARTED ===================== ");
            log.Info(" ===================== APPLICATION STARTED ===================== ");
            log.Warn(" ===================== APPLICATION STARTED ===================== ");
            log.Error(" ===================== APPLICATION STARTED ===================== ");

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            this.Closing += (sender, e) =>
            {
                log.Info(" ===================== APPLICATION CLOSED ===================== ");
            };

            // Runs during construction, so the missing-file prompt and a possible Close happen
            // before this constructor returns.
            ReadRoomsInformation();
        }

        public void ReadRoomsInformation()
        {
            log.Info("Started reading rooms' information.");

            // Clearing first makes the method safe to call repeatedly, since ClosingRefresh calls
            // it after every dialog.
            roomsList.Items.Clear();

            //Check if the settings file exists
            if (File.Exists(App.settings_file_path))
            {
                // Expects a cameracontrolsettings root with a roomSettings child. Every child
                // element of roomSettings becomes one Room, in file order, whatever its element
                // name.
                foreach (XElement r in XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("roomSettings").Elements())
                {
                    Room room = new Room(r);
                    roomsList.Items.Add(room);

                    log.Info("Read room (ID: " + room.Id + ") and added to the view");

                    //Set again the room that was selected when the information was cleared
                    if (idLastSelectedRoom != -1 && idLastSelectedRoom == room.Id)
                    {
                        // Restoring the selection raises roomsList_SelectionChanged, which refills
                        // the camera list for this room. Example: if room 3 was selected before a
                        // dialog closed, ClosingRefresh stored 3 and room 3 is selected again
                        // here.
                        roomsList.SelectedItem = room;
                    }
                }

                log.Info("Finished reading rooms' information.");
            }
            else
            {
                log.Info("Settings file not found. It should be located in: " + App.settings_file_path + ". Asking the user if he desires to let the program create a new one");
                //Asking the user if he desires to let the program create a new one
                if (MessageBox.Show(resourceManager.GetString("StrConfigFileNotFound"), resourceManager.GetString("StrConfigFileNotFoundTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    try
                    {
                        log.Info("The user choose to let the application create a new settings file. Started the creation of it.");

                        //Create a 'comment' XElement with declaration
                        XComment comment = new XComment("IT IS RECOMMENDED NOT TO MODIFY BY HAND THIS FILE. THIS ACTION COULD LEAD TO IRRESOLVABLE PROBLEMS WITH THE APPLICATION AND A CONSEQUENTLY LOSS OF ALL DATA");
                        //Create a declaration for first line
                        XDeclaration declaration = new XDeclaration("1.0", "utf-8", "no");
                        // The skeleton holds default speeds (slow 35, fast 65, zoom 50) and empty
                        // section elements, so later loads find every element they look up by
                        // name, such as roomSettings and cameraSettings.
                        XElement settings = new XElement("cameracontrolsettings",
                            new XElement("generalSettings",
                                new XElement("CameraMovementSpeed",
                                    new XElement("SlowMovementSpeed", 35),
                                    new XElement("FastMovementSpeed", 65),
                                    new XElement("ZoomMovementSpeed", 50)
                                )
                            ),
                            new XElement("roomSettings"),
                            new XElement("cameraSettings"),
                            new XElement("joystickSettings"),
                            new XElement("campadSettings"),
                            new XElement("inputDeviceSettings"),
                            new XElement("kvmSettings"),
                            new XElement("videoMixerSettings"),
                            new XElement("BQContactSettings"),
                            new XElement("BoxTerminalMultiSettings")
                        );
                        XDocument doc = new XDocument(declaration,
                            comment,
                            settings
                        );
                        // The room list is not reread after saving; it stays empty, which matches
                        // the empty roomSettings just written.
                        doc.Save(App.settings_file_path);
                    }
                    catch (Exception ex) when (ex is SecurityException || ex is UnauthorizedAccessException)
                    {
                        // Only security and access-denied failures are caught here; any other
                        // exception from building or saving the file propagates out of
                        // ReadRoomsInformation.
                        log.Error("The program wasn't able to access environmental variables or to write the settings file. Try to restart it with administrator privileges.");

                        //Alert the user
                        MessageBox.Show(resourceManager.GetString("StrNotAdminPrivileges"), resourceManager.GetString("StrNotAdminPrivilegesTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                        // Without a settings file the window has nothing to show, so it is closed
                        // after the alert.
                        this.Close();
                    }
                }
                else
                {
                    // The message below joins two resource strings around the entry assembly's
                    // folder, telling the user where the file must be placed by hand.
                    log.Info("The user choose not to let the application create a new settings file. The application will be closed.");

                    //Display a message explaining how the configuration file should be initialized by hand
                    MessageBox.Show(resourceManager.GetString("StrNotAutomaticConfigFileCreation1") + Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\" + resourceManager.GetString("StrNotAutomaticConfigFileCreation2"), resourceManager.GetString("StrNotAutomaticConfigFileCreationTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                    this.Close();
                }
            }
        }

        private void AddRoom_Click(object sender, RoutedEventArgs e)
        {
            AddRoom addRoom = new AddRoom();
            // Hooking Closing makes ClosingRefresh run as the dialog closes, before ShowDialog
            // returns, so the lists reflect the dialog's changes.
            addRoom.Closing += ClosingRefresh;
            addRoom.ShowDialog();
        }

        private void AddCamera_Click(object sender, RoutedEventArgs e)
        {
            if (roomsList.SelectedItem != null)
            {
                // A camera is added to a specific room, so a room must be selected first;
                // otherwise an error box is shown instead.
                AddCamera addCamera = new AddCamera((Room)roomsList.SelectedItem);
                addCamera.Closing += ClosingRefresh;
                addCamera.ShowDialog();
            }
            else
            {
                MessageBox.Show(resourceManager.GetString("StrRoomNotSelected"), resourceManager.GetString("StrRoomNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void roomsList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ModifyRoom modifyRoom = new ModifyRoom((Room)roomsList.SelectedItem);
            modifyRoom.Closing += ClosingRefresh;
            modifyRoom.ShowDialog();
        }

        private void camerasList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Both a room and a camera must be selected; otherwise the double-click does nothing.
            if (roomsList.SelectedItem != null && camerasList.SelectedItem != null)
            {
                ModifyCamera modifyCamera = new ModifyCamera((Room)roomsList.SelectedItem, (Camera)camerasList.SelectedItem);
                modifyCamera.Closing += ClosingRefresh;
                modifyCamera.ShowDialog();
            }
        }

        /// <summary>
        /// Shared Closing handler for the add and modify dialogs. It records the selected room's
        /// ID, or 0 when none is selected, then rebuilds the room list so ReadRoomsInformation can
        /// reselect that room.
        /// </summary>
        private void ClosingRefresh(object sender, CancelEventArgs e)
        {
            //Save the information of the last selected room in order to have again selected when updating from this window
            if (roomsList.SelectedItem != null)
            {
                idLastSelectedRoom = ((Room)roomsList.SelectedItem).Id;
            }
            else
            {
                idLastSelectedRoom = 0;
            }

            ReadRoomsInformation();
        }

        private void roomsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Cleared on every selection change, including when the selection becomes empty, so
            // cameras of a previously selected room never linger.
            camerasList.Items.Clear();

            if (roomsList.Items.Count != 0 && roomsList.SelectedItem != null)
            {
                // Room.Cameras supplies integer camera IDs, and each is resolved against the
                // settings file separately.
                foreach (int cameraId in ((Room)roomsList.SelectedItem).Cameras)
                {
                    camerasList.Items.Add(ReadCamerasInformation(cameraId));
                }
            }
        }

        //Reads the information of a single camera given its ID
        private Camera ReadCamerasInformation(int cameraId)
        {
            // Reloads the whole settings file on each call, so a room with N cameras reads the
            // file N times and each Camera reflects the file as it is now.
            log.Info("Started reading information for a camera (ID: " + cameraId + ").");

            //Check if the settings file exists
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Camera camera = null;

                foreach (XElement c in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    // Every cameraSettings child checked must carry a numeric id attribute, or the
                    // lookup throws. The first match wins and the loop stops.
                    if (int.Parse(c.Attribute("id").Value) == cameraId)
                    {
                        camera = new Camera(c);
                        break;
                    }
                }

                log.Info("Finished reading information for a camera (ID: " + cameraId + ").");

                // Returns null when no camera has the requested ID.
                return camera;

            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                // Unlike ReadRoomsInformation, nothing here recovers from a missing file; the
                // exception propagates out of roomsList_SelectionChanged.
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// These configuration windows are opened modally without ClosingRefresh, so the room and
        /// camera lists are not reread after they close.
        /// </summary>
        private void InputDevicesButton_Click(object sender, RoutedEventArgs e)
        {
            InputDevicesConfiguration inputDevicesConfiguration = new InputDevicesConfiguration();
            inputDevicesConfiguration.ShowDialog();
        }

        private void OutputDevicesButton_Click(object sender, RoutedEventArgs e)
        {
            OutputDevicesConfiguration outputDevicesConfiguration = new OutputDevicesConfiguration();
            outputDevicesConfiguration.ShowDialog();
        }

        private void BQCBTMButton_Click(object sender, RoutedEventArgs e)
        {
            BQCBTMConfiguration bQCBTMConfiguration = new BQCBTMConfiguration();
            bQCBTMConfiguration.ShowDialog();
        }

        private void CameraSpeed_Click(object sender, RoutedEventArgs e)
        {
            CameraMovementSpeed speedConfiguration = new CameraMovementSpeed();
            speedConfiguration.ShowDialog();
        }

        private void CameraSwitch_Click(object sender, RoutedEventArgs e)
        {
            CameraSwitchSetup cameraSwitchSetup = new CameraSwitchSetup();
            cameraSwitchSetup.ShowDialog();
        }

    }
}
