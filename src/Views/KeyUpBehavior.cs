/*
 * Runs a bound command when the Space key is released over the attached control, hooking KeyUp on
 * attach and unhooking it on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FTM.Media.Views
{
  public class KeyUpBehavior : Behavior<Control>
  {
    /// <summary>
    /// Registered under the name OnKeyUpCommand, matching the CLR property, so XAML bindings to
    /// that name resolve.
    /// </summary>
    public static readonly DependencyProperty KeyUpCommandProperty = DependencyProperty.Register(
      "OnKeyUpCommand", typeof(ICommand), typeof(KeyUpBehavior));

    public ICommand OnKeyUpCommand
    {
      get { return (ICommand) GetValue(KeyUpCommandProperty); }
      set { SetValue(KeyUpCommandProperty, value); }
    }

    protected override void OnAttached()
    {
      base.OnAttached();

      AssociatedObject.KeyUp += KeyUp;
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();

      AssociatedObject.KeyUp -= KeyUp;
    }

    private void KeyUp(object sender, KeyEventArgs e)
    {
      // Other keys are ignored, and the command always receives null.
      if (e.Key == Key.Space)
      {
        OnKeyUpCommand?.Execute(null);
      }
    }
  }
}
