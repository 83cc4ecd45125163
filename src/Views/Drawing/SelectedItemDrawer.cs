/*
 * Selected-cell look: default drawing with a 2-pixel highlight border and a translucent highlight
 * gradient.
 */
using System.Drawing;

namespace FTM.Media.Views.Drawing
{
    internal class SelectedItemDrawer : DefaultItemDrawer
    {
        internal SelectedItemDrawer() : base()
        {
            BorderColor = SystemColors.Highlight;
            BorderWidth = 2.0f;
            GradientBegin = Color.FromArgb(64, SystemColors.Highlight);
            GradientEnd = Color.FromArgb(128, SystemColors.Highlight);
        }
    }
}
