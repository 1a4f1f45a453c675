/*
 * A window where the user enters the core service's IPv4 address and port, saved together as one
 * "ip:port" element in the XML settings file at App.core_settings_file_path. The constructor
 * prefills both boxes from that file when it exists, splitting the stored text on ':'. The add
 * handler checks the address, then the port's characters, then its numeric range, and only then
 * rewrites the file. Each failed check logs a warning and shows a message box, leaving the window
 * open for correction; Cancel closes without touching the file.
 */
using NLog;
using System;
using System.Windows;
using System.Xml.Linq;
using System.IO;
using System.Globalization;

namespace Camera_Control_Client
{
    /// <summary>
    /// Logica di interazione per InsertCoreIPAddress.xaml
    /// </summary>
    public partial class InsertCoreIPAddress : Window
    {
        private readonly static NLog.ILogger log = LogManager.GetCurrentClassLogger();

        public InsertCoreIPAddress()
        {
            InitializeComponent();

            if (File.Exists(App.core_settings_file_path))
            {
                try
                {
                    string coreStringValue = XDocument.Load(App.core_settings_file_path).Element("IPAddress").Value;
                    String[] coreSplittedIP = coreStringValue.Split(':');
                    CoreServiceIPAddress.Text = coreSplittedIP[0];
                    CoreServicePort.Text = coreSplittedIP[1];
                }
                catch { }
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in a fixed order (address, port characters, port range), so only the
            // first failing one is reported to the user.
            if (ValidateIPv4(CoreServiceIPAddress.Text))
            {
                // An empty port passes this check because the loop never runs. int.TryParse then
                // fails on it, and the empty port is handled by the "too big" branch below.
                if (IsDigitsOnly(CoreServicePort.Text))
                {
                    int port = 0;
                    // Digits-only text has no sign, so port is never negative here and 0 is
                    // accepted. "70000" fails the bound, and a digit string too long for int, such
                    // as "99999999999", makes TryParse fail; both land in the same else.
                    if (int.TryParse(CoreServicePort.Text, out port) && port < 65536)
                    {
                        try
                        {
                            // File.Delete does not throw when the file is absent, so the first
                            // save works. Any exception from deleting or saving is caught below.
                            File.Delete(App.core_settings_file_path);

                            // Creating the XML file that will save the user preferences.

                            XComment xCommentIPAddressWarning = new XComment("IT IS RECOMMENDED NOT TO MODIFY BY HAND THIS FILE. THIS ACTION COULD LEAD TO IRRESOLVABLE PROBLEMS WITH THE APPLICATION AND A CONSEQUENTLY LOSS OF ALL DATA");
                            XDeclaration xDeclaration = new XDeclaration("1.0", "utf-8", "no");
                            XElement xIPAddress = new XElement("IPAddress", (CoreServiceIPAddress.Text + ":" + CoreServicePort.Text));

                            XDocument doc = new XDocument(xDeclaration);
                            doc.Add(xCommentIPAddressWarning);
                            doc.Add(xIPAddress);

                            doc.Save(App.core_settings_file_path);

                            log.Warn("User inserted " + CoreServiceIPAddress.Text + ":" + CoreServicePort.Text + " as the core service's IP address.");
                            this.Close();
                        }
                        catch (Exception)
                        {
                            log.Error("The program wasn't able to add a file in its folder. Try to restart it with administrator privileges.");
                            MessageBox.Show(
                                    "The program wasn't able to add a file in its folder. Try to restart it with administrator privileges.",
                                    "Privileges error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                            this.Close();
                        }
                    }
                    else
                    {
                        log.Warn("User tried to connect to a core service providing a port that is too big to be acceptable.");
                        MessageBox.Show(
                                "The port that you inserted is too big to be acceptable.",
                                "Wrong Port",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);

                        return;
                    }
                }
                else
                {
                    log.Warn("User tried to connect to a core service providing a value to be assigned to core service's port that is written in a wrong format.");
                    MessageBox.Show(
                            "The value that you assigned to core service's port is written in a wrong format (it probably contains characters that are not digits).",
                            "Wrong Port Format",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                log.Warn("User tried to connect to a core service providing a value to be assigned to core service's IP address that is written in a wrong format.");
                MessageBox.Show(
                        "The IP that you inserted is not written in a correct format.",
                        "Wrong IP Address",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
            }
        }

        private bool ValidateIPv4(string ipString)
        {
            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;
            foreach (string value in splitValues)
            {
                if (!byte.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out tempForParsing))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only ASCII '0'–'9' count, so other Unicode digits are rejected. An empty string returns
        /// true.
        /// </summary>
        bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }
    }
}
