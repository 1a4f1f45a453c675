/*
 * Shows the box terminal multis (BTMs) and BQ Contacts stored in the settings XML file as two
 * lists, and opens dialogs to add or modify entries. Both lists are filled from disk when the
 * window is built. Each dialog is opened modally, and when it starts closing, ClosingRefresh
 * reloads both lists from the file. The dialogs therefore have to save before they close, or the
 * lists will not show their changes. If the settings file is missing, each read logs an error and
 * throws FileNotFoundException.
 */
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

using NLog;

using Camera_Control_Common;
using Camera_Control.BQC_BTM.BoxTerminalMultis;
using Camera_Control.BQC_BTM.BQContacts;

namespace Camera_Control.BQC_BTM
{
    /// <summary>
    /// Interaction logic for BQCBTMConfiguration.xaml
    /// </summary>
    public partial class BQCBTMConfiguration : Window
    {
        /// <summary>
        /// One logger shared by every instance of this window.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Localized string table from the application's resources, set in the constructor.
        /// </summary>
        private ResourceManager resourceManager;

        public BQCBTMConfiguration()
        {
            InitializeComponent();

            log.Info("User started input devices configuration");

            resourceManager = Camera_Control.Resources.Resources.ResourceManager;

            // Both lists are read before the window is shown. If the settings file is missing, the
            // exception leaves the constructor and the window is never created.
            readBTMInformation();
            readBQContactsInformation();

            // Only logs the end of the session; the refreshes are attached to each dialog's
            // Closing event instead.
            this.Closing += (object sender, CancelEventArgs e) => {
                log.Info("User ended input devices configuration");
            };
        }

        /// <summary>
        /// Rebuilds the BQ Contact list from the file. It clears the list first, so repeated calls
        /// from ClosingRefresh replace the entries rather than add to them. Each child of
        /// BQContactSettings becomes one BQContact, in document order.
        /// </summary>
        public void readBQContactsInformation()
        {
            log.Info($"Started reading BQ Contacts' information.");

            BQContactsList.Items.Clear();

            if(File.Exists(App.settings_file_path))
            {
                XDocument xmlDoc = XDocument.Load(App.settings_file_path);

                // Elements() takes every child whatever its name. A child without an id attribute
                // or one of the four expected elements makes this throw, and the list is left
                // partly filled.
                foreach (XElement bqContactElement in xmlDoc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                {
                    BQContact bqContact = new(
                        int.Parse(bqContactElement.Attribute("id").Value),
                        long.Parse(bqContactElement.Element("BQContactNumber").Value),
                        bqContactElement.Element("BQContactName").Value,
                        bqContactElement.Element("BQContactDescription").Value,
                        bqContactElement.Element("BQContactIPAddress").Value
                        );

                    log.Info($"Read BQ Contact (ID: {bqContact.Id.ToString()}) and added to the view");

                    BQContactsList.Items.Add(bqContact);
                }

                log.Info($"Finished reading BQ Contacts' information.");
            }
            else
            {
                log.Error($"Settings file not found while trying to read BQ Contacts information. It should be placed or created in: {App.settings_file_path}");

                // The list was already cleared above, so it stays empty when this is thrown.
                throw new FileNotFoundException(
                    $"Settings file not found. It should be placed or created in: {App.settings_file_path}"
                    );
            }
        }

        /// <summary>
        /// Same flow as readBQContactsInformation, but reads the children of
        /// BoxTerminalMultiSettings into boxTerminalMultiList. The list is cleared first, so
        /// calling this again replaces the entries.
        /// </summary>
        public void readBTMInformation()
        {
            log.Info($"Started reading BTMs' information.");

            boxTerminalMultiList.Items.Clear();

            if (File.Exists(App.settings_file_path))
            {
                XDocument xmlDoc = XDocument.Load(App.settings_file_path);

                foreach (XElement btmElement in xmlDoc.Element("cameracontrolsettings").Element("BoxTerminalMultiSettings").Elements())
                {
                    BoxTerminalMulti boxTerminalMulti = new(
                        int.Parse(btmElement.Attribute("id").Value),
                        long.Parse(btmElement.Element("BTMNumber").Value),
                        btmElement.Element("BTMName").Value,
                        btmElement.Element("BTMDescription").Value,
                        btmElement.Element("BTMIPAddress").Value
                        );

                    log.Info($"Read video mixer (ID: {boxTerminalMulti.Id.ToString()}) and added to the view");

                    boxTerminalMultiList.Items.Add(boxTerminalMulti);
                }

                log.Info($"Finished reading BTMs' information.");
            }
            else
            {
                log.Error($"Settings file not found while trying to read BTMs information. It should be placed or created in: {App.settings_file_path}");

                throw new FileNotFoundException(
                    $"Settings file not found. It should be placed or created in: {App.settings_file_path}"
                    );
            }
        }

        /// <summary>
        /// Method used to handle the button that adds a BTM
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddBTM_Click(object sender, RoutedEventArgs e)
        {
            AddBTM addBTM = new();

            // Attached before ShowDialog, so the refresh also runs when the dialog is cancelled or
            // closed with the window button.
            addBTM.Closing += new CancelEventHandler(ClosingRefresh);

            // Blocks until the dialog closes; by then both lists have been reloaded.
            addBTM.ShowDialog();
        }

        /// <summary>
        /// Method used to handle when a user double clicks a BTM
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void boxTerminalMultiList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking with nothing selected does nothing.
            if (boxTerminalMultiList.SelectedItem != null)
            {
                // The cast holds because readBTMInformation adds only BoxTerminalMulti items to
                // this list.
                ModifyBTM modifyBTM = new((BoxTerminalMulti)boxTerminalMultiList.SelectedItem);

                modifyBTM.Closing += new CancelEventHandler(ClosingRefresh);

                modifyBTM.ShowDialog();
            }
        }

        /// <summary>
        /// Runs on the dialog's Closing event, before the dialog has actually gone. It reloads both
        /// lists whichever dialog raised it, so a change to one kind of entry also rereads the
        /// other.
        /// </summary>
        private void ClosingRefresh(object sender, CancelEventArgs e)
        {
            readBTMInformation();
            readBQContactsInformation();
        }

        /// <summary>
        /// Method used to handle the button that adds a BQ Contact.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddBQContact_Click(object sender, RoutedEventArgs e)
        {
            AddBQContact addBQContact = new();

            addBQContact.Closing += new CancelEventHandler(ClosingRefresh);

            addBQContact.ShowDialog();
        }

        /// <summary>
        /// Method used to handle when a user double clicks a BQ Contact
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BQContactsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (BQContactsList.SelectedItem != null)
            {
                // The cast holds because readBQContactsInformation adds only BQContact items.
                ModifyBQContact modifyBQContact = new((BQContact)BQContactsList.SelectedItem);

                modifyBQContact.Closing += new CancelEventHandler(ClosingRefresh);

                modifyBQContact.ShowDialog();
            }
        }
    }
}
