/*
 * Divides a stroke thickness by the zoom so a line keeps its on-screen width. Thickness 2 at zoom
 * 4 gives 0.5. A zoom of 0 leaves the thickness unchanged instead of dividing by zero.
 */
using System;
using System.Windows.Data;

namespace FTM.Media.Views
{
    class ZoomToThicknessConvertor : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            float thickness = System.Convert.ToSingle(value[0]);
            double zoom = System.Convert.ToSingle(value[1]);

            return (Math.Abs(zoom) > double.Epsilon) ? thickness / zoom : thickness;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
