// Decodes the frames of an image file and writes them back in the same format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace FTM.Shared.Controls.WPFControls
{
    /// <summary>
    /// Accepts only listed extensions, then decodes with WPF. CreateEncoder returns an encoder for
    /// the decoder's container format, so frames can be written back in the same format.
    /// </summary>
    public abstract class BitmapDecoderLite
    {
        /// <summary>
        /// Entries include the leading dot and are compared after lowercasing, so ".PNG" passes but
        /// "png" does not.
        /// </summary>
        private static readonly string[] Supported = { ".jpg", ".jpeg", ".jpe", ".png", ".bmp", ".gif", ".tif", ".tiff", ".ico", ".wdp", ".jxr" };

        public IList<BitmapSource> Frames { get; protected set; } = new List<BitmapSource>();

        /// <summary>
        /// Returns null for an unsupported extension, or when decoding fails or yields no frames.
        /// OnLoad caching means the frames do not need the stream afterwards.
        /// </summary>
        public static BitmapDecoderLite Create(Stream stream, string extension)
        {
            if (!Supported.Contains((extension ?? string.Empty).ToLowerInvariant()))
                return null;
            var decoder = new NativeBitmapDecoderLite();
            return decoder.TryReadFrom(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad) ? decoder : null;
        }

        public abstract BitmapEncoderLite CreateEncoder();
    }

    public class NativeBitmapDecoderLite : BitmapDecoderLite
    {
        private BitmapDecoder _decoder;

        /// <summary>
        /// Any exception clears the decoder and returns false, and CreateEncoder then returns null.
        /// </summary>
        public bool TryReadFrom(Stream stream, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
        {
            try
            {
                _decoder = BitmapDecoder.Create(stream, createOptions, cacheOption);
                Frames = _decoder.Frames.Cast<BitmapSource>().ToList();
                return Frames.Count > 0;
            }
            catch (Exception)
            {
                _decoder = null;
                return false;
            }
        }

        /// <summary>
        /// Returns null until TryReadFrom has succeeded; otherwise it creates a fresh WPF encoder
        /// for the same container format as the decoded file.
        /// </summary>
        public override BitmapEncoderLite CreateEncoder()
        {
            return _decoder == null ? null : new BitmapEncoderLite(BitmapEncoder.Create(_decoder.CodecInfo.ContainerFormat));
        }
    }

    public class BitmapFrameLite
    {
        public BitmapFrameLite(BitmapDecoderLite decoder, BitmapSource source)
        {
            Decoder = decoder;
            Source = source;
        }

        public BitmapDecoderLite Decoder { get; }

        public BitmapSource Source { get; }
    }

    public class BitmapEncoderLite
    {
        private readonly BitmapEncoder _encoder;

        public BitmapEncoderLite(BitmapEncoder encoder)
        {
            _encoder = encoder;
        }

        /// <summary>
        /// Callers fill this list before calling Save.
        /// </summary>
        public IList<BitmapFrameLite> Frames { get; } = new List<BitmapFrameLite>();

        public void Save(Stream stream)
        {
            // Each frame's Source is wrapped in a BitmapFrame and appended in list order to the
            // underlying encoder, which then writes everything to the stream.
            foreach (var frame in Frames)
                _encoder.Frames.Add(BitmapFrame.Create(frame.Source));
            _encoder.Save(stream);
        }
    }
}
