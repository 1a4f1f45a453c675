/*
 * Edits the up to four actions bound to one key of one joystick, kept in the XML settings file at
 * App.settings_file_path. The constructor builds KVM port lists from the largest in and out port
 * counts among all KVMs. It fills the four action combo boxes with each Actions member's Display
 * name, then calls ReadKeysActions to preselect what the file already holds for the key. Changing
 * a row's action runs that row's selection handler, which fills and shows the row's parameter box
 * or boxes. OK rebuilds the key element through AddKeyAction and saves, Clear removes it, and
 * Cancel closes without writing. Settings are reloaded from disk on each read, and a missing file
 * raises FileNotFoundException.
 */
using Camera_Control.Enums;
using Camera_Control_Common;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;

namespace Camera_Control.Input_Devices.Joysticks.Jostick_Keyboards
{
    /// <summary>
    /// Interaction logic for AddActionToJoystickKey.xaml
    /// </summary>
    public partial class AddActionToJoystickKey : Window
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Key number being edited. It is matched against the number attribute of JoystickKey
        /// elements and written as that attribute when a new element is created. When the joystick
        /// uses layout 1, saves and clears also touch the key numbered buttonNumber + 8.
        /// </summary>
        private int buttonNumber;
        /// <summary>
        /// Joystick whose keys are edited. Its Id selects the child of joystickSettings whose id
        /// attribute matches, and its ButtonsLayoutId decides whether a second key is written or
        /// cleared along with the first.
        /// </summary>
        private Joystick joystick;
        /// <summary>
        /// Assigned in the constructor after InitializeComponent. It supplies the window title
        /// pieces and the texts of every message box shown by Clear and by AddKeyAction's
        /// validation.
        /// </summary>
        private ResourceManager resourceManager;
        /// <summary>
        /// Static, so one list is shared by every instance of this window. Each constructor clears
        /// and refills it, and the KVM IN/OUT branch of each row's selection handler copies its
        /// Port objects into that row's first parameter box. Numbers run from 1001 to 1000 plus the
        /// largest KVMPortsIn found.
        /// </summary>
        private static List<Port> kvm_ins = new List<Port>();
        /// <summary>
        /// Static twin of kvm_ins for the output side, feeding each row's second parameter box.
        /// Numbers run from 3001 to 3000 plus the largest KVMPortsOut found in the settings file.
        /// </summary>
        private static List<Port> kvm_outs = new List<Port>();

