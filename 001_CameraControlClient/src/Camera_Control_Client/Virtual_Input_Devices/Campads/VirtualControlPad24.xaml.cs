/*
 * Shows a 24-key campad and a 6-button joystick as a WPF window of on-screen buttons. On
 * construction it loads the XML settings file and finds the entries whose ids match the given
 * campad and joystick. It writes each assigned key's label into the matching TextBlock, rereading
 * the same file to turn room, camera, KVM, video mixer and BQ contact ids into their numbers. Key
 * clicks forward the key index to the CameraControlClient with a "Virtual Device;<id>" source
 * string. Direction, zoom and stop handlers send movement commands whose source string is built
 * from the local IPv4 address and the joystick's InstanceGuid and Id. Labels are read after
 * InitializeComponent, because they write into the named TextBlocks that it creates.
 */
using Camera_Control_Common;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Camera_Control_Client.Virtual_Input_Devices.Campads
{
    public partial class VirtualControlPad24 : Window
    {
        /// <summary>
        /// One static logger, shared by all windows of this class, records the start and end of
        /// each settings read and any failure while building a label.
        /// </summary>
        private readonly static ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The campad's Id selects its campadSettings entry for the key labels and is sent with
        /// every campad key click.
        /// </summary>
        private Campad campad;
        /// <summary>
        /// The joystick's Id selects its joystickSettings entry, and together with InstanceGuid it
        /// forms the source string for every movement and zoom command.
        /// </summary>
        private Joystick joystick;
        /// <summary>
        /// Receives every action from this window. The window only forwards indexes and source
        /// strings and keeps no state of its own about cameras or movement.
        /// </summary>
        private CameraControlClient controlClient;

        /// <summary>
        /// idName is used only for the title text. The three objects are stored once here and read
        /// by the click handlers for the lifetime of the window.
        /// </summary>
        public VirtualControlPad24(CameraControlClient controlClient, string idName, Joystick joystick, Campad campad)
        {
            InitializeComponent();
            this.campad = campad;
            this.joystick = joystick;
            this.controlClient = controlClient;

            title.Content = "Input Device: " + idName;

            // Campad labels are filled before joystick labels. Each read loads the settings file
            // on its own, and either one throws FileNotFoundException when the file is missing, so
            // construction fails and no window is produced.
            ReadCampadKeysInformation();
            ReadJoystickInformation();
        }

        /// <summary>
        /// Resolves this machine's host name through DNS and returns the first IPv4 entry in the
        /// order of the address list, skipping IPv6 entries. It throws when no IPv4 address exists.
        /// Every movement handler calls it, so each click does a fresh lookup.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName()); foreach (var ip in host.AddressList) { if (ip.AddressFamily == AddressFamily.InterNetwork) { return ip.ToString(); } } throw new System.Exception("No network adapters with an IPv4 address in the system!");
        }

        /// <summary>
        /// Loads the whole settings file again on each call and scans the BQContactSettings
        /// children in document order for the id attribute equal to BQContactId. It returns null
        /// when nothing matches. In ChangeButtonContent the following .Number access then throws,
        /// and the per-element catch logs it.
        /// </summary>
        private BQContact ReadBQContactsInformation(int BQContactId)
        {
            log.Info("Started reading information for a BQ Contact (ID: " + BQContactId + ").");
            // The existence check runs before Load, so a missing file becomes
            // FileNotFoundException with the expected path rather than a load error.
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                BQContact BQContact = null;

                // When the cameracontrolsettings or BQContactSettings element is absent, Element
                // returns null and this chain throws NullReferenceException. A non-numeric id
                // attribute makes Int32.Parse throw FormatException.
                foreach (XElement element in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                {
                    if (Int32.Parse(element.Attribute("id").Value) == BQContactId)
                    {
                        // Arguments in order are: id, BQContactNumber parsed as Int64, name,
                        // description and IP address. Every one of these child elements must be
                        // present, or .Value on a null element throws.
                        BQContact = new BQContact(Int32.Parse(element.Attribute("id").Value), Int64.Parse(element.Element("BQContactNumber").Value), element.Element("BQContactName").Value, element.Element("BQContactDescription").Value, element.Element("BQContactIPAddress").Value);

                        // The first matching id wins, so any later child with the same id is
                        // ignored.
                        break;
                    }
                }

                log.Info("Finished reading information for a BQ Contact (ID: " + BQContactId + ").");
                return BQContact;
            }
            else
            {
                log.Error("Settings file not found while trying to read BQ Contact information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Follows the same load-and-scan pattern as the BQ contact read, over the kvmSettings
        /// section, and returns null when no child has the id.
        /// </summary>
        private Kvm ReadKvmsInformation(int kvmId)
        {
            log.Info("Started reading information for a kvm (ID: " + kvmId + ").");
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Kvm kvm = null;

                foreach (XElement element in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    if (Int32.Parse(element.Attribute("id").Value) == kvmId)
                    {
                        // KVMNumber is parsed as Int64. The last two constructor arguments are
                        // always 0 and are not read from the file.
                        kvm = new Kvm(Int32.Parse(element.Attribute("id").Value), Int64.Parse(element.Element("KVMNumber").Value), element.Element("KVMName").Value, element.Element("KVMDescription").Value, element.Element("KVMIPAddress").Value, 0, 0);

                        break;
                    }
                }

                log.Info("Finished reading information for a kvm (ID: " + kvmId + ").");
                return kvm;
            }
            else
            {
                log.Error("Settings file not found while trying to read kvm information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Follows the same load-and-scan pattern over videoMixerSettings. It also needs a
        /// VideoMixerPort child parsed as Int32, so a missing or non-numeric port throws instead of
        /// returning null.
        /// </summary>
        private VideoMixer ReadVideoMixersInformation(int videoMixerId)
        {
            log.Info("Started reading information for a video mixer (ID: " + videoMixerId + ").");
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                VideoMixer videoMixer = null;

                foreach (XElement element in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                {
                    if (Int32.Parse(element.Attribute("id").Value) == videoMixerId)
                    {
                        videoMixer = new VideoMixer(Int32.Parse(element.Attribute("id").Value), Int64.Parse(element.Element("VideoMixerNumber").Value), element.Element("VideoMixerName").Value, element.Element("VideoMixerDescription").Value, element.Element("VideoMixerIPAddress").Value, Int32.Parse(element.Element("VideoMixerPort").Value));

                        break;
                    }
                }

                log.Info("Finished reading information for a video mixer (ID: " + videoMixerId + ").");
                return videoMixer;
            }
            else
            {
                log.Error("Settings file not found while trying to read video mixers information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Fills the six joystick button labels from the joystickSettings entry whose id equals
        /// joystick.Id. If no entry matches, the labels stay empty and the method still logs that
        /// it finished.
        /// </summary>
        private void ReadJoystickInformation()
        {
            log.Info("Started reading joystick (ID: " + joystick.Id + ")'s keys' information.");

            // Labels are cleared first, so a button with no assignment in the file shows empty
            // text rather than a stale or designer value.
            ButtonJoystick_0.Text = "";
            ButtonJoystick_1.Text = "";
            ButtonJoystick_2.Text = "";
            ButtonJoystick_3.Text = "";
            ButtonJoystick_4.Text = "";
            ButtonJoystick_5.Text = "";

            int num;

            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                foreach (XElement elem in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                {
                    if (Int32.Parse(elem.Attribute("id").Value) == joystick.Id)
                    {
                        // Each child of JoystickKeyAssignment must carry a numeric "number"
                        // attribute. A missing JoystickKeyAssignment element throws
                        // NullReferenceException out of this method and the constructor.
                        foreach (XElement element in elem.Element("JoystickKeyAssignment").Elements())
                        {
                            num = Int32.Parse(element.Attribute("number").Value);
                            // Only numbers 0 to 5 map to a TextBlock, and any other number is
                            // skipped silently. If two assignments share a number, the later one
                            // replaces the earlier label, because ChangeButtonContent clears the
                            // text first.
                            switch (num)
                            {
                                case 0:
                                    ChangeButtonContent(ButtonJoystick_0, element);
                                    break;
                                case 1:
                                    ChangeButtonContent(ButtonJoystick_1, element);
                                    break;
                                case 2:
                                    ChangeButtonContent(ButtonJoystick_2, element);
                                    break;
                                case 3:
                                    ChangeButtonContent(ButtonJoystick_3, element);
                                    break;
                                case 4:
                                    ChangeButtonContent(ButtonJoystick_4, element);
                                    break;
                                case 5:
                                    ChangeButtonContent(ButtonJoystick_5, element);
                                    break;
                            }
                        }
                        // Stops after the first joystick entry with the matching id.
                        break;
                    }
                }

                log.Info("Finished reading joystick (ID: " + joystick.Id + ")'s keys' information.");
                return;
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Uses the same steps as the joystick read, applied to the campadSettings entry for
        /// campad.Id and the 24 TextBlocks Button_0 to Button_23.
        /// </summary>
        private void ReadCampadKeysInformation()
        {
            log.Info("Started reading (ID: " + campad.Id + ")'s keys' information.");

            // All 24 labels are reset so keys without an assignment appear blank.
            Button_0.Text = "";
            Button_1.Text = "";
            Button_2.Text = "";
            Button_3.Text = "";
            Button_4.Text = "";
            Button_5.Text = "";
            Button_6.Text = "";
            Button_7.Text = "";
            Button_8.Text = "";
            Button_9.Text = "";
            Button_10.Text = "";
            Button_11.Text = "";
            Button_12.Text = "";
            Button_13.Text = "";
            Button_14.Text = "";
            Button_15.Text = "";
            Button_16.Text = "";
            Button_17.Text = "";
            Button_18.Text = "";
            Button_19.Text = "";
            Button_20.Text = "";
            Button_21.Text = "";
            Button_22.Text = "";
            Button_23.Text = "";

            int num;

            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                foreach (XElement elem in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    if (Int32.Parse(elem.Attribute("id").Value) == campad.Id)
                    {
                        // The CampadKeyAssignment element is required. Each child's "number"
                        // attribute chooses which TextBlock receives its label.
                        foreach (XElement element in elem.Element("CampadKeyAssignment").Elements())
                        {
                            num = Int32.Parse(element.Attribute("number").Value);
                            // Numbers outside 0 to 23 match no case and are ignored. The index
                            // here is the same one the matching Button_Click handler sends, so a
                            // label describes the key it sits on.
                            switch (num)
                            {
                                case 0:
                                    ChangeButtonContent(Button_0, element);
                                    break;
                                case 1:
                                    ChangeButtonContent(Button_1, element);
                                    break;
                                case 2:
                                    ChangeButtonContent(Button_2, element);
                                    break;
                                case 3:
                                    ChangeButtonContent(Button_3, element);
                                    break;
                                case 4:
                                    ChangeButtonContent(Button_4, element);
                                    break;
                                case 5:
                                    ChangeButtonContent(Button_5, element);
                                    break;
                                case 6:
                                    ChangeButtonContent(Button_6, element);
                                    break;
                                case 7:
                                    ChangeButtonContent(Button_7, element);
                                    break;
                                case 8:
                                    ChangeButtonContent(Button_8, element);
                                    break;
                                case 9:
                                    ChangeButtonContent(Button_9, element);
                                    break;
                                case 10:
                                    ChangeButtonContent(Button_10, element);
                                    break;
                                case 11:
                                    ChangeButtonContent(Button_11, element);
                                    break;
                                case 12:
                                    ChangeButtonContent(Button_12, element);
                                    break;
                                case 13:
                                    ChangeButtonContent(Button_13, element);
                                    break;
                                case 14:
                                    ChangeButtonContent(Button_14, element);
                                    break;
                                case 15:
                                    ChangeButtonContent(Button_15, element);
                                    break;
                                case 16:
                                    ChangeButtonContent(Button_16, element);
                                    break;
                                case 17:
                                    ChangeButtonContent(Button_17, element);
                                    break;
                                case 18:
                                    ChangeButtonContent(Button_18, element);
                                    break;
                                case 19:
                                    ChangeButtonContent(Button_19, element);
                                    break;
                                case 20:
                                    ChangeButtonContent(Button_20, element);
                                    break;
                                case 21:
                                    ChangeButtonContent(Button_21, element);
                                    break;
                                case 22:
                                    ChangeButtonContent(Button_22, element);
                                    break;
                                case 23:
                                    ChangeButtonContent(Button_23, element);
                                    break;
                            }
                        }
                        // Only the first campadSettings entry with the matching id is used.
                        break;
                    }
                }

                log.Info("Finished reading (ID: " + campad.Id + ")'s keys' information.");
                return;
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Builds one label from a key assignment element. A non-empty "tag" attribute replaces
        /// everything else. Otherwise each child element adds one line, joined by "\n" with no
        /// trailing newline. For example, children SELECT_CAMERA with param "3" (camera Number 12)
        /// and KVM_IN_OUT with param "2,5" produce "CAMERA 12" and "KVM 2 → 5" on two lines.
        /// </summary>
        private void ChangeButtonContent(TextBlock b, XElement key)
        {
            b.Text = "";
            // The tag attribute must exist. When it is missing, Attribute returns null, and the
            // exception is thrown outside the try below, so it reaches the caller and the
            // constructor.
            if (key.Attribute("tag").Value != "")
            {
                b.Text = key.Attribute("tag").Value;
            }
            else
            {
                // The try sits inside the loop, so a child that fails to resolve drops only its
                // own line while the other lines are still written.
                foreach (XElement element in key.Elements())
                {
                    try
                    {
                        // These six actions carry a "param" attribute. Every other value is shown
                        // as its own text.
                        if (element.Value == "SELECT_ROOM" || element.Value == "SELECT_CAMERA" || element.Value == "SELECT_KVM" || element.Value == "KVM_IN_OUT" || element.Value == "SELECT_VIDEO_MIXER" || element.Value == "SELECT_BQ_CONTACT")
                        {
                            if (element.Value == "SELECT_ROOM")
                            {
                                // XElement does not overload ==, so this is a reference check for
                                // the final child node. Last() walks the children again on each
                                // iteration. If the final child fails, the text already built
                                // keeps the newline from the line before it.
                                if (element == key.Elements().Last())
                                {
                                    // The param is a room id and is shown as that room's Number.
                                    // "SELECT_ROOM" with Number 4 becomes "ROOM 4". Each such line
                                    // reloads the settings file.
                                    b.Text += element.Value.Replace("SELECT_", "") + " " + ReadRoomsInformation(Int32.Parse(element.Attribute("param").Value)).Number;
                                }
                                else
                                {
                                    b.Text += element.Value.Replace("SELECT_", "") + " " + ReadRoomsInformation(Int32.Parse(element.Attribute("param").Value)).Number + "\n";
                                }
                            }

                            if (element.Value == "SELECT_CAMERA")
                            {
                                if (element == key.Elements().Last())
                                {
                                    // The param is resolved through cameraSettings. An id with no
                                    // match yields null, the .Number access throws, and the catch
                                    // logs it, so no CAMERA line appears.
                                    b.Text += element.Value.Replace("SELECT_", "") + " " + ReadCamerasInformation(Int32.Parse(element.Attribute("param").Value)).Number;
                                }
                                else
                                {
                                    b.Text += element.Value.Replace("SELECT_", "") + " " + ReadCamerasInformation(Int32.Parse(element.Attribute("param").Value)).Number + "\n";
                                }
                            }

                            if (element.Value == "SELECT_KVM")
                            {
                                if (element == key.Elements().Last())
                                {
                                    // Shows "KVM" followed by the KVM's Number from kvmSettings,
                                    // looked up by the id in param.
                                    b.Text += element.Value.Replace("SELECT_", "") + " " + ReadKvmsInformation(Int32.Parse(element.Attribute("param").Value)).Number;
                                }
                                else
                                {
                                    b.Text += element.Value.Replace("SELECT_", "") + " " + ReadKvmsInformation(Int32.Parse(element.Attribute("param").Value)).Number + "\n";
                                }
                            }

                            if (element.Value == "KVM_IN_OUT")
                            {
                                if (element == key.Elements().Last())
                                {
                                    // No lookup is done here: the param is split on commas and the
                                    // first two parts are shown around an arrow, so "2,5" becomes
                                    // "KVM 2 → 5". A param without a comma makes index 1 throw,
                                    // and the catch logs it.
                                    b.Text += "KVM " + element.Attribute("param").Value.Split(",")[0] + " → " + element.Attribute("param").Value.Split(",")[1];
                                }
                                else
                                {
                                    b.Text += "KVM " + element.Attribute("param").Value.Split(",")[0] + " → " + element.Attribute("param").Value.Split(",")[1] + "\n";
                                }
                            }

                            if (element.Value == "SELECT_VIDEO_MIXER")
                            {
                                if (element == key.Elements().Last())
                                {
                                    // Replacements run in order: "SELECT_VIDEO_MIXER" becomes
                                    // "VIDEO_MIXER" and then "VIDEO MIXER", followed by the
                                    // mixer's Number.
                                    b.Text += element.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReadVideoMixersInformation(Int32.Parse(element.Attribute("param").Value)).Number;
                                }
                                else
                                {
                                    b.Text += element.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReadVideoMixersInformation(Int32.Parse(element.Attribute("param").Value)).Number + "\n";
                                }
                            }

                            if (element.Value == "SELECT_BQ_CONTACT")
                            {
                                if (element == key.Elements().Last())
                                {
                                    // "SELECT_BQ_CONTACT" becomes "BQ CONTACT" in the same way,
                                    // followed by the contact's Number from BQContactSettings.
                                    b.Text += element.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReadBQContactsInformation(Int32.Parse(element.Attribute("param").Value)).Number;
                                }
                                else
                                {
                                    b.Text += element.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReadBQContactsInformation(Int32.Parse(element.Attribute("param").Value)).Number + "\n";
                                }
                            }
                        }
                        else
                        {
                            // Any other action has its underscores replaced by spaces and adds no
                            // number. For example, "A_B" is shown as "A B".
                            if (element == key.Elements().Last())
                            {
                                b.Text += element.Value.Replace("_", " ");
                            }
                            else
                            {
                                b.Text += element.Value.Replace("_", " ") + "\n";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the failure and moves on to the next child element. Whatever text
                        // was added before the failure stays on the label.
                        log.Error(ex, "Error assigning action to button: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Scans cameraSettings and hands the matching XElement to the Camera constructor, which
        /// reads the fields itself. It returns null when no id matches.
        /// </summary>
        private Camera ReadCamerasInformation(int cameraId)
        {
            log.Info("Started reading information for a camera (ID: " + cameraId + ").");
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Camera camera = null;

                foreach (XElement element in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    if (Int32.Parse(element.Attribute("id").Value) == cameraId)
                    {
                        // Only the first camera with the id is built, because the loop breaks
                        // right after.
                        camera = new Camera(element);

                        break;
                    }
                }

                log.Info("Finished reading information for a camera (ID: " + cameraId + ").");
                return camera;
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Scans roomSettings in the same way and passes the matching element to the Room
        /// constructor. It returns null when no room has the id.
        /// </summary>
        private Room ReadRoomsInformation(int roomId)
        {
            log.Info("Started reading information for a camera (ID: " + roomId + ").");
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Room room = null;

                foreach (XElement element in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                {
                    if (Int32.Parse(element.Attribute("id").Value) == roomId)
                    {
                        room = new Room(element);

                        break;
                    }
                }

                log.Info("Finished reading information for a camera (ID: " + roomId + ").");
                return room;
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Sends key index 0 for this campad. The client receives the source string "Virtual
        /// Device;" followed by campad.Id, for example "Virtual Device;7".
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            controlClient.GetAction("Virtual Device;" + campad.Id, 0);
        }

        /// <summary>
        /// Identical to key 0 apart from the index. Each Button_Click_N sends N, the same number
        /// that chose the label for Button_N.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            controlClient.GetAction("Virtual Device;" + campad.Id, 1);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            controlClient.GetAction("Virtual Device;" + campad.Id, 2);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            controlClient.GetAction("Virtual Device;" + campad.Id, 3);
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {

            // Key index 4, with the same source string as every other campad key.
            controlClient.GetAction("Virtual Device;" + campad.Id, 4);
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            controlClient.GetAction("Virtual Device;" + campad.Id, 5);
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 6);
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 7);
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 8);
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 9);
        }

        private void Button_Click_10(object sender, RoutedEventArgs e)
        {

            // Key index 10. Changing an index here without changing the label mapping makes the
            // key run a different action from the one its label shows.
            controlClient.GetAction("Virtual Device;" + campad.Id, 10);
        }

        private void Button_Click_11(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 11);
        }

        private void Button_Click_12(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 12);
        }

        private void Button_Click_13(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 13);
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 14);
        }

        private void Button_Click_15(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 15);
        }

        private void Button_Click_16(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 16);
        }

        private void Button_Click_17(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 17);
        }

        private void Button_Click_18(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 18);
        }

        private void Button_Click_19(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 19);
        }

        private void Button_Click_20(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 20);
        }

        private void Button_Click_21(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 21);
        }

        private void Button_Click_22(object sender, RoutedEventArgs e)
        {

            controlClient.GetAction("Virtual Device;" + campad.Id, 22);
        }

        private void Button_Click_23(object sender, RoutedEventArgs e)
        {

            // Key index 23, the highest case handled in the campad label switch.
            controlClient.GetAction("Virtual Device;" + campad.Id, 23);
        }

        /// <summary>
        /// Sends joystick button 0 through GetJoystickAction, using joystick.Id rather than
        /// campad.Id in the source string.
        /// </summary>
        private void ButtonJoystick_Click(object sender, RoutedEventArgs e)
        {
            controlClient.GetJoystickAction("Virtual Device;" + joystick.Id, 0);
        }

        private void ButtonJoystick_Click_1(object sender, RoutedEventArgs e)
        {
            controlClient.GetJoystickAction("Virtual Device;" + joystick.Id, 1);
        }

        private void ButtonJoystick_Click_2(object sender, RoutedEventArgs e)
        {
            controlClient.GetJoystickAction("Virtual Device;" + joystick.Id, 2);
        }

        private void ButtonJoystick_Click_3(object sender, RoutedEventArgs e)
        {
            controlClient.GetJoystickAction("Virtual Device;" + joystick.Id, 3);
        }

        private void ButtonJoystick_Click_4(object sender, RoutedEventArgs e)
        {
            controlClient.GetJoystickAction("Virtual Device;" + joystick.Id, 4);
        }

        private void ButtonJoystick_Click_5(object sender, RoutedEventArgs e)
        {
            // Joystick button 5, the highest index that ReadJoystickInformation labels.
            controlClient.GetJoystickAction("Virtual Device;" + joystick.Id, 5);
        }

        private void ButtonJoystick_Up_Fast(object sender, RoutedEventArgs e)
        {
            // The source string has four semicolon-separated fields: local IPv4 address,
            // InstanceGuid, the literal "Joystick" and joystick.Id. true selects the fast variant,
            // and the matching _Slow handler passes false.
            controlClient.MoveUp(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id, true);
        }

        private void ButtonJoystick_Up_Slow(object sender, RoutedEventArgs e)
        {
            // Same as the fast handler except for the false flag.
            controlClient.MoveUp(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id, false);
        }

        private void ButtonJoystick_Down_Fast(object sender, RoutedEventArgs e)
        {
            // Downward move with the same source string, fast flag set.
            controlClient.MoveDown(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id, true);
        }

        private void ButtonJoystick_Down_Slow(object sender, RoutedEventArgs e)
        {
            controlClient.MoveDown(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id, false);
        }

        private void ButtonJoystick_Right_Fast(object sender, RoutedEventArgs e)
        {
            // Rightward move. Each direction has a fast and a slow handler that differ only in the
            // boolean.
            controlClient.MoveRight(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id, true);
        }

        private void ButtonJoystick_Right_Slow(object sender, RoutedEventArgs e)
        {
            controlClient.MoveRight(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id, false);
        }

        private void ButtonJoystick_Left_Fast(object sender, RoutedEventArgs e)
        {
            // Leftward move, fast. Like the other direction handlers, it repeats the DNS lookup
            // through GetLocalIPAddress.
            controlClient.MoveLeft(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id, true);
        }

        private void ButtonJoystick_Left_Slow(object sender, RoutedEventArgs e)
        {
            controlClient.MoveLeft(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id, false);
        }

        private void MouseLeftButtonUp_Stop(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs on left mouse button release and sends MoveStop with the same source string the
            // move commands used, so the client can link the stop to the movement it ends.
            controlClient.MoveStop(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id);
        }
        private void ButtonJoystick_Near(object sender, RoutedEventArgs e)
        {
            // Sends ZoomIn for the "Near" control.
            controlClient.ZoomIn(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id);
        }
        private void ButtonJoystick_Far(object sender, RoutedEventArgs e)
        {
            // Sends ZoomOut for the "Far" control.
            controlClient.ZoomOut(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id);
        }
        private void ButtonFocusMouseUp_Stop(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs on mouse button release and ends the zoom started by the Near or Far handler,
            // using the same source string.
            controlClient.ZoomStop(GetLocalIPAddress() + ";" + joystick.InstanceGuid + ";Joystick;" + joystick.Id);
        }
    }
}
