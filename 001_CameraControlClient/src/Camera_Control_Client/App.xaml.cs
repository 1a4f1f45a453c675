using System;
using System.IO;
using System.Windows;

namespace Camera_Control_Client
{
    /// <summary>
    /// Interaction logic for App.xaml: the licence check (UnlockForm) opens first.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>The folder of the executable, shared with the settings editor.</summary>
        public static readonly string ApplicationSettingsDirectory = AppContext.BaseDirectory;

        public static readonly string settings_file_name = "CamControlSettings.xml";

        public static readonly string settings_file_path = Path.Combine(ApplicationSettingsDirectory, settings_file_name);

        /// <summary>Holds &lt;IPAddress&gt;ip:port&lt;/IPAddress&gt; of the core service, written by InsertCoreIPAddress.</summary>
        public static readonly string core_settings_file_path = Path.Combine(ApplicationSettingsDirectory, "CoreSettings.xml");
    }
}
