using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Camera_Control.Input_Devices{
    /// <summary>
    /// This value converter is used to calculate the position of the buttons
    /// </summary>
    public class JoystickLayoutConverter : MarkupExtension, IValueConverter{
        
        /// <summary>
        /// Controls if the column or the row of a specific button index is converted.
        /// </summary>
        public bool ColumnInsteadOfRow { get; set; }

        /// <summary>
        /// Stays -1 unless set from XAML; -1 % Columns then gives column -1 and -1 / Columns gives
        /// row 0.
        /// </summary>
        public int ButtonIndex { get; set; } = -1;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is Camera_Control_Common.JoystickButtonsLayout layout))
            {
                return 0;
            }

            // With 4 columns, index 5 gives column 1 and row 1. A layout with 0 columns throws
            // DivideByZeroException.
            int leftColumn = ButtonIndex % layout.Columns;
            int topRow = ButtonIndex / layout.Columns;

            // If in the second row and the second column
            if ((topRow == 1) && (leftColumn == 1))
            {
                // Index 5 with 4 columns is placed in column 3, not column 1.
                leftColumn = layout.Columns - 1;
            }
            
            // If beyond the last row
            if (topRow >= layout.Rows)
            {
                // With 3 rows and 4 columns, index 13 (row 3) is held in row 2, so every later
                // index shares that row.
                topRow = layout.Rows - 1;
            }

            return ColumnInsteadOfRow ? leftColumn : topRow;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself lets XAML use the converter inline as a markup extension.
            return this;
        }

    }

}
