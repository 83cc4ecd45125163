/*
 * Base of the media list's item drawers: paints one cell as a rounded frame holding the media's
 * picture, its caption (or file name) underneath and, when BadgeValue is positive, a count badge
 * in the top-left corner. Subclasses choose the colours and what to draw.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using FTM.Media.Views.Internal;
using FTM.Shared.Controls.ImageProcessing;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views.Drawing
{
    /// <summary>
    /// DrawItem here paints only the rounded, gradient-filled frame. CheckMedia, DrawImage and
    /// DrawText are protected steps left for derived drawers, and the constructor's colours are
    /// defaults they may replace.
    /// </summary>
    internal class ItemDrawer
    {
        /// <summary>
        /// Margin is the gap between Bounds and the frame. ImagePadding insets the picture and text
        /// inside the frame and also adds to the text strip's height.
        /// </summary>
        private const int Margin = 3;
        private const int ImagePadding = 4;

        internal bool AllowOwnedIcon { get; set; }
        internal Rectangle Bounds { get; set; }
        internal Font Font { get; set; }
        internal IMedia Media { get; set; }
        internal int MediaSize { get; set; }
        internal int BadgeValue { get; set; }
        internal Image OverrideImage { get; set; }

        protected Color BorderColor { get; set; }
        protected float BorderWidth { get; set; }
        protected float CornerRadius { get; set; }
        protected Color GradientBegin { get; set; }
        protected Color GradientEnd { get; set; }
        protected LinearGradientMode GradientMode { get; set; }
        protected Color TextColor { get; set; }
        protected Color DefaultShadowColor => Color.FromArgb(96, Color.Black);

        internal ItemDrawer()
        {
            BorderColor = SystemColors.ControlDark;
            BorderWidth = 1.0f;
            CornerRadius = 4.0f;
            GradientBegin = SystemColors.Window;
            GradientEnd = SystemColors.Control;
            GradientMode = LinearGradientMode.Vertical;
            TextColor = SystemColors.WindowText;
        }

        /// <summary>
        /// Text is drawn only when a font is set and MediaSize is larger than the MediaSize enum's
        /// Icon value, so icon-sized cells show the picture alone.
        /// </summary>
        private bool ShowText => Font != null && MediaSize > (int)FTM.Media.Views.MediaSize.Icon;

        private Rectangle FrameBounds
        {
            get
            {
                Rectangle frame = Bounds;
                frame.Inflate(-Margin, -Margin);
                return frame;
            }
        }

        private Rectangle TextBounds
        {
            get
            {
                Rectangle frame = FrameBounds;
                // The text strip sits at the bottom of the frame, one font line plus padding tall,
                // and is 0 high when text is hidden. Example: with Bounds (0,0,106,126) the frame
                // is (3,3,100,120); a font height of 13 gives the strip (7,106,92,17).
                int height = ShowText ? Font.Height + ImagePadding : 0;
                return new Rectangle(frame.Left + ImagePadding, frame.Bottom - height, frame.Width - ImagePadding * 2, height);
            }
        }

        internal virtual void DrawItem(Graphics graphics)
        {
            Rectangle frame = FrameBounds;
            // When Bounds is 6 pixels or less in either direction, the 3-pixel margins leave no
            // frame, so nothing is drawn.
            if (frame.Width <= 0 || frame.Height <= 0)
            {
                return;
            }

            // Anti-aliasing is switched on for the curved outline and then restored, so the
            // caller's Graphics ends as it came.
            SmoothingMode oldMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (GraphicsPath path = CreateRoundedPath(frame, CornerRadius))
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(frame, GradientBegin, GradientEnd, GradientMode))
                {
                    graphics.FillPath(brush, path);
                }
                using (Pen pen = new Pen(BorderColor, BorderWidth))
                {
                    graphics.DrawPath(pen, path);
                }
            }
            graphics.SmoothingMode = oldMode;
        }

        protected void CheckMedia()
        {
            if (Media != null && Media.Thumbnail == null)
            {
                // A missing thumbnail is rebuilt from the file, or set to the media-type icon when
                // that yields null. It is stored on the media, so later draws skip this step.
                Media.Thumbnail = ImageUtils.RefreshThumbnail(Media) ?? ImageUtils.GetMediaIcon(Media, false);
            }
        }

        protected void DrawImage(Graphics graphics)
        {
            Rectangle frame = FrameBounds;
            // The picture area is the frame inset by ImagePadding and ends ImagePadding above the
            // text strip. With the frame (3,3,100,120) and a strip top of 106, it is (7,7,92,95).
            Rectangle imageBounds = new Rectangle(frame.Left + ImagePadding, frame.Top + ImagePadding,
                frame.Width - ImagePadding * 2, TextBounds.Top - frame.Top - ImagePadding * 2);
            if (imageBounds.Width <= 0 || imageBounds.Height <= 0)
            {
                return;
            }

            // OverrideImage takes precedence over the cached picture. When both are null, the
            // badge is still drawn.
            Image image = OverrideImage ?? MediaCache.LoadImage(Media);
            if (image != null)
            {
                InterpolationMode oldMode = graphics.InterpolationMode;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, ImageUtils.GetScaledRectangle(image, imageBounds));
                graphics.InterpolationMode = oldMode;
            }

            // The badge needs the font to measure its digits, so it is skipped without a font, as
            // is any count of zero or less.
            if (BadgeValue > 0 && Font != null)
            {
                DrawBadge(graphics, imageBounds.Location);
            }
        }

        protected void DrawText(Graphics graphics)
        {
            Rectangle textBounds = TextBounds;
            if (!ShowText || Media == null || textBounds.Width <= 0)
            {
                return;
            }

            // Uses the caption if there is one, otherwise the file name without folders. A null
            // Filename yields an empty string.
            string text = string.IsNullOrEmpty(Media.Caption) ? Path.GetFileName(Media.Filename ?? string.Empty) : Media.Caption;
            // LineLimit draws only lines that fit whole in the strip, and EllipsisCharacter ends
            // an over-long name with an ellipsis.
            using (StringFormat format = new StringFormat(StringFormatFlags.LineLimit))
            using (Brush brush = new SolidBrush(TextColor))
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                graphics.DrawString(text, Font, brush, textBounds, format);
            }
        }

        private void DrawBadge(Graphics graphics, Point location)
        {
            string text = BadgeValue.ToString();
            // The badge is one text line plus 2 pixels tall and at least as wide as it is tall.
            // Text 9x15 gives height 17 and width max(17, 15) = 17, a circle; text 20x15 gives
            // width 26, a pill.
            Size textSize = Size.Ceiling(graphics.MeasureString(text, Font));
            int height = textSize.Height + 2;
            Rectangle badge = new Rectangle(location.X, location.Y, System.Math.Max(height, textSize.Width + 6), height);

            SmoothingMode oldMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // A corner radius of half the height rounds the short ends completely.
            using (GraphicsPath path = CreateRoundedPath(badge, height / 2.0f))
            using (StringFormat format = new StringFormat())
            {
                graphics.FillPath(Brushes.Firebrick, path);
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                graphics.DrawString(text, Font, Brushes.White, badge, format);
            }
            graphics.SmoothingMode = oldMode;
        }

        private static GraphicsPath CreateRoundedPath(RectangleF bounds, float radius)
        {
            // The corner diameter is twice the radius, capped at the shorter side and at least 1,
            // so the four arcs stay inside the rectangle. Radius 4 on a 100x120 frame gives 8;
            // radius 8.5 on a 26x17 badge gives 17. The arcs run clockwise from the top-left
            // corner.
            float diameter = System.Math.Max(1.0f, System.Math.Min(radius * 2, System.Math.Min(bounds.Width, bounds.Height)));
            GraphicsPath path = new GraphicsPath();
            path.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180, 90);
            path.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270, 90);
            path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
