/*
 * A user control that exposes two string dependency properties and re-raises its inner button's
 * click and its text changes as plain .NET events for the parent window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Camera_Control;
using Camera_Control.Resources;
using System.Windows.Controls;
using NLog;

namespace Camera_Control.Input_Devices
{
    public partial class SquareButton : UserControl{

        // Create logger
        private static readonly NLog.ILogger log = LogManager.GetCurrentClassLogger();

        private System.Resources.ResourceManager resourceManager;

        // Custom event handler
        public event EventHandler<RoutedEventArgs> Click;
        public event EventHandler<string> TextChanged;

        public SquareButton()
        {
            // The control is its own DataContext, set before InitializeComponent, so bindings in
            // its XAML resolve to TextBlockText and TextBoxText on this instance.
            this.DataContext = this;
            InitializeComponent();
        }

        public string TextBlockText
        {
            get { return (string)GetValue(TextBlockTextProperty); }
            set { SetValue(TextBlockTextProperty, value); }
        }

        public string TextBoxText
        {
            get { return (string)GetValue(TextBoxTextProperty); }
            set { SetValue(TextBoxTextProperty, value); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Call onclick event
            Click?.Invoke(this, e);
        }

        // Define the dependency properties
        public static readonly DependencyProperty TextBlockTextProperty = DependencyProperty.Register(
        "TextBlockText", typeof(string), typeof(SquareButton), new PropertyMetadata(""));

        /// <summary>
        /// The change callback raises TextChanged with the new value whenever TextBoxText's
        /// effective value changes, whether from a binding, code or typing; the "" default raises
        /// nothing, and setting null throws at ToString.
        /// </summary>
        public static readonly DependencyProperty TextBoxTextProperty = DependencyProperty.Register(
            "TextBoxText", typeof(string), typeof(SquareButton), new PropertyMetadata("", (d, e) => {
                // Call custom TextChanged event
                (d as SquareButton).TextChanged?.Invoke(d, e.NewValue.ToString());
            }));
    }
}
