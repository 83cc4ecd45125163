/*
 * Scales a point's X and Y by one factor: (2, 3) by 1.5 gives (3, 4.5).
 */
using System.Windows;

namespace FTM.Media.Views
{
  public static class PointExtension
  {
    public static Point MultiplyCoordinates(this Point point, double value)
    {
      return new Point(point.X * value, point.Y * value);
    }
  }
}
