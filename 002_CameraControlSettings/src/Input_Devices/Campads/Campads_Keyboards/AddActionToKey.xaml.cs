/*
 * Runs a dialog that edits which actions one key of one campad triggers, keeping them in the XML
 * settings file at App.settings_file_path. The constructor reads the KVM port counts, fills four
 * action combo boxes with the display names of the Actions enum, then calls ReadKeysActions to
 * show the key's saved actions. Each slot's SelectionChanged handler fills that slot's parameter
 * combo boxes from the settings file or from the shared port lists. ButtonOk_Click rebuilds the
 * key's CampadKey element through addKeyAction and saves it, and ButtonClear_Click deletes it. The
 * XML stores enum names while the combo boxes hold display names, so every read and write converts
 * between the two.
 */
using Camera_Control.Enums;
using Camera_Control_Common;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;


namespace Camera_Control.Input_Devices.Campads.Campads_Keyboards
{
    /// <summary>
    /// Interaction logic for AddActionToKey.xaml
    /// </summary>
    public partial class AddActionToKey : Window
    {


        /// <summary>
        /// Key number given by the caller; matched against the number attribute of CampadKey
        /// elements, and written into that attribute when a new key entry is created.
        /// </summary>
        private int buttonNumber;
        /// <summary>
        /// Campad being edited; its Id selects the campadSettings child whose id attribute matches,
        /// and its Id and Number appear in the logs and the window title.
        /// </summary>
        private Campad campad;
        /// <summary>
        /// Assigned after InitializeComponent in the constructor; supplies the localized title
        /// pieces, the confirmation text for clearing and the error texts shown by addKeyAction.
        /// </summary>
        private System.Resources.ResourceManager resourceManager;
        /// <summary>
        /// Port choices for the first parameter of a KVM IN/OUT action. The list is static, so
        /// every instance of this window shares it, and each constructor clears and refills it.
        /// </summary>
        private static List<Port> kvm_ins = new List<Port>();
        /// <summary>
        /// Port choices for the second parameter of a KVM IN/OUT action; shared between instances
        /// and rebuilt by each constructor in the same way as kvm_ins.
        /// </summary>
        private static List<Port> kvm_outs = new List<Port>();


        // Create a logger for this class
        private static readonly Logger log = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Builds the window for one key of one campad. When the settings file is absent it throws
        /// FileNotFoundException before InitializeComponent, so no window is built. The order
        /// matters: the port lists must exist before a KVM IN/OUT selection fills its parameter
        /// boxes, and the command combo boxes must hold their display names before ReadKeysActions
        /// selects the saved actions by name.
        /// </summary>
        public AddActionToKey(Campad campad, int buttonNumber)
        {
            log.Info("User started to configure actions for key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ").");

            // Emptied first because the lists are static and would otherwise still hold the ports
            // added by an earlier window.
            kvm_ins.Clear();
            kvm_outs.Clear();
            // Largest port counts over all KVMs; they start at 0, so with no KVM entries both port
            // lists stay empty and a KVM IN/OUT action offers no ports.
            int max_port_in = 0;
            int max_port_out = 0;

            // Each load of the settings file in this class is preceded by File.Exists; when the
            // file is absent the code logs an error and throws FileNotFoundException instead of
            // creating the file.
            if (File.Exists(App.settings_file_path))
            {
                // Each child of kvmSettings is one KVM. A missing section or element gives a
                // NullReferenceException, and int.Parse throws on text that is not a whole number,
                // stopping the constructor.
                foreach (XElement xe in XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    // The maximum is kept, not a sum: KVMs with 4 and 8 inputs give max_port_in =
                    // 8, so the list offers 8 input ports whichever KVM they belong to.
                    if (int.Parse(xe.Element("KVMPortsIn").Value) > max_port_in)
                    {
                        max_port_in = int.Parse(xe.Element("KVMPortsIn").Value);
                    }
                    if (int.Parse(xe.Element("KVMPortsOut").Value) > max_port_out)
                    {
                        max_port_out = int.Parse(xe.Element("KVMPortsOut").Value);
                    }
                }
                log.Info("Finished reading information about kvm's number of in and out ports");
            }
            else
            {
                log.Error("Settings file not found while trying to read kvm information. It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            // Input ports are numbered from 1001: max_port_in = 3 gives ports 1001, 1002 and 1003.
            // These numbers, not positions in the list, are what a KVM_IN_OUT param stores and
            // what ReadKeysActions matches.
            for(int i=1001; i <= 1000 + max_port_in; i++)
            {
                kvm_ins.Add(new Port(i));
            }
            // Output ports are numbered from 3001 the same way: max_port_out = 2 gives ports 3001
            // and 3002.
            for (int i = 3001; i <= 3000 + max_port_out; i++)
            {
                kvm_outs.Add(new Port(i));
            }


            // Both fields are set before ReadKeysActions runs below, which uses them to find the
            // saved key for this campad.
            this.buttonNumber = buttonNumber;
            this.campad = campad;

            // Creates the named controls; none of them is touched above this line.
            InitializeComponent();

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // Builds the title from two localized pieces, the key number and the campad's Number
            // (not its Id); key 5 on campad number 2 gives "<StrConfigureKeyNumber1> #5
            // <StrConfigureKeyNumber2> #2".
            title.Content = resourceManager.GetString("StrConfigureKeyNumber1") + " #" + buttonNumber.ToString() + " " + resourceManager.GetString("StrConfigureKeyNumber2") + " #" + campad.Number.ToString();
            // Enum.GetValues returns every Actions value; the combo boxes receive their display
            // names, while the XML stores their enum names.
            Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));

            // Cleared so that each combo box holds only the display names added below, in the
            // order Enum.GetValues returns them.
            FirstCommand.Items.Clear();
            SecondCommand.Items.Clear();
            ThirdCommand.Items.Clear();
            FourthCommand.Items.Clear();

            foreach (Actions action in commands)
            {
                // Reads the DisplayAttribute from the enum field named by the value. attributes[0]
                // is read without a length check, so every Actions value needs this attribute or
                // an IndexOutOfRangeException stops the window. The same Name string goes into all
                // four combo boxes, so their lists are identical and SelectedItem comparisons
                // elsewhere are plain string comparisons.
                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                FirstCommand.Items.Add(attributes[0].Name);
                SecondCommand.Items.Add(attributes[0].Name);
                ThirdCommand.Items.Add(attributes[0].Name);
                FourthCommand.Items.Add(attributes[0].Name);
            }

            // Selects the saved actions and parameters; relies on the four command combo boxes
            // already holding the display names.
            ReadKeysActions();

            // The lambda captures the constructor parameters, so the closing log names the key and
            // campad this window was opened for, whichever way it closes.
            Closing += (sender, e) => log.Info("User ended the configuration of actions for key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ").");
        }

