/*
 * Halves any numeric input, so a size of 300 becomes 150; converting back is not supported and
 * throws.
 */
using System;
using System.Windows.Data;

namespace welmetix.Converter
{
    public class SizeValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Null yields 0, and non-numeric text throws.
                double val = System.Convert.ToDouble(value);
                return val / 2.0;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    
}
