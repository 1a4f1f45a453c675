/*
 * Lets the user pick a connected campad, or a virtual one, and then opens AddCampad with that
 * choice. The constructor fills one list with every WMI Plug and Play device ID and with an ID
 * string for each IO-Warrior it opens. It then starts one polling task per IO-Warrior. A key press
 * selects the matching list entry: keyboard raw input arrives through OnKeyPressed, and IO-Warrior
 * reports go through StartIOWReading, DecodeButton and a dispatcher call to selectCampadFromList,
 * which also flashes that key's LED. Closing the window cancels the shared token source, and the
 * device handles are closed once every reading task has ended.
 */
using Camera_Control.Input_Devices.Campads.Campads_Keyboards;
using Camera_Control.Resources;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using RawInputProcessor;
using IOWarrior = Camera_Control_Client.IOWarrior;
using IowKitTypes = Camera_Control_Client.IowKitTypes;
using Camera_Control_Client.IowKitCs.Enums;

namespace Camera_Control.Input_Devices.Campads
{
    /// <summary>
    /// Interaction logic for CampadDiscover.xaml
    /// </summary>
    public partial class CampadDiscover : System.Windows.Window
    {
        /// <summary>
        /// Created in OnSourceInitialized, once the window has its native handle, rather than in
        /// the constructor.
        /// </summary>
        private RawPresentationInput _rawInput;
        private readonly static NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
        private InputDevicesConfiguration idc;
        System.Resources.ResourceManager resourceManager;
        private System.Threading.CancellationToken token;
        /// <summary>
        /// Shared by all reading tasks: StartIOWReading polls IsCancellationRequested and
        /// StopThread cancels it; token is its Token, passed to Task.Run.
        /// </summary>
        private CancellationTokenSource source = new CancellationTokenSource();
        /// <summary>
        /// One polling task per IO-Warrior; StopThread waits for all of them before closing any
        /// handle.
        /// </summary>
        private List<Task> tasks;
        /// <summary>
        /// Handles of the opened IO-Warriors, in the kit's own 1-based device order; written only
        /// in the constructor, then read by the tasks and StopThread.
        /// </summary>
        private List<nint> handleDev;
        /// <summary>
        /// Wraps one WMI device ID; GetUSBDevices returns a list of these.
        /// </summary>
        private class USBDeviceInfo
        {
            public USBDeviceInfo(string deviceID)
            {
                this.DeviceID = deviceID;
            }
            public string DeviceID { get; private set; }
        }

