/*
 * Event payloads for the crop dialog. They carry a loaded image, the same image tagged with
 * whether it came from the original file and whether its size changed, and the face rectangles
 * found in it. The crop variant extends the image payload, so handlers can read Source from either
 * one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop;

namespace FTM.Media.Views.CropMediaDialog.EventsArgs
{
    public class ImageSourceArgs : System.EventArgs
    {
        #region Properties
        public ImageSource Source { get; private set; }
        #endregion

        #region Constructor
        public ImageSourceArgs(ImageSource source)
        {
            Source = source;
        }
        #endregion
    }

    public class CropImageSourceArgs : ImageSourceArgs
    {
        #region Properties
        public bool IsImageSizeChanged { get; private set; }
        public bool IsOriginalImage { get; private set; }
        #endregion

        #region Constructor
        public CropImageSourceArgs(ImageSource source, bool isOriginalImage, bool isImageSizeChanged)
             : base(source)
        {
            IsImageSizeChanged = isImageSizeChanged;
            IsOriginalImage = isOriginalImage;
        }
        #endregion
    }

    public class CropRectangleArgs : System.EventArgs
    {
        #region Properties
        public IEnumerable<FaceHighlightItemData> DetectedFaces { get; private set; }
        #endregion

        #region Constructor
        public CropRectangleArgs(IEnumerable<FaceHighlightItemData> rects)
        {
            // The sequence reference is stored as given, so readers see whatever the producer
            // passed.
            DetectedFaces = rects;
        }
        #endregion
    }
}
