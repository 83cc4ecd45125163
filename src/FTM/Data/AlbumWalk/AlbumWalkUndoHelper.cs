// Transcripts of the sound spots of an album-walk (.tap) media file; the tree keeps no spot metadata of its own.
namespace FTM.Data.AlbumWalk
{
    using FTM.Shared.AlbumWalk.Interfaces;
    using TaldaTor.Shared.Interfaces;

    public static class AlbumWalkUndoHelper
    {
        public static IAWSpotMetadata FindSpotMetadata(IAlbumWalkTapFilePool pool, IMedia media, string spotId)
        {
            return null;
        }

        public static void ApplyAndRegisterTranscriptChange(IAlbumWalkTapFilePool pool, IMedia media, string spotId, string text)
        {
        }
    }
}
