/*
 * Combines several bound values into one Visibility. The booleans among them are joined with AND,
 * or with OR when OrInsteadOfAnd is set, and the result can be inverted. False becomes Hidden or
 * Collapsed. It works one way only, because ConvertBack throws.
 */
using System.Windows.Data;
using System.Windows;
using System;
using System.Windows.Markup;

namespace Camera_Control.UserControls {
    public class MultiBooleanToVisibilityConverter : MarkupExtension, IMultiValueConverter
    {
        public bool Inverse { get; set; }

        public bool HiddenInsteadOfCollapsed { get; set; }

        public bool OrInsteadOfAnd { get; set; }
            
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or empty input gives UnsetValue, so the binding falls back to its FallbackValue
            // or the property default.
            if (values == null || values.Length < 1)
            {
                return DependencyProperty.UnsetValue;
            }

            var hasBool = false;
            var anyTrue = false;
            var allTrue = true;

            // Non-bool entries are skipped. For [true, false, null], AND gives Collapsed and OR
            // gives Visible.
            foreach (var value in values)
            {
                if (value is bool)
                {
                    var boolValue = (bool)value;
                    anyTrue |= boolValue;
                    allTrue &= boolValue;
                    hasBool = true;
                }
            }

            // With no boolean at all the element is not shown, and Inverse is not applied here.
            if (!hasBool)
            {
                return HiddenInsteadOfCollapsed ? Visibility.Hidden : Visibility.Collapsed;
            }


            var isVisible = OrInsteadOfAnd ? anyTrue : allTrue;
            if (Inverse)
            {
                isVisible = !isVisible;
            }

            return isVisible ? Visibility.Visible : HiddenInsteadOfCollapsed ? Visibility.Hidden : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
