// Transcripts of the sound spots of an album-walk (.tap) media file, kept in the file's story; the tree keeps no spot metadata of its own.
namespace FTM.Data.AlbumWalk
{
    using System.Linq;
    using FTM.Data.Commands.CommandCreators;
    using FTM.Data.Commands.Media;
    using FTM.Shared.AlbumWalk.Interfaces;
    using FTM.Shared.Commands;
    using TaldaTor.Shared.Interfaces;

    public static class AlbumWalkUndoHelper
    {
        /// <summary>
        /// The null-conditional chain returns null if the pool is null, if the pool's entry for the
        /// media is null, or if no spot of type IAWSpotMetadata has an Id equal to spotId (ordinal
        /// string comparison).
        /// </summary>
        public static IAWSpotMetadata FindSpotMetadata(IAlbumWalkTapFilePool pool, IMedia media, string spotId)
        {
            return pool?[media]?.Story.Spots.OfType<IAWSpotMetadata>().FirstOrDefault(s => s.Id == spotId);
        }

        /// <summary>
        /// If the spot cannot be found, the method returns without recording any command. Otherwise
        /// it applies the new text first and then adds the change to an edit-media boundary, so
        /// undoing that boundary restores the earlier transcript.
        /// </summary>
        public static void ApplyAndRegisterTranscriptChange(IAlbumWalkTapFilePool pool, IMedia media, string spotId, string text)
        {
            if (FindSpotMetadata(pool, media, spotId) == null)
            {
                return;
            }

            var change = new CommandEditTranscript(pool, media, spotId, text);
            using (var command = MediaCommandCreator.Create<CommandEditMedia>(media))
            {
                change.Execute();
                command.Add(change);
            }
        }

        /// <summary>
        /// _previous is filled by Execute with the text that was replaced, and Unexecute writes
        /// that text back.
        /// </summary>
        private class CommandEditTranscript : FTMCommand
        {
            private readonly IAlbumWalkTapFilePool _pool;
            private readonly IMedia _media;
            private readonly string _spotId;
            private readonly string _text;
            private string _previous;

            public CommandEditTranscript(IAlbumWalkTapFilePool pool, IMedia media, string spotId, string text)
            {
                _pool = pool;
                _media = media;
                _spotId = spotId;
                _text = text;
            }

            public override void Execute() => _previous = SetText(_text);

            public override void Unexecute() => SetText(_previous);

            /// <summary>
            /// The spot is looked up again on every call, and the tap file is saved after each
            /// write. The spot must still exist when this runs. The return value is the replaced
            /// text, which Execute keeps for undo.
            /// </summary>
            private string SetText(string text)
            {
                var spot = FindSpotMetadata(_pool, _media, _spotId);
                var previous = spot.CitationText;
                spot.CitationText = text;
                _pool[_media].Save();
                return previous;
            }
        }
    }
}
