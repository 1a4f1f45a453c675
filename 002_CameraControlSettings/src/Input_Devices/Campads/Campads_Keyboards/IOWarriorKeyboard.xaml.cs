/*
 * Shows and edits the key assignments of one campad, which are stored in the XML settings file.
 * The constructor keeps the campad, builds the controls and calls ReadKeysInformation. That method
 * finds the campad's element under campadSettings and, for each key element, fills one of the 24
 * TextBlock/TextBox pairs. ChangeButtonContent turns each action of a key into one line of text,
 * looking up room, camera, KVM, video mixer and BQ contact IDs through the read*Information
 * helpers. Each helper reloads the file from disk, so nothing is cached between calls. The click
 * handlers open AddActionToKey for a key number and re-read every key when that window closes,
 * while Save_TextBox_Text writes a key's tag back to the file whenever its text box changes.
 */
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;

namespace Camera_Control.Input_Devices.Campads.Campads_Keyboards
{
    public partial class IOWarriorKeyboard
    {
        /// <summary>
        /// One static logger is shared by every instance of this window.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The campad being configured. Its Id selects the campadSettings element and the key
        /// elements that are read and written, and its Number appears in the title.
        /// </summary>
        private Camera_Control_Common.Campad campad;
        /// <summary>
        /// Source of the localized strings; only the title text is read from it here.
        /// </summary>
        private ResourceManager resourceManager;

        /// <summary>
        /// The campad must be stored before ReadKeysInformation runs, because that method matches
        /// campad.Id. The controls it fills exist only after InitializeComponent, so the read comes
        /// last.
        /// </summary>
        public IOWarriorKeyboard(Camera_Control_Common.Campad campad)
        {
            log.Info("User started to configure campad (ID: " + campad.Id + ")'s keys");

            this.campad = campad;
            InitializeComponent();

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // The title is the localized "StrCampadTitle" text followed by " #" and the campad
            // number; campad number 3 gives "<title text> #3".
            title.Content = resourceManager.GetString("StrCampadTitle") + " #" + campad.Number;
            ReadKeysInformation();

            // The anonymous handler captures the constructor parameter rather than the field, but
            // both refer to the same campad object.
            Closing +=
                delegate
                {
                    log.Info("User ended the configuration of campad (ID: " + campad.Id + ")'s keys");
                };
        }

