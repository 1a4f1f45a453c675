/*
 * Shows an element only when the bound value is non-null, or only when it is null if Inverted is
 * set. Otherwise it returns Hidden or Collapsed, as HiddenInsteadOfCollapsed chooses. It works one
 * way, and returning itself from ProvideValue allows inline XAML use.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Camera_Control.UserControls
{
    class ObjectToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public bool Inverted { get; set; }

        public bool HiddenInsteadOfCollapsed { get; set; }

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Any non-null object counts, so an empty string or 0 still makes the element visible
            // unless Inverted is set.
            if (Inverted ? value == null : value != null)
            {
                return Visibility.Visible;
            }

            return HiddenInsteadOfCollapsed ? Visibility.Hidden : Visibility.Collapsed;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
