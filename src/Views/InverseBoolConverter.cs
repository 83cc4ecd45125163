/*
 * Value converter that negates a bool for bindings. A non-bool value fails the unboxing cast, and
 * converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FTM.Media.Views
{
    internal class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
