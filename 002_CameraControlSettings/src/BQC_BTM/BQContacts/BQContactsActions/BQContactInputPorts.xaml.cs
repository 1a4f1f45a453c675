/*
 * A window for one BQ contact that offers one button per input port, numbered 0 to 5. Each button
 * opens AddActionToBQContactInputPort for that port number. Port is a small value holder whose
 * display text is the port number itself.
 */
using Camera_Control_Common;
using NLog;
using System.Resources;
using System.Windows;

namespace Camera_Control.BQC_BTM.BQContacts.BQContactsActions
{
    /// <summary>
    /// Holds a port number that cannot change. ItemDesc and ToString both return that number as
    /// text, so a control that displays items through ToString shows, for example, "3".
    /// </summary>
    class Port
    {
        int number;

        public Port(int number)
        {
            this.number = number;
        }

        public int Number { get => number; }

        public string ItemDesc
        {
            get { return number.ToString(); }
        }

        public override string ToString()
        {
            return ItemDesc;
        }
    }

    /// <summary>
    /// Logica di interazione per BQContactInputPorts.xaml
    /// </summary>
    public partial class BQContactInputPorts : Window
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();
        private ResourceManager resourceManager;
        private BQContact BQContact;

        /// <summary>
        /// Logs before InitializeComponent, then sets the title to StrConfigureBQContactPorts
        /// followed by " #" and the contact's Number.
        /// </summary>
        public BQContactInputPorts(BQContact BQContact)
        {
            log.Info("User started to configure BQ Contact (ID: " + BQContact.Id + ")'s input ports");
            InitializeComponent();
            resourceManager = Camera_Control.Resources.Resources.ResourceManager;
            this.BQContact = BQContact;
            title.Content = resourceManager.GetString("StrConfigureBQContactPorts") + " #" + BQContact.Number;
        }

        /// <summary>
        /// The bare handler opens port 0 and Button_Click_1 to Button_Click_5 open ports 1 to 5.
        /// Because Show is non-modal, several port windows can be open at the same time.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            new AddActionToBQContactInputPort(BQContact, 0).Show();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            new AddActionToBQContactInputPort(BQContact, 1).Show();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            new AddActionToBQContactInputPort(BQContact, 2).Show();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            new AddActionToBQContactInputPort(BQContact, 3).Show();
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            new AddActionToBQContactInputPort(BQContact, 4).Show();
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            new AddActionToBQContactInputPort(BQContact, 5).Show();
        }
    }
}
