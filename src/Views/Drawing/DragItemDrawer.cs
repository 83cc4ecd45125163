/*
 * Renders a media item into a standalone bitmap for use as a drag image. The bitmap holds a
 * rounded frame, filled and outlined with the inherited colors, with the media thumbnail scaled
 * inside it. CreateItem draws just the framed item. CreateItemWithShadow draws the same frame on a
 * larger canvas, first as a soft shadow and then again shifted up and left over that shadow. Both
 * methods read Bounds, CornerRadius, BorderWidth, BorderColor, GradientEnd, GradientMode and Media
 * from the base drawer, so these must be set before either is called. Only Bounds.Width is used
 * for size.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FTM.Media.Views.DragDrop;
using FTM.Shared.Controls.ImageProcessing;

namespace FTM.Media.Views.Drawing
{
    internal class DragItemDrawer : ItemDrawer
    {
        #region Constants

        /// <summary>
        /// Offset between item border and image content.
        /// </summary>
        private const int ImageOffset = 4;
        #endregion

        #region Properties

        /// <summary>
        /// Pixels by which the shadow shows past the item to the right and below;
        /// CreateItemWithShadow grows its canvas by this amount.
        /// </summary>
        internal float ShadowOffset { get; set; }

        internal Color ShadowColor { get; set; }
        #endregion

        internal DragItemDrawer()
            : base()
        {
            // Defaults to a 5-pixel shadow in DefaultShadowColor; either property can be changed
            // before a Create method is called.
            ShadowColor = DefaultShadowColor;
            ShadowOffset = 5.0f;
        }

        /// <summary>
        /// Draws the framed item without a shadow onto a new transparent bitmap and returns it; the
        /// caller owns the bitmap and must dispose it.
        /// </summary>
        internal Bitmap CreateItem()
        {
            // The height is also taken from Bounds.Width, so the canvas is always square whatever
            // Bounds.Height is.
            Rectangle imageBounds = new Rectangle(0, 0, Bounds.Width, Bounds.Width);

            Bitmap image = DragImageHelper.CreateTransparentBitmap(imageBounds.Width, imageBounds.Height);
            Graphics graphics = Graphics.FromImage(image);
            using (graphics)
            {
                // Anti-aliasing smooths the rounded corners and the edges of the border.
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                using (GraphicsPath graphicsPath = new GraphicsPath())
                {
                    float left = imageBounds.Left;
                    float top = imageBounds.Top;
                    // Subtracting BorderWidth keeps the right and bottom border strokes inside the
                    // bitmap, since the pen is centered on the path.
                    float width = imageBounds.Width - BorderWidth;
                    float height = imageBounds.Height - BorderWidth;
                    // This value acts as the corner radius: each arc below is drawn in a box of
                    // diameter * 2 on a side.
                    float diameter = CornerRadius;

                    // A CornerRadius below 1 is raised to 1, so a zero radius still gives small
                    // 2-by-2 corner arcs instead of zero-sized ones.
                    if (diameter < 1.0f)
                    {
                        // We need a minimum diameter to draw the background correctly
                        diameter = 1.0f;
                    }

                    // Points on right-top corner ...
                    graphicsPath.AddLine(left + diameter, top, left + width - diameter * 2, top);
                    // GDI+ measures arc angles clockwise from the positive x axis, so a start of
                    // 270 with a 90-degree sweep traces the top-right corner; the later arcs
                    // starting at 0, 90 and 180 cover the other corners in clockwise order.
                    graphicsPath.AddArc(left + width - diameter * 2, top, diameter * 2, diameter * 2, 270, 90);
                    graphicsPath.AddLine(left + width, top + diameter, left + width, top + height - diameter * 2);

                    // Points on right-bottom corner ...
                    graphicsPath.AddArc(left + width - diameter * 2, top + height - diameter * 2, diameter * 2, diameter * 2, 0, 90);
                    graphicsPath.AddLine(left + width - diameter * 2, top + height, left + diameter, top + height);

                    // Points on left-bottom corner ...
                    graphicsPath.AddArc(left, top + height - diameter * 2, diameter * 2, diameter * 2, 90, 90);
                    graphicsPath.AddLine(left, top + height - diameter * 2, left, top + diameter);

                    // Points on left-top corner ...
                    graphicsPath.AddArc(left, top, diameter * 2, diameter * 2, 180, 90);

                    // Draw black background ...
                    LinearGradientBrush brush = new LinearGradientBrush(imageBounds, GradientEnd, GradientEnd, GradientMode);
                    using (brush)
                    {
                        // Both gradient colors are GradientEnd, so this fills the frame with that
                        // single color whatever GradientMode is.
                        graphics.FillPath(brush, graphicsPath);
                    }

                    // Draw border on back background ...
                    Pen pen = new Pen(BorderColor, BorderWidth);
                    using (pen)
                    {
                        // The border is stroked after the fill so it stays visible on top of it.
                        graphics.DrawPath(pen, graphicsPath);
                    }
                }

                // Set bounds for image content inside the item area
                imageBounds.Inflate(-ImageOffset, -ImageOffset);

                CheckMedia();
                Image gridImage = this.Media.Thumbnail;

                // Scale thumb, maintaining aspect ratio ...
                GraphicsUnit unit = GraphicsUnit.Pixel;
                // The source rectangle covers the whole thumbnail in pixels, so the full image is
                // drawn and only scaled, never cropped.
                RectangleF imageRect = gridImage.GetBounds(ref unit);
                // The thumbnail is fitted into the bounds after they are inset by ImageOffset on
                // each side; for a 100-pixel item that is a 92-by-92 area starting at (4, 4).
                Rectangle decentedImageBounds = ImageUtils.GetScaledRectangle(gridImage, imageBounds);

                ImageAttributes imageAttributes = new ImageAttributes();
                using (imageAttributes)
                {
                    // TileFlipXY mirrors the image at its edges when GDI+ samples past them while
                    // scaling, which prevents a faint light line along the borders of the drawn
                    // thumbnail.
                    imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(gridImage,
                        decentedImageBounds,
                        imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height,
                        unit, imageAttributes);
                }
            }

            return image;
        }

        /// <summary>
        /// Draws the item with a drop shadow onto a canvas that is wider by twice ShadowOffset and
        /// taller by ShadowOffset, and returns it; the caller owns and disposes the bitmap.
        /// </summary>
        internal Bitmap CreateItemWithShadow()
        {
            int offset = (int) ShadowOffset;
            // With Bounds.Width 100 and ShadowOffset 5, the canvas is 110 by 105 pixels.
            Rectangle shadowBounds = new Rectangle(0, 0, this.Bounds.Width + (offset * 2), this.Bounds.Width + offset);

            Bitmap image = DragImageHelper.CreateTransparentBitmap(shadowBounds.Width, shadowBounds.Height);
            Graphics graphics = Graphics.FromImage(image);
            using (graphics)
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                using (GraphicsPath graphicsPath = new GraphicsPath())
                {
                    // Shrink shadow bounds for item bounds + shadow offset at bottom_right ...
                    float left = shadowBounds.Left + offset;
                    // In that example the path first runs from (5, 5) to (110 - BorderWidth, 105 -
                    // BorderWidth), and the shadow is painted there.
                    float top = shadowBounds.Top + offset;
                    float width = shadowBounds.Width - BorderWidth - offset;
                    float height = shadowBounds.Height - BorderWidth - offset;
                    float diameter = CornerRadius;

                    if (diameter < 1.0f)
                    {
                        // We need a minimum diameter to draw the background correctly
                        diameter = 1.0f;
                    }

                    // Points on right-top corner ...
                    graphicsPath.AddLine(left + diameter, top, left + width - diameter * 2, top);
                    graphicsPath.AddArc(left + width - diameter * 2, top, diameter * 2, diameter * 2, 270, 90);
                    graphicsPath.AddLine(left + width, top + diameter, left + width, top + height - diameter * 2);

                    // Points on right-bottom corner ...
                    graphicsPath.AddArc(left + width - diameter * 2, top + height - diameter * 2, diameter * 2, diameter * 2,
                        0, 90);
                    graphicsPath.AddLine(left + width - diameter * 2, top + height, left + diameter, top + height);

                    // Points on left-bottom corner ...
                    graphicsPath.AddArc(left, top + height - diameter * 2, diameter * 2, diameter * 2, 90, 90);
                    graphicsPath.AddLine(left, top + height - diameter * 2, left, top + diameter);

                    // Points on left-top corner ...
                    graphicsPath.AddArc(left, top, diameter * 2, diameter * 2, 180, 90);

                    // Draw shadow ...
                    PathGradientBrush shadowBrush = new PathGradientBrush(graphicsPath);
                    using (shadowBrush)
                    {
                        ColorBlend cb = new ColorBlend(3);
                        cb.Colors = new Color[] {Color.Transparent, ShadowColor, ShadowColor};
                        // In a PathGradientBrush, blend position 0 is the path's boundary and 1 is
                        // its center. The shadow is therefore transparent at the edge, reaches
                        // ShadowColor a tenth of the way in, and stays solid over the rest.
                        cb.Positions = new float[] {0.0f, 0.1f, 1.0f};

                        shadowBrush.WrapMode = WrapMode.Clamp;
                        shadowBrush.InterpolationColors = cb;
                        graphics.FillPath(shadowBrush, graphicsPath);
                    }

                    // Draw white background to avoid drawing shadow behind item image ...
                    float shadowOffset = -this.ShadowOffset;
                    using (Matrix m = new Matrix())
                    {
                        m.Translate(shadowOffset, shadowOffset);
                        // Translating the same path by -ShadowOffset moves it up and left. In the
                        // example, the frame then spans (0, 0) to (105 - BorderWidth, 100 -
                        // BorderWidth), so the shadow stays visible only to the right and below.
                        graphicsPath.Transform(m);
                    }
                    graphics.FillPath(Brushes.White, graphicsPath);

                    // Draw black background ...
                    LinearGradientBrush brush = new LinearGradientBrush(shadowBounds, GradientEnd, GradientEnd, GradientMode);
                    // As in CreateItem, equal gradient ends make this a single-color fill, so
                    // using the full canvas as the brush rectangle changes nothing.
                    using (brush)
                    {
                        graphics.FillPath(brush, graphicsPath);
                    }

                    // Draw border on back background ...
                    Pen pen = new Pen(BorderColor, BorderWidth);
                    using (pen)
                    {
                        graphics.DrawPath(pen, graphicsPath);
                    }
                }

                // Set bounds for image content inside the item area
                int borderOffset = ImageOffset + offset;
                // Insetting by ImageOffset plus the integer shadow offset on each side gives, in
                // the example, a 92-by-87 area at (9, 9) for the thumbnail.
                shadowBounds.Inflate(-borderOffset, -borderOffset);

                CheckMedia();
                Image gridImage = this.Media.Thumbnail;

                // Scale thumb, maintaining aspect ratio ...
                GraphicsUnit unit = GraphicsUnit.Pixel;
                RectangleF imageRect = gridImage.GetBounds(ref unit);
                Rectangle decentedImageBounds = ImageUtils.GetScaledRectangle(gridImage, shadowBounds);
                // The fitted rectangle is moved a fixed 2 pixels up and 2 pixels left, whatever
                // ShadowOffset is.
                decentedImageBounds.X -= 2;
                decentedImageBounds.Y -= 2;

                ImageAttributes imageAttributes = new ImageAttributes();
                using (imageAttributes)
                {
                    imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(gridImage,
                        decentedImageBounds,
                        imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height,
                        unit, imageAttributes);
                }
            }

            return image;
        }
    }
}
