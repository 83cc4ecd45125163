/*
 * Pushes the bound Text onto the attached TextBlock and runs a layout pass at once, so the block's
 * measured size reflects the new text before the next render.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace FTM.Media.Views
{
  public class ForceUpdateLayoutBehavior : Behavior<TextBlock>
  {
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
      "Text", typeof(string), typeof(ForceUpdateLayoutBehavior), new PropertyMetadata(TextPropertyChanged));

    public string Text
    {
      get { return (string) GetValue(TextProperty); }
      set { SetValue(TextProperty, value); }
    }

    private static void TextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      var behavior = d as ForceUpdateLayoutBehavior;

      if (behavior == null) return;

      var textBlock = behavior.AssociatedObject;
      if (textBlock == null) return;
      textBlock.Text = behavior.Text;
      // UpdateLayout measures and arranges synchronously instead of waiting for the dispatcher's
      // layout pass.
      textBlock.UpdateLayout();
    }
  }
}
