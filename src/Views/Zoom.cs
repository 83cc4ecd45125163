/*
 * Attached property that connects a ZoomAnimator to the element it is set on. Replacing the value
 * detaches and disposes the old animator before giving the new one the element, so an animator
 * serves one element at a time. Elements that are not FrameworkElements are ignored.
 */
using System.Windows;

namespace FTM.Media.Views
{
  public static class Zoom
  {
    public static readonly DependencyProperty ZoomAnimatorProperty =
      DependencyProperty.RegisterAttached("ZoomAnimator", typeof(ZoomAnimator), typeof(Zoom), new PropertyMetadata(ZoomAnimatorPropertyChanged));

    public static ZoomAnimator GetZoomAnimator(DependencyObject obj)
    {
      return (ZoomAnimator) obj.GetValue(ZoomAnimatorProperty);
    }

    public static void SetZoomAnimator(DependencyObject obj, ZoomAnimator value)
    {
      obj.SetValue(ZoomAnimatorProperty, value);
    }

    private static void ZoomAnimatorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      var control = obj as FrameworkElement;
      if (control == null)
      {
        return;
      }

      var oldAnimator = args.OldValue as ZoomAnimator;
      if (oldAnimator != null)
      {
        // Clearing the element only drops the reference; disposing afterwards releases any pending
        // wait.
        oldAnimator.FrameworkElement = null;

        oldAnimator.Dispose();
      }

      var newAnimator = args.NewValue as ZoomAnimator;
      if (newAnimator != null)
      {
        newAnimator.FrameworkElement = control;
      }
    }
  }
}
