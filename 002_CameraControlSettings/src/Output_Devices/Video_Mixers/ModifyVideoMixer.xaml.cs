/*
 * Edits or deletes one video mixer entry in the settings file, found by the Id of the object
 * passed in. The constructor copies the object's values into the text boxes. The modify handler
 * reloads the file, finds the entry with that id, applies the same checks as the add window, then
 * overwrites the entry's values and saves. The delete handler asks for confirmation and removes
 * the entry. Both handlers save before closing, so the configuration window listening to Closing
 * reloads from the updated file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.IO;
using System.Globalization;
using Camera_Control_Common;
using System.Resources;

namespace Camera_Control.Output_Devices.Video_Mixers
{
    /// <summary>
    /// Lógica de interacción para ModifyVideoMixer.xaml
    /// </summary>
    public partial class ModifyVideoMixer : Window
    {
        #region Fields

        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Taken from the configuration list. Its Id is the only key used to locate the XML entry,
        /// and its other values just seed the form. The object itself is never updated, since edits
        /// go only to the XML.
        /// </summary>
        private VideoMixer videoMixer;
        private ResourceManager resourceManager;

        #endregion Fields
        #region Constructors

        public ModifyVideoMixer(VideoMixer videoMixer)
        {
            this.videoMixer = videoMixer;
            InitializeComponent();
            log.Info("User started to edit a video mixer (ID: " + videoMixer.Id.ToString() + ").");
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            // The heading shows the mixer's number, not its id: a mixer with number 3 and id 5
            // gets the localized heading followed by #3.
            title.Content = resourceManager.GetString("StrModifyVideoMixer") + " #" + videoMixer.Number.ToString();
            VideoMixerNumber.Text = videoMixer.Number.ToString();
            VideoMixerName.Text = videoMixer.Name;
            VideoMixerDescription.Text = videoMixer.Description;
            VideoMixerIPAddress.Text = videoMixer.IPAddress;
            VideoMixerPort.Text = videoMixer.Port.ToString();
        }
        #endregion Constructors
        #region Methods

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The video mixer won't be edited.");
            // Closing without saving still triggers the parent's reload, which reads the unchanged
            // file.
            this.Close();
        }

        private void ButtonModify_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(App.settings_file_path))
            {
                XDocument xdoc = XDocument.Load(App.settings_file_path);

                // Every entry's id is parsed before it is compared, so one entry with a missing or
                // non-numeric id throws even if it is not the one being edited. If no entry has
                // this id, the loop ends with no save and no message, and the window stays open.
                foreach (XElement videoMixerElement in xdoc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                {
                    if (int.Parse(videoMixerElement.Attribute("id").Value) == videoMixer.Id)
                    {
                        // Validation runs only for the matching entry, in the same order as in
                        // AddVideoMixer, and only the first failing check is reported. An empty
                        // number passes IsDigitsOnly and is caught by the emptiness check below.
                        if (IsDigitsOnly(VideoMixerNumber.Text))
                        {
                            if (ValidateIPv4(VideoMixerIPAddress.Text))
                            {
                                if (VideoMixerNumber.Text != "")
                                {
                                    if (VideoMixerPort.Text != "")
                                    {
                                        // 0 and 65535 pass, while 65536 and anything too large for
                                        // int fail.
                                        if (IsDigitsOnly(VideoMixerPort.Text) && int.TryParse(VideoMixerPort.Text, out int port) && port < 65536)
                                        {
                                            long output;
                                            // 9223372036854775807 is rejected by the strict test,
                                            // and longer digit strings fail TryParse; both show
                                            // the too-big message.
                                            if (Int64.TryParse(VideoMixerNumber.Text, out output) && Int64.Parse(VideoMixerNumber.Text) > Int64.MinValue && Int64.Parse(VideoMixerNumber.Text) < Int64.MaxValue)
                                            {
                                                // The existing child elements are overwritten in
                                                // place, so the entry must already contain all five
                                                // of them. The id attribute is left unchanged, and
                                                // text is stored as typed.
                                                videoMixerElement.Element("VideoMixerNumber").Value = VideoMixerNumber.Text;
                                                videoMixerElement.Element("VideoMixerName").Value = VideoMixerName.Text;
                                                videoMixerElement.Element("VideoMixerDescription").Value = VideoMixerDescription.Text;
                                                videoMixerElement.Element("VideoMixerIPAddress").Value = VideoMixerIPAddress.Text;
                                                videoMixerElement.Element("VideoMixerPort").Value = VideoMixerPort.Text;
                                                xdoc.Save(App.settings_file_path);
                                                log.Info("User edited a video mixer (ID: " + videoMixer.Id.ToString() + ").");
                                                this.Close();
                                                // Returning right after the save stops the loop from
                                                // going on over the remaining entries. A failed
                                                // check does not return, so the loop continues, and
                                                // a further entry with the same id would be
                                                // validated and reported again.
                                                return;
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
                }
            }
            else
            {
                log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
        }
        private bool ValidateIPv4(string ipString)
        {
            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
                return false;

            byte tempForParsing;

            return splitValues.All(r => byte.TryParse(r, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing));
        }
        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User pressed the button to delete a video mixer (ID: " + videoMixer.Id.ToString() + ").");
            // Nothing is read or written unless the user answers Yes; answering No only logs.
            if (MessageBox.Show(resourceManager.GetString("StrDeleteVideoMixer"), resourceManager.GetString("StrDeleteVideoMixerTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                log.Info("User choose to delete the video mixer.");
                if (File.Exists(App.settings_file_path))
                {
                    XDocument xdoc = XDocument.Load(App.settings_file_path);
                    // Only the first entry with the matching id is removed. break ends the
                    // enumeration right after the node is detached, instead of continuing over the
                    // sibling sequence that was just changed.
                    foreach (XElement videoMixerElement in xdoc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                    {
                        if (int.Parse(videoMixerElement.Attribute("id").Value) == videoMixer.Id)
                        {
                            videoMixerElement.Remove();
                            break;
                        }
                    }
                    log.Info("User deleted a video mixer (ID: " + videoMixer.Id.ToString() + ") and all of its assignation in campads and joysticks' buttons.");
                    // The document is written back even when no entry matched and nothing was
                    // removed.
                    xdoc.Save(App.settings_file_path);
                    // Closing after the save lets the parent reload its lists without the removed
                    // entry.
                    this.Close();
                }
                else
                {
                    log.Error("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                    throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
                }
            }
            else
            {
                log.Info("User choose not to delete the video mixer.");
            }
        }
        /// <summary>
        /// An empty string returns true because the loop has nothing to reject, which is why the
        /// handler checks emptiness separately. Any character outside ASCII 0 to 9 returns false.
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
        #endregion Methods
    }
}
