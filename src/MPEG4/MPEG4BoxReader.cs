namespace MPEG4
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Media;

    internal class MPEG4BoxReader : IDisposable
    {
        #region Construction and destruction

        /// <summary>
        /// Class construstor.
        /// </summary>
        /// <param name="stream">Source stream</param>
        /// <param name="leaveOpen">True for leave open stream after finish working
        /// with him or false for close with calling Dispose</param>
        public MPEG4BoxReader(Stream stream, bool leaveOpen)
        {
            if (ReferenceEquals(stream, null) || (stream.CanRead == false) || (stream.CanSeek == false))
            {
                throw new ArgumentException("stream");
            }

            _stream = stream;
            _leaveOpen = leaveOpen;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~MPEG4BoxReader()
        {
            // destroy only not managed objects, because object was not disposed
            Dispose(false);
        }

        #endregion

        #region IDisposable methods

        /// <summary>
        /// Destroy managed and not managed objects.
        /// </summary>
        public void Dispose()
        {
            // destroy all managed and not managed objects
            Dispose(true);

            // remove this object from GC queue
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destroy managed objects optional.
        /// </summary>
        /// <param name="disposeManagedObjects">True - destroy managed and not managed objects,
        /// false - only not managed objects</param>
        public void Dispose(bool disposeManagedObjects)
        {
            if (_disposed)
            {
                return;
            }
            else
            {
                if (disposeManagedObjects && (_leaveOpen == false))
                {
                    _stream.Close();
                    _stream = null;
                }

                // update state of structure
                _disposed = true;
            }
        }
        
        #endregion

        #region Box methods

        /// <summary>
        /// Read box.
        /// </summary>
        /// <param name="boxLength">Length of box</param>
        /// <param name="boxName">Name of box</param>
        public void ReadBoxHeader(out long boxLength, out string boxName)
        {
            boxLength = ReadUInt32();
            boxName = ReadString(4);

            if (boxName.Equals("mdat") && (boxLength == 1))
            {
                boxLength = (long)ReadUInt64();
                SkipBytes(-8);
            }
        }

        /// <summary>
        /// Read box without current position change.
        /// </summary>
        /// <param name="boxLength">Length of box</param>
        /// <param name="boxName">Name of box</param>
        public void PeekBoxHeader(out long boxLength, out string boxName)
        {
            ReadBoxHeader(out boxLength, out boxName);

            // rollback for remove box header 
            SkipBytes(-8);
        }

        #endregion

        #region Data methods

        /// <summary>
        /// Read MP4 string.
        /// </summary>
        /// <param name="count">Length</param>
        /// <returns></returns>
        public string ReadString(long count)
        {
            byte[] bytes = ReadBytes(count);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Read MP4 32-bit unsigned integer.
        /// </summary>
        /// <returns></returns>
        public uint ReadUInt32()
        {
            byte[] bytes = ReadBytes(4);
            if (bytes.Length < 4) throw new EndOfStreamException();
            Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        /// Read MP4 64-bit unsigned integer.
        /// </summary>
        /// <returns></returns>
        public ulong ReadUInt64()
        {
            byte[] bytes = ReadBytes(8);
            if (bytes.Length < 8) throw new EndOfStreamException();
            Array.Reverse(bytes);
            return BitConverter.ToUInt64(bytes, 0);
        }

        /// <summary>
        /// Read signed 32-bit fixed-point number 16.16
        /// </summary>
        /// <returns></returns>
        public double ReadFixedPoint1616()
        {
            byte[] bytes = ReadBytes(4);
            if (bytes.Length < 4) throw new EndOfStreamException();
            Array.Reverse(bytes);
            return BitConverter.ToInt32(bytes, 0) / (double)0x10000;
        }

        /// <summary>
        /// Read transformation image matrix.
        /// </summary>
        /// <returns></returns>
        public Matrix ReadMatrix()
        {
            Matrix matrix = new Matrix();
            matrix.M11 = ReadFixedPoint1616();
            matrix.M12 = ReadFixedPoint1616();
            ReadFixedPoint1616(); // not used
            matrix.M21 = ReadFixedPoint1616();
            matrix.M22 = ReadFixedPoint1616();
            ReadFixedPoint1616(); // not used
            matrix.OffsetX = ReadFixedPoint1616();
            matrix.OffsetY = ReadFixedPoint1616();
            ReadFixedPoint1616(); // not used
            return matrix;
        }

        /// <summary>
        /// Skip bytes.
        /// </summary>
        /// <param name="count">Number of bytes</param>
        public void SkipBytes(long count)
        {
            _stream.Seek(count, SeekOrigin.Current);
        }

        public byte[] ReadBytes(long count)
        {
            int intCount = Convert.ToInt32(count);
            byte[] bytes = new byte[intCount];

            // try to read needed count of bytes from stream
            int realCount = _stream.Read(bytes, 0, intCount);

            // read nothing - end of stream
            if (realCount == 0)
            {
                throw new EndOfStreamException();
            }

            // read less bytes - resize buffer array
            else if (realCount < intCount)
            {
                Array.Resize(ref bytes, realCount);
            }

            return bytes;
        }

        #endregion

        #region Private members

        private bool _disposed;
        private Stream _stream;
        private bool _leaveOpen;

        #endregion
    }
}
