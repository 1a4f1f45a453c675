using System;
using System.IO;
using System.Windows;

namespace Camera_Control
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>CamControlSettings.xml in the folder of the executable, the file that the client reads.</summary>
        public static readonly string settings_file_path = Path.Combine(AppContext.BaseDirectory, "CamControlSettings.xml");
    }
}
