/*
 * Shows and edits the key assignments of one joystick, whose data is read from the XML settings
 * file. Each time it is built or refreshed, six square buttons numbered 0 to 5 are filled from the
 * joystick's JoystickKeyAssignment element. Each button shows the key's tag in its text box and
 * one line per assigned action in its text block. Clicking a button opens a modal
 * AddActionToJoystickKey dialog for that key number, and closing that dialog re-reads the file so
 * the buttons show what it saved. Button names must be "Button_" followed by the key number,
 * because the handlers derive the key number from the sender's name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Camera_Control_Common;
using NLog;

namespace Camera_Control.Input_Devices.Joysticks.Jostick_Keyboards
{
    /// <summary>
    /// Wraps a port number whose text form is the number itself, both through ItemDesc and
    /// ToString.
    /// </summary>
    class Port
    {
        private int number;

        public Port(int number)
        {
            this.number = number;
        }

        public int Number
        {
            get { return this.number; }
        }

        public string ItemDesc
        {
            get
            {
                return this.number.ToString();
            }
        }

        public override string ToString()
        {
            return this.ItemDesc;
        }
    }

    /// <summary>
    /// Interaction logic for JoystickKeys.xaml
    /// </summary>
    public partial class JoystickKeys : Window
    {
        ResourceManager resourceManager;
        private static Logger log = LogManager.GetCurrentClassLogger();

        private Joystick joystick;

        /// <summary>
        /// The layout whose Id matches the joystick's ButtonsLayoutId, exposed as a property so the
        /// window's bindings can reach it.
        /// </summary>
        public JoystickButtonsLayout CurrentLayout { get; set; }

        public JoystickKeys(Joystick joystick)
        {
            log.Info("User started to configure joystick (ID: " + joystick.Id + ")'s keys");
            InitializeComponent();

            // Setting the window as its own DataContext lets the XAML bind to CurrentLayout.
            DataContext = this;

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            this.joystick = joystick;
            // Single throws if no layout, or more than one layout, has the joystick's layout id,
            // so the window cannot open with a missing or ambiguous layout.
            CurrentLayout = JoystickButtonsLayout.GetButtonLayouts().Single(j => j.Id == joystick.ButtonsLayoutId);

            // The title shows the joystick's Number, while the settings file is searched by its
            // Id.
            this.title.Content = resourceManager.GetString("StrConfigureButtons") + " #" + joystick.Number;

            // Runs after the buttons exist, because InitializeComponent has already created them.
            ReadKeysInformation();
        }

        private void ReadKeysInformation()
        {
            log.Info("Started reading joystick (ID: " + joystick.Id + ")'s keys' information.");

            // Clearing all six text blocks first keeps old action text off keys that have no entry
            // in the file.
            Button_0.TextBlockText = "";
            Button_1.TextBlockText = "";
            Button_2.TextBlockText = "";
            Button_3.TextBlockText = "";
            Button_4.TextBlockText = "";
            Button_5.TextBlockText = "";

            if (File.Exists(App.settings_file_path))
            {
                var cameracontrolsettingsEl = XDocument.Load(App.settings_file_path).Element("cameracontrolsettings"); //reads the config file
                var joystickSettingsEl = cameracontrolsettingsEl.Element("joystickSettings"); //selects joystick settings

                foreach (XElement j in joystickSettingsEl.Elements())
                {
                    // Joysticks are matched by their integer id attribute, and the loop stops
                    // after the first match.
                    if(Int32.Parse(j.Attribute("id").Value) == joystick.Id)
                    {
                        var joystickKeyAssignment = j.Element("JoystickKeyAssignment"); //gets JoystickKeyAssignment

                        foreach (var k in joystickKeyAssignment.Elements())
                        {
                            // Only key numbers 0 to 5 have a button; entries with any other number
                            // are skipped.
                            switch (Int32.Parse(k.Attribute("number").Value)){
                                case 0:
                                    ChangeButtonContent(this.Button_0, k);
                                    break;
                                case 1:
                                    ChangeButtonContent(this.Button_1, k);
                                    break;
                                case 2:
                                    ChangeButtonContent(this.Button_2, k);
                                    break;
                                case 3:
                                    ChangeButtonContent(this.Button_3, k);
                                    break;
                                case 4:
                                    ChangeButtonContent(this.Button_4, k);
                                    break;
                                case 5:
                                    ChangeButtonContent(this.Button_5, k);
                                    break;
                                default:
                                    break;
                            }
                        }

                        break;
                    }
                }

                log.Info("Finished reading joystick (ID: " + joystick.Id + ")'s keys' information.");
            } else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Stores new tag text for the key behind the sender button. The key number comes from the
        /// button name, so "Button_4" matches the key element whose number attribute is 4.
        /// </summary>
        private void Save_TextBox_Text(object sender, String newText)
        {
            if (File.Exists(App.settings_file_path))
            {
                XDocument xmlDoc = XDocument.Load(App.settings_file_path); //reads the config file
                var cameracontrolsettingsEl = xmlDoc.Element("cameracontrolsettings"); //selects camera settings
                var joystickSettingsEl = cameracontrolsettingsEl.Element("joystickSettings"); //selects joystick settings

                foreach (XElement j in joystickSettingsEl.Elements())
                {
                    if (Int32.Parse(j.Attribute("id").Value) == joystick.Id)
                    {
                        var joystickKeyAssignment = j.Element("JoystickKeyAssignment"); //gets JoystickKeyAssignment

                        foreach (var k in joystickKeyAssignment.Elements())
                        {
                            // The button name is parsed again for each key element compared.
                            if (Int32.Parse(k.Attribute("number").Value) == Int32.Parse(((SquareButton)sender).Name.Replace("Button_", "")))
                            {
                                k.Attribute("tag").Value = newText;
                                // The whole file is rewritten for each key element that matches,
                                // and not at all if no joystick or key matches.
                                xmlDoc.Save(App.settings_file_path);
                            }
                        }
                        break;
                    }
                }

                log.Info("Finished reading (ID: " + joystick.Id + ")'s keys' information.");
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// Fills one button from a key element: the text box gets the key's tag attribute, and the
        /// text block is rebuilt with one line per child action element.
        /// </summary>
        private void ChangeButtonContent(SquareButton b, XElement key)
        {
            b.TextBoxText = key.Attribute("tag").Value;
            b.TextBlockText = "";

            // Each action is handled in its own try block, so an action that throws is logged and
            // skipped while the remaining actions are still shown.
            foreach (var act in key.Elements())
            {
                try
                {
                    // These action kinds carry a param attribute that the display needs. Every
                    // other value is shown with its underscores turned into spaces.
                    if (act.Value == "SELECT_ROOM" || act.Value == "SELECT_CAMERA" || act.Value == "SELECT_KVM" || act.Value == "KVM_IN_OUT" || act.Value == "SELECT_VIDEO_MIXER" || act.Value == "SELECT_BQ_CONTACT")
                    {
                        if (act.Value == "SELECT_ROOM") //select room
                        {
                            // The last action gets no trailing newline, so N actions give N lines
                            // with no blank line at the end.
                            if (act == key.Elements().Last()) //if it is the last action provided for "short press"
                                b.TextBlockText += act.Value.Replace("SELECT_", "")
                                    + " " + ReaderHelper.ReadRoomsInformation(Int32.Parse(act.Attribute("param").Value)).Number;
                            else
                                b.TextBlockText += act.Value.Replace("SELECT_", "")
                                    + " " + ReaderHelper.ReadRoomsInformation(Int32.Parse(act.Attribute("param").Value)).Number + "\n";
                        }
                        if (act.Value == "SELECT_CAMERA") //select camera
                        {
                            if (act == key.Elements().Last()) //if it is the last action provided for "short press"
                                b.TextBlockText += act.Value.Replace("SELECT_", "")
                                    + " " + ReaderHelper.ReadCamerasInformation(Int32.Parse(act.Attribute("param").Value)).Number;
                            else
                                b.TextBlockText += act.Value.Replace("SELECT_", "")
                                    + " " + ReaderHelper.ReadCamerasInformation(Int32.Parse(act.Attribute("param").Value)).Number + "\n";
                        }
                        if (act.Value == "SELECT_KVM") //select KVM
                        {
                            if (act == key.Elements().Last()) //if it is the last action provided for "short press"
                                b.TextBlockText += act.Value.Replace("SELECT_", "")
                                    + " " + ReaderHelper.ReadKvmsInformation(Int32.Parse(act.Attribute("param").Value)).Number;
                            else
                                b.TextBlockText += act.Value.Replace("SELECT_", "")
                                    + " " + ReaderHelper.ReadKvmsInformation(Int32.Parse(act.Attribute("param").Value)).Number + "\n";
                        }
                        // The param attribute holds two comma-separated values. For example, param
                        // "1,4" is shown as "KVM 1 → 4", and a param with no comma makes the [1]
                        // index throw, which the catch logs.
                        if (act.Value == "KVM_IN_OUT") //select KVMs source and destination for in/out configuration
                        {
                            if (act == key.Elements().Last()) //if it is the last action provided for "short press"
                                b.TextBlockText += "KVM " + act.Attribute("param").Value.Split(',')[0] + " → " + act.Attribute("param").Value.Split(',')[1];
                            else
                                b.TextBlockText += "KVM " + act.Attribute("param").Value.Split(',')[0] + " → " + act.Attribute("param").Value.Split(',')[1] + "\n";
                        }
                        // Both the prefix and the remaining underscore are replaced, so
                        // SELECT_VIDEO_MIXER with a mixer whose Number is 2 is shown as "VIDEO
                        // MIXER 2".
                        if (act.Value == "SELECT_VIDEO_MIXER") //select video mixer
                        {
                            if (act == key.Elements().Last()) //if it is the last action provided for "short press"
                                b.TextBlockText += act.Value.Replace("SELECT_", "").Replace("_"," ")
                                    + " " + ReaderHelper.ReadVideoMixersInformation(Int32.Parse(act.Attribute("param").Value)).Number;
                            else
                                b.TextBlockText += act.Value.Replace("SELECT_", "").Replace("_", " ")
                                    + " " + ReaderHelper.ReadVideoMixersInformation(Int32.Parse(act.Attribute("param").Value)).Number + "\n";
                        }
                        if (act.Value == "SELECT_BQ_CONTACT") //select BQ contact
                        {
                            if (act == key.Elements().Last()) //if it is the last action provided for "short press"
                                b.TextBlockText += act.Value.Replace("SELECT_", "").Replace("_", " ")
                                    + " " + ReaderHelper.ReadBQContactsInformation(Int32.Parse(act.Attribute("param").Value)).Number;
                            else
                                b.TextBlockText += act.Value.Replace("SELECT_", "").Replace("_", " ")
                                    + " " + ReaderHelper.ReadBQContactsInformation(Int32.Parse(act.Attribute("param").Value)).Number + "\n";
                        }
                    }
                    else
                    {
                        if (act == key.Elements().Last()) //if it is the last action provided for "short press"
                            b.TextBlockText += act.Value.Replace("_", " ");
                        else
                            b.TextBlockText += act.Value.Replace("_", " ")+ "\n";
                    }
                }
                catch (Exception e)
                {
                    log.Error(e, "Error assigning action to button: " + e.Message);
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Relies on the same "Button_<n>" naming as Save_TextBox_Text. A button named any
            // other way makes Parse throw.
            int key_number = Int32.Parse(((SquareButton)sender).Name.Replace("Button_", ""));

            AddActionToJoystickKey addActionToJoystickKey = new AddActionToJoystickKey(joystick, key_number);
            // Subscribing before ShowDialog makes sure the refresh runs when the modal dialog
            // closes.
            addActionToJoystickKey.Closing += ClosingRefresh;
            addActionToJoystickKey.ShowDialog();
        }

        /// <summary>
        /// Always refresh the informations when a window gets closed.
        /// </summary>
        private void ClosingRefresh(object sender, CancelEventArgs e)
        {
            // Re-reads the whole key assignment from the file instead of patching single buttons,
            // so every change the dialog saved is shown.
            ReadKeysInformation();
        }
    }
}
