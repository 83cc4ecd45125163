/*
 * Maps true to Collapsed and false to Visible. The value must be a bool or the cast throws.
 * Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace FTM.Media.Views
{

    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool) value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
