/*
 * Builds the description of one track from a trak box. The tkhd box supplies duration, transform
 * matrix and display size, and the hdlr box inside mdia supplies the handler code that sets
 * TrackType. The internal constructor consumes the whole trak box, parsing those children and
 * skipping the rest, so the moov loop in MPEG4MovieInfo resumes at the next sibling. The movie
 * time scale is passed in because tkhd durations are counted in it.
 */
namespace MPEG4
{
    using System;

    /// <summary>
    /// MPEG-4 track info class.
    /// </summary>
    public class MPEG4TrackInfo : Mpeg4Info, IMPEG4TrackInfo
    {
        #region IMPEG4TrackInfo

        public MPEG4TrackType TrackType
        {
            get
            {
                return _trackType;
            }
        }

        public string TrackTypeId
        {
            get
            {
                return _trackTypeId;
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
        }
        public double Height
        {
            get
            {
                return _height;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Stays at default(MPEG4TrackType), with _trackTypeId left null, when no hdlr box is
        /// found.
        /// </summary>
        private MPEG4TrackType _trackType;
        private string _trackTypeId;

        private double _width;
        private double _height;

        #endregion

        /// <summary>
        /// Children of trak are consumed in order, and each full child length is subtracted from
        /// the remaining size, so the reader moves past the trak one child at a time.
        /// </summary>
        internal MPEG4TrackInfo(MPEG4BoxReader r, uint movieTimeScale)
        {
            long boxLength = 0;
            string boxName = string.Empty;
            
            r.ReadBoxHeader(out boxLength, out boxName);

            if (_boxNames[Boxes.trak] != boxName)
            {
                throw new ArgumentException();
            }

            boxLength -= 8;

            long sublength;

            while (boxLength > 0)
            {
                r.PeekBoxHeader(out sublength, out boxName);

                // A length under 8 is rejected, so each pass moves forward by at least one header.
                if (sublength < 8)
                {
                    throw new ArgumentException("Broken file");
                }

                if (_boxNames[Boxes.tkhd] == boxName)
                {
                    ParseTkhd(r, movieTimeScale);
                }
                else if (_boxNames[Boxes.mdia] == boxName)
                {
                    ParseMdia(r);
                }
                else
                {
                    r.SkipBytes(sublength);
                }
                boxLength -= sublength;
            }
            
            if (boxLength > 0)
            {
                r.SkipBytes(boxLength);
            }
        }

        private void ParseTkhd(MPEG4BoxReader r, uint movieTimeScale)
        {
            long boxLength = 0;
            string boxName = string.Empty;
            r.ReadBoxHeader(out boxLength, out boxName);

            if (_boxNames[Boxes.tkhd] != boxName)
            {
                throw new ArgumentException();
            }

            boxLength -= 8;

            uint versionAndFlags = r.ReadUInt32();
            boxLength -= 4;

            // Version 1 stores 64-bit creation and modification times, which with the track ID and
            // a reserved field make 24 bytes before the duration; version 0 makes 16.
            bool isVersion1 = (versionAndFlags >> 24) == 1;
            long headerLength = isVersion1 ? 24 : 16;
            r.SkipBytes(headerLength);
            boxLength -= headerLength;
            
            ulong trackDuration = isVersion1 ? r.ReadUInt64() : r.ReadUInt32();
            boxLength -= isVersion1 ? 8 : 4;
            
            // With a zero time scale, for example when no mvhd came before this trak, Duration
            // stays at TimeSpan.Zero rather than being divided by zero.
            if (movieTimeScale > 0)
            {
                // For example, a duration of 9000 at a time scale of 1000 gives 9 seconds.
                double trackLength = (double)trackDuration / (double)movieTimeScale;
                Duration = TimeSpan.FromSeconds(trackLength);
            }

            r.SkipBytes(16);
            boxLength -= 16;

            TransformMatrix = r.ReadMatrix();
            boxLength -= 36;

            // Width and height are 16.16 fixed-point values, so the bytes 0x01E00000 give 480.0.
            _width = r.ReadFixedPoint1616();
            boxLength -= 4;

            _height = r.ReadFixedPoint1616();
            boxLength -= 4;

            // Any trailing bytes of tkhd are skipped, so the reader ends on the next box.
            r.SkipBytes(boxLength);
        }

        /// <summary>
        /// Only hdlr is parsed here; every other mdia child is skipped by its own length.
        /// </summary>
        private void ParseMdia(MPEG4BoxReader r)
        {
            long boxLength = 0;
            string boxName = string.Empty;
            r.ReadBoxHeader(out boxLength, out boxName);

            if (_boxNames[Boxes.mdia] != boxName)
            {
                throw new ArgumentException();
            }

            boxLength -= 8;

            long sublength;

            while (boxLength > 0)
            {
                r.PeekBoxHeader(out sublength, out boxName);

                if (sublength < 8)
                {
                    throw new ArgumentException("Broken file");
                }

                if (_boxNames[Boxes.hdlr] == boxName)
                {
                    ParseHdlr(r);
                }
                else
                {
                    r.SkipBytes(sublength);
                }
                boxLength -= sublength;
            }

            if (boxLength > 0)
            {
                r.SkipBytes(boxLength);
            }
        }

        private void ParseHdlr(MPEG4BoxReader r)
        {
            long boxLength = 0;
            string boxName = string.Empty;
            r.ReadBoxHeader(out boxLength, out boxName);

            if (_boxNames[Boxes.hdlr] != boxName)
            {
                throw new ArgumentException();
            }

            boxLength -= 8;

            // Skips the version-and-flags word and the four-byte field that precedes the handler
            // type.
            r.SkipBytes(8);
            boxLength -= 8;

            _trackTypeId = r.ReadString(4);
            boxLength -= 4;

            // Only the four-character codes vide and soun map to named types; any other handler
            // becomes Custom, while the raw code stays in TrackTypeId.
            switch(_trackTypeId)
            {
                case "vide": _trackType = MPEG4TrackType.Video; break;
                case "soun": _trackType = MPEG4TrackType.Audio; break;
                default: _trackType = MPEG4TrackType.Custom; break;
            }

            // The rest of the hdlr box, including the handler name, is skipped.
            r.SkipBytes(boxLength);
        }
    }
}
