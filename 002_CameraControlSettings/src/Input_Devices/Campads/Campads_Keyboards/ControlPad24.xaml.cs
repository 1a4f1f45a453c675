/*
 * A WPF window that shows the keys of one campad, built from that campad's entry in the XML
 * settings file at App.settings_file_path. ReadKeysInformation clears every button and then fills
 * each key's button with its tag and one text line per assigned action, through
 * ChangeButtonContent. Clicking a key opens an AddActionToKey window for that key, and closing
 * that window rereads the whole file. Save_TextBox_Text writes an edited tag back to the same
 * file. Buttons are matched to keys by the XAML name "Button_{n}", where n is the key's number
 * attribute.
 */
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Camera_Control_Common;

namespace Camera_Control.Input_Devices.Campads.Campads_Keyboards
{
    /// <summary>
    /// Wraps a port number so that list controls show it as its plain decimal text: both ItemDesc
    /// and ToString return number.ToString().
    /// </summary>
    class Port
    {
        public Port(int number)
        {
            this.number = number;
        }
        private int number;
        public int Number => number;
        public string ItemDesc => number.ToString();
        public override string ToString() => ItemDesc;
    }

    /// <summary>
    /// Interaction logic for ControlPad24.xaml
    /// </summary>
    public partial class ControlPad24 : Window
    {
        /// <summary>
        /// Its Id picks the campadSettings element that is read and written, and its Number goes
        /// into the window title.
        /// </summary>
        private Campad campad;
        private System.Resources.ResourceManager resourceManager;
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();
        
        public ControlPad24(Campad campad)
        {
            log.Info($"User started to configure campad (ID: {campad.Id})'s keys");
            
            this.campad = campad;
            
            InitializeComponent();

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            // For a campad with Number 3, the title is the localized "StrCampadTitle" string
            // followed by " #3".
            title.Content = resourceManager.GetString("StrCampadTitle") + " #" + campad.Number;

            // Must run after InitializeComponent, because FindName only finds the named buttons
            // once the XAML is loaded. It throws if the settings file is missing, so in that case
            // the constructor fails and the window is not created.
            ReadKeysInformation();
            
            // Only logs; closing this window saves nothing.
            Closing += (sender, e) =>
            {
                log.Info($"User ended the configuration of campad (ID: {campad.Id})'s keys");
            };
        }

        private void ReadKeysInformation()
        {
            log.Info($"Started reading (ID: {campad.Id})'s keys' information.");
            
            // Clears the action text of Button_0 to Button_47 first, so a key whose actions were
            // removed since the last read shows empty. Names with no button are skipped. The tag
            // text is not cleared here.
            for (var i = 0; i < 48; i++)
            {
                var b = (SquareButton)FindName($"Button_{i}");
                if (b != null)
                {
                    b.TextBlockText = "";
                }
            }
            
            if (File.Exists(App.settings_file_path))
            {
                // Expects the path cameracontrolsettings/campadSettings, where every child has a
                // numeric "id" attribute. A missing element or attribute throws instead of being
                // skipped.
                foreach (var c in XDocument.Load(App.settings_file_path).Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    if (int.Parse(c.Attribute("id").Value) == campad.Id)
                    {
                        foreach (var key in c.Element("CampadKeyAssignment").Elements())
                        {
                            // Key numbers with no matching button are ignored.
                            int index = int.Parse(key.Attribute("number").Value);
                            var b = (SquareButton)FindName($"Button_{index}");
                            if (b != null)
                            {
                                ChangeButtonContent(b, key);
                            }
                        }

                        // Only the first campad element whose id matches is used.
                        break;
                    }
                }
               
                log.Info($"Finished reading (ID: {campad.Id})'s keys' information.");
            }
            else
            {
                log.Error($"Settings file not found. It should be placed or created in: {App.settings_file_path}");
                throw new FileNotFoundException($"Settings file not found. It should be placed or created in: {App.settings_file_path}");
            }
        }

