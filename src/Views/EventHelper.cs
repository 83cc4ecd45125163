/*
 * Attached property that runs an ICommand whenever a FrameworkElement's IsEnabled changes, passing
 * the new boolean as the command parameter. Setting the property subscribes the element's
 * IsEnabledChanged to one shared static handler, which reads the command back from the element at
 * each change; setting it to null unsubscribes.
 */
using System.Windows;
using System.Windows.Input;

namespace FTM.Media.Views
{
  public static class EventHelper
  {
    public static readonly DependencyProperty IsEnabledEventCommandProperty =
      DependencyProperty.RegisterAttached("IsEnabledEventCommand", typeof(ICommand), typeof(EventHelper), new PropertyMetadata(OnIsEnabledEventCommandPropertyChanged));

    public static ICommand GetIsEnabledEventCommand(DependencyObject obj)
    {
      return (ICommand) obj.GetValue(IsEnabledEventCommandProperty);
    }

    public static void SetIsEnabledEventCommand(DependencyObject obj, ICommand value)
    {
      obj.SetValue(IsEnabledEventCommandProperty, value);
    }

    private static void OnIsEnabledEventCommandPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      var intro = obj as FrameworkElement;
      if (intro == null) return;

      // Unsubscribing first keeps a replaced command from hooking the handler twice, and lets a
      // null value end the notifications.
      intro.IsEnabledChanged -= FrameworkElementOnIsEnabledChanged;

      if (args.NewValue == null) return;

      intro.IsEnabledChanged += FrameworkElementOnIsEnabledChanged;

      // Detaching on Unloaded stops the element firing the command after it leaves the tree.
      intro.Unloaded += (s, e) => ((FrameworkElement) s).IsEnabledChanged -= FrameworkElementOnIsEnabledChanged;
    }

    private static void FrameworkElementOnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
      var frameworkElement = sender as DependencyObject;
      if (frameworkElement == null) return;

      var command = GetIsEnabledEventCommand(frameworkElement);
      command?.Execute(args.NewValue);
    }
  }
}
