/*
 * Kinds of MPEG-4 track the track information can report.
 */
namespace MPEG4
{
    public enum MPEG4TrackType
    {
        Video,
        Audio,
        Custom
    }
}
