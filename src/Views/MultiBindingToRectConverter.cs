/*
 * Builds a Rect at the origin from a multi-binding's first two values, width then height;
 * converting back always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FTM.Media.Views
{
  /// <summary>
  /// <see cref="http://stackoverflow.com/questions/2378815/popup-window-and-binding"/>
  /// </summary>
  internal class MultiBindingToRectConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      var width = values[0] as double?;
      var height = values[1] as double?;

      // A value that is not a boxed double, such as an unset binding, yields null instead of a
      // Rect.
      if (!width.HasValue || !height.HasValue)
      {
        return null;
      }

      return new Rect(0, 0, width.Value, height.Value);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
