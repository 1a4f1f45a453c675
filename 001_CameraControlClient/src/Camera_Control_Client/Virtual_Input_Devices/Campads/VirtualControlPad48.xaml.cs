/*
 * Shows a window that mirrors a 48-key camera pad and a 6-key joystick, labels each key from the
 * XML settings file, and forwards clicks to the CameraControlClient passed in. Construction reads
 * the campad key assignments first and then the joystick ones. Both readers reload
 * App.settings_file_path and hand each key element to ChangeButtonContent, which builds the label.
 * For selection actions it calls one of the Read*Information lookups, which reload the file again
 * to fetch the referenced entry's Number. Key clicks send a "Virtual Device;<id>" identifier plus
 * the key index, while movement and zoom handlers send an identifier built from the local IPv4
 * address, the joystick's InstanceGuid and its Id. A missing settings file throws
 * FileNotFoundException out of the constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

namespace Camera_Control_Client.Virtual_Input_Devices.Campads
{
    public partial class VirtualControlPad48 : Window
    {
        /// <summary>
        /// Shared by all instances. Every reader logs a start entry and, on success, a finish
        /// entry, so a parse failure shows up as a start entry with no matching finish.
        /// </summary>
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Its Id selects this pad's campadSettings entry and also forms the identifier sent on
        /// every campad key click. It is set once, in the constructor.
        /// </summary>
        private Camera_Control_Common.Campad campad;
        /// <summary>
        /// Id selects the joystickSettings entry and forms the joystick key identifier.
        /// InstanceGuid is added to the identifiers sent by the movement and zoom handlers.
        /// </summary>
        private Camera_Control_Common.Joystick joystick;

        /// <summary>
        /// Receives every action this window produces. It is used without a null check in every
        /// handler, so it must be non-null before any click arrives.
        /// </summary>
        private CameraControlClient controlClient;

        /// <summary>
        /// idName only feeds the title text and plays no part in any lookup or identifier.
        /// </summary>
        public VirtualControlPad48(CameraControlClient controlClient, string idName, Camera_Control_Common.Joystick joystick, Camera_Control_Common.Campad campad)
        {
            // Must come first because it creates the named elements (title, Button_N,
            // ButtonJoystick_N) that the next lines and both readers write to.
            this.InitializeComponent();

            this.campad = campad;
            this.joystick = joystick;
            this.controlClient = controlClient;

            // The title shows the caller's idName. The ids used for lookups come from the campad
            // and joystick objects instead.
            this.title.Content = "Input Device: " + idName;
            // Campad labels are filled before joystick labels. If the settings file is missing,
            // the campad reader throws and the joystick reader never runs, so the exception leaves
            // the constructor.
            this.ReadCampadKeysInformation();
            this.ReadJoystickInformation();
        }

        /// <summary>
        /// Returns the first IPv4 address among the addresses resolved for this machine's own host
        /// name. The list order comes from the resolver, so on a host with several adapters the
        /// result is whichever IPv4 entry is listed first.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            // Resolves the machine's own name through DNS on each call. Nothing is cached, so each
            // movement or zoom click repeats the lookup.
            var host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                // InterNetwork is IPv4; IPv6 entries (InterNetworkV6) fail this test and are
                // skipped.
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            // Reached only when no resolved address is IPv4. Because the movement and zoom
            // handlers call this method directly, the exception surfaces from those click
            // handlers.
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        /// <summary>
        /// Finds one KVM by id in the kvmSettings section and returns it, or null when no element's
        /// id matches. The file is loaded anew on every call, so the result reflects the file as it
        /// is at that moment.
        /// </summary>
        private Camera_Control_Common.Kvm ReadKvmsInformation(int kvmId)
        {
            log.Info("Started reading information for a kvm (ID: " + kvmId.ToString() + ").");

            // When the file is missing, the else branch logs the expected path and throws instead
            // of returning null.
            if (System.IO.File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Camera_Control_Common.Kvm kvm = null;
                // The root must be cameracontrolsettings with a kvmSettings child. If either is
                // absent, Element returns null and the loop throws NullReferenceException.
                foreach (XElement element in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    // Every element visited before the match must carry a numeric id attribute. A
                    // missing attribute throws NullReferenceException and a non-numeric one throws
                    // FormatException, even when that element is not the one wanted.
                    if (int.Parse(element.Attribute("id").Value) == kvmId)
                    {
                        // KVMNumber, KVMName, KVMDescription and KVMIPAddress must all be present,
                        // or reading .Value throws. Both ports are fixed at 0, and the only caller
                        // in this window reads just Number.
                        kvm = new Camera_Control_Common.Kvm(
                            id: int.Parse(element.Attribute("id").Value),
                            number: long.Parse(element.Element("KVMNumber").Value),
                            name: element.Element("KVMName").Value,
                            description: element.Element("KVMDescription").Value,
                            ipaddress: element.Element("KVMIPAddress").Value,
                            portin: 0,
                            portout: 0);
                        // Stops at the first match, so with duplicate ids the earliest element in
                        // document order wins.
                        break;
                    }
                }

                log.Info("Finished reading information for a kvm (ID: " + kvmId.ToString() + ").");

                // Null when the loop found no element with the requested id.
                return kvm;
            }
            else
            {
                log.Error("Settings file not found while trying to read kvm information. It should be placed or created in: " + App.settings_file_path);
                // Logged and then rethrown as FileNotFoundException carrying the same path.
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Uses the same lookup pattern as ReadKvmsInformation over videoMixerSettings, and
        /// additionally parses VideoMixerPort as an int. A missing child element or an unparsable
        /// number throws while the result is being built.
        /// </summary>
        private Camera_Control_Common.VideoMixer ReadVideoMixersInformation(int videoMixerId)
        {
            log.Info("Started reading information for a video mixer (ID: " + videoMixerId.ToString() + ").");

            if (System.IO.File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Camera_Control_Common.VideoMixer videoMixer = null;
                // Requires the videoMixerSettings section under the cameracontrolsettings root.
                foreach (XElement element in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                {
                    if (int.Parse(element.Attribute("id").Value) == videoMixerId)
                    {
                        videoMixer = new Camera_Control_Common.VideoMixer(
                            id: int.Parse(element.Attribute("id").Value),
                            number: long.Parse(element.Element("VideoMixerNumber").Value),
                            name: element.Element("VideoMixerName").Value,
                            description: element.Element("VideoMixerDescription").Value,
                            ipaddress: element.Element("VideoMixerIPAddress").Value,
                            port: int.Parse(element.Element("VideoMixerPort").Value));
                        // First match wins; later elements with the same id are never read.
                        break;
                    }
                }

                log.Info("Finished reading information for a video mixer (ID: " + videoMixerId.ToString() + ").");

                // Null when no id matched.
                return videoMixer;
            }
            else
            {
                log.Error("Settings file not found while trying to read video mixers information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Fills the six joystick key labels from the joystickSettings entry whose id equals
        /// this.joystick.Id.
        /// </summary>
        private void ReadJoystickInformation()
        {
            log.Info("Started reading joystick (ID: " + this.joystick.Id + ")'s keys' information.");

            // The labels are blanked first, so a key with no assignment, or a joystick with no
            // settings entry, shows empty text rather than whatever text it held before.
            this.ButtonJoystick_0.Text = "";
            this.ButtonJoystick_1.Text = "";
            this.ButtonJoystick_2.Text = "";
            this.ButtonJoystick_3.Text = "";
            this.ButtonJoystick_4.Text = "";
            this.ButtonJoystick_5.Text = "";

            // This runs after the campad reader in the constructor. A missing file here throws
            // only if the file disappeared between the two reads.
            if (System.IO.File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                // The root must contain a joystickSettings section. Each entry checked before the
                // match needs a numeric id attribute.
                foreach (XElement jsElement in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                {
                    // Entries whose id differs are skipped. If none matches, the loop ends with
                    // all six labels still empty.
                    if (int.Parse(jsElement.Attribute("id").Value) == this.joystick.Id)
                    {
                        // The matched entry must have a JoystickKeyAssignment child, whose
                        // children are the individual key assignments.
                        foreach (XElement jsKeyElement in jsElement.Element("JoystickKeyAssignment").Elements())
                        {
                            // The number attribute picks the target label, and numbers outside 0–5
                            // match no case and are ignored. If two assignments share a number,
                            // the later one replaces the earlier label, because
                            // ChangeButtonContent clears the block before writing.
                            switch (int.Parse(jsKeyElement.Attribute("number").Value))
                            {
                                case 0:
                                    this.ChangeButtonContent(this.ButtonJoystick_0, jsKeyElement);
                                    break;
                                case 1:
                                    this.ChangeButtonContent(this.ButtonJoystick_1, jsKeyElement);
                                    break;
                                case 2:
                                    this.ChangeButtonContent(this.ButtonJoystick_2, jsKeyElement);
                                    break;
                                case 3:
                                    this.ChangeButtonContent(this.ButtonJoystick_3, jsKeyElement);
                                    break;
                                case 4:
                                    this.ChangeButtonContent(this.ButtonJoystick_4, jsKeyElement);
                                    break;
                                case 5:
                                    this.ChangeButtonContent(this.ButtonJoystick_5, jsKeyElement);
                                    break;
                            }
                        }
                        // Only the first entry with a matching id is applied.
                        break;
                    }
                }

                // Logged only on the success path; a parse exception above skips it.
                log.Info("Finished reading joystick (ID: " + this.joystick.Id + ")'s keys' information.");
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                // Thrown after the six labels were already blanked.
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Does for the 48 campad keys what ReadJoystickInformation does for the joystick. It
        /// blanks every label, finds the campadSettings entry with this.campad.Id, and routes each
        /// CampadKeyAssignment element to the label named by its number attribute.
        /// </summary>
        private void ReadCampadKeysInformation()
        {
            log.Info("Started reading campad (ID: " + this.campad.Id + ")'s keys' information.");

            // All 48 labels are cleared first, so keys absent from the settings end up with no
            // text.
            this.Button_0.Text = "";
            this.Button_1.Text = "";
            this.Button_2.Text = "";
            this.Button_3.Text = "";
            this.Button_4.Text = "";
            this.Button_5.Text = "";
            this.Button_6.Text = "";
            this.Button_7.Text = "";
            this.Button_8.Text = "";
            this.Button_9.Text = "";
            this.Button_10.Text = "";
            this.Button_11.Text = "";
            this.Button_12.Text = "";
            this.Button_13.Text = "";
            this.Button_14.Text = "";
            this.Button_15.Text = "";
            this.Button_16.Text = "";
            this.Button_17.Text = "";
            this.Button_18.Text = "";
            this.Button_19.Text = "";
            this.Button_20.Text = "";
            this.Button_21.Text = "";
            this.Button_22.Text = "";
            this.Button_23.Text = "";
            this.Button_24.Text = "";
            this.Button_25.Text = "";
            this.Button_26.Text = "";
            this.Button_27.Text = "";
            this.Button_28.Text = "";
            this.Button_29.Text = "";
            this.Button_30.Text = "";
            this.Button_31.Text = "";
            this.Button_32.Text = "";
            this.Button_33.Text = "";
            this.Button_34.Text = "";
            this.Button_35.Text = "";
            this.Button_36.Text = "";
            this.Button_37.Text = "";
            this.Button_38.Text = "";
            this.Button_39.Text = "";
            this.Button_40.Text = "";
            this.Button_41.Text = "";
            this.Button_42.Text = "";
            this.Button_43.Text = "";
            this.Button_44.Text = "";
            this.Button_45.Text = "";
            this.Button_46.Text = "";
            this.Button_47.Text = "";

            // When the file is missing, the labels stay blank and the else branch throws.
            if (System.IO.File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Requires a campadSettings section under the cameracontrolsettings root. Each
                // child visited up to the match must carry a numeric id attribute.
                foreach (XElement campadElement in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    // A pad with no matching entry keeps all 48 labels empty and does not throw.
                    if (int.Parse(campadElement.Attribute("id").Value) == this.campad.Id)
                    {
                        // The matched entry must contain a CampadKeyAssignment child.
                        foreach (XElement campadKeyElement in campadElement.Element("CampadKeyAssignment").Elements())
                        {
                            // Number 0 goes to Button_0 and so on through 47 to Button_47; any
                            // other value is dropped silently. With duplicate numbers, the last
                            // one in document order decides the label.
                            switch (int.Parse(campadKeyElement.Attribute("number").Value))
                            {
                                case 0:
                                    this.ChangeButtonContent(this.Button_0, campadKeyElement);
                                    break;
                                case 1:
                                    this.ChangeButtonContent(this.Button_1, campadKeyElement);
                                    break;
                                case 2:
                                    this.ChangeButtonContent(this.Button_2, campadKeyElement);
                                    break;
                                case 3:
                                    this.ChangeButtonContent(this.Button_3, campadKeyElement);
                                    break;
                                case 4:
                                    this.ChangeButtonContent(this.Button_4, campadKeyElement);
                                    break;
                                case 5:
                                    this.ChangeButtonContent(this.Button_5, campadKeyElement);
                                    break;
                                case 6:
                                    this.ChangeButtonContent(this.Button_6, campadKeyElement);
                                    break;
                                case 7:
                                    this.ChangeButtonContent(this.Button_7, campadKeyElement);
                                    break;
                                case 8:
                                    this.ChangeButtonContent(this.Button_8, campadKeyElement);
                                    break;
                                case 9:
                                    this.ChangeButtonContent(this.Button_9, campadKeyElement);
                                    break;
                                case 10:
                                    this.ChangeButtonContent(this.Button_10, campadKeyElement);
                                    break;
                                case 11:
                                    this.ChangeButtonContent(this.Button_11, campadKeyElement);
                                    break;
                                case 12:
                                    this.ChangeButtonContent(this.Button_12, campadKeyElement);
                                    break;
                                case 13:
                                    this.ChangeButtonContent(this.Button_13, campadKeyElement);
                                    break;
                                case 14:
                                    this.ChangeButtonContent(this.Button_14, campadKeyElement);
                                    break;
                                case 15:
                                    this.ChangeButtonContent(this.Button_15, campadKeyElement);
                                    break;
                                case 16:
                                    this.ChangeButtonContent(this.Button_16, campadKeyElement);
                                    break;
                                case 17:
                                    this.ChangeButtonContent(this.Button_17, campadKeyElement);
                                    break;
                                case 18:
                                    this.ChangeButtonContent(this.Button_18, campadKeyElement);
                                    break;
                                case 19:
                                    this.ChangeButtonContent(this.Button_19, campadKeyElement);
                                    break;
                                case 20:
                                    this.ChangeButtonContent(this.Button_20, campadKeyElement);
                                    break;
                                case 21:
                                    this.ChangeButtonContent(this.Button_21, campadKeyElement);
                                    break;
                                case 22:
                                    this.ChangeButtonContent(this.Button_22, campadKeyElement);
                                    break;
                                case 23:
                                    this.ChangeButtonContent(this.Button_23, campadKeyElement);
                                    break;
                                case 24:
                                    this.ChangeButtonContent(this.Button_24, campadKeyElement);
                                    break;
                                case 25:
                                    this.ChangeButtonContent(this.Button_25, campadKeyElement);
                                    break;
                                case 26:
                                    this.ChangeButtonContent(this.Button_26, campadKeyElement);
                                    break;
                                case 27:
                                    this.ChangeButtonContent(this.Button_27, campadKeyElement);
                                    break;
                                case 28:
                                    this.ChangeButtonContent(this.Button_28, campadKeyElement);
                                    break;
                                case 29:
                                    this.ChangeButtonContent(this.Button_29, campadKeyElement);
                                    break;
                                case 30:
                                    this.ChangeButtonContent(this.Button_30, campadKeyElement);
                                    break;
                                case 31:
                                    this.ChangeButtonContent(this.Button_31, campadKeyElement);
                                    break;
                                case 32:
                                    this.ChangeButtonContent(this.Button_32, campadKeyElement);
                                    break;
                                case 33:
                                    this.ChangeButtonContent(this.Button_33, campadKeyElement);
                                    break;
                                case 34:
                                    this.ChangeButtonContent(this.Button_34, campadKeyElement);
                                    break;
                                case 35:
                                    this.ChangeButtonContent(this.Button_35, campadKeyElement);
                                    break;
                                case 36:
                                    this.ChangeButtonContent(this.Button_36, campadKeyElement);
                                    break;
                                case 37:
                                    this.ChangeButtonContent(this.Button_37, campadKeyElement);
                                    break;
                                case 38:
                                    this.ChangeButtonContent(this.Button_38, campadKeyElement);
                                    break;
                                case 39:
                                    this.ChangeButtonContent(this.Button_39, campadKeyElement);
                                    break;
                                case 40:
                                    this.ChangeButtonContent(this.Button_40, campadKeyElement);
                                    break;
                                case 41:
                                    this.ChangeButtonContent(this.Button_41, campadKeyElement);
                                    break;
                                case 42:
                                    this.ChangeButtonContent(this.Button_42, campadKeyElement);
                                    break;
                                case 43:
                                    this.ChangeButtonContent(this.Button_43, campadKeyElement);
                                    break;
                                case 44:
                                    this.ChangeButtonContent(this.Button_44, campadKeyElement);
                                    break;
                                case 45:
                                    this.ChangeButtonContent(this.Button_45, campadKeyElement);
                                    break;
                                case 46:
                                    this.ChangeButtonContent(this.Button_46, campadKeyElement);
                                    break;
                                case 47:
                                    this.ChangeButtonContent(this.Button_47, campadKeyElement);
                                    break;
                            }
                        }
                        // Only the first campad entry with the matching id is used.
                        break;
                    }
                }

                log.Info("Finished reading campad (ID: " + this.campad.Id + ")'s keys' information.");
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                // Propagates out of the constructor, which calls this reader first.
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Builds the text for one key label from a key-assignment element. A non-empty tag
        /// attribute is shown verbatim. Otherwise each child element contributes one line, joined
        /// by newlines with none after the last. Selection actions are resolved against other
        /// settings sections through the Read*Information methods.
        /// </summary>
        private void ChangeButtonContent(TextBlock b, XElement key)
        {
            // Cleared first because every branch below appends to b.Text, and a label may be
            // rebuilt when a duplicate key number appears.
            b.Text = "";

            // Every key element must carry a tag attribute, since .Value is read without a check.
            // An empty tag means the label is derived from the child actions instead.
            if (key.Attribute("tag").Value != "")
            {
                b.Text = key.Attribute("tag").Value;
            }
            else
            {
                // Children are processed in document order, so the label lists actions in the
                // order they appear in the settings. A key with no children and an empty tag ends
                // up with an empty label.
                foreach (XElement element in key.Elements())
                {
                    // These six action values take a param attribute, either an id in another
                    // settings section or a KVM pair. Every other value is rendered from its own
                    // text in the else branch.
                    if (element.Value == "SELECT_ROOM" || element.Value == "SELECT_CAMERA" || element.Value == "SELECT_KVM" || element.Value == "SELECT_VIDEO_MIXER" || element.Value == "SELECT_BQ_CONTACT" || element.Value == "KVM_IN_OUT")
                    {
                        if (element.Value == "SELECT_ROOM")
                        {
                            // Last() is evaluated on each check and compared by reference, so only
                            // the final child omits the trailing newline. Every branch below uses
                            // the same test.
                            if (element == key.Elements().Last())
                            {
                                // Example: a SELECT_ROOM child with param 3, where the room with
                                // id 3 has Number 101, appends "ROOM 101". The param is the
                                // settings id, but the label shows the entry's Number.
                                b.Text = b.Text + element.Value.Replace("SELECT_", "") + " " + this.ReadRoomsInformation(int.Parse(element.Attribute("param").Value)).Number.ToString();
                            }
                            else
                            {
                                b.Text = b.Text + element.Value.Replace("SELECT_", "") + " " + this.ReadRoomsInformation(int.Parse(element.Attribute("param").Value)).Number.ToString() + "\n";
                            }
                        }

                        if (element.Value == "SELECT_CAMERA")
                        {
                            if (element == key.Elements().Last())
                            {
                                // Cameras follow the same pattern: param is the camera's id, and
                                // the text shows "CAMERA " followed by that camera's Number.
                                b.Text = b.Text + element.Value.Replace("SELECT_", "") + " " + this.ReadCamerasInformation(int.Parse(element.Attribute("param").Value)).Number.ToString();
                            }
                            else
                            {
                                b.Text = b.Text + element.Value.Replace("SELECT_", "") + " " + this.ReadCamerasInformation(int.Parse(element.Attribute("param").Value)).Number.ToString() + "\n";
                            }
                        }

                        if (element.Value == "SELECT_KVM")
                        {
                            if (element == key.Elements().Last())
                            {
                                // KVM lookup: param 2, whose entry has KVMNumber 7, appends "KVM
                                // 7".
                                b.Text = b.Text + element.Value.Replace("SELECT_", "") + " " + this.ReadKvmsInformation(int.Parse(element.Attribute("param").Value)).Number.ToString();
                            }
                            else
                            {
                                b.Text = b.Text + element.Value.Replace("SELECT_", "") + " " + this.ReadKvmsInformation(int.Parse(element.Attribute("param").Value)).Number.ToString() + "\n";
                            }
                        }

                        // KVM_IN_OUT needs no lookup, because its param holds two comma-separated
                        // values that are shown as a pair.
                        if (element.Value == "KVM_IN_OUT")
                        {
                            if (element == key.Elements().Last())
                            {
                                // A param of "2,5" appends "KVM 2 → 5". The param must contain a
                                // comma, otherwise index 1 is out of range; anything after a
                                // second comma is not shown.
                                b.Text = b.Text + "KVM " + element.Attribute("param").Value.Split(",")[0] + " → " + element.Attribute("param").Value.Split(",")[1];
                            }
                            else
                            {
                                b.Text = b.Text + "KVM " + element.Attribute("param").Value.Split(",")[0] + " → " + element.Attribute("param").Value.Split(",")[1] + "\n";
                            }
                        }

                        if (element.Value == "SELECT_VIDEO_MIXER")
                        {
                            if (element == key.Elements().Last())
                            {
                                // The second Replace turns the remaining underscore into a space,
                                // so a mixer whose Number is 3 appears as "VIDEO MIXER 3".
                                b.Text = b.Text + element.Value.Replace("SELECT_", "").Replace("_", " ") + " " + this.ReadVideoMixersInformation(int.Parse(element.Attribute("param").Value)).Number.ToString();
                            }
                            else
                            {
                                b.Text = b.Text + element.Value.Replace("SELECT_", "").Replace("_", " ") + " " + this.ReadVideoMixersInformation(int.Parse(element.Attribute("param").Value)).Number.ToString() + "\n";
                            }
                        }

                        if (element.Value == "SELECT_BQ_CONTACT")
                        {
                            if (element == key.Elements().Last())
                            {
                                // Likewise appends "BQ CONTACT" followed by the contact's Number.
                                // Each of these lookups reloads and parses the settings file, so a
                                // key with several selection actions parses it once per action.
                                b.Text = b.Text + element.Value.Replace("SELECT_", "").Replace("_", " ") + " " + this.ReadBQContactsInformation(int.Parse(element.Attribute("param").Value)).Number.ToString();
                            }
                            else
                            {
                                b.Text = b.Text + element.Value.Replace("SELECT_", "").Replace("_", " ") + " " + this.ReadBQContactsInformation(int.Parse(element.Attribute("param").Value)).Number.ToString() + "\n";
                            }
                        }
                    }
                    else
                    {
                        // Any other action text is shown as-is except that underscores become
                        // spaces; for example, a value of MOVE_UP shows as "MOVE UP".
                        if (element == key.Elements().Last())
                        {
                            b.Text = b.Text + element.Value.Replace("_", " ");
                        }
                        else
                        {
                            b.Text = b.Text + element.Value.Replace("_", " ") + "\n";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a BQ contact by id in the BQContactSettings section, whose capitalisation differs
        /// from the other section names, and returns null when none matches. The result has no
        /// port.
        /// </summary>
        private Camera_Control_Common.BQContact ReadBQContactsInformation(int BQContactId)
        {
            log.Info("Started reading information for a BQ Contact (ID: " + BQContactId.ToString() + ").");

            if (System.IO.File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Camera_Control_Common.BQContact bqContact = null;
                // Requires BQContactSettings under the cameracontrolsettings root; element names
                // are case-sensitive in XDocument lookups.
                foreach (XElement element in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                {
                    if (int.Parse(element.Attribute("id").Value) == BQContactId)
                    {
                        // All four child elements must exist, and BQContactNumber must parse as a
                        // long.
                        bqContact = new Camera_Control_Common.BQContact(
                            id: int.Parse(element.Attribute("id").Value),
                            number: long.Parse(element.Element("BQContactNumber").Value),
                            name: element.Element("BQContactName").Value,
                            description: element.Element("BQContactDescription").Value,
                            ipaddress: element.Element("BQContactIPAddress").Value);
                        break;
                    }
                }


                log.Info("Finished reading information for a BQ Contact (ID: " + BQContactId.ToString() + ").");

                // Null when no id matched.
                return bqContact;
            }
            else
            {
                log.Error("Settings file not found while trying to read BQ Contact information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Finds a camera by id in cameraSettings and returns null when none matches.
        /// </summary>
        private Camera_Control_Common.Camera ReadCamerasInformation(int cameraId)
        {
            log.Info("Started reading information for a camera (ID: " + cameraId.ToString() + ").");

            if (System.IO.File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Camera_Control_Common.Camera camera = null;
                foreach (XElement element in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    if (int.Parse(element.Attribute("id").Value) == cameraId)
                    {
                        // Unlike the KVM, mixer and BQ readers, this passes the whole settings
                        // element to the Camera constructor, so that constructor decides which
                        // child elements are required.
                        camera = new Camera_Control_Common.Camera(element);
                        break;
                    }
                }

                log.Info("Finished reading information for a camera (ID: " + cameraId.ToString() + ").");

                // Null when no id matched; otherwise the first matching element's camera.
                return camera;
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Finds a room by id in roomSettings, building the Room from the element itself, and
        /// returns null when none matches.
        /// </summary>
        private Camera_Control_Common.Room ReadRoomsInformation(int roomId)
        {
            log.Info("Started reading information for a camera (ID: " + roomId.ToString() + ").");

            if (System.IO.File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Camera_Control_Common.Room room = null;
                foreach (XElement element in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                {
                    if (int.Parse(element.Attribute("id").Value) == roomId)
                    {
                        // As with cameras, the Room constructor reads the element's fields; only
                        // the id attribute is parsed here.
                        room = new Camera_Control_Common.Room(element);
                        break;
                    }
                }

                log.Info("Finished reading information for a camera (ID: " + roomId.ToString() + ").");

                return room;
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// The 48 campad handlers differ only in the index they pass. The identifier names this
        /// window as a virtual device plus the campad Id, so campad Id 4 and Button_Click_12 send
        /// ("Virtual Device;4", 12).
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is sent by this handler; the numbered handlers below send 1 through 47 in
            // order.
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 0);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 1);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 2);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 3);
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 4);
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 5);
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 6);
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 7);
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 8);
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 9);
        }

        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 10);
        }

        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 11);
        }

        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 12);
        }

        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 13);
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 14);
        }

        private void Button_Click_15(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 15);
        }

        private void Button_Click_16(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 16);
        }

        private void Button_Click_17(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 17);
        }

        private void Button_Click_18(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 18);
        }

        private void Button_Click_19(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 19);
        }

        private void Button_Click_20(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 20);
        }

        private void Button_Click_21(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 21);
        }

        private void Button_Click_22(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 22);
        }

        private void Button_Click_23(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 23);
        }

        private void Button_Click_24(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 24);
        }

        private void Button_Click_25(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 25);
        }

        private void Button_Click_26(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 26);
        }

        private void Button_Click_27(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 27);
        }

        private void Button_Click_28(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 28);
        }

        private void Button_Click_29(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 29);
        }

        private void Button_Click_30(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 30);
        }

        private void Button_Click_31(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 31);
        }

        private void Button_Click_32(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 32);
        }

        private void Button_Click_33(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 33);
        }

        private void Button_Click_34(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 34);
        }

        private void Button_Click_35(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 35);
        }

        private void Button_Click_36(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 36);
        }

        private void Button_Click_37(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 37);
        }

        private void Button_Click_38(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 38);
        }

        private void Button_Click_39(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 39);
        }

        private void Button_Click_40(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 40);
        }

        private void Button_Click_41(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 41);
        }

        private void Button_Click_42(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 42);
        }

        private void Button_Click_43(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 43);
        }

        private void Button_Click_44(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 44);
        }

        private void Button_Click_45(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 45);
        }

        private void Button_Click_46(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 46);
        }

        private void Button_Click_47(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetAction("Virtual Device;" + this.campad.Id.ToString(), 47);
        }

        /// <summary>
        /// The six joystick key handlers call GetJoystickAction with the joystick Id instead of the
        /// campad Id, and pass index 0–5.
        /// </summary>
        private void ButtonJoystick_Click(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetJoystickAction("Virtual Device;" + this.joystick.Id.ToString(), 0);
        }

        private void ButtonJoystick_Click_1(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetJoystickAction("Virtual Device;" + this.joystick.Id.ToString(), 1);
        }

        private void ButtonJoystick_Click_2(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetJoystickAction("Virtual Device;" + this.joystick.Id.ToString(), 2);
        }

        private void ButtonJoystick_Click_3(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetJoystickAction("Virtual Device;" + this.joystick.Id.ToString(), 3);
        }

        private void ButtonJoystick_Click_4(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetJoystickAction("Virtual Device;" + this.joystick.Id.ToString(), 4);
        }

        private void ButtonJoystick_Click_5(object sender, RoutedEventArgs e)
        {
            this.controlClient.GetJoystickAction("Virtual Device;" + this.joystick.Id.ToString(), 5);
        }

        /// <summary>
        /// Movement handlers build an identifier from the local IPv4 address, InstanceGuid, the
        /// literal Joystick and the Id, joined by semicolons. The boolean is true in the Fast
        /// variants and false in the Slow ones.
        /// </summary>
        private void ButtonJoystick_Up_Fast(object sender, RoutedEventArgs e)
        {
            // GetLocalIPAddress runs on every click, and its exception for a host with no IPv4
            // address propagates out of this handler.
            this.controlClient.MoveUp(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString(), true);
        }

        private void ButtonJoystick_Up_Slow(object sender, RoutedEventArgs e)
        {
            // Differs from the Fast handler only in passing false.
            this.controlClient.MoveUp(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString(), false);
        }

        private void ButtonJoystick_Down_Fast(object sender, RoutedEventArgs e)
        {
            this.controlClient.MoveDown(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString(), true);
        }

        private void ButtonJoystick_Down_Slow(object sender, RoutedEventArgs e)
        {
            this.controlClient.MoveDown(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString(), false);
        }

        private void ButtonJoystick_Right_Fast(object sender, RoutedEventArgs e)
        {
            this.controlClient.MoveRight(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString(), true);
        }

        private void ButtonJoystick_Right_Slow(object sender, RoutedEventArgs e)
        {
            this.controlClient.MoveRight(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString(), false);
        }

        private void ButtonJoystick_Left_Fast(object sender, RoutedEventArgs e)
        {
            // Left follows the same Fast/Slow convention as Up, Down and Right.
            this.controlClient.MoveLeft(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString(), true);
        }

        private void ButtonJoystick_Left_Slow(object sender, RoutedEventArgs e)
        {
            this.controlClient.MoveLeft(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString(), false);
        }

        /// <summary>
        /// Sends MoveStop with an identifier built exactly as in the move handlers, so the client
        /// receives the same identifier for start and stop.
        /// </summary>
        private void MouseLeftButtonUp_Stop(object sender, MouseButtonEventArgs e)
        {
            this.controlClient.MoveStop(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString());
        }

        /// <summary>
        /// Near maps to ZoomIn and Far to ZoomOut; neither passes a speed flag.
        /// </summary>
        private void ButtonJoystick_Near(object sender, RoutedEventArgs e)
        {
            this.controlClient.ZoomIn(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString());
        }

        private void ButtonJoystick_Far(object sender, RoutedEventArgs e)
        {
            this.controlClient.ZoomOut(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString());
        }

        /// <summary>
        /// Ends a zoom with ZoomStop, using the same identifier as ZoomIn and ZoomOut. Movement is
        /// ended separately by MoveStop.
        /// </summary>
        private void ButtonFocusMouseUp_Stop(object sender, MouseButtonEventArgs e)
        {
            this.controlClient.ZoomStop(GetLocalIPAddress() + ";" + this.joystick.InstanceGuid + ";Joystick;" + this.joystick.Id.ToString());
        }
    }
}
