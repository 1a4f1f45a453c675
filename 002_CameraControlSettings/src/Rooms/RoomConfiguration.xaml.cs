/*
 * Provides a window that edits one room's entry in the XML settings file: the recording PC's IP
 * address and up to four KVM output port assignments. The constructor fills four KVM combo boxes
 * from the kvmSettings section. It then calls readKeysActions, which selects the stored KVM and
 * port for each slot. Choosing a KVM refills its paired port combo box through the
 * SelectionChanged handlers. ButtonOk_Click checks the IP address and the KVM/port pairs before
 * writing them back, while ButtonClear_Click replaces the room's configuration with a blank one.
 * Each read or write reloads the file from App.settings_file_path and throws FileNotFoundException
 * when it is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Camera_Control_Common;
using NLog;
using Camera_Control.Resources;


namespace Camera_Control.Rooms
{
    /// <summary>
    /// Interaction logic for RoomConfiguration.xaml
    /// </summary>
    public partial class RoomConfiguration : Window
    {
        /// <summary>
        /// The room being edited; its Id locates the room's element under roomSettings and its
        /// Number is shown in the window title.
        /// </summary>
        private Room room;
        /// <summary>
        /// Source of the localized title and message box texts; it is set in the constructor before
        /// any button handler can use it.
        /// </summary>
        private ResourceManager resourceManager;

        private static readonly NLog.ILogger log = LogManager.GetCurrentClassLogger();

        public RoomConfiguration(Room room)
        {
            log.Info("User started to configure actions for a room (ID: " + room.Id + ").");

            this.room = room;
            // Named controls such as title and the combo boxes exist only after
            // InitializeComponent, so every control access below must follow this call.
            InitializeComponent();

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            title.Content = resourceManager.GetString("StrConfigRoom") + " #" + room.Number;

            // The port combo boxes (the ones ending in 2) are emptied here and are refilled only
            // by the SelectionChanged handlers once a KVM is chosen in the paired box.
            FirstCommand.Items.Clear();
            SecondCommand.Items.Clear();
            ThirdCommand.Items.Clear();
            FourthCommand.Items.Clear();
            FirstCommand2.Items.Clear();
            SecondCommand2.Items.Clear();
            ThirdCommand2.Items.Clear();
            FourthCommand2.Items.Clear();

            // Load all kvm's information for the available Combobox choices (in kvms section)
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Assumes cameracontrolsettings and kvmSettings exist and that every KVM entry has
                // numeric id, number and port fields; otherwise parsing throws and the window is
                // not created.
                foreach (XElement kvm_element in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    Kvm kvm = new Kvm(
                                        int.Parse(kvm_element.Attribute("id").Value),
                                        long.Parse(kvm_element.Element("KVMNumber").Value),
                                        kvm_element.Element("KVMName").Value,
                                        kvm_element.Element("KVMDescription").Value,
                                        kvm_element.Element("KVMIPAddress").Value,
                                        int.Parse(kvm_element.Element("KVMPortsIn").Value),
                                        int.Parse(kvm_element.Element("KVMPortsOut").Value));
                    // The same Kvm instance is added to all four KVM boxes, so each slot can pick
                    // any configured KVM; the port boxes stay empty until a KVM is selected.
                    this.FirstCommand.Items.Add(kvm);
                    this.SecondCommand.Items.Add(kvm);
                    this.ThirdCommand.Items.Add(kvm);
                    this.FourthCommand.Items.Add(kvm);
                }
            }
            else
            {
                log.Error("Settings file not found while trying to read kvms information. It should be placed or created in: " + App.settings_file_path);
                // Without the file the window can't be built, so the exception reaches whoever
                // constructs the window.
                throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            // Must run after the KVM lists are filled, because it restores stored selections by
            // searching these items.
            readKeysActions();

            // Closing is raised for each way the window closes (Cancel, OK, Clear or the title
            // bar), so the end of configuration is logged in every case.
            this.Closing += (object sender, System.ComponentModel.CancelEventArgs e) =>
            {
                log.Info("User ended the configuration of a room (ID: " + room.Id + ").");
            };
        }

        /// <summary>
        /// Resets all eight selections and hides rows two to four, then finds this room in the file
        /// and restores each stored output port. A port whose KVMId is "0" or whose value is empty
        /// stays unset, and rows two to four become visible only when their port holds a setting.
        /// </summary>
        private void readKeysActions()
        {
            log.Info("Started reading configuration associated to a room (ID: " + room.Id + ").");

            // Reset comboboxes selected items
            FirstCommand.SelectedIndex = -1;
            FirstCommand2.SelectedIndex = -1;
            SecondCommand.SelectedIndex = -1;
            SecondCommand2.SelectedIndex = -1;
            ThirdCommand.SelectedIndex = -1;
            ThirdCommand2.SelectedIndex = -1;
            FourthCommand.SelectedIndex = -1;
            FourthCommand2.SelectedIndex = -1;

            // Reset the visibility of options' rows
            SecondCommandGrid.Visibility = Visibility.Hidden;
            ThirdCommandGrid.Visibility = Visibility.Hidden;
            FourthCommandGrid.Visibility = Visibility.Hidden;

            if (File.Exists(App.settings_file_path))
            {
                var doc = XDocument.Load(App.settings_file_path);

                foreach (var element in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                {
                    // Room ids are compared as integers; the first matching room is used and the
                    // break at the end of this block stops the scan.
                    if (int.Parse(element.Attribute("id").Value) == room.Id)
                    {
                        RoomRecordingPCIPAddress.Text = element.Element("RoomConfiguration").Element("RecordingPCIPAddress").Value;

                        // Assumes RoomConfiguration holds RecordingPCIPAddress and KVMOutputPorts,
                        // the layout that ButtonClear_Click writes.
                        foreach (XElement ele in element.Element("RoomConfiguration").Element("KVMOutputPorts").Elements())
                        {
                            string number = ele.Attribute("number").Value;

                            // The number attribute is matched as text, so only ports "1" to "4"
                            // are restored and any other number is ignored.
                            switch (number)
                            {
                                // Row one is never hidden in this method, so unlike the other
                                // cases it needs no visibility change.
                                case "1":
                                    // KVMId "0" with no text is the blank form written by
                                    // ButtonClear_Click and is treated as no assignment.
                                    if (ele.Attribute("KVMId").Value != "0" && ele.Value != "")
                                    {
                                        foreach (Camera_Control_Common.Kvm kvm in FirstCommand.Items)
                                        {
                                            if (kvm.Id == int.Parse(ele.Attribute("KVMId").Value))
                                            {
                                                // Setting SelectedItem raises
                                                // FirstCommand_SelectionChanged, which fills
                                                // FirstCommand2 with this KVM's ports; the port
                                                // search below depends on that happening first.
                                                FirstCommand.SelectedItem = kvm;
                                                break;
                                            }
                                        }

                                        // Port items are ints added by the selection handler, so
                                        // the stored text is parsed and compared numerically. For
                                        // example, a stored "3002" is selected only if the KVM has
                                        // at least two output ports. If no KVM had the stored id,
                                        // the list is still empty and no port is selected.
                                        foreach (int port_out in FirstCommand2.Items)
                                        {
                                            if (port_out == int.Parse(ele.Value))
                                            {
                                                FirstCommand2.SelectedItem = port_out;
                                                break;
                                            }
                                        }
                                    }
                                    
                                    break;
                                case "2":
                                    if (ele.Attribute("KVMId").Value != "0" && ele.Value != "")
                                    {
                                        foreach (Camera_Control_Common.Kvm kvm in SecondCommand.Items)
                                        {
                                            if (kvm.Id == int.Parse(ele.Attribute("KVMId").Value))
                                            {
                                                SecondCommand.SelectedItem = kvm;
                                                break;
                                            }
                                        }

                                        foreach (int port_out in SecondCommand2.Items)
                                        {
                                            if (port_out == int.Parse(ele.Value))
                                            {
                                                SecondCommand2.SelectedItem = port_out;
                                                break;
                                            }
                                        }

                                        // Only rows that hold a stored pair are revealed; empty
                                        // rows stay hidden until their add button is pressed.
                                        SecondCommandGrid.Visibility = Visibility.Visible;
                                    }

                                    break;
                                case "3":
                                    if (ele.Attribute("KVMId").Value != "0" && ele.Value != "")
                                    {
                                        foreach (Camera_Control_Common.Kvm kvm in ThirdCommand.Items)
                                        {
                                            if (kvm.Id == int.Parse(ele.Attribute("KVMId").Value))
                                            {
                                                ThirdCommand.SelectedItem = kvm;
                                                break;
                                            }
                                        }

                                        foreach (int port_out in ThirdCommand2.Items)
                                        {
                                            if (port_out == int.Parse(ele.Value))
                                            {
                                                ThirdCommand2.SelectedItem = port_out;
                                                break;
                                            }
                                        }

                                        ThirdCommandGrid.Visibility = Visibility.Visible;
                                    }

                                    break;
                                case "4":
                                    if (ele.Attribute("KVMId").Value != "0" && ele.Value != "")
                                    {
                                        foreach (Camera_Control_Common.Kvm kvm in FourthCommand.Items)
                                        {
                                            if (kvm.Id == int.Parse(ele.Attribute("KVMId").Value))
                                            {
                                                FourthCommand.SelectedItem = kvm;
                                                break;
                                            }
                                        }

                                        foreach (int port_out in FourthCommand2.Items)
                                        {
                                            if (port_out == int.Parse(ele.Value))
                                            {
                                                FourthCommand2.SelectedItem = port_out;
                                                break;
                                            }
                                        }

                                        FourthCommandGrid.Visibility = Visibility.Visible;
                                    }

                                    break;
                            }
                        }

                        // Stops after this room, since the room's configuration has been read.
                        break;
                    }
                }

                log.Info("Finished reading configuration associated to a room (ID: " + room.Id + ").");
            }
            else
            {
                log.Error("Settings file not found while trying to read rooms information. It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Builds a Kvm from the kvmSettings entry whose id attribute equals kvmId, reading the
        /// same seven fields as the constructor. It returns null when no entry matches.
        /// </summary>
        private Kvm readKvmInformation(int kvmId)
        {
            log.Info("Started reading information for a kvm (ID: " + kvmId + ").");

            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);
                Kvm kvm = null;

                foreach (XElement element in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    if (int.Parse(element.Attribute("id").Value) == kvmId)
                    {
                        kvm = new Kvm(
                                    int.Parse(element.Attribute("id").Value),
                                    long.Parse(element.Element("KVMNumber").Value),
                                    element.Element("KVMName").Value,
                                    element.Element("KVMDescription").Value,
                                    element.Element("KVMIPAddress").Value,
                                    int.Parse(element.Element("KVMPortsIn").Value),
                                    int.Parse(element.Element("KVMPortsOut").Value));
                        break;
                    }
                }

                log.Info("Finished reading information for a kvm (ID: " + kvmId + ").");

                return kvm;
            }
            else
            {
                log.Error("Settings file not found while trying to read kvm's information. It should be placed or created in: " + App.settings_file_path);
                throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The room's configuration won't be saved.");

            // Nothing has been written to the file yet, so closing discards all edits made in the
            // window.
            this.Close();
        }

        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User pressed the button to clear a room (ID: " + room.Id + ") configuration.");

            // Asks for confirmation first; only Yes rewrites the file, and any other answer leaves
            // it untouched.
            MessageBoxResult result = MessageBox.Show(resourceManager.GetString("StrClearRoomConfig"), resourceManager.GetString("StrClearRoomConfigTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                log.Info("User choose to clear the room's configuration.");

                if (File.Exists(App.settings_file_path))
                {
                    XDocument doc = XDocument.Load(App.settings_file_path);

                    foreach (var element in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                    {
                        if (int.Parse(element.Attribute("id").Value) == room.Id)
                        {
                            // The old element is removed and a fresh one is appended, so
                            // RoomConfiguration ends up as the room's last child.
                            element.Element("RoomConfiguration").Remove();

                            // The blank structure has an empty IP address, an empty device id and
                            // four ports with KVMId 0 and no text. readKeysActions skips ports in
                            // this form, and ButtonOk_Click later fills them in.
                            XElement RoomConfigurationElement = new XElement("RoomConfiguration");

                            RoomConfigurationElement.Add(new XElement("RecordingPCIPAddress"));
                            RoomConfigurationElement.Add(new XElement("RecordingPCDeviceId"));

                            XElement KVMOutputPorts = new XElement("KVMOutputPorts");

                            XElement kvmOutputPort1 = new XElement("KVMOutputPort");
                            kvmOutputPort1.Add(new XAttribute("number", 1));
                            kvmOutputPort1.Add(new XAttribute("KVMId", 0));

                            XElement kvmOutputPort2 = new XElement("KVMOutputPort");
                            kvmOutputPort2.Add(new XAttribute("number", 2));
                            kvmOutputPort2.Add(new XAttribute("KVMId", 0));

                            XElement kvmOutputPort3 = new XElement("KVMOutputPort");
                            kvmOutputPort3.Add(new XAttribute("number", 3));
                            kvmOutputPort3.Add(new XAttribute("KVMId", 0));

                            XElement kvmOutputPort4 = new XElement("KVMOutputPort");
                            kvmOutputPort4.Add(new XAttribute("number", 4));
                            kvmOutputPort4.Add(new XAttribute("KVMId", 0));

                            KVMOutputPorts.Add(kvmOutputPort1, kvmOutputPort2, kvmOutputPort3, kvmOutputPort4);

                            RoomConfigurationElement.Add(KVMOutputPorts);
                            element.Add(RoomConfigurationElement);

                            // The window closes right after saving. If no room in the file has
                            // this id, nothing is saved and the window stays open.
                            doc.Save(App.settings_file_path);

                            this.Close();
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
            else
            {
                log.Info("User choose not to clear the room's configuration.");
            }
        }

        /// <summary>
        /// Saves only when the room is found, the IP address passes ValidateIPv4 and every KVM/port
        /// pair is complete. Otherwise it shows an error and leaves the window open so the user can
        /// correct the input.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                var doc = XDocument.Load(App.settings_file_path);

                foreach (var element in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                {
                    if (int.Parse(element.Attribute("id").Value) == room.Id)
                    {
                        // The IP check decides between saving and the error branch; a failure
                        // reaches the else branch and nothing is saved.
                        if (ValidateIPv4(RoomRecordingPCIPAddress.Text))
                        {
                            XElement roomConfigurationElement = element.Element("RoomConfiguration");
                            // Edits go into the in-memory document only; any exit before doc.Save
                            // drops them, because the file is reloaded on each call.
                            roomConfigurationElement.Element("RecordingPCIPAddress").Value = RoomRecordingPCIPAddress.Text;

                            // Adds the element when it is absent, so the room matches the layout
                            // that ButtonClear_Click writes.
                            if (roomConfigurationElement.Element("RecordingPCDeviceId") == null)
                            {
                                roomConfigurationElement.Add(new XElement("RecordingPCDeviceId"));
                            }

                            // Each slot needs both a KVM and a port, or neither. For example, a
                            // KVM chosen in row two with no port fails here, while a fully empty
                            // row two passes.
                            if (FirstCommand.SelectedItem != null && FirstCommand2.SelectedItem == null ||
                                FirstCommand.SelectedItem == null && FirstCommand2.SelectedItem != null ||
                                SecondCommand.SelectedItem != null && SecondCommand2.SelectedItem == null ||
                                SecondCommand.SelectedItem == null && SecondCommand2.SelectedItem != null ||
                                ThirdCommand.SelectedItem != null && ThirdCommand2.SelectedItem == null ||
                                ThirdCommand.SelectedItem == null && ThirdCommand2.SelectedItem != null ||
                                FourthCommand.SelectedItem != null && FourthCommand2.SelectedItem == null ||
                                FourthCommand.SelectedItem == null && FourthCommand2.SelectedItem != null)
                            {
                                log.Warn("User tried to configure a room's kvm output port without specifying the port to be selected");

                                MessageBox.Show(resourceManager.GetString("StrPortNotConfigured"), resourceManager.GetString("StrPortNotConfiguredTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                // The break leaves the room loop before Save, so the IP change
                                // made above is dropped along with the document.
                                break;
                            }

                                // Ports are matched by their number attribute. A slot with both
                                // selections writes the port number as the element's text and the
                                // KVM's Id into KVMId; for example, KVM id 2 with port 3003 gives
                                // KVMId="2" and text "3003".
                                foreach (XElement ele in roomConfigurationElement.Element("KVMOutputPorts").Elements())
                            {
                                if (int.Parse(ele.Attribute("number").Value) == 1)
                                {
                                    // An empty row is skipped rather than reset, so it leaves the
                                    // stored assignment for that port as it was.
                                    if (FirstCommand.SelectedItem != null && FirstCommand2.SelectedItem != null)
                                    {
                                        ele.Value = FirstCommand2.SelectedItem.ToString();
                                        ele.Attribute("KVMId").Value = ((Kvm)FirstCommand.SelectedItem).Id.ToString();
                                    }
                                }
                                else if (int.Parse(ele.Attribute("number").Value) == 2)
                                {
                                    if (SecondCommand.SelectedItem != null && SecondCommand2.SelectedItem != null)
                                    {
                                        ele.Value = SecondCommand2.SelectedItem.ToString();
                                        ele.Attribute("KVMId").Value = ((Kvm)SecondCommand.SelectedItem).Id.ToString();
                                    }
                                }
                                else if (int.Parse(ele.Attribute("number").Value) == 3)
                                {
                                    if (ThirdCommand.SelectedItem != null && ThirdCommand2.SelectedItem != null)
                                    {
                                        ele.Value = ThirdCommand2.SelectedItem.ToString();
                                        ele.Attribute("KVMId").Value = ((Kvm)ThirdCommand.SelectedItem).Id.ToString();
                                    }
                                }
                                else if (int.Parse(ele.Attribute("number").Value) == 4)
                                {
                                    if (FourthCommand.SelectedItem != null && FourthCommand2.SelectedItem != null)
                                    {
                                        ele.Value = FourthCommand2.SelectedItem.ToString();
                                        ele.Attribute("KVMId").Value = ((Kvm)FourthCommand.SelectedItem).Id.ToString();
                                    }
                                }
                            }

                            doc.Save(App.settings_file_path);
                            this.Close();
                            break;
                        }
                        else
                        {
                            log.Warn("User tried to save a room providing a value to be assigned to room's recording PC IP address that is written in a wrong format.");

                            MessageBox.Show(resourceManager.GetString("StrWrongRecordingPCIPAddress"), resourceManager.GetString("StrWrongRecordingPCIPAddressTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }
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
        /// Only reveals the row and changes no selection; rows are hidden again only by
        /// readKeysActions when the window opens.
        /// </summary>
        private void ButtonAddSecondCommand_Click(object sender, RoutedEventArgs e)
        {
            SecondCommandGrid.Visibility = Visibility.Visible;
        }

        private void ButtonAddThirdCommand_Click(object sender, RoutedEventArgs e)
        {
            ThirdCommandGrid.Visibility = Visibility.Visible;
        }

        private void ButtonAddFourthCommand_Click(object sender, RoutedEventArgs e)
        {
            FourthCommandGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Accepts a dotted IPv4 address only when it has exactly four parts and each part fits in
        /// a byte.
        /// </summary>
        private bool ValidateIPv4(string ipString)
        {
            // Splitting on '.' yields one part more than there are dots, so "1.2.3" gives three
            // parts and fails the length check.
            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            return splitValues.All(r => byte.TryParse(r, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing));
        }

        /// <summary>
        /// Rebuilds the port list for the chosen KVM, numbering ports from 3001 to 3000 plus
        /// PortsOut; for example, PortsOut 4 gives 3001 to 3004. Clearing first drops any port
        /// chosen for the previous KVM.
        /// </summary>
        private void FirstCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.FirstCommand2.Items.Clear();
            for (int i = 3001; i <= ((Camera_Control_Common.Kvm)FirstCommand.SelectedItem).PortsOut + 3000; i++)
                this.FirstCommand2.Items.Add(i);
        }

        /// <summary>
        /// Uses the same port numbering as FirstCommand_SelectionChanged, for row two.
        /// </summary>
        private void SecondCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SecondCommand2.Items.Clear();
            for (int i = 3001; i <= ((Camera_Control_Common.Kvm)SecondCommand.SelectedItem).PortsOut + 3000; i++)
                this.SecondCommand2.Items.Add(i);
        }

        /// <summary>
        /// Uses the same port numbering as FirstCommand_SelectionChanged, for row three.
        /// </summary>
        private void ThirdCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ThirdCommand2.Items.Clear();
            for (int i = 3001; i <= ((Camera_Control_Common.Kvm)ThirdCommand.SelectedItem).PortsOut + 3000; i++)
                this.ThirdCommand2.Items.Add(i);
        }

        /// <summary>
        /// Uses the same port numbering as FirstCommand_SelectionChanged, for row four.
        /// </summary>
        private void FourthCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.FourthCommand2.Items.Clear();
            for (int i = 3001; i <= ((Camera_Control_Common.Kvm)FourthCommand.SelectedItem).PortsOut + 3000; i++)
                this.FourthCommand2.Items.Add(i);
        }
    }
}
