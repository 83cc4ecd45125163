// Multiplies a number by the converter parameter.
using System;
using System.Globalization;
using System.Windows.Data;

namespace FTM.Shared.Controls.WPFConverters
{
    public class MultiplicationConverter : IValueConverter
    {
        /// <summary>
        /// One shared instance for bindings, since the converter keeps no state.
        /// </summary>
        public static IValueConverter Instance { get; } = new MultiplicationConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is parsed with the binding culture and the parameter with the invariant
            // culture, so a XAML parameter of "0.5" reads the same everywhere. A missing parameter
            // means a factor of 1.
            return System.Convert.ToDouble(value, culture) * System.Convert.ToDouble(parameter ?? 1.0, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double factor = System.Convert.ToDouble(parameter ?? 1.0, CultureInfo.InvariantCulture);
            // A zero factor returns 0 instead of dividing by it.
            return factor == 0 ? 0.0 : System.Convert.ToDouble(value, culture) / factor;
        }
    }
}
