/*
 * An activation window placed in front of the main CameraControlClient window. A CodeLocker built
 * from the application code and this assembly's version is checked in the constructor; if it
 * already reports unlocked, the main window opens straight away. Otherwise the user can display a
 * code to unlock and type an unlocked code. On success the main window opens, and on failure an
 * error is shown and this form stays open.
 */
using Camera_Control.Classes;
using Camera_Control_Common;
using Zendeza.Common;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Camera_Control_Client
{
    /// <summary>
    /// Interaction logic for UnlockForm.xaml
    /// </summary>
    public partial class UnlockForm : Window
    {
        CodeLocker codeLocker;

        public UnlockForm()
        {
            InitializeComponent();
            codeLocker = new CodeLocker(ZendezaApplicationCode.CameraControlClient, Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // When already unlocked, the main window is created and shown and this form closes
            // inside its own constructor, so the unlock UI is skipped.
            if (codeLocker.IsUnlocked())
            {
                CameraControlClient mw = new CameraControlClient();
                this.Close();
                mw.Show();
            }
        }

        private void ButtonCodeToUnlock_Click(object sender, RoutedEventArgs e)
        {
            byte[] hkeyByte = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            // The code returned by the locker is placed in the text box for the user to read or
            // copy.
            txtCodeToUnlock.Text = codeLocker.GetCodeToUnlock(hkeyByte);
        }

        private void ButtonUnlock_Click(object sender, RoutedEventArgs e)
        {
            // The typed text is handed to the locker before IsUnlocked is asked again, so the
            // locker alone decides validity. After a failure, the rejected text stays set on the
            // locker.
            codeLocker.UnlockedCode = txtUnlockedCode.Text;
            if (codeLocker.IsUnlocked())
            {
                MessageBox.Show("Product correctly activated!",
                                "Product Activated",
                                MessageBoxButton.OK,
                                MessageBoxImage.Information);
                CameraControlClient mw = new CameraControlClient();
                this.Close();
                mw.Show();
            }
            else
            {
                MessageBox.Show("The inserted key is not valid. This error could be caused by the fact that you didn't start the application giving it administrator privileges. If so, restart the application correctly and try again!",
                                "Product NOT Activated",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }
    }
}
