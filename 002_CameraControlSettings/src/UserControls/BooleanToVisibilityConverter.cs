/*
 * Maps a boolean binding to a Visibility, with optional inversion, and picks Hidden or Collapsed
 * for the not-visible case. ProvideValue returns the instance itself, so XAML can use it inline.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Camera_Control.UserControls
{
    class BooleanToVisibilityConverter : MarkupExtension, IValueConverter
    {

        public bool Inverted { get; set; }

        public bool HiddenInsteadOfCollapsed { get; set; }


        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // A non-bool value leaves this false even when Inverted is set, so such input is never
            // shown.
            bool isTrue = false;

            if (value is bool)
            {
                var boolValue = (bool)value;
                isTrue = Inverted ? !boolValue : boolValue;
            }

            if (isTrue)
                return Visibility.Visible;

            return HiddenInsteadOfCollapsed ? Visibility.Hidden : Visibility.Collapsed;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Ignores Inverted: Visible maps back to true and any other value to false.
            if (value is Visibility && (Visibility)value == Visibility.Visible)
            {
                return true;
            }

            return false;
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
