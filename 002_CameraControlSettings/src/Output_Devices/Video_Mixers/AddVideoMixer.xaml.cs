/*
 * Collects a new video mixer's fields from text boxes, validates them, and appends an entry to the
 * videoMixerSettings section of the settings file. The add handler loads the whole file, derives
 * the next id from the existing entries, then runs the checks in a fixed order. On the first
 * failure it logs a warning and shows a localized error box, leaving the window open for
 * corrections. On success it saves the file and closes the window, and the Closing event lets the
 * configuration window reload its lists.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.IO;
using System.Globalization;
using System.Resources;

namespace Camera_Control.Output_Devices.Video_Mixers
{
    /// <summary>
    /// Lógica de interacción para AddVideoMixer.xaml
    /// </summary>
    public partial class AddVideoMixer : Window
    {
        #region Fields

        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();
        private ResourceManager resourceManager;

        #endregion Fields
        #region Constructors

        public AddVideoMixer()
        {
            InitializeComponent();
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            log.Info("User started to create a new video mixer");
        }
        #endregion Constructors
        #region Methods
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The video mixer won't be created.");
            // Closing without saving still raises Closing, so the parent's lists are reloaded from
            // the unchanged file.
            this.Close();
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                XDocument xdoc = XDocument.Load(App.settings_file_path);
                // The new id is one more than the highest existing id: ids 1, 3 and 7 give 8, and
                // with no entries the value stays 0, so the first mixer gets 1. A deleted id is
                // reused only if it was the highest.
                int videoMixerId = 0;
                foreach (XElement videoMixerElement in xdoc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                {
                    // Every existing entry must carry an integer id attribute, or int.Parse throws
                    // before any field is validated.
                    videoMixerId = Math.Max(videoMixerId, int.Parse(videoMixerElement.Attribute("id").Value));
                }

                // Only the first failing check is reported, in this order: number digits, IP
                // address, number not empty, port not empty, port range, number size. An empty
                // number passes IsDigitsOnly and is caught by the emptiness check below.
                if (IsDigitsOnly(VideoMixerNumber.Text))
                {
                    if (ValidateIPv4(VideoMixerIPAddress.Text))
                    {
                        if (VideoMixerNumber.Text != "")
                        {
                            if (VideoMixerPort.Text != "")
                            {
                                // The port must be digits only and below 65536. 0 and 65535 pass
                                // and 65536 fails, and a value too large for int, such as
                                // 99999999999, fails TryParse and gets the same message.
                                if (IsDigitsOnly(VideoMixerPort.Text) && int.TryParse(VideoMixerPort.Text, out int port) && port < 65536)
                                {
                                    long output;
                                    // Digit-only text cannot be negative, so only the upper end
                                    // matters. 9223372036854775806 passes, 9223372036854775807
                                    // fails the strict less-than test, and anything larger fails
                                    // TryParse; both failures get the too-big message.
                                    if (Int64.TryParse(VideoMixerNumber.Text, out output) && Int64.Parse(VideoMixerNumber.Text) > Int64.MinValue && Int64.Parse(VideoMixerNumber.Text) < Int64.MaxValue)
                                    {
                                        // Values are stored exactly as typed, so a number entered
                                        // as 007 stays 007 in the file and is read back as 7. Name
                                        // and description are not checked and may be empty.
                                        XElement videoMixer = new XElement("videomixer");
                                        videoMixer.Add(new XAttribute("id", (videoMixerId + 1).ToString()));
                                        videoMixer.Add(new XElement("VideoMixerNumber", VideoMixerNumber.Text));
                                        videoMixer.Add(new XElement("VideoMixerName", VideoMixerName.Text));
                                        videoMixer.Add(new XElement("VideoMixerDescription", VideoMixerDescription.Text));
                                        videoMixer.Add(new XElement("VideoMixerIPAddress", VideoMixerIPAddress.Text));
                                        videoMixer.Add(new XElement("VideoMixerPort", VideoMixerPort.Text));
                                        xdoc.Element("cameracontrolsettings").Element("videoMixerSettings").Add(videoMixer);
                                        // The file is written before Close so that the parent's
                                        // reload on Closing already sees the new entry.
                                        xdoc.Save(App.settings_file_path);
                                        log.Info("User created a new video mixer (ID: " + (videoMixerId + 1).ToString() + ").");
                                        this.Close();
                                    }
                                    else
                                    {
                                        log.Warn("User tried to create a video mixer providing a value to be assigned to video mixer's number that is too big.");
                                        MessageBox.Show(resourceManager.GetString("StrVideoMixerNumberTooBig"), resourceManager.GetString("StrVideoMixerNumberTooBigTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    log.Warn("User tried to create a video mixer providing video mixer's port as a string not entirely made of digits or a providing a number that exceeds the 65535 limit.");
                                    MessageBox.Show(resourceManager.GetString("StrVideoMixerPortNotDigits"), resourceManager.GetString("StrVideoMixerPortNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                log.Warn("User tried to create a video mixer not providing video mixer's port.");
                                MessageBox.Show(resourceManager.GetString("StrVideoMixerPortEmpty"), resourceManager.GetString("StrVideoMixerPortEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            log.Warn("User tried to create a video mixer not providing video mixer's number.");
                            MessageBox.Show(resourceManager.GetString("StrVideoMixerNumberEmpty"), resourceManager.GetString("StrVideoMixerNumberEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        log.Warn("User tried to create a video mixer providing a wrong IP address.");
                        MessageBox.Show(resourceManager.GetString("StrVideoMixerWrongIPAddress"), resourceManager.GetString("StrVideoMixerWrongIPAddressTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    log.Warn("User tried to create a video mixer providing video mixer's number as a string not entirely made of digits.");
                    MessageBox.Show(resourceManager.GetString("StrVideoMixerNumberNotDigits"), resourceManager.GetString("StrVideoMixerNumberNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }
        /// <summary>
        /// Accepts only ASCII 0 to 9, so signs, spaces and other Unicode digits fail. An empty
        /// string has no characters to reject and returns true.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }

        private bool ValidateIPv4(string ipString)
        {
            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
                return false;

            byte tempForParsing;

            return splitValues.All(r => byte.TryParse(r, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing));
        }
        #endregion Methods
    }
}
