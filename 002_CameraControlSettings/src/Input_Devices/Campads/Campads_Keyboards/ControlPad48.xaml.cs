/*
 * Shows and edits the key assignments of one 48-key campad, which are stored in the XML settings
 * file at App.settings_file_path. The constructor sets the window title and calls
 * ReadKeysInformation, which blanks every Button_0 to Button_47 label and then fills each button
 * named by a key's "number" attribute through ChangeButtonContent. Clicking a button opens
 * AddActionToKey for that key number, and closing that window makes ClosingRefresh reload every
 * label from the file. Save_TextBox_Text writes a new tag back into the file for the key that
 * matches the sender button's name.
 */
using Camera_Control_Common;
using NLog;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Camera_Control.Input_Devices.Campads.Campads_Keyboards
{
	public partial class ControlPad48
	{
		private static readonly ILogger log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The campad's Id selects its element under campadSettings, and its Number appears in the
		/// title.
		/// </summary>
		private Campad campad;
		private ResourceManager resourceManager;

		public ControlPad48(Campad campad)
		{
			log.Info("User started to configure campad (ID: " + campad.Id.ToString() + ")'s keys");
			this.campad = campad;
			InitializeComponent();
			// Must be set before the title lookup on the next line uses it.
			this.resourceManager = Camera_Control.Resources.Resources.ResourceManager;
			title.Content = resourceManager.GetString("StrCampadTitle") + " #" + campad.Number.ToString();
			// Throws FileNotFoundException when the settings file is absent, so the window cannot
			// be constructed without it.
			ReadKeysInformation();
			this.Closing += (object sender, CancelEventArgs e) => { log.Info("User ended the configuration of campad (ID: " + campad.Id.ToString() + ")'s keys"); };
		}

		/// <summary>
		/// Reads campad's keys' information.
		/// </summary>
		private void ReadKeysInformation()
		{
			log.Info("Started reading campad (ID: " + campad.Id.ToString() + ")'s keys' information.");

			// Clearing keys content
			for (int i = 0; i < 48; i++)
			{
				// FindName returns null for names missing from the XAML namescope, and those are
				// skipped.
				SquareButton button = this.FindName($"Button_{i}") as SquareButton;
				if (button != null)
				{
					// Blanking first means that a key whose assignment has left the file shows
					// empty text after a refresh instead of its old actions.
					button.TextBlockText = "";
				}
			}

			// Reading
			if (System.IO.File.Exists(App.settings_file_path))
			{
				XDocument doc = XDocument.Load(App.settings_file_path);
				// Expects cameracontrolsettings/campadSettings to exist, and each child to carry
				// an integer "id" attribute, or int.Parse throws.
				foreach (XElement campad_element in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
				{
					if (int.Parse(campad_element.Attribute("id").Value) == campad.Id)
					{
						foreach (XElement key in campad_element.Element("CampadKeyAssignment").Elements())
						{
							// A key number with no matching button, such as 48 or higher, finds
							// nothing and is ignored by the null check.
							int key_id = int.Parse(key.Attribute("number").Value);
							var button = this.FindName($"Button_{key_id}") as SquareButton;
							if (button != null)
							{
								ChangeButtonContent(button, key);
							}
						}
						// Only the first campad element with a matching id is used, and later
						// duplicates are never read.
						break;
					}
				}
				log.Info("Finished reading campad (ID: " + campad.Id.ToString() + ")'s keys' information.");
			}
			else
			{
				log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
				throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
			}
		}

		/// <summary>
		/// Saves button's tag to Settings file.
		/// </summary>
		private void Save_TextBox_Text(object sender, string newText)
		{
			//Saving in Settings File
			if (System.IO.File.Exists(App.settings_file_path))
			{
				XDocument doc = XDocument.Load(App.settings_file_path);
				foreach (XElement campad_element in doc.Element("cameracontrolsettings").Element("campadSettings").Elements())
				{
					if (int.Parse(campad_element.Attribute("id").Value) == campad.Id)
					{
						foreach (XElement key in campad_element.Element("CampadKeyAssignment").Elements())
						{
							// The sender's name gives the key number, so "Button_12" matches the
							// key whose number attribute is "12".
							if (int.Parse(key.Attribute("number").Value) == int.Parse(((SquareButton)sender).Name.Replace("Button_", "")))
							{
								key.Attribute("tag").Value = newText;
								// The whole file is saved on every match, so duplicate keys with
								// the same number are all updated and saved.
								doc.Save(App.settings_file_path);
							}
						}
						break;
					}
				}
				log.Info("Finished reading (ID: " + campad.Id.ToString() + ")'s keys' information.");
			}
			else
			{
				log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
				throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
			}
		}

		/// <summary>
		/// Change button content
		/// </summary>
		private void ChangeButtonContent(SquareButton b, XElement key)
		{
			// The tag goes into the editable text box, while the action list is rebuilt in the
			// text block.
			b.TextBoxText = key.Attribute("tag").Value;
			b.TextBlockText = "";
			// Each child element of the key is one action: its text is the action name and its
			// "param" attribute holds the argument.
			foreach (XElement expression in key.Elements())
			{
				try
				{
					if (expression.Value == "SELECT_ROOM" || expression.Value == "SELECT_CAMERA" || expression.Value == "SELECT_KVM" ||
						expression.Value == "KVM_IN_OUT" || expression.Value == "SELECT_VIDEO_MIXER" || expression.Value == "SELECT_BQ_CONTACT")
					{
						/*======================== Selects ========================*/
						if (expression.Value == "SELECT_ROOM")
						{
							// Comparing against the last element puts a newline between actions
							// but not after the final one, so two actions give "CAMERA 3\nZOOM
							// IN".
							if (expression == key.Elements().Last())
							{
								// The param is parsed as an id, and the Number of the record that
								// ReaderHelper returns is shown, as in "ROOM 2".
								b.TextBlockText += expression.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadRoomsInformation(int.Parse(expression.Attribute("param").Value)).Number;
							}
							else
							{
								b.TextBlockText += expression.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadRoomsInformation(int.Parse(expression.Attribute("param").Value)).Number + "\n";
							}
						}

						/*======================== Selects ========================*/
						if (expression.Value == "SELECT_CAMERA")
						{
							if (expression == key.Elements().Last())
							{
								b.TextBlockText += expression.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadCamerasInformation(int.Parse(expression.Attribute("param").Value)).Number;
							}
							else
							{
								b.TextBlockText += expression.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadCamerasInformation(int.Parse(expression.Attribute("param").Value)).Number + "\n";
							}
						}

						/*======================== Selects ========================*/
						if (expression.Value == "SELECT_KVM")
						{
							if (expression == key.Elements().Last())
							{
								b.TextBlockText += expression.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadKvmsInformation(int.Parse(expression.Attribute("param").Value)).Number;
							}
							else
							{
								b.TextBlockText += expression.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadKvmsInformation(int.Parse(expression.Attribute("param").Value)).Number + "\n";
							}
						}

						/*======================== KVM IN OUT ========================*/
						if (expression.Value == "KVM_IN_OUT")
						{
							if (expression == key.Elements().Last())
							{
								// The param holds two comma-separated values, so "2,5" becomes
								// "KVM 2 → 5", and a param without a comma throws here.
								b.TextBlockText += "KVM " + expression.Attribute("param").Value.Split(",")[0] + " → " + expression.Attribute("param").Value.Split(",")[1];
							}
							else
							{
								b.TextBlockText += "KVM " + expression.Attribute("param").Value.Split(",")[0] + " → " + expression.Attribute("param").Value.Split(",")[1] + "\n";
							}
						}

						/*======================== Video Mixer Selects ========================*/
						if (expression.Value == "SELECT_VIDEO_MIXER")
						{
							if (expression == key.Elements().Last())
							{
								// Underscores also become spaces here, so SELECT_VIDEO_MIXER is
								// shown as "VIDEO MIXER" followed by the number.
								b.TextBlockText += expression.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReaderHelper.ReadVideoMixersInformation(int.Parse(expression.Attribute("param").Value)).Number;
							}
							else
							{
								b.TextBlockText += expression.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReaderHelper.ReadVideoMixersInformation(int.Parse(expression.Attribute("param").Value)).Number + "\n";
							}
						}

						/*======================== BQ Contact Selects ========================*/
						if (expression.Value == "SELECT_BQ_CONTACT")
						{
							if (expression == key.Elements().Last())
							{
								b.TextBlockText += expression.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReaderHelper.ReadBQContactsInformation(int.Parse(expression.Attribute("param").Value)).Number;
							}
							else
							{
								b.TextBlockText += expression.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReaderHelper.ReadBQContactsInformation(int.Parse(expression.Attribute("param").Value)).Number + "\n";
							}
						}
					}
					else
					{
						if (expression == key.Elements().Last())
						{
							// Any other action name is shown with underscores turned into spaces,
							// so ZOOM_IN becomes "ZOOM IN".
							b.TextBlockText += expression.Value.Replace("_", " ");
						}
						else
						{
							b.TextBlockText += expression.Value.Replace("_", " ") + "\n";
						}
					}
				}
				catch (Exception e)
				{
					// A failure, such as a missing param, a parse error or a failed lookup, drops
					// only that action, and text added by earlier actions stays.
					log.Error(e, "Error assigning action to button: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Handles button clicks. Refreshes content after the key's action window is closed.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (sender is SquareButton button)
			{
				string name = button.Name;
				// Clicks from controls whose names lack the Button_ prefix are ignored.
				if (name.StartsWith("Button_"))
				{
					int key_number = int.Parse(name.Replace("Button_", ""));
					// Show is not modal, so this window stays usable while the action window is
					// open.
					AddActionToKey actionWindow = new AddActionToKey(campad, key_number);
					actionWindow.Show();
					// The handler is attached after Show, which is in time because Closing is
					// raised only when that window is later closed.
					actionWindow.Closing += ClosingRefresh;
				}
			}
		}

		/// <summary>
		/// Refresh campad's keys' information
		/// </summary>
		private void ClosingRefresh(object sender, CancelEventArgs e)
		{
			// Rereads the whole file, so changes saved by the action window appear on every key.
			ReadKeysInformation();
		}
	}
}
