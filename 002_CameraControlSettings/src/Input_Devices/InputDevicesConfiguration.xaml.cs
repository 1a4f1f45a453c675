using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Camera_Control.Resources;
using Camera_Control_Common;
using System.Management;
using Camera_Control.Input_Devices.Joysticks;
using Camera_Control.Input_Devices.Campads;
using System.Xml.Linq;
using System.ComponentModel;
using System.Resources;
using System.IO;
using System.Windows.Input;
using NLog;

namespace Camera_Control.Input_Devices
{
    public partial class InputDevicesConfiguration : Window{

        // Create logger
        private static readonly NLog.ILogger log = LogManager.GetCurrentClassLogger();

        private System.Resources.ResourceManager resourceManager;

        // Constructor
        public InputDevicesConfiguration(){

            // This must run before the readers below, which fill joysticksList, campadsList and
            // inputDevicesList defined in the XAML.
            InitializeComponent();

            log.Info("User started input devices configuration");

            // The click handlers take message-box texts from this, so it has to be set before the
            // window is shown.
            this.resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // Read joysticks from the settings file and add to the xaml list
            readJoystickInformation();

            // Read campads from the settings file and add to the xaml list
            readCampadInformation();

            // Read input devices from the settings file and add to the xaml list
            readInputDevicesInformation();

            // Handle closing event
            Closing += delegate {
                log.Info("User ended input devices configuration");
            };

        }

