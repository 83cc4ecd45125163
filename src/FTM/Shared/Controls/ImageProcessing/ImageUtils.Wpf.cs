/*
 * WPF-side half of ImageUtils: it picks an encoder from a file extension, decodes the first frame
 * of an image stream, reads an image's orientation tag and turns a bitmap to match.
 * TryGetOrientationTag and RevertBitmapTransform work as a pair. The first maps the tag value it
 * reads to a System.Drawing RotateFlipType. The second turns that RotateFlipType into WPF rotate
 * and scale transforms and returns a frozen TransformedBitmap.
 */
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FTM.Shared.Controls.ImageProcessing
{
    public static partial class ImageUtils
    {
        /// <summary>
        /// The extension is compared in lower case, so "photo.TIF" gives ".tif" and a TIFF encoder.
        /// A null path, a missing extension or any extension not listed, such as ".webp", falls
        /// through to the JPEG encoder.
        /// </summary>
        public static BitmapEncoder GetBitmapEncoder(string path)
        {
            switch (Path.GetExtension(path ?? string.Empty).ToLowerInvariant())
            {
                case ".png": return new PngBitmapEncoder();
                case ".bmp": return new BmpBitmapEncoder();
                case ".gif": return new GifBitmapEncoder();
                case ".tif":
                case ".tiff": return new TiffBitmapEncoder();
                default: return new JpegBitmapEncoder();
            }
        }

        /// <summary>
        /// BitmapCacheOption.OnLoad decodes the pixels while the decoder is created, so the frame
        /// no longer needs the stream after return. Freeze makes the frame immutable so it can be
        /// used from other threads. Only the first frame is returned.
        /// </summary>
        public static BitmapSource ImageFromStream(MemoryStream stream, string extension)
        {
            var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            var frame = decoder.Frames[0];
            frame.Freeze();
            return frame;
        }

        /// <summary>
        /// Returns true whenever a ushort value is found at that query, even for values outside 2
        /// to 8, such as 1, which leave orientation at RotateNoneFlipNone. Returns false when the
        /// image is not a BitmapFrame, has no BitmapMetadata, or has no ushort at the query. It
        /// also returns false when reading the metadata throws.
        /// </summary>
        public static bool TryGetOrientationTag(BitmapSource image, out RotateFlipType orientation)
        {
            orientation = RotateFlipType.RotateNoneFlipNone;
            try
            {
                if ((image as BitmapFrame)?.Metadata is BitmapMetadata meta && meta.GetQuery("/app1/ifd/{ushort=274}") is ushort tag)
                {
                    switch (tag)
                    {
                        case 2: orientation = RotateFlipType.RotateNoneFlipX; break;
                        case 3: orientation = RotateFlipType.Rotate180FlipNone; break;
                        case 4: orientation = RotateFlipType.RotateNoneFlipY; break;
                        case 5: orientation = RotateFlipType.Rotate90FlipX; break;
                        case 6: orientation = RotateFlipType.Rotate90FlipNone; break;
                        case 7: orientation = RotateFlipType.Rotate270FlipX; break;
                        case 8: orientation = RotateFlipType.Rotate270FlipNone; break;
                    }
                    return true;
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Any orientation not listed, including RotateNoneFlipNone, leaves the group empty and
        /// yields an unturned copy. Children of a TransformGroup apply in order, so Rotate90FlipX
        /// rotates by 90 degrees first and then mirrors on X.
        /// </summary>
        public static BitmapSource RevertBitmapTransform(BitmapSource image, RotateFlipType orientation)
        {
            var group = new TransformGroup();
            switch (orientation)
            {
                case RotateFlipType.RotateNoneFlipX: group.Children.Add(new ScaleTransform(-1, 1)); break;
                case RotateFlipType.Rotate180FlipNone: group.Children.Add(new RotateTransform(180)); break;
                case RotateFlipType.RotateNoneFlipY: group.Children.Add(new ScaleTransform(1, -1)); break;
                case RotateFlipType.Rotate90FlipX: group.Children.Add(new RotateTransform(90)); group.Children.Add(new ScaleTransform(-1, 1)); break;
                case RotateFlipType.Rotate90FlipNone: group.Children.Add(new RotateTransform(90)); break;
                case RotateFlipType.Rotate270FlipX: group.Children.Add(new RotateTransform(270)); group.Children.Add(new ScaleTransform(-1, 1)); break;
                case RotateFlipType.Rotate270FlipNone: group.Children.Add(new RotateTransform(270)); break;
            }
            var result = new TransformedBitmap(image, group);
            result.Freeze();
            return result;
        }
    }
}
