// A small window with a running progress bar and a line of text.
using System.Windows;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFControls
{
    /// <summary>
    /// Builds its layout in code, with a text line above a progress bar that has no fixed end.
    /// </summary>
    public class IndeterminateProgressDialog : Window
    {
        /// <summary>
        /// The bottom margin of 8 keeps the text line apart from the progress bar below it.
        /// </summary>
        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(0, 0, 0, 8) };

        public IndeterminateProgressDialog()
        {
            Width = 360;
            // Only the height follows the content, and the width stays at the 360 set above.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(_text);
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 18 });
            Content = panel;
        }

        public string Text
        {
            get { return _text.Text; }
            // Setting Text writes both the line above the bar and the window title, so the two
            // always match; reading returns the line's text.
            set { _text.Text = value; Title = value; }
        }
    }
}
