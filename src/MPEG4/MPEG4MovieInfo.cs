/*
 * Reads an MPEG-4 stream box by box to collect the file-type brands, the movie duration and
 * matrix, and one MPEG4TrackInfo per trak box. The static ReadMovieInfo overloads wrap the stream
 * in an MPEG4BoxReader and pass it to the internal constructor. The constructor requires ftyp as
 * the first box, then walks the top-level boxes until the stream ends or a zero-length terminator
 * appears. Each parser peeks at a box, reads its header again itself, consumes exactly that box
 * and leaves the reader on the next sibling. The movie time scale found in mvhd is kept in a field
 * and passed to each track parsed after it.
 */
namespace MPEG4
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// MPEG-4 file info class.
    /// </summary>
    public class MPEG4MovieInfo : Mpeg4Info, IMPEG4MovieInfo
    {
        #region Public static methods
        /// <summary>
        /// Read information from MPEG-4 file.
        /// </summary>
        /// <param name="moviePath">Path to movie</param>
        /// <returns></returns>
        public static MPEG4MovieInfo ReadMovieInfo(string moviePath)
        {
            MPEG4MovieInfo result = null;

            using (FileStream fs = File.OpenRead(moviePath))
            {
                // Passing leaveOpen as false makes the reader close the file stream when it is
                // disposed, and the using block then disposes the same stream on exit.
                result = ReadMovieInfo(fs, false);
            }
            return result;
        }

        /// <summary>
        /// Read information from MPEG-4 stream.
        /// </summary>
        /// <param name="movieStream">Stream with movie</param>
        /// <param name="leaveOpen">Leave 'movieStream' open after reading (if "false" - close it, if true - leave him).</param>
        /// <returns></returns>
        public static MPEG4MovieInfo ReadMovieInfo(Stream movieStream, bool leaveOpen)
        {
            MPEG4MovieInfo result;

            // All parsing happens inside the constructor, so the reader can be disposed as soon as
            // the object is built, and any parse exception propagates after disposal.
            using (MPEG4BoxReader r = new MPEG4BoxReader(movieStream, leaveOpen))
            {
                result = new MPEG4MovieInfo(r);
            }

            return result;
        }
        #endregion

        #region IMPEG4Info

        public IEnumerable<IMPEG4TrackInfo> Tracks
        {
            get { return _tracks; }
        }
        #endregion

        #region Public members

        public string MajorBrand { get; private set; }
        public uint MinorVersion { get; private set; }
        public IEnumerable<string> CompartibleBrands { get; private set; }

        /// <summary>
        /// Returns null when no track's hdlr handler type was vide.
        /// </summary>
        public IMPEG4TrackInfo GetFirstVideoTrack()
        {
            return Tracks.FirstOrDefault(track => track.TrackType == MPEG4TrackType.Video);
        }
        #endregion

        #region Private members

        /// <summary>
        /// Time units per second taken from mvhd; it stays 0 until mvhd is parsed, so a track read
        /// before it gets no Duration.
        /// </summary>
        private uint _movieTimeScale;
        private const uint kMinHeaderBoxLen = 20;
        private List<MPEG4TrackInfo> _tracks = new List<MPEG4TrackInfo>();

        #endregion

        internal MPEG4MovieInfo(MPEG4BoxReader r)
        {
            // Throws ArgumentException if the first box is not ftyp; this call sits outside the
            // try, so running out of data while reading ftyp also reaches the caller.
            ParseFileType(r);

            try
            {
                // Each pass peeks, so the position stays at the box start and both ParseMoovBox
                // and SkipBytes can use the full box length; the loop ends on the terminator, on a
                // thrown ArgumentException, or on the EndOfStreamException from ReadBytes, which
                // the catch swallows.
                while (true)
                {
                    long boxLength;
                    string boxName;
                    r.PeekBoxHeader(out boxLength, out boxName);

                    if (_boxNames[Boxes.moov] == boxName)
                    {
                        ParseMoovBox(r);
                    }
                    else
                    {
                        // terminator is empty box
                        if ((boxLength == 0) && (TerminatorBox == boxName))
                        {
                            break;
                        }
                        // empty box that is not terminator, or box shorter than its header, means broken file
                        else if (boxLength < 8)
                        {
                            throw new ArgumentException("Broken file");
                        }
                        else
                        {
                            // The peek rewound to the box start, so skipping the full length lands
                            // on the next box; for example, a free box of length 16 moves the
                            // position by 16.
                            r.SkipBytes(boxLength);
                        }
                    }
                }
            }
            catch (EndOfStreamException)
            {
                // stop stream processing - we achive to end of stream
            }
        }

        /// <summary>
        /// Example: an ftyp of length 24 leaves 16 bytes after the header and 8 after the major
        /// brand and minor version, so count is 2 and two four-character compatible brands are
        /// read.
        /// </summary>
        private void ParseFileType(MPEG4BoxReader r)
        {
            long boxLength = 0;
            string boxName = string.Empty;

            r.ReadBoxHeader(out boxLength, out boxName);

            if (_boxNames[Boxes.ftyp] != boxName)
            {
                throw new ArgumentException();
            }

            boxLength -= 8;

            MajorBrand = r.ReadString(4);
            boxLength -= 4;

            MinorVersion = r.ReadUInt32();
            boxLength -= 4;

            // Integer division means only whole 4-byte entries are read as brands.
            long count = boxLength / 4;
            List<string> compatBrands = new List<string>();
            for (long i = 0; i < count; i++)
            {
                long n = boxLength >= 4 ? 4 : boxLength;
                string s = r.ReadString(n);
                compatBrands.Add(s);
                boxLength -= n;
            }

            CompartibleBrands = compatBrands;
        }

        /// <summary>
        /// Children of moov are handled in file order, and each one's full length is subtracted
        /// from the remaining moov size, while unknown children are skipped whole.
        /// </summary>
        private void ParseMoovBox(MPEG4BoxReader r)
        {
            long boxLength = 0;
            string boxName = string.Empty;
            r.ReadBoxHeader(out boxLength, out boxName);

            if (_boxNames[Boxes.moov] != boxName)
            {
                throw new ArgumentException();
            }

            boxLength -= 8;

            long sublength;

            while (boxLength > 0)
            {
                r.PeekBoxHeader(out sublength, out boxName);

                // Rejecting lengths under 8 guarantees each pass moves forward by at least a
                // header, so the loop cannot stall on a zero length.
                if (sublength < 8)
                {
                    throw new ArgumentException("Broken file");
                }

                if (_boxNames[Boxes.mvhd] == boxName)
                {
                    ParseMvhd(r);
                }
                else if (_boxNames[Boxes.trak] == boxName)
                {
                    // The current _movieTimeScale is passed in, so an mvhd that appears after this
                    // trak does not affect this track's duration.
                    MPEG4TrackInfo track = new MPEG4TrackInfo(r, _movieTimeScale);
                    _tracks.Add(track);
                }
                else
                {
                    r.SkipBytes(sublength);
                }
                boxLength -= sublength;
            }
        }

        private void ParseMvhd(MPEG4BoxReader r)
        {
            long boxLength = 0;
            string boxName = string.Empty;
            r.ReadBoxHeader(out boxLength, out boxName);
            
            if (_boxNames[Boxes.mvhd] != boxName)
            {
                throw new ArgumentException();
            }

            boxLength -= 8;

            uint versionAndFlags = r.ReadUInt32();
            boxLength -= 4;

            // The top byte of the version-and-flags word is the version: version 1 stores creation
            // and modification times as 64-bit values (16 bytes), version 0 as 32-bit values (8
            // bytes).
            bool isVersion1 = (versionAndFlags >> 24) == 1;
            long timesLength = isVersion1 ? 16 : 8;
            r.SkipBytes(timesLength);
            boxLength -= timesLength;

            _movieTimeScale = r.ReadUInt32();
            boxLength -= 4;
            
            ulong movieDuration = isVersion1 ? r.ReadUInt64() : r.ReadUInt32();
            boxLength -= isVersion1 ? 8 : 4;
            
            // Duration is counted in time-scale units; for example, a time scale of 600 and a
            // duration of 36000 give 60 seconds.
            double movieLength = (double)movieDuration / (double)_movieTimeScale;

            Duration = TimeSpan.FromSeconds(movieLength);

            // Skips the 16 bytes between the duration and the matrix.
            r.SkipBytes(16);
            boxLength -= 16;
            
            TransformMatrix = r.ReadMatrix();
            // The matrix is nine 16.16 values, 36 bytes in all.
            boxLength -= 36;

            // Whatever remains of the box after the matrix is skipped, so the reader ends on the
            // next sibling box.
            r.SkipBytes(boxLength);
        }
    }
}
