/*
 * Edits the up-to-four actions a BoxTerminalMulti runs in one phase and stores them in the XML
 * settings file at App.settings_file_path. The constructor builds the KVM input-port list, fills
 * the four command combo boxes with the Display names of Enums.Actions and calls ReadKeysActions
 * to restore what is saved. Each command's SelectionChanged handler refills its parameter combo
 * from the settings file, the shared port list or the cameras of a room picked in an earlier slot.
 * ButtonOk_Click rewrites the phase element through AddKeyAction and saves only when every filled
 * slot validates, while ButtonClear_Click empties it after confirmation. Each read reloads the
 * file, and a missing file is logged and thrown as FileNotFoundException.
 */
using Camera_Control_Common;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Camera_Control.BQC_BTM.BoxTerminalMultis.BoxTerminalMultisActions
{
    public partial class AddActionsToBTMState : Window
    {
        /// <summary>
        /// Chooses which child of the BTM's settings entry is read and written. "CONNECTED",
        /// "TRANSITION" and "DISCONNECTED" map to BTMCONNECTEDActions, BTMTRANSITIONActions and
        /// BTMDISCONNECTEDActions. The comparisons are exact and case-sensitive, and any other
        /// value matches none of the branches.
        /// </summary>
        private string phase;
        /// <summary>
        /// Input ports offered for the KVM IN/OUT action. The field is static, so every instance of
        /// this window shares one list. Only the constructor changes it, clearing and refilling it,
        /// so the list reflects the settings read by the most recently built window.
        /// </summary>
        private static List<Port> kvm_ins = new List<Port>();
        /// <summary>
        /// The terminal being edited. Its Id locates the matching entry under
        /// BoxTerminalMultiSettings in every read and write, and its Number appears in the window
        /// title.
        /// </summary>
        BoxTerminalMulti BTM;
        /// <summary>
        /// Source of localized texts for the title and the message boxes. It is assigned only after
        /// InitializeComponent, so code earlier in the constructor cannot use it.
        /// </summary>
        private ResourceManager resourceManager;
        /// <summary>
        /// One NLog logger is shared by all instances. It traces when the user opens, edits, clears
        /// or leaves the configuration, and logs every missing settings file as an error before the
        /// exception is thrown.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reads the KVM port counts, builds the port list, fills the command lists and restores
        /// the saved actions, in that order. The port list must exist before ReadKeysActions,
        /// because restoring a KVM_IN_OUT action selects one of those ports. If the settings file
        /// is missing, the constructor throws FileNotFoundException and no window is shown.
        /// </summary>
        public AddActionsToBTMState(BoxTerminalMulti BTM, string phase)
        {
            log.Info("User started to configure actions for a BTM (ID: " + BTM.Id + ").");
            // The list is static, so it must be cleared first. Otherwise each new window would
            // append another run of ports after those left by the previous window, and the port
            // combos would show duplicates.
            kvm_ins.Clear();
            // get number of ports of the kvm's
            int maxNumberInPorts = 0;
            int maxNumberOutPorts = 0;
            // Every settings read in this window checks File.Exists first. When the file is
            // missing, the read logs an error and throws the same FileNotFoundException with the
            // expected path.
            if (File.Exists(App.settings_file_path))
            {
                // Each child of kvmSettings describes one KVM, and only the largest KVMPortsIn and
                // KVMPortsOut across all of them are kept. Example: KVMs with 4 and 8 input ports
                // give maxNumberInPorts = 8. A missing child element or a non-numeric value makes
                // this loop throw.
                var kvmSettingsEle = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("kvmSettings").Elements();
                foreach (XElement kvm in kvmSettingsEle)
                {
                    // The maximum starts at 0. With no KVM elements, or only KVMs reporting zero
                    // input ports, it stays 0.
                    if (Int32.Parse(kvm.Element("KVMPortsIn").Value) > maxNumberInPorts)
                    {
                        // The value is parsed a second time rather than reused from the
                        // comparison. Both parses read the same text, so they agree.
                        maxNumberInPorts = Int32.Parse(kvm.Element("KVMPortsIn").Value);
                    }
                    // The output-port maximum follows the same rule as the input ports, taking the
                    // largest KVMPortsOut across all KVMs.
                    if (Int32.Parse(kvm.Element("KVMPortsOut").Value) > maxNumberOutPorts)
                    {
                        maxNumberOutPorts = Int32.Parse(kvm.Element("KVMPortsOut").Value);
                    }

                }
                log.Info("Finished reading information about kvm's number of in and out ports");
            }
            else
            {
                log.Error("Settings file not found while trying to read kvm information. It should be placed or created in: " + App.settings_file_path);
                // Throwing here ends construction before InitializeComponent, so no controls are
                // created and the window never appears.
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }


            // Port numbers are offset by 1000 and start at 1001. With maxNumberInPorts = 8 the
            // list holds 1001 through 1008, and with 0 the loop never runs and the list stays
            // empty. AddKeyAction saves these numbers as the param of KVM_IN_OUT, and
            // ReadKeysActions matches them.
            for (int index = 1001; index <= maxNumberInPorts + 1000; index++)
            {
                // Each Port is built from its number alone. Both AddKeyAction and ReadKeysActions
                // read it back only through Port.Number.
                kvm_ins.Add(new Port(index));
            }

            // Both fields must be set before ReadKeysActions runs. It uses phase to choose the XML
            // element and BTM.Id to find the entry.
            this.phase = phase;

            this.BTM = BTM;
            // InitializeComponent creates the named controls used from here on: title, the four
            // command and parameter combos, and the grids. Touching them before this call fails
            // because they do not exist yet.
            InitializeComponent();
            this.resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            // The title joins the localized StrConfigure text, the raw phase string, the localized
            // StrConfigureActionsBTM1 text and "#" followed by the BTM number. For BTM number 3 in
            // phase CONNECTED, it reads "<StrConfigure> CONNECTED <StrConfigureActionsBTM1> #3".
            title.Content = resourceManager.GetString("StrConfigure") + " " + phase + " " +
                resourceManager.GetString("StrConfigureActionsBTM1") + " #" + BTM.Number;
            // Enum.GetValues returns the members sorted by underlying value, so every command
            // combo lists the actions in that order.
            Enums.Actions[] actionsList = Enum.GetValues<Enums.Actions>();

            // All four command lists start empty, so each ends up with exactly one entry per
            // action, in enum order.
            FirstCommand.Items.Clear();
            SecondCommand.Items.Clear();
            ThirdCommand.Items.Clear();
            FourthCommand.Items.Clear();

            foreach (Enums.Actions action in actionsList)
            {
                // Each entry shown is the Name of the action's DisplayAttribute, not the enum
                // identifier, so every Enums.Actions member needs a DisplayAttribute or
                // attributes[0] throws. The rest of the window compares these display strings,
                // such as "SELECT ROOM" or "KVM IN/OUT". The XML stores identifiers such as
                // SELECT_ROOM instead.
                DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                // All four combos receive the same entries in the same order, so one display name
                // is valid in any slot.
                FirstCommand.Items.Add(attributes[0].Name);
                SecondCommand.Items.Add(attributes[0].Name);
                ThirdCommand.Items.Add(attributes[0].Name);
                FourthCommand.Items.Add(attributes[0].Name);
            }

            // Saved selections are restored only after the lists are filled. Setting SelectedItem
            // to a display name takes effect only when that name is already an item of the combo.
            this.ReadKeysActions();

            // The handler captures the constructor's BTM argument, so it logs the Id of the
            // terminal this window was built for. It runs on Cancel, Ok, Clear and the title-bar
            // close button.
            this.Closing += (sender, e) =>
            {
                log.Info("User ended the configuration of actions for a BTM (ID: " + BTM.Id + ").");
            };
        }

        /// <summary>
        /// Resets all four slots, then finds this BTM's entry by id and replays its saved actions
        /// for the current phase, in document order, with the first action in slot one. Only the
        /// first four action elements are shown: a fifth or later one is counted by the loop but
        /// matches no branch. Throws FileNotFoundException when the settings file is missing.
        /// </summary>
        private void ReadKeysActions()
        {
            log.Info("Started reading actions associated to a BTM (ID: " + BTM.Id + ").");
            // Clean selections
            FirstCommand.SelectedIndex = -1;
            // A SelectedIndex of -1 means no selection. AddKeyAction therefore sees null in any
            // slot that the saved data does not refill.
            FirstCommandParam.SelectedIndex = -1;
            SecondCommand.SelectedIndex = -1;
            SecondCommandParam.SelectedIndex = -1;
            ThirdCommand.SelectedIndex = -1;
            ThirdCommandParam.SelectedIndex = -1;
            FourthCommand.SelectedIndex = -1;
            FourthCommandParam.SelectedIndex = -1;
            // Slots two to four start hidden. Each is shown only when the saved data holds an
            // action for it, or when the user presses its add button. No grid for slot one is
            // toggled here.
            SecondCommandGrid.Visibility = Visibility.Hidden;
            ThirdCommandGrid.Visibility = Visibility.Hidden;
            FourthCommandGrid.Visibility = Visibility.Hidden;

            // Read the configurations on the settings file
            if (File.Exists(App.settings_file_path))
            {
                // Each child of BoxTerminalMultiSettings is one terminal entry. Its integer id
                // attribute is compared with BTM.Id.
                var btmSettings = XDocument.Load(App.settings_file_path).
                                                        Element("cameracontrolsettings").
                                                        Element("BoxTerminalMultiSettings").Elements();
                foreach (XElement btm in btmSettings)
                {
                    // Entries are checked in document order until a match. Every entry before the
                    // match is also parsed, so one without a numeric id attribute throws even
                    // though it is not the one sought.
                    if (Int32.Parse(btm.Attribute("id").Value) == BTM.Id)
                    {
                        // actionsXML stays null when phase is none of the three known strings.
                        // Otherwise it is the phase's child element of the matching entry.
                        XElement actionsXML = null;
                        if (this.phase == "CONNECTED")
                        {
                            // The connected-phase actions live in the BTMCONNECTEDActions child of
                            // the terminal entry.
                            actionsXML = btm.Element("BTMCONNECTEDActions");
                        }
                        else if (this.phase == "TRANSITION")
                        {
                            // The transition-phase actions live in BTMTRANSITIONActions.
                            actionsXML = btm.Element("BTMTRANSITIONActions");

                        }
                        else if (this.phase == "DISCONNECTED")
                        {
                            // The disconnected-phase actions live in BTMDISCONNECTEDActions.
                            actionsXML = btm.Element("BTMDISCONNECTEDActions");
                        }
                        // Each child of the phase element is one action. Its text is an
                        // Enums.Actions identifier, and for parameterized actions its param
                        // attribute holds an id or port number. Example: a child with text
                        // SELECT_ROOM and param="2" restores slot one to the SELECT_ROOM action
                        // and the room whose Id is 2. An empty phase element leaves every slot
                        // cleared.
                        for (int i = 0; i < actionsXML.Elements().Count(); i++)
                        {
                            // The i == 0 branch hides slots two to four again, repeating the reset
                            // above. Later iterations make a slot visible only when an element
                            // exists at its position.
                            if (i == 0)
                            {
                                this.SecondCommandGrid.Visibility = Visibility.Hidden;
                                this.ThirdCommandGrid.Visibility = Visibility.Hidden;
                                this.FourthCommandGrid.Visibility = Visibility.Hidden;
                                // These six actions take a parameter, so their parameter combo
                                // must be restored as well. Any other action only needs its
                                // command selected.
                                if (actionsXML.Elements().ElementAt(0).Value == "SELECT_ROOM" ||
                                    actionsXML.Elements().ElementAt(0).Value == "SELECT_CAMERA" ||
                                    actionsXML.Elements().ElementAt(0).Value == "SELECT_KVM" ||
                                    actionsXML.Elements().ElementAt(0).Value == "SELECT_VIDEO_MIXER" ||
                                    actionsXML.Elements().ElementAt(0).Value == "SELECT_BQ_CONTACT" ||
                                    actionsXML.Elements().ElementAt(0).Value == "KVM_IN_OUT")
                                {
                                    // The enum is scanned for the member whose identifier equals
                                    // the saved text. The member's Display name is then selected,
                                    // because that is the text the combo holds.
                                    foreach (Enums.Actions action in Enum.GetValues<Enums.Actions>())
                                    {
                                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                        if (action.ToString() == actionsXML.Elements().ElementAt(0).Value)
                                        {
                                            // The command must be assigned first. The parameter
                                            // list below is iterated right after, so
                                            // FirstCommand_SelectionChanged must already have
                                            // filled it for this action. If the saved id matches
                                            // no item, the parameter stays unselected.
                                            FirstCommand.SelectedItem = attributes[0].Name;
                                            if (actionsXML.Elements().ElementAt(0).Value == "SELECT_ROOM")
                                            {
                                                // Each item is cast to Room, which holds because the
                                                // selection handler filled the list with rooms for
                                                // this action. The saved param is parsed again for
                                                // every item and compared with the room Id.
                                                foreach (Room room in FirstCommandParam.Items)
                                                {
                                                    if (room.Id == Int32.Parse(actionsXML.Elements().ElementAt(0).Attribute("param").Value))
                                                    {
                                                        FirstCommandParam.SelectedItem = room;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(0).Value == "SELECT_CAMERA")
                                            {
                                                // In slot one the camera list always contains every
                                                // camera in cameraSettings, since no earlier slot
                                                // can narrow it.
                                                foreach (Camera camera in FirstCommandParam.Items)
                                                {
                                                    if (camera.Id == Int32.Parse(actionsXML.Elements().ElementAt(0).Attribute("param").Value))
                                                    {
                                                        FirstCommandParam.SelectedItem = camera;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(0).Value == "SELECT_KVM")
                                            {
                                                // The list holds Kvm objects built from kvmSettings,
                                                // so the cast holds. The match is on the KVM's id
                                                // attribute, not on its number.
                                                foreach (Kvm kvm in FirstCommandParam.Items)
                                                {
                                                    if (kvm.Id == Int32.Parse(actionsXML.Elements().ElementAt(0).Attribute("param").Value))
                                                    {
                                                        FirstCommandParam.SelectedItem = kvm;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(0).Value == "SELECT_VIDEO_MIXER")
                                            {
                                                // Video mixers are matched the same way, by the id
                                                // attribute read into VideoMixer.Id.
                                                foreach (VideoMixer vm in FirstCommandParam.Items)
                                                {
                                                    if (vm.Id == Int32.Parse(actionsXML.Elements().ElementAt(0).Attribute("param").Value))
                                                    {
                                                        FirstCommandParam.SelectedItem = vm;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(0).Value == "SELECT_BQ_CONTACT")
                                            {
                                                // BQ contacts are matched by the id attribute read
                                                // into BQContact.Id.
                                                foreach (BQContact bqContact in FirstCommandParam.Items)
                                                {
                                                    if (bqContact.Id == Int32.Parse(actionsXML.Elements().ElementAt(0).Attribute("param").Value))
                                                    {
                                                        FirstCommandParam.SelectedItem = bqContact;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(0).Value == "KVM_IN_OUT")
                                            {
                                                // The param is split on commas, and only the text
                                                // before the first comma is used as the input port.
                                                // For "1003" or "1003,2" the selected port is 1003.
                                                // The number must be one of the ports in kvm_ins
                                                // (1001 upwards) to be found.
                                                int inPort = Int32.Parse(actionsXML.Elements().ElementAt(0).Attribute("param").Value.Split(',')[0]);
                                                foreach (Port port in FirstCommandParam.Items)
                                                {
                                                    // Ports are compared by number. A saved port above
                                                    // the current maximum, for example 1009 after a KVM
                                                    // shrank to eight inputs, finds nothing and stays
                                                    // unselected.
                                                    if (port.Number == inPort)
                                                    {
                                                        FirstCommandParam.SelectedItem = port;
                                                        break;
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    // A parameterless action only needs its command. The matching
                                    // Display name is selected and the loop stops. If the saved
                                    // text names no enum member, slot one stays empty.
                                    foreach (Enums.Actions action in Enum.GetValues<Enums.Actions>())
                                    {
                                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                        if (action.ToString() == actionsXML.Elements().ElementAt(0).Value)
                                        {
                                            FirstCommand.SelectedItem = attributes[0].Name;
                                            break;
                                        }
                                    }
                                }
                                
                            }
                            else if (i == 1)
                            {
                                // An element at position 1 makes slot two visible, so a saved
                                // second action is never left hidden.
                                this.SecondCommandGrid.Visibility = Visibility.Visible;
                                if (actionsXML.Elements().ElementAt(1).Value == "SELECT_ROOM" ||
                                     actionsXML.Elements().ElementAt(1).Value == "SELECT_CAMERA" ||
                                     actionsXML.Elements().ElementAt(1).Value == "SELECT_KVM" ||
                                     actionsXML.Elements().ElementAt(1).Value == "KVM_IN_OUT" ||
                                     actionsXML.Elements().ElementAt(1).Value == "SELECT_VIDEO_MIXER" ||
                                     actionsXML.Elements().ElementAt(1).Value == "SELECT_BQ_CONTACT")
                                {
                                    foreach (Enums.Actions action in Enum.GetValues<Enums.Actions>())
                                    {
                                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                        // The identifier-to-display-name lookup is the same as in
                                        // slot one, but it uses the element at position 1.
                                        if (action.ToString() == actionsXML.Elements().ElementAt(1).Value)
                                        {
                                            // For SELECT_CAMERA, SecondCommand_SelectionChanged
                                            // lists only the cameras of the room chosen in slot
                                            // one, when slot one holds SELECT ROOM with a room.
                                            // Slot one is restored before this point, so a saved
                                            // camera outside that room is not found here and stays
                                            // unselected.
                                            this.SecondCommand.SelectedItem = attributes[0].Name;
                                            if (actionsXML.Elements().ElementAt(1).Value == "SELECT_ROOM")
                                            {
                                                // The room list in slot two is never narrowed. It
                                                // always holds every entry of roomSettings.
                                                foreach (Room room in SecondCommandParam.Items)
                                                {
                                                    if (room.Id == Int32.Parse(actionsXML.Elements().ElementAt(1).Attribute("param").Value))
                                                    {
                                                        SecondCommandParam.SelectedItem = room;
                                                        break;
                                                    }
                                                }

                                            }
                                            else if (actionsXML.Elements().ElementAt(1).Value == "SELECT_CAMERA")
                                            {
                                                foreach (Camera camera in SecondCommandParam.Items)
                                                {
                                                    if (camera.Id == Int32.Parse(actionsXML.Elements().ElementAt(1).Attribute("param").Value))
                                                    {
                                                        SecondCommandParam.SelectedItem = camera;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(1).Value == "SELECT_KVM")
                                            {
                                                foreach (Kvm kvm in SecondCommandParam.Items)
                                                {
                                                    if (kvm.Id == Int32.Parse(actionsXML.Elements().ElementAt(1).Attribute("param").Value))
                                                    {
                                                        SecondCommandParam.SelectedItem = kvm;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(1).Value == "SELECT_VIDEO_MIXER")
                                            {
                                                foreach (VideoMixer vm in SecondCommandParam.Items)
                                                {
                                                    if (vm.Id == Int32.Parse(actionsXML.Elements().ElementAt(1).Attribute("param").Value))
                                                    {
                                                        SecondCommandParam.SelectedItem = vm;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(1).Value == "SELECT_BQ_CONTACT")
                                            {
                                                foreach (BQContact bqContact in SecondCommandParam.Items)
                                                {
                                                    if (bqContact.Id == Int32.Parse(actionsXML.Elements().ElementAt(1).Attribute("param").Value))
                                                    {
                                                        SecondCommandParam.SelectedItem = bqContact;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(1).Value == "KVM_IN_OUT")
                                            {
                                                // The port is parsed as in slot one: the number
                                                // before the first comma is matched against the
                                                // listed ports.
                                                int inPort = Int32.Parse(actionsXML.Elements().ElementAt(1).Attribute("param").Value.Split(',')[0]);
                                                foreach (Port port in SecondCommandParam.Items)
                                                {
                                                    if (port.Number == inPort)
                                                    {
                                                        SecondCommandParam.SelectedItem = port;
                                                        break;
                                                    }
                                                }
                                            }

                                        }

                                    }
                                }
                                else
                                {
                                    // A parameterless second action only selects its Display name.
                                    // The parameter combo stays hidden and empty.
                                    foreach (Enums.Actions action in Enum.GetValues<Enums.Actions>())
                                    {
                                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                        if (action.ToString() == actionsXML.Elements().ElementAt(1).Value)
                                        {
                                            this.SecondCommand.SelectedItem = attributes[0].Name;
                                            break;
                                        }
                                    }
                                }
                                
                            }
                            else if (i == 2)
                            {
                                // An element at position 2 shows slot three. Its camera list can
                                // be narrowed by a room chosen in slot one or, failing that, in
                                // slot two, and both are restored earlier in this loop.
                                this.ThirdCommandGrid.Visibility = Visibility.Visible;
                                if (actionsXML.Elements().ElementAt(2).Value == "SELECT_ROOM" ||
                                    actionsXML.Elements().ElementAt(2).Value == "SELECT_CAMERA" ||
                                    actionsXML.Elements().ElementAt(2).Value == "SELECT_KVM" ||
                                    actionsXML.Elements().ElementAt(2).Value == "SELECT_VIDEO_MIXER" ||
                                    actionsXML.Elements().ElementAt(2).Value == "KVM_IN_OUT" ||
                                    actionsXML.Elements().ElementAt(2).Value == "SELECT_BQ_CONTACT")
                                {
                                    foreach (Enums.Actions action in Enum.GetValues<Enums.Actions>())
                                    {
                                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                        if (action.ToString() == actionsXML.Elements().ElementAt(2).Value)
                                        {
                                            // Setting the command triggers
                                            // ThirdCommand_SelectionChanged, which fills
                                            // ThirdCommandParam before the loops below search it.
                                            this.ThirdCommand.SelectedItem = attributes[0].Name;
                                            if (actionsXML.Elements().ElementAt(2).Value == "SELECT_ROOM")
                                            {
                                                foreach (Room room in ThirdCommandParam.Items)
                                                {
                                                    // The saved param must be the room's integer id. A
                                                    // non-numeric value makes Int32.Parse throw, and
                                                    // restoring stops with the remaining slots not yet
                                                    // restored.
                                                    if (room.Id == Int32.Parse(
                                                        actionsXML.Elements().ElementAt(2).Attribute("param").Value))
                                                    {
                                                        ThirdCommandParam.SelectedItem = room;
                                                        break;
                                                    }
                                                }

                                            }
                                            else if (actionsXML.Elements().ElementAt(2).Value == "SELECT_CAMERA")
                                            {
                                                foreach (Camera camera in ThirdCommandParam.Items)
                                                {
                                                    if (camera.Id == Int32.Parse(actionsXML.Elements().ElementAt(2).Attribute("param").Value))
                                                    {
                                                        ThirdCommandParam.SelectedItem = camera;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(2).Value == "SELECT_KVM")
                                            {
                                                foreach (Kvm kvm in ThirdCommandParam.Items)
                                                {
                                                    if (kvm.Id == Int32.Parse(actionsXML.Elements().ElementAt(2).Attribute("param").Value))
                                                    {
                                                        ThirdCommandParam.SelectedItem = kvm;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(2).Value == "SELECT_VIDEO_MIXER")
                                            {
                                                foreach (VideoMixer vm in ThirdCommandParam.Items)
                                                {
                                                    if (vm.Id == Int32.Parse(actionsXML.Elements().ElementAt(2).Attribute("param").Value))
                                                    {
                                                        ThirdCommandParam.SelectedItem = vm;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(2).Value == "SELECT_BQ_CONTACT")
                                            {
                                                foreach (BQContact bqContact in ThirdCommandParam.Items)
                                                {
                                                    if (bqContact.Id == Int32.Parse(actionsXML.Elements().ElementAt(2).Attribute("param").Value))
                                                    {
                                                        ThirdCommandParam.SelectedItem = bqContact;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(2).Value == "KVM_IN_OUT")
                                            {
                                                // The port for slot three is parsed from the same
                                                // comma-separated form as in the earlier slots.
                                                int inPort = Int32.Parse(actionsXML.Elements().ElementAt(2).Attribute("param").Value.Split(',')[0]);
                                                foreach (Port port in ThirdCommandParam.Items)
                                                {
                                                    if (port.Number == inPort)
                                                    {
                                                        ThirdCommandParam.SelectedItem = port;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A parameterless third action selects only its Display name.
                                    foreach (Enums.Actions action in Enum.GetValues<Enums.Actions>())
                                    {
                                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                        if (action.ToString() == actionsXML.Elements().ElementAt(2).Value)
                                        {
                                            this.ThirdCommand.SelectedItem = attributes[0].Name;
                                            break;
                                        }
                                    }
                                }
                                
                            }
                            else if (i == 3)
                            {
                                // An element at position 3 shows slot four. Its camera list can be
                                // narrowed by a room in slot one, two or three, all restored
                                // earlier in this loop.
                                this.FourthCommandGrid.Visibility = Visibility.Visible;
                                if (actionsXML.Elements().ElementAt(3).Value == "SELECT_ROOM" ||
                                        actionsXML.Elements().ElementAt(3).Value == "SELECT_CAMERA" ||
                                        actionsXML.Elements().ElementAt(3).Value == "SELECT_KVM" ||
                                        actionsXML.Elements().ElementAt(3).Value == "SELECT_VIDEO_MIXER" ||
                                        actionsXML.Elements().ElementAt(3).Value == "KVM_IN_OUT" ||
                                        actionsXML.Elements().ElementAt(3).Value == "SELECT_BQ_CONTACT")
                                {
                                    foreach (Enums.Actions action in Enum.GetValues<Enums.Actions>())
                                    {
                                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                        if (action.ToString() == actionsXML.Elements().ElementAt(3).Value)
                                        {
                                            // Setting the command fills FourthCommandParam through
                                            // FourthCommand_SelectionChanged, so the search below
                                            // sees the right kind of items.
                                            this.FourthCommand.SelectedItem = attributes[0].Name;
                                            if (actionsXML.Elements().ElementAt(3).Value == "SELECT_ROOM")
                                            {
                                                foreach (Room room in FourthCommandParam.Items)
                                                {
                                                    if (room.Id == Int32.Parse(
                                                        actionsXML.Elements().ElementAt(3).Attribute("param").Value))
                                                    {
                                                        FourthCommandParam.SelectedItem = room;
                                                        break;
                                                    }
                                                }

                                            }
                                            else if (actionsXML.Elements().ElementAt(3).Value == "SELECT_CAMERA")
                                            {
                                                foreach (Camera camera in FourthCommandParam.Items)
                                                {
                                                    if (camera.Id == Int32.Parse(actionsXML.Elements().ElementAt(3).Attribute("param").Value))
                                                    {
                                                        FourthCommandParam.SelectedItem = camera;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(3).Value == "SELECT_KVM")
                                            {
                                                foreach (Kvm kvm in FourthCommandParam.Items)
                                                {
                                                    if (kvm.Id == Int32.Parse(actionsXML.Elements().ElementAt(3).Attribute("param").Value))
                                                    {
                                                        FourthCommandParam.SelectedItem = kvm;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(3).Value == "SELECT_VIDEO_MIXER")
                                            {
                                                foreach (VideoMixer vm in FourthCommandParam.Items)
                                                {
                                                    if (vm.Id == Int32.Parse(actionsXML.Elements().ElementAt(3).Attribute("param").Value))
                                                    {
                                                        FourthCommandParam.SelectedItem = vm;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(3).Value == "SELECT_BQ_CONTACT")
                                            {
                                                foreach (BQContact bqContact in FourthCommandParam.Items)
                                                {
                                                    if (bqContact.Id == Int32.Parse(actionsXML.Elements().ElementAt(3).Attribute("param").Value))
                                                    {
                                                        FourthCommandParam.SelectedItem = bqContact;
                                                        break;
                                                    }
                                                }
                                            }
                                            else if (actionsXML.Elements().ElementAt(3).Value == "KVM_IN_OUT")
                                            {
                                                // The port for slot four uses the same rule: the
                                                // number before the first comma, matched against
                                                // kvm_ins.
                                                int inPort = Int32.Parse(actionsXML.Elements().ElementAt(3).Attribute("param").Value.Split(',')[0]);
                                                foreach (Port port in FourthCommandParam.Items)
                                                {
                                                    if (port.Number == inPort)
                                                    {
                                                        FourthCommandParam.SelectedItem = port;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A parameterless fourth action selects only its Display name.
                                    foreach (Enums.Actions action in Enum.GetValues<Enums.Actions>())
                                    {
                                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                        if (action.ToString() == actionsXML.Elements().ElementAt(3).Value)
                                        {
                                            this.FourthCommand.SelectedItem = attributes[0].Name;
                                            break;
                                        }
                                    }
                                }
                                
                            }
                        }
                        // Only the first entry whose id matches is used. Later entries with the
                        // same id are ignored.
                        break;
                    }
                }
                // This is also logged when no entry has this id. In that case every slot stays
                // empty and slots two to four stay hidden.
                log.Info("Finished reading actions associated to a BTM (ID: " + BTM.Id + ").");
            }
            else
            {
                log.Error("Settings file not found while trying to read BTM information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Closes without writing the settings file, so every choice made in the window is
        /// discarded.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises the Closing handler from the constructor, which logs the end of the
            // configuration after this message.
            log.Info("User closed the window without saving. The BTM's actions won't be saved.");
            Close();
        }

        /// <summary>
        /// After the user confirms, empties this phase's action element for the BTM, saves the
        /// file, reloads it into the controls and closes. Answering No changes nothing and leaves
        /// the window open.
        /// </summary>
        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User pressed the button to clear actions of a BTM (ID: " + this.BTM.Id + ").");
            // The question and title are localized resource strings. Only the Yes result proceeds.
            var result = MessageBox.Show(resourceManager.GetString("StrClearKeyAssignation"),
                                                resourceManager.GetString("StrClearKeyAssignationTitle"),
                                                MessageBoxButton.YesNo,
                                                MessageBoxImage.Exclamation);
            if (result == MessageBoxResult.Yes)
            {
                log.Info("User choose to clear the actions.");
                if (File.Exists(App.settings_file_path))
                {
                    // The whole document is loaded so it can be changed in memory and written back
                    // in full.
                    var doc = XDocument.Load(App.settings_file_path);
                    var btmSettings = doc.Element("cameracontrolsettings").Element("BoxTerminalMultiSettings").Elements();
                    foreach (XElement btm in btmSettings)
                    {
                        // Only the entry whose id equals this BTM's Id is changed. Entries before
                        // it are still parsed on the way.
                        if (Int32.Parse(btm.Attribute("id").Value) == this.BTM.Id)
                        {
                            if (this.phase == "CONNECTED")
                            {
                                // RemoveNodes deletes every child of the phase element but keeps
                                // the element itself, so later saves and reads still find it.
                                btm.Element("BTMCONNECTEDActions").RemoveNodes();
                            } else if (this.phase == "TRANSITION")
                            {
                                btm.Element("BTMTRANSITIONActions").RemoveNodes();
                            } else if (this.phase == "DISCONNECTED")
                            {
                                btm.Element("BTMDISCONNECTEDActions").RemoveNodes();
                            }
                            // The save runs only inside the matching entry. If no entry has this
                            // id, nothing is written and the window stays open.
                            doc.Save(App.settings_file_path);
                            log.Info("User cleared " + phase + " actions of a BTM (ID: " + this.BTM.Id + ").");
                            // ReadKeysActions reloads the file just saved, so the controls show
                            // the emptied state before the window closes.
                            this.ReadKeysActions();
                            // Close raises the Closing handler, which logs the end of the
                            // configuration.
                            Close();
                            break;
                        }
                    }
                }
                else
                {
                    log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                }
            }
            else
            {
                log.Info("User choose not to clear the actions.");
            }
        }

        /// <summary>
        /// Replaces the stored actions of the current phase with the selections of the four slots.
        /// AddKeyAction changes the loaded document only in memory. When it returns null because a
        /// slot failed validation, the loop breaks before Save, so the file keeps its previous
        /// actions and the window stays open for correction.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                var doc = XDocument.Load(App.settings_file_path);
                // The document is loaded fresh on every click. Changes made elsewhere to the file
                // since the window opened are therefore kept, apart from this phase's actions.
                var btmSettings = doc.Element("cameracontrolsettings").Element("BoxTerminalMultiSettings").Elements();
                foreach (XElement btm in btmSettings)
                {
                    if (Int32.Parse(btm.Attribute("id").Value) == this.BTM.Id)
                    {
                        // actions also stays null when phase matches none of the three strings.
                        // That case likewise skips the save and leaves the window open.
                        XElement actions = null;
                        if (this.phase == "CONNECTED")
                        {
                            // Old actions are removed before new ones are appended, so the element
                            // ends up holding exactly the slots being saved, in slot order.
                            btm.Element("BTMCONNECTEDActions").RemoveNodes();
                            actions = AddKeyAction(btm.Element("BTMCONNECTEDActions"));
                            
                        }
                        else if (this.phase == "TRANSITION")
                        {
                            btm.Element("BTMTRANSITIONActions").RemoveNodes();
                            actions = AddKeyAction(btm.Element("BTMTRANSITIONActions"));
                            
                        }
                        else if (this.phase == "DISCONNECTED")
                        {
                            btm.Element("BTMDISCONNECTEDActions").RemoveNodes();
                            actions = AddKeyAction(btm.Element("BTMDISCONNECTEDActions"));
                            
                        }
                        // A null result may come after some slots were already appended to the
                        // in-memory element. Skipping Save discards those partial changes together
                        // with the document.
                        if (actions == null)
                        {
                            break;
                        }
                        // Save writes the whole document back to App.settings_file_path, including
                        // every other section loaded above.
                        doc.Save(App.settings_file_path);
                        log.Info("User edited an action associated to a BTM (ID: " + this.BTM.Id + ").");
                        Close();
                        // The break ends the search after the first matching entry, as in
                        // ReadKeysActions.
                        break;
                    }
                }
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Appends one BTMAction element per filled slot to key, checking slots one to four in
        /// order. It returns key on success, or null on the first failure after showing an error
        /// message. Slot one is required. Slots two to four are skipped when nothing is selected,
        /// whether or not their grid is visible.
        /// </summary>
        private XElement AddKeyAction(XElement key)
        {
            //Action 1
            if (FirstCommand.SelectedItem != null)
            {
                // KVM IN/OUT with a chosen port is handled first. KVM IN/OUT without a port falls
                // through to the final else below.
                if (FirstCommand.SelectedItem.ToString() == "KVM IN/OUT" && FirstCommandParam.SelectedItem != null) 
                {
                    Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
                    XElement actionXml = null;
                    // The loop does not stop at a match, so if two members shared a Display name,
                    // the last one would be written.
                    foreach (Enums.Actions action in actions)
                    {
                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                        if (attributes[0].Name == FirstCommand.SelectedItem.ToString())
                        {
                            // The enum value becomes the element's text as its identifier, for
                            // example SELECT_ROOM. ReadKeysActions compares that text with
                            // action.ToString().
                            actionXml = new XElement("BTMAction", action);
                        }
                    }
                    // For KVM IN/OUT the param is the port number alone, for example param="1003".
                    // ReadKeysActions reads the part before any comma, which here is the whole
                    // number.
                    actionXml.Add(new XAttribute("param", ((Port)FirstCommandParam.SelectedItem).Number));
                    // Add action to xml
                    key.Add(actionXml);
                }
				else
				{
					// The five selection actions need an item chosen in the parameter combo.
					// Without one, the user is told, and nothing from this slot or later slots is
					// added.
					if (FirstCommand.SelectedItem.ToString() == "SELECT ROOM" ||
                                 FirstCommand.SelectedItem.ToString() == "SELECT CAMERA" ||
                                 FirstCommand.SelectedItem.ToString() == "SELECT KVM" ||
                                 FirstCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER" ||
                                 FirstCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
					{
						if (FirstCommandParam.SelectedItem != null)
						{
							Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
							XElement actionXml = null;
							foreach (Enums.Actions action in actions)
							{
								DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
								if (attributes[0].Name == FirstCommand.SelectedItem.ToString())
								{
									actionXml = new XElement("BTMAction", action);
								}
							}

							// The param is the Id of the chosen object. The cast matches the type
							// the selection handler put into the list for that action, for example
							// a Room for SELECT ROOM.
							if (FirstCommand.SelectedItem.ToString() == "SELECT ROOM")
							{
								actionXml.Add(new XAttribute("param", ((Room)FirstCommandParam.SelectedItem).Id));
							}
							else if (FirstCommand.SelectedItem.ToString() == "SELECT CAMERA")
							{
								actionXml.Add(new XAttribute("param", ((Camera)FirstCommandParam.SelectedItem).Id));
							}
							else if (FirstCommand.SelectedItem.ToString() == "SELECT KVM")
							{
								actionXml.Add(new XAttribute("param", ((Kvm)FirstCommandParam.SelectedItem).Id));
							}
							else if (FirstCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
							{
								actionXml.Add(new XAttribute("param", ((VideoMixer)FirstCommandParam.SelectedItem).Id));
							}
							else if (FirstCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
							{
								actionXml.Add(new XAttribute("param", ((BQContact)FirstCommandParam.SelectedItem).Id));
							}
							// Add action to xml
							key.Add(actionXml);
						}
						else
						{
							// Returning null here stops ButtonOk_Click before it saves. Nothing
							// has been appended yet in slot one.
							log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to a BTM (ID: " + this.BTM.Id + ") without selecting the camera, the room or the kvm that will be selected once the key is pressed.");
							MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"),
									resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"),
									MessageBoxButton.OK,
									MessageBoxImage.Error);
							return null;
						}
					}
					else if (FirstCommand.SelectedItem.ToString() != "SELECT ROOM" &&
							 FirstCommand.SelectedItem.ToString() != "SELECT CAMERA" &&
							 FirstCommand.SelectedItem.ToString() != "SELECT KVM" &&
							 FirstCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" &&
							 FirstCommand.SelectedItem.ToString() != "SELECT BQ CONTACT" &&
							 FirstCommand.SelectedItem.ToString() != "KVM IN/OUT")
					{
						// Any action outside the six parameterized ones is written as a bare
						// element with no param attribute.
						Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
						XElement actionXml = null;
						foreach (Enums.Actions action in actions)
						{
							DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
							if (attributes[0].Name == FirstCommand.SelectedItem.ToString())
							{
								actionXml = new XElement("BTMAction", action);
							}
						}
						// Add action to xml
						key.Add(actionXml);
					}
					else
					{
						// This branch is reached only by KVM IN/OUT without a chosen port. The
						// first branch takes KVM IN/OUT with a port, the if above takes the five
						// selection actions, and the else-if takes everything else. The message
						// shown is the one used for a missing room or camera.
						log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to a BTM (ID: " + this.BTM.Id + ") without selecting the camera, the room or the kvm that will be selected once the key is pressed.");
						MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"),
								resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"),
								MessageBoxButton.OK,
								MessageBoxImage.Error);
						return null;
					}
				}
            }
            else
            {
                // Slot one must hold an action. With none selected, nothing is added and null is
                // returned, so this method never produces an empty phase element.
                // ButtonClear_Click is the path in this window that empties it.
                log.Warn("User tried to assign actions to a BTM (ID: " + this.BTM.Id + ") without selecting a valid action.");
                MessageBox.Show(resourceManager.GetString("StrAssignationActionNotSelected"),
                                    resourceManager.GetString("StrAssignationActionNotSelectedTitle"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                return null;
            }
            // Action 2
            if (SecondCommand.SelectedItem != null)
            {
                // Slot two follows the same rules as slot one, except that an empty command is
                // simply skipped instead of rejected.
                if (SecondCommand.SelectedItem.ToString() == "KVM IN/OUT" && SecondCommandParam.SelectedItem != null)
                {
                    Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
                    XElement actionXml = null;
                    foreach (Enums.Actions action in actions)
                    {
                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                        if (attributes[0].Name == SecondCommand.SelectedItem.ToString())
                        {
                            actionXml = new XElement("BTMAction", action);
                        }
                    }
                    // The port number of the chosen Port is written as the param, just as in slot
                    // one.
                    actionXml.Add(new XAttribute("param", ((Port)SecondCommandParam.SelectedItem).Number));
                    // Add action to xml
                    key.Add(actionXml);
                }
				else
				{
					if (SecondCommand.SelectedItem.ToString() == "SELECT ROOM" ||
                                 SecondCommand.SelectedItem.ToString() == "SELECT CAMERA" ||
                                 SecondCommand.SelectedItem.ToString() == "SELECT KVM" ||
                                 SecondCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER" ||
                                 SecondCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
					{
						// A selection action in slot two with no parameter returns null. Slot
						// one's element has already been appended in memory, but it is dropped
						// because ButtonOk_Click does not save.
						if (SecondCommandParam.SelectedItem != null)
						{
							Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
							XElement actionXml = null;
							foreach (Enums.Actions action in actions)
							{
								DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
								if (attributes[0].Name == SecondCommand.SelectedItem.ToString())
								{
									actionXml = new XElement("BTMAction", action);
								}
							}
							
							// The type of the param source follows the command text. A camera
							// limited to a room's cameras is still saved by its own camera Id.
							if (SecondCommand.SelectedItem.ToString() == "SELECT ROOM")
							{
								actionXml.Add(new XAttribute("param", ((Room)SecondCommandParam.SelectedItem).Id));
							}
							else if (SecondCommand.SelectedItem.ToString() == "SELECT CAMERA")
							{
								actionXml.Add(new XAttribute("param", ((Camera)SecondCommandParam.SelectedItem).Id));
							}
							else if (SecondCommand.SelectedItem.ToString() == "SELECT KVM")
							{
								actionXml.Add(new XAttribute("param", ((Kvm)SecondCommandParam.SelectedItem).Id));
							}
							else if (SecondCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
							{
								actionXml.Add(new XAttribute("param", ((VideoMixer)SecondCommandParam.SelectedItem).Id));
							}
							else if (SecondCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
							{
								actionXml.Add(new XAttribute("param", ((BQContact)SecondCommandParam.SelectedItem).Id));
							}
							// Add action to xml
							key.Add(actionXml);
						}
						else
						{
							log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to a BTM (ID: " + this.BTM.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
							MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"),
									resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"),
									MessageBoxButton.OK,
									MessageBoxImage.Error);
							return null;
						}
					}
					else if (SecondCommand.SelectedItem.ToString() != "SELECT ROOM" &&
							 SecondCommand.SelectedItem.ToString() != "SELECT CAMERA" &&
							 SecondCommand.SelectedItem.ToString() != "SELECT KVM" &&
							 SecondCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" &&
							 SecondCommand.SelectedItem.ToString() != "SELECT BQ CONTACT" &&
							 SecondCommand.SelectedItem.ToString() != "KVM IN/OUT")
					{
						// Parameterless actions in slot two get a bare element appended after slot
						// one's.
						Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
						XElement actionXml = null;
						foreach (Enums.Actions action in actions)
						{
							DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
							if (attributes[0].Name == SecondCommand.SelectedItem.ToString())
							{
								actionXml = new XElement("BTMAction", action);
							}
						}

						// Add action to xml
						key.Add(actionXml);
					}
					else
					{
						// As in slot one, only KVM IN/OUT without a port reaches this branch.
						log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to a BTM (ID: " + this.BTM.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
						MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"),
								resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"),
								MessageBoxButton.OK,
								MessageBoxImage.Error);
						return null;
					}
				}
            }
            // Action 3
            if (ThirdCommand.SelectedItem != null)
            {
                // Slot three repeats slot two's rules. It is checked only after slots one and two
                // have been appended.
                if (ThirdCommand.SelectedItem.ToString() == "KVM IN/OUT" && ThirdCommandParam.SelectedItem != null)
                {
                    Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
                    XElement actionXml = null;
                    foreach (Enums.Actions action in actions)
                    {
                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                        if (attributes[0].Name == ThirdCommand.SelectedItem.ToString())
                        {
                            actionXml = new XElement("BTMAction", action);
                        }
                    }
                    // Slot three's port is saved as its number alone.
                    actionXml.Add(new XAttribute("param", ((Port)ThirdCommandParam.SelectedItem).Number));
                    // Add action to xml
                    key.Add(actionXml);
                }
                else
                {
                    if (ThirdCommand.SelectedItem.ToString() == "SELECT ROOM" ||
                         ThirdCommand.SelectedItem.ToString() == "SELECT CAMERA" ||
                         ThirdCommand.SelectedItem.ToString() == "SELECT KVM" ||
                         ThirdCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER" ||
                         ThirdCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                    {
                        // A missing parameter here returns null with the elements of slots one and
                        // two already appended in memory. They are discarded along with the
                        // unsaved document.
                        if (ThirdCommandParam.SelectedItem != null)
                        {
                            Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
                            XElement actionXml = null;
                            foreach (Enums.Actions action in actions)
                            {
                                DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                if (attributes[0].Name == ThirdCommand.SelectedItem.ToString())
                                {
                                    actionXml = new XElement("BTMAction", action);
                                }
                            }

                            if (ThirdCommand.SelectedItem.ToString() == "SELECT ROOM")
                            {
                                actionXml.Add(new XAttribute("param", ((Room)ThirdCommandParam.SelectedItem).Id));
                            }
                            else if (ThirdCommand.SelectedItem.ToString() == "SELECT CAMERA")
                            {
                                actionXml.Add(new XAttribute("param", ((Camera)ThirdCommandParam.SelectedItem).Id));
                            }
                            else if (ThirdCommand.SelectedItem.ToString() == "SELECT KVM")
                            {
                                actionXml.Add(new XAttribute("param", ((Kvm)ThirdCommandParam.SelectedItem).Id));
                            }
                            else if (ThirdCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                            {
                                actionXml.Add(new XAttribute("param", ((VideoMixer)ThirdCommandParam.SelectedItem).Id));
                            }
                            else if (ThirdCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                            {
                                actionXml.Add(new XAttribute("param", ((BQContact)ThirdCommandParam.SelectedItem).Id));
                            }
                            // Add action to xml
                            key.Add(actionXml);
                        }
                        else
                        {
                            log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to a BTM (ID: " + this.BTM.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                            MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"),
                                    resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                            return null;
                        }
                    }
                    else if (ThirdCommand.SelectedItem.ToString() != "SELECT ROOM" &&
                             ThirdCommand.SelectedItem.ToString() != "SELECT CAMERA" &&
                             ThirdCommand.SelectedItem.ToString() != "SELECT KVM" &&
                             ThirdCommand.SelectedItem.ToString() != "SELECT BQ CONTACT" &&
                             ThirdCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" &&
                             ThirdCommand.SelectedItem.ToString() != "KVM IN/OUT")
                    {
                        // Any remaining action is saved without a param, after the earlier slots'
                        // elements.
                        Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
                        XElement actionXml = null;
                        foreach (Enums.Actions action in actions)
                        {
                            DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                            if (attributes[0].Name == ThirdCommand.SelectedItem.ToString())
                            {
                                actionXml = new XElement("BTMAction", action);
                            }
                        }

                        // Add action to xml
                        key.Add(actionXml);
                    }
                    else
                    {
                        // Only KVM IN/OUT without a port in slot three reaches this message.
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to a BTM (ID: " + this.BTM.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"),
                                resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        return null;
                    }
                }
            }
            // Action 4
            if (FourthCommand.SelectedItem != null)
            {
                // Slot four follows the same rules. After it, key holds the actions of every
                // filled slot in slot order.
                if (FourthCommand.SelectedItem.ToString() == "KVM IN/OUT" && FourthCommandParam.SelectedItem != null)
                {
                    Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
                    XElement actionXml = null;
                    foreach (Enums.Actions action in actions)
                    {
                        DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                        if (attributes[0].Name == FourthCommand.SelectedItem.ToString())
                        {
                            actionXml = new XElement("BTMAction", action);
                        }
                    }
                    // Slot four's port is saved as its number alone.
                    actionXml.Add(new XAttribute("param", ((Port)FourthCommandParam.SelectedItem).Number));
                    // Add action to xml
                    key.Add(actionXml);
                }
                else
                {
                    if (FourthCommand.SelectedItem.ToString() == "SELECT ROOM" ||
                         FourthCommand.SelectedItem.ToString() == "SELECT CAMERA" ||
                         FourthCommand.SelectedItem.ToString() == "SELECT KVM" ||
                         FourthCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER" ||
                         FourthCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                    {
                        // A missing parameter in slot four returns null even though slots one to
                        // three passed, so nothing is saved.
                        if (FourthCommandParam.SelectedItem != null)
                        {
                            Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
                            XElement actionXml = null;
                            foreach (Enums.Actions action in actions)
                            {
                                DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                                if (attributes[0].Name == FourthCommand.SelectedItem.ToString())
                                {
                                    actionXml = new XElement("BTMAction", action);
                                }
                            }

                            if (FourthCommand.SelectedItem.ToString() == "SELECT ROOM")
                            {
                                actionXml.Add(new XAttribute("param", ((Room)FourthCommandParam.SelectedItem).Id));
                            }
                            else if (FourthCommand.SelectedItem.ToString() == "SELECT CAMERA")
                            {
                                actionXml.Add(new XAttribute("param", ((Camera)FourthCommandParam.SelectedItem).Id));
                            }
                            else if (FourthCommand.SelectedItem.ToString() == "SELECT KVM")
                            {
                                actionXml.Add(new XAttribute("param", ((Kvm)FourthCommandParam.SelectedItem).Id));
                            }
                            else if (FourthCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
                            {
                                actionXml.Add(new XAttribute("param", ((VideoMixer)FourthCommandParam.SelectedItem).Id));
                            }
                            else if (FourthCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
                            {
                                actionXml.Add(new XAttribute("param", ((BQContact)FourthCommandParam.SelectedItem).Id));
                            }
                            // Add action to xml
                            key.Add(actionXml);
                        }
                        else
                        {
                            log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to a BTM (ID: " + this.BTM.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                            MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"),
                                    resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                            return null;
                        }
                    }
                    else if (FourthCommand.SelectedItem.ToString() != "SELECT ROOM" &&
                             FourthCommand.SelectedItem.ToString() != "SELECT CAMERA" &&
                             FourthCommand.SelectedItem.ToString() != "SELECT KVM" &&
                             FourthCommand.SelectedItem.ToString() != "SELECT BQ CONTACT" &&
                             FourthCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" &&
                             FourthCommand.SelectedItem.ToString() != "KVM IN/OUT")
                    {
                        Enums.Actions[] actions = Enum.GetValues<Enums.Actions>();
                        XElement actionXml = null;
                        foreach (Enums.Actions action in actions)
                        {
                            DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false) as DisplayAttribute[];
                            if (attributes[0].Name == FourthCommand.SelectedItem.ToString())
                            {
                                actionXml = new XElement("BTMAction", action);
                            }
                        }

                        // Add action to xml
                        key.Add(actionXml);
                    }
                    else
                    {
                        // Only KVM IN/OUT without a port in slot four reaches this message.
                        log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to a BTM (ID: " + this.BTM.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
                        MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"),
                                resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        return null;
                    }
                }
            }

            // key is returned as passed in, now with its new children. ButtonOk_Click only checks
            // the result for null.
            return key;
        }

        /// <summary>
        /// The add buttons only reveal a grid and select nothing. AddKeyAction skips a revealed
        /// slot that has no command.
        /// </summary>
        private void ButtonAddSecondCommand_Click(object sender, RoutedEventArgs e)
        {
            this.SecondCommandGrid.Visibility = Visibility.Visible;
        }

        private void ButtonAddThirdCommand_Click(object sender, RoutedEventArgs e)
        {
            this.ThirdCommandGrid.Visibility = Visibility.Visible;
        }

        private void ButtonAddFourthCommand_Click(object sender, RoutedEventArgs e)
        {
            this.FourthCommandGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Rebuilds slot one's parameter combo whenever its command changes. The list is emptied
        /// and hidden and the command combo given full width. For a parameterized action, the
        /// command combo is then narrowed to the left and the parameter combo shown on the right
        /// and filled. Lists from the settings file are read fresh each time.
        /// </summary>
        private void FirstCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing first also drops the previous parameter selection, so switching commands
            // never carries an old room or camera into a different action.
            FirstCommandParam.Items.Clear();
            FirstCommand.Margin = new Thickness(10, 10, 10, 0);
            FirstCommandParam.Visibility = Visibility.Hidden;
            // SelectedItem is null after ReadKeysActions sets SelectedIndex to -1. The slot is
            // then left with a hidden, empty parameter combo.
            if (FirstCommand.SelectedItem != null)
            {
                if (FirstCommand.SelectedItem.ToString() == "SELECT ROOM")
                {
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    // A right margin of 220 shrinks the command combo to the left part of its row,
                    // while the parameter combo, with a left margin of 220, takes the right part.
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;
                    if (File.Exists(App.settings_file_path))
                    {
                        var roomSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("roomSettings").Elements();
                        foreach (XElement room in roomSettings)
                        {
                            // Each roomSettings child becomes a Room object. AddKeyAction later
                            // saves its Id, and ReadKeysActions matches on it.
                            Room roomElement = new Room(room);
                            FirstCommandParam.Items.Add(roomElement);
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
                        // Slot one always lists every configured camera.
                        var cameraSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("cameraSettings").Elements();
                        foreach (XElement camera in cameraSettings)
                        {
                            Camera cameraElement = new Camera(camera);
                            FirstCommandParam.Items.Add(cameraElement);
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
                        var kvmSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("kvmSettings").Elements();
                        foreach (XElement kvm in kvmSettings)
                        {
                            // A Kvm is built from the id attribute and six child elements. Any
                            // missing element, or a non-numeric value where parsed, makes this
                            // throw before the list is shown. KVMNumber is parsed as a 64-bit
                            // value.
                            Kvm kvmElement = new Kvm(Int32.Parse(kvm.Attribute("id").Value), Int64.Parse(kvm.Element("KVMNumber").Value), kvm.Element("KVMName").Value, kvm.Element("KVMDescription").Value, kvm.Element("KVMIPAddress").Value, Int32.Parse(kvm.Element("KVMPortsIn").Value), Int32.Parse(kvm.Element("KVMPortsOut").Value));
                            FirstCommandParam.Items.Add(kvmElement);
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
                        var videoMixerSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("videoMixerSettings").Elements();
                        foreach (XElement videoMixer in videoMixerSettings)
                        {
                            // A VideoMixer is built from the id attribute and five child elements.
                            // VideoMixerNumber is parsed as 64-bit and VideoMixerPort as 32-bit.
                            VideoMixer videoMixerElement = new VideoMixer(Int32.Parse(videoMixer.Attribute("id").Value), Int64.Parse(videoMixer.Element("VideoMixerNumber").Value), videoMixer.Element("VideoMixerName").Value, videoMixer.Element("VideoMixerDescription").Value, videoMixer.Element("VideoMixerIPAddress").Value, Int32.Parse(videoMixer.Element("VideoMixerPort").Value));
                            FirstCommandParam.Items.Add(videoMixerElement);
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
                        var bqContactSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("BQContactSettings").Elements();
                        foreach (XElement bqContacts in bqContactSettings)
                        {
                            // A BQContact is built from the id attribute and four child elements,
                            // with BQContactNumber parsed as 64-bit.
                            BQContact bqContact = new BQContact(Int32.Parse(bqContacts.Attribute("id").Value), Int64.Parse(bqContacts.Element("BQContactNumber").Value), bqContacts.Element("BQContactName").Value, bqContacts.Element("BQContactDescription").Value, bqContacts.Element("BQContactIPAddress").Value);
                            FirstCommandParam.Items.Add(bqContact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if(FirstCommand.SelectedItem.ToString() == "KVM IN/OUT")
                {
                    FirstCommand.Margin = new Thickness(10, 10, 220, 0);
                    FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Visible;
                    // This Clear repeats the one at the top. The combo is then filled from the
                    // shared kvm_ins list built in the constructor, for example 1001 to 1008 for
                    // eight input ports.
                    FirstCommandParam.Items.Clear();
                    foreach (Port port in kvm_ins)
                    {
                        FirstCommandParam.Items.Add(port);
                    }
                }
                else
                {
                    // Parameterless actions keep the full-width command combo and a hidden, empty
                    // parameter combo, which AddKeyAction ignores for them.
                    FirstCommand.Margin = new Thickness(10, 10, 10, 0);
                    FirstCommandParam.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Works like slot one's handler. The difference is that SELECT CAMERA is narrowed to the
        /// cameras of the room chosen in slot one, when slot one holds SELECT ROOM with a room
        /// picked.
        /// </summary>
        private void SecondCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SecondCommandParam.Items.Clear();
            SecondCommand.Margin = new Thickness(10, 10, 10, 0);
            SecondCommandParam.Visibility = Visibility.Hidden;
            if (SecondCommand.SelectedItem != null)
            {
                if (SecondCommand.SelectedItem.ToString() == "SELECT ROOM")
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;
                    if (File.Exists(App.settings_file_path))
                    {
                        var roomSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("roomSettings").Elements();
                        foreach (XElement room in roomSettings)
                        {
                            Room roomElement = new Room(room);
                            SecondCommandParam.Items.Add(roomElement);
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
                    // The null-conditional ?. lets this test run while slot one is empty. Example:
                    // slot one holds SELECT ROOM with a room whose Cameras are 3 and 5, so this
                    // list holds exactly those two cameras, looked up by id. Otherwise all cameras
                    // are listed.
                    if (FirstCommand.SelectedItem?.ToString() == "SELECT ROOM" && FirstCommandParam.SelectedItem != null)
                    {
                        // Room.Cameras yields camera ids. Each id is resolved by
                        // ReadCamerasInformation, which loads the settings file again once per id.
                        foreach (int cameraId in ((Room)FirstCommandParam.SelectedItem).Cameras)
                        {
                            SecondCommandParam.Items.Add(ReadCamerasInformation(cameraId));
                        }
                        // Returning skips the full camera list below, so the room's cameras
                        // replace the full list rather than being added to it.
                        return;
                    }

                    if (File.Exists(App.settings_file_path))
                    {
                        var cameraSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("cameraSettings").Elements();
                        foreach (XElement camera in cameraSettings)
                        {
                            Camera cameraElement = new Camera(camera);
                            SecondCommandParam.Items.Add(cameraElement);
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
                        var kvmSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("kvmSettings").Elements();
                        foreach (XElement kvm in kvmSettings)
                        {
                            // KVMs are built for slot two exactly as for slot one, from the id
                            // attribute and six child elements.
                            Kvm kvmElement = new Kvm(Int32.Parse(kvm.Attribute("id").Value), Int64.Parse(kvm.Element("KVMNumber").Value), kvm.Element("KVMName").Value, kvm.Element("KVMDescription").Value, kvm.Element("KVMIPAddress").Value, Int32.Parse(kvm.Element("KVMPortsIn").Value), Int32.Parse(kvm.Element("KVMPortsOut").Value));
                            SecondCommandParam.Items.Add(kvmElement);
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
                        var videoMixerSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("videoMixerSettings").Elements();
                        foreach (XElement videoMixer in videoMixerSettings)
                        {
                            VideoMixer videoMixerElement = new VideoMixer(Int32.Parse(videoMixer.Attribute("id").Value), Int64.Parse(videoMixer.Element("VideoMixerNumber").Value), videoMixer.Element("VideoMixerName").Value, videoMixer.Element("VideoMixerDescription").Value, videoMixer.Element("VideoMixerIPAddress").Value, Int32.Parse(videoMixer.Element("VideoMixerPort").Value));
                            SecondCommandParam.Items.Add(videoMixerElement);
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
                        var bqContactSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("BQContactSettings").Elements();
                        foreach (XElement bqContacts in bqContactSettings)
                        {
                            BQContact bqContact = new BQContact(Int32.Parse(bqContacts.Attribute("id").Value), Int64.Parse(bqContacts.Element("BQContactNumber").Value), bqContacts.Element("BQContactName").Value, bqContacts.Element("BQContactDescription").Value, bqContacts.Element("BQContactIPAddress").Value);
                            SecondCommandParam.Items.Add(bqContact);
                        }
                    }
                    else
                    {
                        log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                        throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    }
                }
                else if (SecondCommand.SelectedItem.ToString() == "KVM IN/OUT")
                {
                    SecondCommand.Margin = new Thickness(10, 10, 220, 0);
                    SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Visible;
                    SecondCommandParam.Items.Clear();
                    // Slot two offers the same shared ports as slot one.
                    foreach (Port port in kvm_ins)
                    {
                        SecondCommandParam.Items.Add(port);
                    }
                }
                else
                {
                    SecondCommand.Margin = new Thickness(10, 10, 10, 0);
                    SecondCommandParam.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Looks up one camera by id in cameraSettings, loading the file on each call, and builds a
        /// Camera from the first element whose id matches. Returns null when no element has that
        /// id, and throws FileNotFoundException when the file is missing.
        /// </summary>
        private Camera ReadCamerasInformation(int cameraId)
        {
            log.Info("Started reading information for a camera (ID: " + cameraId + ").");
            if (File.Exists(App.settings_file_path))
            {
                var cameraSettings = XDocument.Load(App.settings_file_path).
                                                                Element("cameracontrolsettings").
                                                                Element("cameraSettings").Elements();
                Camera resultCamera = null;
                foreach (XElement camera in cameraSettings)
                {
                    // Every camera element before the match must have a numeric id attribute, or
                    // Int32.Parse throws.
                    if (Int32.Parse(camera.Attribute("id").Value) == cameraId)
                    {
                        resultCamera = new Camera(camera);
                        break;
                    }
                }
                log.Info("Finished reading information for a camera (ID: " + cameraId + ").");
                return resultCamera;
            }
            log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
            throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
        }

        /// <summary>
        /// For slot three, SELECT CAMERA is narrowed by the first of slots one and two that holds
        /// SELECT ROOM with a room chosen, and slot one wins when both do. Example: slot one room A
        /// and slot two room B list the cameras of room A.
        /// </summary>
        private void ThirdCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ThirdCommandParam.Items.Clear();
            ThirdCommand.Margin = new Thickness(10, 10, 10, 0);
            ThirdCommandParam.Visibility = Visibility.Hidden;
            if (ThirdCommand.SelectedItem != null)
            {
                if (ThirdCommand.SelectedItem.ToString() == "SELECT ROOM")
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;
                    if (File.Exists(App.settings_file_path))
                    {
                        var roomSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("roomSettings").Elements();
                        foreach (XElement room in roomSettings)
                        {
                            Room roomElement = new Room(room);
                            ThirdCommandParam.Items.Add(roomElement);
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
                    // Slot one is checked first and returns after filling, so slot two's room is
                    // never consulted when slot one supplies one.
                    if (FirstCommand.SelectedItem?.ToString() == "SELECT ROOM" && FirstCommandParam.SelectedItem != null)
                    {
                        foreach (int cameraId in ((Room)FirstCommandParam.SelectedItem).Cameras)
                        {
                            ThirdCommandParam.Items.Add(ReadCamerasInformation(cameraId));
                        }
                        return;
                    }
                    // Checked only when slot one did not supply a room.
                    if (SecondCommand.SelectedItem?.ToString() == "SELECT ROOM" && SecondCommandParam.SelectedItem != null)
                    {
                        foreach (int cameraId in ((Room)SecondCommandParam.SelectedItem).Cameras)
                        {
                            ThirdCommandParam.Items.Add(ReadCamerasInformation(cameraId));
                        }
                        return;

                    }

                    // No earlier slot supplied a room, so every configured camera is listed.
                    if (File.Exists(App.settings_file_path))
                    {
                        var cameraSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("cameraSettings").Elements();
                        foreach (XElement camera in cameraSettings)
                        {
                            Camera cameraElement = new Camera(camera);
                            ThirdCommandParam.Items.Add(cameraElement);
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
                        var kvmSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("kvmSettings").Elements();
                        foreach (XElement kvm in kvmSettings)
                        {
                            Kvm kvmElement = new Kvm(Int32.Parse(kvm.Attribute("id").Value), Int64.Parse(kvm.Element("KVMNumber").Value), kvm.Element("KVMName").Value, kvm.Element("KVMDescription").Value, kvm.Element("KVMIPAddress").Value, Int32.Parse(kvm.Element("KVMPortsIn").Value), Int32.Parse(kvm.Element("KVMPortsOut").Value));
                            ThirdCommandParam.Items.Add(kvmElement);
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
                        var videoMixerSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("videoMixerSettings").Elements();
                        foreach (XElement videoMixer in videoMixerSettings)
                        {
                            VideoMixer videoMixerElement = new VideoMixer(Int32.Parse(videoMixer.Attribute("id").Value), Int64.Parse(videoMixer.Element("VideoMixerNumber").Value), videoMixer.Element("VideoMixerName").Value, videoMixer.Element("VideoMixerDescription").Value, videoMixer.Element("VideoMixerIPAddress").Value, Int32.Parse(videoMixer.Element("VideoMixerPort").Value));
                            ThirdCommandParam.Items.Add(videoMixerElement);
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
                        var bqContactSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("BQContactSettings").Elements();
                        foreach (XElement bqContacts in bqContactSettings)
                        {
                            BQContact bqContact = new BQContact(Int32.Parse(bqContacts.Attribute("id").Value), Int64.Parse(bqContacts.Element("BQContactNumber").Value), bqContacts.Element("BQContactName").Value, bqContacts.Element("BQContactDescription").Value, bqContacts.Element("BQContactIPAddress").Value);
                            ThirdCommandParam.Items.Add(bqContact);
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
                    ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
                    ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Visible;
                    ThirdCommandParam.Items.Clear();
                    // Slot three offers the same shared ports, numbered from 1001.
                    foreach (Port port in kvm_ins)
                    {
                        ThirdCommandParam.Items.Add(port);
                    }
                }
                else
                {
                    ThirdCommand.Margin = new Thickness(10, 10, 10, 0);
                    ThirdCommandParam.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// For slot four, SELECT CAMERA takes its room from slot one, two or three, checked in that
        /// order, and uses the first that holds SELECT ROOM with a room chosen. Example: slots two
        /// and three with rooms B and C, and slot one empty, list room B's cameras.
        /// </summary>
        private void FourthCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FourthCommandParam.Items.Clear();
            FourthCommand.Margin = new Thickness(10, 10, 10, 0);
            FourthCommandParam.Visibility = Visibility.Hidden;
            if (FourthCommand.SelectedItem != null)
            {
                if (FourthCommand.SelectedItem.ToString() == "SELECT ROOM")
                {
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;
                    if (File.Exists(App.settings_file_path))
                    {
                        var roomSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("roomSettings").Elements();
                        foreach (XElement room in roomSettings)
                        {
                            Room roomElement = new Room(room);
                            FourthCommandParam.Items.Add(roomElement);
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
                    // Slot one's room has the highest priority. Its cameras are listed and the
                    // later checks are skipped.
                    if (FirstCommand.SelectedItem?.ToString() == "SELECT ROOM" && FirstCommandParam.SelectedItem != null)
                    {
                        foreach (int cameraId in ((Room)FirstCommandParam.SelectedItem).Cameras)
                        {
                            FourthCommandParam.Items.Add(ReadCamerasInformation(cameraId));
                        }
                        return;
                    }
                    // Checked only when slot one supplied no room.
                    if (SecondCommand.SelectedItem?.ToString() == "SELECT ROOM" && SecondCommandParam.SelectedItem != null)
                    {
                        foreach (int cameraId in ((Room)SecondCommandParam.SelectedItem).Cameras)
                        {
                            FourthCommandParam.Items.Add(ReadCamerasInformation(cameraId));
                        }
                        return;

                    }
                    // Checked only when neither slot one nor slot two supplied a room.
                    if (ThirdCommand.SelectedItem?.ToString() == "SELECT ROOM" && ThirdCommandParam.SelectedItem != null)
                    {
                        foreach (int cameraId in ((Room)ThirdCommandParam.SelectedItem).Cameras)
                        {
                            FourthCommandParam.Items.Add(ReadCamerasInformation(cameraId));
                        }
                        return;

                    }

                    // Reached when no earlier slot supplies a room, so every configured camera is
                    // listed.
                    if (File.Exists(App.settings_file_path))
                    {
                        var cameraSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("cameraSettings").Elements();
                        foreach (XElement camera in cameraSettings)
                        {
                            Camera cameraElement = new Camera(camera);
                            FourthCommandParam.Items.Add(cameraElement);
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
                        var kvmSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("kvmSettings").Elements();
                        foreach (XElement kvm in kvmSettings)
                        {
                            Kvm kvmElement = new Kvm(Int32.Parse(kvm.Attribute("id").Value), Int64.Parse(kvm.Element("KVMNumber").Value), kvm.Element("KVMName").Value, kvm.Element("KVMDescription").Value, kvm.Element("KVMIPAddress").Value, Int32.Parse(kvm.Element("KVMPortsIn").Value), Int32.Parse(kvm.Element("KVMPortsOut").Value));
                            FourthCommandParam.Items.Add(kvmElement);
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
                        var videoMixerSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("videoMixerSettings").Elements();
                        foreach (XElement videoMixer in videoMixerSettings)
                        {
                            VideoMixer videoMixerElement = new VideoMixer(Int32.Parse(videoMixer.Attribute("id").Value), Int64.Parse(videoMixer.Element("VideoMixerNumber").Value), videoMixer.Element("VideoMixerName").Value, videoMixer.Element("VideoMixerDescription").Value, videoMixer.Element("VideoMixerIPAddress").Value, Int32.Parse(videoMixer.Element("VideoMixerPort").Value));
                            FourthCommandParam.Items.Add(videoMixerElement);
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
                        var bqContactSettings = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("BQContactSettings").Elements();
                        foreach (XElement bqContacts in bqContactSettings)
                        {
                            BQContact bqContact = new BQContact(Int32.Parse(bqContacts.Attribute("id").Value), Int64.Parse(bqContacts.Element("BQContactNumber").Value), bqContacts.Element("BQContactName").Value, bqContacts.Element("BQContactDescription").Value, bqContacts.Element("BQContactIPAddress").Value);
                            FourthCommandParam.Items.Add(bqContact);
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
                    FourthCommand.Margin = new Thickness(10, 10, 220, 0);
                    FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Visible;
                    FourthCommandParam.Items.Clear();
                    // Slot four offers the same shared ports as the other slots.
                    foreach (Port port in kvm_ins)
                    {
                        FourthCommandParam.Items.Add(port);
                    }
                }
                else
                {
                    // Any other action leaves slot four's parameter combo hidden and empty,
                    // matching AddKeyAction, which writes no param for it.
                    FourthCommand.Margin = new Thickness(10, 10, 10, 0);
                    FourthCommandParam.Visibility = Visibility.Hidden;
                }
            }
        }
    }
}
