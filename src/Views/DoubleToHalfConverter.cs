/*
 * Halves a double and then scales it by the parameter: 100 with "1.5" gives 75. ConvertBack
 * doubles instead. A non-double value gives null, a missing parameter means 1, and a parameter
 * that does not parse makes the factor 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FTM.Media.Views
{
    public class DoubleToHalfConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dValue = value as double?;

            double.TryParse(parameter as string ?? "1", NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double dParam);

            return dValue / 2 * dParam;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dValue = value as double?;

            double.TryParse(parameter as string ?? "1", NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double dParam);

            return dValue * 2 *  dParam;
        }
    }
}
