/*
 * Information on one MPEG-4 track: its duration and its kind of track.
 */
namespace MPEG4
{
    public interface IMPEG4TrackInfo : IMPEG4Info
    {
        MPEG4TrackType TrackType { get; }
    }
}
