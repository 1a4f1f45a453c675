/*
 * Turns any bound value into a null test: true when it is not null, or, with Inverted set, true
 * when it is null. An empty string or 0 still counts as non-null. Binding is one-way, as
 * ConvertBack throws, and ProvideValue lets XAML use the converter inline.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Camera_Control.UserControls
{
    class ObjectToBooleanConverter : MarkupExtension, IValueConverter
    {
        public bool Inverted { get; set; }

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            return Inverted ? value == null : value != null;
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
