namespace MPEG4
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;

    /// <summary>
    /// Base MPEG-4 info class.
    /// </summary>
    public abstract class Mpeg4Info : IMPEG4Info
    {
        #region Protected members

        protected static readonly Dictionary<Boxes, string> _boxNames;

        protected const string TerminatorBox = "\x0\x0\x0\x0";

        protected enum Boxes
        {
            ftyp,
            free,
            skip,
            wide,
            pnot,
            moov,
            mdat,
            mvhd,
            trak,
            tkhd,
            mdia,
            hdlr,
            uuid
        }

        static Mpeg4Info()
        {
            _boxNames = new Dictionary<Boxes, string>();

            Array values = Enum.GetValues(typeof(Boxes));
            foreach (Boxes box in values)
            {
                string name = Enum.GetName(typeof(Boxes), box);
                _boxNames[box] = name;
            }
        }

        #endregion

        #region Public members

        /// <summary>
        /// Get duration of track or movie.
        /// </summary>
        public TimeSpan Duration { get; protected set; }

        /// <summary>
        /// Get transformation matrix (rotation, scale, translate) for movie and track.
        /// </summary>
        public Matrix TransformMatrix { get; protected set; }

        #endregion
    }
}