        /// <summary>
        /// Reloads the settings file and scans the children of cameraSettings for the first element
        /// whose id attribute equals cameraId, then builds the Camera from that element. If no
        /// element matches, the result is null. A non-numeric id on any element scanned before the
        /// match makes int.Parse throw and ends the search.
        /// </summary>
        private Camera_Control_Common.Camera readCamerasInformation(int cameraId)
        {
            log.Info("Started reading information for a camera (ID: " + cameraId + ").");

            if (File.Exists(App.settings_file_path))
            {
                XDocument xDoc = XDocument.Load(App.settings_file_path);

                // Stays null unless a matching element is found below.
                Camera_Control_Common.Camera cameraToReturn = null;

                foreach (XElement e in xDoc.Element("cameracontrolsettings").
                                            Element("cameraSettings").Elements())
                {
                    if (int.Parse(e.Attribute("id").Value) == cameraId)
                    {
                        cameraToReturn = new Camera_Control_Common.Camera(e);
                        // Only the first element with this id is used; later duplicates are never
                        // read.
                        break;
                    }
                }

                log.Info("Finished reading information for a camera (ID: " + cameraId + ").");
                return cameraToReturn;
            }
            else
            {
                // A missing settings file is logged and then raised as FileNotFoundException, so
                // the caller's display code fails rather than showing partial text.
                log.Error("Settings file not found while trying to read camera information. " +
                       "It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. " +
                       "It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Works the same way as readCamerasInformation, but over the children of roomSettings, and
        /// builds a Room from the matching element. It returns null when no id matches and throws
        /// FileNotFoundException when the file is absent.
        /// </summary>
        private Camera_Control_Common.Room readRoomsInformation(int roomId)
        {
            log.Info("Started reading information for a camera (ID: " + roomId + ").");

            if (File.Exists(App.settings_file_path))
            {
                XDocument xDoc = XDocument.Load(App.settings_file_path);

                Camera_Control_Common.Room roomToReturn = null;

                foreach (XElement e in xDoc.Element("cameracontrolsettings").
                                            Element("roomSettings").Elements())
                {
                    if (int.Parse(e.Attribute("id").Value) == roomId)
                    {
                        // The Room constructor is given the whole element, so it reads whatever
                        // child values it needs itself.
                        roomToReturn = new Camera_Control_Common.Room(e);
                        break;
                    }
                }

                log.Info("Finished reading information for a camera (ID: " + roomId + ").");
                return roomToReturn;
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. " +
                       "It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. " +
                       "It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Same search as the other readers, over videoMixerSettings. Here the VideoMixer is built
        /// field by field from the id attribute and the child elements VideoMixerNumber,
        /// VideoMixerName, VideoMixerDescription, VideoMixerIPAddress and VideoMixerPort.
        /// </summary>
        private Camera_Control_Common.VideoMixer readVideoMixersInformation(int videoMixerId)
        {
            log.Info("Started reading information for a video mixer (ID: " + videoMixerId + ").");

            if (File.Exists(App.settings_file_path))
            {
                XDocument xDoc = XDocument.Load(App.settings_file_path);

                Camera_Control_Common.VideoMixer videoMixerToReturn = null;

                foreach (XElement e in xDoc.Element("cameracontrolsettings").
                                            Element("videoMixerSettings").Elements())
                {
                    if (int.Parse(e.Attribute("id").Value) == videoMixerId)
                    {
                        // The number is parsed as long and the port as int. A missing child
                        // element or a non-numeric value throws at this point, because nothing is
                        // checked before parsing.
                        videoMixerToReturn = new Camera_Control_Common.VideoMixer(
                            int.Parse(e.Attribute("id").Value),
                            long.Parse(e.Element("VideoMixerNumber").Value),
                            e.Element("VideoMixerName").Value,
                            e.Element("VideoMixerDescription").Value,
                            e.Element("VideoMixerIPAddress").Value,
                            int.Parse(e.Element("VideoMixerPort").Value)
                            );
                        break;
                    }
                }

                log.Info("Finished reading information for a video mixer (ID: " + videoMixerId + ").");
                return videoMixerToReturn;
            }
            else
            {
                log.Error("Settings file not found while trying to read video mixers information. " +
                       "It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. " +
                       "It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Same search over kvmSettings. The Kvm is built from seven values: the id attribute, then
        /// KVMNumber (long), KVMName, KVMDescription, KVMIPAddress, and the int counts KVMPortsIn
        /// and KVMPortsOut.
        /// </summary>
        private Camera_Control_Common.Kvm readKvmsInformation(int kvmId)
        {
            log.Info("Started reading information for a kvm (ID: " + kvmId + ").");

            if (File.Exists(App.settings_file_path))
            {
                XDocument xDoc = XDocument.Load(App.settings_file_path);

                Camera_Control_Common.Kvm kvmToReturn = null;

                foreach (XElement e in xDoc.Element("cameracontrolsettings").
                                            Element("kvmSettings").Elements())
                {
                    if (int.Parse(e.Attribute("id").Value) == kvmId)
                    {
                        kvmToReturn = new Camera_Control_Common.Kvm(
                                int.Parse(e.Attribute("id").Value),
                                long.Parse(e.Element("KVMNumber").Value),
                                e.Element("KVMName").Value,
                                e.Element("KVMDescription").Value,
                                e.Element("KVMIPAddress").Value,
                                int.Parse(e.Element("KVMPortsIn").Value),
                                int.Parse(e.Element("KVMPortsOut").Value)
                                );
                        break;
                    }
                }

                log.Info("Finished reading information for a kvm (ID: " + kvmId + ").");
                return kvmToReturn;
            }
            else
            {
                log.Error("Settings file not found while trying to read kvm information. " +
                       "It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. " +
                       "It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Same search over BQContactSettings. The BQContact is built from five values: the id
        /// attribute, BQContactNumber (long), BQContactName, BQContactDescription and
        /// BQContactIPAddress.
        /// </summary>
        private Camera_Control_Common.BQContact readBQContactsInformation(int BQContactId)
        {
            log.Info("Started reading information for a BQ Contact (ID: " + BQContactId + ").");

            if (File.Exists(App.settings_file_path))
            {
                XDocument xDoc = XDocument.Load(App.settings_file_path);

                Camera_Control_Common.BQContact BQContactToReturn = null;

                foreach (XElement e in xDoc.Element("cameracontrolsettings").
                                            Element("BQContactSettings").Elements())
                {
                    if (int.Parse(e.Attribute("id").Value) == BQContactId)
                    {
                        BQContactToReturn = new Camera_Control_Common.BQContact(
                                int.Parse(e.Attribute("id").Value),
                                long.Parse(e.Element("BQContactNumber").Value),
                                e.Element("BQContactName").Value,
                                e.Element("BQContactDescription").Value,
                                e.Element("BQContactIPAddress").Value
                                );
                        break;
                    }
                }

                log.Info("Finished reading information for a BQ Contact (ID: " + BQContactId + ").");
                return BQContactToReturn;
            }
            else
            {
                log.Error("Settings file not found while trying to read BQ Contact information. " +
                       "It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. " +
                       "It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Rebuilds every key's display from the file. It is called once from the constructor and
        /// again each time an AddActionToKey window closes.
        /// </summary>
        private void ReadKeysInformation()
        {
            log.Info("Started reading (ID: " + campad.Id + ")'s keys' information.");

            // All 24 key labels are blanked first, so a key that has lost its assignment shows
            // nothing after a refresh instead of its old text. The text boxes are not blanked;
            // they change only when a matching key element is found.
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


            if (File.Exists(App.settings_file_path))
            {
                // The document is loaded fresh here and is not kept, so every refresh reflects
                // what is currently on disk.
                foreach (XElement e in XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").
                                            Element("campadSettings").Elements())
                {
                    // The campad element is chosen by its id attribute, compared with the
                    // configured campad's Id.
                    if (int.Parse(e.Attribute("id").Value) == campad.Id)
                    {
                        int buttonNumber;

                        // Each child of CampadKeyAssignment is one key. Its number attribute picks
                        // which label and text box pair receives its actions and tag.
                        foreach (XElement key in e.Element("CampadKeyAssignment").Elements())
                        {
                            buttonNumber = int.Parse(key.Attribute("number").Value);

                            // Numbers 0 to 23 map to Button_0 … Button_23 and their "_TB" text
                            // boxes. Any other number matches no case and is ignored. A repeated
                            // number overwrites the earlier key's display, because
                            // ChangeButtonContent starts from empty text.
                            switch (buttonNumber)
                            {
                                case 0:
                                    ChangeButtonContent(Button_0, key);
                                    ChangeTextBoxContent(Button_0_TB, key);
                                    break;
                                case 1:
                                    ChangeButtonContent(Button_1, key);
                                    ChangeTextBoxContent(Button_1_TB, key);
                                    break;
                                case 2:
                                    ChangeButtonContent(Button_2, key);
                                    ChangeTextBoxContent(Button_2_TB, key);
                                    break;
                                case 3:
                                    ChangeButtonContent(Button_3, key);
                                    ChangeTextBoxContent(Button_3_TB, key);
                                    break;
                                case 4:
                                    ChangeButtonContent(Button_4, key);
                                    ChangeTextBoxContent(Button_4_TB, key);
                                    break;
                                case 5:
                                    ChangeButtonContent(Button_5, key);
                                    ChangeTextBoxContent(Button_5_TB, key);
                                    break;
                                case 6:
                                    ChangeButtonContent(Button_6, key);
                                    ChangeTextBoxContent(Button_6_TB, key);
                                    break;
                                case 7:
                                    ChangeButtonContent(Button_7, key);
                                    ChangeTextBoxContent(Button_7_TB, key);
                                    break;
                                case 8:
                                    ChangeButtonContent(Button_8, key);
                                    ChangeTextBoxContent(Button_8_TB, key);
                                    break;
                                case 9:
                                    ChangeButtonContent(Button_9, key);
                                    ChangeTextBoxContent(Button_9_TB, key);
                                    break;
                                case 10:
                                    ChangeButtonContent(Button_10, key);
                                    ChangeTextBoxContent(Button_10_TB, key);
                                    break;
                                case 11:
                                    ChangeButtonContent(Button_11, key);
                                    ChangeTextBoxContent(Button_11_TB, key);
                                    break;
                                case 12:
                                    ChangeButtonContent(Button_12, key);
                                    ChangeTextBoxContent(Button_12_TB, key);
                                    break;
                                case 13:
                                    ChangeButtonContent(Button_13, key);
                                    ChangeTextBoxContent(Button_13_TB, key);
                                    break;
                                case 14:
                                    ChangeButtonContent(Button_14, key);
                                    ChangeTextBoxContent(Button_14_TB, key);
                                    break;
                                case 15:
                                    ChangeButtonContent(Button_15, key);
                                    ChangeTextBoxContent(Button_15_TB, key);
                                    break;
                                case 16:
                                    ChangeButtonContent(Button_16, key);
                                    ChangeTextBoxContent(Button_16_TB, key);
                                    break;
                                case 17:
                                    ChangeButtonContent(Button_17, key);
                                    ChangeTextBoxContent(Button_17_TB, key);
                                    break;
                                case 18:
                                    ChangeButtonContent(Button_18, key);
                                    ChangeTextBoxContent(Button_18_TB, key);
                                    break;
                                case 19:
                                    ChangeButtonContent(Button_19, key);
                                    ChangeTextBoxContent(Button_19_TB, key);
                                    break;
                                case 20:
                                    ChangeButtonContent(Button_20, key);
                                    ChangeTextBoxContent(Button_20_TB, key);
                                    break;
                                case 21:
                                    ChangeButtonContent(Button_21, key);
                                    ChangeTextBoxContent(Button_21_TB, key);
                                    break;
                                case 22:
                                    ChangeButtonContent(Button_22, key);
                                    ChangeTextBoxContent(Button_22_TB, key);
                                    break;
                                case 23:
                                    ChangeButtonContent(Button_23, key);
                                    ChangeTextBoxContent(Button_23_TB, key);
                                    break;

                            }
                        }
                        // Stops after the first campad element with this id, so a duplicate campad
                        // element is never read.
                        break;
                    }
                }

                log.Info("Finished reading (ID: " + campad.Id + ")'s keys' information.");
            }
            else
            {
                // If the file is missing, the exception propagates out of the constructor or out
                // of the Closing refresh.
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. " +
                       "It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Builds the label text for one key, with one line per child action element and "\n"
        /// between lines but not after the last. Actions that name an entity are shown as a type
        /// word plus that entity's Number, looked up by the param ID. For example, SELECT_CAMERA
        /// with param "5", where camera id 5 has Number 2, followed by an action whose value is
        /// PAN_LEFT, gives "CAMERA 2\nPAN LEFT".
        /// </summary>
        private void ChangeButtonContent(System.Windows.Controls.TextBlock b, XElement key)
        {
            // Starts empty because the text is built by appending, and a refresh must not add onto
            // the previous content.
            b.Text = "";
            foreach (XElement action in key.Elements())
            {
                // These six values carry a param attribute that needs interpreting. All other
                // values are shown as plain text in the else branch.
                if (action.Value == "SELECT_ROOM" || action.Value == "SELECT_CAMERA" ||
                    action.Value == "SELECT_KVM" || action.Value == "KVM_IN_OUT" ||
                    action.Value == "SELECT_VIDEO_MIXER" || action.Value == "SELECT_BQ_CONTACT")
                {
                    // The room element whose id equals param supplies the Number; "SELECT_ROOM"
                    // becomes "ROOM". With param "4" and room 4 having Number 7, the line is "ROOM
                    // 7".
                    if (action.Value == "SELECT_ROOM")
                    {
                        // key.Elements().Last() is enumerated again for every action. The
                        // comparison is by reference, so only the actual final child omits the
                        // trailing newline, even if an earlier action has the same value.
                        if (action == key.Elements().Last())
                        {
                            // Each lookup reloads the whole settings file. A key with several
                            // entity actions therefore reads the file once per action.
                            b.Text += action.Value.Replace("SELECT_", "") + " " +
                                readRoomsInformation(int.Parse(action.Attribute("param").Value)).Number;
                        }
                        else
                        {
                            b.Text += action.Value.Replace("SELECT_", "") + " " +
                                readRoomsInformation(int.Parse(action.Attribute("param").Value)).Number + "\n";

                        }

                    }

                    // The camera's Number comes from the cameraSettings element whose id equals
                    // param, and is shown after "CAMERA".
                    if (action.Value == "SELECT_CAMERA")
                    {
                        if (action == key.Elements().Last())
                        {
                            b.Text += action.Value.Replace("SELECT_", "") + " " +
                                readCamerasInformation(int.Parse(action.Attribute("param").Value)).Number;
                        }
                        else
                        {
                            b.Text += action.Value.Replace("SELECT_", "") + " " +
                                readCamerasInformation(int.Parse(action.Attribute("param").Value)).Number + "\n";

                        }

                    }

                    // Shown as "KVM" plus the Number of the kvmSettings element with id param.
                    // Only "SELECT_" is removed, which leaves no underscore.
                    if (action.Value == "SELECT_KVM")
                    {
                        if (action == key.Elements().Last())
                        {
                            b.Text += action.Value.Replace("SELECT_", "") + " " +
                                readKvmsInformation(int.Parse(action.Attribute("param").Value)).Number;
                        }
                        else
                        {
                            b.Text += action.Value.Replace("SELECT_", "") + " " +
                                readKvmsInformation(int.Parse(action.Attribute("param").Value)).Number + "\n";

                        }

                    }

                    // The param holds two comma-separated values, and both are shown as they are,
                    // without looking anything up. For example, "2,5" gives "KVM 2 → 5". The param
                    // must contain a comma, otherwise index 1 of the split result is out of range.
                    if (action.Value == "KVM_IN_OUT")
                    {
                        if (action == key.Elements().Last())
                        {
                            b.Text += "KVM " + action.Attribute("param").Value.Split(",")[0] +
                                         " → " + action.Attribute("param").Value.Split(",")[1];
                        }
                        else
                        {
                            b.Text += "KVM " + action.Attribute("param").Value.Split(",")[0] +
                                         " → " + action.Attribute("param").Value.Split(",")[1] + "\n";

                        }

                    }

                    // Both replacements are needed here: removing "SELECT_" leaves "VIDEO_MIXER",
                    // and the underscore becomes a space. Param 1 with Number 3 gives "VIDEO MIXER
                    // 3".
                    if (action.Value == "SELECT_VIDEO_MIXER")
                    {
                        if (action == key.Elements().Last())
                        {
                            b.Text += action.Value.Replace("SELECT_", "").Replace("_", " ") + " " +
                                readVideoMixersInformation(int.Parse(action.Attribute("param").Value)).Number;
                        }
                        else
                        {
                            b.Text += action.Value.Replace("SELECT_", "").Replace("_", " ") + " " +
                                readVideoMixersInformation(int.Parse(action.Attribute("param").Value)).Number + "\n";
                        }
                    }

                    // Handled like the video mixer, so the label reads "BQ CONTACT" followed by
                    // the contact's Number.
                    if (action.Value == "SELECT_BQ_CONTACT")
                    {
                        if (action == key.Elements().Last())
                        {
                            b.Text += action.Value.Replace("SELECT_", "").Replace("_", " ") + " " +
                                readBQContactsInformation(int.Parse(action.Attribute("param").Value)).Number;
                        }
                        else
                        {
                            b.Text += action.Value.Replace("SELECT_", "").Replace("_", " ") + " " +
                                readBQContactsInformation(int.Parse(action.Attribute("param").Value)).Number + "\n";
                        }
                    }
                }
                else
                {
                    // Any other action value is shown with its underscores turned into spaces,
                    // with a newline unless it is the last child.
                    if (action == key.Elements().Last())
                    {
                        b.Text += action.Value.Replace("_", " ");
                    }
                    else
                    {
                        b.Text += action.Value.Replace("_", " ") + "\n";
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a key's text box changes and writes its text into that key's tag attribute.
        /// The whole file is reloaded, the campad element is found by Id, and the key whose number
        /// matches the text box is updated. The document is then saved at once, so every edit
        /// reaches the disk immediately.
        /// </summary>
        private void Save_TextBox_Text(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                XDocument xDoc = XDocument.Load(App.settings_file_path);

                foreach (XElement campadElement in xDoc.Element("cameracontrolsettings").
                                            Element("campadSettings").Elements())
                {
                    if (int.Parse(campadElement.Attribute("id").Value) == campad.Id)
                    {
                        foreach (XElement key in campadElement.Element("CampadKeyAssignment").Elements())
                        {
                            // The key number comes from the sender's control name: "Button_12_TB"
                            // loses "Button_" and "_TB", leaving "12". The sender must be a
                            // TextBox named in that pattern, or the cast or int.Parse throws.
                            if (int.Parse(key.Attribute("number").Value) == int.Parse(((System.Windows.Controls.TextBox)sender).Name.Replace("Button_", "").Replace("_TB", "")))
                            {
                                // The key element must already have a tag attribute, because it is
                                // assigned in place and not created.
                                key.Attribute("tag").Value = ((System.Windows.Controls.TextBox)sender).Text;
                                // The document is saved once for each matching key element. If
                                // numbers repeat, every match is updated and saved.
                                xDoc.Save(App.settings_file_path);
                            }
                        }
                        // Only the first campad element with this Id is updated, which matches the
                        // element that ReadKeysInformation displays.
                        break;
                    }
                }
                log.Info("Finished reading (ID: " + campad.Id + ")'s keys' information.");
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                // As with reading, a missing file is logged and raised as FileNotFoundException
                // from the event handler.
                throw new System.IO.FileNotFoundException("Settings file not found. " +
                       "It should be placed or created in: " + App.settings_file_path);
            }

        }

        /// <summary>
        /// Copies the key's tag attribute into its text box. Each key element passed in must carry
        /// a tag attribute.
        /// </summary>
        private void ChangeTextBoxContent(System.Windows.Controls.TextBox b, XElement key)
        {
            b.Text = key.Attribute("tag").Value;
        }
        /// <summary>
        /// Opens the action editor for key 0 of this campad. Show does not block, so the Closing
        /// handler can be attached after it and still runs before that window closes.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The second argument is the key number, and it matches the switch case and the
            // Button_0 control that ReadKeysInformation fills.
            AddActionToKey addActionToKey = new AddActionToKey(campad, 0);
            addActionToKey.Show();
            // When the editor closes, ClosingRefresh redraws every key of this window.
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        /// <summary>
        /// Same as Button_Click, for key 1. Each handler below differs only in the key number it
        /// passes.
        /// </summary>
        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 1);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_2(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 2);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_3(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 3);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_4(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 4);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        /// <summary>
        /// Same pattern for key 5: opens the editor non-modally and refreshes on its Closing.
        /// </summary>
        private void Button_Click_5(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 5);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_6(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 6);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_7(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 7);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_8(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 8);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_9(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 9);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_10(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 10);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_11(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 11);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        /// <summary>
        /// Same pattern for key 12. The number passed must stay equal to the switch case used for
        /// display and to the number parsed from Button_12_TB.
        /// </summary>
        private void Button_Click_12(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 12);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_13(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 13);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_14(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 14);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_15(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 15);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_16(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 16);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_17(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 17);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_18(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 18);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_19(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 19);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_20(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 20);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_21(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 21);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        private void Button_Click_22(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 22);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        /// <summary>
        /// Key 23 is the highest key number, the same as the last case in ReadKeysInformation.
        /// </summary>
        private void Button_Click_23(object sender, System.Windows.RoutedEventArgs e)
        {
            AddActionToKey addActionToKey = new AddActionToKey(campad, 23);
            addActionToKey.Show();
            addActionToKey.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
        }

        /// <summary>
        /// Re-reads all 24 keys from disk, not only the edited one. It runs during the editor's
        /// Closing event, so only changes already written to the settings file at that moment
        /// appear.
        /// </summary>
        private void ClosingRefresh(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ReadKeysInformation();
        }
    }
}
