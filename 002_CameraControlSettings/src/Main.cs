/*
 * Entry point that logs startup, then creates the WPF application, loads its XAML-defined
 * components and runs its message loop on an STA thread.
 */
using System;
using NLog;
using Camera_Control_Common;

namespace Camera_Control_Settings
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            NLog.LogManager.Configuration = NLog.LogManager.Configuration;
            NLog.LogManager.GetCurrentClassLogger().Info("CameraControl Settings starting up...");

            Camera_Control.App app = new Camera_Control.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
