// A face found in an image, as a rectangle in image pixels.
using System.Windows;

namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop
{
    public class FaceHighlightItemData
    {
        public FaceHighlightItemData(Rect bounds)
        {
            Bounds = bounds;
        }

        public Rect Bounds { get; }
    }
}
