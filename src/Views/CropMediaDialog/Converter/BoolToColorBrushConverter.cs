/*
 * Maps a boolean to a fixed brush for WPF binding: false gives blue and true gives red. Any
 * non-boolean value, including null, gives green-yellow. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace FTM.Media.Views.CropMediaDialog.Converter
{
    public class BoolToColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                var val = (bool)value;
                if (!val)
                {
                    return Brushes.Blue;
                }

                return Brushes.Red;
            }

            return Brushes.GreenYellow;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