        /// <summary>
        /// Sets the button's editable text to the key's tag, then rebuilds the action text with one
        /// line per child element of the key, separated by "\n" with none after the last. For
        /// example, children SELECT_CAMERA with param 5 and KVM_IN_OUT with param "2,3" give
        /// "CAMERA n\nKVM 2 → 3", where n is the Number returned by ReadCamerasInformation(5).
        /// </summary>
        private void ChangeButtonContent(SquareButton b, XElement key)
        {
            b.TextBoxText = key.Attribute("tag").Value;
            b.TextBlockText = "";
            foreach (var t in key.Elements())
            {
                try
                {
                    // These six action names carry a "param" attribute, which is looked up or
                    // split to build the line. Any other value is shown with underscores turned
                    // into spaces, so "ZOOM_IN" becomes "ZOOM IN".
                    if (t.Value == "SELECT_ROOM" || t.Value == "SELECT_CAMERA" || t.Value == "SELECT_KVM" || t.Value == "KVM_IN_OUT"
                        || t.Value == "SELECT_VIDEO_MIXER" || t.Value == "SELECT_BQ_CONTACT")
                    {
                        if (t.Value == "SELECT_ROOM")
                        {
                            // Compares this element by reference with the key's last child
                            // element. Key.Elements().Last() is evaluated again for every action.
                            if (t == key.Elements().Last())
                            {
                                b.TextBlockText += t.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadRoomsInformation(int.Parse(t.Attribute("param").Value)).Number;
                            }
                            else
                            {
                                b.TextBlockText += t.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadRoomsInformation(int.Parse(t.Attribute("param").Value)).Number + "\n";
                            }
                        }
                        if (t.Value == "SELECT_CAMERA")
                        {
                            if (t == key.Elements().Last())
                            {
                                b.TextBlockText += t.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadCamerasInformation(int.Parse(t.Attribute("param").Value)).Number;
                            }
                            else
                            {
                                b.TextBlockText += t.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadCamerasInformation(int.Parse(t.Attribute("param").Value)).Number + "\n";
                            }
                        }
                        if (t.Value == "SELECT_KVM")
                        {
                            if (t == key.Elements().Last())
                            {
                                b.TextBlockText += t.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadKvmsInformation(int.Parse(t.Attribute("param").Value)).Number;
                            }
                            else
                            {
                                b.TextBlockText += t.Value.Replace("SELECT_", "") + " " + ReaderHelper.ReadKvmsInformation(int.Parse(t.Attribute("param").Value)).Number + "\n";
                            }
                        }
                        if (t.Value == "SELECT_BQ_CONTACT")
                        {
                            if (t == key.Elements().Last())
                            {
                                // "SELECT_BQ_CONTACT" becomes "BQ CONTACT" followed by the
                                // contact's Number.
                                b.TextBlockText += t.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReaderHelper.ReadBQContactsInformation(int.Parse(t.Attribute("param").Value)).Number;
                            }
                            else
                            {
                                b.TextBlockText += t.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReaderHelper.ReadBQContactsInformation(int.Parse(t.Attribute("param").Value)).Number + "\n";
                            }
                        }
                        if (t.Value == "KVM_IN_OUT")
                        {
                            if(t == key.Elements().Last())
                            {
                                // A param of "2,3" shows as "KVM 2 → 3". A param with no comma
                                // throws on index [1], and the catch below handles it.
                                b.TextBlockText += "KVM " + t.Attribute("param").Value.Split(",")[0] + " → " + t.Attribute("param").Value.Split(",")[1];
                            }
                            else
                            {
                                b.TextBlockText += "KVM " + t.Attribute("param").Value.Split(",")[0] + " → " + t.Attribute("param").Value.Split(",")[1] + "\n";
                            }
                        }
                        if (t.Value == "SELECT_VIDEO_MIXER")
                        {
                            if (t == key.Elements().Last())
                            {
                                // "SELECT_VIDEO_MIXER" becomes "VIDEO MIXER" followed by the
                                // mixer's Number.
                                b.TextBlockText += t.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReaderHelper.ReadVideoMixersInformation(int.Parse(t.Attribute("param").Value)).Number;
                            }
                            else
                            {
                                b.TextBlockText += t.Value.Replace("SELECT_", "").Replace("_", " ") + " " + ReaderHelper.ReadVideoMixersInformation(int.Parse(t.Attribute("param").Value)).Number + "\n";
                            }
                        }
                    }
                    else
                    {
                        if (t == key.Elements().Last())
                        {
                            b.TextBlockText += t.Value.Replace("_", " ");
                        }
                        else
                        {
                            b.TextBlockText += t.Value.Replace("_", " ") + "\n";
                        }
                    }
                }
                catch (Exception exception)
                {
                    // A failing action is logged and skipped, and the remaining actions are still
                    // added. If the failing action was the last one, the line before it keeps its
                    // trailing "\n".
                    log.Error(exception, "Error assigning action to button: " + exception.Message);
                }
            }
        }

        /// <summary>
        /// Takes the key index from the sender's name, for example "Button_7" gives 7. It finds
        /// that key under this campad's entry, replaces its "tag" attribute with newText and saves
        /// the whole file. The sender must be a SquareButton whose name follows that pattern, or
        /// the cast or parse throws.
        /// </summary>
        private void Save_TextBox_Text(object sender, string newText)
        {          
            if (File.Exists(App.settings_file_path))
            {
                var settings = XDocument.Load(App.settings_file_path);
                foreach (var c in settings.Element("cameracontrolsettings").Element("campadSettings").Elements())
                {
                    if (int.Parse(c.Attribute("id").Value) == campad.Id)
                    {
                        foreach (var k in c.Element("CampadKeyAssignment").Elements())
                        {
                            // The sender's name is parsed again for every key element compared.
                            if (int.Parse(k.Attribute("number").Value) == int.Parse(((SquareButton)sender).Name.Replace("Button_", "")))
                            {
                                k.Attribute("tag").Value = newText;
                                // Saves the document once for each key element whose number
                                // matches.
                                settings.Save(App.settings_file_path);
                            }
                        }

                        // Only the first campad element whose id matches is changed.
                        break;
                    }
                }
                
                log.Info($"Finished reading (ID: {campad.Id})'s keys' information.");
            }
            else
            {
                log.Error($"Settings file not found. It should be placed or created in: {App.settings_file_path}");
                // As in ReadKeysInformation, a missing file throws FileNotFoundException to the
                // caller.
                throw new FileNotFoundException($"Settings file not found. It should be placed or created in: {App.settings_file_path}");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is SquareButton b)
            {
                string name = b.Name;
                if (name.StartsWith("Button_"))
                {
                    // For a button named "Button_12", the index 12 is passed to AddActionToKey
                    // along with the campad.
                    int index = int.Parse(name.Replace("Button_", ""));
                    AddActionToKey actionWindow = new AddActionToKey(campad, index);
                    // Show opens the window without blocking, so this window stays usable while
                    // actions are being added.
                    actionWindow.Show();
                    // Subscribing after Show is still in time, because Closing only fires when
                    // that window is later closed.
                    actionWindow.Closing += new System.ComponentModel.CancelEventHandler(ClosingRefresh);
                }
            }
        }

        void ClosingRefresh(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Rereads the file and redraws every button, so the keys show what the settings file
            // holds once the action window closes.
            ReadKeysInformation();
        }
    }
}