        // Read joystick information from the settings file and add to the xaml list
        public void readJoystickInformation(){
            
            log.Info("Started reading joysticks' information.");

            // Clear the current list
            joysticksList.Items.Clear();

            // Read the XML file and create the joystick objects
            if (File.Exists(App.settings_file_path)){
                // The file is loaded again on every call, so the list shows what is on disk now. A
                // missing root or section element ends in a NullReferenceException, and a
                // non-numeric id or number ends in a FormatException.
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Read joysticks one by one
                foreach (XElement joystickElement in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                {
                    // Read the joystick's buttons layout
                    int buttonsLayoutId = joystickElement.Element("JoystickButtonsLayoutId") == null ? 0 : int.Parse(joystickElement.Element("JoystickButtonsLayoutId").Value);

                    // Create the object and add to the list
                    Joystick joystick = new Joystick(int.Parse(joystickElement.Attribute("id").Value), // ID from the xaml list
                            joystickElement.Element("JoystickName").Value, // Joystick's name
                            long.Parse(joystickElement.Element("JoystickNumber").Value), // Joystick's number
                            joystickElement.Element("JoystickGUID").Value, // Joystick's GUID
                            buttonsLayoutId); // Joystick's buttons layout
                    log.Info("Read joystick (ID: " + joystick.Id.ToString() + ") and added to the view");
                    // joysticksList_MouseDoubleClick and ButtonAddInputDevice_Click cast
                    // SelectedItem back to Joystick, so only Joystick objects may be added here.
                    joysticksList.Items.Add(joystick);
                }

                log.Info("Finished reading rooms' information.");
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                // When this is reached from the constructor, the window cannot be created.
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

        }

        // Read input devices information from the settings file and add to the xaml list
        public void readInputDevicesInformation()
        {

            log.Info("Started reading input devices' information.");

            // Clear the current list
            inputDevicesList.Items.Clear();

            // Read the XML file and create the input device objects
            if (File.Exists(App.settings_file_path))
            {
                // The list is cleared before loading, so repeated calls through ClosingRefresh
                // replace the entries instead of adding to them.
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Read input devices one by one
                foreach (XElement inputDeviceElement in doc.Element("cameracontrolsettings").Element("inputDeviceSettings").Elements())
                {
                    // Create the object and add to the list
                    InputDevice inputDevice = new InputDevice(int.Parse(inputDeviceElement.Attribute("id").Value), // ID from the xaml list
                            inputDeviceElement.Element("InputDeviceName").Value, // Name
                            int.Parse(inputDeviceElement.Element("JoystickID").Value), // Joystick's
                            int.Parse(inputDeviceElement.Element("CampadID").Value)); // Campad's
                    log.Info("Read input device (ID: " + inputDevice.Id.ToString() + ") and added to the view");
                    // The list shows an input device by its ToString, which returns the name.
                    inputDevicesList.Items.Add(inputDevice);
                }

                log.Info("Finished reading rooms' information.");
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

        }

        // Read campad information from the settings file and add to the xaml list
        public void readCampadInformation()
        {

            log.Info("Started reading campads' information.");

            // Clear the current list
            campadsList.Items.Clear();

            // Read the XML file and create the campad objects
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Read campads one by one
                foreach (XElement campadElement in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    // Create the object and add to the list
                    Campad campad = new Campad(int.Parse(campadElement.Attribute("id").Value), // ID from the xaml list
                            campadElement.Element("CampadName").Value, // Campad's name
                            long.Parse(campadElement.Element("CampadNumber").Value), // Campad's number
                            campadElement.Element("CampadDeviceID").Value, // Campad's device ID
                            int.Parse(campadElement.Element("CampadNumberOfKeys").Value)); // Number of keys
                    log.Info("Read campad (ID: " + campad.Id.ToString() + ") and added to the view");
                    // campadsList_MouseDoubleClick and ButtonAddInputDevice_Click cast
                    // SelectedItem back to Campad.
                    campadsList.Items.Add(campad);
                }

                log.Info("Finished reading campads' information.");
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

        }

        // Goes to the interface to add a new joystick
        private void AddJoystick_Click(object sender, RoutedEventArgs e){
            JoystickDiscover joystickDiscoverPage = new JoystickDiscover(this);
            // No ClosingRefresh is attached here, unlike the modify and add dialogs. This window
            // is passed to the dialog instead.
            joystickDiscoverPage.ShowDialog();
        }

        // Event to open the interface to modify a joystick that was clicked on
        private void joysticksList_MouseDoubleClick(object sender, MouseButtonEventArgs e){
            // A double-click with no row selected leaves SelectedItem null, and nothing opens.
            if (joysticksList.SelectedItem != null)
            {
                ModifyJoystick modifyJoystickPage = new ModifyJoystick((Joystick)joysticksList.SelectedItem);
                // Subscribe before ShowDialog, which blocks until the dialog closes. A handler
                // added after it would miss the Closing event.
                modifyJoystickPage.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
                modifyJoystickPage.ShowDialog();
            }
        }

        // Event for when the button to delete an input device is pressed
        private void ButtonDeleteInputDevice_Click(object sender, RoutedEventArgs e) {

            // With ?. a missing CommandParameter logs an empty id here instead of throwing.
            log.Info("User pressed the button to delete an input device (ID: " + ((Button)e.Source).CommandParameter?.ToString() + ").");

            // Only Yes deletes anything. No or closing the box goes to the else branch.
            if (MessageBox.Show(resourceManager.GetString("StrDeleteInputDevice"), resourceManager.GetString("StrDeleteInputDeviceTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning).Equals(MessageBoxResult.Yes))
            {
                if (File.Exists(App.settings_file_path))
                {
                    // The current file is reloaded so the removal applies to its latest contents
                    // and not to what the list last showed.
                    XDocument doc = XDocument.Load(App.settings_file_path);
                    // Get the elements
                    foreach (XElement inputDeviceElement in doc.Element("cameracontrolsettings").Element("inputDeviceSettings").Elements())
                    {
                        // If this is the correct input device
                        if (int.Parse(inputDeviceElement.Attribute("id").Value) == int.Parse(((Button)e.Source).CommandParameter.ToString()))
                        {
                            // Only the first element with a matching id is removed. Duplicates
                            // with the same id stay in the file.
                            inputDeviceElement.Remove();
                            // Stop right after Remove so the lazy Elements() enumeration does not
                            // go on past the detached node.
                            break;
                        }
                    }

                    // This is logged whether or not a matching element was found.
                    log.Info("User deleted an input device (ID: " + ((Button)e.Source).CommandParameter?.ToString() + ").");

                    // Save XML document
                    doc.Save(App.settings_file_path);

                    // Refresh input devices view
                    readInputDevicesInformation();
                }
                else
                {
                    log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    // Here the exception leaves a click handler, not the constructor.
                    throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                }
            }
            else
            {
                log.Info("User choose not to delete the input device.");
            }
            
        }

        // Goes to the interface to add a new campad
        private void AddCampad_Click(object sender, RoutedEventArgs e){
            CampadDiscover campadDiscoverPage = new CampadDiscover(this);
            campadDiscoverPage.ShowDialog();
        }

        // Event to open the interface to modify a campad that was clicked on
        private void campadsList_MouseDoubleClick(object sender, MouseButtonEventArgs e){
            if (campadsList.SelectedItem != null)
            {
                // The selected item is handed to the dialog as is, so it has to be a Campad.
                ModifyCampad modifyCampadPage = new ModifyCampad((Campad)campadsList.SelectedItem);
                modifyCampadPage.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
                modifyCampadPage.ShowDialog();
            }
        }

        // Event to refresh settings when a page is closed
        private void ClosingRefresh(object sender, System.ComponentModel.CancelEventArgs e){
            // All three lists are rebuilt in the same order as in the constructor. Clearing them
            // also drops the current selection.
            readJoystickInformation();
            readCampadInformation();
            readInputDevicesInformation();
        }

        // Pressed to add a new input device
        private void ButtonAddInputDevice_Click(object sender, RoutedEventArgs e) {
            
            // Check if a joystick has been selected
            if (joysticksList.SelectedItem != null)
            {
                // Check if a campad has been selected
                if (campadsList.SelectedItem != null)
                {
                    // Open the interface to add the input device
                    AddInputDevice addInputDevicePage = new AddInputDevice((Joystick)joysticksList.SelectedItem, (Campad)campadsList.SelectedItem);
                    // As with the modify dialogs, the lists are refreshed on close only because
                    // this is subscribed before ShowDialog.
                    addInputDevicePage.Closing += new CancelEventHandler(ClosingRefresh);
                    addInputDevicePage.ShowDialog();
                }
                else
                {
                    // Warn the user
                    MessageBox.Show(resourceManager.GetString("StrCampadNotSelected"), resourceManager.GetString("StrCampadNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // Warn the user
                MessageBox.Show(resourceManager.GetString("StrJoystickNotSelected"), resourceManager.GetString("StrJoystickNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
