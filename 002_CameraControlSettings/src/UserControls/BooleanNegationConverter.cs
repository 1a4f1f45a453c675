/*
 * Inverts a boolean in both binding directions, for example to enable a control when a flag is
 * off. Any non-bool value, null included, gives false either way. ProvideValue returns the
 * instance itself, so XAML can use the converter inline as a markup extension without declaring a
 * resource.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Camera_Control.UserControls
{
    public class BooleanNegationConverter : MarkupExtension, IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if (value is bool)
            {
                bool bValue = (bool)value;
                return !bValue;
            }
            return false;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if (value is bool)
            {
                bool bValue = (bool)value;
                return !bValue;
            }
            return false;
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

}
