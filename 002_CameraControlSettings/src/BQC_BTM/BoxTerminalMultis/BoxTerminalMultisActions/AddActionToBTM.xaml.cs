using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Camera_Control_Common;
using NLog;
namespace Camera_Control.BQC_BTM.BoxTerminalMultis.BoxTerminalMultisActions
{
    //This class is intended to work on one BTM only.
    public partial class AddActionToBTM : Window
    {
        private readonly ResourceManager resourceManager;
        private readonly BoxTerminalMulti BTM;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public AddActionToBTM(BoxTerminalMulti BTM)
        {
            // InitializeComponent has to run first because it assigns the named elements title and
            // BTMTransitionTime used below.
            InitializeComponent();
            this.BTM = BTM;

            log.Info("User started to edit BTM (ID: " + BTM.Id + ")'s actions.");
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            title.Content = resourceManager.GetString("StrConfigureActionsBTM") + " #" + BTM.Number;

            // Without a settings file the field keeps its XAML default and no error is raised,
            // whereas the Ok handler throws in that case.
            if (File.Exists(App.settings_file_path))
            {
                //If the Settings file is found, we load it.
                XDocument settings_file = XDocument.Load(App.settings_file_path);

                //We try to fill the transition time field with the existing value from the Settings file.
                foreach (XElement b in settings_file.Element("cameracontrolsettings").Element("BoxTerminalMultiSettings").Elements())
                {
                    // int.Parse throws on a missing or non-numeric id attribute. The loop does not
                    // stop at a match, so if two entries share an id, the last one fills the
                    // field.
                    if (int.Parse(b.Attribute("id").Value) == BTM.Id)
                    {
                        BTMTransitionTime.Text = b.Element("BTMTRANSITIONTime").Value;
                    }
                }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            log.Info("User closed the window without saving. The BTM won't be edited.");
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            //We try to save the data in the Settings file only if it exists.
            if (File.Exists(App.settings_file_path))
            {
                // The file is reloaded on each click instead of reusing the constructor's copy, so
                // the save starts from the file's current content.
                XDocument settings_file = XDocument.Load(App.settings_file_path);

                foreach (XElement b in settings_file.Element("cameracontrolsettings").Element("BoxTerminalMultiSettings").Elements())
                {
                    //If we find this BTM inside the Settings file, we check the transition time and save it.
                    if (int.Parse(b.Attribute("id").Value) == BTM.Id)
                    {
                        //We check if the transition time provided is a string made of digits only.
                        if (BTMTransitionTime.Text != "")
                        {
                            if (IsDigitsOnly(BTMTransitionTime.Text))
                            {
                                b.Element("BTMTRANSITIONTime").Value = BTMTransitionTime.Text;
                                settings_file.Save(App.settings_file_path);
                                // The window closes only after a successful save. On empty or
                                // non-digit input, or when no entry matches BTM.Id, it stays open.
                                Close();
                            }
                            //If the transition time isn't a string made of digits only, a message box is displayed to alert the user and nothing will be saved.
                            else
                            {
                                log.Warn("User tried to edit a BTM providing BTM's transition time as a string not entirely made of digits.");
                                MessageBox.Show(resourceManager.GetString("StrBQContactTransitionTimeNotDigits"),
                                             resourceManager.GetString("StrBQContactTransitionTimeNotDigitsTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        //If the transition time field is empty, a message box is displayed to alert the user and nothing will be saved.
                        else
                        {
                            log.Warn("User tried to edit a BTM not providing BTM's transition time.");
                            MessageBox.Show(resourceManager.GetString("StrBQContactTransitionTimeEmpty"),
                                         resourceManager.GetString("StrBQContactTransitionTimeEmptyTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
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

        private void ButtonConnectedActions_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the state window closes, so only one state is edited at a
            // time.
            new AddActionsToBTMState(BTM, "CONNECTED").ShowDialog();
        }

        private void ButtonTransitionActions_Click(object sender, RoutedEventArgs e)
        {
            new AddActionsToBTMState(BTM, "TRANSITION").ShowDialog();
        }

        private void ButtonDisconnectedActions_Click(object sender, RoutedEventArgs e)
        {
            new AddActionsToBTMState(BTM, "DISCONNECTED").ShowDialog();
        }

        /// <summary>
        ///  This function will return:
        ///  - true if the parameter is a string only containing chars from '0' to '9'
        ///  - false if not
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                // Only ASCII '0' to '9' pass, so signs, spaces and other Unicode digits are
                // refused. Length is not limited here.
                if (c < '0' || c > '9')
                    return false;
            }

            // An empty string returns true, which is why the caller tests for "" before calling
            // this.
            return true;
        }
    }
}
