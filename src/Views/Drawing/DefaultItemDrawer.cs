using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FTM.Shared.Controls.ImageProcessing;

namespace FTM.Media.Views.Drawing
{
    /// <summary>
    /// Draws an item that fits a grid size, consisting of a media trunctuated in its borders
    /// and a potential badge-text in the top-left of the thumbnail.
    /// </summary>
    internal class DefaultItemDrawer : ItemDrawer
    {
        internal DefaultItemDrawer() : base()
        {
        }

        internal override void DrawItem(Graphics graphics)
        {
            base.DrawItem(graphics);

            DrawImage(graphics);
            DrawText(graphics);
        }
    }
}
