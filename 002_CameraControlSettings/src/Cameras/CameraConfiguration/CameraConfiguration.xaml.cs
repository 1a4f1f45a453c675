/*
 * Lets the user assign one KVM input port to a camera and stores that choice in the settings XML,
 * under the camera's CameraConfiguration/KVMInputPort element. The constructor loads every KVM
 * into FirstCommand and then restores the saved choice. Picking a KVM refills FirstCommand2 with
 * its input port numbers, starting at 1001. OK writes the port as the element's text and the KVM's
 * id as its KVMId attribute. Clear resets the element to KVMId 0 with no port, and Cancel closes
 * without writing. Every step reloads the file from disk, and a missing settings file raises
 * FileNotFoundException.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

using NLog;

using Camera_Control;
using Camera_Control_Common;

namespace Camera_Control.Cameras.CameraConfiguration
{
    /// <summary>
    /// Interaction logic for CameraConfiguration.xaml.
    /// </summary>
    public partial class CameraConfiguration : Window
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The camera being configured. Its Id finds the matching camera element in the file, and
        /// its Number is shown in the title.
        /// </summary>
        private Camera_Control_Common.Camera camera;

        private ResourceManager resourceManager;

        public CameraConfiguration(Camera_Control_Common.Camera camera)
        {
            log.Info($"User started to configure actions for a camera (ID: {camera.Id.ToString()}).");

            this.camera = camera;

            InitializeComponent();

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // The title shows the camera's Number, not its Id.
            title.Content = $"{resourceManager.GetString("StrConfigCamera")} #{camera.Number.ToString()}";


            FirstCommand.Items.Clear();
            FirstCommand2.Items.Clear();

            if (File.Exists(App.settings_file_path))
            {
                XDocument xmlDoc = XDocument.Load(App.settings_file_path);

                // Every child of kvmSettings becomes a Kvm in document order. A missing element or
                // a non-numeric field makes the constructor throw.
                foreach (XElement kvmElement in xmlDoc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    Kvm kvm = new(
                        int.Parse(kvmElement.Attribute("id").Value),
                        long.Parse(kvmElement.Element("KVMNumber").Value),
                        kvmElement.Element("KVMName").Value,
                        kvmElement.Element("KVMDescription").Value,
                        kvmElement.Element("KVMIPAddress").Value,
                        int.Parse(kvmElement.Element("KVMPortsIn").Value),
                        int.Parse(kvmElement.Element("KVMPortsOut").Value)
                    );

                    FirstCommand.Items.Add(kvm);
                }
            } else
            {
                log.Error($"Settings file not found while trying to read kvms information. It should be placed or created in: {App.settings_file_path}");

                throw new FileNotFoundException(
                    $"Settings file not found. It should be placed or created in: {App.settings_file_path}"
                    );
            }

            // Has to run after FirstCommand is filled, because it restores the selection by
            // searching those items.
            readKeysActions();

            this.Closing += (sender, e) =>
            {
                log.Info($"User ended the configuration of a camera (ID: {camera.Id.ToString()}).");
            };
        }

        /// <summary>
        /// Restores the stored KVM and port for this camera into the two combo boxes. It first
        /// clears any selection, then finds the first camera element whose id matches. It returns
        /// early without selecting anything when the stored assignment is empty.
        /// </summary>
        private void readKeysActions()
        {
            log.Info($"Started reading configuration associated to a camera (ID: {camera.Id.ToString()}).");

            FirstCommand.SelectedIndex = -1;
            FirstCommand2.SelectedIndex = -1;

            if (File.Exists(App.settings_file_path))
            {
                XDocument xmlDoc = XDocument.Load(App.settings_file_path);

                foreach (XElement camElement in xmlDoc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    if (int.Parse(camElement.Attribute("id").Value) == camera.Id)
                    {

                        // KVMId "0" or an empty port text means no assignment, which is what
                        // ButtonClear_Click writes. Each camera element is expected to contain
                        // CameraConfiguration/KVMInputPort with a KVMId attribute, or this line
                        // throws.
                        if ((camElement.Element("CameraConfiguration").Element("KVMInputPort").Attribute("KVMId").Value != "0")
                            && (camElement.Element("CameraConfiguration").Element("KVMInputPort").Value != ""))
                        {
                            foreach (Kvm kvm in FirstCommand.Items)
                            {
                                if (kvm.Id.Equals(int.Parse(camElement.Element("CameraConfiguration").Element("KVMInputPort").Attribute("KVMId").Value)))
                                {


                                    // The selection is made by matching Id against the already
                                    // loaded items. A KVMId with no matching KVM leaves both boxes
                                    // empty.
                                    FirstCommand.SelectedItem = kvm;

                                    break;
                                }
                            }

                            // FirstCommand2 is filled only in FirstCommand_SelectionChanged, so
                            // this search relies on the selection above having raised that
                            // handler. For example, KVMId "3" with port "1002" selects KVM 3,
                            // whose ports are then 1001 and up, and 1002 is selected if that KVM
                            // has at least two input ports. A stored port above 1000 + PortsIn
                            // matches nothing.
                            foreach (int portIn in FirstCommand2.Items)
                            {
                                if (portIn == int.Parse(camElement.Element("CameraConfiguration").Element("KVMInputPort").Value))
                                {
                                    FirstCommand2.SelectedItem = portIn;

                                    break;
                                }
                            }
                        }

                        // Only the first camera element with this id is used.
                        break;
                    }
                }

                log.Info($"Finished reading configuration associated to a camera (ID: {camera.Id.ToString()}).");
            }
            else
            {
                log.Error($"Settings file not found while trying to read cameras information. It should be placed or created in: {App.settings_file_path}");

                throw new FileNotFoundException(
                    $"Settings file not found. It should be placed or created in: {App.settings_file_path}"
                    );
            }
        }

        /// <summary>
        /// Builds a fresh Kvm from the file for the given id, stopping at the first match. It
        /// returns null when no kvmSettings child has that id.
        /// </summary>
        private Kvm readKvmInformation(int kvmId)
        {
            log.Info($"Started reading information for a kvm (ID: {kvmId}).");

            if (File.Exists(App.settings_file_path))
            {
                XDocument xmlDoc = XDocument.Load(App.settings_file_path);

                Kvm kvm = null;

                foreach (XElement kvmElement in xmlDoc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    if (int.Parse(kvmElement.Attribute("id").Value) == kvmId)
                    {
                        kvm = new Kvm(
                            int.Parse(kvmElement.Attribute("id").Value),
                            long.Parse(kvmElement.Element("KVMNumber").Value),
                            kvmElement.Element("KVMName").Value,
                            kvmElement.Element("KVMDescription").Value,
                            kvmElement.Element("KVMIPAddress").Value,
                            int.Parse(kvmElement.Element("KVMPortsIn").Value),
                            int.Parse(kvmElement.Element("KVMPortsOut").Value)
                        );

                        break;
                    }

                }

                log.Info($"Finished reading information for a kvm (ID: {kvmId}).");

                return kvm;
            }
            else
            {
                log.Error($"Settings file not found while trying to read kvm's information. It should be placed or created in: {App.settings_file_path}");

                throw new FileNotFoundException(
                    $"Settings file not found. It should be placed or created in: {App.settings_file_path}"
                    );
            }
        }

        /// <summary>
        /// Method used to handle the button that cancels the menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The camera's configuration won't be saved.");

            Close();
        }

        /// <summary>
        /// Method used to handle the button that clears the configurations to a camera.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            log.Info($"User pressed the button to clear a camera (ID: {camera.Id.ToString()}) configuration.");

            MessageBoxResult question = MessageBox.Show(
                resourceManager.GetString("StrClearCameraConfig"),
                resourceManager.GetString("StrClearCameraConfigTitle"),
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning
            );

            // Nothing is written unless the user answers Yes.
            if (question == MessageBoxResult.Yes)
            {
                log.Info("User choose to clear the camera's configuration.");

                if (File.Exists(App.settings_file_path))
                {
                    XDocument xmlDoc = XDocument.Load(App.settings_file_path);

                    foreach (XElement camElement in xmlDoc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                    {
                        if (int.Parse(camElement.Attribute("id").Value) == camera.Id)
                        {
                            // Removing the whole CameraConfiguration element also drops any other
                            // children it held. The replacement is appended at the end of the
                            // camera element.
                            camElement.Element("CameraConfiguration").Remove();

                            XElement cameraConfigurationElement = new XElement("CameraConfiguration");
                            XElement kvmInputPortElement = new XElement("KVMInputPort");
                            // KVMId 0 with no text is the unassigned state that readKeysActions
                            // skips when restoring.
                            kvmInputPortElement.Add(new XAttribute("KVMId", 0));
                            cameraConfigurationElement.Add(kvmInputPortElement);
                            camElement.Add(cameraConfigurationElement);

                            xmlDoc.Save(App.settings_file_path);

                            // The dialog closes only when a matching camera element was found and
                            // saved. If none matches, the dialog stays open.
                            Close();
                            return;
                        }
                    }
                }
                else
                {
                    log.Error($"Settings file not found. It should be placed or created in: {App.settings_file_path}");

                    throw new FileNotFoundException(
                        $"Settings file not found. It should be placed or created in: {App.settings_file_path}"
                        );
                }
            }
            else
            {
                log.Info("User choose not to clear the camera's configuration.");
            }
        }

        /// <summary>
        /// Method used to handle the button that confirms the camera's configuration
        /// and applies it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                XDocument xmlDoc = XDocument.Load(App.settings_file_path);

                foreach (XElement camElement in xmlDoc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    if (int.Parse(camElement.Attribute("id").Value) == camera.Id)
                    {
                        XElement cameraConfigurationElement = camElement.Element("CameraConfiguration");

                        // Exactly one of the two boxes selected is rejected without saving, and
                        // the dialog stays open so the user can finish the choice.
                        if ((FirstCommand.SelectedItem != null && FirstCommand2.SelectedItem == null)
                            || (FirstCommand.SelectedItem == null && FirstCommand2.SelectedItem != null)
                            )
                        {
                            log.Warn($"User tried to configure a camera's kvm input port without specifying the port to be selected");

                            MessageBox.Show(
                                resourceManager.GetString("StrCameraInputPortNotConfigured"),
                                resourceManager.GetString("StrCameraInputPortNotConfiguredTitle"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                                );

                            return;
                        }

                        // When neither box is selected, nothing is changed, but the file is still
                        // saved and the dialog closes. An earlier assignment is therefore kept;
                        // only Clear removes it.
                        if (FirstCommand.SelectedItem != null && FirstCommand2.SelectedItem != null)
                        {
                            // The port is stored as its number text, for example "1003". The KVM's
                            // Id goes into the KVMId attribute that readKeysActions reads back.
                            cameraConfigurationElement.Element("KVMInputPort").Value = FirstCommand2.SelectedItem.ToString();
                            cameraConfigurationElement.Element("KVMInputPort").Attribute("KVMId").Value = ((Kvm)FirstCommand.SelectedItem).Id.ToString();
                        }

                        xmlDoc.Save(App.settings_file_path);

                        Close();
                        return;
                    }
                }
            }
            else
            {
                log.Error($"Settings file not found. It should be placed or created in: {App.settings_file_path}");

                throw new FileNotFoundException(
                    $"Settings file not found. It should be placed or created in: {App.settings_file_path}"
                    );
            }
        }

        /// <summary>
        /// Method used to handle when the input port of a kvm is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing first drops the previous KVM's ports and any selected port.
            FirstCommand2.Items.Clear();

            // Port numbers are 1000 plus a one-based index. For example, PortsIn 4 gives 1001 to
            // 1004, and PortsIn 0 leaves the list empty. The cast expects a Kvm to be selected.
            for (int i = 1001; i <= ((Kvm)FirstCommand.SelectedItem).PortsIn + 1000; i++)
            {
                FirstCommand2.Items.Add(i);
            }
        }
    }
}
