/*
 * GDI+ helpers for loading media pictures, building thumbnails and icons, and laying out scaled
 * images and slide-show frames. Pictures come from a byte copy of an image file, or from the first
 * image entry of a tap file opened as a zip archive. Each decoded picture is copied into a new
 * Bitmap, so the returned image holds neither the file nor a stream. GetScaledRectangle is the
 * shared fit-and-center step for CreateThumbnail, Resize and Combine. When a file is missing, the
 * code falls back to a thumbnail marked as missing or to a drawn extension icon.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace FTM.Shared.Controls.ImageProcessing
{
    using File = System.IO.File;

    public static partial class ImageUtils
    {
        /// <summary>
        /// Thumbnails are fitted inside a square of this many pixels, keeping their aspect ratio.
        /// </summary>
        public const int ThumbnailSize = 160;

        /// <summary>
        /// The whole file is read into memory, and the decoded image is copied into a new Bitmap.
        /// An image made by Image.FromStream needs its stream to stay open, so the copy lets both
        /// the stream and the source image be disposed here without locking the file.
        /// </summary>
        public static Bitmap GdiImageFromFile(string path)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// Takes the first file entry, in archive order, whose name passes IsImage, and returns
        /// null when there is none. The entry is copied into a MemoryStream that is rewound to
        /// position 0 before decoding. The result is copied into a Bitmap so it outlives the zip
        /// and both streams.
        /// </summary>
        public static Image GetImageFromTap(string tapPath)
        {
            using (var zip = new ZipFile(tapPath))
            {
                var entry = zip.Cast<ZipEntry>().FirstOrDefault(e => e.IsFile && FTM.Shared.ImageUtils.IsImage(e.Name));
                if (entry == null)
                {
                    return null;
                }
                using (var input = zip.GetInputStream(entry))
                using (var copy = new MemoryStream())
                {
                    input.CopyTo(copy);
                    copy.Position = 0;
                    using (var image = Image.FromStream(copy))
                    {
                        return new Bitmap(image);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a file that is neither a tap file nor an image, for a tap file with no
        /// image, and on any exception. Example: an 800×600 source gives a scale of min(160/800,
        /// 160/600) = 0.2, so the thumbnail is 160×120. Math.Max keeps a very thin image at least
        /// one pixel: 4000×10 scales its height to 0.4, which rounds to 0 and becomes 1. Only the
        /// source is disposed; the caller owns the thumbnail.
        /// </summary>
        public static Image CreateThumbnail(string path)
        {
            try
            {
                Image source = FTM.Shared.ImageUtils.IsTap(path) ? GetImageFromTap(path)
                    : FTM.Shared.ImageUtils.IsImage(path) ? GdiImageFromFile(path) : null;
                if (source == null)
                {
                    return null;
                }
                using (source)
                {
                    var rect = GetScaledRectangle(source, new Rectangle(0, 0, ThumbnailSize, ThumbnailSize));
                    var thumb = new Bitmap(Math.Max(1, rect.Width), Math.Max(1, rect.Height));
                    using (var g = Graphics.FromImage(thumb))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(source, 0, 0, thumb.Width, thumb.Height);
                    }
                    return thumb;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Null media gives null. A missing file gives a marked copy of the stored thumbnail and
        /// leaves the media unchanged. Otherwise a new thumbnail, or failing that a large icon, is
        /// returned and stored on the media only when it is not null.
        /// </summary>
        public static Image RefreshThumbnail(IMedia media)
        {
            if (media == null)
            {
                return null;
            }
            if (!File.Exists(media.Filename))
            {
                return MarkAsMissing(media.Thumbnail);
            }
            var thumb = CreateThumbnail(media.Filename) ?? GetMediaIcon(media, true);
            if (thumb != null)
            {
                media.Thumbnail = thumb;
            }
            return thumb;
        }

        /// <summary>
        /// Draws on a copy of the image: a white veil at alpha 128, then the missing marker in the
        /// bottom-right corner. The marker is sized to its width, capped by the image's smaller
        /// side. Example: a 160×120 thumbnail and a 48-pixel-wide marker give size 48, drawn at
        /// (112, 72). The marker is disposed only on this path; with a null image it is returned to
        /// the caller.
        /// </summary>
        public static Image MarkAsMissing(Image image)
        {
            var missing = GlobalResources.media_missing;
            if (image == null)
            {
                return missing;
            }
            var marked = new Bitmap(image);
            using (var g = Graphics.FromImage(marked))
            using (var veil = new SolidBrush(Color.FromArgb(128, Color.White)))
            {
                g.FillRectangle(veil, 0, 0, marked.Width, marked.Height);
                int size = Math.Min(missing.Width, Math.Min(marked.Width, marked.Height));
                g.DrawImage(missing, marked.Width - size, marked.Height - size, size, size);
            }
            missing.Dispose();
            return marked;
        }

        public static Image GetMediaIcon(IMedia media) => GetMediaIcon(media, false);

        /// <summary>
        /// Null media or a missing file gives the missing resource. Otherwise the result is a drawn
        /// page icon labelled with the extension, 64 pixels when large and 32 pixels when not.
        /// </summary>
        public static Image GetMediaIcon(IMedia media, bool large)
        {
            if (media == null || !File.Exists(media.Filename))
            {
                return GlobalResources.media_missing;
            }
            return DrawFileIcon(Path.GetExtension(media.Filename), large ? 64 : 32);
        }

        /// <summary>
        /// Falls back to a drawn 32-pixel extension icon when the shell icon cannot be extracted,
        /// either because the call throws or because it returns null.
        /// </summary>
        public static Image ExtractIcon(string path)
        {
            try
            {
                using (var icon = Icon.ExtractAssociatedIcon(path))
                {
                    if (icon != null)
                    {
                        return icon.ToBitmap();
                    }
                }
            }
            catch (Exception)
            {
            }
            return DrawFileIcon(Path.GetExtension(path), 32);
        }

        /// <summary>
        /// Tries the full image for image files, then the first image inside tap files. Exceptions
        /// are ignored, and the method then falls through to the fallbacks.
        /// </summary>
        public static Image GetMediaImage(IMedia media)
        {
            if (media != null && File.Exists(media.Filename))
            {
                try
                {
                    if (FTM.Shared.ImageUtils.IsImage(media.Filename))
                    {
                        return GdiImageFromFile(media.Filename);
                    }
                    if (FTM.Shared.ImageUtils.IsTap(media.Filename))
                    {
                        return GetImageFromTap(media.Filename);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Returns a copy of the stored thumbnail, so the caller can dispose it without
            // affecting media.Thumbnail; with no thumbnail, it returns a large icon.
            return media?.Thumbnail != null ? new Bitmap(media.Thumbnail) : GetMediaIcon(media, true);
        }

        /// <summary>
        /// A null or zero-sized image returns the bounds unchanged. Example: a 400×200 image in
        /// bounds (10, 10, 160, 160) gives a scale of min(0.4, 0.8) = 0.4, so the result is 160×80.
        /// It is centered at (10, 50), because (160 - 80) / 2 = 40.
        /// </summary>
        public static Rectangle GetScaledRectangle(Image image, Rectangle bounds)
        {
            if (image == null || image.Width == 0 || image.Height == 0)
            {
                return bounds;
            }
            double scale = Math.Min((double)bounds.Width / image.Width, (double)bounds.Height / image.Height);
            int w = (int)Math.Round(image.Width * scale);
            int h = (int)Math.Round(image.Height * scale);
            return new Rectangle(bounds.X + (bounds.Width - w) / 2, bounds.Y + (bounds.Height - h) / 2, w, h);
        }

        /// <summary>
        /// Letterboxes the image: the whole bitmap is filled with the background, then the image is
        /// drawn fitted and centered. A null image gives a plain background.
        /// </summary>
        public static Image Resize(Image image, Size size, Color background)
        {
            var result = new Bitmap(size.Width, size.Height);
            using (var g = Graphics.FromImage(result))
            {
                g.Clear(background);
                if (image != null)
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(image, GetScaledRectangle(image, new Rectangle(Point.Empty, size)));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a 32bpp ARGB clone of the resized bitmap and disposes the intermediate bitmap.
        /// </summary>
        public static Image ResizeForSlideShow(Image image, Size size, Color background)
        {
            var result = (Bitmap)Resize(image, size, background);
            var frame = result.Clone(new Rectangle(Point.Empty, size), PixelFormat.Format32bppArgb);
            result.Dispose();
            return frame;
        }

        /// <summary>
        /// A blank background slide is made by passing null to ResizeForSlideShow. The caption is
        /// measured wrapped to the slide width and gets a band at the bottom, and the image is
        /// fitted into the area above it. Example: a 640×480 slide with a caption 37.2 pixels high
        /// gives a caption height of 38 and an image area of 640×442. The caption is then drawn
        /// from y 442 to 480. An empty caption gives height 0, so the image uses the whole slide.
        /// Math.Max keeps the image area at least one pixel high when the caption is taller than
        /// the slide. A null font falls back to the system default font.
        /// </summary>
        public static Image Combine(string file, string caption, Color background, Color foreground, Font font, Size size)
        {
            using (var source = FTM.Shared.ImageUtils.IsTap(file) ? GetImageFromTap(file) : GdiImageFromFile(file))
            {
                var result = (Bitmap)ResizeForSlideShow(null, size, background);
                using (var g = Graphics.FromImage(result))
                using (var brush = new SolidBrush(foreground))
                {
                    font = font ?? SystemFonts.DefaultFont;
                    var textSize = string.IsNullOrEmpty(caption) ? SizeF.Empty : g.MeasureString(caption, font, size.Width);
                    int captionHeight = (int)Math.Ceiling(textSize.Height);
                    var imageArea = new Rectangle(0, 0, size.Width, Math.Max(1, size.Height - captionHeight));
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(source, GetScaledRectangle(source, imageArea));
                    if (captionHeight > 0)
                    {
                        var format = new StringFormat { Alignment = StringAlignment.Center };
                        g.DrawString(caption, font, brush, new RectangleF(0, imageArea.Height, size.Width, captionHeight), format);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Draws a white page with a gray border, inset by size/8 and size*3/4 wide, with the
        /// upper-cased extension centered on it without its dot. Example: for size 32, the page
        /// starts at x 4, is 24 wide and 31 high, and the text uses a 6.4-point font.
        /// </summary>
        private static Bitmap DrawFileIcon(string extension, int size)
        {
            var bmp = new Bitmap(size, size);
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, size / 5f))
            {
                g.Clear(Color.Transparent);
                g.FillRectangle(Brushes.White, size / 8, 0, size * 3 / 4, size - 1);
                g.DrawRectangle(Pens.Gray, size / 8, 0, size * 3 / 4, size - 1);
                var text = (extension ?? string.Empty).TrimStart('.').ToUpperInvariant();
                var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                g.DrawString(text, font, Brushes.DimGray, new RectangleF(0, 0, size, size), format);
            }
            return bmp;
        }
    }

    public static class DragImageHelper
    {
        /// <summary>
        /// Width and height are raised to at least 1, so a zero or negative size still gives a
        /// valid bitmap, which is cleared to fully transparent.
        /// </summary>
        public static Bitmap CreateTransparentBitmap(int width, int height)
        {
            var bmp = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);
            }
            return bmp;
        }
    }
}
