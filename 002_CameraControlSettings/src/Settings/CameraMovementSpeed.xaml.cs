/*
 * Window that loads three integer camera speeds (slow, fast, zoom) from the XML settings file at
 * App.settings_file_path into its controls, and writes them back when OK is pressed. Reading and
 * writing use the same element path, cameracontrolsettings/generalSettings/CameraMovementSpeed.
 * When the file is missing, both the constructor and the OK handler log an error and throw
 * FileNotFoundException.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using Camera_Control;
using NLog;
using Camera_Control.Settings;

namespace Camera_Control.Settings
{
    /// <summary>
    /// Interaction logic for CameraMovementSpeed.xaml
    /// </summary>
    public partial class CameraMovementSpeed : Window
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        public CameraMovementSpeed()
        {
            // Must run before the speed controls are assigned, because it creates them.
            InitializeComponent();

            log.Info("Started reading information about Cameras' movements speed.");

            if (File.Exists(App.settings_file_path))
            {
                // A missing element on the path makes Element return null, so reading .Value
                // throws. Non-integer text such as "2.5" makes int.Parse throw FormatException.
                XDocument settings_file = XDocument.Load(App.settings_file_path);

                SlowSpeedRate.Value = int.Parse(settings_file.Element("cameracontrolsettings").
                                                Element("generalSettings").
                                                Element("CameraMovementSpeed").
                                                Element("SlowMovementSpeed").Value);
                FastSpeedRate.Value = int.Parse(settings_file.Element("cameracontrolsettings").
                                                Element("generalSettings").
                                                Element("CameraMovementSpeed").
                                                Element("FastMovementSpeed").Value);
                ZoomSpeedRate.Value = int.Parse(settings_file.Element("cameracontrolsettings").
                                                Element("generalSettings").
                                                Element("CameraMovementSpeed").
                                                Element("ZoomMovementSpeed").Value);

                log.Info("Finished reading information about Cameras' movements speed.");
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                // Throwing here means the window is never constructed, so whoever opens it must
                // handle the exception.
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving, so any changes to the controls are lost.
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                // The file is loaded again here rather than reused from the constructor. Only the
                // three speed elements change, and the rest of the file keeps its current contents
                // on disk.
                XDocument settings_file = XDocument.Load(App.settings_file_path);

                // Math.Round defaults to round-half-to-even: 2.5 is written as "2" and 3.5 as "4".
                // The stored text stays an integer that the constructor's int.Parse accepts.
                settings_file.Element("cameracontrolsettings").
                    Element("generalSettings").
                    Element("CameraMovementSpeed").
                    Element("SlowMovementSpeed").Value = Math.Round(SlowSpeedRate.Value).ToString();

                settings_file.Element("cameracontrolsettings").
                    Element("generalSettings").
                    Element("CameraMovementSpeed").
                    Element("FastMovementSpeed").Value = Math.Round(FastSpeedRate.Value).ToString();

                settings_file.Element("cameracontrolsettings").
                    Element("generalSettings").
                    Element("CameraMovementSpeed").
                    Element("ZoomMovementSpeed").Value = Math.Round(ZoomSpeedRate.Value).ToString();

                // Close runs only after Save returns, so a failed save leaves the window open.
                settings_file.Save(App.settings_file_path);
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
