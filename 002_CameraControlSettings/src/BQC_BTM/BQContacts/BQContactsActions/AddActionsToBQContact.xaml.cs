/*
 * Lets the user choose up to four actions that one BQ Contact input port runs in one phase
 * (CONNECTED, TRANSITION or DISCONNECTED), and stores them in the XML settings file at
 * App.settings_file_path. The constructor builds KVM port lists from the largest in and out port
 * counts in kvmSettings. It fills the four command combo boxes with the Display names of the
 * Actions enum, then calls ReadKeysActions to reselect what the file already holds for this
 * contact, port and phase. Each command's SelectionChanged handler fills that row's parameter
 * boxes, and restoring parameters depends on those lists being filled. ButtonOk_Click empties the
 * phase element and rebuilds it through addKeyAction, saving only on a non-null result;
 * ButtonClear_Click empties it after confirmation, and every method reloads the whole file from
 * disk.
 */
using Camera_Control_Common;
using Camera_Control.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Camera_Control.BQC_BTM.BQContacts.BQContactsActions
{
	/// <summary>
	/// Interaction logic for AddActionsToBQContact.xaml
	/// </summary>
	public partial class AddActionsToBQContact : Window
	{
		/// <summary>
		/// One logger shared by every instance. It records the start and end of each configuration
		/// session, saves, clears, validation warnings and a missing settings file.
		/// </summary>
		private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Port number being edited. ReadKeysActions, ButtonOk_Click and ButtonClear_Click compare
		/// it with each input port's number attribute to find the element to read or rewrite.
		/// </summary>
		private int inputNumber;
		/// <summary>
		/// Must be CONNECTED, TRANSITION or DISCONNECTED to pick a child element. ReadKeysActions
		/// uses the element it picks without a null check, and ButtonOk_Click writes nothing when
		/// no element was chosen.
		/// </summary>
		private string phase;
		/// <summary>
		/// Its Id selects the entry under BQContactSettings that is read and written. Its Number is
		/// used only in the window title.
		/// </summary>
		private BQContact BQContact;

		/// <summary>
		/// Assigned after InitializeComponent. It supplies the three title pieces and the caption
		/// and text of every message box shown here.
		/// </summary>
		ResourceManager resourceManager;

		/// <summary>
		/// Static, so every open instance shares one list. Each constructor clears and rebuilds it,
		/// and the KVM IN/OUT branches of the four SelectionChanged handlers copy its Port objects
		/// into their in-port boxes.
		/// </summary>
		private static List<Port> kvm_ins = new List<Port>();
		/// <summary>
		/// Output-side counterpart of kvm_ins. The constructor numbers it from 3001, and the KVM
		/// IN/OUT branches copy it into the second parameter box of their row.
		/// </summary>
		private static List<Port> kvm_outs = new List<Port>();

		/// <summary>
		/// The order of steps matters. Port lists come first, controls next, and the combo boxes
		/// are filled before ReadKeysActions, because that method selects items by their Display
		/// name strings. Those strings only exist in the boxes once the loop below has added them.
		/// </summary>
		public AddActionsToBQContact(BQContact BQContact, int inputNumber, string phase)
		{
			log.Info("User started to configure actions for input port n° " + inputNumber + " of BQ Contact (ID: " + BQContact.Id + ").");

			// get number of ports of the kvm's
			kvm_ins.Clear();
			// kvm_ins was cleared just above. Clearing both keeps a new window from adding ports
			// on top of the ones left by the previous window.
			kvm_outs.Clear();
			// These hold the largest port counts found across all KVMs. They stay 0 when
			// kvmSettings has no children, and then both port lists stay empty.
			int maxNumberInPorts = 0;
			int maxNumberOutPorts = 0;

			if (System.IO.File.Exists(App.settings_file_path))
			{
				XDocument xdoc = XDocument.Load(App.settings_file_path);
				// Throws NullReferenceException if cameracontrolsettings or kvmSettings is
				// missing. int.Parse throws FormatException when KVMPortsIn or KVMPortsOut is not
				// a whole number.
				foreach (XElement XMLKvm in xdoc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
				{
					// Keeps the maximum over all KVMs, not the sum. Two KVMs with KVMPortsIn 4 and
					// 8 leave maxNumberInPorts at 8, so one list covers every KVM.
					if (int.Parse(XMLKvm.Element("KVMPortsIn").Value) > maxNumberInPorts)
					{
						maxNumberInPorts = int.Parse(XMLKvm.Element("KVMPortsIn").Value);
					}

					if (int.Parse(XMLKvm.Element("KVMPortsOut").Value) > maxNumberOutPorts)
					{
						maxNumberOutPorts = int.Parse(XMLKvm.Element("KVMPortsOut").Value);
					}
				}
				log.Info("Finished reading information about kvm's number of in and out ports");
			}
			else
			{
				log.Error("Settings file not found while trying to read kvm information. It should be placed or created in: " + App.settings_file_path);
				// No window is created when the settings file is missing. The caller gets this
				// exception from the constructor.
				throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
			}

			// create KVM ports
			for (int i = 1001; i <= maxNumberInPorts + 1000; i++)
			{
				// Input ports start at 1001, so maxNumberInPorts 8 gives 1001 to 1008. These are
				// the numbers that a KVM_IN_OUT param stores and that ReadKeysActions compares
				// with Port.Number.
				kvm_ins.Add(new Port(i));
			}

			for (int i = 3001; i <= maxNumberOutPorts + 3000; i++)
			{
				// Output ports start at 3001, so 4 out ports give 3001 to 3004. The two ranges
				// overlap only if some KVM reports more than 2000 inputs.
				kvm_outs.Add(new Port(i));
			}

			// The three fields are set before InitializeComponent. The Closing lambda further down
			// reads the constructor parameters through its closure instead.
			this.inputNumber = inputNumber;
			this.phase = phase;
			this.BQContact = BQContact;

			// Creates the named controls, such as the command combo boxes, parameter boxes and row
			// grids. Every statement after this line uses them.
			InitializeComponent();

			resourceManager = Camera_Control.Resources.Resources.ResourceManager;

			// The title joins resource piece 1, the port number, piece 2, a space, the phase, a
			// space, piece 3 and '#' with the contact Number. For port 2 in CONNECTED it reads
			// piece1 + "2" + piece2 + " CONNECTED " + piece3 + " #" + Number.
			title.Content = resourceManager.GetString("StrConfigureActionsBQContact1") + inputNumber + resourceManager.GetString("StrConfigureActionsBQContact2")
						+ " " + phase + " " + resourceManager.GetString("StrConfigureActionsBQContact3") + " #" + BQContact.Number;

			// fill combo box items with the descriptions of the Actions enumeration
			Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

			// Emptying the boxes first means no entry appears twice. All four boxes then get the
			// same strings in enum declaration order.
			FirstCommand.Items.Clear();
			SecondCommand.Items.Clear();
			ThirdCommand.Items.Clear();
			FourthCommand.Items.Clear();

			foreach (Camera_Control.Enums.Actions action in actions)
			{
				// Every Actions member needs a DisplayAttribute, or attributes is empty and [0]
				// throws IndexOutOfRangeException. The Display Name is what the user sees, and
				// addKeyAction and the handlers compare it with literals such as "SELECT ROOM" and
				// "KVM IN/OUT".
				System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];
				FirstCommand.Items.Add(attributes[0].Name);
				SecondCommand.Items.Add(attributes[0].Name);
				ThirdCommand.Items.Add(attributes[0].Name);
				FourthCommand.Items.Add(attributes[0].Name);
			}

			// Runs last because it selects items in the combo boxes filled just above. Its
			// parameter lookups also need the lists that the SelectionChanged handlers build.
			ReadKeysActions();

			// if the user closes the window show quit message
			Closing += (sender, e) =>
			{
				// Written on every close: Ok after a save, Cancel, Clear, or the title bar. All of
				// them end in Close.
				log.Info("User ended the configuration of actions for input port n° " + inputNumber + " of BQ Contact (ID: " + BQContact.Id + ").");
			};
		}

		// function to read from the file all the actions associated to a specific BQ Contact's input port that we are watching and if there are any show them on the
		// combo boxes ordered by the order they are set on the file
		private void ReadKeysActions()
		{
			// Everything is reset first. A reload after Clear, or a phase with no saved actions,
			// then shows an empty first row and hides rows two to four.
			log.Info("Started reading actions associated to input port n° " + inputNumber + " of BQ Contact (ID: " + BQContact.Id + ").");

			// Setting SelectedIndex to -1 drops any earlier choice. A row that had a selection
			// gets its SelectionChanged handler run, which empties its parameter list and hides
			// its parameter boxes.
			FirstCommand.SelectedIndex = -1;
			FirstCommandParam.SelectedIndex = -1;
			FirstCommandParam2.SelectedIndex = -1;

			SecondCommand.SelectedIndex = -1;
			SecondCommandParam.SelectedIndex = -1;

			ThirdCommand.SelectedIndex = -1;
			ThirdCommandParam.SelectedIndex = -1;

			FourthCommand.SelectedIndex = -1;
			FourthCommandParam.SelectedIndex = -1;

			// Only the first row stays visible. The loop below shows one more row for each saved
			// action after the first.
			SecondCommandGrid.Visibility = Visibility.Hidden;
			ThirdCommandGrid.Visibility = Visibility.Hidden;
			FourthCommandGrid.Visibility = Visibility.Hidden;

			if (System.IO.File.Exists(App.settings_file_path))
			{
				XDocument xdoc = XDocument.Load(App.settings_file_path);

				// Looks for the contact element whose id attribute equals BQContact.Id. The break
				// at the end stops at the first match; if nothing matches, the form stays empty
				// and the finish message is still logged.
				foreach (XElement XMLBQContact in xdoc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
				{

					if (int.Parse(XMLBQContact.Attribute("id").Value) == BQContact.Id)
					{
						// Loop over the BQ Contact input ports to find the one with the number we want
						foreach (XElement XMLBQContactInputPort in XMLBQContact.Element("BQContactInputPorts").Elements())
						{
							// A missing number attribute makes .Value throw NullReferenceException
							// before int.Parse runs. Only the first port with this number is used.
							if (int.Parse(XMLBQContactInputPort.Attribute("number").Value) == inputNumber)
							{
								// KEY PRESSED CONFIGURATION
								XElement inputPortConfiguration = null;

								// The phase string picks one of three child elements. If that
								// element is missing, or phase is none of the three,
								// inputPortConfiguration stays null and Elements() below throws.
								if (phase == "CONNECTED")
								{
									inputPortConfiguration = XMLBQContactInputPort.Element("BQContactCONNECTEDActions");
								}
								else if (phase == "TRANSITION")
								{
									inputPortConfiguration = XMLBQContactInputPort.Element("BQContactTRANSITIONActions");
								}
								else if (phase == "DISCONNECTED")
								{
									inputPortConfiguration = XMLBQContactInputPort.Element("BQContactDISCONNECTEDActions");
								}

								// Each child element is one action, in document order. Indexes 0
								// to 3 map to the first to fourth rows; a fifth or later child is
								// counted but not shown. Count() and ElementAt enumerate the
								// children again on every call.
								for (int i = 0; i < inputPortConfiguration.Elements().Count(); i++)
								{
									if (i == 0)
									{
										// Hides rows two to four again so that the number of
										// visible rows equals the number of saved actions. For
										// example, three children show rows one, two and three.
										SecondCommandGrid.Visibility = Visibility.Hidden;
										ThirdCommandGrid.Visibility = Visibility.Hidden;
										FourthCommandGrid.Visibility = Visibility.Hidden;

										// The file stores Actions member names with underscores,
										// while the combo boxes hold Display names. These six
										// actions also need their saved param restored, which the
										// code below does.
										if (inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_ROOM"
											|| inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_CAMERA"
											|| inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_KVM"
											|| inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_VIDEO_MIXER"
											|| inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_BQ_CONTACT"
											|| inputPortConfiguration.Elements().ElementAt(0).Value == "KVM_IN_OUT")
										{
											Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

											foreach (Camera_Control.Enums.Actions action in actions)
											{
												System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

												// The stored member name is matched against each
												// enum value. The row is then selected by that
												// value's Display name, which is one of the strings
												// added to FirstCommand in the constructor.
												if (action.ToString() == inputPortConfiguration.Elements().ElementAt(0).Value)
												{
													// The lookups below find items only if
													// FirstCommand_SelectionChanged has filled
													// FirstCommandParam in response to this selection.
													// That is why the command is selected before its
													// parameter.
													FirstCommand.SelectedItem = attributes[0].Name;

													// param holds the Id of the room. The foreach casts
													// every item to Room, which works because for SELECT
													// ROOM the handler adds only Room objects built from
													// roomSettings.
													if (inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_ROOM")
													{
														foreach (Room room in FirstCommandParam.Items)
														{
															// If no room has that Id, FirstCommandParam stays
															// unselected. On Ok, addKeyAction then refuses to
															// save until a room is picked.
															if (room.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(0).Attribute("param").Value))
															{
																FirstCommandParam.SelectedItem = room;

																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_CAMERA")
													{
														// Same Id lookup for a camera, among the Camera
														// objects the handler built from cameraSettings.
														foreach (Camera camera in FirstCommandParam.Items)
														{
															if (camera.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(0).Attribute("param").Value))
															{
																FirstCommandParam.SelectedItem = camera;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_KVM")
													{
														// KVM Ids are compared with Kvm objects built from
														// kvmSettings. The foreach casts each item to Kvm.
														foreach (Kvm kvm in FirstCommandParam.Items)
														{
															if (kvm.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(0).Attribute("param").Value))
															{
																FirstCommandParam.SelectedItem = kvm;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_VIDEO_MIXER")
													{
														// The saved Id is matched against VideoMixer objects
														// built from videoMixerSettings.
														foreach (VideoMixer videoMixer in FirstCommandParam.Items)
														{
															if (videoMixer.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(0).Attribute("param").Value))
															{
																FirstCommandParam.SelectedItem = videoMixer;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(0).Value == "SELECT_BQ_CONTACT")
													{
														// The candidate list holds every entry in
														// BQContactSettings, including the contact being
														// edited, so an action can point back at it.
														foreach (BQContact bqContact in FirstCommandParam.Items)
														{
															if (bqContact.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(0).Attribute("param").Value))
															{
																FirstCommandParam.SelectedItem = bqContact;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(0).Value == "KVM_IN_OUT")
													{
														// param has the form "in,out". For example,
														// "1003,3002" gives inPort 1003 and outPort 3002. A
														// value without a comma makes [1] throw
														// IndexOutOfRangeException, and a non-numeric part
														// throws FormatException.
														int inPort = int.Parse(inputPortConfiguration.Elements().ElementAt(0).Attribute("param").Value.Split(",")[0]);
														int outPort = int.Parse(inputPortConfiguration.Elements().ElementAt(0).Attribute("param").Value.Split(",")[1]);

														// set the in ports
														foreach (Port port in FirstCommandParam.Items)
														{
															// A saved port number outside kvm_ins leaves the in
															// box unselected. This happens when the largest
															// KVMPortsIn has since shrunk.
															if (port.Number == inPort)
															{
																FirstCommandParam.SelectedItem = port;

																break;
															}
														}

														// set the out ports
														foreach (Port port in FirstCommandParam2.Items)
														{
															// The out port is searched separately in
															// FirstCommandParam2, which the handler filled from
															// kvm_outs.
															if (port.Number == outPort)
															{
																FirstCommandParam2.SelectedItem = port;

																break;
															}
														}
													}

													// Stops the enum scan once the stored action and its
													// parameter have been restored.
													break;
												}
											}
										}
										else
										{
											// Actions without a parameter only need the command
											// selection. A stored name that matches no Actions
											// member leaves the row unselected.
											Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

											foreach (Camera_Control.Enums.Actions action in actions)
											{
												System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

												if (action.ToString() == inputPortConfiguration.Elements().ElementAt(0).Value)
												{
													FirstCommand.SelectedItem = attributes[0].Name;

													break;
												}
											}
										}

									}
									else if (i == 1)
									{
										// Shown whenever a second action exists. Row one is
										// already restored at this point, so a saved SELECT CAMERA
										// here is offered only the cameras of a room chosen in row
										// one.
										SecondCommandGrid.Visibility = Visibility.Visible;

										if (inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_ROOM"
											|| inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_CAMERA"
											|| inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_KVM"
											|| inputPortConfiguration.Elements().ElementAt(1).Value == "KVM_IN_OUT"
											|| inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_VIDEO_MIXER"
											|| inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_BQ_CONTACT")
										{
											Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

											foreach (Camera_Control.Enums.Actions action in actions)
											{
												System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

												// Same restoration as row one, applied to the second
												// child and the second row's controls.
												if (action.ToString() == inputPortConfiguration.Elements().ElementAt(1).Value)
												{
													// This selection fills SecondCommandParam, and
													// SecondCommandParam2 for KVM IN/OUT, before the
													// lookups below search them.
													SecondCommand.SelectedItem = attributes[0].Name;

													if (inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_ROOM")
													{
														foreach (Room room in SecondCommandParam.Items)
														{
															if (room.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(1).Attribute("param").Value))
															{
																SecondCommandParam.SelectedItem = room;

																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_CAMERA")
													{
														// If row one is SELECT ROOM with a room selected,
														// this list holds only that room's cameras. A saved
														// camera outside that room then stays unselected.
														foreach (Camera camera in SecondCommandParam.Items)
														{
															if (camera.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(1).Attribute("param").Value))
															{
																SecondCommandParam.SelectedItem = camera;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_KVM")
													{
														foreach (Kvm kvm in SecondCommandParam.Items)
														{
															if (kvm.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(1).Attribute("param").Value))
															{
																SecondCommandParam.SelectedItem = kvm;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_VIDEO_MIXER")
													{
														foreach (VideoMixer videoMixer in SecondCommandParam.Items)
														{
															if (videoMixer.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(1).Attribute("param").Value))
															{
																SecondCommandParam.SelectedItem = videoMixer;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(1).Value == "SELECT_BQ_CONTACT")
													{
														foreach (BQContact bqContact in SecondCommandParam.Items)
														{
															if (bqContact.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(1).Attribute("param").Value))
															{
																SecondCommandParam.SelectedItem = bqContact;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(1).Value == "KVM_IN_OUT")
													{
														// Same comma split as row one. For example,
														// "1001,3004" selects in port 1001 and out port
														// 3004.
														int inPort = int.Parse(inputPortConfiguration.Elements().ElementAt(1).Attribute("param").Value.Split(",")[0]);
														int outPort = int.Parse(inputPortConfiguration.Elements().ElementAt(1).Attribute("param").Value.Split(",")[1]);

														// set the in ports
														foreach (Port port in SecondCommandParam.Items)
														{
															if (port.Number == inPort)
															{
																SecondCommandParam.SelectedItem = port;

																break;
															}
														}

														// set the out ports
														foreach (Port port in SecondCommandParam2.Items)
														{
															if (port.Number == outPort)
															{
																SecondCommandParam2.SelectedItem = port;

																break;
															}
														}
													}

													break;
												}
											}
										}
										else
										{
											// Row two's actions without a parameter need only the
											// command selection.
											Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

											foreach (Camera_Control.Enums.Actions action in actions)
											{
												System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

												if (action.ToString() == inputPortConfiguration.Elements().ElementAt(1).Value)
												{
													SecondCommand.SelectedItem = attributes[0].Name;

													break;
												}
											}
										}
									}
									else if (i == 2)
									{
										// Third row, restored from the third child after rows one
										// and two are already in place.
										ThirdCommandGrid.Visibility = Visibility.Visible;

										if (inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_ROOM"
											|| inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_CAMERA"
											|| inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_KVM"
											|| inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_VIDEO_MIXER"
											|| inputPortConfiguration.Elements().ElementAt(2).Value == "KVM_IN_OUT"
											|| inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_BQ_CONTACT")
										{
											Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

											foreach (Camera_Control.Enums.Actions action in actions)
											{
												System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

												if (action.ToString() == inputPortConfiguration.Elements().ElementAt(2).Value)
												{
													ThirdCommand.SelectedItem = attributes[0].Name;

													if (inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_ROOM")
													{
														foreach (Room room in ThirdCommandParam.Items)
														{
															if (room.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(2).Attribute("param").Value))
															{
																ThirdCommandParam.SelectedItem = room;

																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_CAMERA")
													{
														// The candidate cameras come from row one's room,
														// else row two's room, else all cameras, as
														// ThirdCommand_SelectionChanged decides.
														foreach (Camera camera in ThirdCommandParam.Items)
														{
															if (camera.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(2).Attribute("param").Value))
															{
																ThirdCommandParam.SelectedItem = camera;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_KVM")
													{
														foreach (Kvm kvm in ThirdCommandParam.Items)
														{
															if (kvm.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(2).Attribute("param").Value))
															{
																ThirdCommandParam.SelectedItem = kvm;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_VIDEO_MIXER")
													{
														foreach (VideoMixer videoMixer in ThirdCommandParam.Items)
														{
															if (videoMixer.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(2).Attribute("param").Value))
															{
																ThirdCommandParam.SelectedItem = videoMixer;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(2).Value == "SELECT_BQ_CONTACT")
													{
														foreach (BQContact bqContact in ThirdCommandParam.Items)
														{
															if (bqContact.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(2).Attribute("param").Value))
															{
																ThirdCommandParam.SelectedItem = bqContact;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(2).Value == "KVM_IN_OUT")
													{
														// Splits the stored in,out pair the same way as the
														// earlier rows.
														int inPort = int.Parse(inputPortConfiguration.Elements().ElementAt(2).Attribute("param").Value.Split(",")[0]);
														int outPort = int.Parse(inputPortConfiguration.Elements().ElementAt(2).Attribute("param").Value.Split(",")[1]);

														// set the in ports
														foreach (Port port in ThirdCommandParam.Items)
														{
															if (port.Number == inPort)
															{
																ThirdCommandParam.SelectedItem = port;

																break;
															}
														}

														// set the out ports
														foreach (Port port in ThirdCommandParam2.Items)
														{
															if (port.Number == outPort)
															{
																ThirdCommandParam2.SelectedItem = port;

																break;
															}
														}
													}

													break;
												}
											}
										}
										else
										{
											Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

											foreach (Camera_Control.Enums.Actions action in actions)
											{
												System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

												if (action.ToString() == inputPortConfiguration.Elements().ElementAt(2).Value)
												{
													ThirdCommand.SelectedItem = attributes[0].Name;

													break;
												}
											}
										}
									}
									else if (i == 3)
									{
										// Fourth and last restored row. Any child after this one
										// is ignored.
										FourthCommandGrid.Visibility = Visibility.Visible;

										if (inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_ROOM"
											|| inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_CAMERA"
											|| inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_KVM"
											|| inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_VIDEO_MIXER"
											|| inputPortConfiguration.Elements().ElementAt(3).Value == "KVM_IN_OUT"
											|| inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_BQ_CONTACT")
										{
											Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

											foreach (Camera_Control.Enums.Actions action in actions)
											{
												System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

												if (action.ToString() == inputPortConfiguration.Elements().ElementAt(3).Value)
												{
													FourthCommand.SelectedItem = attributes[0].Name;

													if (inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_ROOM")
													{
														foreach (Room room in FourthCommandParam.Items)
														{
															if (room.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(3).Attribute("param").Value))
															{
																FourthCommandParam.SelectedItem = room;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_CAMERA")
													{
														// The candidate cameras depend on the first of rows
														// one to three that is SELECT ROOM with a room
														// selected.
														foreach (Camera camera in FourthCommandParam.Items)
														{
															if (camera.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(3).Attribute("param").Value))
															{
																FourthCommandParam.SelectedItem = camera;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_KVM")
													{
														foreach (Kvm kvm in FourthCommandParam.Items)
														{
															if (kvm.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(3).Attribute("param").Value))
															{
																FourthCommandParam.SelectedItem = kvm;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_VIDEO_MIXER")
													{
														foreach (VideoMixer videoMixer in FourthCommandParam.Items)
														{
															if (videoMixer.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(3).Attribute("param").Value))
															{
																FourthCommandParam.SelectedItem = videoMixer;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(3).Value == "SELECT_BQ_CONTACT")
													{
														foreach (BQContact bqContact in FourthCommandParam.Items)
														{
															if (bqContact.Id == int.Parse(inputPortConfiguration.Elements().ElementAt(3).Attribute("param").Value))
															{
																FourthCommandParam.SelectedItem = bqContact;
																break;
															}
														}
													}
													else if (inputPortConfiguration.Elements().ElementAt(3).Value == "KVM_IN_OUT")
													{
														// Same "in,out" parsing for the fourth row's two
														// port boxes.
														int inPort = int.Parse(inputPortConfiguration.Elements().ElementAt(3).Attribute("param").Value.Split(",")[0]);
														int outPort = int.Parse(inputPortConfiguration.Elements().ElementAt(3).Attribute("param").Value.Split(",")[1]);

														// set the in ports
														foreach (Port port in FourthCommandParam.Items)
														{
															if (port.Number == inPort)
															{
																FourthCommandParam.SelectedItem = port;

																break;
															}
														}

														// set the out ports
														foreach (Port port in FourthCommandParam2.Items)
														{
															if (port.Number == outPort)
															{
																FourthCommandParam2.SelectedItem = port;

																break;
															}
														}
													}

													break;
												}
											}
										}
										else
										{
											Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));

											foreach (Camera_Control.Enums.Actions action in actions)
											{
												System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

												if (action.ToString() == inputPortConfiguration.Elements().ElementAt(3).Value)
												{
													FourthCommand.SelectedItem = attributes[0].Name;

													break;
												}
											}
										}
									}
								}
								// Only the first input port element with this number is read.
								break;
							}
						}

						// Only the first contact element with this id is read.
						break;
					}
				}

				log.Info("Finished reading actions associated to input port n° " + inputNumber + " of BQ Contact (ID: " + BQContact.Id + ").");
			}
			else
			{
				log.Error("Settings file not found while trying to read BQ Contact information. It should be placed or created in: " + App.settings_file_path);
				// Reaches the constructor, or ButtonClear_Click after its save, depending on which
				// one called this method.
				throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
			}
		}

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			// Nothing is written. The file keeps whatever Ok or Clear saved last, and the Closing
			// handler logs the end of the session.
			log.Info("User closed the window without saving. The BQ Contact's actions won't be saved.");

			Close();
		}

		// function to clear the actions of a BQ Contact in the settings file
		private void ButtonClear_Click(object sender, RoutedEventArgs e)
		{
			log.Info("User pressed the button to clear actions of input port n° " + inputNumber + " of BQ Contact (ID: " + BQContact.Id + ").");

			// Asks Yes or No. Any answer other than Yes only logs and keeps the window open.
			MessageBoxResult result = MessageBox.Show(resourceManager.GetString("StrClearKeyAssignation"), resourceManager.GetString("StrClearKeyAssignationTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning);

			if (result == MessageBoxResult.Yes)
			{
				log.Info("User choose to clear the actions.");

				if (System.IO.File.Exists(App.settings_file_path))
				{
					// A fresh copy is loaded, so changes saved elsewhere since the window opened
					// are kept. Only this phase element is changed.
					XDocument xdoc = XDocument.Load(App.settings_file_path);

					foreach (XElement XMLBQContact in xdoc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
					{

						if (int.Parse(XMLBQContact.Attribute("id").Value) == BQContact.Id)
						{
							// Loop over the input ports to find the one with the number we want
							foreach (XElement XMLBQContactInputPort in XMLBQContact.Element("BQContactInputPorts").Elements())
							{
								if (int.Parse(XMLBQContactInputPort.Attribute("number").Value) == inputNumber)
								{
									// RemoveNodes empties the phase element but keeps it, so later
									// reads and saves still find it. The other two phases of this
									// port are left as they are.
									if (phase == "CONNECTED")
									{
										XMLBQContactInputPort.Element("BQContactCONNECTEDActions").RemoveNodes();
									}
									else if (phase == "TRANSITION")
									{
										XMLBQContactInputPort.Element("BQContactTRANSITIONActions").RemoveNodes();
									}
									else if (phase == "DISCONNECTED")
									{
										XMLBQContactInputPort.Element("BQContactDISCONNECTEDActions").RemoveNodes();
									}
									
									// Writes the whole loaded document back to
									// App.settings_file_path.
									xdoc.Save(App.settings_file_path);

									log.Info("User cleared " + phase 
										+ " actions of input port n° " + inputNumber + " of BQ Contact (ID: " + BQContact.Id + ").");

									// Reloads the form from the file that was just saved, which
									// has no actions for this phase, right before the window
									// closes.
									ReadKeysActions();

									Close();

									break;
								}
							}

							// Stops after the first contact with this id. If no contact or port
							// matches, nothing is saved and the window stays open.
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
				log.Info("User choose not to clear the actions.");
			}
		}

		// function to save to the file the BQ Contact's input port actions information
		private void ButtonOk_Click(object sender, RoutedEventArgs e)
		{
			// save the selected BQ Contact's input port actions information
			if (System.IO.File.Exists(App.settings_file_path))
			{
				// Loads a fresh copy of the file, so only this contact's port and phase are
				// replaced and everything else keeps its current content.
				XDocument xdoc = XDocument.Load(App.settings_file_path);

				foreach (XElement XMLBQContact in xdoc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
				{
					// Matches the contact by id attribute. A contact or port that isn't found
					// leaves the file untouched and the window open.
					if (int.Parse(XMLBQContact.Attribute("id").Value) == BQContact.Id)
					{
						// Loop over the input ports to find the one with the number we want
						foreach (XElement XMLBQContactInputPort in XMLBQContact.Element("BQContactInputPorts").Elements())
						{
							if (int.Parse(XMLBQContactInputPort.Attribute("number").Value) == inputNumber)
							{
								XElement addedKey = null;							

								if (phase == "CONNECTED")
								{
									// The phase element is emptied before addKeyAction appends to
									// it. The saved list is then exactly the rows selected now, in
									// row order.
									XMLBQContactInputPort.Element("BQContactCONNECTEDActions").RemoveNodes();

									addedKey = addKeyAction(XMLBQContactInputPort.Element("BQContactCONNECTEDActions"));
								}
								else if (phase == "TRANSITION")
								{
									XMLBQContactInputPort.Element("BQContactTRANSITIONActions").RemoveNodes();

									addedKey = addKeyAction(XMLBQContactInputPort.Element("BQContactTRANSITIONActions"));
								}
								else if (phase == "DISCONNECTED")
								{
									XMLBQContactInputPort.Element("BQContactDISCONNECTEDActions").RemoveNodes();

									addedKey = addKeyAction(XMLBQContactInputPort.Element("BQContactDISCONNECTEDActions"));
								}

								// addKeyAction returns null after showing an error for an
								// incomplete row, and addedKey also stays null for an unknown
								// phase. Leaving here skips Save, so the emptied element and any
								// rows already added live only in this discarded XDocument.
								if (addedKey == null)
								{
									break;
								}

								xdoc.Save(App.settings_file_path);

								log.Info("User edited an action associated to input port n° " + inputNumber + " of BQ Contact (ID: " + BQContact.Id + ").");

								// Closes only after a successful save. After a validation message
								// the window stays open so the user can finish the rows.
								Close();
								break;
							}
						}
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
		/// Adds one BQContactAction element per selected row to key, in the order row one to row
		/// four, and returns key. It returns null after a message when row one is empty or a
		/// selected row lacks its parameter. Only SelectedItem is checked, not whether the row's
		/// grid is visible.
		/// </summary>
		private XElement addKeyAction(XElement key)
		{
			// add the action to the kay configuration
			if (FirstCommand.SelectedItem != null)
			{
				// KVM IN/OUT needs both an in port and an out port. If either is missing this test
				// fails, and since the next two tests exclude KVM IN/OUT, the final else shows its
				// message and returns null.
				if (FirstCommand.SelectedItem.ToString() == "KVM IN/OUT" && FirstCommandParam.SelectedItem != null && FirstCommandParam2.SelectedItem != null)
				{
					Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
					XElement actionXml = null;

					// Maps the Display name back to its enum member; the loop has no break. The
					// element's text is the member's name, such as KVM_IN_OUT, which is what
					// ReadKeysActions compares.
					foreach (Camera_Control.Enums.Actions action in actions)
					{
						System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

						if (attributes[0].Name == FirstCommand.SelectedItem.ToString())
						{
							actionXml = new XElement("BQContactAction", action);
						}
					}

					// Joins the two port numbers with a comma. For example, in port 1002 and out
					// port 3001 give param "1002,3001", which ReadKeysActions splits back into two
					// numbers.
					actionXml.Add(
						new XAttribute("param", ((Port)FirstCommandParam.SelectedItem).Number.ToString() + "," + ((Port)FirstCommandParam2.SelectedItem).Number.ToString()));
					
					key.Add(actionXml);
				}
				else if (FirstCommand.SelectedItem.ToString() == "SELECT ROOM" || FirstCommand.SelectedItem.ToString() == "SELECT CAMERA"
					|| FirstCommand.SelectedItem.ToString() == "SELECT KVM" || FirstCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER"
					|| FirstCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
				{
					// These five actions need exactly one selected item in FirstCommandParam.
					// Without it the user gets the warning below and nothing is returned.
					if (FirstCommandParam.SelectedItem != null)
					{
						Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
						XElement actionXml = null;

						foreach (Camera_Control.Enums.Actions action in actions)
						{
							System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

							if (attributes[0].Name == FirstCommand.SelectedItem.ToString())
							{
								actionXml = new XElement("BQContactAction", action);
							}
						}

						// param stores the Id of the chosen object, and ReadKeysActions parses it
						// back with int.Parse. The cast matches the type the handler loaded for
						// this Display name.
						if (FirstCommand.SelectedItem.ToString() == "SELECT ROOM")
						{
							actionXml.Add(
								new XAttribute("param", ((Room)FirstCommandParam.SelectedItem).Id)
								);
						}
						else if (FirstCommand.SelectedItem.ToString() == "SELECT CAMERA")
						{
							actionXml.Add(
								new XAttribute("param", ((Camera)FirstCommandParam.SelectedItem).Id)
								);
						}
						else if (FirstCommand.SelectedItem.ToString() == "SELECT KVM")
						{
							actionXml.Add(
								new XAttribute("param", ((Kvm)FirstCommandParam.SelectedItem).Id)
								);
						}
						else if (FirstCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
						{
							actionXml.Add(
								new XAttribute("param", ((VideoMixer)FirstCommandParam.SelectedItem).Id)
								);
						}
						else if (FirstCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
						{
							// BQ Contact targets are stored by Id as well, and may be the contact
							// being edited.
							actionXml.Add(
								new XAttribute("param", ((BQContact)FirstCommandParam.SelectedItem).Id)
								);
						}

						key.Add(actionXml);

					}
					else
					{
						log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to input port n° " + inputNumber
							+ " of BQ Contact (ID: " + BQContact.Id + ") without selecting the camera, the room or the kvm that will be selected once the key is pressed.");

						MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

						// Nothing has been added to key yet when row one fails here.
						return null;
					}
				}
				else if (FirstCommand.SelectedItem.ToString() != "SELECT ROOM" && FirstCommand.SelectedItem.ToString() != "SELECT CAMERA"
					&& FirstCommand.SelectedItem.ToString() != "SELECT KVM" && FirstCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" 
					&& FirstCommand.SelectedItem.ToString() != "SELECT BQ CONTACT" && FirstCommand.SelectedItem.ToString() != "KVM IN/OUT")
				{
					// Covers every action except the six that take a parameter. The element is
					// written without a param attribute.
					Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
					XElement actionXml = null;

					foreach (Camera_Control.Enums.Actions action in actions)
					{
						System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

						if (attributes[0].Name == FirstCommand.SelectedItem.ToString())
						{
							actionXml = new XElement("BQContactAction", action);
						}
					}

					key.Add(actionXml);
				}
				else
				{
					// The three tests above cover every other Display name, so only KVM IN/OUT
					// with a missing port reaches this branch.
					log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to input port n° " + inputNumber
						+ " of BQ Contact (ID: " + BQContact.Id + ") without selecting the camera, the room or the kvm that will be selected once the key is pressed.");
					
					MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

					return null;
				}
			}
			else
			{
				// Row one is required. Pressing Ok with no first action shows this message and
				// saves nothing.
				log.Warn("User tried to assign actions to input port n° " + inputNumber
					+ " of BQ Contact (ID: " + BQContact.Id + ") without selecting a valid action.");

				MessageBox.Show(resourceManager.GetString("StrAssignationActionNotSelected"), resourceManager.GetString("StrAssignationActionNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

				return null;
			}

			// Rows two to four are optional. A null SelectedItem skips the row with no message, so
			// empty rows leave no gap in the saved list.
			if (SecondCommand.SelectedItem != null)
			{
				// Same three-way choice as row one, using the second row's command and parameter
				// boxes.
				if (SecondCommand.SelectedItem.ToString() == "KVM IN/OUT" && SecondCommandParam.SelectedItem != null && SecondCommandParam2.SelectedItem != null)
				{
					Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
					XElement actionXml = null;

					foreach (Camera_Control.Enums.Actions action in actions)
					{
						System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

						if (attributes[0].Name == SecondCommand.SelectedItem.ToString())
						{
							actionXml = new XElement("BQContactAction", action);
						}
					}

					actionXml.Add(
						new XAttribute("param", ((Port)SecondCommandParam.SelectedItem).Number.ToString() + "," + ((Port)SecondCommandParam2.SelectedItem).Number.ToString()));

					// Appended after row one's element, so the file order matches the row order
					// that ReadKeysActions maps back to rows.
					key.Add(actionXml);
				}
				else if (SecondCommand.SelectedItem.ToString() == "SELECT ROOM" || SecondCommand.SelectedItem.ToString() == "SELECT CAMERA"
					|| SecondCommand.SelectedItem.ToString() == "SELECT KVM" || SecondCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER"
					|| SecondCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
				{
					if (SecondCommandParam.SelectedItem != null)
					{
						Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
						XElement actionXml = null;

						foreach (Camera_Control.Enums.Actions action in actions)
						{
							System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

							if (attributes[0].Name == SecondCommand.SelectedItem.ToString())
							{
								actionXml = new XElement("BQContactAction", action);
							}
						}

						if (SecondCommand.SelectedItem.ToString() == "SELECT ROOM")
						{
							actionXml.Add(
								new XAttribute("param", ((Room)SecondCommandParam.SelectedItem).Id)
								);
						}
						else if (SecondCommand.SelectedItem.ToString() == "SELECT CAMERA")
						{
							actionXml.Add(
								new XAttribute("param", ((Camera)SecondCommandParam.SelectedItem).Id)
								);
						}
						else if (SecondCommand.SelectedItem.ToString() == "SELECT KVM")
						{
							actionXml.Add(
								new XAttribute("param", ((Kvm)SecondCommandParam.SelectedItem).Id)
								);
						}
						else if (SecondCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
						{
							actionXml.Add(
								new XAttribute("param", ((VideoMixer)SecondCommandParam.SelectedItem).Id)
								);
						}
						else if (SecondCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
						{
							actionXml.Add(
								new XAttribute("param", ((BQContact)SecondCommandParam.SelectedItem).Id)
								);
						}

						// Row two's element with its param follows row one's inside key.
						key.Add(actionXml);
					}
					else
					{
						log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to input port n° " + inputNumber
							+ " of BQ Contact (ID: " + BQContact.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
						
						MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

						// Row one's element is already in key, but the caller drops the document
						// without saving, so the file doesn't change.
						return null;
					}
				}
				else if (SecondCommand.SelectedItem.ToString() != "SELECT ROOM" && SecondCommand.SelectedItem.ToString() != "SELECT CAMERA"
					&& SecondCommand.SelectedItem.ToString() != "SELECT KVM" && SecondCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER"
					&& SecondCommand.SelectedItem.ToString() != "SELECT BQ CONTACT" && SecondCommand.SelectedItem.ToString() != "KVM IN/OUT")
				{
					Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
					XElement actionXml = null;
					
					foreach (Camera_Control.Enums.Actions action in actions)
					{
						System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

						if (attributes[0].Name == SecondCommand.SelectedItem.ToString())
						{
							actionXml = new XElement("BQContactAction", action);
						}
					}

					// A parameterless action in row two is written as a bare element.
					key.Add(actionXml);
				}
				else
				{
					log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to input port n° " + inputNumber
						+ " of BQ Contact (ID: " + BQContact.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");

					MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

					// Reached only for KVM IN/OUT without both ports, as in row one.
					return null;
				}
			}

			// Third row, under the same rules as row two.
			if (ThirdCommand.SelectedItem != null)
			{
				if (ThirdCommand.SelectedItem.ToString() == "KVM IN/OUT" && ThirdCommandParam.SelectedItem != null && ThirdCommandParam2.SelectedItem != null)
				{
					Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
					XElement actionXml = null;

					foreach (Camera_Control.Enums.Actions action in actions)
					{
						System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

						if (attributes[0].Name == ThirdCommand.SelectedItem.ToString())
						{
							actionXml = new XElement("BQContactAction", action);
						}
					}

					actionXml.Add(
						new XAttribute("param", ((Port)ThirdCommandParam.SelectedItem).Number.ToString() + "," + ((Port)ThirdCommandParam2.SelectedItem).Number.ToString()));

					key.Add(actionXml);
				}
				else if (ThirdCommand.SelectedItem.ToString() == "SELECT ROOM" || ThirdCommand.SelectedItem.ToString() == "SELECT CAMERA"
					|| ThirdCommand.SelectedItem.ToString() == "SELECT KVM" || ThirdCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER"
					|| ThirdCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
				{
					// One of the five single-parameter actions in row three needs
					// ThirdCommandParam to have a selection.
					if (ThirdCommandParam.SelectedItem != null)
					{
						Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
						XElement actionXml = null;
						
						foreach (Camera_Control.Enums.Actions action in actions)
						{
							System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

							if (attributes[0].Name == ThirdCommand.SelectedItem.ToString())
							{
								actionXml = new XElement("BQContactAction", action);
							}
						}

						if (ThirdCommand.SelectedItem.ToString() == "SELECT ROOM")
						{
							actionXml.Add(
								new XAttribute("param", ((Room)ThirdCommandParam.SelectedItem).Id)
								);
						}
						else if (ThirdCommand.SelectedItem.ToString() == "SELECT CAMERA")
						{
							actionXml.Add(
								new XAttribute("param", ((Camera)ThirdCommandParam.SelectedItem).Id)
								);
						}
						else if (ThirdCommand.SelectedItem.ToString() == "SELECT KVM")
						{
							actionXml.Add(
								new XAttribute("param", ((Kvm)ThirdCommandParam.SelectedItem).Id)
								);
						}
						else if (ThirdCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
						{
							actionXml.Add(
								new XAttribute("param", ((VideoMixer)ThirdCommandParam.SelectedItem).Id)
								);
						}
						else if (ThirdCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
						{
							actionXml.Add(
								new XAttribute("param", ((BQContact)ThirdCommandParam.SelectedItem).Id)
								);
						}

						// Third element in key, after those of rows one and two.
						key.Add(actionXml);
					}
					else
					{
						log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to input port n° " + inputNumber
							+ " of BQ Contact (ID: " + BQContact.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
						
						MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

						// Elements for rows one and two may already be in key, but none of them
						// reach the file.
						return null;
					}
				}
				else if (ThirdCommand.SelectedItem.ToString() != "SELECT ROOM" && ThirdCommand.SelectedItem.ToString() != "SELECT CAMERA"
					&& ThirdCommand.SelectedItem.ToString() != "SELECT KVM" && ThirdCommand.SelectedItem.ToString() != "SELECT BQ CONTACT" 
					&& ThirdCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" && ThirdCommand.SelectedItem.ToString() != "KVM IN/OUT")
				{
					Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
					XElement actionXml = null;

					foreach (Camera_Control.Enums.Actions action in actions)
					{
						System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

						if (attributes[0].Name == ThirdCommand.SelectedItem.ToString())
						{
							actionXml = new XElement("BQContactAction", action);
						}
					}

					// A parameterless action in row three is written with no param attribute.
					key.Add(actionXml);
				}
				else
				{
					log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to input port n° " + inputNumber
						+ " of BQ Contact (ID: " + BQContact.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");

					MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

					// KVM IN/OUT in row three without both ports ends here.
					return null;
				}
			}

			// Fourth and last row. Its element, if any, is the last child saved.
			if (FourthCommand.SelectedItem != null)
			{
				if (FourthCommand.SelectedItem.ToString() == "KVM IN/OUT" && FourthCommandParam.SelectedItem != null && FourthCommandParam2.SelectedItem != null)
				{
					Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
					XElement actionXml = null;

					foreach (Camera_Control.Enums.Actions action in actions)
					{
						System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

						if (attributes[0].Name == FourthCommand.SelectedItem.ToString())
						{
							actionXml = new XElement("BQContactAction", action);
						}
					}

					actionXml.Add(
						new XAttribute("param", ((Port)FourthCommandParam.SelectedItem).Number.ToString() + "," + ((Port)FourthCommandParam2.SelectedItem).Number.ToString()));

					key.Add(actionXml);
				}
				else if (FourthCommand.SelectedItem.ToString() == "SELECT ROOM" || FourthCommand.SelectedItem.ToString() == "SELECT CAMERA"
					|| FourthCommand.SelectedItem.ToString() == "SELECT KVM" || FourthCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER"
					|| FourthCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
				{
					// One of the single-parameter actions in row four needs FirstCommandParam's
					// counterpart in the fourth row to have a selection.
					if (FourthCommandParam.SelectedItem != null)
					{
						Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
						XElement actionXml = null;

						foreach (Camera_Control.Enums.Actions action in actions)
						{
							System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];
							if (attributes[0].Name == FourthCommand.SelectedItem.ToString())
							{
								actionXml = new XElement("BQContactAction", action);
							}
						}

						if (FourthCommand.SelectedItem.ToString() == "SELECT ROOM")
						{
							actionXml.Add(
								new XAttribute("param", ((Room)FourthCommandParam.SelectedItem).Id)
								);
						}
						else if (FourthCommand.SelectedItem.ToString() == "SELECT CAMERA")
						{
							actionXml.Add(
								new XAttribute("param", ((Camera)FourthCommandParam.SelectedItem).Id)
								);
						}
						else if (FourthCommand.SelectedItem.ToString() == "SELECT KVM")
						{
							actionXml.Add(
								new XAttribute("param", ((Kvm)FourthCommandParam.SelectedItem).Id)
								);
						}
						else if (FourthCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
						{
							actionXml.Add(
								new XAttribute("param", ((VideoMixer)FourthCommandParam.SelectedItem).Id)
								);
						}
						else if (FourthCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
						{
							actionXml.Add(
								new XAttribute("param", ((BQContact)FourthCommandParam.SelectedItem).Id)
								);
						}

						// Fourth element in key when all four rows are filled.
						key.Add(actionXml);
					}
					else
					{
						log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to input port n° " + inputNumber
							+ " of BQ Contact (ID: " + BQContact.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");
						
						MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

						// Rows one to three may already be appended, but the caller discards them.
						return null;
					}
				}
				else if (FourthCommand.SelectedItem.ToString() != "SELECT ROOM" && FourthCommand.SelectedItem.ToString() != "SELECT CAMERA"
					&& FourthCommand.SelectedItem.ToString() != "SELECT KVM" && FourthCommand.SelectedItem.ToString() != "SELECT BQ CONTACT"
					&& FourthCommand.SelectedItem.ToString() != "SELECT VIDEO MIXER" && FourthCommand.SelectedItem.ToString() != "KVM IN/OUT")
				{
					Camera_Control.Enums.Actions[] actions = (Camera_Control.Enums.Actions[])Enum.GetValues(typeof(Camera_Control.Enums.Actions));
					XElement actionXml = null;
					
					foreach (Camera_Control.Enums.Actions action in actions)
					{
						System.ComponentModel.DataAnnotations.DisplayAttribute[] attributes = action.GetType().GetField(action.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false) as System.ComponentModel.DataAnnotations.DisplayAttribute[];

						if (attributes[0].Name == FourthCommand.SelectedItem.ToString())
						{
							actionXml = new XElement("BQContactAction", action);
						}
					}

					// A parameterless action in row four is appended with no param.
					key.Add(actionXml);
				}
				else
				{
					log.Warn("User tried to assign \"SELECT CAMERA\", \"SELECT ROOM\", \"SELECT KVM\", \"SELECT VIDEO MIXER\" or \"SELECT BQ CONTACT\" action to input port n° " + inputNumber
						+ " of BQ Contact (ID: " + BQContact.Id + ") without selecting the camera or the room that will be selected once the key is pressed.");

					MessageBox.Show(resourceManager.GetString("StrAssignationRoomCameraNotSelected"), resourceManager.GetString("StrAssignationRoomCameraNotSelectedTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

					// Reached for KVM IN/OUT in row four when a port is missing.
					return null;
				}
			}
			// Returns the same element that was passed in, now holding one child per saved row.
			// The caller only checks it for null.
			return key;
		}

		private void ButtonAddSecondCommand_Click(object sender, RoutedEventArgs e)
		{
			// Only makes the row visible without selecting anything. A row revealed but left empty
			// is skipped on save.
			SecondCommandGrid.Visibility = Visibility.Visible;
		}

		private void ButtonAddThirdCommand_Click(object sender, RoutedEventArgs e)
		{
			// Reveals row three. Like row two, it is saved only once something is selected in it.
			ThirdCommandGrid.Visibility = Visibility.Visible;
		}

		private void ButtonAddFourthCommand_Click(object sender, RoutedEventArgs e)
		{
			// Reveals row four, the last row. This form has no more rows.
			FourthCommandGrid.Visibility = Visibility.Visible;
		}

		private void FirstCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Runs on a user's choice and also when ReadKeysActions changes the selection. It
			// starts from a one-column layout with an empty parameter list, then widens only for
			// the six parameterised actions.
			FirstCommandParam.Items.Clear();
			FirstCommand.Margin = new Thickness(10, 10, 10, 0);

			FirstCommandParam.Visibility = Visibility.Hidden;
			FirstCommandParam2.Visibility = Visibility.Hidden;

			if (FirstCommand.SelectedItem != null)
			{
				if (FirstCommand.SelectedItem.ToString() == "SELECT ROOM")
				{
					// Two-column layout. The command box gives up 220 on the right, and the
					// parameter box starts 220 from the left.
					FirstCommand.Margin = new Thickness(10, 10, 220, 0);
					FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FirstCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						// The list is rebuilt from the file each time the selection changes, so
						// rooms added since the window opened are offered too.
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLRoom in xdoc.Element("cameracontrolsettings").Element("roomSettings").Elements())
						{
							// Room reads its own XML element. Rows two to four later use its
							// Cameras ids to narrow their camera lists.
							Room newRoom = new Room(XMLRoom);

							FirstCommandParam.Items.Add(newRoom);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FirstCommand.SelectedItem.ToString() == "SELECT CAMERA")
				{
					FirstCommand.Margin = new Thickness(10, 10, 220, 0);
					FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FirstCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLCamera in xdoc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
						{
							// Each camera element becomes a Camera object built from its own XML,
							// and its Id is what gets saved.
							Camera newCamera = new Camera(XMLCamera);

							FirstCommandParam.Items.Add(newCamera);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FirstCommand.SelectedItem.ToString() == "SELECT KVM")
				{
					FirstCommand.Margin = new Thickness(10, 10, 220, 0);
					FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FirstCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLKvm in xdoc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
						{
							// Built from the id attribute and the KVMNumber, KVMName,
							// KVMDescription, KVMIPAddress, KVMPortsIn and KVMPortsOut elements. A
							// missing one throws NullReferenceException, and a non-numeric value
							// throws FormatException.
							Kvm newKvm = new Kvm(int.Parse(XMLKvm.Attribute("id").Value), Int64.Parse(XMLKvm.Element("KVMNumber").Value),
												XMLKvm.Element("KVMName").Value, XMLKvm.Element("KVMDescription").Value, XMLKvm.Element("KVMIPAddress").Value,
												int.Parse(XMLKvm.Element("KVMPortsIn").Value), int.Parse(XMLKvm.Element("KVMPortsOut").Value));

							FirstCommandParam.Items.Add(newKvm);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FirstCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
				{
					FirstCommand.Margin = new Thickness(10, 10, 220, 0);
					FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FirstCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLVideoMixer in xdoc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
						{
							// Built from the id attribute and the VideoMixerNumber, Name,
							// Description, IPAddress and Port elements. A missing element or an
							// unparsable number throws.
							VideoMixer newVideoMixer = new VideoMixer(int.Parse(XMLVideoMixer.Attribute("id").Value), Int64.Parse(XMLVideoMixer.Element("VideoMixerNumber").Value),
												XMLVideoMixer.Element("VideoMixerName").Value, XMLVideoMixer.Element("VideoMixerDescription").Value,
												XMLVideoMixer.Element("VideoMixerIPAddress").Value, int.Parse(XMLVideoMixer.Element("VideoMixerPort").Value));

							FirstCommandParam.Items.Add(newVideoMixer);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FirstCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
				{
					FirstCommand.Margin = new Thickness(10, 10, 220, 0);
					FirstCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FirstCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLBQContact in xdoc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
						{
							// Built from the id attribute and the BQContactNumber, Name,
							// Description and IPAddress elements, for every contact in the file.
							BQContact newBQContact = new BQContact(int.Parse(XMLBQContact.Attribute("id").Value), 
								Int64.Parse(XMLBQContact.Element("BQContactNumber").Value),
								XMLBQContact.Element("BQContactName").Value, XMLBQContact.Element("BQContactDescription").Value,
								XMLBQContact.Element("BQContactIPAddress").Value);

							FirstCommandParam.Items.Add(newBQContact);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FirstCommand.SelectedItem.ToString() == "KVM IN/OUT")
				{
					// Three-column layout for KVM IN/OUT. The command box keeps 275 free on the
					// right, and the in-port box sits 150 from the left and 145 from the right,
					// leaving room for FirstCommandParam2.
					FirstCommand.Margin = new Thickness(10, 10, 275, 0);
					FirstCommandParam.Margin = new Thickness(150, 10, 145, 0);

					FirstCommandParam.Visibility = Visibility.Visible;
					FirstCommandParam2.Visibility = Visibility.Visible;

					// FirstCommandParam2 is emptied only in this branch, just before it is
					// refilled, so its items always match the current kvm_outs.
					FirstCommandParam.Items.Clear();
					FirstCommandParam2.Items.Clear();

					// Copies the shared Port objects. Each combo box keeps its own selection, so
					// rows choosing different ports don't affect one another.
					foreach (Port inPort in kvm_ins)
					{
						FirstCommandParam.Items.Add(inPort);
					}

					foreach (Port outPort in kvm_outs)
					{
						FirstCommandParam2.Items.Add(outPort);
					}
				}
				else
				{
					// Any other action takes no parameter, so the one-column layout set at the top
					// is kept.
					FirstCommand.Margin = new Thickness(10, 10, 10, 0);

					FirstCommandParam.Visibility = Visibility.Hidden;
					FirstCommandParam2.Visibility = Visibility.Hidden;
				}
			}
		}
		
		private void SecondCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Follows the same layout rules as FirstCommand_SelectionChanged. Only SELECT CAMERA
			// differs, because it can be narrowed by row one.
			SecondCommandParam.Items.Clear();
			SecondCommand.Margin = new Thickness(10, 10, 10, 0);

			SecondCommandParam.Visibility = Visibility.Hidden;
			SecondCommandParam2.Visibility = Visibility.Hidden;

			if (SecondCommand.SelectedItem != null)
			{
				if (SecondCommand.SelectedItem.ToString() == "SELECT ROOM")
				{
					SecondCommand.Margin = new Thickness(10, 10, 220, 0);
					SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);

					SecondCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLRoom in xdoc.Element("cameracontrolsettings").Element("roomSettings").Elements())
						{
							Room newRoom = new Room(XMLRoom);

							SecondCommandParam.Items.Add(newRoom);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (SecondCommand.SelectedItem.ToString() == "SELECT CAMERA")
				{
					SecondCommand.Margin = new Thickness(10, 10, 220, 0);
					SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);

					SecondCommandParam.Visibility = Visibility.Visible;

					// If row one is SELECT ROOM with a room picked, only that room's cameras are
					// listed. For example, a room with Cameras 3 and 7 gives two entries.
					// Otherwise every camera in cameraSettings is offered.
					if (FirstCommand.SelectedItem?.ToString() == "SELECT ROOM" && FirstCommandParam.SelectedItem != null)
					{
						foreach (int cameraId in ((Room)FirstCommandParam.SelectedItem).Cameras)
						{
							// ReadCamerasInformation reloads the file once for each id and returns
							// null for an id with no matching camera element. That result is added
							// as it is.
							SecondCommandParam.Items.Add(ReadCamerasInformation(cameraId));
						}
					}
					else if (System.IO.File.Exists(App.settings_file_path))
					{
						// The room branch above skips this file check, because
						// ReadCamerasInformation does its own check on every call.
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLCamera in xdoc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
						{
							Camera newCamera = new Camera(XMLCamera);

							SecondCommandParam.Items.Add(newCamera);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (SecondCommand.SelectedItem.ToString() == "SELECT KVM")
				{
					SecondCommand.Margin = new Thickness(10, 10, 220, 0);
					SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);

					SecondCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLKvm in xdoc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
						{
							// Same Kvm construction as in the first row's handler.
							Kvm newKvm = new Kvm(int.Parse(XMLKvm.Attribute("id").Value), Int64.Parse(XMLKvm.Element("KVMNumber").Value),
												XMLKvm.Element("KVMName").Value, XMLKvm.Element("KVMDescription").Value, XMLKvm.Element("KVMIPAddress").Value,
												int.Parse(XMLKvm.Element("KVMPortsIn").Value), int.Parse(XMLKvm.Element("KVMPortsOut").Value));

							SecondCommandParam.Items.Add(newKvm);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (SecondCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
				{
					SecondCommand.Margin = new Thickness(10, 10, 220, 0);
					SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);

					SecondCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLVideoMixer in xdoc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
						{
							// Same VideoMixer construction as in the first row's handler.
							VideoMixer newVideoMixer = new VideoMixer(int.Parse(XMLVideoMixer.Attribute("id").Value), Int64.Parse(XMLVideoMixer.Element("VideoMixerNumber").Value),
												XMLVideoMixer.Element("VideoMixerName").Value, XMLVideoMixer.Element("VideoMixerDescription").Value,
												XMLVideoMixer.Element("VideoMixerIPAddress").Value, int.Parse(XMLVideoMixer.Element("VideoMixerPort").Value));

							SecondCommandParam.Items.Add(newVideoMixer);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (SecondCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
				{
					SecondCommand.Margin = new Thickness(10, 10, 220, 0);
					SecondCommandParam.Margin = new Thickness(220, 10, 10, 0);

					SecondCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLBQContact in xdoc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
						{
							// Every contact in BQContactSettings is listed, the edited one
							// included.
							BQContact newBQContact = new BQContact(int.Parse(XMLBQContact.Attribute("id").Value), 
								Int64.Parse(XMLBQContact.Element("BQContactNumber").Value),
								XMLBQContact.Element("BQContactName").Value, XMLBQContact.Element("BQContactDescription").Value,
								XMLBQContact.Element("BQContactIPAddress").Value);

							SecondCommandParam.Items.Add(newBQContact);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (SecondCommand.SelectedItem.ToString() == "KVM IN/OUT")
				{
					// Same three-column layout for row two's KVM IN/OUT, with the in port in
					// SecondCommandParam and the out port in SecondCommandParam2.
					SecondCommand.Margin = new Thickness(10, 10, 275, 0);
					SecondCommandParam.Margin = new Thickness(150, 10, 145, 0);

					SecondCommandParam.Visibility = Visibility.Visible;
					SecondCommandParam2.Visibility = Visibility.Visible;

					SecondCommandParam.Items.Clear();
					SecondCommandParam2.Items.Clear();

					foreach (Port inPort in kvm_ins)
					{
						SecondCommandParam.Items.Add(inPort);
					}

					foreach (Port outPort in kvm_outs)
					{
						SecondCommandParam2.Items.Add(outPort);
					}
				}
				else
				{
					// Parameterless action: one column, with both parameter boxes hidden.
					SecondCommand.Margin = new Thickness(10, 10, 10, 0);

					SecondCommandParam.Visibility = Visibility.Hidden;
					SecondCommandParam2.Visibility = Visibility.Hidden;
				}
			}
		}

		/// <summary>
		/// Finds the cameraSettings element whose id attribute equals cameraId and builds a Camera
		/// from it, using a freshly loaded file. Returns null when no camera matches, and throws
		/// FileNotFoundException when the file is missing.
		/// </summary>
		private Camera ReadCamerasInformation(int cameraId)
		{
			log.Info("Started reading information for a camera (ID: " + cameraId + ").");

			if (System.IO.File.Exists(App.settings_file_path))
			{
				XDocument xdoc = XDocument.Load(App.settings_file_path);
				Camera returnCamera = null;

				foreach (XElement XMLCamera in xdoc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
				{
					if (int.Parse(XMLCamera.Attribute("id").Value) == cameraId)
					{
						returnCamera = new Camera(XMLCamera);

						// The first matching id wins, and later duplicates are ignored.
						break;
					}
				}

				log.Info("Finished reading information for a camera (ID: " + cameraId + ").");
				return returnCamera;
			}
			else
			{
				log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
				throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
			}
		}

		private void ThirdCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Mirrors the second row's handler. For SELECT CAMERA it looks for a selected room in
			// row one, then in row two.
			ThirdCommandParam.Items.Clear();
			ThirdCommand.Margin = new Thickness(10, 10, 10, 0);

			ThirdCommandParam.Visibility = Visibility.Hidden;
			ThirdCommandParam2.Visibility = Visibility.Hidden;

			if (ThirdCommand.SelectedItem != null)
			{
				if (ThirdCommand.SelectedItem.ToString() == "SELECT ROOM")
				{
					ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
					ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);

					ThirdCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLRoom in xdoc.Element("cameracontrolsettings").Element("roomSettings").Elements())
						{
							Room newRoom = new Room(XMLRoom);

							ThirdCommandParam.Items.Add(newRoom);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (ThirdCommand.SelectedItem.ToString() == "SELECT CAMERA")
				{
					ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
					ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);

					ThirdCommandParam.Visibility = Visibility.Visible;

					// Row one takes priority. If rows one and two both select rooms, the camera
					// list comes from row one's room.
					if (FirstCommand.SelectedItem?.ToString() == "SELECT ROOM" && FirstCommandParam.SelectedItem != null)
					{
						foreach (int cameraId in ((Room)FirstCommandParam.SelectedItem).Cameras)
						{
							ThirdCommandParam.Items.Add(ReadCamerasInformation(cameraId));
						}
					}
					else if (SecondCommand.SelectedItem?.ToString() == "SELECT ROOM" && SecondCommandParam.SelectedItem != null)
					{
						// Row two's room is used only when row one isn't SELECT ROOM with a room
						// picked.
						foreach (int cameraId in ((Room)SecondCommandParam.SelectedItem).Cameras)
						{
							ThirdCommandParam.Items.Add(ReadCamerasInformation(cameraId));
						}
					}
					else if (System.IO.File.Exists(App.settings_file_path))
					{
						// No earlier row supplies a room, so every camera in the file is offered.
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLCamera in xdoc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
						{
							Camera newCamera = new Camera(XMLCamera);

							ThirdCommandParam.Items.Add(newCamera);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (ThirdCommand.SelectedItem.ToString() == "SELECT KVM")
				{
					ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
					ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);

					ThirdCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLKvm in xdoc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
						{
							// Kvm objects for row three are built the same way as for rows one and
							// two.
							Kvm newKvm = new Kvm(int.Parse(XMLKvm.Attribute("id").Value), Int64.Parse(XMLKvm.Element("KVMNumber").Value),
												XMLKvm.Element("KVMName").Value, XMLKvm.Element("KVMDescription").Value, XMLKvm.Element("KVMIPAddress").Value, 
												int.Parse(XMLKvm.Element("KVMPortsIn").Value), int.Parse(XMLKvm.Element("KVMPortsOut").Value));

							ThirdCommandParam.Items.Add(newKvm);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (ThirdCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
				{
					ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
					ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);

					ThirdCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLVideoMixer in xdoc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
						{
							// VideoMixer objects for row three, built the same way.
							VideoMixer newVideoMixer = new VideoMixer(int.Parse(XMLVideoMixer.Attribute("id").Value), Int64.Parse(XMLVideoMixer.Element("VideoMixerNumber").Value),
												XMLVideoMixer.Element("VideoMixerName").Value, XMLVideoMixer.Element("VideoMixerDescription").Value,
												XMLVideoMixer.Element("VideoMixerIPAddress").Value, int.Parse(XMLVideoMixer.Element("VideoMixerPort").Value));

							ThirdCommandParam.Items.Add(newVideoMixer);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (ThirdCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
				{
					ThirdCommand.Margin = new Thickness(10, 10, 220, 0);
					ThirdCommandParam.Margin = new Thickness(220, 10, 10, 0);

					ThirdCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLBQContact in xdoc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
						{
							// BQContact objects for row three, one for each contact element.
							BQContact newBQContact = new BQContact(int.Parse(XMLBQContact.Attribute("id").Value), 
								Int64.Parse(XMLBQContact.Element("BQContactNumber").Value),
								XMLBQContact.Element("BQContactName").Value, XMLBQContact.Element("BQContactDescription").Value,
								XMLBQContact.Element("BQContactIPAddress").Value);

							ThirdCommandParam.Items.Add(newBQContact);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (ThirdCommand.SelectedItem.ToString() == "KVM IN/OUT")
				{
					// Three-column KVM IN/OUT layout for row three, filled from the shared port
					// lists.
					ThirdCommand.Margin = new Thickness(10, 10, 275, 0);
					ThirdCommandParam.Margin = new Thickness(150, 10, 145, 0);

					ThirdCommandParam.Visibility = Visibility.Visible;
					ThirdCommandParam2.Visibility = Visibility.Visible;

					ThirdCommandParam.Items.Clear();
					ThirdCommandParam2.Items.Clear();

					foreach (Port inPort in kvm_ins)
					{
						ThirdCommandParam.Items.Add(inPort);
					}

					foreach (Port outPort in kvm_outs)
					{
						ThirdCommandParam2.Items.Add(outPort);
					}
				}
				else
				{
					// Parameterless action in row three: a single column.
					ThirdCommand.Margin = new Thickness(10, 10, 10, 0);

					ThirdCommandParam.Visibility = Visibility.Hidden;
					ThirdCommandParam2.Visibility = Visibility.Hidden;
				}
			}
		}

		private void FourthCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Same scheme for the fourth row, which has three earlier rows to check for a selected
			// room.
			FourthCommandParam.Items.Clear();
			FourthCommand.Margin = new Thickness(10, 10, 10, 0);

			FourthCommandParam.Visibility = Visibility.Hidden;
			FourthCommandParam2.Visibility = Visibility.Hidden;

			if (FourthCommand.SelectedItem != null)
			{
				if (FourthCommand.SelectedItem.ToString() == "SELECT ROOM")
				{
					FourthCommand.Margin = new Thickness(10, 10, 220, 0);
					FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FourthCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLRoom in xdoc.Element("cameracontrolsettings").Element("roomSettings").Elements())
						{
							Room newRoom = new Room(XMLRoom);

							FourthCommandParam.Items.Add(newRoom);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FourthCommand.SelectedItem.ToString() == "SELECT CAMERA")
				{
					FourthCommand.Margin = new Thickness(10, 10, 220, 0);
					FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FourthCommandParam.Visibility = Visibility.Visible;

					// The first of rows one, two and three that is SELECT ROOM with a room picked
					// decides the list. For example, if row one is SELECT CAMERA and row three is
					// SELECT ROOM with a room, that room's cameras are offered.
					if (FirstCommand.SelectedItem?.ToString() == "SELECT ROOM" && FirstCommandParam.SelectedItem != null)
					{
						foreach (int cameraId in ((Room)FirstCommandParam.SelectedItem).Cameras)
						{
							FourthCommandParam.Items.Add(ReadCamerasInformation(cameraId));
						}
					}
					else if (SecondCommand.SelectedItem?.ToString() == "SELECT ROOM" && SecondCommandParam.SelectedItem != null)
					{
						foreach (int cameraId in ((Room)SecondCommandParam.SelectedItem).Cameras)
						{
							FourthCommandParam.Items.Add(ReadCamerasInformation(cameraId));
						}
					}
					else if (ThirdCommand.SelectedItem?.ToString() == "SELECT ROOM" && ThirdCommandParam.SelectedItem != null)
					{
						// Row three's room counts only when neither row one nor row two supplies
						// one.
						foreach (int cameraId in ((Room)ThirdCommandParam.SelectedItem).Cameras)
						{
							FourthCommandParam.Items.Add(ReadCamerasInformation(cameraId));
						}
					}
					else if (System.IO.File.Exists(App.settings_file_path))
					{
						// Without a room in any earlier row, every camera in cameraSettings is
						// listed.
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLCamera in xdoc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
						{
							Camera newCamera = new Camera(XMLCamera);

							FourthCommandParam.Items.Add(newCamera);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FourthCommand.SelectedItem.ToString() == "SELECT KVM")
				{
					FourthCommand.Margin = new Thickness(10, 10, 220, 0);
					FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FourthCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLKvm in xdoc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
						{
							// Kvm objects for the fourth row, built the same way as for the other
							// rows.
							Kvm newKvm = new Kvm(int.Parse(XMLKvm.Attribute("id").Value), Int64.Parse(XMLKvm.Element("KVMNumber").Value),
												XMLKvm.Element("KVMName").Value, XMLKvm.Element("KVMDescription").Value, XMLKvm.Element("KVMIPAddress").Value, 
												int.Parse(XMLKvm.Element("KVMPortsIn").Value), int.Parse(XMLKvm.Element("KVMPortsOut").Value));

							FourthCommandParam.Items.Add(newKvm);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FourthCommand.SelectedItem.ToString() == "SELECT VIDEO MIXER")
				{
					FourthCommand.Margin = new Thickness(10, 10, 220, 0);
					FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FourthCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLVideoMixer in xdoc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
						{
							// VideoMixer objects for the fourth row.
							VideoMixer newVideoMixer = new VideoMixer(int.Parse(XMLVideoMixer.Attribute("id").Value), Int64.Parse(XMLVideoMixer.Element("VideoMixerNumber").Value),
												XMLVideoMixer.Element("VideoMixerName").Value, XMLVideoMixer.Element("VideoMixerDescription").Value,
												XMLVideoMixer.Element("VideoMixerIPAddress").Value, int.Parse(XMLVideoMixer.Element("VideoMixerPort").Value));

							FourthCommandParam.Items.Add(newVideoMixer);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FourthCommand.SelectedItem.ToString() == "SELECT BQ CONTACT")
				{
					FourthCommand.Margin = new Thickness(10, 10, 220, 0);
					FourthCommandParam.Margin = new Thickness(220, 10, 10, 0);

					FourthCommandParam.Visibility = Visibility.Visible;

					if (System.IO.File.Exists(App.settings_file_path))
					{
						XDocument xdoc = XDocument.Load(App.settings_file_path);

						foreach (XElement XMLBQContact in xdoc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
						{
							// BQContact objects for the fourth row, the edited contact included.
							BQContact newBQContact = new BQContact(int.Parse(XMLBQContact.Attribute("id").Value), 
								Int64.Parse(XMLBQContact.Element("BQContactNumber").Value),
								XMLBQContact.Element("BQContactName").Value, XMLBQContact.Element("BQContactDescription").Value,
								XMLBQContact.Element("BQContactIPAddress").Value);

							FourthCommandParam.Items.Add(newBQContact);
						}
					}
					else
					{
						log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
						throw new System.IO.FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
					}
				}
				else if (FourthCommand.SelectedItem.ToString() == "KVM IN/OUT")
				{
					// Three-column KVM IN/OUT layout for the last row.
					FourthCommand.Margin = new Thickness(10, 10, 275, 0);
					FourthCommandParam.Margin = new Thickness(150, 10, 145, 0);

					FourthCommandParam.Visibility = Visibility.Visible;
					FourthCommandParam2.Visibility = Visibility.Visible;

					FourthCommandParam.Items.Clear();
					FourthCommandParam2.Items.Clear();

					foreach (Port inPort in kvm_ins)
					{
						FourthCommandParam.Items.Add(inPort);
					}

					foreach (Port outPort in kvm_outs)
					{
						FourthCommandParam2.Items.Add(outPort);
					}
				}
				else
				{
					// Parameterless action in row four keeps the single-column layout.
					FourthCommand.Margin = new Thickness(10, 10, 10, 0);

					FourthCommandParam.Visibility = Visibility.Hidden;
					FourthCommandParam2.Visibility = Visibility.Hidden;
				}
			}
		}
	}
}