        public CampadDiscover(InputDevicesConfiguration idc)
        {
            this.idc = idc;
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            token = source.Token;
            tasks = new List<Task>();
            handleDev = new List<nint>();

            // Must run before the steps below, which fill connectedCampadsList and may disable
            // virtualCampadCheckbox, both created from the XAML.
            InitializeComponent();
            log.Info("User started to search for connected campads");

            // Registered before any reading task starts, so closing the window cancels them.
            this.Closing += new CancelEventHandler(StopThread);

            checkExistingVirtualCampads();

            // Campads connected by USB: their device IDs, as OnKeyPressed selects them
            foreach (USBDeviceInfo device in GetUSBDevices())
            {
                this.connectedCampadsList.Items.Add(device.DeviceID);
            }

            // IO-Warrior campads: open them and list each as "<product id>;<type>;<serial>", as StartIOWReading selects it
            IntPtr handle = IntPtr.Zero;
            try
            {
                // The returned handle is used only to tell whether an IO-Warrior is present; each
                // device's own handle is fetched below by index. A failure is logged and leaves
                // the handle zero, so IO-Warrior discovery is skipped and the window still opens.
                handle = IOWarrior.Functions.IowKitOpenDevice();
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            if (handle != IntPtr.Zero)
            {
                uint numOfDev = IOWarrior.Functions.IowKitGetNumDevs();
                // The kit numbers devices from 1 to IowKitGetNumDevs, hence the 1-based loop.
                for (uint i = 1; i <= numOfDev; ++i)
                {
                    handleDev.Add(IOWarrior.Functions.IowKitGetDeviceHandle(i));

                    // Enable the key matrix, whose reports (25, 26) DecodeButton reads
                    byte[] reportTry = { 0x18, 0x01, 0, 0, 0, 0, 0, 0 };
                    IOWarrior.Functions.IowKitWrite(handleDev.Last(), (uint)IOW_PIPE.SPECIAL_MODE, reportTry, IowKitTypes.IOW_REPORT_SIZE);

                    this.connectedCampadsList.Items.Add(GetIOWarriorDeviceId(handleDev.Last()));
                }
            }

            // Light the keys of each IO-Warrior and read them until the window closes
            foreach (nint currHandle in handleDev)
            {
                // A fresh buffer per device, created inside the loop, so each task reads into its
                // own array.
                byte[] report = new byte[IowKitTypes.IOW_REPORT_SIZE];
                InitializeLed(currHandle);
                // The token only keeps a task from starting if it is already cancelled; the loop
                // inside checks the source itself to stop.
                tasks.Add(Task.Run(() => StartIOWReading(currHandle, report), token));
            }

            log.Info("Finished listing the connected campads");
        }

        private void StopThread(object sender, CancelEventArgs e)
        {
            // Each StartIOWReading loop sees this at its next check, after its 10 ms sleep or an
            // LED flash in progress.
            source.Cancel();

            // The reading tasks use the handles until they end: close them after that
            Task.WhenAll(tasks).ContinueWith(_ =>
            {
                // ContinueWith runs even when a task ended by throwing a read error, so every
                // handle is still cancelled and closed; the window closes without waiting for
                // this.
                foreach (var currHandle in handleDev)
                {     
                    IOWarrior.Functions.IowKitCancelIo(currHandle, (uint)IOW_PIPE.SPECIAL_MODE);
                    IOWarrior.Functions.IowKitCloseDevice(currHandle);
                }
            });
        }

        /// <summary>
        /// Counts the campadSettings entries whose CampadDeviceID is "Virtual Device" and disables
        /// the virtual option when the count equals 4. A missing settings file is logged and
        /// thrown, which aborts the constructor.
        /// </summary>
        private void checkExistingVirtualCampads()
        {
            XDocument settingsFile;
            if (File.Exists(App.settings_file_path))
            {
                settingsFile = XDocument.Load(App.settings_file_path);
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            int virtualCampadsFound = 0;
            foreach (XElement element in settingsFile.Element("cameracontrolsettings").Element("campadSettings").Elements())
            {
                if (element.Element("CampadDeviceID").Value=="Virtual Device")
                {
                    virtualCampadsFound++;
                }
            }
            if (virtualCampadsFound==4)
            {
                this.virtualCampadCheckbox.IsEnabled = false;
            }
        }

        /// <summary>
        /// Queries every Plug and Play entity WMI reports, not only USB ones, and returns their
        /// DeviceID strings in the order received. The searcher is disposed as soon as Get returns;
        /// the collection is enumerated afterwards and disposed explicitly.
        /// </summary>
        private static List<USBDeviceInfo> GetUSBDevices()
        {
            List<USBDeviceInfo> devices = new List<USBDeviceInfo>();

            ManagementObjectCollection collection;
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity"))
                collection = searcher.Get();      

            foreach (var device in collection)
            {        
                devices.Add(new USBDeviceInfo(
                (string)device.GetPropertyValue("DeviceID")
                ));
            }

            collection.Dispose();
            return devices;
        }

        private void OnKeyPressed(object sender, RawInputEventArgs e)
        {
            //Device name is something like:
            //\??\HID#VID_FFFF&PID_1843#7&A72E2E9&0&0000#{FAKE-GUID}

            string name = e.Device.Name.Substring(0, e.Device.Name.LastIndexOf('#'));
            // Keeps the name up to its last '#', upper-cases it, turns each '#' into '\' and
            // removes any \\?\ prefix, so \\?\HID#VID_FFFF&PID_1843#7&A72E2E9&0&0000#{...} becomes
            // HID\VID_FFFF&PID_1843\7&A72E2E9&0&0000, the shape of the WMI device IDs in the list.
            selectCampadFromList(name.ToUpper().Replace('#','\\').Replace("\\\\?\\", ""));
        }

        private void selectCampadFromList(string DeviceID)
        {
            // IndexOf compares with Equals, so only an exact string is found; with no match it
            // returns -1, and setting SelectedIndex to -1 clears the selection. A changed
            // selection fires connectedCampadsList_SelectionChanged, which unchecks the virtual
            // option.
            int index = this.connectedCampadsList.Items.IndexOf(DeviceID);
            this.connectedCampadsList.SelectedIndex = index;
            log.Info("User pressed campad (Device ID: " + index +") and this value was selected from the list of connected campads");
            this.connectedCampadsList.ScrollIntoView(this.connectedCampadsList.SelectedItem);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            this.StartWndProcHandler();
            base.OnSourceInitialized(e);
        }

        private void StartWndProcHandler()
        {
            _rawInput = new RawPresentationInput(this, RawInputCaptureMode.ForegroundAndBackground);
            _rawInput.KeyPressed += OnKeyPressed;
        }

        /// <summary>
        /// Maps the bit index DecodeButton finds to the campad button number 1 to 24, e.g. bit 4 →
        /// button 1 and bit 0 → button 13; the button number minus one indexes ledCommandFromIndex.
        /// </summary>
        private static readonly Dictionary<int, int> buttonTranslator = new Dictionary<int, int> 
        { 
            { 4,1 }, { 13,2 }, { 22,3 },  { 31,4 },
            { 5,5 }, { 14,6 }, { 23,7 },  { 28,8 },
            { 6,9 }, { 15,10 }, { 20,11 }, { 29,12 },
            { 0,13 }, { 9,14 }, { 18,15 }, { 27,16 },
            { 1,17 }, { 10,18 }, { 19,19 }, { 24,20 },
            { 2,21 }, { 11,22 }, { 16,23 }, { 25,24 }
        };

        delegate void SelectCampadCallback(string state);
        /// <summary>
        /// Polls one IO-Warrior every 10 ms until the shared source is cancelled. A non-zero read
        /// length means a report arrived, and a decoded button flashes its LED on this thread
        /// before the device's entry is selected. A zero read with a non-zero last error throws,
        /// which ends only this device's task.
        /// </summary>
        void StartIOWReading(IntPtr handleDev, Byte[] report)
        {
            while (!source.IsCancellationRequested)
            {
                if (IOWarrior.Functions.IowKitReadNonBlocking(handleDev, (uint)IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE)!=0)
                {
                    int num = DecodeButton(report);
                    if (num!=-1)
                    {

                    // Blocks this loop for the 200 ms flash; buttons count from 1 and rows of
                    // ledCommandFromIndex from 0.
                    TurnOnLed(handleDev, num -1);

                    // The list belongs to the UI thread, so selection is marshalled there;
                    // BeginInvoke does not wait. The ID is rebuilt by the same function the
                    // constructor used for the entry, so IndexOf matches it.
                    base.Dispatcher.BeginInvoke(new SelectCampadCallback(selectCampadFromList), new Object[] { GetIOWarriorDeviceId(handleDev) });
                    }
                }
                else
                {
                    uint lastError = IOWarrior.Functions.GetLastError();
                    if (lastError != 0)
                    {
                        throw new Exception("There was an error while trying to read from an IO warrior keyboard. The error was: " + lastError);
                    }
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Builds "&lt;product id&gt;;&lt;model name&gt;;&lt;serial number&gt;"; devices other than
        /// IOW40 and IOW56 still get an entry, with "(NotSupported)" in the model name. The serial
        /// number is appended as the kit writes it into the StringBuilder.
        /// </summary>
        private static string GetIOWarriorDeviceId(IntPtr handleDev)
        {
            System.Text.StringBuilder serialNumber = new StringBuilder();
            IOWarrior.Functions.IowKitSetTimeout(handleDev, 1000);
            uint productId = IOWarrior.Functions.IowKitGetProductId(handleDev);
            string deviceId = productId.ToString() + ";";
             switch (productId)
            {
                case (uint)IOW_DEVICE.IOW40:
                    deviceId = deviceId + "IO-Warrior40;";
                    break;
                case (uint)IOW_DEVICE.IOW56:
                    deviceId = deviceId + "IO-Warrior56;";
                    break;
                case (uint)IOW_DEVICE.IOW24_:
                    deviceId = deviceId + "IO-Warrior24 (NotSupported);";
                    break;
                default:
                    deviceId = deviceId + "IO-WarriorUnknown (NotSupported);";
                    break;
            }

            IOWarrior.Functions.IowKitGetSerialNumber(handleDev, serialNumber);
            deviceId = deviceId + serialNumber.ToString();

            return deviceId;
        }

        /// <summary>
        /// Sends three special-mode reports before reading starts; only the first write is checked,
        /// and a failure with a non-zero last error is logged as a warning without stopping
        /// discovery.
        /// </summary>
        private static void InitializeLed(IntPtr currHandle)
        {
            byte[] bytes = { 1, 1, 0, 0, 0, 0, 0, 0 };
            if (IOWarrior.Functions.IowKitWrite(currHandle, (uint)IOW_PIPE.SPECIAL_MODE, bytes, IowKitTypes.IOW_REPORT_SIZE) == 0)
            {
                uint lastError = IOWarrior.Functions.GetLastError();
                if (lastError != 0)
                {
                    log.Warn("GetLastError not zero: " + lastError);
                }
            }

            byte[] bytes2 = { 2, 196, 64, 6, 0, 0, 0, 0 };
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IOW_PIPE.SPECIAL_MODE, bytes2, IowKitTypes.IOW_REPORT_SIZE);

            byte[] bytes3 = { 2, 196, 66, 6, 0, 0, 0, 0 };
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IOW_PIPE.SPECIAL_MODE, bytes3, IowKitTypes.IOW_REPORT_SIZE);
        }
        
        /// <summary>
        /// Writes two fixed reports, one built from the button's ledCommandFromIndex row, two more
        /// fixed ones, pauses 200 ms, then writes a last report from the same row. Each row
        /// supplies the third, fifth and sixth bytes; button must lie from 0 to 23, the table's
        /// rows.
        /// </summary>
        private static void TurnOnLed(IntPtr currHandle, int button)
        {
            byte[] bytes0= { 2, 196, 64, 2, 0, 0, 0, 0 };
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IOW_PIPE.SPECIAL_MODE, bytes0, IowKitTypes.IOW_REPORT_SIZE);

            byte[] bytes00= { 2, 196, 66, 2, 0, 0, 0, 0 };
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IOW_PIPE.SPECIAL_MODE, bytes00, IowKitTypes.IOW_REPORT_SIZE);

            byte[] bytes = { 2, 196, ledCommandFromIndex[button,0], 2, ledCommandFromIndex[button,1], ledCommandFromIndex[button,2], 0, 0 };
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IOW_PIPE.SPECIAL_MODE, bytes, IowKitTypes.IOW_REPORT_SIZE);

            byte[] bytes2= { 2, 196, 64, 6, 0, 0, 0, 0 };
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IOW_PIPE.SPECIAL_MODE, bytes2, IowKitTypes.IOW_REPORT_SIZE);

