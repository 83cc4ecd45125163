// Shows the frames of an image, scaled (fit, fit width, fit height or a factor) and rotated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FTM.Shared.Controls.WPFControls.ZoomPanRotateControl
{
    /// <summary>
    /// Holds a scaling mode plus a factor, and ApplyScale reads the factor only in CustomZoomFactor
    /// mode.
    /// </summary>
    public class ZoomType
    {
        public enum ModeType
        {
            /// <summary>
            /// Auto has no branch of its own in ApplyScale and scales exactly like Fit.
            /// </summary>
            Auto,
            Fit,
            FitWidth,
            FitHeight,
            CustomZoomFactor
        }

        public ZoomType(ModeType mode, double customZoomFactor = 1.0)
        {
            Mode = mode;
            CustomZoomFactor = customZoomFactor;
        }

        public ModeType Mode { get; }

        public double CustomZoomFactor { get; }
    }

    /// <summary>
    /// Keeps the unrotated bitmap so each new rotation is applied to the original rather than
    /// stacking on the previous one.
    /// </summary>
    public class ImageFrame
    {
        private readonly BitmapSource _original;
        private double _rotation;

        public ImageFrame(BitmapDecoderLite decoder, BitmapSource source)
        {
            Decoder = decoder;
            _original = source;
            Source = source;
        }

        public event EventHandler RotationChanged;

        public BitmapDecoderLite Decoder { get; }

        public BitmapSource Source { get; private set; }

        public double Rotation
        {
            get { return _rotation; }
            set
            {
                // Normalizes any angle into the range 0 to 359.x: -90 gives ((-90 % 360) + 360) %
                // 360 = 270, and 450 gives 90.
                _rotation = ((value % 360) + 360) % 360;
                // At 0 the original bitmap is reused rather than wrapped in a TransformedBitmap.
                Source = _rotation == 0 ? _original : new TransformedBitmap(_original, new RotateTransform(_rotation));
                RotationChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }
    }

    public class ImageViewer : UserControl
    {
        private readonly ScrollViewer _scroller = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        /// <summary>
        /// Stretch.Fill lets ApplyScale set the drawn size through Width and Height, and the
        /// ScrollViewer adds scroll bars once that size is larger than the view.
        /// </summary>
        private readonly Image _image = new Image { Stretch = Stretch.Fill, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private BitmapDecoderLite _decoder;
        private int _currentFrameIndex;

        public ImageViewer()
        {
            _scroller.Content = _image;
            Content = _scroller;
            // Rescales on every resize, so the fit modes follow the control's size while a custom
            // factor keeps the image size unchanged.
            SizeChanged += (s, e) => ApplyScale();
        }

        public event RoutedEventHandler CurrentFrameChanged;

        public event EventHandler ImageScaleChanged;

        public ZoomType ImageScale { get; private set; } = new ZoomType(ZoomType.ModeType.Fit);

        public double ActualImageScale { get; private set; } = 1.0;

        public IList<ImageFrame> Frames { get; private set; }

        /// <summary>
        /// Null when no decoder is set or the index is past the list, as happens with an empty
        /// frame list.
        /// </summary>
        public ImageFrame CurrentFrame => Frames != null && _currentFrameIndex < Frames.Count ? Frames[_currentFrameIndex] : null;

        public BitmapDecoderLite ImageSourceBitmapDecoder
        {
            get { return _decoder; }
            set
            {
                _decoder = value;
                // Each decoder frame gets a new ImageFrame, so rotations made under a previous
                // decoder are dropped; a null decoder leaves Frames null.
                Frames = value?.Frames.Select(f => new ImageFrame(value, f)).ToList();
                foreach (var frame in Frames ?? Enumerable.Empty<ImageFrame>())
                    frame.RotationChanged += (s, e) => { if (s == CurrentFrame) ShowFrame(); };
                // Setting a decoder always resets to the first frame and raises
                // CurrentFrameChanged, even when the index was already 0.
                _currentFrameIndex = 0;
                ShowFrame();
                CurrentFrameChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        public int CurrentFrameIndex
        {
            get { return _currentFrameIndex; }
            set
            {
                // Clamps the index into the frame range: with 5 frames, -2 becomes 0 and 9 becomes
                // 4, and with no frames it becomes 0. A value that clamps to the current index
                // raises nothing.
                int index = Frames == null || Frames.Count == 0 ? 0 : Math.Max(0, Math.Min(Frames.Count - 1, value));
                if (index == _currentFrameIndex)
                    return;
                _currentFrameIndex = index;
                ShowFrame();
                CurrentFrameChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        public void ScaleToFit() => SetScale(new ZoomType(ZoomType.ModeType.Fit));

        public void ScaleToFitWidth() => SetScale(new ZoomType(ZoomType.ModeType.FitWidth));

        public void ScaleToFitHeight() => SetScale(new ZoomType(ZoomType.ModeType.FitHeight));

        public void ZoomTo(double scale) => SetScale(new ZoomType(ZoomType.ModeType.CustomZoomFactor, scale));

        private void SetScale(ZoomType zoom)
        {
            ImageScale = zoom;
            ApplyScale();
            ImageScaleChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void ShowFrame()
        {
            // A null CurrentFrame clears the image; ApplyScale then returns early and leaves the
            // old width and height in place.
            _image.Source = CurrentFrame?.Source;
            ApplyScale();
        }

        private void ApplyScale()
        {
            var source = CurrentFrame?.Source;
            if (source == null)
                return;
            double width = source.PixelWidth, height = source.PixelHeight;
            // Takes 4 off each dimension, and the floor of 1 keeps the ratios positive before
            // layout, while ActualWidth is still 0.
            double viewWidth = Math.Max(1, ActualWidth - 4), viewHeight = Math.Max(1, ActualHeight - 4);
            switch (ImageScale.Mode)
            {
                case ZoomType.ModeType.FitWidth:
                    ActualImageScale = viewWidth / width;
                    break;
                case ZoomType.ModeType.FitHeight:
                    ActualImageScale = viewHeight / height;
                    break;
                case ZoomType.ModeType.CustomZoomFactor:
                    ActualImageScale = ImageScale.CustomZoomFactor;
                    break;
                default:
                    // Fit and Auto take the smaller ratio so the whole image shows. A 2000x1000
                    // image in an 804x604 control gives min(800/2000, 600/1000) = 0.4, so the
                    // image is drawn at 800x400.
                    ActualImageScale = Math.Min(viewWidth / width, viewHeight / height);
                    break;
            }
            // Scaling uses pixel counts rather than DPI-adjusted sizes, so a factor of 1 gives one
            // unit per pixel.
            _image.Width = width * ActualImageScale;
            _image.Height = height * ActualImageScale;
        }
    }
}