        /// <summary>
        /// Loads the key's saved actions from the settings file into the four slots. It first
        /// clears every selection and hides slots two to four, so a key with no saved entry shows
        /// an empty first slot. For each saved CampadAction it selects the matching display name,
        /// which raises that slot's SelectionChanged handler and fills its parameter list; only
        /// then can the stored param be matched against the list's items. Throws
        /// FileNotFoundException when the file is absent.
        /// </summary>
        private void ReadKeysActions()
        {
            log.Info("Started reading actions associated to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ").");

            // SelectedIndex -1 clears each selection; clearing a command's selection raises its
            // SelectionChanged handler, which empties its parameter list and hides the parameter
            // boxes.
            FirstCommand.SelectedIndex = -1;
            FirstCommandParam.SelectedIndex = -1;
            FirstCommandParam2.SelectedIndex = -1;
            SecondCommand.SelectedIndex = -1;
            SecondCommandParam.SelectedIndex = -1;
            ThirdCommand.SelectedIndex = -1;
            ThirdCommandParam.SelectedIndex = -1;
            FourthCommand.SelectedIndex = -1;
            FourthCommandParam.SelectedIndex = -1;

            // Slots two to four start hidden and are shown below only for as many CampadAction
            // children as the saved key has.
            SecondCommandGrid.Visibility = Visibility.Hidden;
            ThirdCommandGrid.Visibility = Visibility.Hidden;
            FourthCommandGrid.Visibility = Visibility.Hidden;

            // When the file exists but has no entry for this campad or key, the slots simply stay
            // reset.
            if (File.Exists(App.settings_file_path))
            {
                System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                // Each campadSettings child is one campad; a missing or non-numeric id attribute
                // makes this throw.
                foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    if (int.Parse(item.Attribute("id").Value) == campad.Id)
                    {
                        // CampadKeyAssignment holds one element per configured key; its number
                        // attribute identifies the key on the campad.
                        foreach (System.Xml.Linq.XElement key in item.Element("CampadKeyAssignment").Elements())
                        {
                            if (int.Parse(key.Attribute("number").Value) == buttonNumber)
                            {
                                // i walks the key's child elements: positions 0 to 3 fill the
                                // first to fourth slots and any further elements are ignored. A
                                // key element with no children leaves every slot empty.
                                for (int i = 0; i < key.Elements().Count(); ++i)
                                {
                                    if (i == 0)
                                    {
                                        // Repeats the reset above; slots two to four are shown
                                        // again by the later iterations that reach them, so a key
                                        // with one action shows only the first slot.
                                        SecondCommandGrid.Visibility = Visibility.Hidden;
                                        ThirdCommandGrid.Visibility = Visibility.Hidden;
                                        FourthCommandGrid.Visibility = Visibility.Hidden;

                                        // First command has parameters in some cases
                                        if (key.Elements().ElementAt(0).Value == "SELECT_ROOM" || key.Elements().ElementAt(0).Value == "SELECT_CAMERA" || key.Elements().ElementAt(0).Value == "SELECT_KVM" || key.Elements().ElementAt(0).Value == "SELECT_VIDEO_MIXER" || key.Elements().ElementAt(0).Value == "KVM_IN_OUT" || key.Elements().ElementAt(0).Value == "SELECT_BQ_CONTACT")
                                        {
                                            // Only these six stored names carry a param attribute.
                                            // The loop turns the stored enum name back into its
                                            // display name: each value's ToString() is compared
                                            // with the element text, and on a match the combo box
                                            // receives that value's DisplayAttribute name.
                                            foreach (Actions action in Enum.GetValues(typeof(Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                                                if (action.ToString() == key.Elements().ElementAt(0).Value)
                                                {
                                                    // Setting SelectedItem raises
                                                    // FirstCommand_SelectionChanged, which fills
                                                    // FirstCommandParam (and FirstCommandParam2 for KVM
                                                    // IN/OUT) before the param lookups below run. A name
                                                    // not in the list selects nothing, and the lookups
                                                    // then find no item.
                                                    FirstCommand.SelectedItem = attributes[0].Name;

                                                    if (key.Elements().ElementAt(0).Value == "SELECT_ROOM")
                                                    {
                                                        // The foreach casts each item to Room, which holds
                                                        // because the handler just filled the list with Room
                                                        // objects. The param attribute must exist and be
                                                        // numeric or this throws; an id with no matching
                                                        // room leaves the parameter unselected.
                                                        foreach (Room room in FirstCommandParam.Items)
                                                        {
                                                            if (room.Id == int.Parse(key.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = room;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(0).Value == "SELECT_CAMERA")
                                                    {
                                                        // In the first slot the camera list is every child
                                                        // of cameraSettings, since no earlier slot can
                                                        // narrow it, so any stored camera id still in the
                                                        // file is found.
                                                        foreach (Camera camera in FirstCommandParam.Items)
                                                        {
                                                            if (camera.Id == int.Parse(key.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = camera;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(0).Value == "SELECT_KVM")
                                                    {
                                                        // param holds the KVM's Id, matched against the Kvm
                                                        // objects built from kvmSettings; the first item
                                                        // with that Id is selected and the scan stops.
                                                        foreach (Kvm kvm in FirstCommandParam.Items)
                                                        {
                                                            if (kvm.Id == int.Parse(key.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = kvm;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(0).Value == "SELECT_VIDEO_MIXER")
                                                    {
                                                        // param holds the mixer's Id, matched against the
                                                        // VideoMixer objects built from videoMixerSettings.
                                                        foreach (VideoMixer mixer in FirstCommandParam.Items)
                                                        {
                                                            if (mixer.Id == int.Parse(key.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = mixer;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(0).Value == "SELECT_BQ_CONTACT")
                                                    {
                                                        // param holds the contact's Id, matched against the
                                                        // BQContact objects built from BQContactSettings.
                                                        foreach (BQContact contact in FirstCommandParam.Items)
                                                        {
                                                            if (contact.Id == int.Parse(key.Elements().ElementAt(0).Attribute("param").Value))
                                                            {
                                                                FirstCommandParam.SelectedItem = contact;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(0).Value == "KVM_IN_OUT")
                                                    {
                                                        // param holds "in,out" port numbers: "1002,3001"
                                                        // gives port_in 1002 and port_out 3001. A value
                                                        // without a comma makes the [1] index throw
                                                        // IndexOutOfRangeException, and non-numeric parts
                                                        // make int.Parse throw.
                                                        int port_in = int.Parse(key.Elements().ElementAt(0).Attribute("param").Value.Split(",")[0]);
                                                        int port_out = int.Parse(key.Elements().ElementAt(0).Attribute("param").Value.Split(",")[1]);

                                                        // The input list is kvm_ins, so a stored port above
                                                        // the current maximum from kvmSettings finds no item
                                                        // and stays unselected.
                                                        foreach (Port kvm_in in FirstCommandParam.Items)
                                                        {
                                                            if (kvm_in.Number == port_in)
                                                            {
                                                                FirstCommandParam.SelectedItem = kvm_in;
                                                                break;
                                                            }
                                                        }

                                                        // The output list is kvm_outs; port_out is matched
                                                        // by Number, e.g. 3001 selects the first output
                                                        // port.
                                                        foreach (Port kvm_out in FirstCommandParam2.Items)
                                                        {
                                                            if (kvm_out.Number == port_out)
                                                            {
                                                                FirstCommandParam2.SelectedItem = kvm_out;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    // Leaves the Actions scan once the stored name has
                                                    // matched and its parameter has been handled.
                                                    break;
                                                }
                                            }
                                        }
                                        // First command doesn't have parameters
                                        else
                                        {
                                            // Actions without a parameter need only their display
                                            // name selected; the SelectionChanged handler then
                                            // keeps the parameter boxes hidden.
                                            foreach (Actions action in Enum.GetValues(typeof(Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                                                if (action.ToString() == key.Elements().ElementAt(0).Value)
                                                {
                                                    FirstCommand.SelectedItem = attributes[0].Name;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (i == 1)
                                    {
                                        // Reached only when the key has at least two actions, so
                                        // the second slot becomes visible just when it holds
                                        // something.
                                        SecondCommandGrid.Visibility = Visibility.Visible;

                                        // Second command has parameters in some cases
                                        if (key.Elements().ElementAt(1).Value == "SELECT_ROOM" || key.Elements().ElementAt(1).Value == "SELECT_CAMERA" || key.Elements().ElementAt(1).Value == "SELECT_KVM" || key.Elements().ElementAt(1).Value == "KVM_IN_OUT" || key.Elements().ElementAt(1).Value == "SELECT_VIDEO_MIXER" || key.Elements().ElementAt(1).Value == "SELECT_BQ_CONTACT")
                                        {
                                            // Same conversion as the first slot. Here
                                            // SecondCommand.SelectedItem raises
                                            // SecondCommand_SelectionChanged, and since the first
                                            // slot was restored in an earlier iteration, a SELECT
                                            // CAMERA list may already be narrowed to a room chosen
                                            // there.
                                            foreach (Actions action in Enum.GetValues(typeof(Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                                                if (action.ToString() == key.Elements().ElementAt(1).Value)
                                                {
                                                    SecondCommand.SelectedItem = attributes[0].Name;

                                                    // Each branch reads the param of the element at
                                                    // position 1, this slot's own element, not the first
                                                    // slot's.
                                                    if (key.Elements().ElementAt(1).Value == "SELECT_ROOM")
                                                    {
                                                        // Rooms are never narrowed, so the full room list is
                                                        // searched for the stored id.
                                                        foreach (Room room in SecondCommandParam.Items)
                                                        {
                                                            if (room.Id == int.Parse(key.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = room;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(1).Value == "SELECT_CAMERA")
                                                    {
                                                        // If the first slot is SELECT ROOM with a room
                                                        // chosen, this list holds only that room's cameras,
                                                        // so a stored camera id outside that room stays
                                                        // unselected.
                                                        foreach (Camera camera in SecondCommandParam.Items)
                                                        {
                                                            if (camera.Id == int.Parse(key.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = camera;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(1).Value == "SELECT_KVM")
                                                    {
                                                        // Same Id lookup over the Kvm list, which the second
                                                        // slot's handler always builds from the whole
                                                        // kvmSettings section.
                                                        foreach (Kvm kvm in SecondCommandParam.Items)
                                                        {
                                                            if (kvm.Id == int.Parse(key.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = kvm;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(1).Value == "SELECT_VIDEO_MIXER")
                                                    {
                                                        // Same Id lookup over the VideoMixer list built from
                                                        // videoMixerSettings.
                                                        foreach (VideoMixer mixer in SecondCommandParam.Items)
                                                        {
                                                            if (mixer.Id == int.Parse(key.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = mixer;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(1).Value == "SELECT_BQ_CONTACT")
                                                    {
                                                        // Same Id lookup over the BQContact list built from
                                                        // BQContactSettings.
                                                        foreach (BQContact contact in SecondCommandParam.Items)
                                                        {
                                                            if (contact.Id == int.Parse(key.Elements().ElementAt(1).Attribute("param").Value))
                                                            {
                                                                SecondCommandParam.SelectedItem = contact;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(1).Value == "KVM_IN_OUT")
                                                    {
                                                        // Same "in,out" split as the first slot: "1001,3002"
                                                        // selects port 1001 in SecondCommandParam and 3002
                                                        // in SecondCommandParam2.
                                                        int port_in = int.Parse(key.Elements().ElementAt(1).Attribute("param").Value.Split(",")[0]);
                                                        int port_out = int.Parse(key.Elements().ElementAt(1).Attribute("param").Value.Split(",")[1]);

                                                        // SecondCommandParam holds the kvm_ins ports here
                                                        // because the handler refilled it for KVM IN/OUT.
                                                        foreach (Port kvm_in in SecondCommandParam.Items)
                                                        {
                                                            if (kvm_in.Number == port_in)
                                                            {
                                                                SecondCommandParam.SelectedItem = kvm_in;
                                                                break;
                                                            }
                                                        }

                                                        // SecondCommandParam2 holds the kvm_outs ports; an
                                                        // unknown output number leaves it unselected.
                                                        foreach (Port kvm_out in SecondCommandParam2.Items)
                                                        {
                                                            if (kvm_out.Number == port_out)
                                                            {
                                                                SecondCommandParam2.SelectedItem = kvm_out;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    // Leaves the Actions scan after the stored name
                                                    // matched.
                                                    break;
                                                }
                                            }
                                        }
                                        // Second command doesn't have parameters
                                        else
                                        {
                                            // No param attribute is read for these actions, even
                                            // if the element carries one.
                                            foreach (Actions action in Enum.GetValues(typeof(Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                                                if (action.ToString() == key.Elements().ElementAt(1).Value)
                                                {
                                                    SecondCommand.SelectedItem = attributes[0].Name;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (i == 2)
                                    {
                                        // Shown only when the key has a third action.
                                        ThirdCommandGrid.Visibility = Visibility.Visible;

                                        // Third command has parameters in some cases
                                        if (key.Elements().ElementAt(2).Value == "SELECT_ROOM" || key.Elements().ElementAt(2).Value == "SELECT_CAMERA" || key.Elements().ElementAt(2).Value == "SELECT_KVM" || key.Elements().ElementAt(2).Value == "SELECT_VIDEO_MIXER" || key.Elements().ElementAt(2).Value == "KVM_IN_OUT" || key.Elements().ElementAt(2).Value == "SELECT_BQ_CONTACT")
                                        {
                                            // ThirdCommand.SelectedItem raises
                                            // ThirdCommand_SelectionChanged; its SELECT CAMERA
                                            // list is narrowed by the first slot's room, or
                                            // failing that the second slot's, both already
                                            // restored in earlier iterations.
                                            foreach (Actions action in Enum.GetValues(typeof(Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                                                if (action.ToString() == key.Elements().ElementAt(2).Value)
                                                {
                                                    ThirdCommand.SelectedItem = attributes[0].Name;

                                                    // Each branch below reads the param of the element
                                                    // at position 2.
                                                    if (key.Elements().ElementAt(2).Value == "SELECT_ROOM")
                                                    {
                                                        foreach (Room room in ThirdCommandParam.Items)
                                                        {
                                                            if (room.Id == int.Parse(key.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = room;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(2).Value == "SELECT_CAMERA")
                                                    {
                                                        // The camera list may be narrowed by an earlier
                                                        // SELECT ROOM slot, so only cameras in that list can
                                                        // be selected again.
                                                        foreach (Camera camera in ThirdCommandParam.Items)
                                                        {
                                                            if (camera.Id == int.Parse(key.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = camera;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(2).Value == "SELECT_KVM")
                                                    {
                                                        // Id lookup over the Kvm list built from
                                                        // kvmSettings.
                                                        foreach (Kvm kvm in ThirdCommandParam.Items)
                                                        {
                                                            if (kvm.Id == int.Parse(key.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = kvm;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(2).Value == "SELECT_VIDEO_MIXER")
                                                    {
                                                        // Id lookup over the VideoMixer list built from
                                                        // videoMixerSettings.
                                                        foreach (VideoMixer mixer in ThirdCommandParam.Items)
                                                        {
                                                            if (mixer.Id == int.Parse(key.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = mixer;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(2).Value == "SELECT_BQ_CONTACT")
                                                    {
                                                        // Id lookup over the BQContact list built from
                                                        // BQContactSettings.
                                                        foreach (BQContact contact in ThirdCommandParam.Items)
                                                        {
                                                            if (contact.Id == int.Parse(key.Elements().ElementAt(2).Attribute("param").Value))
                                                            {
                                                                ThirdCommandParam.SelectedItem = contact;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(2).Value == "KVM_IN_OUT")
                                                    {
                                                        // Split into input and output port numbers as in the
                                                        // other slots; the first part must parse as an int
                                                        // and a second part must exist.
                                                        int port_in = int.Parse(key.Elements().ElementAt(2).Attribute("param").Value.Split(",")[0]);
                                                        int port_out = int.Parse(key.Elements().ElementAt(2).Attribute("param").Value.Split(",")[1]);

                                                        // Matches the input port by Number among the kvm_ins
                                                        // items.
                                                        foreach (Port kvm_in in ThirdCommandParam.Items)
                                                        {
                                                            if (kvm_in.Number == port_in)
                                                            {
                                                                ThirdCommandParam.SelectedItem = kvm_in;
                                                                break;
                                                            }
                                                        }

                                                        // Matches the output port by Number among the
                                                        // kvm_outs items.
                                                        foreach (Port kvm_out in ThirdCommandParam2.Items)
                                                        {
                                                            if (kvm_out.Number == port_out)
                                                            {
                                                                ThirdCommandParam2.SelectedItem = kvm_out;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    // Leaves the Actions scan after the stored name
                                                    // matched.
                                                    break;
                                                }
                                            }
                                        }
                                        // Third command doesn't have parameters
                                        else
                                        {
                                            // Actions without parameters: only the display name is
                                            // selected.
                                            foreach (Actions action in Enum.GetValues(typeof(Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                                                if (action.ToString() == key.Elements().ElementAt(2).Value)
                                                {
                                                    ThirdCommand.SelectedItem = attributes[0].Name;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (i == 3)
                                    {
                                        // Shown only when the key has a fourth action; elements
                                        // after the fourth are never read.
                                        FourthCommandGrid.Visibility = Visibility.Visible;

                                        // Fourth command has parameters in some cases
                                        if (key.Elements().ElementAt(3).Value == "SELECT_ROOM" || key.Elements().ElementAt(3).Value == "SELECT_CAMERA" || key.Elements().ElementAt(3).Value == "SELECT_KVM" || key.Elements().ElementAt(3).Value == "SELECT_VIDEO_MIXER" || key.Elements().ElementAt(3).Value == "KVM_IN_OUT" || key.Elements().ElementAt(3).Value == "SELECT_BQ_CONTACT")
                                        {
                                            // FourthCommand_SelectionChanged narrows SELECT CAMERA
                                            // by the first, second or third slot's room, checked
                                            // in that order, all of them restored by now.
                                            foreach (Actions action in Enum.GetValues(typeof(Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                                                if (action.ToString() == key.Elements().ElementAt(3).Value)
                                                {
                                                    FourthCommand.SelectedItem = attributes[0].Name;

                                                    // Each branch below reads the param of the element
                                                    // at position 3.
                                                    if (key.Elements().ElementAt(3).Value == "SELECT_ROOM")
                                                    {
                                                        foreach (Room room in FourthCommandParam.Items)
                                                        {
                                                            if (room.Id == int.Parse(key.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = room;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(3).Value == "SELECT_CAMERA")
                                                    {
                                                        // The camera list may hold only an earlier slot's
                                                        // room cameras; a stored id outside it stays
                                                        // unselected.
                                                        foreach (Camera camera in FourthCommandParam.Items)
                                                        {
                                                            if (camera.Id == int.Parse(key.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = camera;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(3).Value == "SELECT_KVM")
                                                    {
                                                        // Id lookup over the Kvm list built from
                                                        // kvmSettings.
                                                        foreach (Kvm kvm in FourthCommandParam.Items)
                                                        {
                                                            if (kvm.Id == int.Parse(key.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = kvm;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(3).Value == "SELECT_VIDEO_MIXER")
                                                    {
                                                        // Id lookup over the VideoMixer list built from
                                                        // videoMixerSettings.
                                                        foreach (VideoMixer mixer in FourthCommandParam.Items)
                                                        {
                                                            if (mixer.Id == int.Parse(key.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = mixer;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(3).Value == "SELECT_BQ_CONTACT")
                                                    {
                                                        // Id lookup over the BQContact list built from
                                                        // BQContactSettings.
                                                        foreach (BQContact contact in FourthCommandParam.Items)
                                                        {
                                                            if (contact.Id == int.Parse(key.Elements().ElementAt(3).Attribute("param").Value))
                                                            {
                                                                FourthCommandParam.SelectedItem = contact;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else if (key.Elements().ElementAt(3).Value == "KVM_IN_OUT")
                                                    {
                                                        // Same "in,out" split as the other slots, reading
                                                        // the fourth element's param.
                                                        int port_in = int.Parse(key.Elements().ElementAt(3).Attribute("param").Value.Split(",")[0]);
                                                        int port_out = int.Parse(key.Elements().ElementAt(3).Attribute("param").Value.Split(",")[1]);

                                                        // Matches the input port by Number among the kvm_ins
                                                        // items.
                                                        foreach (Port kvm_in in FourthCommandParam.Items)
                                                        {
                                                            if (kvm_in.Number == port_in)
                                                            {
                                                                FourthCommandParam.SelectedItem = kvm_in;
                                                                break;
                                                            }
                                                        }

                                                        // Matches the output port by Number among the
                                                        // kvm_outs items.
                                                        foreach (Port kvm_out in FourthCommandParam2.Items)
                                                        {
                                                            if (kvm_out.Number == port_out)
                                                            {
                                                                FourthCommandParam2.SelectedItem = kvm_out;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    // Leaves the Actions scan after the stored name
                                                    // matched.
                                                    break;
                                                }
                                            }
                                        }
                                        // Fourth command doesn't have parameters
                                        else
                                        {
                                            // Actions without parameters: only the display name is
                                            // selected.
                                            foreach (Actions action in Enum.GetValues(typeof(Actions)))
                                            {
                                                System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                                                if (action.ToString() == key.Elements().ElementAt(3).Value)
                                                {
                                                    FourthCommand.SelectedItem = attributes[0].Name;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Only the first CampadKey with this number is read; the search
                                // stops after it.
                                break;
                            }
                        }
                        // Likewise only the first campad with a matching id is read.
                        break;
                    }
                }

                // Logged even when no campad or key matched, in which case the slots stay reset.
                log.Info("Finished reading actions associated to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ").");
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Closes without touching the settings file, so choices made in the combo boxes are
        /// dropped with the window.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The campad key's actions won't be saved.");

            this.Close();
        }

        /// <summary>
        /// Deletes this key's saved entry after a Yes in the confirmation box. The file is
        /// reloaded, so choices made in the window but not saved are neither used nor kept. If the
        /// campad or the key has no entry, nothing is written and the window stays open.
        /// </summary>
        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User pressed the button to clear actions of key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ").");

            // The localized question and title come from resourceManager; only the Yes result goes
            // on to change the file.
            if (MessageBox.Show(resourceManager.GetString("StrClearKeyAssignation"), resourceManager.GetString("StrClearKeyAssignationTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                log.Info("User choose to clear the actions.");

                if (File.Exists(App.settings_file_path))
                {
                    XDocument doc = XDocument.Load(App.settings_file_path);

                    foreach (XElement item in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
                    {
                        if (int.Parse(item.Attribute("id").Value) == campad.Id)
                        {
                            foreach (XElement key in item.Element("CampadKeyAssignment").Elements())
                            {
                                if (int.Parse(key.Attribute("number").Value) == buttonNumber)
                                {
                                    // Removes the whole CampadKey element, including its number
                                    // and tag attributes, so the key no longer has an entry.
                                    key.Remove();
                                    // Saves at once; the in-memory document is discarded when the
                                    // method returns.
                                    doc.Save(App.settings_file_path);

                                    log.Info("User cleared actions of key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ").");

                                    // Reloads the now-empty key state into the slots before the
                                    // window closes.
                                    ReadKeysActions();
                                    this.Close();

                                    // Returning at once also ends the foreach over Elements()
                                    // right after the element it was enumerating was removed.
                                    return;
                                }
                            }
                            // The campad matched but none of its keys did: there is nothing to
                            // clear and the window stays open.
                            return;
                        }
                    }
                }
                else
                {
                    log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                }
            }
            else
            {
                log.Info("User choose not to clear the actions.");
            }
        }

        /// <summary>
        /// Saves the selected actions for this key. An existing CampadKey is emptied with
        /// RemoveNodes and refilled; otherwise a new one is built and appended. When addKeyAction
        /// returns null after showing a message, the method leaves without saving, so the file
        /// keeps its content and the window stays open for correction. If no campad in the file has
        /// this Id, nothing is saved and the window stays open.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // Records whether an entry for this key was found, deciding between rewriting it and
            // creating a new one.
            bool found = false;

            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                foreach (XElement item in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    if (int.Parse(item.Attribute("id").Value) == campad.Id)
                    {
                        foreach (XElement key in item.Element("CampadKeyAssignment").Elements())
                        {
                            // found makes only the first CampadKey with this number be rewritten
                            // if numbers repeat.
                            if (found == false && int.Parse(key.Attribute("number").Value) == buttonNumber)
                            {
                                found = true;
                                // RemoveNodes drops the child CampadAction elements but keeps
                                // attributes, so number and any existing tag survive the rewrite.
                                key.RemoveNodes();
                                // On null the in-memory key is already emptied or partly refilled,
                                // but since doc is never saved the file is unaffected.
                                if (addKeyAction(key) == null)
                                {
                                    break;
                                }
                                // Saves the whole document, so other campads and keys are written
                                // back as they were loaded.
                                doc.Save(App.settings_file_path);

                                log.Info("User edited an action associated to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ").");

                                this.Close();
                                break;
                            }
                        }

                        // No entry for this key yet: build one with the number attribute, let
                        // addKeyAction add the tag and actions, and append it only if that
                        // succeeded.
                        if (found == false)
                        {
                            XElement newCampadKey = new XElement("CampadKey");
                            newCampadKey.Add(new XAttribute("number", buttonNumber));
                            XElement result = addKeyAction(newCampadKey);
                            if (result == null)
                            {
                                // Validation failed; the new element was never attached to doc, so
                                // nothing changes and the window stays open.
                                break;
                            }
                            // Appended after any existing keys, so a key number's position in the
                            // file follows the order in which keys were first saved.
                            item.Element("CampadKeyAssignment").Add(result);
                            doc.Save(App.settings_file_path);

                            log.Info("User assigned a new action to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ").");

                            this.Close();
                        }

                        // The matching campad was handled, so the remaining campads are not
                        // searched.
                        break;
                    }
                }
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }


        /// <summary>
        /// Appends one CampadAction per filled slot to key and returns key, or returns null after a
        /// warning log and an error MessageBox when the first slot is empty or a slot lacks a
        /// required parameter. Each action's text is its Actions name, found by matching the slot's
        /// display name against every value's DisplayAttribute. Slots are judged by SelectedItem
        /// only, not grid visibility, and slots two to four are optional. Elements added before a
        /// failing slot stay on key, so the caller must drop key on null.
        /// </summary>
        private XElement addKeyAction(XElement key)
        {
            // Adds an empty tag attribute only when none exists, so a tag already on a rewritten
            // key is kept.
            if (key.Attribute("tag") == null)
            {
                key.Add(new XAttribute("tag", ""));
            }

            // Add first command
            if (FirstCommand.SelectedItem != null)
            {
                // KVM IN/OUT needs both ports; its param becomes "in,out", e.g. ports 1002 and
                // 3001 give "1002,3001", the form ReadKeysActions splits on the comma.
                if(FirstCommand.SelectedItem.ToString().Equals("KVM IN/OUT"))
                {
                    if(FirstCommandParam.SelectedItem != null && FirstCommandParam2.SelectedItem != null)
                    {
                        Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement result = null;

                        // The loop does not stop at a match, so if two Actions values shared a
                        // display name the later one would be written. result stays null only if
                        // no display name matches, which the combo box, filled only with names
                        // from this enum, rules out.
                        foreach (Actions action in commands)
                        {
                            System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                            if (attributes[0].Name == FirstCommand.SelectedItem.ToString())
                            {
                                // Passing the enum value as content writes its name as the element
                                // text, the same string ReadKeysActions compares with
                                // action.ToString().
                                result = new XElement("CampadAction", action);
                            }
                        }
                        // Port numbers, not list positions, are stored, so the saved value stays
                        // valid while the port numbering stays the same.
                        result.Add(new XAttribute("param", ((Port)FirstCommandParam.SelectedItem).Number.ToString() + "," + ((Port)FirstCommandParam2.SelectedItem).Number.ToString()));
                        key.Add(result);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ") without selecting the camera, the room or the kvm that will be selected once the key is pressed.");

                        // The user sees the same message as for a missing single parameter;
                        // returning null tells the caller not to save.
                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                        return null;
                    }
                }
                else if(FirstCommand.SelectedItem.ToString().Equals("SELECT ROOM") || FirstCommand.SelectedItem.ToString().Equals("SELECT CAMERA") || FirstCommand.SelectedItem.ToString().Equals("SELECT KVM") || FirstCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER") || FirstCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                {
                    // These five actions store one param: the chosen item's Id, e.g. a room with
                    // Id 4 gives param="4".
                    if (FirstCommandParam.SelectedItem != null)
                    {
                        Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement result = null;

                        // Same display-name-to-enum conversion as above; the last matching value
                        // wins.
                        foreach (Actions action in commands)
                        {
                            System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                            if (attributes[0].Name == FirstCommand.SelectedItem.ToString())
                            {
                                result = new XElement("CampadAction", action);
                            }
                        }

                        // The cast follows the selected action, matching the object type the
                        // SelectionChanged handler put into the parameter list; ReadKeysActions
                        // later looks the Id up in a list built the same way.
                        if (FirstCommand.SelectedItem.ToString().Equals("SELECT ROOM"))
                        {
                            result.Add(new XAttribute("param", ((Room)FirstCommandParam.SelectedItem).Id));
                        }
                        else if (FirstCommand.SelectedItem.ToString().Equals("SELECT CAMERA"))
                        {
                            result.Add(new XAttribute("param", ((Camera)FirstCommandParam.SelectedItem).Id));
                        }
                        else if (FirstCommand.SelectedItem.ToString().Equals("SELECT KVM"))
                        {
                            result.Add(new XAttribute("param", ((Kvm)FirstCommandParam.SelectedItem).Id));
                        }
                        else if (FirstCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER"))
                        {
                            result.Add(new XAttribute("param", ((VideoMixer)FirstCommandParam.SelectedItem).Id));
                        }
                        else if (FirstCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                        {
                            result.Add(new XAttribute("param", ((BQContact)FirstCommandParam.SelectedItem).Id));
                        }
                        // The parameterized action is attached only after its param attribute has
                        // been added.
                        key.Add(result);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ") without selecting the camera, the room or the kvm that will be selected once the key is pressed.");

                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                        // Returning null here stops before the later slots are examined.
                        return null;
                    }
                }
                else
                {
                    // Any other action is stored without a param attribute.
                    Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement result = null;

                    foreach (Actions action in commands)
                    {
                        System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                        if (attributes[0].Name == FirstCommand.SelectedItem.ToString())
                        {
                            result = new XElement("CampadAction", action);
                        }
                    }

                    key.Add(result);
                }
            }
            else
            {
                // The first slot is required; with no action selected nothing is saved and the
                // user gets an error message.
                log.Warn("User tried to assign actions to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ") without selecting a valid action.");

                MessageBox.Show(resourceManager.GetString("StrAssignationActionNotSelected"), resourceManager.GetString("StrAssignationActionNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                return null;
            }

            // Add second command
            if (SecondCommand.SelectedItem != null)
            {
                // Optional slot: it is written only when it has a selection, and then checked with
                // the same rules as the first slot.
                if (SecondCommand.SelectedItem.ToString().Equals("KVM IN/OUT"))
                {
                    // Both port boxes must have a selection, or the whole save is refused.
                    if (SecondCommandParam.SelectedItem != null && SecondCommandParam2.SelectedItem != null)
                    {
                        Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement result = null;

                        foreach (Actions action in commands)
                        {
                            System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                            if (attributes[0].Name == SecondCommand.SelectedItem.ToString())
                            {
                                result = new XElement("CampadAction", action);
                            }
                        }
                        // Stored as "in,out" with SecondCommandParam as the input and
                        // SecondCommandParam2 as the output, e.g. "1001,3002".
                        result.Add(new XAttribute("param", ((Port)SecondCommandParam.SelectedItem).Number.ToString() + "," + ((Port)SecondCommandParam2.SelectedItem).Number.ToString()));
                        key.Add(result);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ") without selecting the camera or the room that will be selected once the key is pressed.");

                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                        // Returning null here leaves the first slot's action on key, which the
                        // caller discards.
                        return null;
                    }
                }
                else if (SecondCommand.SelectedItem.ToString().Equals("SELECT ROOM") || SecondCommand.SelectedItem.ToString().Equals("SELECT CAMERA") || SecondCommand.SelectedItem.ToString().Equals("SELECT KVM") || SecondCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER") || SecondCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                {
                    // One of the five single-parameter actions; refused without a chosen item.
                    if (SecondCommandParam.SelectedItem != null)
                    {
                        Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement result = null;

                        foreach (Actions action in commands)
                        {
                            System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                            if (attributes[0].Name == SecondCommand.SelectedItem.ToString())
                            {
                                result = new XElement("CampadAction", action);
                            }
                        }

                        // The param is the Id of the chosen Room, Camera, Kvm, VideoMixer or
                        // BQContact, cast according to the selected action.
                        if (SecondCommand.SelectedItem.ToString().Equals("SELECT ROOM"))
                        {
                            result.Add(new XAttribute("param", ((Room)SecondCommandParam.SelectedItem).Id));
                        }
                        else if (SecondCommand.SelectedItem.ToString().Equals("SELECT CAMERA"))
                        {
                            result.Add(new XAttribute("param", ((Camera)SecondCommandParam.SelectedItem).Id));
                        }
                        else if (SecondCommand.SelectedItem.ToString().Equals("SELECT KVM"))
                        {
                            result.Add(new XAttribute("param", ((Kvm)SecondCommandParam.SelectedItem).Id));
                        }
                        else if (SecondCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER"))
                        {
                            result.Add(new XAttribute("param", ((VideoMixer)SecondCommandParam.SelectedItem).Id));
                        }
                        else if (SecondCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                        {
                            result.Add(new XAttribute("param", ((BQContact)SecondCommandParam.SelectedItem).Id));
                        }
                        key.Add(result);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ") without selecting the camera or the room that will be selected once the key is pressed.");

                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                        return null;
                    }
                }
                else
                {
                    // Any other action is written without a param.
                    Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement result = null;

                    foreach (Actions action in commands)
                    {
                        System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                        if (attributes[0].Name == SecondCommand.SelectedItem.ToString())
                        {
                            result = new XElement("CampadAction", action);
                        }
                    }

                    key.Add(result);
                }
            }

            // Add third command
            if (ThirdCommand.SelectedItem != null)
            {
                // KVM IN/OUT needs both port boxes selected.
                if (ThirdCommand.SelectedItem.ToString().Equals("KVM IN/OUT"))
                {
                    if (ThirdCommandParam.SelectedItem != null && ThirdCommandParam2.SelectedItem != null)
                    {
                        Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement result = null;

                        foreach (Actions action in commands)
                        {
                            System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                            if (attributes[0].Name == ThirdCommand.SelectedItem.ToString())
                            {
                                result = new XElement("CampadAction", action);
                            }
                        }
                        // Stored as "in,out" from ThirdCommandParam and ThirdCommandParam2.
                        result.Add(new XAttribute("param", ((Port)ThirdCommandParam.SelectedItem).Number.ToString() + "," + ((Port)ThirdCommandParam2.SelectedItem).Number.ToString()));
                        key.Add(result);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ") without selecting the camera or the room that will be selected once the key is pressed.");

                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                        return null;
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString().Equals("SELECT ROOM") || ThirdCommand.SelectedItem.ToString().Equals("SELECT CAMERA") || ThirdCommand.SelectedItem.ToString().Equals("SELECT KVM") || ThirdCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER") || ThirdCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                {
                    // Single-parameter actions are refused without a chosen item.
                    if (ThirdCommandParam.SelectedItem != null)
                    {
                        Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement result = null;

                        foreach (Actions action in commands)
                        {
                            System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                            if (attributes[0].Name == ThirdCommand.SelectedItem.ToString())
                            {
                                result = new XElement("CampadAction", action);
                            }
                        }

                        // The param is the chosen item's Id, cast according to the selected
                        // action.
                        if (ThirdCommand.SelectedItem.ToString().Equals("SELECT ROOM"))
                        {
                            result.Add(new XAttribute("param", ((Room)ThirdCommandParam.SelectedItem).Id));
                        }
                        else if (ThirdCommand.SelectedItem.ToString().Equals("SELECT CAMERA"))
                        {
                            result.Add(new XAttribute("param", ((Camera)ThirdCommandParam.SelectedItem).Id));
                        }
                        else if (ThirdCommand.SelectedItem.ToString().Equals("SELECT KVM"))
                        {
                            result.Add(new XAttribute("param", ((Kvm)ThirdCommandParam.SelectedItem).Id));
                        }
                        else if (ThirdCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER"))
                        {
                            result.Add(new XAttribute("param", ((VideoMixer)ThirdCommandParam.SelectedItem).Id));
                        }
                        else if (ThirdCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                        {
                            result.Add(new XAttribute("param", ((BQContact)ThirdCommandParam.SelectedItem).Id));
                        }
                        key.Add(result);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ") without selecting the camera or the room that will be selected once the key is pressed.");

                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                        return null;
                    }
                }
                else
                {
                    // Any other action is written without a param.
                    Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement result = null;

                    foreach (Actions action in commands)
                    {
                        System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                        if (attributes[0].Name == ThirdCommand.SelectedItem.ToString())
                        {
                            result = new XElement("CampadAction", action);
                        }
                    }

                    key.Add(result);
                }
            }

            // Add fourth command
            if (FourthCommand.SelectedItem != null)
            {
                // KVM IN/OUT needs both port boxes selected.
                if (FourthCommand.SelectedItem.ToString().Equals("KVM IN/OUT"))
                {
                    if (FourthCommandParam.SelectedItem != null && FourthCommandParam2.SelectedItem != null)
                    {
                        Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement result = null;

                        foreach (Actions action in commands)
                        {
                            System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                            if (attributes[0].Name == FourthCommand.SelectedItem.ToString())
                            {
                                result = new XElement("CampadAction", action);
                            }
                        }
                        // Stored as "in,out" from FourthCommandParam and FourthCommandParam2.
                        result.Add(new XAttribute("param", ((Port)FourthCommandParam.SelectedItem).Number.ToString() + "," + ((Port)FourthCommandParam2.SelectedItem).Number.ToString()));
                        key.Add(result);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ") without selecting the camera or the room that will be selected once the key is pressed.");

                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                        return null;
                    }
                }
                else if (FourthCommand.SelectedItem.ToString().Equals("SELECT ROOM") || FourthCommand.SelectedItem.ToString().Equals("SELECT CAMERA") || FourthCommand.SelectedItem.ToString().Equals("SELECT KVM") || FourthCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER") || FourthCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                {
                    // Single-parameter actions are refused without a chosen item.
                    if (FourthCommandParam.SelectedItem != null)
                    {
                        Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                        XElement result = null;

                        foreach (Actions action in commands)
                        {
                            System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                            if (attributes[0].Name == FourthCommand.SelectedItem.ToString())
                            {
                                result = new XElement("CampadAction", action);
                            }
                        }

                        // The param is the chosen item's Id, cast according to the selected
                        // action.
                        if (FourthCommand.SelectedItem.ToString().Equals("SELECT ROOM"))
                        {
                            result.Add(new XAttribute("param", ((Room)FourthCommandParam.SelectedItem).Id));
                        }
                        else if (FourthCommand.SelectedItem.ToString().Equals("SELECT CAMERA"))
                        {
                            result.Add(new XAttribute("param", ((Camera)FourthCommandParam.SelectedItem).Id));
                        }
                        else if (FourthCommand.SelectedItem.ToString().Equals("SELECT KVM"))
                        {
                            result.Add(new XAttribute("param", ((Kvm)FourthCommandParam.SelectedItem).Id));
                        }
                        else if (FourthCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER"))
                        {
                            result.Add(new XAttribute("param", ((VideoMixer)FourthCommandParam.SelectedItem).Id));
                        }
                        else if (FourthCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                        {
                            result.Add(new XAttribute("param", ((BQContact)FourthCommandParam.SelectedItem).Id));
                        }
                        key.Add(result);
                    }
                    else
                    {
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to key n° " + buttonNumber.ToString() + " of campad (ID: " + campad.Id.ToString() + ") without selecting the camera or the room that will be selected once the key is pressed.");

                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                        return null;
                    }
                }
                else
                {
                    // Any other action is written without a param.
                    Actions[] commands = (Actions[])Enum.GetValues(typeof(Actions));
                    XElement result = null;

                    foreach (Actions action in commands)
                    {
                        System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = (System.ComponentModel.DataAnnotations.DisplayAttribute[])action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false);
                        if (attributes[0].Name == FourthCommand.SelectedItem.ToString())
                        {
                            result = new XElement("CampadAction", action);
                        }
                    }

                    key.Add(result);
                }
            }

            // Returns the same element it was given, now holding the tag attribute and one to four
            // CampadAction children in slot order.
            return key;
        }

        /// <summary>
        /// Only shows the second slot; any selection already in it is left as it is.
        /// </summary>
        private void ButtonAddSecondCommand_Click(object sender, RoutedEventArgs e)
        {
            SecondCommandGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only shows the third slot; it does not check whether the second slot is visible or
        /// filled.
        /// </summary>
        private void ButtonAddThirdCommand_Click(object sender, RoutedEventArgs e)
        {
            ThirdCommandGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only shows the fourth slot; its selection counts when saving only if FourthCommand has
        /// one.
        /// </summary>
        private void ButtonAddFourthCommand_Click(object sender, RoutedEventArgs e)
        {
            FourthCommandGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Rebuilds the first slot's parameter boxes for the chosen action: a list from one
        /// settings section for the five SELECT actions, the shared port lists for KVM IN/OUT, or
        /// nothing for other actions. It first clears FirstCommandParam and hides both parameter
        /// boxes, so a previous parameter choice is dropped whenever the action changes. The
        /// settings file is reloaded on each change, so the list matches the file as saved at that
        /// moment.
        /// </summary>
        private void FirstCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FirstCommandParam.Items.Clear();
            // Thickness is left, top, right, bottom: a right margin of 10 lets the command box
            // fill the row while no parameter box is shown.
            FirstCommand.Margin = new Thickness(10, 10, 10, 0);
            FirstCommandParam.Visibility = Visibility.Hidden;
            FirstCommandParam2.Visibility = Visibility.Hidden;

            // A cleared selection, as set by ReadKeysActions, stops here with everything reset and
            // hidden.
            if (FirstCommand.SelectedItem != null)
            {
                if (FirstCommand.SelectedItem.ToString().Equals("SELECT ROOM"))
                {
                    // Narrows the command box with a 220 right margin and places the parameter box
                    // in the freed space with a 220 left margin.
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        // Each roomSettings child becomes a Room item; ReadKeysActions and
                        // addKeyAction rely on these being Room objects.
                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            Room room = new Room(item);
                            FirstCommandParam.Items.Add(room);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString().Equals("SELECT CAMERA"))
                {
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        // All cameras are offered here; only the later slots narrow the camera
                        // list by a chosen room.
                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            Camera camera = new Camera(item);
                            FirstCommandParam.Items.Add(camera);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString().Equals("SELECT KVM"))
                {
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            // Kvm objects are built from the parsed id attribute and the KVM
                            // elements; a missing element or a non-numeric number throws and the
                            // list stops filling.
                            Kvm kvm = new Kvm(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("KVMNumber").Value), item.Element("KVMName").Value, item.Element("KVMDescription").Value, item.Element("KVMIPAddress").Value, int.Parse(item.Element("KVMPortsIn").Value), int.Parse(item.Element("KVMPortsOut").Value));
                            FirstCommandParam.Items.Add(kvm);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER"))
                {
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                        {
                            // VideoMixer objects are built from the id attribute and the
                            // VideoMixer elements; VideoMixerNumber is parsed as a long and
                            // VideoMixerPort as an int.
                            VideoMixer mixer = new VideoMixer(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("VideoMixerNumber").Value), item.Element("VideoMixerName").Value, item.Element("VideoMixerDescription").Value, item.Element("VideoMixerIPAddress").Value, int.Parse(item.Element("VideoMixerPort").Value));
                            FirstCommandParam.Items.Add(mixer);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                {
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                        {
                            // BQContact objects are built from the id attribute and the BQContact
                            // elements; BQContactNumber is parsed as a long.
                            BQContact contact = new BQContact(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("BQContactNumber").Value), item.Element("BQContactName").Value, item.Element("BQContactDescription").Value, item.Element("BQContactIPAddress").Value);
                            FirstCommandParam.Items.Add(contact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FirstCommand.SelectedItem.ToString().Equals("KVM IN/OUT"))
                {
                    // Three boxes share the row here, so the command box takes a 275 right margin
                    // and FirstCommandParam sits between 150 and 145.
                    FirstCommand.Margin = new Thickness(10, 10, 275, 0);
                    FirstCommandParam.Margin = new Thickness(150, 10, 145, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;
                    FirstCommandParam2.Visibility = Visibility.Visible;
                    // Both lists are cleared before refilling, so switching away and back does not
                    // duplicate ports; FirstCommandParam2 is cleared only here, not at the top of
                    // the handler.
                    FirstCommandParam.Items.Clear();
                    FirstCommandParam2.Items.Clear();

                    // The Port objects from kvm_ins are added as they are, so ReadKeysActions can
                    // match them by Number.
                    foreach (Port port in kvm_ins)
                    {
                        FirstCommandParam.Items.Add(port);
                    }
                    foreach (Port port in kvm_outs)
                    {
                        FirstCommandParam2.Items.Add(port);
                    }
                } 
                else
                {
                    // Other actions take no parameter, which repeats the reset at the top of the
                    // handler.
                    FirstCommand.Margin = new Thickness(10, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Hidden;
                    FirstCommandParam2.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Same as FirstCommand_SelectionChanged for the second slot, except that SELECT CAMERA
        /// offers only the cameras of the room chosen in the first slot when that slot is SELECT
        /// ROOM with a room selected.
        /// </summary>
        private void SecondCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SecondCommandParam.Items.Clear();
            SecondCommand.Margin = new Thickness(10, 10, 10, 0);
            SecondCommandParam.Visibility = Visibility.Hidden;
            SecondCommandParam2.Visibility = Visibility.Hidden;

            if (SecondCommand.SelectedItem != null)
            {
                if (SecondCommand.SelectedItem.ToString().Equals("SELECT ROOM"))
                {
                    // Same layout as the first slot: the command box narrows and the parameter box
                    // takes the freed space.
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        // Every room is offered, regardless of the other slots.
                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            Room room = new Room(item);
                            SecondCommandParam.Items.Add(room);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString().Equals("SELECT CAMERA"))
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    // The narrowed list is fixed when this slot's action is chosen; choosing
                    // another room in the first slot later does not rebuild it. A room whose
                    // Cameras list is empty leaves this list empty.
                    if (FirstCommand.SelectedItem != null && FirstCommand.SelectedItem.ToString().Equals("SELECT ROOM") && FirstCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)FirstCommandParam.SelectedItem).Cameras)
                        {
                            // Each camera id is looked up through ReadCamerasInformation, which
                            // reloads the settings file once per id.
                            SecondCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }
                    }
                    else if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        // Without a room in the first slot, every camera in cameraSettings is
                        // offered.
                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            Camera camera = new Camera(item);
                            SecondCommandParam.Items.Add(camera);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString().Equals("SELECT KVM"))
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            // Built with the same parsing as the first slot's KVM list.
                            Kvm kvm = new Kvm(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("KVMNumber").Value), item.Element("KVMName").Value, item.Element("KVMDescription").Value, item.Element("KVMIPAddress").Value, int.Parse(item.Element("KVMPortsIn").Value), int.Parse(item.Element("KVMPortsOut").Value));
                            SecondCommandParam.Items.Add(kvm);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER"))
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                        {
                            // Built with the same parsing as the first slot's video mixer list.
                            VideoMixer mixer = new VideoMixer(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("VideoMixerNumber").Value), item.Element("VideoMixerName").Value, item.Element("VideoMixerDescription").Value, item.Element("VideoMixerIPAddress").Value, int.Parse(item.Element("VideoMixerPort").Value));
                            SecondCommandParam.Items.Add(mixer);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                        {
                            // Built with the same parsing as the first slot's contact list.
                            BQContact contact = new BQContact(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("BQContactNumber").Value), item.Element("BQContactName").Value, item.Element("BQContactDescription").Value, item.Element("BQContactIPAddress").Value);
                            SecondCommandParam.Items.Add(contact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString().Equals("KVM IN/OUT"))
                {
                    // Three-box layout for KVM IN/OUT, matching the first slot's margins.
                    SecondCommand.Margin = new Thickness(10, 10, 275, 0);
                    SecondCommandParam.Margin = new Thickness(150, 10, 145, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;
                    SecondCommandParam2.Visibility = Visibility.Visible;
                    // Cleared before refilling so repeated selections do not duplicate ports.
                    SecondCommandParam.Items.Clear();
                    SecondCommandParam2.Items.Clear();

                    // Fills the input box from kvm_ins and the output box from kvm_outs below.
                    foreach (Port port in kvm_ins)
                    {
                        SecondCommandParam.Items.Add(port);
                    }
                    foreach (Port port in kvm_outs)
                    {
                        SecondCommandParam2.Items.Add(port);
                    }
                }
                else
                {
                    // Other actions take no parameter, repeating the reset at the top of the
                    // handler.
                    SecondCommand.Margin = new Thickness(10, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Hidden;
                    SecondCommandParam2.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Returns the Camera built from the first cameraSettings child whose id attribute equals
        /// cameraId, or null when none matches. Loads the settings file on every call and throws
        /// FileNotFoundException when it is absent.
        /// </summary>
        private Camera ReadCamerasInformation(int cameraId)
        {
            log.Info("Started reading information for a camera (ID: " + cameraId.ToString() + ").");
            if (File.Exists(App.settings_file_path))
            {
                System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                Camera camera = null;

                foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    // A missing or non-numeric id attribute on any camera entry checked before the
                    // match makes this throw.
                    if (int.Parse(item.Attribute("id").Value) == cameraId)
                    {
                        camera = new Camera(item);
                        break;
                    }
                }

                log.Info("Finished reading information for a camera (ID: " + cameraId.ToString() + ").");

                return camera;
            }
            else
            {
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Third slot's handler; for SELECT CAMERA it narrows by the first slot's room, otherwise
        /// the second slot's, otherwise it offers every camera. The other actions behave as in the
        /// first slot's handler.
        /// </summary>
        private void ThirdCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ThirdCommandParam.Items.Clear();
            ThirdCommand.Margin = new Thickness(10, 10, 10, 0);
            ThirdCommandParam.Visibility = Visibility.Hidden;
            ThirdCommandParam2.Visibility = Visibility.Hidden;

            if (ThirdCommand.SelectedItem != null)
            {
                if (ThirdCommand.SelectedItem.ToString().Equals("SELECT ROOM"))
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        // Every room is offered, regardless of the other slots.
                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            Room room = new Room(item);
                            ThirdCommandParam.Items.Add(room);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString().Equals("SELECT CAMERA"))
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    // Earlier slots take priority: if both the first and second slots choose
                    // rooms, only the first slot's cameras are listed.
                    if (FirstCommand.SelectedItem != null && FirstCommand.SelectedItem.ToString().Equals("SELECT ROOM") && FirstCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)FirstCommandParam.SelectedItem).Cameras)
                        {
                            ThirdCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }
                    }
                    else if (SecondCommand.SelectedItem != null && SecondCommand.SelectedItem.ToString().Equals("SELECT ROOM") && SecondCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)SecondCommandParam.SelectedItem).Cameras)
                        {
                            ThirdCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }
                    }
                    else if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        // Without a room in either earlier slot, every camera in cameraSettings is
                        // offered.
                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            Camera camera = new Camera(item);
                            ThirdCommandParam.Items.Add(camera);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString().Equals("SELECT KVM"))
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            // Built with the same parsing as the other slots' KVM lists.
                            Kvm kvm = new Kvm(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("KVMNumber").Value), item.Element("KVMName").Value, item.Element("KVMDescription").Value, item.Element("KVMIPAddress").Value, int.Parse(item.Element("KVMPortsIn").Value), int.Parse(item.Element("KVMPortsOut").Value));
                            ThirdCommandParam.Items.Add(kvm);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER"))
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                        {
                            // Built with the same parsing as the other slots' video mixer lists.
                            VideoMixer mixer = new VideoMixer(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("VideoMixerNumber").Value), item.Element("VideoMixerName").Value, item.Element("VideoMixerDescription").Value, item.Element("VideoMixerIPAddress").Value, int.Parse(item.Element("VideoMixerPort").Value));
                            ThirdCommandParam.Items.Add(mixer);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                        {
                            // Built with the same parsing as the other slots' contact lists.
                            BQContact contact = new BQContact(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("BQContactNumber").Value), item.Element("BQContactName").Value, item.Element("BQContactDescription").Value, item.Element("BQContactIPAddress").Value);
                            ThirdCommandParam.Items.Add(contact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (ThirdCommand.SelectedItem.ToString().Equals("KVM IN/OUT"))
                {
                    // Three-box layout for KVM IN/OUT, matching the other slots' margins.
                    ThirdCommand.Margin = new Thickness(10, 10, 275, 0);
                    ThirdCommandParam.Margin = new Thickness(150, 10, 145, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;
                    ThirdCommandParam2.Visibility = Visibility.Visible;
                    // Cleared before refilling from the shared port lists.
                    ThirdCommandParam.Items.Clear();
                    ThirdCommandParam2.Items.Clear();

                    foreach (Port port in kvm_ins)
                    {
                        ThirdCommandParam.Items.Add(port);
                    }
                    foreach (Port port in kvm_outs)
                    {
                        ThirdCommandParam2.Items.Add(port);
                    }
                }
                else
                {
                    // Other actions take no parameter, repeating the reset at the top of the
                    // handler.
                    ThirdCommand.Margin = new Thickness(10, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Hidden;
                    ThirdCommandParam2.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Fourth slot's handler; for SELECT CAMERA it takes the cameras of the first slot among
        /// the first three that is SELECT ROOM with a room chosen, otherwise every camera. The
        /// other actions behave as in the first slot's handler.
        /// </summary>
        private void FourthCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FourthCommandParam.Items.Clear();
            FourthCommand.Margin = new Thickness(10, 10, 10, 0);
            FourthCommandParam.Visibility = Visibility.Hidden;
            FourthCommandParam2.Visibility = Visibility.Hidden;

            if (FourthCommand.SelectedItem != null)
            {
                if (FourthCommand.SelectedItem.ToString().Equals("SELECT ROOM"))
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        // Every room is offered, regardless of the other slots.
                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                        {
                            Room room = new Room(item);
                            FourthCommandParam.Items.Add(room);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString().Equals("SELECT CAMERA"))
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    // Checks the first, second and third slots in that order and uses the first
                    // one that is SELECT ROOM with a room selected.
                    if (FirstCommand.SelectedItem != null && FirstCommand.SelectedItem.ToString().Equals("SELECT ROOM") && FirstCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)FirstCommandParam.SelectedItem).Cameras)
                        {
                            FourthCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }
                    }
                    else if (SecondCommand.SelectedItem != null && SecondCommand.SelectedItem.ToString().Equals("SELECT ROOM") && SecondCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)SecondCommandParam.SelectedItem).Cameras)
                        {
                            FourthCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }
                    }
                    else if (ThirdCommand.SelectedItem != null && ThirdCommand.SelectedItem.ToString().Equals("SELECT ROOM") && ThirdCommandParam.SelectedItem != null)
                    {
                        foreach (int camera_id in ((Room)ThirdCommandParam.SelectedItem).Cameras)
                        {
                            FourthCommandParam.Items.Add(ReadCamerasInformation(camera_id));
                        }
                    }
                    else if (File.Exists(App.settings_file_path))
                    {
                        // Without a room in any earlier slot, every camera in cameraSettings is
                        // offered.
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                        {
                            Camera camera = new Camera(item);
                            FourthCommandParam.Items.Add(camera);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString().Equals("SELECT KVM"))
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                        {
                            // Built with the same parsing as the other slots' KVM lists.
                            Kvm kvm = new Kvm(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("KVMNumber").Value), item.Element("KVMName").Value, item.Element("KVMDescription").Value, item.Element("KVMIPAddress").Value, int.Parse(item.Element("KVMPortsIn").Value), int.Parse(item.Element("KVMPortsOut").Value));
                            FourthCommandParam.Items.Add(kvm);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString().Equals("SELECT VIDEO MIXER"))
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                        {
                            // Built with the same parsing as the other slots' video mixer lists.
                            VideoMixer mixer = new VideoMixer(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("VideoMixerNumber").Value), item.Element("VideoMixerName").Value, item.Element("VideoMixerDescription").Value, item.Element("VideoMixerIPAddress").Value, int.Parse(item.Element("VideoMixerPort").Value));
                            FourthCommandParam.Items.Add(mixer);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString().Equals("SELECT BQ CONTACT"))
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;

                    if (File.Exists(App.settings_file_path))
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(App.settings_file_path);

                        foreach (System.Xml.Linq.XElement item in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                        {
                            // Built with the same parsing as the other slots' contact lists.
                            BQContact contact = new BQContact(int.Parse(item.Attribute("id").Value), long.Parse(item.Element("BQContactNumber").Value), item.Element("BQContactName").Value, item.Element("BQContactDescription").Value, item.Element("BQContactIPAddress").Value);
                            FourthCommandParam.Items.Add(contact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (FourthCommand.SelectedItem.ToString().Equals("KVM IN/OUT"))
                {
                    // Three-box layout for KVM IN/OUT, matching the other slots' margins.
                    FourthCommand.Margin = new Thickness(10, 10, 275, 0);
                    FourthCommandParam.Margin = new Thickness(150, 10, 145, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;
                    FourthCommandParam2.Visibility = Visibility.Visible;
                    // Cleared before refilling from kvm_ins and kvm_outs, which the constructor
                    // last rebuilt.
                    FourthCommandParam.Items.Clear();
                    FourthCommandParam2.Items.Clear();

                    foreach (Port port in kvm_ins)
                    {
                        FourthCommandParam.Items.Add(port);
                    }
                    foreach (Port port in kvm_outs)
                    {
                        FourthCommandParam2.Items.Add(port);
                    }
                }
                else
                {
                    // Other actions take no parameter, repeating the reset at the top of the
                    // handler.
                    FourthCommand.Margin = new Thickness(10, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Hidden;
                    FourthCommandParam2.Visibility = Visibility.Hidden;
                }
            }
        }
    }
}