            byte[] bytes3 = { 2, 196, 66, 6, 0, 0, 0, 0 };
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IOW_PIPE.SPECIAL_MODE, bytes3, IowKitTypes.IOW_REPORT_SIZE);

            Thread.Sleep(200);

            byte[] bytes4 = { 2, 196, ledCommandFromIndex[button,0], 6, ledCommandFromIndex[button,1], ledCommandFromIndex[button,2], 0, 0 };
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IOW_PIPE.SPECIAL_MODE, bytes4, IowKitTypes.IOW_REPORT_SIZE);
        }

        /// <summary>
        /// Gives the button number for a report with ID 25 or 26, and -1 for any other ID or when
        /// bytes 1 to 4 have no bit set. Each set bit yields index bit + 8 × (byte − 1), plus 32
        /// for report 26; bits are tested in rising order, so the highest one wins. Example: report
        /// 25 with bytes[2] = 0x02 gives 8 + 1 = 9, which buttonTranslator turns into button 14.
        /// </summary>
        private static int DecodeButton(byte[] bytes)
        {
            int retVal = -1;
            if (bytes[0] == 25)
            {
                Int16 offset = 0;
                for (Int16 index = 1; index < 5; index++)
                {
                    if ((bytes[index] & 0x1) != 0)
                    {
                        retVal = 0 + offset;
                    }
                    if ((bytes[index] & 0x2) != 0)
                    {
                        retVal = 1 + offset;
                    }
                    if ((bytes[index] & 0x4) != 0)
                    {
                        retVal = 2 + offset;
                    }
                    if ((bytes[index] & 0x8) != 0)
                    {
                        retVal = 3 + offset;
                    }
                    if ((bytes[index] & 0x10) != 0)
                    {
                        retVal = 4 + offset;
                    }
                    if ((bytes[index] & 0x20) != 0)
                    {
                        retVal = 5 + offset;
                    }
                    if ((bytes[index] & 0x40) != 0)
                    {
                        retVal = 6 + offset;
                    }
                    if ((bytes[index] & 0x80) != 0)
                    {
                        retVal = 7 + offset;
                    }

                    offset = (Int16)(offset + 8);
                }
            }
            if (bytes[0] == 26)
            {
                Int16 offset = 0;
                for (Int16 index = 1; index < 5; index++)
                {
                    if ((bytes[index] & 0x1) != 0)
                    {
                        retVal = 32 + offset;
                    }
                    if ((bytes[index] & 0x2) != 0)
                    {
                        retVal = 33 + offset;
                    }
                    if ((bytes[index] & 0x4) != 0)
                    {
                        retVal = 34 + offset;
                    }
                    if ((bytes[index] & 0x8) != 0)
                    {
                        retVal = 35 + offset;
                    }
                    if ((bytes[index] & 0x10) != 0)
                    {
                        retVal = 36 + offset;
                    }
                    if ((bytes[index] & 0x20) != 0)
                    {
                        retVal = 37 + offset;
                    }
                    if ((bytes[index] & 0x40) != 0)
                    {
                        retVal = 38 + offset;
                    }
                    if ((bytes[index] & 0x80) != 0)
                    {
                        retVal = 39 + offset;
                    }

                    offset = (Int16)(offset + 8);
                }
            }
            if (retVal != -1)
            {
                return buttonTranslator[retVal];
            }
            else
            {
                return retVal;
            }
        }
        
        private void ButtonAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The virtual option is checked first; without it a list entry must be selected.
            if (virtualCampadCheckbox.IsChecked == true || this.connectedCampadsList.SelectedItem != null)
            {
                if (virtualCampadCheckbox.IsChecked == true)
                {
                    if (System.Windows.MessageBox.Show(resourceManager.GetString("StrVirtualDevice"), resourceManager.GetString("StrVirtualDeviceTitle"), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Information)
                            == MessageBoxResult.Yes)
                    {
                        log.Info("User chose to add a virtual device and kept on configuring a new campad.");
                        AddCampad addCampad = new AddCampad("Virtual Device", idc);
                        // Closing runs StopThread, which cancels the readers; their handles are
                        // closed once they finish.
                        this.Close();
                        addCampad.Show();
                    }
                }
                else
                {
                    log.Info("User seleted a device ID (" + this.connectedCampadsList.SelectedItem.ToString() + ") and kept on configuring a new campad.");
                    AddCampad addCampad = new AddCampad(this.connectedCampadsList.SelectedItem.ToString(), idc);
                    this.Close();
                    addCampad.Show();
                }
                    
            }
            else
            {
                log.Warn("User tried to continue with the campad configuration without selecting a Device ID.");
                System.Windows.MessageBox.Show(resourceManager.GetString("StrDeviceIDNotSelected"), resourceManager.GetString("StrDeviceIDNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. Campad's configuration won't continue.");
            this.Close();
        }

        /// <summary>
        /// Setting SelectedIndex to -1 can fire connectedCampadsList_SelectionChanged, which
        /// unchecks the box, so the state is read first and written back afterwards.
        /// </summary>
        private void VirtualCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            bool checkBoxValue=false;
            if (this.virtualCampadCheckbox.IsChecked == true)
            {
                checkBoxValue = true;
            }
            this.connectedCampadsList.SelectedIndex = -1;
            this.virtualCampadCheckbox.IsChecked = checkBoxValue;
        }

        private void connectedCampadsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the two choices exclusive: picking a listed device drops the virtual option.
            this.virtualCampadCheckbox.IsChecked = false;
        }

        /// <summary>
        /// One row per button, indexed by button number minus one; TurnOnLed copies a row's three
        /// bytes into its reports.
        /// </summary>
        private static byte[,] ledCommandFromIndex = { {0x42,0x01,0x00}, {0x42,0x02,0x00}, { 0x42,0x04,0x00 }, { 0x42,0x08,0x00 }, { 0x42,0x10,0x00 }, { 0x42,0x20,0x00 }, { 0x42,0x40,0x00 }, { 0x42,0x80,0x00 },
{ 0x42,0x00,0x01 }, { 0x42,0x00,0x02 }, { 0x42,0x00,0x04 }, { 0x42,0x00,0x08 }, { 0x40,0x01,0x00 }, { 0x40,0x02,0x00 }, { 0x40,0x04,0x00 }, { 0x40,0x08,0x00 }, { 0x40,0x10,0x00 }, 
{ 0x40,0x20,0x00 }, { 0x40,0x40,0x00 }, { 0x40,0x80,0x00 }, { 0x40,0x00,0x01 }, { 0x40,0x00,0x02 }, { 0x40,0x00,0x04 }, { 0x40,0x00,0x08 } };
    }
}
