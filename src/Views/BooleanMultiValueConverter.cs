/*
 * Combines bound values with a logical OR or AND, chosen by the string parameter in any case.
 * Values that are not bool are skipped. With no bools at all, OR gives false and AND gives true.
 * Any other parameter throws NotSupportedException, and binding back is unsupported.
 */
using Microsoft.Practices.ObjectBuilder;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace FTM.Media.Views
{
    public class BooleanMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var bools = values.OfType<bool>();
            switch (((string)parameter).ToUpper())
            {
                case "OR":
                    return bools.Any(b => b);
                case "AND":
                    return bools.All(b => b);
            }
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
