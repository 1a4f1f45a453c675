/*
 * Shows the configured KVMs and video mixers from the XML settings file in two list boxes, and
 * opens add or modify windows for them. The constructor fills both lists from the file. Each child
 * window opens without blocking, and its Closing event is wired to a handler that re-reads both
 * lists. The child windows save the file before calling Close, so the reload run from Closing sees
 * the saved changes. After a cancel, the reload rebuilds the same lists.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using System.IO;
using Camera_Control_Common;
using System.Resources;
using Camera_Control.Output_Devices.Video_Mixers;
using Camera_Control.Output_Devices.KVMs;

namespace Camera_Control.Output_Devices
{
    /// <summary>
    /// Lógica de interacción para OutputDevicesConfiguration.xaml
    /// </summary>
    public partial class OutputDevicesConfiguration : Window
    {
        #region Fields

        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

        private ResourceManager resourceManager;

        #endregion Fields
        #region Constructors

        public OutputDevicesConfiguration()
        {
            InitializeComponent();
            log.Info("User started input devices configuration");

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            // Both lists are filled here, so a missing settings file makes the constructor throw
            // FileNotFoundException and the window is never created.
            readKvmsInformation();
            readVideoMixerInformation();
            Closing += (sender, e) => {
                log.Info("User ended input devices configuration");
            };
        }
        #endregion Constructors
        #region Methods

        /// <summary>
        /// It reads the information of all kvms from settings.xml and adds a listbox item for each kvm found.
        /// </summary>
        public void readKvmsInformation()
        {
            log.Info("Started reading kvms' information.");
            // Clearing first lets this method run again on every refresh without duplicating
            // entries.
            kvmsList.Items.Clear();
            if (File.Exists(App.settings_file_path))
            {
                XDocument xdoc = XDocument.Load(App.settings_file_path);
                // Every child of kvmSettings is taken as a KVM, whatever its element name, and an
                // empty kvmSettings leaves the list empty. If cameracontrolsettings or kvmSettings
                // is absent, Element returns null and the chained call throws.
                foreach (XElement kvmsettings in xdoc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    // Each entry needs an integer id attribute and all six child elements. A
                    // missing element throws when its Value is read, and non-numeric text makes
                    // Parse throw FormatException; either stops the loop with the earlier entries
                    // already in the list.
                    Kvm kvm = new Kvm(int.Parse(kvmsettings.Attribute("id").Value),
                                                    Int64.Parse(kvmsettings.Element("KVMNumber").Value),
                                                    kvmsettings.Element("KVMName").Value,
                                                    kvmsettings.Element("KVMDescription").Value,
                                                    kvmsettings.Element("KVMIPAddress").Value,
                                                    int.Parse(kvmsettings.Element("KVMPortsIn").Value),
                                                    int.Parse(kvmsettings.Element("KVMPortsOut").Value));
                    log.Info("Read kvm (ID: " + kvm.Id.ToString() + ") and added to the view");
                    kvmsList.Items.Add(kvm);
                }
                log.Info("Finished reading kvms' information.");
            }
            else
            {
                log.Error("Settings file not found while trying to read kvms' information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        /// <summary>
        /// It reads the information of all video mixers from settings.xml and adds a listbox item for each video mixer found.
        /// </summary>
        public void readVideoMixerInformation()
        {
            log.Info("Started reading video mixers' information.");
            videoMixersList.Items.Clear();
            if (File.Exists(App.settings_file_path))
            {
                XDocument xdoc = XDocument.Load(App.settings_file_path);
                // Same layout as the KVM read: any child of videoMixerSettings counts, including
                // the videomixer elements that AddVideoMixer appends.
                foreach (XElement videoMixerElement in xdoc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                {
                    // The id and port are parsed as int and the number as Int64, the same text
                    // values the add and modify windows check before saving.
                    VideoMixer videoMixer = new VideoMixer(int.Parse(videoMixerElement.Attribute("id").Value),
                                                    Int64.Parse(videoMixerElement.Element("VideoMixerNumber").Value),
                                                    videoMixerElement.Element("VideoMixerName").Value,
                                                    videoMixerElement.Element("VideoMixerDescription").Value,
                                                    videoMixerElement.Element("VideoMixerIPAddress").Value,
                                                    int.Parse(videoMixerElement.Element("VideoMixerPort").Value));
                    log.Info("Read video mixer (ID: " + videoMixer.Id.ToString() + ") and added to the view");
                    videoMixersList.Items.Add(videoMixer);
                }
                log.Info("Finished reading video mixers' information.");
            }
            else
            {
                log.Error("Settings file not found while trying to read video mixers information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }

        private void AddKvm_Click(object sender, RoutedEventArgs e)
        {
            AddKVM addKvmWindow = new AddKVM();
            addKvmWindow.Show();
            // Show returns at once, so the subscription is in place before the user can close the
            // window, and several child windows may be open at the same time.
            addKvmWindow.Closing += ClosingRefresh;
        }

        private void kvmsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with nothing selected does nothing. The cast holds because
            // readKvmsInformation adds only Kvm objects to this list.
            if (kvmsList.SelectedItem != null)
            {
                ModifyKvm modifyKvmWindow = new ModifyKvm((Kvm)kvmsList.SelectedItem);
                modifyKvmWindow.Show();
                modifyKvmWindow.Closing += ClosingRefresh;
            }
        }
        private void AddVideoMixer_Click(object sender, RoutedEventArgs e)
        {
            AddVideoMixer addVideoMixerWindow = new AddVideoMixer();
            addVideoMixerWindow.Show();
            addVideoMixerWindow.Closing += ClosingRefresh;
        }

        private void videoMixersList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (videoMixersList.SelectedItem != null)
            {
                // The selected object is handed over as is, and the modify window uses its Id to
                // find the XML entry to update or delete.
                ModifyVideoMixer modifyVideoMixer = new ModifyVideoMixer((VideoMixer)videoMixersList.SelectedItem);
                modifyVideoMixer.Show();
                modifyVideoMixer.Closing += ClosingRefresh;
            }
        }
        /// <summary>
        /// Runs on a child's Closing event, after that child has saved, and reloads both lists
        /// whichever kind of device changed.
        /// </summary>
        private void ClosingRefresh(object sender, System.ComponentModel.CancelEventArgs e)
        {
            readKvmsInformation();
            readVideoMixerInformation();
        }
        #endregion Methods
    }
}