        /// <summary>
        /// Constructor of the AddActionToJoystickKey class.
        /// </summary>
        /// <param name="joystick">Joystick whose key is configured.</param>
        /// <param name="buttonNumber">Key number.</param>
        public AddActionToJoystickKey(Joystick joystick, int buttonNumber)
        {
            // The constructor order matters: port lists are built first, InitializeComponent
            // creates the named controls, the action boxes are filled, and only then does
            // ReadKeysActions select saved actions by their display names.
            log.Info("User started to configure actions for key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ").");


            // Both lists are static. Without clearing, opening the window a second time would
            // append a second run of ports after the first.
            kvm_ins.Clear();
            kvm_outs.Clear();
            // Both maxima start at zero. With no KVM entries under kvmSettings they stay zero, and
            // both port lists end up empty.
            int max_port_in = 0;
            int max_port_out = 0;

            // A missing settings file throws here, before InitializeComponent runs, so the window
            // is never built.
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                // The loop keeps the largest count across all KVMs, not their sum. For example,
                // two KVMs with 4 and 8 inputs give max_port_in = 8. Each child of kvmSettings
                // must hold KVMPortsIn and KVMPortsOut elements with integer text, or int.Parse or
                // the element access throws.
                foreach (XElement eKvm in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    if (int.Parse(eKvm.Element("KVMPortsIn").Value) > max_port_in)
                        max_port_in = int.Parse(eKvm.Element("KVMPortsIn").Value);

                    if (int.Parse(eKvm.Element("KVMPortsOut").Value) > max_port_out)
                        max_port_out = int.Parse(eKvm.Element("KVMPortsOut").Value);
                }

                log.Info("Finished reading information about kvm's number of in and out ports");
            }
            else
            {
                log.Error("Settings file not found while trying to read kvm information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            // Worked trace: with max_port_in = 8 the loop adds Ports 1001 through 1008. With
            // max_port_in = 0 the first test, 1001 <= 1000, fails and nothing is added.
            for (int index = 1001; index <= max_port_in + 1000; index++)
                kvm_ins.Add(new Port(index));

            // Same pattern for outputs. With max_port_out = 2 the list holds Ports 3001 and 3002,
            // and with zero it stays empty.
            for (int index = 3001; index <= max_port_out + 3000; index++)
                kvm_outs.Add(new Port(index));

            // These fields must be set before ReadKeysActions runs at the end of the constructor,
            // since it logs them and uses them to find the joystick and key in the file.
            this.buttonNumber = buttonNumber;
            this.joystick = joystick;


            // InitializeComponent creates the named controls (title, the command boxes, their
            // parameter boxes and row grids). Every access to those controls must come after this
            // call.
            InitializeComponent();

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // Title.
            this.title.Content = resourceManager.GetString("StrConfigureKeyNumber1") + " #" + buttonNumber + " " + resourceManager.GetString("StrConfigureKeyNumber3") + " #" + joystick.Number;

            // Populate command combo box.
            Camera_Control.Enums.Actions[] list = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

            // The boxes are filled through Items directly rather than bound to a source. Clearing
            // first keeps the list to exactly one entry per Actions member.
            this.FirstCommand.Items.Clear();
            this.SecondCommand.Items.Clear();
            this.ThirdCommand.Items.Clear();
            this.FourthCommand.Items.Clear();
            // Each Actions member adds the Name from its DisplayAttribute to all four boxes, in
            // enum order. The boxes therefore hold display strings such as "SELECT ROOM", and the
            // rest of the file compares SelectedItem.ToString() with those strings. The XML
            // instead stores the enum member name, such as "SELECT_ROOM". A member without a
            // DisplayAttribute would make attributes[0] throw.
            foreach (Camera_Control.Enums.Actions action in list)
            {
                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

                FirstCommand.Items.Add(attributes[0].Name);
                SecondCommand.Items.Add(attributes[0].Name);
                ThirdCommand.Items.Add(attributes[0].Name);
                FourthCommand.Items.Add(attributes[0].Name);
            }

            // This runs last because it selects items by display name, so the four action boxes
            // must already be filled.
            ReadKeysActions();
        }
        /// <summary>
        /// Read button actions and check if some are already assigned.
        /// </summary>
        private void ReadKeysActions()
        {
            // Called from the constructor and again after a successful clear. It first resets all
            // four rows, then reapplies whatever the file holds for this joystick and key.
            log.Info("Started reading actions associated to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ").");

            // Clearing every selection first means a key with fewer saved actions, or none, shows
            // empty rows instead of selections left from an earlier read.
            FirstCommand.SelectedIndex = -1;
            FirstCommandParam.SelectedIndex = -1;
            SecondCommand.SelectedIndex = -1;
            SecondCommandParam.SelectedIndex = -1;
            ThirdCommand.SelectedIndex = -1;
            ThirdCommandParam.SelectedIndex = -1;
            FourthCommand.SelectedIndex = -1;
            FourthCommandParam.SelectedIndex = -1;

            // Only the first row stays visible after the reset. Rows 2 to 4 are shown again below
            // only when the key has a saved action at that position.
            SecondCommandGrid.Visibility = Visibility.Collapsed;
            ThirdCommandGrid.Visibility = Visibility.Collapsed;
            FourthCommandGrid.Visibility = Visibility.Collapsed;

            if (File.Exists(App.settings_file_path))
            {
                // Expected layout: cameracontrolsettings/joystickSettings holds one element per
                // joystick with an id attribute. Each has a JoystickKeyAssignment whose children
                // carry a number attribute. Each child element of a key is one action: its text is
                // an Actions member name and it may have a param attribute.
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Loop through joysticks.
                foreach (XElement jsNode in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                {
                    // The id attribute must exist and parse as an integer on every joystick
                    // element visited before the match, or this line throws.
                    if (int.Parse(jsNode.Attribute("id").Value) == joystick.Id)
                    {
                        // Loop through joystick's keys.
                        foreach (XElement jskNode in jsNode.Element("JoystickKeyAssignment").Elements())
                        {
                            // Only the first key element whose number equals buttonNumber is read,
                            // because of the break after its loop.
                            if (int.Parse(jskNode.Attribute("number").Value) == buttonNumber)
                            {
                                // Loop through key's action(s).
                                for(int index = 0; index < jskNode.Elements().Count(); index++)
                                {
                                    // Positions 0 to 3 map to rows 1 to 4. A key with more than
                                    // four action elements has the extra ones skipped, since no
                                    // branch matches index 4 or above. Element names are not
                                    // checked, so both JoystickAction and CampadAction children
                                    // are read here.
                                    if (index == 0)
                                    {
                                        SecondCommandGrid.Visibility = Visibility.Collapsed;
                                        ThirdCommandGrid.Visibility = Visibility.Collapsed;
                                        FourthCommandGrid.Visibility = Visibility.Collapsed;

                                        // These six values are the actions that carry a param
                                        // attribute. They are compared as stored enum names with
                                        // underscores, not as the spaced display names used in the
                                        // combo boxes.
                                        if (jskNode.Elements().ElementAt(0).Value == "SELECT_ROOM" ||
                                            jskNode.Elements().ElementAt(0).Value == "SELECT_CAMERA" ||
                                            jskNode.Elements().ElementAt(0).Value == "SELECT_KVM" ||
                                            jskNode.Elements().ElementAt(0).Value == "SELECT_VIDEO_MIXER" ||
                                            jskNode.Elements().ElementAt(0).Value == "KVM_IN_OUT" ||
                                            jskNode.Elements().ElementAt(0).Value == "SELECT_BQ_CONTACT")
                                        {
                                            // Walks every Actions member to find the one whose
                                            // name equals the stored text, so its display name can
                                            // be selected in the row's action box.
                                            foreach (Camera_Control.Enums.Actions action in Enum.GetValues(typeof(Camera_Control.Enums.Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

                                                if (action.ToString() == jskNode.Elements().ElementAt(0).Value)
                                                {
                                                    // Setting the action first matters.
                                                    // FirstCommand_SelectionChanged fills
                                                    // FirstCommandParam from the file when this
                                                    // selection changes, and the searches below can only
                                                    // find an item once that list exists.
                                                    FirstCommand.SelectedItem = attributes[0].Name;

                                                    if (jskNode.Elements().ElementAt(0).Value == "SELECT_ROOM")
                                                    {
                                                        // The foreach casts each item to Room. The param
                                                        // attribute is parsed again for each room compared.
                                                        // If no room's Id matches, the parameter box keeps
                                                        // no selection.
                                                        foreach (Room room in FirstCommandParam.Items)
                                                            if (room.Id == int.Parse(jskNode.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = room;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(0).Value == "SELECT_CAMERA")
                                                    {
                                                        // Same search over the camera list that
                                                        // FirstCommand_SelectionChanged loads from
                                                        // cameraSettings, matched on Camera.Id.
                                                        foreach (Camera_Control_Common.Camera camera in FirstCommandParam.Items)
                                                            if (camera.Id == int.Parse(jskNode.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = camera;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(0).Value == "SELECT_KVM")
                                                    {
                                                        // KVM search, matched on Kvm.Id against the list
                                                        // built from kvmSettings.
                                                        foreach (Kvm kvm in FirstCommandParam.Items)
                                                            if (kvm.Id == int.Parse(jskNode.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = kvm;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(0).Value == "SELECT_VIDEO_MIXER")
                                                    {
                                                        // Video mixer search, matched on VideoMixer.Id
                                                        // against the list built from videoMixerSettings.
                                                        foreach (VideoMixer videoMixer in FirstCommandParam.Items)
                                                            if (videoMixer.Id == int.Parse(jskNode.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = videoMixer;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(0).Value == "SELECT_BQ_CONTACT")
                                                    {
                                                        // BQ contact search, matched on BQContact.Id against
                                                        // the list built from BQContactSettings.
                                                        foreach (BQContact bqContact in FirstCommandParam.Items)
                                                            if (bqContact.Id == int.Parse(jskNode.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = bqContact;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(0).Value == "KVM_IN_OUT")
                                                    {
                                                        // The param holds "in,out". For example "1003,3002"
                                                        // gives port_in = 1003 and port_out = 3002. A param
                                                        // without a comma makes Split(',')[1] throw.
                                                        int port_in = int.Parse(jskNode.Elements().ElementAt(0).Attribute("param").Value.Split(',')[0]);
                                                        int port_out = int.Parse(jskNode.Elements().ElementAt(0).Attribute("param").Value.Split(',')[1]);

                                                        // Matched on Port.Number against the input ports
                                                        // copied from kvm_ins into this box.
                                                        foreach (Port port in FirstCommandParam.Items)
                                                            if (port.Number == port_in)
                                                            {
                                                                FirstCommandParam.SelectedItem = port;
                                                                break;
                                                            }

                                                        // The output port is looked up in the second
                                                        // parameter box, which holds the kvm_outs ports.
                                                        foreach (Port port in FirstCommandParam2.Items)
                                                            if (port.Number == port_out)
                                                            {
                                                                FirstCommandParam2.SelectedItem = port;
                                                                break;
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Actions without a parameter only need their display
                                            // name selected. The break stops at the first member
                                            // whose name matches.
                                            foreach (Camera_Control.Enums.Actions action in Enum.GetValues(typeof(Camera_Control.Enums.Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

                                                if (action.ToString() == jskNode.Elements().ElementAt(0).Value)
                                                {
                                                    FirstCommand.SelectedItem = attributes[0].Name;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (index == 1)
                                    {
                                        // The key has at least two action elements, so the second
                                        // row is shown.
                                        SecondCommandGrid.Visibility = Visibility.Visible;

                                        // Same six parameterised actions as for the first row, in
                                        // a slightly different order, which does not change the
                                        // result.
                                        if (jskNode.Elements().ElementAt(1).Value == "SELECT_ROOM" ||
                                            jskNode.Elements().ElementAt(1).Value == "SELECT_CAMERA" ||
                                            jskNode.Elements().ElementAt(1).Value == "SELECT_KVM" ||
                                            jskNode.Elements().ElementAt(1).Value == "KVM_IN_OUT" ||
                                            jskNode.Elements().ElementAt(1).Value == "SELECT_VIDEO_MIXER" ||
                                            jskNode.Elements().ElementAt(1).Value == "SELECT_BQ_CONTACT")
                                        {
                                            foreach (Camera_Control.Enums.Actions action in Enum.GetValues(typeof(Camera_Control.Enums.Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

                                                if (action.ToString() == jskNode.Elements().ElementAt(1).Value)
                                                {
                                                    // SecondCommand_SelectionChanged runs here. Since
                                                    // row 1 was restored first, a row-1 SELECT ROOM with
                                                    // a chosen room limits row 2's camera list to that
                                                    // room's cameras.
                                                    SecondCommand.SelectedItem = attributes[0].Name;

                                                    if (jskNode.Elements().ElementAt(1).Value == "SELECT_ROOM")
                                                    {
                                                        foreach (Room room in SecondCommandParam.Items)
                                                            if (room.Id == int.Parse(jskNode.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = room;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(1).Value == "SELECT_CAMERA")
                                                    {
                                                        // When the camera list was limited to a room, a
                                                        // stored camera id outside that room finds no match
                                                        // and the parameter stays unselected.
                                                        foreach (Camera_Control_Common.Camera camera in SecondCommandParam.Items)
                                                            if (camera.Id == int.Parse(jskNode.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = camera;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(1).Value == "SELECT_KVM")
                                                    {
                                                        foreach (Kvm kvm in SecondCommandParam.Items)
                                                            if (kvm.Id == int.Parse(jskNode.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = kvm;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(1).Value == "SELECT_VIDEO_MIXER")
                                                    {
                                                        foreach (VideoMixer videoMixer in SecondCommandParam.Items)
                                                            if (videoMixer.Id == int.Parse(jskNode.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = videoMixer;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(1).Value == "SELECT_BQ_CONTACT")
                                                    {
                                                        foreach (BQContact bqContact in SecondCommandParam.Items)
                                                            if (bqContact.Id == int.Parse(jskNode.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = bqContact;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(1).Value == "KVM_IN_OUT")
                                                    {
                                                        // Same "in,out" split as for the first row. For
                                                        // example "1001,3004" selects input Port 1001 and
                                                        // output Port 3004.
                                                        int port_in = int.Parse(jskNode.Elements().ElementAt(1).Attribute("param").Value.Split(',')[0]);
                                                        int port_out = int.Parse(jskNode.Elements().ElementAt(1).Attribute("param").Value.Split(',')[1]);

                                                        foreach (Port port in SecondCommandParam.Items)
                                                            if (port.Number == port_in)
                                                            {
                                                                SecondCommandParam.SelectedItem = port;
                                                                break;
                                                            }

                                                        foreach (Port port in SecondCommandParam2.Items)
                                                            if (port.Number == port_out)
                                                            {
                                                                SecondCommandParam2.SelectedItem = port;
                                                                break;
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (Camera_Control.Enums.Actions action in Enum.GetValues(typeof(Camera_Control.Enums.Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

                                                if (action.ToString() == jskNode.Elements().ElementAt(1).Value)
                                                {
                                                    SecondCommand.SelectedItem = attributes[0].Name;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (index == 2)
                                    {
                                        // The key has at least three action elements, so the third
                                        // row is shown.
                                        ThirdCommandGrid.Visibility = Visibility.Visible;

                                        if (jskNode.Elements().ElementAt(2).Value == "SELECT_ROOM" ||
                                            jskNode.Elements().ElementAt(2).Value == "SELECT_CAMERA" ||
                                            jskNode.Elements().ElementAt(2).Value == "SELECT_KVM" ||
                                            jskNode.Elements().ElementAt(2).Value == "KVM_IN_OUT" ||
                                            jskNode.Elements().ElementAt(2).Value == "SELECT_VIDEO_MIXER" ||
                                            jskNode.Elements().ElementAt(2).Value == "SELECT_BQ_CONTACT")
                                        {
                                            foreach (Camera_Control.Enums.Actions action in Enum.GetValues(typeof(Camera_Control.Enums.Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

                                                if (action.ToString() == jskNode.Elements().ElementAt(2).Value)
                                                {
                                                    // ThirdCommand_SelectionChanged fills
                                                    // ThirdCommandParam here. Its camera list is limited
                                                    // to row 1's room when row 1 is SELECT ROOM with a
                                                    // room chosen, otherwise to row 2's room under the
                                                    // same condition.
                                                    ThirdCommand.SelectedItem = attributes[0].Name;

                                                    if (jskNode.Elements().ElementAt(2).Value == "SELECT_ROOM")
                                                    {
                                                        foreach (Room room in ThirdCommandParam.Items)
                                                            if (room.Id == int.Parse(jskNode.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = room;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(2).Value == "SELECT_CAMERA")
                                                    {
                                                        foreach (Camera_Control_Common.Camera camera in ThirdCommandParam.Items)
                                                            if (camera.Id == int.Parse(jskNode.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = camera;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(2).Value == "SELECT_KVM")
                                                    {
                                                        foreach (Kvm kvm in ThirdCommandParam.Items)
                                                            if (kvm.Id == int.Parse(jskNode.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = kvm;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(2).Value == "SELECT_VIDEO_MIXER")
                                                    {
                                                        foreach (VideoMixer videoMixer in ThirdCommandParam.Items)
                                                            if (videoMixer.Id == int.Parse(jskNode.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = videoMixer;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(2).Value == "SELECT_BQ_CONTACT")
                                                    {
                                                        foreach (BQContact bqContact in ThirdCommandParam.Items)
                                                            if (bqContact.Id == int.Parse(jskNode.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = bqContact;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(2).Value == "KVM_IN_OUT")
                                                    {
                                                        // The third row's param is split into input and
                                                        // output port numbers the same way, and each is then
                                                        // searched in its own box.
                                                        int port_in = int.Parse(jskNode.Elements().ElementAt(2).Attribute("param").Value.Split(',')[0]);
                                                        int port_out = int.Parse(jskNode.Elements().ElementAt(2).Attribute("param").Value.Split(',')[1]);

                                                        foreach (Port port in ThirdCommandParam.Items)
                                                            if (port.Number == port_in)
                                                            {
                                                                ThirdCommandParam.SelectedItem = port;
                                                                break;
                                                            }

                                                        foreach (Port port in ThirdCommandParam2.Items)
                                                            if (port.Number == port_out)
                                                            {
                                                                ThirdCommandParam2.SelectedItem = port;
                                                                break;
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (Camera_Control.Enums.Actions action in Enum.GetValues(typeof(Camera_Control.Enums.Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

                                                if (action.ToString() == jskNode.Elements().ElementAt(2).Value)
                                                {
                                                    ThirdCommand.SelectedItem = attributes[0].Name;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (index == 3)
                                    {
                                        // The key has four action elements, so the fourth row is
                                        // shown.
                                        FourthCommandGrid.Visibility = Visibility.Visible;

                                        if (jskNode.Elements().ElementAt(3).Value == "SELECT_ROOM" ||
                                            jskNode.Elements().ElementAt(3).Value == "SELECT_CAMERA" ||
                                            jskNode.Elements().ElementAt(3).Value == "SELECT_KVM" ||
                                            jskNode.Elements().ElementAt(3).Value == "KVM_IN_OUT" ||
                                            jskNode.Elements().ElementAt(3).Value == "SELECT_VIDEO_MIXER" ||
                                            jskNode.Elements().ElementAt(3).Value == "SELECT_BQ_CONTACT")
                                        {
                                            foreach (Camera_Control.Enums.Actions action in Enum.GetValues(typeof(Camera_Control.Enums.Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

                                                if (action.ToString() == jskNode.Elements().ElementAt(3).Value)
                                                {
                                                    // FourthCommand_SelectionChanged fills
                                                    // FourthCommandParam here. Its camera list may be
                                                    // limited by a room chosen in row 1, 2 or 3, checked
                                                    // in that order.
                                                    FourthCommand.SelectedItem = attributes[0].Name;

                                                    if (jskNode.Elements().ElementAt(3).Value == "SELECT_ROOM")
                                                    {
                                                        foreach (Room room in FourthCommandParam.Items)
                                                            if (room.Id == int.Parse(jskNode.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = room;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(3).Value == "SELECT_CAMERA")
                                                    {
                                                        foreach (Camera_Control_Common.Camera camera in FourthCommandParam.Items)
                                                            if (camera.Id == int.Parse(jskNode.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = camera;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(3).Value == "SELECT_KVM")
                                                    {
                                                        foreach (Kvm kvm in FourthCommandParam.Items)
                                                            if (kvm.Id == int.Parse(jskNode.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = kvm;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(3).Value == "SELECT_VIDEO_MIXER")
                                                    {
                                                        foreach (VideoMixer videoMixer in FourthCommandParam.Items)
                                                            if (videoMixer.Id == int.Parse(jskNode.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = videoMixer;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(3).Value == "SELECT_BQ_CONTACT")
                                                    {
                                                        foreach (BQContact bqContact in FourthCommandParam.Items)
                                                            if (bqContact.Id == int.Parse(jskNode.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = bqContact;
                                                                break;
                                                            }
                                                    }
                                                    else if (jskNode.Elements().ElementAt(3).Value == "KVM_IN_OUT")
                                                    {
                                                        // The fourth row's "in,out" param is parsed here.
                                                        // Both parts must be integers, or int.Parse throws.
                                                        int port_in = int.Parse(jskNode.Elements().ElementAt(3).Attribute("param").Value.Split(',')[0]);
                                                        int port_out = int.Parse(jskNode.Elements().ElementAt(3).Attribute("param").Value.Split(',')[1]);

                                                        foreach (Port port in FourthCommandParam.Items)
                                                            if (port.Number == port_in)
                                                            {
                                                                FourthCommandParam.SelectedItem = port;
                                                                break;
                                                            }

                                                        foreach (Port port in FourthCommandParam2.Items)
                                                            if (port.Number == port_out)
                                                            {
                                                                FourthCommandParam2.SelectedItem = port;
                                                                break;
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (Camera_Control.Enums.Actions action in Enum.GetValues(typeof(Camera_Control.Enums.Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

                                                if (action.ToString() == jskNode.Elements().ElementAt(3).Value)
                                                {
                                                    FourthCommand.SelectedItem = attributes[0].Name;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Stops after the first key element with this number, so a
                                // duplicate key element is never read.
                                break;
                            }
                        }

                        // Stops after the first matching joystick. If no joystick or key matches,
                        // the rows stay in their reset state: empty, with rows 2 to 4 hidden.
                        break;
                    }
                }

                log.Info("Finished reading actions associated to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ").");
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }
        /// <summary>
        /// Event called when cancel button is clicked. Close the window.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only OK and Clear write to the file, so closing here leaves the file exactly as it
            // was when the window opened.
            log.Info("User closed the window without saving. The joystick key's actions won't be saved.");

            Close();
        }
        /// <summary>
        /// Event called when clear input button is clicked. Clear the button assignation.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            // Clearing acts on the file immediately once confirmed, independent of what is shown
            // in the rows.
            log.Info("User pressed the button to clear actions of key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ").");

            if (MessageBox.Show(resourceManager.GetString("StrClearKeyAssignation"), resourceManager.GetString("StrClearKeyAssignationTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                log.Info("User choose to clear the actions.");

                if (File.Exists(App.settings_file_path))
                {
                    // The document is loaded fresh, so removals apply to the file's current
                    // content, not to what the window read at start.
                    XDocument doc = XDocument.Load(App.settings_file_path);

                    // Loop through joysticks.
                    foreach (XElement jsNode in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                    {
                        if (int.Parse(jsNode.Attribute("id").Value) == joystick.Id)
                        {
                            // Records whether any element was removed, so the file is written only
                            // when something changed.
                            bool buttonFound = false;

                            // Loop through buttons.
                            foreach (XElement jskNode in jsNode.Element("JoystickKeyAssignment").Elements())
                            {
                                // Only the first element with this number is removed, because of
                                // the break that follows.
                                if (int.Parse(jskNode.Attribute("number").Value) == buttonNumber)
                                {
                                    jskNode.Remove();
                                    buttonFound = true;
                                    break;
                                }
                            }

                            // Layout 1 also clears the key numbered buttonNumber + 8. For example,
                            // clearing key 2 also removes key 10, and a save follows if either key
                            // existed.
                            if (joystick.ButtonsLayoutId == 1)
                            {
                                foreach(XElement jskNode in jsNode.Element("JoystickKeyAssignment").Elements())
                                {
                                    // The sum is recomputed on each pass but never changes. Only
                                    // the first element carrying that number is removed.
                                    int buttonNumberSecondCamera = buttonNumber + 8;

                                    if (int.Parse(jskNode.Attribute("number").Value) == buttonNumberSecondCamera)
                                    {
                                        jskNode.Remove();
                                        buttonFound = true;
                                        break;
                                    }
                                }
                            }

                            // Saving and then rereading resets all rows to empty, since the key's
                            // element no longer exists in the file.
                            if (buttonFound)
                            {
                                // Save XML.
                                doc.Save(App.settings_file_path);
                                log.Info("User cleared actions of key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ").");
                                ReadKeysActions();
                            }

                            break;
                        }
                    }

                    // The window closes after a confirmed clear whether or not any element was
                    // found. If no joystick matches, it also closes without saving.
                    Close();
                }
                else
                {
                    log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                }
            }
            else
            {
                // Declining leaves both the file and the rows untouched, and the window stays
                // open.
                log.Info("User choose not to clear the actions.");
            }
        }
        /// <summary>
        /// Event called when OK button is clicked. Save the button actions to the XML file.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Tracks whether an element for this key already exists. The same flag is reused,
            // after a reset, for the second key in layout 1.
            bool buttonFound = false;

            if (File.Exists(App.settings_file_path))
            {
                // Loaded fresh, so changes made to the file since the window opened are kept and
                // only this key's element is rewritten.
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Loop through joysticks.
                foreach (XElement jsNode in doc.Element("cameracontrolsettings").Element("joystickSettings").Elements())
                {
                    if (int.Parse(jsNode.Attribute("id").Value) == joystick.Id)
                    {
                        // Loop through buttons.
                        foreach (XElement jskNode in jsNode.Element("JoystickKeyAssignment").Elements())
                        {
                            // Once buttonFound is set, later elements with the same number are
                            // skipped, so only the first one is rebuilt.
                            if (!buttonFound && int.Parse(jskNode.Attribute("number").Value) == buttonNumber)
                            {
                                buttonFound = true;
                                // RemoveNodes drops the key's old child actions but keeps its
                                // attributes, such as number and tag, so the rebuilt actions
                                // replace the old ones in place.
                                jskNode.RemoveNodes();
                                // AddKeyAction appends the rows' actions to jskNode. If it returns
                                // null, the old actions are already gone from this in-memory
                                // document, but nothing is saved, so the file keeps them.
                                XElement addedKey = AddKeyAction(jskNode);

                                if (addedKey != null)
                                {
                                    // Save XML.
                                    doc.Save(App.settings_file_path);
                                    log.Info("User edited an action associated to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ").");

                                    // The window closes only after a successful save. After a
                                    // validation failure it stays open so the user can correct the
                                    // rows.
                                    Close();
                                }

                                break;
                            }
                        }

                        // No element exists yet for this key. A new JoystickKey with a number
                        // attribute is built, and it is attached to the document only if
                        // AddKeyAction succeeds, so a failed check leaves the document unchanged.
                        if (!buttonFound)
                        {
                            XElement newJoystickKey = new XElement("JoystickKey");

                            newJoystickKey.Add(new XAttribute("number", buttonNumber));

                            XElement addedKey = AddKeyAction(newJoystickKey);

                            if (addedKey != null)
                            {
                                // Appended at the end of JoystickKeyAssignment, so key elements
                                // are kept in the order they were first saved, not sorted by
                                // number.
                                jsNode.Element("JoystickKeyAssignment").Add(addedKey);

                                // Save XML.
                                doc.Save(App.settings_file_path);
                                log.Info("User assigned a new action to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ").");

                                Close();
                            }
                        }

                        // Layout 1 writes the same actions to a second key, buttonNumber + 8.
                        // AddKeyAction runs again from the same row selections, so a validation
                        // failure shows its message a second time.
                        if(joystick.ButtonsLayoutId == 1)
                        {
                            int buttonNumberSecondCamera = buttonNumber + 8;

                            // Reset so that the search for the second key starts fresh,
                            // independent of whether the first key existed.
                            buttonFound = false;

                            // Loop through buttons.
                            foreach (XElement jskNode in jsNode.Element("JoystickKeyAssignment").Elements())
                            {
                                // The same find-or-create logic as above, applied to
                                // buttonNumberSecondCamera. For example, editing key 3 also writes
                                // key 11.
                                if (!buttonFound && int.Parse(jskNode.Attribute("number").Value) == buttonNumberSecondCamera)
                                {
                                    buttonFound = true;
                                    jskNode.RemoveNodes();
                                    XElement addedKey = AddKeyAction(jskNode);

                                    if (addedKey != null)
                                    {
                                        // Save XML.
                                        doc.Save(App.settings_file_path);
                                        log.Info("User edited an action associated to key n° " + buttonNumberSecondCamera + " of joystick (ID: " + joystick.Id + ").");

                                        Close();
                                    }

                                    break;
                                }
                            }

                            // Creates the second key's element when none exists, with the same
                            // save-only-on-success rule.
                            if (!buttonFound)
                            {
                                XElement newJoystickKey = new XElement("JoystickKey");

                                newJoystickKey.Add(new XAttribute("number", buttonNumberSecondCamera));

                                XElement addedKey = AddKeyAction(newJoystickKey);

                                if (addedKey != null)
                                {
                                    jsNode.Element("JoystickKeyAssignment").Add(addedKey);

                                    // Save XML.
                                    doc.Save(App.settings_file_path);
                                    log.Info("User assigned a new action to key n° " + buttonNumberSecondCamera + " of joystick (ID: " + joystick.Id + ").");

                                    Close();
                                }
                            }
                        }

                        // Only the first joystick element whose id matches is updated. If none
                        // matches, nothing is saved and the window stays open.
                        break;
                    }
                }
            }
            else
            {
                // The file is checked before any edit, so a missing file throws without showing
                // any validation message.
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }
        /// <summary>
        /// Add action to a key.
        /// </summary>
        /// <param name="key">XElement to which you want to add actions.</param>
        /// <returns>The key with its actions, null if the first action is missing or an action is incomplete.</returns>
        private XElement AddKeyAction(XElement key)
        {
            // A missing tag attribute is added empty. An existing tag is kept, because RemoveNodes
            // in the caller does not remove attributes.
            if (key.Attribute("tag") == null)
                key.Add(new XAttribute("tag", ""));

            // The first row is required. Rows 2 to 4 are optional and are written only when their
            // action box has a selection.
            if (FirstCommand.SelectedItem == null)
            {
                log.Warn("User tried to assign actions to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ") without selecting a valid action.");
                MessageBox.Show(resourceManager.GetString("StrAssignationActionNotSelected"), resourceManager.GetString("StrAssignationActionNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }

            // KVM IN/OUT is taken here only when both ports are chosen. With a port missing, it
            // fails the next test and is excluded by the third, so it reaches the final else,
            // which shows the room-or-camera message and returns null.
            if (FirstCommand.SelectedItem.ToString() == "KVM IN/OUT" && FirstCommandParam.SelectedItem != null && FirstCommandParam2.SelectedItem != null)
            {
                Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                XElement jskCommand = null;

                // The loop has no break, so the last member whose display name matches is used.
                // KVM IN/OUT actions are written as a CampadAction element, and the other actions
                // as JoystickAction, both with the enum member name as text.
                foreach (Camera_Control.Enums.Actions action in list)
                    if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == FirstCommand.SelectedItem.ToString())
                        jskCommand = new XElement("CampadAction", action);
                // Written as "in,out" from the two Port numbers. For example, input 1002 and
                // output 3001 give param "1002,3001", which ReadKeysActions splits back apart.
                jskCommand.Add(new XAttribute("param", ((Port)FirstCommandParam.SelectedItem).Number + "," + ((Port)FirstCommandParam2.SelectedItem).Number));
                // Each row appends one child in row order, so the element's position is the row
                // index that ReadKeysActions uses when reloading.
                key.Add(jskCommand);
            }
            else if (FirstCommand.SelectedItem.ToString() == "SELECT ROOM" ||
                     FirstCommand.SelectedItem.ToString() == "SELECT CAMERA" ||
                     FirstCommand.SelectedItem.ToString() == "SELECT KVM" ||
                     FirstCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER" ||
                     FirstCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
            {
                // These five actions need a chosen parameter. Without one, the user is warned and
                // nothing is returned.
                if (FirstCommandParam.SelectedItem != null)
                {
                    Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement jskAction = null;

                    foreach (Camera_Control.Enums.Actions action in list)
                        if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == FirstCommand.SelectedItem.ToString())
                            jskAction = new XElement("JoystickAction", action);

                    // The param attribute holds the Id of the chosen object. For example, a room
                    // with Id 4 gives param "4", which ReadKeysActions later matches against
                    // Room.Id.
                    if (FirstCommand.SelectedItem.ToString() == "SELECT ROOM")
                        jskAction.Add(new XAttribute("param", ((Room)FirstCommandParam.SelectedItem).Id));
                    else if (FirstCommand.SelectedItem.ToString() == "SELECT CAMERA")
                        jskAction.Add(new XAttribute("param", ((Camera_Control_Common.Camera)FirstCommandParam.SelectedItem).Id));
                    else if (FirstCommand.SelectedItem.ToString() == "SELECT KVM")
                        jskAction.Add(new XAttribute("param", ((Kvm)FirstCommandParam.SelectedItem).Id));
                    else if (FirstCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                        jskAction.Add(new XAttribute("param", ((VideoMixer)FirstCommandParam.SelectedItem).Id));
                    else if (FirstCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                        jskAction.Add(new XAttribute("param", ((BQContact)FirstCommandParam.SelectedItem).Id));

                    key.Add(jskAction);
                }
                else
                {
                    log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                    MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }
            else if(FirstCommand.SelectedItem.ToString() != "SELECT ROOM" &&
                    FirstCommand.SelectedItem.ToString() != "SELECT CAMERA" &&
                    FirstCommand.SelectedItem.ToString() != "SELECT KVM" &&
                    FirstCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" &&
                    FirstCommand.SelectedItem.ToString() != "KVM IN/OUT" &&
                    FirstCommand.SelectedItem.ToString() != "SELECT BQ CONTACT")
            {
                // Actions without a parameter get a bare JoystickAction element with no param
                // attribute.
                Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                XElement jskCommand = null;

                foreach (Camera_Control.Enums.Actions action in list)
                    if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == FirstCommand.SelectedItem.ToString())
                        jskCommand = new XElement("JoystickAction", action);

                key.Add(jskCommand);
            }
            else
            {
                // Reached only for KVM IN/OUT with one or both ports not chosen, since every other
                // display string was handled by the branches above.
                log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }

            // Only the selection is checked, not whether the row is visible, so any row with an
            // action selected is written.
            if (SecondCommand.SelectedItem != null)
            {
                // A failure in this row returns null after row 1's element has already been
                // appended to key. The caller then skips saving, so the file is not changed.
                if (SecondCommand.SelectedItem.ToString() == "KVM IN/OUT" && SecondCommandParam.SelectedItem != null && SecondCommandParam2.SelectedItem != null)
                {
                    Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement jskCommand = null;

                    foreach (Camera_Control.Enums.Actions action in list)
                        if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == SecondCommand.SelectedItem.ToString())
                            jskCommand = new XElement("CampadAction", action);

                    // Row 2's ports are joined into "in,out" just as for row 1.
                    jskCommand.Add(new XAttribute("param", ((Port)SecondCommandParam.SelectedItem).Number + "," + ((Port)SecondCommandParam2.SelectedItem).Number));
                    key.Add(jskCommand);
                }
                else if (SecondCommand.SelectedItem.ToString() == "SELECT ROOM" ||
                        SecondCommand.SelectedItem.ToString() == "SELECT CAMERA" ||
                        SecondCommand.SelectedItem.ToString() == "SELECT KVM" ||
                        SecondCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER" ||
                        SecondCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                {
                    // Row 2 applies the same rule: a parameterised action without a chosen
                    // parameter aborts the whole save.
                    if (SecondCommandParam.SelectedItem != null)
                    {
                        Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement jskAction = null;

                        foreach (Camera_Control.Enums.Actions action in list)
                            if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == SecondCommand.SelectedItem.ToString())
                                jskAction = new XElement("JoystickAction", action);

                        if (SecondCommand.SelectedItem.ToString() == "SELECT ROOM")
                            jskAction.Add(new XAttribute("param", ((Room)SecondCommandParam.SelectedItem).Id));
                        else if (SecondCommand.SelectedItem.ToString() == "SELECT CAMERA")
                            jskAction.Add(new XAttribute("param", ((Camera_Control_Common.Camera)SecondCommandParam.SelectedItem).Id));
                        else if (SecondCommand.SelectedItem.ToString() == "SELECT KVM")
                            jskAction.Add(new XAttribute("param", ((Kvm)SecondCommandParam.SelectedItem).Id));
                        else if (SecondCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                            jskAction.Add(new XAttribute("param", ((VideoMixer)SecondCommandParam.SelectedItem).Id));
                        else if (SecondCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                            jskAction.Add(new XAttribute("param", ((BQContact)SecondCommandParam.SelectedItem).Id));

                        key.Add(jskAction);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return null;
                    }
                }
                else if (SecondCommand.SelectedItem.ToString() != "SELECT ROOM" && 
                        SecondCommand.SelectedItem.ToString() != "SELECT CAMERA" &&
                        SecondCommand.SelectedItem.ToString() != "SELECT KVM" &&
                        SecondCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" &&
                        SecondCommand.SelectedItem.ToString() != "KVM IN/OUT" &&
                        SecondCommand.SelectedItem.ToString() != "SELECT BQ CONTACT")
                {
                    // Row 2's plain actions are written without a param attribute.
                    Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement jskCommand = null;

                    foreach (Camera_Control.Enums.Actions action in list)
                        if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == SecondCommand.SelectedItem.ToString())
                            jskCommand = new XElement("JoystickAction", action);

                    key.Add(jskCommand);
                }
                else
                {
                    log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                    MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }

            // Row 3 follows the same three cases, and it is appended after rows 1 and 2.
            if (ThirdCommand.SelectedItem != null)
            {
                if (ThirdCommand.SelectedItem.ToString() == "KVM IN/OUT" && ThirdCommandParam.SelectedItem != null && ThirdCommandParam2.SelectedItem != null)
                {
                    Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement jskCommand = null;

                    foreach (Camera_Control.Enums.Actions action in list)
                        if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == ThirdCommand.SelectedItem.ToString())
                            jskCommand = new XElement("CampadAction", action);

                    jskCommand.Add(new XAttribute("param", ((Port)ThirdCommandParam.SelectedItem).Number + "," + ((Port)ThirdCommandParam2.SelectedItem).Number));
                    key.Add(jskCommand);
                }
                else if (ThirdCommand.SelectedItem.ToString() == "SELECT ROOM" ||
                        ThirdCommand.SelectedItem.ToString() == "SELECT CAMERA" ||
                        ThirdCommand.SelectedItem.ToString() == "SELECT KVM" ||
                        ThirdCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER" ||
                        ThirdCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                {
                    if (ThirdCommandParam.SelectedItem != null)
                    {
                        Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement jskAction = null;

                        foreach (Camera_Control.Enums.Actions action in list)
                            if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == ThirdCommand.SelectedItem.ToString())
                                jskAction = new XElement("JoystickAction", action);

                        if (ThirdCommand.SelectedItem.ToString() == "SELECT ROOM")
                            jskAction.Add(new XAttribute("param", ((Room)ThirdCommandParam.SelectedItem).Id));
                        else if (ThirdCommand.SelectedItem.ToString() == "SELECT CAMERA")
                            jskAction.Add(new XAttribute("param", ((Camera_Control_Common.Camera)ThirdCommandParam.SelectedItem).Id));
                        else if (ThirdCommand.SelectedItem.ToString() == "SELECT KVM")
                            jskAction.Add(new XAttribute("param", ((Kvm)ThirdCommandParam.SelectedItem).Id));
                        else if (ThirdCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                            jskAction.Add(new XAttribute("param", ((VideoMixer)ThirdCommandParam.SelectedItem).Id));
                        else if (ThirdCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                            jskAction.Add(new XAttribute("param", ((BQContact)ThirdCommandParam.SelectedItem).Id));

                        key.Add(jskAction);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return null;
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString() != "SELECT ROOM" &&
                        ThirdCommand.SelectedItem.ToString() != "SELECT CAMERA" &&
                        ThirdCommand.SelectedItem.ToString() != "SELECT KVM" &&
                        ThirdCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" &&
                        ThirdCommand.SelectedItem.ToString() != "KVM IN/OUT" &&
                        ThirdCommand.SelectedItem.ToString() != "SELECT BQ CONTACT")
                {
                    Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement jskCommand = null;

                    foreach (Camera_Control.Enums.Actions action in list)
                        if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == ThirdCommand.SelectedItem.ToString())
                            jskCommand = new XElement("JoystickAction", action);

                    key.Add(jskCommand);
                }
                else
                {
                    log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                    MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }

            // Row 4 is the last one written. The key element then holds between one and four
            // action children.
            if (FourthCommand.SelectedItem != null)
            {
                if (FourthCommand.SelectedItem.ToString() == "KVM IN/OUT" && FourthCommandParam.SelectedItem != null && FourthCommandParam2.SelectedItem != null)
                {
                    Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement jskCommand = null;

                    foreach (Camera_Control.Enums.Actions action in list)
                        if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == FourthCommand.SelectedItem.ToString())
                            jskCommand = new XElement("CampadAction", action);

                    jskCommand.Add(new XAttribute("param", ((Port)FourthCommandParam.SelectedItem).Number + "," + ((Port)FourthCommandParam2.SelectedItem).Number));
                    key.Add(jskCommand);
                }
                else if (FourthCommand.SelectedItem.ToString() == "SELECT ROOM" ||
                        FourthCommand.SelectedItem.ToString() == "SELECT CAMERA" ||
                        FourthCommand.SelectedItem.ToString() == "SELECT KVM" ||
                        FourthCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER" ||
                        FourthCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                {
                    if (FourthCommandParam.SelectedItem != null)
                    {
                        Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement jskAction = null;

                        foreach (Camera_Control.Enums.Actions action in list)
                            if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == FourthCommand.SelectedItem.ToString())
                                jskAction = new XElement("JoystickAction", action);

                        if (FourthCommand.SelectedItem.ToString() == "SELECT ROOM")
                            jskAction.Add(new XAttribute("param", ((Room)FourthCommandParam.SelectedItem).Id));
                        else if (FourthCommand.SelectedItem.ToString() == "SELECT CAMERA")
                            jskAction.Add(new XAttribute("param", ((Camera_Control_Common.Camera)FourthCommandParam.SelectedItem).Id));
                        else if (FourthCommand.SelectedItem.ToString() == "SELECT KVM")
                            jskAction.Add(new XAttribute("param", ((Kvm)FourthCommandParam.SelectedItem).Id));
                        else if (FourthCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                            jskAction.Add(new XAttribute("param", ((VideoMixer)FourthCommandParam.SelectedItem).Id));
                        else if (FourthCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                            jskAction.Add(new XAttribute("param", ((BQContact)FourthCommandParam.SelectedItem).Id));

                        key.Add(jskAction);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return null;
                    }
                }
                else if (FourthCommand.SelectedItem.ToString() != "SELECT ROOM" &&
                        FourthCommand.SelectedItem.ToString() != "SELECT CAMERA" &&
                        FourthCommand.SelectedItem.ToString() != "SELECT KVM" &&
                        FourthCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" &&
                        FourthCommand.SelectedItem.ToString() != "KVM IN/OUT" &&
                        FourthCommand.SelectedItem.ToString() != "SELECT BQ CONTACT")
                {
                    Actions[] list = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement jskCommand = null;

                    foreach (Camera_Control.Enums.Actions action in list)
                        if ((action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[])[0].Name == FourthCommand.SelectedItem.ToString())
                            jskCommand = new XElement("JoystickAction", action);

                    key.Add(jskCommand);
                }
                else
                {
                    log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber + " of joystick (ID: " + joystick.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                    MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            }

            // Returns the same element passed in, now holding the new actions. The caller only
            // needs it to differ from null.
            return key;
        }
        /// <summary>
        /// Event called when the second command add button is clicked. It will reveal the line.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void ButtonAddSecondCommand_Click(object sender, RoutedEventArgs e)
        {
            // Only shows the row. Any selections it still holds stay as they were and are saved on
            // OK.
            SecondCommandGrid.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Event called when the third command add button is clicked. It will reveal the line.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void ButtonAddThirdCommand_Click(object sender, RoutedEventArgs e)
        {
            ThirdCommandGrid.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Event called when the fourth command add button is clicked. It will reveal the line.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void ButtonAddFourthCommand_Click(object sender, RoutedEventArgs e)
        {
            FourthCommandGrid.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Event called when first command's selection is changed. It will review the parameter combo box.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void FirstCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing and collapsing first means a change of action drops any earlier parameter
            // choice. The branch chosen below then rebuilds only what the new action needs.
            FirstCommandParam.Items.Clear();

            // The default margin lets the action box span the whole row. The branches below narrow
            // it to make room for one or two parameter boxes.
            FirstCommand.Margin = new Thickness(10, 10, 10, 0);
            FirstCommandParam.Visibility = Visibility.Collapsed;
            FirstCommandParam2.Visibility = Visibility.Collapsed;

            if (FirstCommand.SelectedItem != null)
            {
                if (FirstCommand.SelectedItem.ToString() == "SELECT ROOM")
                {
                    // Splits the row in two: the action box keeps the left part (right margin 220)
                    // and the parameter box starts 220 from the left.
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through rooms.
                        foreach (XElement roomNode in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            // Each child of roomSettings becomes one Room built from its whole XML
                            // node.
                            Room newRoom = new Room(roomNode);
                            FirstCommandParam.Items.Add(newRoom);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString() == "SELECT CAMERA")
                {
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through cameras.
                        foreach (XElement cameraNode in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            // Row 1 lists every camera in cameraSettings, since no earlier row can
                            // restrict it.
                            Camera_Control_Common.Camera newCamera = new Camera_Control_Common.Camera(cameraNode);
                            FirstCommandParam.Items.Add(newCamera);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString() == "SELECT KVM")
                {
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through kvms.
                        foreach (XElement kvmNode in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            // Each KVM is built from its id attribute and six child elements.
                            // KVMNumber is parsed as a long, and a missing element or non-numeric
                            // text throws.
                            Kvm newKvm = new Kvm(int.Parse(kvmNode.Attribute("id").Value), long.Parse(kvmNode.Element("KVMNumber").Value), kvmNode.Element("KVMName").Value, kvmNode.Element("KVMDescription").Value, kvmNode.Element("KVMIPAddress").Value, int.Parse(kvmNode.Element("KVMPortsIn").Value), int.Parse(kvmNode.Element("KVMPortsOut").Value));
                            FirstCommandParam.Items.Add(newKvm);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                {
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through video mixers.
                        foreach (XElement node in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                        {
                            // Each video mixer is built from its id attribute and child elements.
                            // VideoMixerNumber is parsed as a long and VideoMixerPort as an int.
                            VideoMixer newVideoMixer = new VideoMixer(int.Parse(node.Attribute("id").Value), long.Parse(node.Element("VideoMixerNumber").Value), node.Element("VideoMixerName").Value, node.Element("VideoMixerDescription").Value, node.Element("VideoMixerIPAddress").Value, int.Parse(node.Element("VideoMixerPort").Value));
                            FirstCommandParam.Items.Add(newVideoMixer);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                {
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through BQ contacts.
                        foreach (XElement node in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                        {
                            // Each BQ contact is built from its id attribute and child elements,
                            // with BQContactNumber parsed as a long.
                            BQContact newBQContact = new BQContact(int.Parse(node.Attribute("id").Value), long.Parse(node.Element("BQContactNumber").Value), node.Element("BQContactName").Value, node.Element("BQContactDescription").Value, node.Element("BQContactIPAddress").Value);
                            FirstCommandParam.Items.Add(newBQContact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString() == "KVM IN/OUT")
                {
                    // Splits the row in three, with the action box, the input box and the output
                    // box side by side.
                    FirstCommand.Margin = new Thickness(10, 10, 275, 0);
                    FirstCommandParam.Margin = new Thickness(150, 10, 145, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;
                    FirstCommandParam2.Visibility = Visibility.Visible;

                    // Param2 is not cleared at the top of this handler, so clearing it here keeps
                    // repeated selections of KVM IN/OUT from stacking ports.
                    FirstCommandParam.Items.Clear();
                    FirstCommandParam2.Items.Clear();

                    // The same Port instances from the static lists appear in every row's boxes.
                    // ReadKeysActions matches them by Number, not by reference.
                    foreach (Port port in kvm_ins)
                        FirstCommandParam.Items.Add(port);

                    foreach (Port port in kvm_outs)
                        FirstCommandParam2.Items.Add(port);
                }
                else
                {
                    FirstCommand.Margin = new Thickness(10, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Collapsed;
                    FirstCommandParam2.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Event called when second command's selection is changed. It will review the parameter combo box.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void SecondCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The same rebuild as FirstCommand_SelectionChanged, plus one difference: a SELECT
            // CAMERA list can be limited by row 1's chosen room.
            SecondCommandParam.Items.Clear();

            SecondCommand.Margin = new Thickness(10, 10, 10, 0);
            SecondCommandParam.Visibility = Visibility.Collapsed;
            SecondCommandParam2.Visibility = Visibility.Collapsed;

            if (SecondCommand.SelectedItem != null)
            {
                if (SecondCommand.SelectedItem.ToString() == "SELECT ROOM")
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through rooms.
                        foreach (XElement roomNode in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            Room newRoom = new Room(roomNode);
                            SecondCommandParam.Items.Add(newRoom);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString() == "SELECT CAMERA")
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    // If row 1 is SELECT ROOM with a room chosen, only that room's camera ids are
                    // listed, and the return skips the full camera list. The check is made only
                    // when row 2's action changes, so a later change in row 1 does not refresh
                    // this list.
                    if (FirstCommand.SelectedItem?.ToString() == "SELECT ROOM" && FirstCommandParam.SelectedItem != null)
                    {
                        foreach(int camera_id in ((Room)FirstCommandParam.SelectedItem).Cameras)
                        {
                            // ReadCamerasInformation loads the settings file once for each id. An
                            // id with no entry in cameraSettings returns null.
                            SecondCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }
                        
                        return;
                    }

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through cameras.
                        foreach (XElement cameraNode in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            Camera_Control_Common.Camera newCamera = new Camera_Control_Common.Camera(cameraNode);
                            SecondCommandParam.Items.Add(newCamera);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString() == "SELECT KVM")
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through kvms.
                        foreach (XElement kvmNode in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            Kvm newKvm = new Kvm(int.Parse(kvmNode.Attribute("id").Value), long.Parse(kvmNode.Element("KVMNumber").Value), kvmNode.Element("KVMName").Value, kvmNode.Element("KVMDescription").Value, kvmNode.Element("KVMIPAddress").Value, int.Parse(kvmNode.Element("KVMPortsIn").Value), int.Parse(kvmNode.Element("KVMPortsOut").Value));
                            SecondCommandParam.Items.Add(newKvm);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through video mixers.
                        foreach (XElement node in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                        {
                            VideoMixer newVideoMixer = new VideoMixer(int.Parse(node.Attribute("id").Value), long.Parse(node.Element("VideoMixerNumber").Value), node.Element("VideoMixerName").Value, node.Element("VideoMixerDescription").Value, node.Element("VideoMixerIPAddress").Value, int.Parse(node.Element("VideoMixerPort").Value));
                            SecondCommandParam.Items.Add(newVideoMixer);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through BQ contacts.
                        foreach (XElement node in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                        {
                            BQContact newBQContact = new BQContact(int.Parse(node.Attribute("id").Value), long.Parse(node.Element("BQContactNumber").Value), node.Element("BQContactName").Value, node.Element("BQContactDescription").Value, node.Element("BQContactIPAddress").Value);
                            SecondCommandParam.Items.Add(newBQContact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if(SecondCommand.SelectedItem.ToString() == "KVM IN/OUT")
                {
                    // The same three-way layout as row 1's KVM IN/OUT, filled from the shared port
                    // lists.
                    SecondCommand.Margin = new Thickness(10, 10, 275, 0);
                    SecondCommandParam.Margin = new Thickness(150, 10, 145, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;
                    SecondCommandParam2.Visibility = Visibility.Visible;

                    SecondCommandParam.Items.Clear();
                    SecondCommandParam2.Items.Clear();

                    foreach (Port port in kvm_ins)
                        SecondCommandParam.Items.Add(port);

                    foreach (Port port in kvm_outs)
                        SecondCommandParam2.Items.Add(port);
                }
                else
                {
                    SecondCommand.Margin = new Thickness(10, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Collapsed;
                    SecondCommandParam2.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Read camera with provided id.
        /// </summary>
        /// <param name="cameraId">Id of the camera you want the information.</param>
        /// <returns>Camera if found, null if not.</returns>
        private Camera_Control_Common.Camera ReadCamerasInformation(int cameraId)
        {
            // Scans cameraSettings for the first element whose id attribute equals cameraId. It
            // returns null when none matches and throws if the file is missing.
            log.Info("Started reading information for a camera (ID: " + cameraId + ").");

            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                Camera_Control_Common.Camera camera = null;

                foreach (XElement cameraNode in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                    if (int.Parse(cameraNode.Attribute("id").Value) == cameraId)
                    {
                        camera = new Camera_Control_Common.Camera(cameraNode);
                        break;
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
        /// Event called when third command's selection is changed. It will review the parameter combo box.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void ThirdCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Row 3 repeats the same rebuild. Its SELECT CAMERA list checks rows 1 and 2 for a
            // chosen room.
            ThirdCommandParam.Items.Clear();

            ThirdCommand.Margin = new Thickness(10, 10, 10, 0);
            ThirdCommandParam.Visibility = Visibility.Collapsed;
            ThirdCommandParam2.Visibility = Visibility.Collapsed;

            if (ThirdCommand.SelectedItem != null)
            {
                if (ThirdCommand.SelectedItem.ToString() == "SELECT ROOM")
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through rooms.
                        foreach (XElement roomNode in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            Room newRoom = new Room(roomNode);
                            ThirdCommandParam.Items.Add(newRoom);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString() == "SELECT CAMERA")
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    // Row 1 is checked before row 2, so when both rows select a room, row 1's room
                    // decides which cameras are listed.
                    if (FirstCommand.SelectedItem?.ToString() == "SELECT ROOM" && FirstCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)FirstCommandParam.SelectedItem).Cameras)
                        {
                            ThirdCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }

                        return;
                    }
                    else if (SecondCommand.SelectedItem?.ToString() == "SELECT ROOM" && SecondCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)SecondCommandParam.SelectedItem).Cameras)
                        {
                            ThirdCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }

                        return;
                    }

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through cameras.
                        foreach (XElement cameraNode in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            Camera_Control_Common.Camera newCamera = new Camera_Control_Common.Camera(cameraNode);
                            ThirdCommandParam.Items.Add(newCamera);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString() == "SELECT KVM")
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through kvms.
                        foreach (XElement kvmNode in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            Kvm newKvm = new Kvm(int.Parse(kvmNode.Attribute("id").Value), long.Parse(kvmNode.Element("KVMNumber").Value), kvmNode.Element("KVMName").Value, kvmNode.Element("KVMDescription").Value, kvmNode.Element("KVMIPAddress").Value, int.Parse(kvmNode.Element("KVMPortsIn").Value), int.Parse(kvmNode.Element("KVMPortsOut").Value));
                            ThirdCommandParam.Items.Add(newKvm);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through video mixers.
                        foreach (XElement node in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                        {
                            VideoMixer newVideoMixer = new VideoMixer(int.Parse(node.Attribute("id").Value), long.Parse(node.Element("VideoMixerNumber").Value), node.Element("VideoMixerName").Value, node.Element("VideoMixerDescription").Value, node.Element("VideoMixerIPAddress").Value, int.Parse(node.Element("VideoMixerPort").Value));
                            ThirdCommandParam.Items.Add(newVideoMixer);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through BQ contacts.
                        foreach (XElement node in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                        {
                            BQContact newBQContact = new BQContact(int.Parse(node.Attribute("id").Value), long.Parse(node.Element("BQContactNumber").Value), node.Element("BQContactName").Value, node.Element("BQContactDescription").Value, node.Element("BQContactIPAddress").Value);
                            ThirdCommandParam.Items.Add(newBQContact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString() == "KVM IN/OUT")
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 275, 0);
                    ThirdCommandParam.Margin = new Thickness(150, 10, 145, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;
                    ThirdCommandParam2.Visibility = Visibility.Visible;

                    ThirdCommandParam.Items.Clear();
                    ThirdCommandParam2.Items.Clear();

                    foreach (Port port in kvm_ins)
                        ThirdCommandParam.Items.Add(port);

                    foreach (Port port in kvm_outs)
                        ThirdCommandParam2.Items.Add(port);
                }
                else
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Collapsed;
                    ThirdCommandParam2.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Event called when fourth command's selection is changed. It will review the parameter combo box.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event.</param>
        private void FourthCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Row 4 repeats the same rebuild. Its SELECT CAMERA list checks rows 1, 2 and 3 for a
            // chosen room, in that order.
            FourthCommandParam.Items.Clear();

            FourthCommand.Margin = new Thickness(10, 10, 10, 0);
            FourthCommandParam.Visibility = Visibility.Collapsed;
            FourthCommandParam2.Visibility = Visibility.Collapsed;

            if (FourthCommand.SelectedItem != null)
            {
                if (FourthCommand.SelectedItem.ToString() == "SELECT ROOM")
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through rooms.
                        foreach (XElement roomNode in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            Room newRoom = new Room(roomNode);
                            FourthCommandParam.Items.Add(newRoom);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString() == "SELECT CAMERA")
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    // The first earlier row that is SELECT ROOM with a room chosen wins. For
                    // example, rooms chosen in rows 2 and 3 give row 2's cameras.
                    if (FirstCommand.SelectedItem?.ToString() == "SELECT ROOM" && FirstCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)FirstCommandParam.SelectedItem).Cameras)
                        {
                            FourthCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }

                        return;
                    }
                    else if (SecondCommand.SelectedItem?.ToString() == "SELECT ROOM" && SecondCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)SecondCommandParam.SelectedItem).Cameras)
                        {
                            FourthCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }

                        return;
                    }
                    else if (ThirdCommand.SelectedItem?.ToString() == "SELECT ROOM" && ThirdCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)ThirdCommandParam.SelectedItem).Cameras)
                        {
                            FourthCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }

                        return;
                    }

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through cameras.
                        foreach (XElement cameraNode in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            Camera_Control_Common.Camera newCamera = new Camera_Control_Common.Camera(cameraNode);
                            FourthCommandParam.Items.Add(newCamera);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString() == "SELECT KVM")
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through kvms.
                        foreach (XElement kvmNode in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            Kvm newKvm = new Kvm(int.Parse(kvmNode.Attribute("id").Value), long.Parse(kvmNode.Element("KVMNumber").Value), kvmNode.Element("KVMName").Value, kvmNode.Element("KVMDescription").Value, kvmNode.Element("KVMIPAddress").Value, int.Parse(kvmNode.Element("KVMPortsIn").Value), int.Parse(kvmNode.Element("KVMPortsOut").Value));
                            FourthCommandParam.Items.Add(newKvm);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through video mixers.
                        foreach (XElement node in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                        {
                            VideoMixer newVideoMixer = new VideoMixer(int.Parse(node.Attribute("id").Value), long.Parse(node.Element("VideoMixerNumber").Value), node.Element("VideoMixerName").Value, node.Element("VideoMixerDescription").Value, node.Element("VideoMixerIPAddress").Value, int.Parse(node.Element("VideoMixerPort").Value));
                            FourthCommandParam.Items.Add(newVideoMixer);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        XDocument doc = XDocument.Load(App.settings_file_path);

                        // Loop through BQ contacts.
                        foreach (XElement node in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                        {
                            BQContact newBQContact = new BQContact(int.Parse(node.Attribute("id").Value), long.Parse(node.Element("BQContactNumber").Value), node.Element("BQContactName").Value, node.Element("BQContactDescription").Value, node.Element("BQContactIPAddress").Value);
                            FourthCommandParam.Items.Add(newBQContact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString() == "KVM IN/OUT")
                {
                    // The same three-way layout for row 4. Its two parameter boxes are cleared and
                    // refilled from kvm_ins and kvm_outs.
                    FourthCommand.Margin = new Thickness(10, 10, 275, 0);
                    FourthCommandParam.Margin = new Thickness(150, 10, 145, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;
                    FourthCommandParam2.Visibility = Visibility.Visible;

                    FourthCommandParam.Items.Clear();
                    FourthCommandParam2.Items.Clear();

                    foreach (Port port in kvm_ins)
                        FourthCommandParam.Items.Add(port);

                    foreach (Port port in kvm_outs)
                        FourthCommandParam2.Items.Add(port);
                }
                else
                {
                    FourthCommand.Margin = new Thickness(10, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Collapsed;
                    FourthCommandParam2.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
