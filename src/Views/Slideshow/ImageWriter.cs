/*
 * Writes bitmaps as frames of an uncompressed 24-bit AVI video through the Video for Windows
 * library. The constructor opens the file named by MovieOptions.Video, creates a video stream
 * sized by GetMovieSize, wraps it in a compressing stream and allocates a single frame buffer.
 * AddFrame copies each bitmap into that buffer bottom-up and appends it at the next frame
 * position. Dispose frees the buffer, releases both streams and the file, and ends the library
 * session. Calls must go in that order: construct, AddFrame any number of times, then Dispose.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace FTM.Media.Views.Slideshow
{
    /// <summary>
    /// Proxies methods calls from images to AVI.
    /// </summary>
    internal class ImageWriter : IDisposable
    {
        #region Constructor and Destructor

        /// <summary>
        /// Constructor of ImageWriter.
        /// </summary>
        /// <param name="options">Slideshow MovieOptions.</param>
        internal ImageWriter(MovieOptions options)
        {
            // The options must be stored before CreateStream runs, because it reads the movie size
            // and the output path from them.
            this.movieOptions = options;
            CreateStream();
        }

        /// <summary>
        /// Destructor of ImageWriter.
        /// </summary>
        ~ImageWriter()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        #endregion

        #region Own properties

        #region Settings

        /// <summary>
        /// Set once by the constructor; it supplies the frame size and the AVI path.
        /// </summary>
        private MovieOptions movieOptions;

        /// <summary>
        /// Slideshow MovieOptions.
        /// </summary>
        internal MovieOptions Options
        {
            get { return movieOptions; }
        }

        #endregion

        #endregion

        #region Handle the native code

        #region native code

        // constants and flags
        private const int DefaultQuality = -1;
        private const PixelFormat DefaultPixelFormat = PixelFormat.Format24bppRgb;
        /// <summary>
        /// Written into the bitmap header. The 3-bytes-per-pixel stride in CreateStream and the
        /// Format24bppRgb lock in AddFrame must agree with this value.
        /// </summary>
        private const int DefaultBitsPerPixel = 24;

        /// <summary>
        /// Four-character codes packed by mmioFOURCC. The handler code is used in both the stream
        /// header and the compression options, and the type code marks the stream as video.
        /// </summary>
        private static int DefaultCompression = mmioFOURCC("DIB ");
        private static int DefaultStreamType = mmioFOURCC("vids");

        /// <summary>
        /// Open flags passed to AVIFileOpen. Their values match the Windows OpenFile flags, so
        /// several are zero and they combine only by OR.
        /// </summary>
        [Flags]
        public enum OpenFileMode
        {
            Read = 0x00000000,
            Write = 0x00000001,
            ReadWrite = 0x00000002,
            ShareCompat = 0x00000000,
            ShareExclusive = 0x00000010,
            ShareDenyWrite = 0x00000020,
            ShareDenyRead = 0x00000030,
            ShareDenyNone = 0x00000040,
            Parse = 0x00000100,
            Delete = 0x00000200,
            Verify = 0x00000400,
            Cancel = 0x00000800,
            Create = 0x00001000,
            Prompt = 0x00002000,
            Exist = 0x00004000,
            Reopen = 0x00008000,
        }

        // structures
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BitmapHeaderInfo
        {
            /// <summary>
            /// Sequential layout with Pack=1 follows the native bitmap info header: 4+4+4+2+2+6×4 =
            /// 40 bytes. That is the value Marshal.SizeOf gives for size in CreateStream.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int size;
            [MarshalAs(UnmanagedType.I4)]
            public int width;
            [MarshalAs(UnmanagedType.I4)]
            public int height;
            [MarshalAs(UnmanagedType.I2)]
            public short planes;
            [MarshalAs(UnmanagedType.I2)]
            public short bitCount;
            [MarshalAs(UnmanagedType.I4)]
            public int compression;
            [MarshalAs(UnmanagedType.I4)]
            public int sizeImage;
            [MarshalAs(UnmanagedType.I4)]
            public int xPelsPerMeter;
            [MarshalAs(UnmanagedType.I4)]
            public int yPelsPerMeter;
            [MarshalAs(UnmanagedType.I4)]
            public int colorsUsed;
            [MarshalAs(UnmanagedType.I4)]
            public int colorsImportant;
        }

        /// <summary>
        /// Compression options for AVIMakeCompressedStream. Only handler and quality are set; every
        /// other field stays zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AVICompressOptions
        {
            [MarshalAs(UnmanagedType.I4)]
            public int type;
            [MarshalAs(UnmanagedType.I4)]
            public int handler;
            [MarshalAs(UnmanagedType.I4)]
            public int keyFrameEvery;
            [MarshalAs(UnmanagedType.I4)]
            public int quality;
            [MarshalAs(UnmanagedType.I4)]
            public int bytesPerSecond;
            [MarshalAs(UnmanagedType.I4)]
            public int flags;
            [MarshalAs(UnmanagedType.I4)]
            public int format;
            [MarshalAs(UnmanagedType.I4)]
            public int formatSize;
            [MarshalAs(UnmanagedType.I4)]
            public int parameters;
            [MarshalAs(UnmanagedType.I4)]
            public int parametersSize;
            [MarshalAs(UnmanagedType.I4)]
            public int interleaveEvery;
        }

        /// <summary>
        /// Frame rectangle embedded in the stream header; CreateStream leaves all four edges at
        /// zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FrameRect
        {
            [MarshalAs(UnmanagedType.I4)]
            public int left;
            [MarshalAs(UnmanagedType.I4)]
            public int top;
            [MarshalAs(UnmanagedType.I4)]
            public int right;
            [MarshalAs(UnmanagedType.I4)]
            public int bottom;
        }

        /// <summary>
        /// Stream header passed by reference to AVIFileCreateStream. The field order and the inline
        /// 64-character Unicode name must match the native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct AVIStreamHeaderInfo
        {
            [MarshalAs(UnmanagedType.I4)]
            public int type;
            [MarshalAs(UnmanagedType.I4)]
            public int handler;
            [MarshalAs(UnmanagedType.I4)]
            public int flags;
            [MarshalAs(UnmanagedType.I4)]
            public int ñapabilities;
            [MarshalAs(UnmanagedType.I2)]
            public short priority;
            [MarshalAs(UnmanagedType.I2)]
            public short language;
            [MarshalAs(UnmanagedType.I4)]
            public int scale;
            [MarshalAs(UnmanagedType.I4)]
            public int rate;
            [MarshalAs(UnmanagedType.I4)]
            public int start;
            [MarshalAs(UnmanagedType.I4)]
            public int length;
            [MarshalAs(UnmanagedType.I4)]
            public int initialFrames;
            [MarshalAs(UnmanagedType.I4)]
            public int suggestedBufferSize;
            [MarshalAs(UnmanagedType.I4)]
            public int quality;
            [MarshalAs(UnmanagedType.I4)]
            public int sampleSize;
            [MarshalAs(UnmanagedType.Struct)]
            public FrameRect rectFrame;
            [MarshalAs(UnmanagedType.I4)]
            public int editCount;
            [MarshalAs(UnmanagedType.I4)]
            public int formatChangeCount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string name;
        }

        // functions
        [DllImport("avifil32.dll")]
        private static extern void AVIFileInit();

        [DllImport("avifil32.dll")]
        private static extern void AVIFileExit();

        /// <summary>
        /// Returns zero on success; CreateStream treats any other result as a failure and throws.
        /// </summary>
        [DllImport("avifil32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        private static extern
        int AVIFileOpen(out IntPtr aviHandler, string fileName,
        OpenFileMode mode, IntPtr handler);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIFileRelease(IntPtr aviHandler);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIFileGetStream(IntPtr aviHandler,
        out IntPtr streamHandler, int streamType, int streamNumner);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIFileCreateStream(IntPtr aviHandler,
        out IntPtr streamHandler, ref AVIStreamHeaderInfo streamInfo);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIStreamRelease(IntPtr streamHandler);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIStreamSetFormat(IntPtr streamHandler, int position,
        ref BitmapHeaderInfo format, int formatSize);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIStreamStart(IntPtr streamHandler);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIStreamLength(IntPtr streamHandler);

        [DllImport("avifil32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        private static extern
        int AVIStreamInfo(IntPtr streamHandler,
        ref AVIStreamHeaderInfo streamInfo, int infoSize);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        IntPtr AVIStreamGetFrameOpen(
        IntPtr streamHandler, ref BitmapHeaderInfo wantedFormat);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        IntPtr AVIStreamGetFrameOpen(
        IntPtr streamHandler, int wantedFormat);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIStreamGetFrameClose(IntPtr getFrameObject);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        IntPtr AVIStreamGetFrame(IntPtr getFrameObject, int position);

        /// <summary>
        /// Appends samples from start onward. AddFrame passes one sample, the whole buffer size and
        /// zero flags, and skips the written counts by passing null pointers.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIStreamWrite(IntPtr streamHandler, int start, int samples,
        IntPtr buffer, int bufferSize, int flags,
        IntPtr samplesWritten, IntPtr bytesWritten);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVISaveOptions(IntPtr window, int flags, int streams,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] streamInterfaces,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] options);

        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVISaveOptionsFree(int streams,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] options);

        /// <summary>
        /// Wraps sourceStream in a stream that compresses with the given options; frames written to
        /// the wrapper reach the source stream.
        /// </summary>
        [DllImport("avifil32.dll", PreserveSig = true)]
        private static extern
        int AVIMakeCompressedStream(out IntPtr compressedStream,
        IntPtr sourceStream, ref AVICompressOptions options, IntPtr clsidHandler);

        [DllImport("ntdll.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int memcpy(IntPtr destination, IntPtr source, int count);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetDiskFreeSpaceEx(string directory,
          out ulong bytesAvailable, out ulong totalBytes, out ulong freeBytes);

        #endregion

        #region Creator and destroyer

        /// <summary>
        /// Native handles owned by this instance. Zero means not created or already released, and
        /// Dispose relies on this to release each handle at most once.
        /// </summary>
        private IntPtr aviFile = IntPtr.Zero;
        private IntPtr videoStream = IntPtr.Zero;
        private IntPtr compressedStream = IntPtr.Zero;
        /// <summary>
        /// Holds one frame of lineStride × height bytes. It also serves as the open check in
        /// AddFrame, because CreateStream allocates it last and Dispose sets it back to zero.
        /// </summary>
        private IntPtr copyBuffer = IntPtr.Zero;
        private Size frameSize;
        /// <summary>
        /// Bytes per row in copyBuffer: width × 3, rounded up to a multiple of 4.
        /// </summary>
        private int lineStride;
        /// <summary>
        /// Index of the next frame to write; it advances by one with each successful AddFrame.
        /// </summary>
        private int currentPosition;
        /// <summary>
        /// True between the AVIFileInit call in CreateStream and the matching AVIFileExit in Dispose.
        /// </summary>
        private bool libraryInitialized;

        /// <summary>
        /// Create the stream.
        /// </summary>
        private void CreateStream()
        {
            // init library
            AVIFileInit();
            this.libraryInitialized = true;
            // retrieve the picture size
            this.frameSize = Options.GetMovieSize();
            this.currentPosition = 0;
            // align stride to 4 bytes
            this.lineStride = this.frameSize.Width * 3;
            // Example: a width of 1001 gives 3003 bytes; 3003 % 4 is 3, so 1 byte is added for a
            // stride of 3004. A width of 640 gives 1920, which is already aligned.
            if (this.lineStride % 4 != 0)
                this.lineStride += (4 - this.lineStride % 4);

            // create AVI file and the video stream
            int res = AVIFileOpen(out aviFile, Options.Video,
                OpenFileMode.Write | OpenFileMode.Delete |
                OpenFileMode.Create, IntPtr.Zero);
            // Write with Create opens the file for writing and creates it, truncating any existing
            // file at the same path.
            if (res != 0)
                throw new ApplicationException("Failed opening file");

            AVIStreamHeaderInfo videoHeader = new AVIStreamHeaderInfo();
            videoHeader.type = DefaultStreamType;
            videoHeader.handler = DefaultCompression;
            videoHeader.quality = DefaultQuality;
            // Scale and rate of 1 give one frame per second, so each AddFrame call adds one second
            // of video.
            videoHeader.scale = 1;
            videoHeader.rate = 1;
            // The size of one uncompressed frame: for 640×480 that is 1920 × 480 = 921600 bytes.
            videoHeader.suggestedBufferSize = this.lineStride * frameSize.Height;

            res = AVIFileCreateStream(aviFile, out this.videoStream, ref videoHeader);
            if (res != 0)
                throw new ApplicationException("Failed creating stream");

            // compress video stream - this is not required, but if no other
            // call to AVIMakeCompressedStream is performed, then Windows
            // creates a compressed stream automatically in AVIStreamSetFormat
            AVICompressOptions options = new AVICompressOptions();
            // Uses the same handler code as the stream header, so the wrapper stores frames as
            // plain 24-bit rows.
            options.handler = DefaultCompression;
            options.quality = DefaultQuality;
            res = AVIMakeCompressedStream(out compressedStream,
                videoStream, ref options, IntPtr.Zero);
            if (res != 0)
                throw new ApplicationException("Failed creating compressed stream");

            // describe compressed video stream
            BitmapHeaderInfo bitmapHeader = new BitmapHeaderInfo();
            bitmapHeader.size = Marshal.SizeOf(bitmapHeader.GetType());
            bitmapHeader.width = this.frameSize.Width;
            bitmapHeader.height = this.frameSize.Height;
            bitmapHeader.planes = 1;
            bitmapHeader.bitCount = DefaultBitsPerPixel;
            bitmapHeader.sizeImage = 0;
            // Zero compression means plain RGB rows, and with it sizeImage may be 0. A positive
            // height means rows are stored bottom-up, which is why AddFrame copies the bitmap
            // starting from its last row.
            bitmapHeader.compression = 0;

            // The format is set on the compressed wrapper, not the raw stream, because AddFrame
            // writes its frames to the wrapper.
            res = AVIStreamSetFormat(compressedStream, 0, ref bitmapHeader,
                Marshal.SizeOf(bitmapHeader.GetType()));
            if (res != 0)
                throw new ApplicationException("Failed creating compressed stream");

            // allocate copy buffer
            this.copyBuffer = Marshal.AllocHGlobal(
                this.lineStride * this.frameSize.Height);
            if (this.copyBuffer == IntPtr.Zero)
                throw new ApplicationException("Insufficient memory");
        }

        /// <summary>
        /// Packs four characters into an int with the first character in the lowest byte, cutting
        /// each char to its low byte. The string needs at least four characters or the indexing
        /// throws.
        /// </summary>
        private static int mmioFOURCC(string value)
        {
            return (
                ((byte)(value)[0]) |
                ((byte)(value)[1] << 8) |
                ((byte)(value)[2] << 16) |
                ((byte)(value)[3] << 24));
        }

        // following function created the reverse of the previous one
        private static string decode_mmioFOURCC(int code)
        {
            // Unpacks the lowest byte first, reversing mmioFOURCC. Any byte that is not a letter
            // or digit shows as a space, so "DIB " comes back unchanged.
            char[] tmp = new char[4];
            for (int i = 0; i < 4; i++)
            {
                tmp[i] = (char)((byte)(code >> (i << 3)));
                if (!char.IsLetterOrDigit(tmp[i]))
                    tmp[i] = ' ';
            }
            return new string(tmp);
        }

        #endregion

        #region Destroying

        #region Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        #endregion

        /// <inheritdoc />
        /// <summary>
        /// Disposes the ImageWriter.
        /// </summary>
        public void Dispose()
        {
            // Releases everything now; SuppressFinalize then keeps the finalizer from running a
            // second release pass.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the ImageWriter.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // release unmanaged resources
            if (this.copyBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.copyBuffer);
                this.copyBuffer = IntPtr.Zero;
            }
            // Release goes from the buffer, to the compressed wrapper, to the raw stream it wraps,
            // to the file that owns the stream. Each handle is zeroed so a later call skips it.
            if (this.compressedStream != IntPtr.Zero)
            {
                AVIStreamRelease(this.compressedStream);
                this.compressedStream = IntPtr.Zero;
            }
            if (this.videoStream != IntPtr.Zero)
            {
                AVIStreamRelease(this.videoStream);
                this.videoStream = IntPtr.Zero;
            }
            if (this.aviFile != IntPtr.Zero)
            {
                AVIFileRelease(this.aviFile);
                this.aviFile = IntPtr.Zero;
            }

            // Balances the AVIFileInit call made in CreateStream.
            if (this.libraryInitialized)
            {
                AVIFileExit();
                this.libraryInitialized = false;
            }

        }

        #endregion

        /// <summary>
        /// Writes <paramref name="bitmap"/> to the video.
        /// </summary>
        /// <param name="bitmap">Image to write to video.</param>
        public void AddFrame(Bitmap bitmap)
        {
            // check that file was successfully opened
            if (this.copyBuffer == IntPtr.Zero)
                throw new ApplicationException("AVI file should be " +
                    "successfully opened before writing");

            // check image dimension
            if (bitmap.Width != this.frameSize.Width || bitmap.Height != this.frameSize.Height)
                throw new ApplicationException("Invalid image dimension");

            // lock bitmap bits
            Rectangle bitmapRect = new Rectangle(
                0, 0, frameSize.Width, frameSize.Height);
            // Locking with Format24bppRgb makes GDI+ hand back 3-byte pixels even when the bitmap
            // holds another format, matching the frame layout.
            BitmapData bitmapData = bitmap.LockBits(bitmapRect,
                ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            try
            {
                // get image stride
                int imageStride = bitmapData.Stride;

                // array indices
                long srcStart = bitmapData.Scan0.ToInt64() + (long)imageStride * (this.frameSize.Height - 1);
                long dst = this.copyBuffer.ToInt64();

                // Rows are copied in reverse order, with srcStart starting at the bitmap's last
                // row. For a height of 480, row 479 lands first in copyBuffer and row 0 last,
                // giving the bottom-up order the header describes.
                for (int y = 0; y < this.frameSize.Height; y++)
                {
                    // GDI+ also pads 24-bit rows to 4 bytes, so lineStride equals the locked
                    // stride for this width and each row fills its whole slot.
                    memcpy(new IntPtr(dst), new IntPtr(srcStart), this.lineStride);
                    dst += this.lineStride;
                    srcStart -= imageStride;
                }
            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }

            // Writes one frame at currentPosition. With the one-frame-per-second header, the tenth
            // call writes position 9, the frame at nine seconds.
            int res = AVIStreamWrite(compressedStream, this.currentPosition, 1,
                this.copyBuffer, lineStride * frameSize.Height, 0,
                IntPtr.Zero, IntPtr.Zero);
            if (res != 0)
                throw new ApplicationException("Failed adding frame");
            // Advances only after a successful write, so the next call reuses the position of a
            // failed frame.
            this.currentPosition++;
        }
        #endregion
    }
}
