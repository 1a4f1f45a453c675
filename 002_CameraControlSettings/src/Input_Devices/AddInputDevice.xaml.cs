/*
 * Adds a new input device entry to the XML settings file, linking the name typed in the window
 * with the joystick and campad passed in by the caller. The constructor only stores the two
 * devices, and nothing is written until the add button is pressed. That handler loads the file,
 * picks the next id, appends the entry, saves and closes the window. Cancel closes the window
 * without touching the file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Camera_Control_Common;
using System.Resources;
using System.IO;
using NLog;

namespace Camera_Control.Input_Devices
{
    /// <summary>
    /// Logica di interazione per AddInputDevice.xaml
    /// </summary>
    public partial class AddInputDevice : Window
    {
        // Create a logger for use in this class
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private ResourceManager resourceManager;

        /// <summary>
        /// Set once by the constructor; only their Id values are read, when the entry is written.
        /// </summary>
        private Joystick joystick;
        private Campad campad;

        /// <summary>
        /// Instantiates a form to create a new Input Device.
        /// </summary>
        public AddInputDevice(Joystick joystick, Campad campad)
        {
            this.joystick = joystick;
            this.campad = campad;
            InitializeComponent();
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            log.Info("User started to create a new input device");
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The input device won't be created.");

            Close();
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Create new Input Device in XML file
            XDocument document;

            // A missing settings file is logged and then thrown as FileNotFoundException, so no
            // entry is created.
            if(File.Exists(App.settings_file_path))
                document = XDocument.Load(App.settings_file_path);
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

            int maxId = 0;

            // Find the highest id of the created Input Devices
            foreach (XElement el in document.Element("cameracontrolsettings").Element("inputDeviceSettings").Elements())
            {
                // Every child of inputDeviceSettings must carry an integer id attribute, or
                // int.Parse throws. Existing ids 1, 4 and 2 give maxId 4, so the new device gets
                // id 5; with no children it gets 1, and gaps are never reused.
                maxId = Math.Max(maxId, int.Parse(el.Attribute("id").Value));
            }

            // Create the XML to be added
            XElement toAdd = new XElement("inputdevice");
            toAdd.Add(new XAttribute("id", (maxId + 1).ToString()));
            toAdd.Add(new XElement("InputDeviceName", InputDeviceName.Text));
            toAdd.Add(new XElement("JoystickID", joystick.Id));
            toAdd.Add(new XElement("CampadID", campad.Id));

            document.Element("cameracontrolsettings").Element("inputDeviceSettings").Add(toAdd);

            document.Save(App.settings_file_path);

            log.Info("User created a new input device (ID: " + (maxId + 1).ToString() + ").");

            Close();
        }
    }
}
