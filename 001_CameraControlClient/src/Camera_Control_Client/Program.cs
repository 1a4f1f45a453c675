/*
 * Entry point that refuses to start when another process with the same name is running, then logs
 * startup and runs the WPF App. The duplicate check compares process names only, so any other
 * process sharing the name blocks startup.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Camera_Control.Classes;
using Zendeza.Common;
using NLog;
using NLog.Common;

namespace Camera_Control_Client
{
    class Program
    {
        /// <summary>
        /// WPF requires the thread that creates App and its windows to be single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        internal static void Main(string[] args)
        {
            string appFullName = Process.GetCurrentProcess().ProcessName;
            int myPid = Process.GetCurrentProcess().Id;

            // Our own process has the same name, so it is excluded by id; any remaining match
            // stops startup before logging is touched.
            bool probableAnotherInstance = Process.GetProcessesByName(appFullName).Any(p => p.Id != myPid);
            if (probableAnotherInstance)
            {
                MessageBox.Show("Another instance of '" + appFullName + "' is running.\nProgram will not start.",
                                "",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                return;
            }

            LogManager.Configuration = NLog.LogManager.Configuration;

            Logger logger = LogManager.GetCurrentClassLogger();

            logger.Info("CameraControl Client starting up...");

            App app = new App();
            app.InitializeComponent();
            // Run blocks until the application shuts down.
            app.Run();
        }
    }
}
