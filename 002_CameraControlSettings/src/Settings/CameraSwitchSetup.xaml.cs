/*
 * Edits which camera each of four switches selects, stored under generalSettings/CameraSwitch in
 * the settings file. The constructor fills all four combo boxes with the same Camera objects read
 * from cameraSettings. It then preselects, for each Switch element, the camera whose Id text
 * equals the element's value. OK rebuilds the CameraSwitch element from the four selections and
 * saves the file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using NLog;
using Camera_Control_Common;

namespace Camera_Control.Settings
{
    /// <summary>
    /// Interaction logic for CameraSwitchSetup.xaml: the camera of each of the four switches
    /// that the SWITCH_CAMERA_1..4 actions select.
    /// </summary>
    public partial class CameraSwitchSetup : Window
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        // Switch n is switches[n - 1]
        private ComboBox[] switches;

        public CameraSwitchSetup()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates Switch1 to Switch4.
            switches = new ComboBox[] { Switch1, Switch2, Switch3, Switch4 };

            log.Info("Started reading information about the camera switch.");

            if (File.Exists(App.settings_file_path))
            {
                XDocument settings_file = XDocument.Load(App.settings_file_path);

                foreach (XElement c in settings_file.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    // One Camera per element is added to all four boxes. Every box therefore lists
                    // the cameras in file order, and one camera may be chosen for several
                    // switches.
                    Camera camera = new Camera(c);
                    foreach (ComboBox s in switches)
                    {
                        s.Items.Add(camera);
                    }
                }

                XElement cameraSwitch = settings_file.Element("cameracontrolsettings").Element("generalSettings").Element("CameraSwitch");
                // When this element is absent, all four boxes start unselected.
                if (cameraSwitch != null)
                {
                    foreach (XElement s in cameraSwitch.Elements("Switch"))
                    {
                        // The number attribute 1 to 4 picks the box; for example, number 3 gives
                        // Switch3. Any other number throws IndexOutOfRangeException.
                        ComboBox switchComboBox = switches[int.Parse(s.Attribute("number").Value) - 1];
                        foreach (Camera camera in switchComboBox.Items)
                        {
                            // Compared as text, so the value 7 matches the camera with Id 7. An
                            // empty value, or the id of a camera no longer in the file, matches
                            // none and leaves the box unselected.
                            if (camera.Id.ToString() == s.Value)
                            {
                                switchComboBox.SelectedItem = camera;
                                break;
                            }
                        }
                    }
                }

                log.Info("Finished reading information about the camera switch.");
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The camera switch won't be changed.");
            // Cancel leaves the file untouched.
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                log.Info("Started writing the camera switch.");

                // The file is reloaded here rather than kept from the constructor, so other
                // changes saved to it meanwhile are preserved.
                XDocument settings_file = XDocument.Load(App.settings_file_path);
                XElement generalSettings = settings_file.Element("cameracontrolsettings").Element("generalSettings");

                // Rebuild the CameraSwitch element: one Switch per switch, holding the id of its camera (empty if none)
                generalSettings.Element("CameraSwitch")?.Remove();

                XElement cameraSwitch = new XElement("CameraSwitch");
                for (int i = 0; i < switches.Length; i++)
                {
                    // An unselected box gives an empty Switch element. For example, camera Id 9 on
                    // the second box gives a Switch with number 2 holding 9.
                    string cameraId = switches[i].SelectedItem == null ? "" : ((Camera)switches[i].SelectedItem).Id.ToString();
                    cameraSwitch.Add(new XElement("Switch", new XAttribute("number", i + 1), cameraId));
                }
                generalSettings.Add(cameraSwitch);

                settings_file.Save(App.settings_file_path);

                log.Info("User changed the camera switch.");
                Close();
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }
    }
}
