/*
 * Runs the main window of a camera control client that turns input from joysticks, keyboard-style
 * campads, IO warrior keyboards, BQ contacts polled over HTTP and BTM boxes announcing over UDP
 * into gRPC commands for a core service. The constructor loads the XML settings into doc and
 * defers startup to the Loaded event, where CameraControlClient_Loaded finds which configured
 * devices are present, starts a background polling task per device, then sends CONNECT and one
 * SENDINPUTDEVICES per paired device. Button presses and contact or box events end in a settings
 * lookup that yields XElement actions, and ExecuteAction turns each action's text into
 * SendCameraCommand calls, sometimes after a first query whose reply selects data from doc.
 * Background loops hand work to the UI thread with Dispatcher.BeginInvoke and share tokenSource,
 * which StopThread cancels when the window closes. LogToConsole writes both to the on-screen list
 * box and to NLog, so it has to run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Win32;
using GrpcServiceProvider;
using RawInputProcessor;
using SharpDX.DirectInput;
using Zendeza.Framework.Interfaces.CameraControl;
using Camera_Control_Common;
using Camera_Control_Client.Virtual_Input_Devices.Campads;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.ComponentModel;
using System.Management;
using Joystick = SharpDX.DirectInput.Joystick;
using NLog;
using System.IO;
using System.Windows.Threading;

namespace Camera_Control_Client
{
    public partial class CameraControlClient : System.Windows.Window
    {
        /*
         * Main logging object of the current application using the NLog Framwork
         */
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the background Tasks started here for joystick polling, IO warrior reading, BQ
        /// contact polling and BTM actions; the code shown only adds to it and keeps the
        /// references.
        /// </summary>
        List<Task> tasks;
        /// <summary>
        /// Shared stop signal: every polling loop tests IsCancellationRequested on each pass, and
        /// StopThread cancels it on Closing. BTM action tasks also receive its Token at Task.Run,
        /// which only prevents tasks that have not started yet.
        /// </summary>
        CancellationTokenSource tokenSource;
        /// <summary>
        /// Raw input hook created in StartWndProcHandler once the window handle exists; its
        /// KeyPressed event feeds OnKeyPressed with keys from every keyboard, campads included,
        /// whether or not this window has focus.
        /// </summary>
        RawPresentationInput _rawInput;
        /*
         * API deviceInformation
         */
        List<string> connectedCampad;
        /// <summary>
        /// DirectInput joysticks found attached and acquired at startup. UpdateJoystick replaces an
        /// entry in place under _mutex when it reconnects a device, so each joystick keeps its
        /// index in the list.
        /// </summary>
        List<Joystick> connectedJoysticks;
        /// <summary>
        /// Entries have the form local IPv4 address;Virtual Device;Campad;settings id, so
        /// Split(";")[3] yields the campad settings id that ConnectToCoreService and Mi_Click read
        /// back.
        /// </summary>
        List<string> connectedVirtualCampad;
        /// <summary>
        /// Same four-field form as connectedVirtualCampad, with Joystick in the third field and the
        /// joystickSettings id in the fourth.
        /// </summary>
        List<string> connectedVirtualJoystick;
        /// <summary>
        /// Keys received so far from the campad named in previousCampadPressed; OnKeyPressed checks
        /// the list once it holds eight keys and then clears it.
        /// </summary>
        List<string> keyCombination;
        /// <summary>
        /// Device id of the campad that produced the last key; a key from a different campad starts
        /// a fresh list, so keys from two pads are not mixed in one sequence.
        /// </summary>
        string previousCampadPressed;
        /// <summary>
        /// Virtual joystick and campad pairs accepted by ConnectToCoreService;
        /// SetVirtualInputDevices turns each into an entry of the Virtual Devices menu.
        /// </summary>
        List<VirtualInputDevice> virtualInputDevices;

        /*
         * gRPC variables
         */
        GrpcService_Provider serviceProvider;
        /// <summary>
        /// gRPC stub taken from serviceProvider in CameraControlClient_Loaded; it is null until
        /// Loaded runs, and every SendCameraCommand call in this class goes through it.
        /// </summary>
        GrpcCameraControlManagement.GrpcCameraControlManagementClient client;

        /*
         * io warrior variables
         */
        /*
         * button number -> byte [] [linespostion] [3 int]
         */
        static byte[,] ledCommandFromIndex = 
        {
            {66,1,0},{66,2,0},{66,4,0},{66,8,0},{66,16,0},{66,32,0},{66,64,0},{66,128,0},
            {66,0,1},{66,0,2},{66,0,4},{66,0,8},{64,1,0},{64,2,0},{64,4,0},{64,8,0},
            {64,16,0},{64,32,0},{64,64,0},{64,128,0},{64,0,1},{64,0,2},{64,0,4},{64,0,8}
        };
        /*
         * button pressed -> button number
         */
        static Dictionary<int, int> buttonTranslator = new Dictionary<int, int>()
        {
            {4, 1},{13, 2},{22, 3},{31, 4},{5, 5},{14, 6},{23, 7},{28, 8},
            {6, 9},{15, 10},{20, 11},{29, 12},{0, 13},{9, 14},{18, 15},{27, 16},
            {1, 17},{10, 18},{19, 19},{24, 20},{2, 21},{11, 22},{16, 23},{25, 24},
        };
        /// <summary>
        /// Handles returned by IowKitGetDeviceHandle during GetIOWDevices; each gets InitializeLed
        /// and its own StartIOWReading task, and StopThread cancels I/O on and closes each one on
        /// exit.
        /// </summary>
        List<nint> handleDev;
        /// <summary>
        /// BQContact records parsed from BQContactSettings in file order. The list is filled before
        /// any reachability test, so ConnectToCoreService announces contacts that could not be
        /// reached too.
        /// </summary>
        List<BQContact> BQContacts;
        List<BoxTerminalMulti> BTMs;
        /// <summary>
        /// Last known state of the six inputs for each BQ contact that answered the first HTTP
        /// read. UpdateBQContact compares fresh readings with it, and GetBQContactAction writes the
        /// new state back after queuing actions.
        /// </summary>
        List<BQContactInputPort> portStatuses;
        List<AUIPBTMRelation> rel;
        /** 
        * Settings file to be called for retrieving the initial settings of the client.
        * Included the input devices' configuration
        */
        XDocument doc;
        /// <summary>
        /// Watches the settings file for LastWrite changes so OnSettingsChanged can reload doc;
        /// CloseWindow unhooks and disposes it.
        /// </summary>
        FileSystemWatcher _watcher;

        /// <summary>
        /// Creates every collection before InitializeComponent, loads the settings XML into doc,
        /// starts the file watcher and schedules the real startup for the Loaded event. The core
        /// address is read here, before the window is shown, because GetCoreIpAddress may open a
        /// modal dialog first. A SecurityException or any other failure is logged, shown in a
        /// message box and closes the window, which still runs StopThread because that handler is
        /// attached early.
        /// </summary>
        public CameraControlClient()
        {
            tasks = new List<Task>();
            tokenSource = new CancellationTokenSource();
            connectedCampad = new List<string>();
            connectedJoysticks = new List<Joystick>();
            connectedVirtualCampad = new List<string>();
            connectedVirtualJoystick = new List<string>();
            keyCombination = new List<string>();
            previousCampadPressed = "";
            virtualInputDevices = new List<VirtualInputDevice>();
            handleDev = new List<nint>();
            BQContacts = new List<BQContact>();
            BTMs = new List<BoxTerminalMulti>();
            portStatuses = new List<BQContactInputPort>();
            rel = new List<AUIPBTMRelation>();

            // Creates the XAML controls, among them ClientLoggingListBox and
            // VirtualDevicesMenuItem; LogToConsole and SetVirtualInputDevices depend on them
            // existing.
            InitializeComponent();
            handleDev.Clear();
            
            try
            {
                // FileSystemWatcher rejects a directory that does not exist, so the settings
                // directory is created first when missing.
                if (!Directory.Exists(App.ApplicationSettingsDirectory))
                {
                    Directory.CreateDirectory(App.ApplicationSettingsDirectory);
                }

                // StopThread is attached before anything that can throw, so closing the window
                // from a catch below still cancels the token and releases devices. CloseWindow is
                // attached later, only after a successful CONNECT.
                Closing += StopThread;

                // Read before the settings file is checked, so a missing core settings file
                // prompts for the address even when the settings file is also missing. The value
                // is captured by the Loaded lambda below.
                var coreIpAddress = GetCoreIpAddress();

                // A missing settings file is treated as fatal: the ApplicationException goes to
                // the general catch, which shows its message and closes the window.
                if (File.Exists(App.settings_file_path))
                {
                    doc = XDocument.Load(App.settings_file_path);
                }
                else
                {
                    throw new ApplicationException("Settings file '" + App.settings_file_path + "' does not exist");
                }

                // Filtering on the settings file name means writes to other files in the directory
                // do not reload doc.
                _watcher = new FileSystemWatcher(App.ApplicationSettingsDirectory, App.settings_file_name);

                _watcher.NotifyFilter = NotifyFilters.LastWrite;
                _watcher.Changed += new FileSystemEventHandler(OnSettingsChanged);
                // From here OnSettingsChanged can fire on a thread-pool thread at any time; it
                // marshals to the UI thread before replacing doc.
                _watcher.EnableRaisingEvents = true;

                ClientLoggingListBox.Items.Clear();
                rel.Clear();

                // The lambda discards the Task returned by CameraControlClient_Loaded, so errors
                // inside startup are handled only by that method's own catch and never reach this
                // constructor.
                this.Loaded += new RoutedEventHandler((s, e) => { CameraControlClient_Loaded(coreIpAddress); });
            }
            catch (Exception ex) when (ex is System.Security.SecurityException)
            {
                // Raised when the process lacks rights, for example to create the settings
                // directory; the same text goes to NLog and to a modal box before the window
                // closes.
                log.Error("The program wasn't able to access environmental variables. Try to restart it with administrator privileges.");
                MessageBox.Show("The program wasn't able to access environmental variables. Try to restart it with administrator privileges.", "Restart application with administrator privileges.", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
            }
            catch (Exception ex)
            {
                // Any other startup error, including a missing settings file or an unreadable core
                // settings file, is logged with its stack and shown with its message.
                log.Error(ex);
                MessageBox.Show("The program wasn't able to start correctly.\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Reloads doc when the watcher reports a write. The reload runs synchronously on the UI
        /// dispatcher, so doc is swapped on the thread that runs ExecuteAction and the key
        /// handlers; GetBTMAction and GetBQContactAction still read doc from their own threads.
        /// Only doc is replaced: connected devices, BQ contacts and the core connection set up at
        /// startup are not read again. A failed load, for example while the file is still being
        /// written, is logged and the previous document stays in use.
        /// </summary>
        private void OnSettingsChanged(object sender, FileSystemEventArgs e)
        {
            // Invoke blocks the watcher's thread until the UI thread has finished the reload, so
            // two change events are processed one after the other.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try {
                    LogToConsole("INFO", "Settings file " + App.settings_file_path + " changed, it will be reloaded");
                    // doc is replaced as a whole; code already iterating elements of the old
                    // document keeps working on those elements.
                    doc = XDocument.Load(App.settings_file_path);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            });
        }

        /// <summary>
        /// Startup sequence run once the window is loaded. ReadSettingsInformation fills
        /// connectedJoysticks, connectedCampad and the virtual lists, and StartBQContactReading
        /// fills BQContacts, before ConnectToCoreService announces them to the core. BTM listening
        /// begins before the gRPC client is created. Any exception is logged to the list box and
        /// the window stays open without a working connection.
        /// </summary>
        async Task CameraControlClient_Loaded(string coreIpAddress)
        {
            try
            {
                LogToConsole("INFO", " ===================== APPLICATION STARTED ===================== ");
                // Also starts joystick and IO warrior polling tasks as it finds devices.
                ReadSettingsInformation();
                // Awaited so every reachable contact has its portStatuses entry, and its polling
                // task, before the core is told about BQContacts.
                await StartBQContactReading();
                StartBTMReading();
                // serviceProvider owns the connection to the core at coreIpAddress; client is
                // taken from it and used for every command from here on.
                serviceProvider = new GrpcService_Provider(coreIpAddress);
                client = serviceProvider.GetCameraControlClient();
                // On refusal or failure the provider is disposed and cleared; the polling tasks
                // already started keep running, and only the virtual device menu and CloseWindow
                // depend on success.
                if (ConnectToCoreService())
                {
                    SetVirtualInputDevices();
                    // CloseWindow sends DISCONNECT, so it is attached only after CONNECT
                    // succeeded; as the second Closing handler it runs after StopThread.
                    Closing += CloseWindow;
                }
                else
                {
                    serviceProvider.Dispose();
                    serviceProvider = null;
                }


            }
            catch (Exception ex)
            {
                // Covers the whole sequence, so a failure in ReadSettingsInformation skips BQ
                // contacts, BTM listening and the core connection alike.
                LogToConsole("ERROR", "An unexpected error happened during startup: " + ex.Message);
            }
        }

        //BQ CONTACT SET-UP

        private async Task StartBQContactReading()
        {
            // Each BQContactSettings child must have an id attribute and BQContactNumber,
            // BQContactName, BQContactDescription and BQContactIPAddress elements; a missing or
            // non-numeric value throws here, outside the per-contact try, so the whole method
            // fails and startup logs the error.
            foreach (XElement setting in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
            {
                BQContacts.Add(new BQContact(int.Parse(setting.Attribute("id").Value),
                                      long.Parse(setting.Element("BQContactNumber").Value),
                                      setting.Element("BQContactName").Value,
                                      setting.Element("BQContactDescription").Value,
                                      setting.Element("BQContactIPAddress").Value));
            }

            // Each contact is probed separately; any failure in the try below, such as no TCP
            // connection on port 80, an HTTP error or JSON of another shape, only logs a warning
            // for that contact, which then gets no portStatuses entry and no polling task.
            foreach (BQContact bqc in BQContacts)
            {
                try
                {
                    using TcpClient tcpClient = new TcpClient();
                    // A plain TCP connect to port 80 tests reachability before the HTTP request.
                    // This part of startup runs on the UI thread, so the window waits until the
                    // connect succeeds or fails.
                    tcpClient.Connect(bqc.IPAddress, 80);

                    // The digital input list of the contact is read over plain HTTP at this path
                    // under the contact's IP address.
                    var url = ("http://" + bqc.IPAddress + "/api/slot/0/io/di");

                    using (HttpClient myClient = new HttpClient())
                    {
                        // The contact's REST API is asked with this Accept value;
                        // TryAddWithoutValidation accepts it although it has no type/subtype form,
                        // which the validating Add would reject.
                        myClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "vdn.dac.v1");

                        var contentResponse = await myClient.GetAsync(url);
                        var content = await contentResponse.Content.ReadAsStringAsync();

                        // Expects a body shaped like {"io":{"di":[...]}}; each nested object is
                        // turned back into text and parsed again until the di array remains.
                        // Example: {"io":{"di":[{"diIndex":0,"diStatus":1}]}} ends with
                        // FirstStatus set to 1.
                        var ja = JArray.Parse(JObject.Parse(JObject.Parse(content)["io"].ToString())["di"].ToString());

                        // Snapshot of the six input statuses for this contact, keyed by its IP
                        // address; fields not present in the reply keep their default.
                        BQContactInputPort input = new BQContactInputPort(bqc.IPAddress);

                        foreach (JToken jo in ja.Children())
                        {
                            var joo = (JObject)jo;
                            // diIndex is compared as text, so 0 to 5 map to FirstStatus to
                            // SixthStatus and any other index is ignored; diStatus must be an
                            // integer string or int.Parse throws and the contact is skipped.
                            switch (joo["diIndex"].ToString()) {
                                case "0":
                                    input.FirstStatus = int.Parse(joo["diStatus"].ToString());
                                    break;
                                case "1":
                                    input.SecondStatus = int.Parse(joo["diStatus"].ToString());
                                    break;
                                case "2":
                                    input.ThirdStatus = int.Parse(joo["diStatus"].ToString());
                                    break;
                                case "3":
                                    input.FourthStatus = int.Parse(joo["diStatus"].ToString());
                                    break;
                                case "4":
                                    input.FifthStatus = int.Parse(joo["diStatus"].ToString());
                                    break;
                                case "5":
                                    input.SixthStatus = int.Parse(joo["diStatus"].ToString());
                                    break;
                            }
                        }


                        // Added before the polling task starts, because UpdateBQContact ends its
                        // loop as soon as it finds no entry for its IP.
                        portStatuses.Add(input);
                        
                        // One long-running polling task per reachable contact; UpdateBQContact
                        // polls over HTTP on its own, and the TcpClient is disposed when this try
                        // block ends.
                        tasks.Add(Task.Run(() => UpdateBQContact(tcpClient, bqc)));
                        // Reports only that polling started; the snapshot above is the baseline,
                        // so inputs already active at startup do not fire CONNECTED actions.
                        LogToConsole("INFO", "Started listening to BQ Contact #" + bqc.Number + " (IP: " + bqc.IPAddress + ").");
                    }


                }
                catch (Exception e)
                {
                    // The contact stays in BQContacts and is still announced to the core, but its
                    // inputs are never read.
                    LogToConsole("WARN", "Unsuccessfully reached BQ Contact #" + bqc.Number + " (IP: " + bqc.IPAddress + "). The exception was: " + e.Message);
                }
            }
        }

        //BOX TERMINAL MULTI SET-UP

        private void StartBTMReading()
        {
            // Binds one UDP socket on every local address, port 8193, with broadcast allowed and
            // the address shared, and starts one asynchronous receive into a 24-byte buffer. From
            // then on CbDataReceived, ProcessDataReceived and Listen keep one receive pending at a
            // time, all reusing that buffer and socket. A bind failure is logged as a warning and
            // BTM input stays off for the session.
            try
            {
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 8193);

                UdpClient udpClient = new UdpClient();


                udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
                // ExclusiveAddressUse has to be set before Bind; changing it on a bound socket
                // throws.
                udpClient.ExclusiveAddressUse = false;
                udpClient.EnableBroadcast = true;

                udpClient.Client.Bind(endPoint);
                SocketError socketError = SocketError.Success;
                // 24 bytes matches the layout read in ProcessDataReceived: 16 leading bytes, then
                // two 4-byte IPv4 addresses. A longer datagram does not fit this buffer.
                byte[] receiveBuffer = new byte[24];

                // The socket and the buffer travel in the state array as {socket, buffer};
                // CbDataReceived and ProcessDataReceived cast them back by index 0 and 1.
                udpClient.Client.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, out socketError, CbDataReceived, new object[] { udpClient.Client, receiveBuffer });

                LogToConsole("INFO", "Started listening to Box Terminal Multis.");
            }
            catch (Exception e)
            {
                LogToConsole("WARN", "Unsuccessfully started listening to Box Terminal Multis. The exception was: " + e.Message);
            }
        }

        /// <summary>
        /// Completes a receive on an I/O thread. A non-zero length is passed to
        /// ProcessDataReceived, which starts the next receive itself; a zero-length result skips
        /// processing and re-arms directly, so one receive stays pending either way. If EndReceive
        /// throws, for example once the socket is closed, no new receive is started and BTM
        /// listening ends.
        /// </summary>
        void CbDataReceived(IAsyncResult result)
        {
            // The state array's first element has to be a Socket; anything else throws before
            // EndReceive is reached.
            Socket udpSocket = (((object[])result.AsyncState)[0]) as Socket;
            if (udpSocket == null)
                throw new InvalidOperationException("Invalid IASyncResult - Could not interpret as a socket");
            SocketError socketError = SocketError.Success;


            // With the out SocketError overload, socket-level errors are reported through
            // socketError rather than thrown.
            int read = udpSocket.EndReceive(result, out socketError);

            if (read != 0)
            {
                ProcessDataReceived((((object[])result.AsyncState)[0]) as Socket, ((object[])result.AsyncState)[1] as byte[]);
            }
            else
            {
                Listen(((object[])result.AsyncState)[0] as Socket, ((object[])result.AsyncState)[1] as byte[]);
            }
        }

        void ProcessDataReceived(Socket udpClient, byte[] BTMreceiveBuffer)
        {
            //We extract reserved information: byte[0..15], PC's IP address : byte[16..19], Box's IP address : byte[20..23]
            byte[] sequenceBytes = new byte[16];
            byte[] boxIPBytes = new byte[4];
            byte[] pcIPBytes = new byte[4];

            try
            {
                Array.Copy(BTMreceiveBuffer, sequenceBytes, 16);

                var sequence = Encoding.UTF8.GetString(sequenceBytes, 0, sequenceBytes.Length);

                Array.Copy(BTMreceiveBuffer, 16, pcIPBytes, 0, 4);
                // BitConverter and HostToNetworkOrder together reverse the four bytes, and
                // UInt32ToIPAdd prints the low byte first, so bytes b0,b1,b2,b3 come out as
                // b3.b2.b1.b0 on any host. Example: bytes 10,20,30,40 become the text 40.30.20.10.
                uint pcIP = BitConverter.ToUInt32(pcIPBytes, 0);
                pcIP = (uint)IPAddress.HostToNetworkOrder((int)pcIP);

                Array.Copy(BTMreceiveBuffer, 20, boxIPBytes, 0, 4);
                // The box address goes through the same reversal as the PC address above.
                uint boxIP = BitConverter.ToUInt32(boxIPBytes, 0);
                boxIP = (uint)IPAddress.HostToNetworkOrder((int)boxIP);

                string boxipAddress = UInt32ToIPAdd(boxIP);
                string pcipAddress = UInt32ToIPAdd(pcIP);

                log.Debug($"Received Box IP address '{boxipAddress}', PC IP address '{pcipAddress}'");

                // The box is looked up in doc on every datagram, so a settings reload applies to
                // the next announcement.
                BoxTerminalMulti BTM = GetBTMFromIP(boxipAddress);

                // There is no check against the previous announcement, so a box that repeats the
                // same non-zero address runs its CONNECTED actions again each time.
                if (BTM != null && (pcipAddress != "0.0.0.0"))
                {
                    // Actions run off the receive thread because GetBTMAction makes blocking gRPC
                    // calls and can sleep for BTMTRANSITIONTime; the receive is re-armed without
                    // waiting for them.
                    tasks.Add(Task.Run(() => {
                    GetBTMAction(BTM, pcipAddress, "CONNECTED"); }, tokenSource.Token));
                }
                else if (BTM != null && pcipAddress == "0.0.0.0")
                {
                    // A disconnect announcement still carries the box; GetBTMAction recovers the
                    // recording machine address from rel.
                    tasks.Add(Task.Run(() => {
                    GetBTMAction(BTM, pcipAddress, "DISCONNECTED"); }, tokenSource.Token));
                }
                else
                {
                    // Written to NLog only: LogToConsole touches ClientLoggingListBox, which
                    // belongs to the UI thread, and this code runs on a socket thread.
                    log.Warn("BoxTerminalMulti with address '" + boxipAddress + "' not found in settings");
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                // The lambda defers building the full exception text until Debug logging is
                // enabled.
                log.Debug(() => ex.ToString());
            }

            
            //THE ASYNCHRONOUS LISTENING IS STARTED AGAIN
            Listen(udpClient, BTMreceiveBuffer);
        }

        /// <summary>
        /// Returns a new BoxTerminalMulti built from the first BoxTerminalMultiSettings entry whose
        /// BTMIPAddress text equals the given address, or null when none matches. Matching is plain
        /// string equality, so the settings must hold the dotted form UInt32ToIPAdd produces,
        /// without leading zeros or spaces. The matched entry's fields are parsed with int.Parse
        /// and long.Parse, which throw on malformed values; ProcessDataReceived catches and logs
        /// that.
        /// </summary>
        BoxTerminalMulti GetBTMFromIP(string boxipAddress)
        {
            BoxTerminalMulti BTM = null;

            foreach (XElement BTMElement in doc.Element("cameracontrolsettings").Element("BoxTerminalMultiSettings").Elements())
            {
                if (BTMElement.Element("BTMIPAddress").Value == boxipAddress)
                {
                    BTM = new BoxTerminalMulti(int.Parse(BTMElement.Attribute("id").Value),
                                      long.Parse(BTMElement.Element("BTMNumber").Value),
                                      BTMElement.Element("BTMName").Value,
                                      BTMElement.Element("BTMDescription").Value,
                                      BTMElement.Element("BTMIPAddress").Value);
                    
                    break;
                }
            }

            return BTM;
        }


        /// <summary>
        /// Starts the next asynchronous receive on the same socket and buffer. Each datagram
        /// overwrites the buffer, so ProcessDataReceived copies what it needs before calling here;
        /// the queued action task receives only the parsed box and address.
        /// </summary>
        void Listen(Socket udpClient, byte[] BTMreceiveBuffer)
        {
            SocketError socketError = SocketError.Success;
            udpClient.BeginReceive(BTMreceiveBuffer, 0, BTMreceiveBuffer.Length, SocketFlags.None,
                        out socketError, CbDataReceived, new object[] { udpClient, BTMreceiveBuffer });
        }

        string UInt32ToIPAdd(uint UIntIP)
        {
            return
    Convert.ToString(UIntIP & 255) + "." +
    Convert.ToString((UIntIP >> 8) & 255) + "." +
    Convert.ToString((UIntIP >> 16) & 255) + "." +
    Convert.ToString((UIntIP >> 24) & 255);
        }

        /// <summary>
        /// Polls one BQ contact's digital inputs about every 100 ms until tokenSource is cancelled,
        /// comparing each input's fresh diStatus with the stored status in portStatuses. Only edges
        /// trigger work: 0 to 1 runs CONNECTED actions and 1 to 0 runs DISCONNECTED actions through
        /// GetBQContactAction, which also stores the new state; equal values and values other than
        /// 0 or 1 do nothing. A failed request or parse is logged and retried on the next pass,
        /// while a missing portStatuses entry logs once and ends the loop. GetBQContactAction runs
        /// synchronously here, so while it sleeps for a transition time no reading is taken for
        /// this contact.
        /// </summary>
        private async Task UpdateBQContact(TcpClient tcpClient, BQContact BQContact)
        {
            while (!tokenSource.IsCancellationRequested)
            {   
                BQContactInputPort currentPortStatus = null;

                // Linear search by IP address; the first matching entry is used, so two contacts
                // configured with the same address share one status entry.
                foreach (var input in portStatuses)
                {
                    if (input.IPAddress == BQContact.IPAddress)
                    {
                        currentPortStatus = input;
                        break;
                    }
                }


                // No entry means this contact never answered the startup read; the error is shown
                // on the UI thread and polling for it stops.
                if (currentPortStatus == null)
                {
                    await Dispatcher.BeginInvoke(new UpdateListboxLoggingBQContactItemsCallback(UpdateListboxLoggingBQContactItems), new object[] { BQContact });
                    break;
                }

                try
                {
                    // Blocking request on this thread-pool thread, to the same endpoint and with
                    // the same Accept value as the startup probe.
                    var request = System.Net.WebRequest.Create("http://" + BQContact.IPAddress + "/api/slot/0/io/di");
                    request.Method = "GET";
                    request.Headers.Add("Accept", "vdn.dac.v1");
                    request.ContentType = "application/json";

                    using WebResponse response = request.GetResponse();
                    // The whole body is read as text before it is parsed in the same nested way as
                    // at startup.
                    var content = new StreamReader(response.GetResponseStream()).ReadToEnd();

                    // Same {"io":{"di":[...]}} shape as the startup probe; a body of another shape
                    // throws and is handled by the catch below.
                    var ja = JArray.Parse(JObject.Parse(JObject.Parse(content)["io"].ToString())["di"].ToString());

                    foreach (JToken jo in ja.Children())
                    {
                        var joo = (JObject)jo;
                        switch (joo["diIndex"].ToString())
                        {
                            case "0":
                                // Example: stored FirstStatus 0 and diStatus 1 runs CONNECTED for
                                // port 0; stored 1 and diStatus 1 runs nothing; stored 1 and
                                // diStatus 0 runs DISCONNECTED for port 0.
                                if (currentPortStatus.FirstStatus == 0 && int.Parse(joo["diStatus"].ToString()) == 1)
                                {
                                    GetBQContactAction(BQContact, 0, "CONNECTED");
                                    
                                }
                                else if (currentPortStatus.FirstStatus == 1 && int.Parse(joo["diStatus"].ToString()) == 0)
                                {
                                    GetBQContactAction(BQContact, 0, "DISCONNECTED");
                                }
                                break;
                            case "1":
                                // Same edge test for SecondStatus and port 1; the cases for
                                // indexes 2 to 5 repeat it for ThirdStatus to SixthStatus with
                                // ports 2 to 5.
                                if (currentPortStatus.SecondStatus == 0 && int.Parse(joo["diStatus"].ToString()) == 1)
                                {
                                    GetBQContactAction(BQContact, 1, "CONNECTED");
                                    
                                }
                                else if (currentPortStatus.SecondStatus == 1 && int.Parse(joo["diStatus"].ToString()) == 0)
                                {
                                    GetBQContactAction(BQContact, 1, "DISCONNECTED");
                                }
                                break;
                            case "2":
                                // Port 2 uses ThirdStatus; the index in the JSON and the port
                                // number passed on are the same value.
                                if (currentPortStatus.ThirdStatus == 0 && int.Parse(joo["diStatus"].ToString()) == 1)
                                {
                                    GetBQContactAction(BQContact, 2, "CONNECTED");
                                    
                                }
                                else if (currentPortStatus.ThirdStatus == 1 && int.Parse(joo["diStatus"].ToString()) == 0)
                                {
                                    GetBQContactAction(BQContact, 2, "DISCONNECTED");
                                }
                                break;
                            case "3":
                                if (currentPortStatus.FourthStatus == 0 && int.Parse(joo["diStatus"].ToString()) == 1)
                                {
                                    GetBQContactAction(BQContact, 3, "CONNECTED");
                                    
                                }
                                else if (currentPortStatus.FourthStatus == 1 && int.Parse(joo["diStatus"].ToString()) == 0)
                                {
                                    GetBQContactAction(BQContact, 3, "DISCONNECTED");
                                }
                                break;
                            case "4":
                                if (currentPortStatus.FifthStatus == 0 && int.Parse(joo["diStatus"].ToString()) == 1)
                                {
                                    GetBQContactAction(BQContact, 4, "CONNECTED");
                                    
                                }
                                else if (currentPortStatus.FifthStatus == 1 && int.Parse(joo["diStatus"].ToString()) == 0)
                                {
                                    GetBQContactAction(BQContact, 4, "DISCONNECTED");
                                }
                                break;
                            case "5":
                                if (currentPortStatus.SixthStatus == 0 && int.Parse(joo["diStatus"].ToString()) == 1)
                                {
                                    GetBQContactAction(BQContact, 5, "CONNECTED");
                                    
                                }
                                else if (currentPortStatus.SixthStatus == 1 && int.Parse(joo["diStatus"].ToString()) == 0)
                                {
                                    GetBQContactAction(BQContact, 5, "DISCONNECTED");
                                }
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                    // Each failed pass writes the full exception to NLog and a short line to the
                    // list box, then the loop continues, so an unreachable contact adds one error
                    // line per failed pass.
                    await Dispatcher.BeginInvoke(new UpdateListboxLoggingBQContactItemsCallback(UpdateListboxLoggingBQContactItems), new object[] { BQContact });
                }

                // Thread.Sleep holds the thread-pool thread between polls; the loop only awaits on
                // its error paths.
                Thread.Sleep(100);
            }
        }


        /// <summary>
        /// Runs the configured actions for one BTM announcement on a thread-pool task. It finds the
        /// settings entry whose id equals BTM.Id, re-sends SENDINPUTDEVICES with a device id built
        /// from the box's address and id, then for CONNECTED runs BTMCONNECTEDActions, and for
        /// DISCONNECTED runs BTMTRANSITIONActions, sleeps BTMTRANSITIONTime milliseconds and runs
        /// BTMDISCONNECTEDActions. Each action is queued on the UI dispatcher with BeginInvoke and
        /// reaches ExecuteAction later, in queue order. Only KVM_IN_OUT is expanded here, into a
        /// SELECT_KVM action plus a copy of KVM_IN_OUT whose param gains the room's KVM output port
        /// numbered 1.
        /// </summary>
        private void GetBTMAction(BoxTerminalMulti BTM, string IPAU, string phase)
        {
            foreach (XElement setting in doc.Element("cameracontrolsettings").Element("BoxTerminalMultiSettings").Elements())
            {
                // Set once a room whose recording machine address matches is found for a
                // KVM_IN_OUT action; if none is found a warning is queued. It is declared per
                // settings entry and not reset between actions, so after one match later
                // KVM_IN_OUT actions in the same call do not warn.
                bool setToDefault = false;
                // int.Parse on each id attribute: a non-numeric id in an entry checked before the
                // match throws and ends this task.
                if (int.Parse(setting.Attribute("id").Value) == BTM.Id)
                {
                    //SENDING CAMERA CONTROL SETTINGS
                    var replyStart = client.SendCameraCommand(new CameraControlRequest { Command = "SENDINPUTDEVICES", Param = @"
                                            {
                                                'JoystickGuid' : 'BTM" + BTM.IPAddress + "_" + BTM.Id + @"',
                                                'CampadDeviceID' : 'BTM" + BTM.IPAddress + "_" + BTM.Id + @"',
                                                'SlowMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("SlowMovementSpeed").Value + @"',
                                                'FastMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("FastMovementSpeed").Value + @"',
                                                'ZoomMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("ZoomMovementSpeed").Value + @"'
                                            }" });


                    // The SENDINPUTDEVICES message above registers the box as both joystick and
                    // campad under BTM followed by its address, an underscore and its id, the same
                    // text passed as deviceId with every action below. It is sent on every
                    // announcement, before the phase is checked; a phase other than CONNECTED or
                    // DISCONNECTED sends only that message.
                    if (phase == "CONNECTED")
                    {
                        foreach (XElement action in setting.Element("BTMCONNECTEDActions").Elements())
                        {
                            // KVM_IN_OUT needs the recording machine address from the
                            // announcement, so it is expanded here instead of being passed through
                            // unchanged like the other actions.
                            if (action.Value == "KVM_IN_OUT")
                            {
                                // Looks for the room whose RecordingPCIPAddress equals IPAU; the
                                // break after the port loop ends the search at the first match.
                                foreach (XElement room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                                {
                                    if (room.Element("RoomConfiguration").Element("RecordingPCIPAddress").Value == IPAU)
                                    {
                                        setToDefault = true;
                                        bool exists = false;
                                        // The pairing of this box with the address is updated in
                                        // place or appended; the lock keeps announcement tasks for
                                        // different boxes from changing rel at the same moment,
                                        // and the DISCONNECTED path reads it under the same lock.
                                        lock (rel)
                                        {
                                            foreach (AUIPBTMRelation relat in rel)
                                            {
                                                if (relat.BTM.Id == BTM.Id)
                                                {
                                                    exists = true;
                                                    relat.AUIP = IPAU;
                                                }
                                            }

                                            if (!exists)
                                            {
                                                rel.Add(new AUIPBTMRelation(BTM, IPAU));
                                            }
                                        }

                                        // Only the KVM output port whose number attribute is 1 is
                                        // used; a room without such a port produces no KVM
                                        // commands, though setToDefault is already true.
                                        foreach (XElement port in room.Element("RoomConfiguration").Element("KVMOutputPorts").Elements())
                                        {
                                            if (int.Parse(port.Attribute("number").Value) == 1)
                                            {
                                                // The synthetic SELECT_KVM element carries the
                                                // port's KVMId as its param, so ExecuteAction
                                                // selects that KVM before the switch.
                                                XElement fakeXelement = new XElement("BTMAction");
                                                fakeXelement.Value = "SELECT_KVM";
                                                fakeXelement.Add(new XAttribute("param", port.Attribute("KVMId").Value));
                                                
                                                // BeginInvoke calls at the same priority run in the
                                                // order queued, so this SELECT_KVM reaches
                                                // ExecuteAction before the KVM_IN_OUT queued next.
                                                Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { fakeXelement, "BTM" + BTM.IPAddress + "_" + BTM.Id });

                                                // Copies the configured action so the element inside
                                                // doc is left unchanged. The configured action must
                                                // carry a param attribute; the copy's param becomes
                                                // that value, a comma and the port value, so param 2
                                                // with port value 5 gives 2,5, which ExecuteAction
                                                // splits into in and out.
                                                XElement actionWithOutPort = new XElement(action);
                                                actionWithOutPort.Attribute("param").Value = action.Attribute("param").Value + "," + port.Value;
                                                
                                                Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { actionWithOutPort, "BTM" + BTM.IPAddress + "_" + BTM.Id });
                                            }
                                        }
                                        break;
                                    }
                                }

                                // Queued through the dispatcher because LogToConsole touches the
                                // list box and this code runs on a thread-pool thread.
                                if (!setToDefault)
                                {
                                    Dispatcher.BeginInvoke(new LogToConsoleCallback(LogToConsole), new object[] { "WARN", "A registered Box Terminal Multi tried to switch KVM ports, but the specified Recording Machine does not exist" });
                                }
                            }
                            else
                            {
                                // Any other action is passed through unchanged, with the box's
                                // device id as sender.
                                Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { action, "BTM" + BTM.IPAddress + "_" + BTM.Id });
                            }
                        }

                    }
                    else if (phase == "DISCONNECTED")
                    {
                        // Transition actions run first on disconnect, followed by the delay and
                        // the disconnected set.
                        foreach (XElement action in setting.Element("BTMTRANSITIONActions").Elements())
                        {
                            if (action.Value == "KVM_IN_OUT")
                            {
                                foreach (XElement room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                                {
                                    if (IPAU == "0.0.0.0")
                                    {
                                        lock (rel)
                                        {
                                            foreach (AUIPBTMRelation relat in rel)
                                            {
                                                if (relat.BTM.Id == BTM.Id)
                                                {
                                                    IPAU = relat.AUIP;
                                                }
                                            }
                                        }
                                    }
                                    // With the address recovered, the room is found and the KVM
                                    // expansion is the same as in the CONNECTED branch.
                                    if (room.Element("RoomConfiguration").Element("RecordingPCIPAddress").Value == IPAU)
                                    {
                                        setToDefault = true;
                                        foreach (XElement port in room.Element("RoomConfiguration").Element("KVMOutputPorts").Elements())
                                        {
                                            if (int.Parse(port.Attribute("number").Value) == 1)
                                            {
                                                XElement fakeXelement = new XElement("BTMAction");
                                                fakeXelement.Value = "SELECT_KVM";
                                                fakeXelement.Add(new XAttribute("param", port.Attribute("KVMId").Value));
                                                
                                                Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { fakeXelement, "BTM" + BTM.IPAddress + "_" + BTM.Id });

                                                // The copy again appends the room's port-1 value to
                                                // the configured param before queuing.
                                                XElement actionWithOutPort = new XElement(action);
                                                actionWithOutPort.Attribute("param").Value = action.Attribute("param").Value + "," + port.Value;
                                                
                                                Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { actionWithOutPort, "BTM" + BTM.IPAddress + "_" + BTM.Id });
                                            }
                                        }
                                        break;
                                    }
                                }
                                if (!setToDefault)
                                {
                                    Dispatcher.BeginInvoke(new LogToConsoleCallback(LogToConsole), new object[] { "WARN", "A registered Box Terminal Multi tried to switch KVM ports, but the specified Recording Machine does not exist" });
                                }
                            }
                            else
                            {
                                Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { action, "BTM" + BTM.IPAddress + "_" + BTM.Id });
                            }
                        }

                        // Blocks this task for BTMTRANSITIONTime milliseconds between the
                        // transition and disconnected action sets. The transition actions are only
                        // queued, so they may still be running on the UI thread when the sleep
                        // starts. A missing or non-numeric value throws and the disconnected
                        // actions are skipped.
                        Thread.Sleep(int.Parse(setting.Element("BTMTRANSITIONTime").Value));

                        // Disconnected actions, queued after the delay.
                        foreach (XElement action in setting.Element("BTMDISCONNECTEDActions").Elements())
                        {
                            if (action.Value == "KVM_IN_OUT")
                            {
                                foreach (XElement room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                                {
                                    // IPAU was already replaced in the transition loop if a
                                    // KVM_IN_OUT ran there; otherwise the lookup in rel happens
                                    // here.
                                    if (IPAU == "0.0.0.0")
                                    {
                                        lock (rel)
                                        {
                                            foreach (AUIPBTMRelation relat in rel)
                                            {
                                                if (relat.BTM.Id == BTM.Id)
                                                {
                                                    IPAU = relat.AUIP;
                                                }
                                            }
                                        }
                                    }
                                    if (room.Element("RoomConfiguration").Element("RecordingPCIPAddress").Value == IPAU)
                                    {
                                        // setToDefault may already be true from the transition
                                        // actions, and then no warning is queued here even if no
                                        // room matches.
                                        setToDefault = true;
                                        foreach (XElement port in room.Element("RoomConfiguration").Element("KVMOutputPorts").Elements())
                                        {
                                            if (int.Parse(port.Attribute("number").Value) == 1)
                                            {
                                                XElement fakeXelement = new XElement("BTMAction");
                                                fakeXelement.Value = "SELECT_KVM";
                                                fakeXelement.Add(new XAttribute("param", port.Attribute("KVMId").Value));

                                                Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { fakeXelement, "BTM" + BTM.IPAddress + "_" + BTM.Id });

                                                XElement actionWithOutPort = new XElement(action);
                                                actionWithOutPort.Attribute("param").Value = action.Attribute("param").Value + "," + port.Value;

                                                Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { actionWithOutPort, "BTM" + BTM.IPAddress + "_" + BTM.Id });
                                            }
                                        }
                                        break;
                                    }
                                }
                                if (!setToDefault)
                                {
                                    Dispatcher.BeginInvoke(new LogToConsoleCallback(LogToConsole), new object[] { "WARN", "A registered Box Terminal Multi tried to switch KVM ports, but the specified Recording Machine does not exist" });
                                }
                            }
                            else
                            {
                                Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { action, "BTM" + BTM.IPAddress + "_" + BTM.Id });
                            }
                        }
                    }

                    // Stops after the first settings entry whose id matches.
                    break;
                }

            }
        }

        /// <summary>
        /// Queues the actions configured for one input port of one BQ contact and then records the
        /// new state in portStatuses. The settings entry is picked by BQContact.Id and the port
        /// element by its number attribute. CONNECTED queues BQContactCONNECTEDActions;
        /// DISCONNECTED queues BQContactTRANSITIONActions, sleeps BQContactTRANSITIONTime
        /// milliseconds on the calling polling task, then queues BQContactDISCONNECTEDActions.
        /// Actions reach ExecuteAction on the UI thread with the device id BQContact followed by
        /// the address, an underscore and the id. The state update happens even when no entry or
        /// port matched, so an unconfigured input is still tracked and fires again only after it
        /// changes back.
        /// </summary>
        private void GetBQContactAction(BQContact BQContact, int port, string phase)
        {
            
            foreach (XElement setting in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
            {
                if (int.Parse(setting.Attribute("id").Value) == BQContact.Id)
                {
                    // Port elements are matched by their number attribute, which has to equal the
                    // 0-based diIndex.
                    foreach (XElement BQContactInputPort in setting.Element("BQContactInputPorts").Elements()) {
                        if (int.Parse(BQContactInputPort.Attribute("number").Value) == port)
                        {
                            if (phase == "CONNECTED")
                            {
                                foreach (XElement action in BQContactInputPort.Element("BQContactCONNECTEDActions").Elements())
                                {
                                    Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { action, "BQContact" + BQContact.IPAddress + "_" + BQContact.Id });
                                }
                            }
                            else if (phase == "DISCONNECTED")
                            {
                                foreach (XElement action in BQContactInputPort.Element("BQContactTRANSITIONActions").Elements())
                                {
                                    Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { action, "BQContact" + BQContact.IPAddress + "_" + BQContact.Id });
                                }

                                // The delay blocks the polling task of this contact, so none of
                                // its inputs are read again until the disconnected actions are
                                // queued.
                                Thread.Sleep(int.Parse(BQContactInputPort.Element("BQContactTRANSITIONTime").Value));

                                foreach (XElement action in BQContactInputPort.Element("BQContactDISCONNECTEDActions").Elements())
                                {
                                    Dispatcher.BeginInvoke(new ExecuteActionCallback(ExecuteAction), new object[] { action, "BQContact" + BQContact.IPAddress + "_" + BQContact.Id });
                                }
                            }

                            break;
                        }
                    }
                    
                    break;
                }

            }

            // The state is written after the actions are queued, and after the delay; because the
            // caller is the same polling task, it cannot read this input again before the update.
            foreach (BQContactInputPort input in portStatuses)
            {
                if (input.IPAddress == BQContact.IPAddress)
                {
                    // Port 0 to 5 maps to FirstStatus to SixthStatus; other ports and other phase
                    // strings change nothing.
                    switch (port) {
                        case 0:
                            if (phase == "CONNECTED")
                            {
                                input.FirstStatus = 1;
                            }
                            else if (phase == "DISCONNECTED")
                            {
                                input.FirstStatus = 0;
                            }
                            break;
                        case 1:
                            if (phase == "CONNECTED")
                            {
                                input.SecondStatus = 1;
                            }
                            else if (phase == "DISCONNECTED")
                            {
                                input.SecondStatus = 0;
                            }
                            break;
                        case 2:
                            if (phase == "CONNECTED")
                            {
                                input.ThirdStatus = 1;
                            }
                            else if (phase == "DISCONNECTED")
                            {
                                input.ThirdStatus = 0;
                            }
                            break;
                        case 3:
                            if (phase == "CONNECTED")
                            {
                                input.FourthStatus = 1;
                            }
                            else if (phase == "DISCONNECTED")
                            {
                                input.FourthStatus = 0;
                            }
                            break;
                        case 4:
                            if (phase == "CONNECTED")
                            {
                                input.FifthStatus = 1;
                            }
                            else if (phase == "DISCONNECTED")
                            {
                                input.FifthStatus = 0;
                            }
                            break;
                        case 5:
                            if (phase == "CONNECTED")
                            {
                                input.SixthStatus = 1;
                            }
                            else if (phase == "DISCONNECTED")
                            {
                                input.SixthStatus = 0;
                            }
                            break;
                    }
                    break;
                }

            }
        }

        /// <summary>
        /// Target of UpdateListboxLoggingBQContactItemsCallback, so that a polling task can report
        /// a failed read through the dispatcher.
        /// </summary>
        private void UpdateListboxLoggingBQContactItems(BQContact BQContact)
        {
            LogToConsole("ERROR", "There was an error while trying to read BQ Contact #" + BQContact.Number + " input ports' statuses.");
        }

        /// <summary>
        /// Second Closing handler, attached only after a successful CONNECT: stops the settings
        /// watcher, sends DISCONNECT and disposes the gRPC provider. Any failure, for example the
        /// core being unreachable, is logged and the window still closes, since e.Cancel is left
        /// unset.
        /// </summary>
        private void CloseWindow(object sender, CancelEventArgs e)
        {
            try
            {
                // Events are turned off before the handler is removed and the watcher disposed, so
                // no reload starts during shutdown.
                _watcher.EnableRaisingEvents = false;
                _watcher.Changed -= new FileSystemEventHandler(OnSettingsChanged);
                _watcher.Dispose();
                // Sender and Param are empty, as in CONNECT; the core only gets the command name.
                client.SendCameraCommand(new CameraControlRequest { Sender = "", Command = "DISCONNECT", Param = "" });
                serviceProvider.Dispose();
            }
            catch (Exception ex)
            {
                LogToConsole("ERROR", "The client tried to disconnect from the core service but this is unavailable. The exception was: " + ex);
            }
        }

        /// <summary>
        /// Returns the text of the root IPAddress element of the core settings file. If the file
        /// does not exist, the InsertCoreIPAddress dialog is shown modally first; the file is
        /// loaded in any case, so if the dialog closes without writing it, XDocument.Load throws
        /// and the constructor's general catch closes the window. The root element has to be named
        /// IPAddress.
        /// </summary>
        private string GetCoreIpAddress()
        {
            if (!File.Exists(App.core_settings_file_path))
            {
                var insertCoreIPAddressWindow = new InsertCoreIPAddress();
                insertCoreIPAddressWindow.ShowDialog();
            }

            XDocument coreDoc = XDocument.Load(App.core_settings_file_path);

            return coreDoc.Element("IPAddress").Value;
        }

        /// <summary>
        /// Sends CONNECT and, on status 200, announces input devices with SENDINPUTDEVICES in three
        /// passes: physical joystick and campad pairs from inputDeviceSettings, one entry per BQ
        /// contact, and virtual joystick and campad pairs, which are also stored in
        /// virtualInputDevices. Returns false on a non-200 CONNECT reply or on any exception in the
        /// whole sequence, so a failing announcement after a successful CONNECT also counts as
        /// failure and the caller disposes the provider. Each announcement reads the three movement
        /// speeds from generalSettings again.
        /// </summary>
        private bool ConnectToCoreService()
        {
            try
            {
                
                CameraControlReply reply = client.SendCameraCommand(new CameraControlRequest { Sender = "", Command = "CONNECT", Param = "" });

                if (reply.StatusCode == 200)
                {
                    LogToConsole("INFO", reply.Message);
                    // An inputDeviceSettings entry pairs a JoystickID with a CampadID; a pair is
                    // sent only when a connected joystick maps to that JoystickID and a connected
                    // campad to that CampadID.
                    foreach (XElement setting in doc.Element("cameracontrolsettings").Element("inputDeviceSettings").Elements())
                    {

                        foreach (var j in connectedJoysticks)
                        {
                            // GetJoystickId looks up the GUID text in joystickSettings and throws
                            // when it is absent, which ends the method with false.
                            if (GetJoystickId(j.Information.InstanceGuid.ToString()) == int.Parse(setting.Element("JoystickID").Value))
                            {

                                foreach (String c in connectedCampad)
                                {
                                    if (GetCampadId(c) == int.Parse(setting.Element("CampadID").Value))
                                    {
                                        // The Param text uses single-quoted keys and values.
                                        // Campad ids contain backslashes, since OnKeyPressed
                                        // builds them from path segments joined with a backslash,
                                        // so each backslash is doubled to survive as an escape
                                        // inside the quoted value.
                                        var replyStart = client.SendCameraCommand(new CameraControlRequest { Command = "SENDINPUTDEVICES", Param = @"
                                            {
                                                'JoystickGuid' : '"+j.Information.InstanceGuid.ToString().Replace(@"\", @"\\")+@"',
                                                'CampadDeviceID' : '"+c.Replace(@"\", @"\\")+@"',
                                                'SlowMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("SlowMovementSpeed").Value + @"',
                                                'FastMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("FastMovementSpeed").Value + @"',
                                                'ZoomMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("ZoomMovementSpeed").Value + @"'
                                            }" });

                                        LogToConsole("INFO", replyStart.Message);
                                        // Only the first matching campad is paired with each
                                        // joystick for a given settings entry.
                                        break;
                                    }

                                }

                            }
                        }


                    }

                    // Every configured BQ contact is announced, including ones unreachable at
                    // startup; its id matches the deviceId given to its actions in
                    // GetBQContactAction, and the reply is not logged.
                    foreach (BQContact BQContact in BQContacts)
                    {
                        var replyStart = client.SendCameraCommand(new CameraControlRequest
                        {
                            Command = "SENDINPUTDEVICES",
                            Param = @"
                            {
                                'JoystickGuid' : 'BQContact" + BQContact.IPAddress + "_" + BQContact.Id + @"',
                                'CampadDeviceID' : 'BQContact" + BQContact.IPAddress + "_" + BQContact.Id + @"',
                                'SlowMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("SlowMovementSpeed").Value + @"',
                                'FastMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("FastMovementSpeed").Value + @"',
                                'ZoomMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("ZoomMovementSpeed").Value + @"'
                            }"
                        });
                    }

                    // Virtual devices are paired by settings id alone, since they have no hardware
                    // to detect.
                    foreach (XElement setting in doc.Element("cameracontrolsettings").Element("inputDeviceSettings").Elements())
                    {
                        foreach (var virtualJoystick in connectedVirtualJoystick)
                        {

                            // Field 3 of the id built in ReadSettingsInformation is the
                            // joystickSettings id, compared as text with JoystickID.
                            if (virtualJoystick.Split(";")[3] == setting.Element("JoystickID").Value)
                            {

                                foreach (String virtualCampad in connectedVirtualCampad)
                                {
                                    // Field 3 here is the campadSettings id, compared as text with
                                    // CampadID.
                                    if (virtualCampad.Split(";")[3] == setting.Element("CampadID").Value)
                                    {
                                        // Virtual ids are sent as they are, without doubling
                                        // backslashes; they are made of an IPv4 address, the
                                        // Virtual Device text and settings values.
                                        var replyStart = client.SendCameraCommand(new CameraControlRequest { Command = "SENDINPUTDEVICES", Param = @"
                                            {
                                                'JoystickGuid' : '" + virtualJoystick + @"',
                                                'CampadDeviceID' : '" + virtualCampad + @"',
                                                'SlowMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("SlowMovementSpeed").Value + @"',
                                                'FastMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("FastMovementSpeed").Value + @"',
                                                'ZoomMovementSpeed' : '" + doc.Element("cameracontrolsettings").Element("generalSettings").Element("CameraMovementSpeed").Element("ZoomMovementSpeed").Value + @"'
                                            }" });
                                        // Only virtual pairs accepted here later appear in the
                                        // Virtual Devices menu, named after InputDeviceName.
                                        virtualInputDevices.Add(new VirtualInputDevice(setting.Element("InputDeviceName").Value, virtualJoystick, virtualCampad));
                                        LogToConsole("INFO", replyStart.Message);
                                        break;
                                    }

                                }

                            }
                        }


                    }
                }
                else
                {
                    // A reply other than 200 leaves no device announced; the caller then disposes
                    // the provider.
                    LogToConsole("ERROR", "The core service refused the connection (status " + reply.StatusCode + "): " + reply.Message);
                    return false;
                }


            }
            catch (Exception)
            {
                // Any exception in CONNECT or in the announcements ends here; the exception text
                // itself is not shown.
                LogToConsole("ERROR", "The connection to the core service or the input devices' sending failed. It will be impossible to use the application");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds one menu entry per virtual pair. The lambda captures the foreach variable, which C#
        /// creates fresh for each iteration, so each entry opens its own pair.
        /// </summary>
        private void SetVirtualInputDevices()
        {
            foreach (VirtualInputDevice vid in virtualInputDevices)
            {

                // MenuItem.Icon takes any object; a string is displayed as text.
                MenuItem mi = new MenuItem() { Icon = "VD", Header = vid.Name };
                mi.Click += (sender, e) => { Mi_Click(vid); };
                VirtualDevicesMenuItem.Items.Add(mi);
            }
        }

        /// <summary>
        /// Opens a virtual control pad window for the chosen pair. The campad and joystick settings
        /// ids come from field 3 of each stored id string; CampadNumberOfKeys picks the 24-key or
        /// 48-key window, and any other key count opens nothing and logs nothing. Lookups that fail
        /// log their own error and throw, and this method reports the failure for the device.
        /// </summary>
        private void Mi_Click(VirtualInputDevice vid)
        {
            try
            {
                // Reads doc at click time, so a reload since startup can make the id unknown,
                // which GetCampadById reports.
                Campad campad = GetCampadById(int.Parse(vid.CampadDeviceID.Split(";")[3]));
                Camera_Control_Common.Joystick joystick = GetJoystickById(int.Parse(vid.JoystickGUID.Split(";")[3]));


                if (campad.KeysNumber == 24)
                {
                    new VirtualControlPad24(this, vid.Name, joystick, campad).Show();
                }
                else if (campad.KeysNumber == 48)
                {
                    new VirtualControlPad48(this, vid.Name, joystick, campad).Show();
                }
            }
            catch (Exception ex)
            {
                LogToConsole("ERROR", "The virtual device '" + vid.Name + "' could not be opened. The exception was: " + ex.Message);
            }

        }

        /// <summary>
        /// Builds a Campad from the campadSettings entry with the given id attribute; when none
        /// matches it logs an error and throws a plain Exception, which Mi_Click catches.
        /// </summary>
        private Campad GetCampadById(int campadId)
        {
            foreach(XElement campadSetting in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
            {
                if (int.Parse(campadSetting.Attribute("id").Value) == campadId)
                {
                    return new Campad(int.Parse(campadSetting.Attribute("id").Value),
                                      campadSetting.Element("CampadName").Value,
                                      long.Parse(campadSetting.Element("CampadNumber").Value),
                                      campadSetting.Element("CampadDeviceID").Value,
                                      int.Parse(campadSetting.Element("CampadNumberOfKeys").Value));
                }
            }
            LogToConsole("ERROR", "The chosen campad seems to not exist. Probably settings file has been modified.");
            throw new Exception();
        }

        /// <summary>
        /// Builds the common Joystick type from joystickSettings. JoystickButtonsLayoutId is
        /// optional and defaults to 0 when the element is absent; all other elements must be
        /// present or a NullReferenceException is thrown.
        /// </summary>
        private Camera_Control_Common.Joystick GetJoystickById(int joystickId)
        {
            foreach (XElement joystickSetting in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
            {
                if (int.Parse(joystickSetting.Attribute("id").Value) == joystickId)
                {
                    int joystickButtonsLayoutId = joystickSetting.Element("JoystickButtonsLayoutId") == null ? 0 : int.Parse(joystickSetting.Element("JoystickButtonsLayoutId").Value);
                    return new Camera_Control_Common.Joystick(int.Parse(joystickSetting.Attribute("id").Value),
                                        joystickSetting.Element("JoystickName").Value,
                                        long.Parse(joystickSetting.Element("JoystickNumber").Value),
                                        joystickSetting.Element("JoystickGUID").Value,
                                        joystickButtonsLayoutId);
                }
            }
            LogToConsole("ERROR", "The chosen joystick seems to not exist. Probably settings file has been modified.");
            throw new Exception();
        }

        /// <summary>
        /// Works out which configured devices are present at startup. It first collects the
        /// joystick and campad settings referenced by inputDeviceSettings pairs, then matches
        /// joysticks against DirectInput's attached devices by instance GUID, acquiring each and
        /// starting an UpdateJoystick task, and campads against WMI PnP device ids and IO warrior
        /// id strings. Entries whose GUID or device id is the text Virtual Device are recorded as
        /// virtual devices keyed by this machine's IPv4 address. A settings entry referenced by
        /// several pairs is collected once per pair, so it can be matched, acquired or listed more
        /// than once.
        /// </summary>
        private void ReadSettingsInformation()
        {

            // This DirectInput object is used only during this method; UpdateJoystick creates its
            // own when reconnecting a device.
            using (DirectInput directInput = new DirectInput())
            {
                List<XElement> joystickSettingsPresent = new List<XElement>();
                List<XElement> campadSettingsPresent = new List<XElement>();

                LogToConsole("INFO", "Started reading settings information from xml file located in : " + App.settings_file_path);

                //I MERGE THE SETTINGS WITH THE INPUT DEVICE SETTINGS TO FIND OUT WHICH JOYSTICK IS ACTIVE
                foreach (var setting in doc.Element("cameracontrolsettings").Element("inputDeviceSettings").Elements())
                {
                    foreach (var joystickSetting in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                    {
                        // Ids are compared as text, so an id of 01 does not match 1.
                        if (joystickSetting.Attribute("id").Value == setting.Element("JoystickID").Value)
                        {
                            joystickSettingsPresent.Add(joystickSetting);
                            break;
                        }
                    }
                    foreach (var campadSetting in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
                    {
                        if (campadSetting.Attribute("id").Value == setting.Element("CampadID").Value)
                        {
                            campadSettingsPresent.Add(campadSetting);
                            break;
                        }
                    }
                    
                }

                //I PICK ONLY THE JOYSTICKS THAT ARE CONNECTED

                var devices = directInput.GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AllDevices);

                // Only joysticks referenced by some input device pair are considered; other
                // configured joysticks are ignored.
                foreach (var element in joystickSettingsPresent)
                {
                    // SingleOrDefault throws if two attached devices report the same instance
                    // GUID. Guid.ToString gives lowercase hex with hyphens, so JoystickGUID must
                    // be stored in that form to match.
                    var deviceInstance = devices.SingleOrDefault(d => d.InstanceGuid.ToString() == element.Element("JoystickGUID").Value);

                    if (deviceInstance != null)
                    {
                        LogToConsole("INFO", "Found connected joystick with GUID: " + element.Element("JoystickGUID").Value);

                        var joystick = new Joystick(directInput, deviceInstance.InstanceGuid);
                        connectedJoysticks.Add(joystick);

                        // Acquire has to succeed before UpdateJoystick can Poll; a failure here
                        // throws out of this method and into the startup catch, skipping the
                        // remaining devices.
                        joystick.Acquire();
                        // Each joystick gets its own polling task, which receives this Joystick
                        // object and may later replace it in connectedJoysticks.
                        tasks.Add(Task.Run(() => UpdateJoystick(joystick)));
                    }
                    else
                    {
                        LogToConsole("WARN", "joystick with GUID: " + element.Element("JoystickGUID").Value + " is not connected and cannot be initialized");
                    }
                }

                // Campads are matched by exact DeviceID text; a device matching two settings
                // entries is added twice.
                foreach (USBDeviceInfo usbdi in GetUSBDevices())
                {
                    foreach (var element in campadSettingsPresent)
                    {
                        if (usbdi.DeviceID == element.Element("CampadDeviceID").Value)
                        {
                            LogToConsole("INFO", "Found connected campad with Device ID: " + element.Element("CampadDeviceID").Value);
                            connectedCampad.Add(element.Element("CampadDeviceID").Value);
                        }
                    }
                }

                // GetIOWDevices also opens every IO warrior, initialises its LEDs and starts its
                // reader task as a side effect, whether or not its id is configured as a campad.
                foreach (String deviceId in GetIOWDevices())
                {
                    foreach (var element in campadSettingsPresent)
                    {
                        if (deviceId == element.Element("CampadDeviceID").Value)
                        {
                            LogToConsole("INFO", "Found connected IO-Warrior campad with Device ID: " + element.Element("CampadDeviceID").Value);
                            connectedCampad.Add(element.Element("CampadDeviceID").Value);
                        }
                    }
                }

                foreach (var element in joystickSettingsPresent)
                {
                    // The literal Virtual Device in JoystickGUID marks a software joystick; such
                    // entries are listed here rather than matched against attached hardware.
                    if (element.Element("JoystickGUID").Value == "Virtual Device")
                    {
                        LogToConsole("INFO", "Found virtual joystick with GUID: " + GetLocalIPAddress()+";"+element.Element("JoystickGUID").Value + ";" + element.Attribute("id").Value);
                        // The logged id and the stored id differ: only the stored one has the
                        // Joystick field, and its fourth field is what ConnectToCoreService
                        // compares.
                        connectedVirtualJoystick.Add(GetLocalIPAddress() + ";" + element.Element("JoystickGUID").Value + ";Joystick;" + element.Attribute("id").Value);

                    }
                }

                foreach (var element in campadSettingsPresent)
                {
                    if (element.Element("CampadDeviceID").Value == "Virtual Device")
                    {
                        LogToConsole("INFO", "Found virtual campad with Device ID: " + GetLocalIPAddress()+";"+ element.Element("CampadDeviceID").Value +";"+element.Attribute("id").Value);
                        // Same four-field form with Campad as the third field.
                        connectedVirtualCampad.Add(GetLocalIPAddress() + ";" + element.Element("CampadDeviceID").Value + ";Campad;" + element.Attribute("id").Value);

                    }
                }

                LogToConsole("INFO", "Finished reading settings information from xml file");


            }
        }

        /// <summary>
        /// Returns the first IPv4 address in the host's DNS entry, in the order DNS lists them; a
        /// host without any IPv4 address throws. It is called each time a virtual id is built or
        /// rebuilt.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new System.Exception("No network adapters with an IPv4 address in the system!");
        }

        /// <summary>
        /// Reverse lookup from GUID text to joystickSettings id; throws when no entry has that
        /// GUID.
        /// </summary>
        private int GetJoystickId(string guid)
        {
            foreach (var setting in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
            {
                if (setting.Element("JoystickGUID").Value == guid)
                {
                    return int.Parse(setting.Attribute("id").Value);
                }
            }

            throw new System.Exception("There are no joysticks with the provided guid");
        }

        /// <summary>
        /// Reverse lookup from device id text to campadSettings id; throws when no entry has that
        /// id.
        /// </summary>
        private int GetCampadId(string deviceID)
        {
            foreach (var setting in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
            {
                if (setting.Element("CampadDeviceID").Value == deviceID)
                {
                    return int.Parse(setting.Attribute("id").Value);
                }
            }

            throw new System.Exception("There are no campads with the provided deviceid");
        }

        /// <summary>
        /// Queries every Win32_PnPEntity through WMI, not only USB devices, and keeps just their
        /// DeviceID strings; a device without a DeviceID adds a null entry.
        /// </summary>
        private static List<USBDeviceInfo> GetUSBDevices()
        {
            List<USBDeviceInfo> devices = new List<USBDeviceInfo>();

            ManagementObjectCollection collection;
            // The searcher is disposed after Get, while the returned collection stays in use and
            // is disposed below.
            using (var searcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_PnPEntity"))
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



        /// <summary>
        /// Opens all IO warriors through IowKitOpenDevice and, for each device number 1 to
        /// IowKitGetNumDevs, stores its handle in handleDev, writes a one-time setup report and
        /// builds an id string made of the product id in decimal, a model text and the serial,
        /// separated by semicolons. For the three listed product ids StartIOWReading rebuilds the
        /// same string on each key press, and it has to equal a campad's CampadDeviceID for key
        /// assignments to be found. After the loop, each handle in handleDev gets InitializeLed and
        /// a StartIOWReading task with its own copy of a report template. If opening fails or finds
        /// nothing, an empty list is returned.
        /// </summary>
        private List<string> GetIOWDevices()
        {
            List<String> devices = new List<String>();

            // Starts at zero so a thrown IowKitOpenDevice leaves the value that skips enumeration
            // below.
            nint handle = nint.Zero;
            byte[] report = new byte[IowKitTypes.IOW_REPORT_SIZE];
            uint numOfDev;

            try
            {
                /*
                 * Open the IO-Warrior devices; a handle to the first device is returned.
                 */
                handle = IOWarrior.Functions.IowKitOpenDevice();
            }
            catch (Exception e)
            {
                // A missing native library or a failed open is only logged; startup goes on
                // without IO warriors.
                log.Error(e);
            }

            // A zero handle means no device was opened, so enumeration is skipped and devices
            // stays empty.
            if (handle != nint.Zero)
            {   //we have opened a valid device ...
                /*  get number of connected IO-Warrior devices
                 *
                 *  after IowKitOpenDevice() a call of IowKitGetNumDevs() returns the number of IO-Warriors, if any are connected.
                 */
                numOfDev = IOWarrior.Functions.IowKitGetNumDevs();

                // Device numbers passed to IowKitGetDeviceHandle start at 1, so the loop runs from
                // 1 to numOfDev inclusive.
                for (uint i = 1; i <= numOfDev; ++i)
                {
                    StringBuilder serial = new StringBuilder();
                    /*  to write or read to the device, the device handle must be specified first
                    */
                    handleDev.Add(IOWarrior.Functions.IowKitGetDeviceHandle(i));
                    // A zeroed report whose first two bytes are 0x18 and 0x01 is written once to
                    // the special-mode pipe of each device during enumeration.
                    byte[] reportTry = Enumerable.Repeat((byte)0, IowKitTypes.IOW_REPORT_SIZE).ToArray();
                    reportTry[0] = 0x18;
                    reportTry[1] = 0x01;
                    IOWarrior.Functions.IowKitWrite(handleDev.Last(), (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, reportTry, IowKitTypes.IOW_REPORT_SIZE);

                    // modify timeout to specify other delay
                    IOWarrior.Functions.IowKitSetTimeout(handleDev.Last(), 1000);
                    // The product id picks the model text; the IowKitCs enums give IOW40, IOW56
                    // and IOW24_ the values 0x1500, 0x1503 and 0x1501.
                    uint productID = IOWarrior.Functions.IowKitGetProductId(handleDev.Last());
                    // The product id is printed in decimal, followed by a semicolon, before the
                    // model text.
                    string capString = ""+productID+";";
                    switch (productID)
                    {
                        case (uint)IowKitCs.Enums.IOW_DEVICE.IOW40:
                            capString = capString + "IO-Warrior40;";
                            break;
                        case (uint)IowKitCs.Enums.IOW_DEVICE.IOW56:
                            capString = capString + "IO-Warrior56;";
                            break;
                        case (uint)IowKitCs.Enums.IOW_DEVICE.IOW24_:
                            capString = capString + "IO-Warrior24 (NotSupported);";
                            break;
                        default:
                            capString += "Unknown (NotSupported);";
                            break;
                    }
                    // The StringBuilder overload marshals the serial as a wide string; appending
                    // the builder appends its text.
                    IOWarrior.Functions.IowKitGetSerialNumber(handleDev.Last(), serial);
                    capString += serial;
                    devices.Add(capString);
                }
            }
            // Template for the reader tasks; reads overwrite it with each received report.
            report = Enumerable.Repeat((byte)0, IowKitTypes.IOW_REPORT_SIZE).ToArray();
            /*
             * write one bulk packet
             */
            report[0] = 0x19;

            // Every handle collected, configured or not, gets LED setup and a reader; the foreach
            // variable gives each task its own handle.
            foreach(nint item in handleDev)
            {
                InitializeLed(item);
                // Clone gives each reader its own buffer, so concurrent reads on different devices
                // do not write into one array.
                tasks.Add(Task.Run(() => StartIOWReading(item, (byte[])report.Clone())));
            }

            return devices;
        }
        
        /// <summary>
        /// Polls one IO warrior about every 10 ms until tokenSource is cancelled. When a read
        /// returns data and DecodeButton yields a button number from 1 to 24, it flashes that
        /// button's LED, rebuilds the device id string and queues GetAction on the UI thread with
        /// button - 1, the same 0-based index that campad key assignments use. A read of zero bytes
        /// with a non-zero GetLastError throws, which ends this device's task; zero bytes without
        /// an error just waits for the next pass.
        /// </summary>
        private void StartIOWReading(nint handleDev, byte[] report)
        {
            // For handles not in AsyncHandleList, IowKitReadNonBlocking calls the blocking
            // IowKitRead, which the 1000 ms timeout set during enumeration bounds.
            while (!tokenSource.IsCancellationRequested)
            {
                // read non blocking till something is there or timeout has occurred


                if (IOWarrior.Functions.IowKitReadNonBlocking(handleDev, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE) != 0)
                {
                    int button = DecodeButton(report);
                    // -1 means no key bit was set or the report id was not one DecodeButton
                    // handles.
                    if (button != -1)
                    {
                        StringBuilder serial = new StringBuilder();
                        // TurnOnLed takes the 0-based row index into ledCommandFromIndex and
                        // sleeps 200 ms inside, so this reader does not poll during the flash.
                        TurnOnLed(handleDev, button - 1);

                        IOWarrior.Functions.IowKitSetTimeout(handleDev, 1000);
                        // The id string is rebuilt on each press rather than stored, from the
                        // device's product id and serial.
                        uint productID = IOWarrior.Functions.IowKitGetProductId(handleDev);
                        string fullProductID = productID + ";";
                        switch (productID)
                        {
                            case (uint)IowKitCs.Enums.IOW_DEVICE.IOW40:
                                fullProductID = fullProductID + "IO-Warrior40;";
                                break;
                            case (uint)IowKitCs.Enums.IOW_DEVICE.IOW56:
                                fullProductID = fullProductID + "IO-Warrior56;";
                                break;
                            case (uint)IowKitCs.Enums.IOW_DEVICE.IOW24_:
                                fullProductID = fullProductID + "IO-Warrior24 (NotSupported);";
                                break;
                            default:
                                fullProductID += "IO-WarriorUnknown (NotSupported);";
                                break;
                        }
                        IOWarrior.Functions.IowKitGetSerialNumber(handleDev, serial);
                        fullProductID += serial;
                        // fullProductID has to equal a campad's CampadDeviceID for GetAction to
                        // find key assignments; the arguments are packed in the order of
                        // GetActionCallback.
                        Dispatcher.BeginInvoke(new GetActionCallback(GetAction), new object[] { fullProductID, button - 1 });

                    }

                }
                else
                {
                    // A zero-byte read with a last error of 0 is treated as no data yet.
                    var lastError = IOWarrior.Functions.GetLastError();
                    if (lastError != 0)
                    {
                        throw new Exception("There was an error while trying to read from an IO warrior keyboard. The error was: "+lastError);
                        
                    }

                }
                // The 10 ms pause keeps the loop from spinning when reads return immediately.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Writes three fixed reports to the device's special-mode pipe: one starting with 0x01 and
        /// then two starting with 0x02 that differ only in report[2], 0x40 and 0x42. Only the first
        /// write's result is checked, and a failure there is logged as a warning without stopping
        /// the later writes.
        /// </summary>
        private static void InitializeLed(nint currHandle)
        {
            byte[] report = new byte[IowKitTypes.IOW_REPORT_SIZE];

            // The report length is IOW_REPORT_SIZE, 8 bytes, so all eight bytes are set explicitly
            // for the first write.
            report[0] = 0x01;
            report[1] = 0x01;
            report[2] = 0x00;
            report[3] = 0x00;
            report[4] = 0x00;
            report[5] = 0x00;
            report[6] = 0x00;
            report[7] = 0x00;

            if (IOWarrior.Functions.IowKitWrite(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE) == 0)
            {
                var lastError = IOWarrior.Functions.GetLastError();
                if (lastError != 0)
                {
                    log.Warn("GetLastError not zero: " + lastError);
                }
            }

            // report[6] and report[7] keep the zeros from the first report for this and the next
            // write.
            report[0] = 0x02;
            report[1] = 0xC4;
            report[2] = 0x40;
            report[3] = 0x06;
            report[4] = 0x00;
            report[5] = 0x00;
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE);

            report[0] = 0x02;
            report[1] = 0xC4;
            report[2] = 0x42;
            report[3] = 0x06;
            report[4] = 0x00;
            report[5] = 0x00;
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE);
        }

        /// <summary>
        /// Flashes the LED of one button. It writes reports with report[3] 0x02 for the 0x40 and
        /// 0x42 targets and then for the button's row of ledCommandFromIndex, then the two fixed
        /// ones again with report[3] 0x06, pauses 200 ms, and writes the button's row with 0x06.
        /// button is 0-based and must be below 24, the number of rows in the table.
        /// </summary>
        private static void TurnOnLed(nint currHandle, int button)
        {

            // A fresh zeroed report, so bytes 6 and 7 stay 0 for every write below.
            byte[] report = new byte[IowKitTypes.IOW_REPORT_SIZE];

            report[0] = 0x02;
            report[1] = 0xC4;
            report[2] = 0x40;
            report[3] = 0x02;
            report[4] = 0x00;
            report[5] = 0x00;
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE);

            report[0] = 0x02;
            report[1] = 0xC4;
            report[2] = 0x42;
            report[3] = 0x02;
            report[4] = 0x00;
            report[5] = 0x00;
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE);


            report[0] = 0x02;
            report[1] = 0xC4;
            // Column 0 of the row becomes report[2] and columns 1 and 2 become report[4] and
            // report[5]. Example: index 12 selects row {64,1,0}, so report[2] is 64, report[4] is
            // 1 and report[5] is 0.
            report[2] = ledCommandFromIndex[button, 0];
            report[3] = 0x02;
            report[4] = ledCommandFromIndex[button, 1];
            report[5] = ledCommandFromIndex[button, 2];
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE);

            report[0] = 0x02;
            report[1] = 0xC4;
            report[2] = 0x40;
            report[3] = 0x06;
            report[4] = 0x00;
            report[5] = 0x00;
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE);

            report[0] = 0x02;
            report[1] = 0xC4;
            report[2] = 0x42;
            report[3] = 0x06;
            report[4] = 0x00;
            report[5] = 0x00;
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE);
            // The 200 ms pause runs on the reader task and delays the next read on this device.
            Thread.Sleep(200);

            // The last write sends the button's row with report[3] 0x06, the value the fixed
            // reports were just written with.
            report[0] = 0x02;
            report[1] = 0xC4;
            report[2] = ledCommandFromIndex[button, 0];
            report[3] = 0x06;
            report[4] = ledCommandFromIndex[button, 1];
            report[5] = ledCommandFromIndex[button, 2];
            IOWarrior.Functions.IowKitWrite(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE, report, IowKitTypes.IOW_REPORT_SIZE);

        }
        /// <summary>
        /// Turns an 8-byte read report into a button number. For report id 0x19 it scans bytes 1 to
        /// 4 bit by bit, giving a raw index of 8*(i-1) plus the bit position; later set bits
        /// overwrite earlier ones, so with several keys down the highest raw index wins. A raw
        /// index is then mapped through buttonTranslator to a number from 1 to 24. Example: {0x19,
        /// 0x00, 0x40, 0x00, 0x00} has i=2 and bit 6 set, raw index 14, and buttonTranslator[14] is
        /// 6. No set bit, or a first byte other than 0x19 or 0x1A, returns -1.
        /// </summary>
        private static int DecodeButton(byte[] bytes)
        {
            int buttonPressed = -1;


            // report 0x19 carries the key bits of the first 32 keys in bytes 1..4
            if (bytes[0] == 0x19)
            {
                // buttonMapped is the raw index of bit 0 of the current byte: 0, 8, 16, then 24.
                int buttonMapped = 0;
                for (int i = 1; i < 5; i++)
                {
                    if ((bytes[i] & 1) != 0) buttonPressed = 0 + buttonMapped;
                    if ((bytes[i] & 2) != 0) buttonPressed = 1 + buttonMapped;
                    if ((bytes[i] & 4) != 0) buttonPressed = 2 + buttonMapped;
                    if ((bytes[i] & 8) != 0) buttonPressed = 3 + buttonMapped;
                    if ((bytes[i] & 16) != 0) buttonPressed = 4 + buttonMapped;
                    if ((bytes[i] & 32) != 0) buttonPressed = 5 + buttonMapped;
                    if ((bytes[i] & 64) != 0) buttonPressed = 6 + buttonMapped;
                    if ((bytes[i] & 128) != 0) buttonPressed = 7 + buttonMapped;
                    buttonMapped += 8;
                }
            }

            // report 0x1A carries the key bits of the following keys, counted from 32
            if (bytes[0] == 0x1A)
            {
                // Same scan shifted by 32, so bit 0 of byte 1 gives raw index 32.
                int buttonMapped = 0;
                for (short i = 1; i < 5; i++)
                {
                    if ((bytes[i] & 1) != 0) buttonPressed = 0 + 32 + buttonMapped;
                    if ((bytes[i] & 2) != 0) buttonPressed = 1 + 32 + buttonMapped;
                    if ((bytes[i] & 4) != 0) buttonPressed = 2 + 32 + buttonMapped;
                    if ((bytes[i] & 8) != 0) buttonPressed = 3 + 32 + buttonMapped;
                    if ((bytes[i] & 16) != 0) buttonPressed = 4 + 32 + buttonMapped;
                    if ((bytes[i] & 32) != 0) buttonPressed = 5 + 32 + buttonMapped;
                    if ((bytes[i] & 64) != 0) buttonPressed = 6 + 32 + buttonMapped;
                    if ((bytes[i] & 128) != 0) buttonPressed = 7 + 32 + buttonMapped;
                    buttonMapped += 8;
                }
            }

            // Only raw indices listed in buttonTranslator have a button number.
            if (buttonPressed != -1)
            {
                return buttonTranslator[buttonPressed];
            }
            return buttonPressed;
        }

        /// <summary>
        /// First Closing handler: cancels tokenSource so every polling loop exits at its next
        /// check, then cancels pending special-mode I/O on each IO warrior handle and closes it.
        /// The cancel comes first so a reader blocked in a read is interrupted before its handle is
        /// closed.
        /// </summary>
        private void StopThread(object sender, CancelEventArgs e)
        {
            tokenSource.Cancel();

            foreach (nint currHandle in handleDev)
            {
                IOWarrior.Functions.IowKitCancelIo(currHandle, (uint)IowKitCs.Enums.IOW_PIPE.SPECIAL_MODE);
                // close connection to device
                IOWarrior.Functions.IowKitCloseDevice(currHandle);
            }

            // Runs on the UI thread during Closing, so it can write to the list box directly.
            LogToConsole("INFO", " ===================== APPLICATION CLOSED ===================== ");
        }

        /// <summary>
        /// Static lock for replacing entries in connectedJoysticks from several joystick tasks;
        /// being static, it is shared by every window of this class, including ones created by
        /// Icia_Closed.
        /// </summary>
        private static object _mutex = new object();

        /// <summary>
        /// Polls one joystick about every 100 ms until cancellation. A change of more than 1000
        /// units on X, Y or Z since the previous poll queues JoystickMoved with the new absolute
        /// values, and a button going from released to pressed queues JoystickButtonPressed; the
        /// first successful poll only sets the baseline. Any exception counts as a lost device: it
        /// is logged once, and each later pass enumerates DirectInput devices again and recreates
        /// and acquires the joystick when its GUID reappears.
        /// </summary>
        private void UpdateJoystick(Joystick joystick)
        {
            // null marks no baseline yet, at start or after a lost connection, so the first poll
            // after either sends no events.
            JoystickState prevState = null;
            while (!tokenSource.IsCancellationRequested)
            {
                try
                {
                    
                    joystick.Poll();
                    var data = joystick.GetCurrentState();


                    bool[] buttons = data.Buttons;

                    if (prevState != null)
                    {
                        // The threshold compares consecutive polls, so motion slower than 1000
                        // units per 100 ms sends nothing. Example: X from 32000 to 33500 differs
                        // by 1500 and is sent; X from 32000 to 32900 is not.
                        if (Math.Abs(data.X - prevState.X) > 1000 || Math.Abs(data.Y - prevState.Y) > 1000 || Math.Abs(data.Z - prevState.Z) > 1000)
                        {
                            Dispatcher.BeginInvoke(new JoystickMovedCallback(JoystickMoved), new object[] { joystick, data.X, data.Y, data.Z });
                        }
                    }

                    for (int j = 0; j < buttons.Length; j++)
                    {
                        // Only press edges are sent; releases are ignored and a held button fires
                        // once.
                        if (prevState != null && buttons[j] != prevState.Buttons[j] && buttons[j])
                        {
                            Dispatcher.BeginInvoke(new JoystickButtonPressedCallback(JoystickButtonPressed), new object[] { joystick, j });
                        }
                    }

                    // The baseline moves every poll, whether or not an event was queued.
                    prevState = data;
                    Thread.Sleep(100);
                }
                catch (Exception)
                {
                    // Logging only when prevState was set makes the loss message appear once per
                    // outage instead of on every retry.
                    if (prevState != null)
                    {
                        Dispatcher.BeginInvoke(new Action(() => LogToConsole("WARN", $"lost connection with joystick with GUID: {joystick.Information.InstanceGuid}")));
                        prevState = null;
                    }
                    Thread.Sleep(100);
                    // A fresh DirectInput enumeration on each retry; if the device is not back,
                    // the loop sleeps and polls the old object again, which fails again.
                    using (var directInput = new DirectInput())
                    {
                        var deviceInstance = directInput.GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AllDevices)
                            .SingleOrDefault(d => d.InstanceGuid == joystick.Information.InstanceGuid);

                        if (deviceInstance != null)
                        {
                            // The swap is locked so tasks replacing other joysticks do not change
                            // the list at the same time; the new object takes the index of the old
                            // one.
                            lock (_mutex)
                            {
                                var index = connectedJoysticks.IndexOf(joystick);
                                joystick.Dispose();
                                joystick = new Joystick(directInput, deviceInstance.InstanceGuid);
                                connectedJoysticks[index] = joystick;
                            }
                            // The local variable now refers to the new object, so later polls and
                            // log lines use it; the next successful poll sets a new baseline.
                            joystick.Acquire();
                            Dispatcher.BeginInvoke(new Action(() => LogToConsole("WARN", $"restored connection with joystick with GUID: {joystick.Information.InstanceGuid}")));
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Delegate types like this one let background code pass a method and its arguments to
        /// Dispatcher.BeginInvoke as an object array.
        /// </summary>
        private delegate void JoystickButtonPressedCallback(Joystick joystick, int buttonnumber);
        /// <summary>
        /// Looks up key assignments by the joystick's instance GUID text, the form stored in
        /// JoystickGUID, with the 0-based DirectInput button index.
        /// </summary>
        private void JoystickButtonPressed(Joystick joystick, int buttonnumber)
        {
            GetJoystickAction(joystick.Information.InstanceGuid.ToString(), buttonnumber);
        }


        private delegate void JoystickMovedCallback(Joystick joystick, int x, int y, int z);
        /// <summary>
        /// Sends the absolute X, Y and Z readings as MOVEJOYSTICK with the GUID as sender; the
        /// Param is text with single-quoted keys, for example {'x': 32767, 'y': 0, 'z': 65535}. It
        /// runs on the UI thread, so the window waits for the blocking gRPC call.
        /// </summary>
        private void JoystickMoved(Joystick joystick, int x, int y, int z)
        {
            try
            {
                var replyStart = client.SendCameraCommand(new CameraControlRequest
                {
                    Command = "MOVEJOYSTICK",
                    Sender = joystick.Information.InstanceGuid.ToString(),
                    Param = @"{'x': " + x + ", 'y': " + y + ", 'z': " + z + "}"
                });
                if (replyStart.StatusCode == 200)
                {
                    LogToConsole("INFO", replyStart.Message);
                }
                else
                {
                    LogToConsole("ERROR", replyStart.Message);
                }
            }
            catch (Exception e)
            {

                LogToConsole("ERROR", "The client tried to move a joystick but the core service is unavailable. The exception was: " + e);
            }
        }


        /// <summary>
        /// Matches GetAction; StartIOWReading queues key presses with it.
        /// </summary>
        private delegate void GetActionCallback(string deviceId, int button);
        /// <summary>
        /// Matches UpdateListboxLoggingBQContactItems, used by the BQ contact polling tasks.
        /// </summary>
        private delegate void UpdateListboxLoggingBQContactItemsCallback(BQContact BQContact);

        /// <summary>
        /// Matches ExecuteAction; the BTM and BQ contact code queue actions with it.
        /// </summary>
        private delegate void ExecuteActionCallback(XElement action, string deviceId);

        /// <summary>
        /// Maps one action element to core commands, using action.Value as the action name and, for
        /// some actions, its param attribute. Select actions look up the referenced settings entry
        /// in doc and send it serialised; simple camera actions send a fixed command with an
        /// optional fixed Param; AUTO_SELECT_KVM, numbered camera and BRDCST actions first send a
        /// query with empty Param and use the JSON in the reply's Message to pick data from doc
        /// before sending the command again with that data. A 200 status is logged as INFO and any
        /// other as ERROR. Failed lookups and gRPC errors propagate to the caller, which for
        /// actions queued with BeginInvoke is the dispatcher.
        /// </summary>
        private void ExecuteAction(XElement action, string deviceId)
        {
            // The actions in this group carry a param attribute with a settings id or port pair;
            // the ifs below are independent, but a given value matches only one of them.
            if (action.Value == "SELECT_ROOM" || action.Value == "SELECT_CAMERA" || action.Value == "SELECT_KVM" || action.Value == "SELECT_VIDEO_MIXER" || action.Value == "SELECT_BQ_CONTACT" || action.Value == "KVM_IN_OUT")
            {
                if (action.Value == "SELECT_ROOM")
                {
                    // param holds a roomSettings id; the Room built from that XML element is sent
                    // serialised with System.Text.Json.
                    var room = GetRoomById(int.Parse(action.Attribute("param").Value));
                    var serializedRoom = JsonSerializer.Serialize(room);

                    var replyStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SELECTROOM", Param = serializedRoom });
                    if (replyStart.StatusCode == 200)
                    {
                        LogToConsole("INFO", replyStart.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", replyStart.Message);
                    }

                }

                if (action.Value == "SELECT_CAMERA")
                {
                    // param holds a cameraSettings id; SerializeCamera attaches the camera's
                    // parent room before serialising.
                    var camera = GetCameraById(int.Parse(action.Attribute("param").Value));
                    var serializedCamera = SerializeCamera(camera);
                    var replyStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SELECTCAMERA", Param = serializedCamera });
                    if (replyStart.StatusCode == 200)
                    {

                        LogToConsole("INFO", replyStart.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", replyStart.Message);
                    }

                }

                if (action.Value == "SELECT_KVM")
                {
                    // GetKvmById builds the Kvm with both port values 0; they are not part of this
                    // message.
                    var kvm = GetKvmById(int.Parse(action.Attribute("param").Value));

                    // The Param text is assembled by concatenation with single-quoted string
                    // values, for example {'id': 2, 'number': 1, 'name': 'A', 'description': 'B',
                    // 'ipAddress': '...'}.
                    var replyStart = client.SendCameraCommand(new CameraControlRequest
                    {
                        Sender = deviceId,
                        Command = "SELECTKVM",
                        Param = "{'id': " + kvm.Id + ", 'number': " + kvm.Number + ", 'name': '" + kvm.Name + "', 'description': '" + kvm.Description + "', 'ipAddress': '" + kvm.IPAddress + "'}"
                    });
                    if (replyStart.StatusCode == 200)
                    {

                        LogToConsole("INFO", replyStart.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", replyStart.Message);
                    }

                }

                if (action.Value == "SELECT_VIDEO_MIXER")
                {
                    // param holds a videoMixerSettings id; the message adds the mixer's port as a
                    // number.
                    var videoMixer = GetVideoMixerById(int.Parse(action.Attribute("param").Value));

                    var replyStart = client.SendCameraCommand(new CameraControlRequest
                    {
                        Sender = deviceId,
                        Command = "SELECTVIDEOMIXER",
                        Param = "{'id': " + videoMixer.Id + ", 'number': " + videoMixer.Number + ", 'name': '" + videoMixer.Name + "', 'description': '" + videoMixer.Description + "', 'ipAddress': '" + videoMixer.IPAddress  +"', 'port': " + videoMixer.Port + "}"
                    });

                    if (replyStart.StatusCode == 200)
                    {

                        LogToConsole("INFO", replyStart.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", replyStart.Message);
                    }

                }

                if (action.Value == "SELECT_BQ_CONTACT")
                {
                    // param holds a BQContactSettings id; the message has the same fields as the
                    // KVM one.
                    var bqContact = GetBQContactById(int.Parse(action.Attribute("param").Value));

                    var replyStart = client.SendCameraCommand(new CameraControlRequest
                    {
                        Sender = deviceId,
                        Command = "SELECTBQCONTACT",
                        Param = "{'id': " + bqContact.Id + ", 'number': " + bqContact.Number + ", 'name': '" + bqContact.Name + "', 'description': '" + bqContact.Description + "', 'ipAddress': '" + bqContact.IPAddress + "'}"
                    });

                    if (replyStart.StatusCode == 200)
                    {

                        LogToConsole("INFO", replyStart.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", replyStart.Message);
                    }

                }

                if (action.Value == "KVM_IN_OUT")
                {
                    // param must hold in,out; Split(',') takes the two parts, so 2,5 sends {'in':
                    // 2, 'out': 5}, and a param without a comma throws IndexOutOfRangeException.
                    var replyStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "KVMINOUT", Param = "{'in': " + action.Attribute("param").Value.Split(",")[0] + ", 'out': " + action.Attribute("param").Value.Split(",")[1] + "}" });
                    if (replyStart.StatusCode == 200)
                    {

                        LogToConsole("INFO", replyStart.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", replyStart.Message);
                    }
                }
            }
            else
            {

                // Simple actions map one to one to a command name with the underscores removed and
                // leave Param at its default unless a number is needed.
                if (action.Value == "MAN_IR_ON")
                {

                    // Sender is the device id passed in, so the core can tell which pad or box
                    // sent the command.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "MANIRON" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "MAN_IR_OFF")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "MANIROFF" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "AUTO_IR_ON")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOIRON" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "AUTO_IR_OFF")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOIROFF" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "MAN_FCS_HIGHER")
                {

                    // The manual focus steps send no Param; the step size is not set here.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "MANFCSHIGHER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "MAN_FCS_LOWER")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "MANFCSLOWER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "AUTO_FCS_ON")
                {

                    // AUTO_FCS_ON maps to AUTOFCSON; there is no matching off action in this list.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOFCSON" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "SET_POS_1")
                {

                    // SET_POS_1 to SET_POS_6 and GO_POS_1 to GO_POS_6 differ only in command name
                    // and the position number sent as Param text.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETPOS", Param = "1" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "SET_POS_2")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETPOS", Param = "2" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "SET_POS_3")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETPOS", Param = "3" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "SET_POS_4")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETPOS", Param = "4" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "SET_POS_5")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETPOS", Param = "5" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "SET_POS_6")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETPOS", Param = "6" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "GO_POS_1")
                {

                    // GO_POS actions use the command name GOTOPOS, which does not follow the
                    // underscore-removal pattern.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "GOTOPOS", Param = "1" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "GO_POS_2")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "GOTOPOS", Param = "2" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "GO_POS_3")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "GOTOPOS", Param = "3" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "GO_POS_4")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "GOTOPOS", Param = "4" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "GO_POS_5")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "GOTOPOS", Param = "5" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "GO_POS_6")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "GOTOPOS", Param = "6" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "CYCLE_WB_MODES")
                {

                    // CYCLE_WB_MODES and AUTO_WB_MODE send no Param.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "CYCLEWBMODES" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "AUTO_WB_MODE")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOWBMODE" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "RED_GAIN_HIGHER")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "REDGAINHIGHER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "RED_GAIN_LOWER")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "REDGAINLOWER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BLUE_GAIN_HIGHER")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BLUEGAINHIGHER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BLUE_GAIN_LOWER")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BLUEGAINLOWER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "EXP_MODE_AUTO")
                {

                    // Exposure actions: SHTR_HIGHER and SHTR_LOWER are sent as EXPSHTRHIGHER and
                    // EXPSHTRLOWER, gaining an EXP prefix that the action names lack.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "EXPMODEAUTO" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "SHTR_HIGHER")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "EXPSHTRHIGHER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "SHTR_LOWER")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "EXPSHTRLOWER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "IRIS_AUTO")
                {

                    // IRIS_AUTO, IRIS_OPEN and IRIS_CLOSE map to commands with the underscore
                    // removed.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "IRISAUTO" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "IRIS_OPEN")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "IRISOPEN" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "IRIS_CLOSE")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "IRISCLOSE" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BRGHT_HIGHER")
                {

                    // Brightness steps send no Param, like the other step actions.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRGHTHIGHER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BRGHT_LOWER")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRGHTLOWER" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "VIDEO_MIXER_PRESET_1")
                {

                    // VIDEO_MIXER_PRESET_1 to VIDEO_MIXER_PRESET_10 send the preset number as
                    // text.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "1" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "VIDEO_MIXER_PRESET_2")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "2" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "VIDEO_MIXER_PRESET_3")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "3" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "VIDEO_MIXER_PRESET_4")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "4" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "VIDEO_MIXER_PRESET_5")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "5" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "VIDEO_MIXER_PRESET_6")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "6" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "VIDEO_MIXER_PRESET_7")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "7" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "VIDEO_MIXER_PRESET_8")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "8" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "VIDEO_MIXER_PRESET_9")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "9" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "VIDEO_MIXER_PRESET_10")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "VIDEOMIXERPRESET", Param = "10" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                //BQ CONTACT OUTPUT

                else if (action.Value == "BQ_CONTACT_DO_00_ON")
                {

                    // BQ_CONTACT_DO_nn_ON and _OFF send the output number 0 to 5 without a leading
                    // zero; Param names only the output, not a contact.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTON", Param = "0" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_01_ON")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTON", Param = "1" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_02_ON")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTON", Param = "2" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_03_ON")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTON", Param = "3" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_04_ON")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTON", Param = "4" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_05_ON")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTON", Param = "5" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_00_OFF")
                {

                    // The OFF actions mirror the ON ones, using SETBQCONTACTPORTOFF.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTOFF", Param = "0" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_01_OFF")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTOFF", Param = "1" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_02_OFF")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTOFF", Param = "2" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_03_OFF")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTOFF", Param = "3" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_04_OFF")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTOFF", Param = "4" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "BQ_CONTACT_DO_05_OFF")
                {

                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SETBQCONTACTPORTOFF", Param = "5" });
                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }

                }

                else if (action.Value == "AUTO_SELECT_KVM_1")
                {
                    // Two steps: an AUTOSELECTKVM with empty Param returns JSON with cameraId and
                    // roomId. The camera's KVMInputPort gives a KVM id and input port, the room's
                    // KVM output port numbered 1 gives a KVM id and output port, and both KVM ids
                    // have to agree before the full KVM description with selectedPortIn and
                    // selectedPortOut is sent in a second AUTOSELECTKVM. AUTO_SELECT_KVM_2 to _4
                    // differ only in the output port number.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOSELECTKVM", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string kvmParam = null;
                        int selectedCameraKvmFrom = 0;
                        int selectedCameraKvmFromIn = 0;
                        int selectedRoomKvmFrom = 0;
                        int selectedRoomKvmFromOut = 0;
                        // reply.Message must be JSON with cameraId and roomId; both are compared
                        // as text with the settings' id attributes.
                        var result = JObject.Parse(reply.Message);
                        foreach (var camera in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            if (camera.Attribute("id").Value == result["cameraId"].ToString())
                            {
                                // An empty KVMInputPort stops the action with an error; a cameraId
                                // not found in cameraSettings leaves both values at 0.
                                if (camera.Element("CameraConfiguration").Element("KVMInputPort").Value != "")
                                {
                                    selectedCameraKvmFrom = int.Parse(camera.Element("CameraConfiguration").Element("KVMInputPort").Attribute("KVMId").Value);
                                    selectedCameraKvmFromIn = int.Parse(camera.Element("CameraConfiguration").Element("KVMInputPort").Value);
                                }
                                else
                                {
                                    LogToConsole("ERROR", "The KVM that needs to be selected is not specified in the camera configuration. Please check your settings and retry!");
                                    return;
                                }


                                break;
                            }
                        }

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            if (room.Attribute("id").Value == result["roomId"].ToString())
                            {
                                foreach (var kvm in room.Element("RoomConfiguration").Element("KVMOutputPorts").Elements())
                                {
                                    // Only the output port numbered 1 is read; an empty port value
                                    // stops the action with an error.
                                    if (int.Parse(kvm.Attribute("number").Value) == 1)
                                    {
                                        if (kvm.Value != "")
                                        {
                                            selectedRoomKvmFrom = int.Parse(kvm.Attribute("KVMId").Value);
                                            selectedRoomKvmFromOut = int.Parse(kvm.Value);
                                        }
                                        else
                                        {
                                            LogToConsole("ERROR", "The KVM that needs to be selected is not specified in the room configuration. Please check your settings and retry!");
                                            return;
                                        }

                                        break;
                                    }
                                }
                                break;
                            }
                        }

                        // Example: camera KVMId 2 and room KVMId 2 pass, 2 and 3 stop here. If
                        // neither the camera nor the room was found, both stay 0 and the check
                        // passes.
                        if (selectedCameraKvmFrom != selectedRoomKvmFrom)
                        {
                            LogToConsole("ERROR", "The KVM assigned to both your selected camera and room does not match. Please check your settings and retry!");
                            return;
                        }

                        foreach (var kvm in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            if (int.Parse(kvm.Attribute("id").Value) == selectedRoomKvmFrom)
                            {
                                // selectedPortIn comes from the camera's input port and
                                // selectedPortOut from the room's output port.
                                kvmParam = "{'id': " + kvm.Attribute("id").Value + ", 'number': " + kvm.Element("KVMNumber").Value + ", 'name': '" + kvm.Element("KVMName").Value + "', 'description': '" + kvm.Element("KVMDescription").Value + "', 'ipAddress': '" + kvm.Element("KVMIPAddress").Value + "', 'selectedPortIn': " + selectedCameraKvmFromIn + ", 'selectedPortOut': " + selectedRoomKvmFromOut + "}";
                                break;
                            }
                        }

                        // The second AUTOSELECTKVM carries the KVM description, where the first
                        // one carried an empty Param.
                        var replySelection = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOSELECTKVM", Param = kvmParam });
                        if (replySelection.StatusCode == 200)
                        {

                            LogToConsole("INFO", replySelection.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replySelection.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "AUTO_SELECT_KVM_2")
                {
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOSELECTKVM", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string kvmParam = null;
                        int selectedCameraKvmFrom = 0;
                        int selectedCameraKvmFromIn = 0;
                        int selectedRoomKvmFrom = 0;
                        int selectedRoomKvmFromOut = 0;
                        var result = JObject.Parse(reply.Message);
                        foreach (var camera in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            if (camera.Attribute("id").Value == result["cameraId"].ToString())
                            {
                                if (camera.Element("CameraConfiguration").Element("KVMInputPort").Value != "")
                                {
                                    selectedCameraKvmFrom = int.Parse(camera.Element("CameraConfiguration").Element("KVMInputPort").Attribute("KVMId").Value);
                                    selectedCameraKvmFromIn = int.Parse(camera.Element("CameraConfiguration").Element("KVMInputPort").Value);
                                }
                                else
                                {
                                    LogToConsole("ERROR", "The KVM that needs to be selected is not specified in the camera configuration. Please check your settings and retry!");
                                    return;
                                }


                                break;
                            }
                        }

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            if (room.Attribute("id").Value == result["roomId"].ToString())
                            {
                                foreach (var kvm in room.Element("RoomConfiguration").Element("KVMOutputPorts").Elements())
                                {
                                    // Output port 2 is the only difference from AUTO_SELECT_KVM_1.
                                    if (int.Parse(kvm.Attribute("number").Value) == 2)
                                    {
                                        if (kvm.Value != "")
                                        {
                                            selectedRoomKvmFrom = int.Parse(kvm.Attribute("KVMId").Value);
                                            selectedRoomKvmFromOut = int.Parse(kvm.Value);
                                        }
                                        else
                                        {
                                            LogToConsole("ERROR", "The KVM that needs to be selected is not specified in the room configuration. Please check your settings and retry!");
                                            return;
                                        }

                                        break;
                                    }
                                }
                                break;
                            }
                        }

                        if (selectedCameraKvmFrom != selectedRoomKvmFrom)
                        {
                            LogToConsole("ERROR", "The KVM assigned to both your selected camera and room does not match. Please check your settings and retry!");
                            return;
                        }

                        foreach (var kvm in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            if (int.Parse(kvm.Attribute("id").Value) == selectedRoomKvmFrom)
                            {
                                kvmParam = "{'id': " + kvm.Attribute("id").Value + ", 'number': " + kvm.Element("KVMNumber").Value + ", 'name': '" + kvm.Element("KVMName").Value + "', 'description': '" + kvm.Element("KVMDescription").Value + "', 'ipAddress': '" + kvm.Element("KVMIPAddress").Value + "', 'selectedPortIn': " + selectedCameraKvmFromIn + ", 'selectedPortOut': " + selectedRoomKvmFromOut + "}";
                                break;
                            }
                        }

                        var replySelection = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOSELECTKVM", Param = kvmParam });
                        if (replySelection.StatusCode == 200)
                        {

                            LogToConsole("INFO", replySelection.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replySelection.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "AUTO_SELECT_KVM_3")
                {
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOSELECTKVM", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string kvmParam = null;
                        int selectedCameraKvmFrom = 0;
                        int selectedCameraKvmFromIn = 0;
                        int selectedRoomKvmFrom = 0;
                        int selectedRoomKvmFromOut = 0;
                        var result = JObject.Parse(reply.Message);
                        foreach (var camera in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            if (camera.Attribute("id").Value == result["cameraId"].ToString())
                            {
                                if (camera.Element("CameraConfiguration").Element("KVMInputPort").Value != "")
                                {
                                    selectedCameraKvmFrom = int.Parse(camera.Element("CameraConfiguration").Element("KVMInputPort").Attribute("KVMId").Value);
                                    selectedCameraKvmFromIn = int.Parse(camera.Element("CameraConfiguration").Element("KVMInputPort").Value);
                                }
                                else
                                {
                                    LogToConsole("ERROR", "The KVM that needs to be selected is not specified in the camera configuration. Please check your settings and retry!");
                                    return;
                                }


                                break;
                            }
                        }

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            if (room.Attribute("id").Value == result["roomId"].ToString())
                            {
                                foreach (var kvm in room.Element("RoomConfiguration").Element("KVMOutputPorts").Elements())
                                {
                                    // Output port 3 is the only difference from AUTO_SELECT_KVM_1.
                                    if (int.Parse(kvm.Attribute("number").Value) == 3)
                                    {
                                        if (kvm.Value != "")
                                        {
                                            selectedRoomKvmFrom = int.Parse(kvm.Attribute("KVMId").Value);
                                            selectedRoomKvmFromOut = int.Parse(kvm.Value);
                                        }
                                        else
                                        {
                                            LogToConsole("ERROR", "The KVM that needs to be selected is not specified in the room configuration. Please check your settings and retry!");
                                            return;
                                        }

                                        break;
                                    }
                                }
                                break;
                            }
                        }

                        if (selectedCameraKvmFrom != selectedRoomKvmFrom)
                        {
                            LogToConsole("ERROR", "The KVM assigned to both your selected camera and room does not match. Please check your settings and retry!");
                            return;
                        }

                        foreach (var kvm in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            if (int.Parse(kvm.Attribute("id").Value) == selectedRoomKvmFrom)
                            {
                                kvmParam = "{'id': " + kvm.Attribute("id").Value + ", 'number': " + kvm.Element("KVMNumber").Value + ", 'name': '" + kvm.Element("KVMName").Value + "', 'description': '" + kvm.Element("KVMDescription").Value + "', 'ipAddress': '" + kvm.Element("KVMIPAddress").Value + "', 'selectedPortIn': " + selectedCameraKvmFromIn + ", 'selectedPortOut': " + selectedRoomKvmFromOut + "}";
                                break;
                            }
                        }

                        var replySelection = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOSELECTKVM", Param = kvmParam });
                        if (replySelection.StatusCode == 200)
                        {

                            LogToConsole("INFO", replySelection.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replySelection.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "AUTO_SELECT_KVM_4")
                {
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOSELECTKVM", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string kvmParam = null;
                        int selectedCameraKvmFrom = 0;
                        int selectedCameraKvmFromIn = 0;
                        int selectedRoomKvmFrom = 0;
                        int selectedRoomKvmFromOut = 0;
                        var result = JObject.Parse(reply.Message);
                        foreach (var camera in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            if (camera.Attribute("id").Value == result["cameraId"].ToString())
                            {
                                if (camera.Element("CameraConfiguration").Element("KVMInputPort").Value != "")
                                {
                                    selectedCameraKvmFrom = int.Parse(camera.Element("CameraConfiguration").Element("KVMInputPort").Attribute("KVMId").Value);
                                    selectedCameraKvmFromIn = int.Parse(camera.Element("CameraConfiguration").Element("KVMInputPort").Value);
                                }
                                else
                                {
                                    LogToConsole("ERROR", "The KVM that needs to be selected is not specified in the camera configuration. Please check your settings and retry!");
                                    return;
                                }


                                break;
                            }
                        }

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            if (room.Attribute("id").Value == result["roomId"].ToString())
                            {
                                foreach (var kvm in room.Element("RoomConfiguration").Element("KVMOutputPorts").Elements())
                                {
                                    // Output port 4 is the only difference from AUTO_SELECT_KVM_1.
                                    if (int.Parse(kvm.Attribute("number").Value) == 4)
                                    {
                                        if (kvm.Value != "")
                                        {
                                            selectedRoomKvmFrom = int.Parse(kvm.Attribute("KVMId").Value);
                                            selectedRoomKvmFromOut = int.Parse(kvm.Value);
                                        }
                                        else
                                        {
                                            LogToConsole("ERROR", "The KVM that needs to be selected is not specified in the room configuration. Please check your settings and retry!");
                                            return;
                                        }

                                        break;
                                    }
                                }
                                break;
                            }
                        }

                        if (selectedCameraKvmFrom != selectedRoomKvmFrom)
                        {
                            LogToConsole("ERROR", "The KVM assigned to both your selected camera and room does not match. Please check your settings and retry!");
                            return;
                        }

                        foreach (var kvm in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            if (int.Parse(kvm.Attribute("id").Value) == selectedRoomKvmFrom)
                            {
                                kvmParam = "{'id': " + kvm.Attribute("id").Value + ", 'number': " + kvm.Element("KVMNumber").Value + ", 'name': '" + kvm.Element("KVMName").Value + "', 'description': '" + kvm.Element("KVMDescription").Value + "', 'ipAddress': '" + kvm.Element("KVMIPAddress").Value + "', 'selectedPortIn': " + selectedCameraKvmFromIn + ", 'selectedPortOut': " + selectedRoomKvmFromOut + "}";
                                break;
                            }
                        }

                        var replySelection = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "AUTOSELECTKVM", Param = kvmParam });
                        if (replySelection.StatusCode == 200)
                        {

                            LogToConsole("INFO", replySelection.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replySelection.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "FIRST_CAMERA")
                {
                    // FIRSTCAMERA with empty Param returns the current room as JSON with an id;
                    // the room's Cameras list is scanned for the camera whose Number is 1, and
                    // that camera is sent in a second FIRSTCAMERA. SECOND_CAMERA to SIXTH_CAMERA
                    // repeat this with numbers 2 to 6 and their own command names.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "FIRSTCAMERA", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string param = null;
                        var result = JObject.Parse(reply.Message);
                        
                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            
                            if (room.Attribute("id").Value == result["id"].ToString())
                            {
                                foreach(var camera in room.Element("Cameras").Elements())
                                {
                                    // Each Cameras child's text is a camera id; GetCameraById
                                    // throws for an unknown id, which ends the action.
                                    Camera firstCamera = GetCameraById(int.Parse(camera.Value));
                                    if (firstCamera.Number == 1)
                                    {

                                        param = SerializeCamera(firstCamera);
                                        break;

                                    }
                                }
                               
                                break;
                            }
                        }

                        // param stays null when the reply's room id matches no room or the room
                        // has no camera numbered 1; a warning is logged and nothing more is sent.
                        if (param == null)
                        {

                            LogToConsole("WARN", "The selected room does not have a first camera");
                            return;
                        }
                        
                        var replyStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "FIRSTCAMERA", Param = param });

                        if (replyStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "SECOND_CAMERA")
                {
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SECONDCAMERA", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string param = null;
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {
                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera secondCamera = GetCameraById(int.Parse(camera.Value));
                                    // Number 2 is the only difference from FIRST_CAMERA.
                                    if (secondCamera.Number == 2)
                                    {

                                        param = SerializeCamera(secondCamera);
                                        break;

                                    }
                                }

                                break;
                            }
                        }

                        if (param == null)
                        {

                            LogToConsole("WARN", "The selected room does not have a second camera");
                            return;
                        }

                        var replyStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SECONDCAMERA", Param = param });

                        if (replyStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "THIRD_CAMERA")
                {
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "THIRDCAMERA", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string param = null;
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {
                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera thirdCamera = GetCameraById(int.Parse(camera.Value));
                                    // Number 3 is the only difference from FIRST_CAMERA.
                                    if (thirdCamera.Number == 3)
                                    {

                                        param = SerializeCamera(thirdCamera);
                                        break;

                                    }
                                }

                                break;
                            }
                        }

                        if (param == null)
                        {

                            LogToConsole("WARN", "The selected room does not have a third camera");
                            return;
                        }

                        var replyStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "THIRDCAMERA", Param = param });

                        if (replyStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "FOURTH_CAMERA")
                {
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "FOURTHCAMERA", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string param = null;
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {
                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera fourthCamera = GetCameraById(int.Parse(camera.Value));
                                    // Number 4 is the only difference from FIRST_CAMERA.
                                    if (fourthCamera.Number == 4)
                                    {

                                        param = SerializeCamera(fourthCamera);
                                        break;

                                    }
                                }

                                break;
                            }
                        }

                        if (param == null)
                        {

                            LogToConsole("WARN", "The selected room does not have a fourth camera");
                            return;
                        }

                        var replyStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "FOURTHCAMERA", Param = param });

                        if (replyStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "FIFTH_CAMERA")
                {
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "FIFTHCAMERA", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string param = null;
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {
                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera fifthCamera = GetCameraById(int.Parse(camera.Value));
                                    // Number 5 is the only difference from FIRST_CAMERA.
                                    if (fifthCamera.Number == 5)
                                    {

                                        param = SerializeCamera(fifthCamera);
                                        break;

                                    }
                                }

                                break;
                            }
                        }

                        if (param == null)
                        {

                            LogToConsole("WARN", "The selected room does not have a fifth camera");
                            return;
                        }

                        var replyStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "FIFTHCAMERA", Param = param });

                        if (replyStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "SIXTH_CAMERA")
                {
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SIXTHCAMERA", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        string param = null;
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {
                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera sixthCamera = GetCameraById(int.Parse(camera.Value));
                                    // Number 6 is the only difference from FIRST_CAMERA.
                                    if (sixthCamera.Number == 6)
                                    {

                                        param = SerializeCamera(sixthCamera);
                                        break;

                                    }
                                }

                                break;
                            }
                        }

                        if (param == null)
                        {

                            LogToConsole("WARN", "The selected room does not have a sixth camera");
                            return;
                        }

                        var replyStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "SIXTHCAMERA", Param = param });

                        if (replyStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }


                else if (action.Value.Contains("BRDCST_GO_POS_"))
                {

                    // Any action containing BRDCST_GO_POS_ lands here. The query returns the
                    // current room id; every camera of that room is serialised into a JSON array,
                    // and Param becomes the position text, a comma and a space, then the array.
                    // Example: BRDCST_GO_POS_3 in a room with two cameras sends 3, [{...},{...}].
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTGOTOPOS", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        var param = "[";
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {

                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera thisCamera = GetCameraById(int.Parse(camera.Value));
                                    param += SerializeCamera(thisCamera);
                                    // Last() enumerates the Cameras children again for each camera
                                    // to decide whether a comma follows; the elements are compared
                                    // by reference.
                                    if (camera != room.Element("Cameras").Elements().Last())
                                    {
                                        param += ",";
                                    }
                                }
                                break;
                            }
                        }

                        // A room id with no match leaves the array empty, so [] is sent.
                        param += "]";

                        // Replace removes the prefix and leaves the position text, which is passed
                        // on without checking.
                        var replyPositionsStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTGOTOPOS", Param = action.Value.Replace("BRDCST_GO_POS_", "") + ", " + param });

                        if (replyPositionsStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyPositionsStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyPositionsStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "BRDCST_AUTO_IR_ON")
                {
                    // BRDCST_AUTO_IR_ON and the three IR broadcasts after it build the same camera
                    // array and send it alone as Param.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTAUTOIRON", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        var param = "[";
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {

                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera thisCamera = GetCameraById(int.Parse(camera.Value));
                                    param += SerializeCamera(thisCamera);
                                    if (camera != room.Element("Cameras").Elements().Last())
                                    {
                                        param += ",";
                                    }
                                }
                                break;
                            }
                        }

                        param += "]";

                        var replyPositionsStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTAUTOIRON", Param = param });

                        if (replyPositionsStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyPositionsStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyPositionsStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "BRDCST_AUTO_IR_OFF")
                {
                    // Same array as BRDCST_AUTO_IR_ON, sent with BRDCSTAUTOIROFF.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTAUTOIROFF", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        var param = "[";
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {

                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera thisCamera = GetCameraById(int.Parse(camera.Value));
                                    param += SerializeCamera(thisCamera);
                                    if (camera != room.Element("Cameras").Elements().Last())
                                    {
                                        param += ",";
                                    }
                                }
                                break;
                            }
                        }

                        param += "]";

                        var replyPositionsStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTAUTOIROFF", Param = param });

                        if (replyPositionsStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyPositionsStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyPositionsStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "BRDCST_MAN_IR_ON")
                {
                    // Same array, sent with BRDCSTMANIRON.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTMANIRON", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        var param = "[";
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {

                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera thisCamera = GetCameraById(int.Parse(camera.Value));
                                    param += SerializeCamera(thisCamera);
                                    if (camera != room.Element("Cameras").Elements().Last())
                                    {
                                        param += ",";
                                    }
                                }
                                break;
                            }
                        }

                        param += "]";

                        var replyPositionsStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTMANIRON", Param = param });

                        if (replyPositionsStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyPositionsStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyPositionsStart.Message);
                        }

                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value == "BRDCST_MAN_IR_OFF")
                {
                    // Same array, sent with BRDCSTMANIROFF.
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTMANIROFF", Param = "" });
                    if (reply.StatusCode == 200)
                    {

                        var param = "[";
                        var result = JObject.Parse(reply.Message);

                        foreach (var room in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {

                            if (room.Attribute("id").Value == result["id"].ToString())
                            {

                                foreach (var camera in room.Element("Cameras").Elements())
                                {
                                    Camera thisCamera = GetCameraById(int.Parse(camera.Value));
                                    param += SerializeCamera(thisCamera);
                                    if (camera != room.Element("Cameras").Elements().Last())
                                    {
                                        param += ",";
                                    }
                                }
                                break;
                            }
                        }

                        param += "]";

                        var replyPositionsStart = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "BRDCSTMANIROFF", Param = param });

                        if (replyPositionsStart.StatusCode == 200)
                        {

                            LogToConsole("INFO", replyPositionsStart.Message);
                        }
                        else
                        {
                            LogToConsole("ERROR", replyPositionsStart.Message);
                        }


                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }

                else if (action.Value.Contains("SWITCH_CAMERA"))
                {

                    int cameraNumber;
                    // The text after the last underscore is parsed and made 0-based, so
                    // SWITCH_CAMERA_3 sends 2 and SWITCH_CAMERA_0 sends -1; when the suffix is not
                    // a number, camera 0 is sent.
                    int lastUnderscore = action.Value.LastIndexOf('_') + 1;
                    if (int.TryParse(action.Value.Substring(lastUnderscore, action.Value.Length - lastUnderscore), out cameraNumber))
                    {

                        --cameraNumber;

                    }
                    else
                    {
                        cameraNumber = 0;
                    }
                    
                    var reply = client.SendCameraCommand(new CameraControlRequest { Sender = deviceId, Command = "CAMERASWITCH", Param = cameraNumber.ToString() });

                    if (reply.StatusCode == 200)
                    {

                        LogToConsole("INFO", reply.Message);
                    }
                    else
                    {
                        LogToConsole("ERROR", reply.Message);
                    }
                }
                else
                {
                    // Names matching no branch are logged as warnings showing the element's XML.
                    LogToConsole("WARN", $"Unexpected action: '{action}'");
                }
            }
        }

        /// <summary>
        /// Sets ParentRoom on the camera before serialising, so the JSON carries the room that
        /// lists this camera; GetParentRoom throws when no room lists it, so such a camera cannot
        /// be sent.
        /// </summary>
        private string SerializeCamera(Camera camera)
        {
            camera.ParentRoom = GetParentRoom(camera.Id);
            return JsonSerializer.Serialize(camera);
        }

        /// <summary>
        /// Finds the joystick settings entry for a GUID and runs every action under the
        /// JoystickKeyAssignment element whose number equals the button, in document order. Virtual
        /// joysticks pass ids containing Virtual Device with the settings id in field 1 of the id
        /// split at ';'; the id is rebuilt in the four-field form used at startup before the
        /// actions run. Example: Virtual Device;4 matches the entry with id 4 and becomes the local
        /// IPv4 address followed by ;Virtual Device;Joystick;4. Any exception, including a failed
        /// gRPC call, is logged and stops the remaining actions for that press.
        /// </summary>
        public void GetJoystickAction(string instanceGUID, int button)
        {
            try
            {
                foreach (var setting in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                {
                    if (setting.Element("JoystickGUID").Value == instanceGUID || (instanceGUID.Contains("Virtual Device") && setting.Element("JoystickGUID").Value == "Virtual Device" && setting.Attribute("id").Value == instanceGUID.Split(";")[1]))
                    {
                        if (instanceGUID.Contains("Virtual Device"))
                        {
                            instanceGUID = CameraControlClient.GetLocalIPAddress() + ";" + setting.Element("JoystickGUID").Value + ";Joystick;" + setting.Attribute("id").Value;
                        }
                        // Every key element with that number runs, so a button listed twice runs
                        // both sets of actions.
                        foreach (var button_key in setting.Element("JoystickKeyAssignment").Elements())
                        {
                            if (int.Parse(button_key.Attribute("number").Value) == button)
                            {
                                foreach (var actions in button_key.Elements())
                                {
                                    ExecuteAction(actions, instanceGUID);
                                }
                                
                            }
                        }

                        // Only the first matching settings entry is used.
                        break;
                    }
                }
            }catch (Exception e)
            {
                LogToConsole("ERROR", "The client tried to send a command to a camera via a joystick's button but the core service is unavailable. The exception was: " + e);
            }
        }

        /// <summary>
        /// The Camera is built directly from its XML element; throws when no camera has the id.
        /// </summary>
        private Camera GetCameraById(int id)
        {
            foreach (var setting in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
            {
                if (int.Parse(setting.Attribute("id").Value) == id)
                {
                    return new Camera(setting);
                }
            }

            throw new System.Exception("There are no cameras with the provided id");
        }

        /// <summary>
        /// Builds a Kvm from kvmSettings; throws when no entry has the id.
        /// </summary>
        private Kvm GetKvmById(int id)
        {
            foreach (var setting in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
            {
                if (int.Parse(setting.Attribute("id").Value) == id)
                {
                    // The last two constructor arguments are passed as 0, for the ports
                    // AUTO_SELECT_KVM fills in its own message.
                    return new Kvm(int.Parse(setting.Attribute("id").Value),
                                      long.Parse(setting.Element("KVMNumber").Value),
                                      setting.Element("KVMName").Value,
                                      setting.Element("KVMDescription").Value,
                                      setting.Element("KVMIPAddress").Value, 0, 0);
                }
            }

            throw new System.Exception("There are no kvm with the provided id");
        }

        /// <summary>
        /// Builds a VideoMixer from videoMixerSettings, parsing VideoMixerPort as an int; throws
        /// when no entry has the id.
        /// </summary>
        private VideoMixer GetVideoMixerById(int id)
        {
            foreach (var setting in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
            {
                if (int.Parse(setting.Attribute("id").Value) == id)
                {
                    return new VideoMixer(int.Parse(setting.Attribute("id").Value),
                                      long.Parse(setting.Element("VideoMixerNumber").Value),
                                      setting.Element("VideoMixerName").Value,
                                      setting.Element("VideoMixerDescription").Value,
                                      setting.Element("VideoMixerIPAddress").Value,
                                      int.Parse(setting.Element("VideoMixerPort").Value));
                }
            }

            throw new System.Exception("There are no video mixers with the provided id");
        }

        /// <summary>
        /// Builds a BQContact from BQContactSettings the same way StartBQContactReading does;
        /// throws when no entry has the id.
        /// </summary>
        private BQContact GetBQContactById(int id)
        {
            foreach (var setting in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
            {
                if (int.Parse(setting.Attribute("id").Value) == id)
                {
                    return new BQContact(int.Parse(setting.Attribute("id").Value),
                                      long.Parse(setting.Element("BQContactNumber").Value),
                                      setting.Element("BQContactName").Value,
                                      setting.Element("BQContactDescription").Value,
                                      setting.Element("BQContactIPAddress").Value);
                }
            }

            throw new System.Exception("There are no BQ Contacts with the provided id");
        }

        /// <summary>
        /// The Room is built directly from its XML element; throws when no room has the id.
        /// </summary>
        private Room GetRoomById(int id)
        {
            foreach (var setting in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
            {
                if (int.Parse(setting.Attribute("id").Value) == id)
                {
                    return new Room(setting);
                }
            }

            throw new System.Exception("There are no rooms with the provided ID");
        }

        /// <summary>
        /// Returns the first room whose Cameras list contains the camera id; if several rooms list
        /// it, the one earliest in the file wins.
        /// </summary>
        private Room GetParentRoom(int cameraId)
        {
            foreach (var setting in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
            {
                foreach (var camera in setting.Element("Cameras").Elements())
                {
                    if (int.Parse(camera.Value) == cameraId)
                    {
                        return new Room(setting);
                    }
                }
            }

            throw new System.Exception("There are no rooms containing the provided camera ID");
        }

        /// <summary>
        /// Lets background code queue LogToConsole on the UI thread with BeginInvoke.
        /// </summary>
        private delegate void LogToConsoleCallback(string level, string message);

        /// <summary>
        /// Adds a timestamped line to ClientLoggingListBox, coloured by level, and writes the same
        /// message to NLog. It must run on the UI thread because it touches the list box;
        /// background code reaches it through Dispatcher.BeginInvoke with LogToConsoleCallback. A
        /// level other than DEBUG, INFO, WARN or ERROR adds nothing and leaves lbElement null.
        /// </summary>
        private void LogToConsole(string level, string message)
        {
            var lbmsg = "";
            LogMessage lbElement = null;
            switch (level)
            {      
                case "DEBUG":
                    lbmsg = DateTime.Now.ToString("HH:mm:ss") + " | DEBUG | " + message;
                    lbElement = new LogMessage("Black", lbmsg);
                    ClientLoggingListBox.Items.Add(lbElement);
                    log.Debug(message);
                    break;
                case "INFO":
                    lbmsg = DateTime.Now.ToString("HH:mm:ss") + " | INFO | " + message;
                    lbElement = new LogMessage("Black", lbmsg);
                    ClientLoggingListBox.Items.Add(lbElement);
                    log.Info(message);
                    break;
                case "WARN":
                    lbmsg = DateTime.Now.ToString("HH:mm:ss") + " | WARN | " + message;
                    lbElement = new LogMessage("Goldenrod", lbmsg);
                    ClientLoggingListBox.Items.Add(lbElement);
                    log.Warn(message);
                    break;
                case "ERROR":
                    lbmsg = DateTime.Now.ToString("HH:mm:ss") + " | ERROR | " + message;
                    lbElement = new LogMessage("Red", lbmsg);
                    ClientLoggingListBox.Items.Add(lbElement);
                    log.Error(message);
                    break;
            }
            // Keeps the newest entry visible.
            ClientLoggingListBox.ScrollIntoView(lbElement);
            
        }
        /// <summary>
        /// Raw input registration needs the window handle, which exists from this point, so the
        /// hook is created here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            StartWndProcHandler();
            base.OnSourceInitialized(e);
        }

        private void StartWndProcHandler()
        {
            // ForegroundAndBackground keeps campad keys arriving while another window has focus.
            _rawInput = new RawPresentationInput(this, RawInputCaptureMode.ForegroundAndBackground);
            _rawInput.KeyPressed += OnKeyPressed;
        }

        /// <summary>
        /// Decodes campad key sequences from raw keyboard input. A key counts only if its device
        /// name, turned into a PnP-style id, equals a connected campad id; keys are collected per
        /// campad, and once eight are collected they must read LeftCtrl, LeftShift, LeftAlt, key,
        /// key, LeftAlt, LeftShift, LeftCtrl with the same key in positions 3 and 4. That key then
        /// selects the campad button through FindAssociatedAction. The list is cleared after each
        /// check, passed or not.
        /// </summary>
        private void OnKeyPressed(object sender, RawInputEventArgs e)
        {
            try
            {
                // Example: a name like \\?\HID#VID_1234&PID_5678#7&ab&0&0000#{...} loses its last
                // segment, is upper-cased and has # turned into a backslash, and the \\?\ prefix
                // is dropped, giving HID\VID_1234&PID_5678\7&AB&0&0000. A name without # makes
                // Substring throw ArgumentOutOfRangeException, which the catch below ignores.
                var deviceId = (e.Device.Name.Substring(0, e.Device.Name.LastIndexOf('#')).ToUpper().Replace('#', '\\').Replace(@"\\?\", ""));

                // Keys from keyboards that are not connected campads fall through this loop
                // without effect.
                foreach (String connDev in connectedCampad)
                {

                    if (deviceId == connDev)
                    {

                    // A key from a different campad discards any partial sequence from the
                    // previous one.
                    if(previousCampadPressed != connDev)
                    {
                            keyCombination = new List<String>();
                            previousCampadPressed = connDev;
                    }
                        keyCombination.Add(e.Key.ToString());

                        // A sequence is checked only once it holds exactly eight keys, so a missed
                        // key shifts every later sequence until the counts line up again.
                        if (keyCombination.Count == 8)
                        {
                            if (CheckCombinationCorrect(keyCombination))
                            {
                                // Positions 3 and 4 hold the payload key and must be equal.
                                if (keyCombination[3] == keyCombination[4])
                                {
                                    FindAssociatedAction(keyCombination[3], connDev);
                                    
                                }
                                else
                                {
                                    LogToConsole("ERROR", "Campad " + connDev + ": the combination wasn't recognized. Check that you installed the correct .ckd file to the campad and continue.");
                                }
                            }
                            else
                            {
                                LogToConsole("ERROR", "Campad " + connDev + ": the combination wasn't recognized. Check that you installed the correct .ckd file to the campad and continue.");
                            }
                            // Clearing after each check means a bad sequence costs exactly eight
                            // keys.
                            keyCombination.Clear();
                        }
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {

            }
        }

        /// <summary>
        /// Maps the payload key name to a 0-based button index: Q to P give 0 to 9, A to L give 10
        /// to 18, Z to B give 19 to 23, and F1 to F24 give 24 to 47, 48 indices in all. Names are
        /// compared with the key's ToString text, so digits and any other keys reach the warning.
        /// </summary>
        private void FindAssociatedAction(string button, string deviceId)
        {
            switch (button)
            {
                
                case "Q":
                    GetAction(deviceId, 0);
                    break;
                case "W":
                    GetAction(deviceId, 1);
                    break;
                case "E":
                    GetAction(deviceId, 2);
                    break;
                case "R":
                    GetAction(deviceId, 3);
                    break;
                case "T":
                    GetAction(deviceId, 4);
                    break;
                case "Y":
                    GetAction(deviceId, 5);
                    break;
                case "U":
                    GetAction(deviceId, 6);
                    break;
                case "I":
                    GetAction(deviceId, 7);
                    break;
                case "O":
                    GetAction(deviceId, 8);
                    break;
                case "P":
                    GetAction(deviceId, 9);
                    break;
                case "A":
                    GetAction(deviceId, 10);
                    break;
                case "S":
                    GetAction(deviceId, 11);
                    break;
                case "D":
                    GetAction(deviceId, 12);
                    break;
                case "F":
                    GetAction(deviceId, 13);
                    break;
                case "G":
                    GetAction(deviceId, 14);
                    break;
                case "H":
                    GetAction(deviceId, 15);
                    break;
                case "J":
                    GetAction(deviceId, 16);
                    break;
                case "K":
                    GetAction(deviceId, 17);
                    break;
                case "L":
                    GetAction(deviceId, 18);
                    break;
                case "Z":
                    GetAction(deviceId, 19);
                    break;
                case "X":
                    GetAction(deviceId, 20);
                    break;
                case "C":
                    GetAction(deviceId, 21);
                    break;
                case "V":
                    GetAction(deviceId, 22);
                    break;
                case "B":
                    GetAction(deviceId, 23);
                    break;
                // Function keys continue the numbering after the 24 letter keys.
                case "F1":
                    GetAction(deviceId, 24);
                    break;
                case "F2":
                    GetAction(deviceId, 25);
                    break;
                case "F3":
                    GetAction(deviceId, 26);
                    break;
                case "F4":
                    GetAction(deviceId, 27);
                    break;
                case "F5":
                    GetAction(deviceId, 28);
                    break;
                case "F6":
                    GetAction(deviceId, 29);
                    break;
                case "F7":
                    GetAction(deviceId, 30);
                    break;
                case "F8":
                    GetAction(deviceId, 31);
                    break;
                case "F9":
                    GetAction(deviceId, 32);
                    break;
                case "F10":
                    GetAction(deviceId, 33);
                    break;
                case "F11":
                    GetAction(deviceId, 34);
                    break;
                case "F12":
                    GetAction(deviceId, 35);
                    break;
                case "F13":
                    GetAction(deviceId, 36);
                    break;
                case "F14":
                    GetAction(deviceId, 37);
                    break;
                case "F15":
                    GetAction(deviceId, 38);
                    break;
                case "F16":
                    GetAction(deviceId, 39);
                    break;
                case "F17":
                    GetAction(deviceId, 40);
                    break;
                case "F18":
                    GetAction(deviceId, 41);
                    break;
                case "F19":
                    GetAction(deviceId, 42);
                    break;
                case "F20":
                    GetAction(deviceId, 43);
                    break;
                case "F21":
                    GetAction(deviceId, 44);
                    break;
                case "F22":
                    GetAction(deviceId, 45);
                    break;
                case "F23":
                    GetAction(deviceId, 46);
                    break;
                case "F24":
                    GetAction(deviceId, 47);
                    break;
                // An unsupported key is only logged; the sequence was already consumed.
                default:
                    LogToConsole("WARN", "Unsupported key: " + button);
                    break;

            }
        }

        /// <summary>
        /// Finds the campad settings entry for a device id and runs every action under the
        /// CampadKeyAssignment element whose number equals the 0-based button, in document order.
        /// It serves physical campads, with ids from OnKeyPressed, and IO warriors, with ids from
        /// StartIOWReading. Virtual campads pass ids containing Virtual Device with the settings id
        /// in field 1 of the id split at ';', and the id is rebuilt in the four-field form before
        /// actions run. Any exception is logged and stops the remaining actions for that press.
        /// </summary>
        public void GetAction(string deviceId, int button)
        {
            try
            {
                foreach (var setting in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    if (setting.Element("CampadDeviceID").Value == deviceId || (deviceId.Contains("Virtual Device") && setting.Element("CampadDeviceID").Value == "Virtual Device" && setting.Attribute("id").Value == deviceId.Split(";")[1]))
                    {
                        if (deviceId.Contains("Virtual Device"))
                        {
                            deviceId = (CameraControlClient.GetLocalIPAddress() + ";" + setting.Element("CampadDeviceID").Value + ";Campad;" + setting.Attribute("id").Value);
                        }
                        // Every key element with that number runs, so a button listed twice runs
                        // both sets of actions.
                        foreach (var button_key in setting.Element("CampadKeyAssignment").Elements())
                        {
                            if (int.Parse(button_key.Attribute("number").Value) == button)
                            {
                                foreach (var actions in button_key.Elements())
                                {


                                    ExecuteAction(actions, deviceId);
                                }
                                        
                             }
                        }

                        // Only the first matching settings entry is used.
                        break;
                     }
                }
            }catch (Exception e)
            {
                LogToConsole("ERROR", "The client tried to send a command to a camera via a campad's button but the core service is unavailable. The exception was: " + e);
            }
            
            
        }

        /// <summary>
        /// Checks the modifier frame by position: the first and last occurrence of each modifier
        /// must be at 0 and 7, 1 and 6, and 2 and 5. Only first and last occurrences are checked.
        /// Example: LeftCtrl, LeftShift, LeftAlt, Q, Q, LeftAlt, LeftShift, LeftCtrl passes.
        /// </summary>
        private Boolean CheckCombinationCorrect(List<String> keyCombination)
        {
            if (keyCombination.IndexOf("LeftCtrl") == 0 && keyCombination.LastIndexOf("LeftCtrl") == 7 &&
                keyCombination.IndexOf("LeftShift") == 1 && keyCombination.LastIndexOf("LeftShift") == 6 &&
                keyCombination.IndexOf("LeftAlt") == 2 && keyCombination.LastIndexOf("LeftAlt") == 5)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes this window, which runs StopThread and, if connected, CloseWindow, and opens
        /// InsertCoreIPAddress; when that dialog closes, Icia_Closed creates a new
        /// CameraControlClient, which reads the core address again and repeats the whole startup.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            InsertCoreIPAddress icia = new InsertCoreIPAddress();
            this.Close();
            icia.Show();
            icia.Closing += Icia_Closed;
        }

        /// <summary>
        /// Attached to the dialog's Closing event; the new window runs the full constructor and
        /// Loaded sequence.
        /// </summary>
        private void Icia_Closed(object sender, EventArgs e)
        {
            new CameraControlClient().Show();
        }

        /// <summary>
        /// Direction command for virtual pads with the given joystick id as sender. Param is
        /// {'fast': 'True'} or {'fast': 'False'}, since a bool concatenates as True or False.
        /// MoveDown, MoveRight and MoveLeft differ only in the command name.
        /// </summary>
        public void MoveUp(string joystick, bool fast)
        {
            try
            {
                var replyStart = client.SendCameraCommand(new CameraControlRequest
                {
                    Command = "MOVEJOYSTICKUP",
                    Sender = joystick,
                    Param = @"{'fast': '" + fast + @"'}"
                });
                if (replyStart.StatusCode == 200)
                {
                    LogToConsole("INFO", replyStart.Message);
                }
                else
                {
                    LogToConsole("ERROR", replyStart.Message);
                }
            }
            catch (Exception e)
            {

                LogToConsole("ERROR", "The client tried to move a joystick but the core service is unavailable. The exception was: " + e);
            }
        }
        /// <summary>
        /// Same as MoveUp with MOVEJOYSTICKDOWN.
        /// </summary>
        public void MoveDown(string joystick, bool fast)
        {
            try
            {
                var replyStart = client.SendCameraCommand(new CameraControlRequest
                {
                    Command = "MOVEJOYSTICKDOWN",
                    Sender = joystick,
                    Param = @"{'fast': '" + fast + @"'}"
                });
                if (replyStart.StatusCode == 200)
                {
                    LogToConsole("INFO", replyStart.Message);
                }
                else
                {
                    LogToConsole("ERROR", replyStart.Message);
                }
            }
            catch (Exception e)
            {

                LogToConsole("ERROR", "The client tried to move a joystick but the core service is unavailable. The exception was: " + e);
            }
        }
        /// <summary>
        /// Same as MoveUp with MOVEJOYSTICKRIGHT.
        /// </summary>
        public void MoveRight(string joystick, bool fast)
        {
            try
            {
                var replyStart = client.SendCameraCommand(new CameraControlRequest
                {
                    Command = "MOVEJOYSTICKRIGHT",
                    Sender = joystick,
                    Param = @"{'fast': '" + fast + @"'}"
                });
                if (replyStart.StatusCode == 200)
                {
                    LogToConsole("INFO", replyStart.Message);
                }
                else
                {
                    LogToConsole("ERROR", replyStart.Message);
                }
            }
            catch (Exception e)
            {

                LogToConsole("ERROR", "The client tried to move a joystick but the core service is unavailable. The exception was: " + e);
            }
        }
        /// <summary>
        /// Same as MoveUp with MOVEJOYSTICKLEFT.
        /// </summary>
        public void MoveLeft(string joystick, bool fast)
        {
            try
            {
                var replyStart = client.SendCameraCommand(new CameraControlRequest
                {
                    Command = "MOVEJOYSTICKLEFT",
                    Sender = joystick,
                    Param = @"{'fast': '" + fast + @"'}"
                });
                if (replyStart.StatusCode == 200)
                {
                    LogToConsole("INFO", replyStart.Message);
                }
                else
                {
                    LogToConsole("ERROR", replyStart.Message);
                }
            }
            catch (Exception e)
            {
                LogToConsole("ERROR", "The client tried to move a joystick but the core service is unavailable. The exception was: " + e);
            }
        }
        /// <summary>
        /// Stops movement; Param is an empty object, {}.
        /// </summary>
        public void MoveStop(string joystick)
        {
            try
            {
                var replyStart = client.SendCameraCommand(new CameraControlRequest
                {
                    Command = "MOVEJOYSTICKSTOP",
                    Sender = joystick,
                    Param = @"{}"
                });
                if (replyStart.StatusCode == 200)
                {
                    LogToConsole("INFO", replyStart.Message);
                }
                else
                {
                    LogToConsole("ERROR", replyStart.Message);
                }
            }
            catch (Exception e)
            {
                LogToConsole("ERROR", "The client tried to move a joystick but the core service is unavailable. The exception was: " + e);
            }
        }
        /// <summary>
        /// Zoom commands take no speed and send {} as Param.
        /// </summary>
        public void ZoomIn(string joystick)
        {
            try
            {
                var replyStart = client.SendCameraCommand(new CameraControlRequest
                {
                    Command = "MOVEJOYSTICKZOOMIN",
                    Sender = joystick,
                    Param = @"{}"
                });
                if (replyStart.StatusCode == 200)
                {
                    LogToConsole("INFO", replyStart.Message);
                }
                else
                {
                    LogToConsole("ERROR", replyStart.Message);
                }
            }
            catch (Exception e)
            {

                LogToConsole("ERROR", "The client tried to move a joystick but the core service is unavailable. The exception was: " + e);
            }
        }
        /// <summary>
        /// Same as ZoomIn with MOVEJOYSTICKZOOMOUT.
        /// </summary>
        public void ZoomOut(string joystick)
        {
            try
            {
                var replyStart = client.SendCameraCommand(new CameraControlRequest
                {
                    Command = "MOVEJOYSTICKZOOMOUT",
                    Sender = joystick,
                    Param = @"{}"
                });
                if (replyStart.StatusCode == 200)
                {
                    LogToConsole("INFO", replyStart.Message);
                }
                else
                {
                    LogToConsole("ERROR", replyStart.Message);
                }
            }
            catch (Exception e)
            {

                LogToConsole("ERROR", "The client tried to move a joystick but the core service is unavailable. The exception was: " + e);
            }
        }
        /// <summary>
        /// Stops zooming with MOVEJOYSTICKZOOMSTOP; a failed call is only logged, so a zoom already
        /// running is not stopped by this client.
        /// </summary>
        public void ZoomStop(string joystick)
        {
            try
            {
                var replyStart = client.SendCameraCommand(new CameraControlRequest
                {
                    Command = "MOVEJOYSTICKZOOMSTOP",
                    Sender = joystick,
                    Param = @"{}"
                });
                if (replyStart.StatusCode == 200)
                {
                    LogToConsole("INFO", replyStart.Message);
                }
                else
                {
                    LogToConsole("ERROR", replyStart.Message);
                }
            }
            catch (Exception e)
            {

                LogToConsole("ERROR", "The client tried to move a joystick but the core service is unavailable. The exception was: " + e);
            }
        }
    }
}
