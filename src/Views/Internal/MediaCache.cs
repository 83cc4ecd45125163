/*
 * Keeps one thumbnail bitmap per media object for the list views, in a static dictionary shared by
 * the whole process. LoadImage fills the cache lazily through ReadImage. ReadImage builds a
 * thumbnail when the media has none, stores it back on the media and scales it into a 192-pixel
 * square; media with no picture get an icon or a placeholder from CreateDefault. UpdateMedia
 * re-reads the bitmap for every cached entry with the same ID. ClearCache disposes every cached
 * bitmap, so bitmaps handed out earlier must not be used after it.
 */
namespace FTM.Media.Views.Internal {
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;

    using FTM.Shared;
    using FTM.Shared.Controls.ImageProcessing;
    using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;

    using TaldaTor.Shared.Interfaces;

    internal class MediaCache {
        /// <summary>
        /// Pixel edge lengths for the MediaSize values; cached bitmaps are always built at
        /// ExtraLargeImageSize, whatever size is displayed.
        /// </summary>
        internal const int IconImageSize = 64;
        internal const int SmallImageSize = 96;
        internal const int MediumImageSize = 128;
        internal const int LargeImageSize = 160;
        internal const int ExtraLargeImageSize = 192;

        /// <summary>
        /// Keyed by media object rather than ID, so several entries can share one ID; UpdateMedia
        /// handles this by matching on ID.
        /// </summary>
        private static Dictionary<IMedia, Bitmap> imageCache = new Dictionary<IMedia, Bitmap>();

        /// <summary>
        /// Font and text for the missing-file caption drawn in CreateDefault; both have to be set
        /// before a placeholder with that caption is drawn.
        /// </summary>
        internal static Font MissingFont { get; set; }
        internal static string MissingText { get; set; }

        internal static int GetMediaSize(MediaSize size) {
            // Unlisted values, including Medium, map to MediumImageSize, which is 128.
            switch (size) {
                case MediaSize.Icon:
                    return MediaCache.IconImageSize;
                case MediaSize.Small:
                    return MediaCache.SmallImageSize;
                case MediaSize.Large:
                    return MediaCache.LargeImageSize;
                case MediaSize.ExtraLarge:
                    return MediaCache.ExtraLargeImageSize;
                default:
                    return MediaCache.MediumImageSize;
            }
        }

        internal static Bitmap LoadImage(IMedia media) {
            // Preload default image if no id given
            if (media == null || (media.Thumbnail == null && !File.Exists(media.Filename))) {
                return Shared.GlobalResources.media_missing;
            }

            // The first request for a media object reads and caches its bitmap; later requests
            // return the same bitmap instance.
            if (!imageCache.ContainsKey(media)) {
                imageCache.Add(media, ReadImage(media));
            }

            return imageCache[media];
        }

        internal static void ClearCache() {
            // Every cached bitmap is disposed before the dictionary is emptied, so bitmaps
            // returned earlier by LoadImage become unusable.
            foreach (var image in imageCache.Values) {
                image.Dispose();
            }
            imageCache.Clear();
        }

        internal static void UpdateMedia(IMedia media) {
            // Remove any images with this ID
            var toRemove = new List<IMedia>();
            foreach (var item in imageCache.Keys) {
                // Matches on ID because the cache can hold several objects for the same item.
                if (item.ID == media.ID) {
                    toRemove.Add(item);
                }
            }
            foreach (var item in toRemove) {
                // Each matching key gets its own freshly read bitmap, built from the media passed
                // in.
                imageCache[item] = ReadImage(media);
                // Can't remove the key as multiple media objects can have the same ID
            }
            // When nothing matched, the media is added as a new entry, so calling this for an item
            // that was never cached also caches it.
            if (toRemove.Count == 0) {
                imageCache.Add(media, ReadImage(media));
            }
        }

        private static Bitmap ReadImage(IMedia media) {
            Image image = null;

            // We don't have a cached Thumbnail, create one.
            if (media.Thumbnail == null) {
                // Side effect: the created thumbnail is stored on the media object, so later reads
                // and any other code holding that object reuse it.
                media.Thumbnail = ImageUtils.CreateThumbnail(media.Filename);
            }

            // Image loaded
            if (media.Thumbnail != null) {
                // Resized to 192 x 192 with Color.White passed as the background.
                var size = new Size(MediaCache.ExtraLargeImageSize, MediaCache.ExtraLargeImageSize);
                image = ImageUtils.Resize(media.Thumbnail, size, Color.White);
            } 
            // No image was read. No thumbnail exists.
            else {
                image = CreateDefault(media);
            }
            return (Bitmap)image;
        }

        private static Bitmap CreateDefault(IMedia media) {
            // Missing media, create image for missing picture
            var originalImage = media.Thumbnail;
            // With no thumbnail, or when the file is present, ImageUtils.GetMediaIcon supplies the
            // image instead of a drawn placeholder.
            if (originalImage == null || FileUtils.Exists(media.Filename)) {
                return (Bitmap)ImageUtils.GetMediaIcon(media, false);
            }

            var imageBounds = new Rectangle(0, 0, MediaCache.ExtraLargeImageSize, MediaCache.ExtraLargeImageSize);
            // Fits the thumbnail's proportions into the 192-pixel square.
            var destBounds = ImageUtils.GetScaledRectangle(originalImage, imageBounds);

            var image = new Bitmap(imageBounds.Width, imageBounds.Height, PixelFormat.Format32bppArgb);
            // Caption anchor: the horizontal centre of the drawn picture, 10 pixels below its
            // bottom edge. For example, a picture drawn at (0, 24) with size 192 x 144 gives the
            // point (96, 178), which is used with centred alignment.
            var point = destBounds.Location;
            point.X += destBounds.Width / 2;
            point.Y += destBounds.Height + 10;
            using (var imgAttributes = new ImageAttributes()) {
                // TileFlipXY keeps the edge pixels from blending with the empty area outside the
                // source during high-quality scaling.
                imgAttributes.SetWrapMode(WrapMode.TileFlipXY);
                using (var graphics = Graphics.FromImage(image)) {
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    graphics.Clear(SystemColors.Window);
                    graphics.DrawImage(originalImage, destBounds, 0, 0, originalImage.Width, originalImage.Height, GraphicsUnit.Pixel, imgAttributes);

                    // The red caption is drawn only when the file name is empty or the file no
                    // longer exists.
                    if (string.IsNullOrEmpty(media.Filename) || !File.Exists(media.Filename)) {
                        using (var format = new StringFormat(StringFormat.GenericDefault)) {
                            format.Alignment = StringAlignment.Center;

                            // Draw text
                            graphics.DrawString(MediaCache.MissingText, MediaCache.MissingFont, Brushes.Red, point, format);
                        }
                    }

                    graphics.Flush();
                }
            }

            return image;
        }
    }
}
