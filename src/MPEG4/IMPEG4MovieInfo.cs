/*
 * MPEG-4 movie information: the inherited duration plus the movie's tracks.
 */
namespace MPEG4
{
    using System.Collections.Generic;

    public interface IMPEG4MovieInfo : IMPEG4Info
    {
        IEnumerable<IMPEG4TrackInfo> Tracks { get; }
    }
}
