/*
 * Shows a window that lists every DirectInput joystick by its instance GUID and lets the user pick
 * one. The user can click a list entry, press a button or move an axis on the device itself, or
 * tick the virtual device checkbox instead. The constructor acquires each joystick and starts one
 * polling task for it. Each task compares successive states and sends a list selection back to the
 * UI thread through the Dispatcher. Closing the window cancels the shared source, each loop
 * disposes its own joystick, and DirectInput is disposed after all tasks end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SharpDX.DirectInput;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Camera_Control.Input_Devices.Joysticks
{
    public partial class JoystickDiscover : Window
    {
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Signature that lets Dispatcher.BeginInvoke call SelectJoystickFromList with a list
        /// index.
        /// </summary>
        private delegate void SelectJoystickCallback(int state);
        /// <summary>
        /// Holds one polling task per acquired joystick, so StopThread can wait for all of them
        /// before disposing directInput.
        /// </summary>
        private List<Task> tasks = new List<Task>();
        /// <summary>
        /// The polling loops check source.IsCancellationRequested directly; the token given to
        /// Task.Run only keeps a task that has not started yet from starting.
        /// </summary>
        private CancellationTokenSource source = new CancellationTokenSource();
        private CancellationToken token;
        private InputDevicesConfiguration idc;
        private ResourceManager resourceManager;
        /// <summary>
        /// Every Joystick is created from this instance, so it has to outlive all of them.
        /// </summary>
        private DirectInput directInput;
        public JoystickDiscover(InputDevicesConfiguration idc)
		{
			InitializeComponent();
            log.Info("User started to search for connected joysticks");
		    resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            this.idc = idc;
            // Subscribed before any task starts, so closing the window in any way stops the
            // polling.
            this.Closing += new System.ComponentModel.CancelEventHandler(StopThread);
		    directInput = new DirectInput();

            token = source.Token;


            // Runs before enumeration; if the settings file is missing it throws out of the
            // constructor, and no joystick is acquired or polled.
            checkExistingVirtualJoysticks();

            IList<DeviceInstance> joysticks = new List<DeviceInstance>();
            foreach (var deviceInstance in directInput.GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AllDevices))
            {
                joysticks.Add(deviceInstance);
            }

            for (int i = 0; i < joysticks.Count; i++)
            {

                Joystick joystick = new Joystick(directInput, joysticks[i].InstanceGuid);
                // This GUID string is what UpdateJoystick looks up with IndexOf and what
                // ButtonAdd_Click passes to AddJoystick.
                connectedJoysticksList.Items.Add(joysticks[i].InstanceGuid.ToString());

                // Acquire the joystick
                joystick.Acquire();

                // The joystick variable is declared inside the loop body, so each lambda captures
                // its own device.
                tasks.Add(Task.Run(() => UpdateJoystick(joystick), token));
            }
        }
        /// <summary>
        /// The file must contain cameracontrolsettings/joystickSettings, and every child must have
        /// a JoystickGUID element. For example, three "Virtual Device" entries leave the checkbox
        /// enabled, while four disable it.
        /// </summary>
        private void checkExistingVirtualJoysticks()
        {
            // Check if all 4 virtual devices are configured. If they are, disable the virtual device checkbox.
            XDocument xDoc;

            // Load settings file
            if (File.Exists(App.settings_file_path))
            {
                xDoc = XDocument.Load(App.settings_file_path);
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            int cnt = 0;
            foreach (XElement joystickConfig in xDoc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
            {
                if (joystickConfig.Element("JoystickGUID").Value == "Virtual Device")
                    cnt++;
            }

            // There are 4 possible virtual devices
            if (cnt == 4)
                this.virtualJoystickCheckbox.IsEnabled = false;
        }
        private void StopThread(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancel returns at once, so the window closes without waiting for the loops to
            // notice.
            source.Cancel();

            // Each joystick is released by its reading task; DirectInput once they have all ended
            Task.WhenAll(tasks).ContinueWith(_ => directInput.Dispose());
        }
		private void UpdateJoystick(Joystick joystick)
        {
            // Null on the first pass, so the first reading only seeds the comparison and can never
            // select anything.
            JoystickState previousState = null;
            while (!source.IsCancellationRequested){
                var state = joystick.GetCurrentState();

                var buttonPressed = false;
                for (int i = 0; i < state.Buttons.Length; i++)
                {
                    // Check if any button changed
                    if (previousState != null && state.Buttons[i] != previousState.Buttons[i])
                    {
                        buttonPressed = true;
                    }
                }

                if (previousState != null){

                // Check if there is a significant movement on the axes
                    if ((Math.Abs(state.X - previousState.X) > 1000 ||
                        Math.Abs(state.Y - previousState.Y) > 1000 ||
                        Math.Abs(state.Z - previousState.Z) > 1000)
                     || buttonPressed)
                    {

                        var position_on_list = connectedJoysticksList.Items.IndexOf(joystick.Information.InstanceGuid.ToString());

                        log.Info("User pressed or moved joystick (Instance GUID: " + joystick.Information.InstanceGuid.ToString() + ") and this value was selected from the list of connected joysticks");

                        // BeginInvoke queues the selection on the UI thread without making the
                        // polling thread wait for it.
                        Dispatcher.BeginInvoke(new SelectJoystickCallback(this.SelectJoystickFromList), position_on_list);
                    }
                }

                previousState = state;
                // Samples are about 100 ms apart, so a slow drift of under 1000 per sample is
                // never detected.
                Thread.Sleep(100);
            }

            // The joystick is disposed here, after the loop has ended, so it is never freed while
            // GetCurrentState may still be running.
            joystick.Dispose();
        }
        private void SelectJoystickFromList(int position)
        {
            // Setting the index raises connectedJoysticksList_SelectionChanged, which unticks the
            // virtual checkbox.
            connectedJoysticksList.SelectedIndex = position;
            connectedJoysticksList.ScrollIntoView(connectedJoysticksList.SelectedItem);
        }

            private void ButtonCancel_Click(object sender, RoutedEventArgs e)
            {              
                    log.Info("User closed the window without saving. Joystick's configuration won't continue.");
                    this.Close();
              
            }

            private void ButtonAdd_Click(object sender, RoutedEventArgs e)   
            {

                // If both are set, the virtual checkbox wins.
                if (this.virtualJoystickCheckbox.IsChecked == true || this.connectedJoysticksList.SelectedItem != null){

                    if (this.virtualJoystickCheckbox.IsChecked == true)
                    {
                        MessageBoxResult result = MessageBox.Show(
                        resourceManager.GetString("StrVirtualDevice"),
                        resourceManager.GetString("StrVirtualDeviceTitle"), MessageBoxButton.YesNo, MessageBoxImage.Information);

                        // If YES, virtual device will be added
                        if (result == MessageBoxResult.Yes)
                        {
                            log.Info("User chose to add a virtual device and kept on configuring a new joystick.");
                            AddJoystick aj = new AddJoystick("Virtual Device", idc);
                            // Closing first fires StopThread and stops the polling. If the user
                            // answers No, this window stays open.
                            this.Close();
                            aj.Show();                        
                        }
                    }else{
                        log.Info("User seleted an instance GUID (" + this.connectedJoysticksList.SelectedItem + ") and kept on configuring a new joystick.");
                        AddJoystick aj = new AddJoystick(this.connectedJoysticksList.SelectedItem.ToString(), idc);
                        this.Close();
                        aj.Show();
                    }

                }else{
                    log.Warn("User tried to continue with the joystick configuration without selecting an instance GUID.");
                    MessageBox.Show(this.resourceManager.GetString("StrGUIDNotSelected"), this.resourceManager.GetString("StrGUIDNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            
            }

        private void VirtualCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            
                bool b = false;
                // Captures the state before the selection is cleared. Clearing a selected item
                // raises SelectionChanged, which unticks the box; for example, ticking it gives b
                // = true, then the box is briefly unticked, then set back to true.
                if (this.virtualJoystickCheckbox.IsChecked == true)
                {
                    b = true;
                }
                this.connectedJoysticksList.SelectedIndex = -1;
                this.virtualJoystickCheckbox.IsChecked = b;

            
        }

        /// <summary>
        /// Keeps a list selection and the virtual checkbox mutually exclusive.
        /// </summary>
        private void connectedJoysticksList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.virtualJoystickCheckbox.IsChecked = false;

        }


    }
}
