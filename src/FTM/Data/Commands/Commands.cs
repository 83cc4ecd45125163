// The edit scopes the module opens around changes to media and people, and the file-level media commands.
namespace FTM.Data.Commands.CommandCreators
{
    using System.Collections.Generic;
    using FTM.Shared.Commands;
    using TaldaTor.Shared.Interfaces;

    /// <summary>
    /// Every overload ends in Create&lt;T&gt;(), so each one returns a new, already begun boundary
    /// of type T, whatever media or container is passed.
    /// </summary>
    public static class MediaCommandCreator
    {
        public static T Create<T>()
            where T : CommandBoundary, new() => Begin(new T());

        public static T Create<T>(IList<IMedia> media)
            where T : CommandBoundary, new() => Create<T>();

        public static T Create<T>(IMedia[] media)
            where T : CommandBoundary, new() => Create<T>();

        public static T Create<T>(IMedia media)
            where T : CommandBoundary, new() => Create<T>();

        public static T Create<T>(IList<IMedia> media, IMediaContainer container)
            where T : CommandBoundary, new() => Create<T>();

        public static T Create<T>(IList<IMedia> media, int containerCount)
            where T : CommandBoundary, new() => Create<T>();

        public static T Create<T>(IList<IMedia> media, IMediaContainer container, bool notify)
            where T : CommandBoundary, new() => Create<T>();

        public static T Create<T>(IList<IMedia> media, IMediaContainer container, bool notify, bool refresh)
            where T : CommandBoundary, new() => Create<T>();

        /// <summary>
        /// Calling Begin before returning means callers receive an open scope; the call sites in
        /// this module wrap it in using.
        /// </summary>
        internal static T Begin<T>(T boundary)
            where T : CommandBoundary
        {
            boundary.Begin();
            return boundary;
        }
    }

    /// <summary>
    /// This goes through the same Begin path as the media creators, so the text and ID arguments do
    /// not change the boundary produced.
    /// </summary>
    public static class PersonCommandCreator
    {
        public static T Create<T>(string personText, PersonID id)
            where T : CommandBoundary, new() => MediaCommandCreator.Begin(new T());
    }
}

namespace FTM.Data.Commands.Media
{
    using System.Collections.Generic;
    using System.IO;
    using FTM.Shared.Commands;
    using TaldaTor.Shared.Interfaces;

    public class CommandAddMedia : CommandBoundary
    {
        public void UpdateCommand(IList<IMedia> media)
        {
        }

        /// <summary>
        /// Delegates to the base boundary's Cancel.
        /// </summary>
        public void CancelCommand() => Cancel();
    }

    public class CommandLinkMedia : CommandBoundary
    {
    }

    public class CommandUnlinkMedia : CommandBoundary
    {
    }

    public class CommandDeleteMedia : CommandBoundary
    {
    }

    public class CommandRenameMedia : CommandBoundary
    {
    }

    public class CommandRelinkMedia : CommandBoundary
    {
    }

    public class CommandEditMedia : CommandBoundary
    {
    }

    /// <summary>
    /// The file is replaced in place: the record keeps its file name, and only the content changes.
    /// </summary>
    public class CommandReplaceMedia : FTMCommand
    {
        private readonly string _newFile;
        private readonly IMedia _media;
        private string _previous;

        public CommandReplaceMedia(string newFile, IMedia media)
        {
            _newFile = newFile;
            _media = media;
        }

        public override void Execute()
        {
            // The backup is made only when none exists yet, so repeated replacements keep the
            // earliest content as the backup.
            var backup = _media.Backuper.GetBackupPath();
            if (!File.Exists(backup))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(backup));
                File.Copy(_media.Filename, backup);
            }

            // GetTempFileName creates an empty file and returns its path. The current content is
            // then copied over that file so that Unexecute can restore it.
            _previous = Path.GetTempFileName();
            File.Copy(_media.Filename, _previous, true);
            File.Copy(_newFile, _media.Filename, true);
            _media.MediaFileContentChanged();
        }

        /// <summary>
        /// Does nothing when Execute has not stored a temp copy, or when that copy has been
        /// removed.
        /// </summary>
        public override void Unexecute()
        {
            if (_previous != null && File.Exists(_previous))
            {
                File.Copy(_previous, _media.Filename, true);
                _media.MediaFileContentChanged();
            }
        }
    }

    /// <summary>
    /// Execute acts only when a backup exists. It saves the current content to a temp file, copies
    /// the backup over the media file, and deletes the backup.
    /// </summary>
    public class CommandRevertMedia : FTMCommand
    {
        private readonly IMedia _media;
        private string _previous;

        public CommandRevertMedia(IMedia media)
        {
            _media = media;
        }

        public override void Execute()
        {
            var backup = _media.Backuper.GetBackupPath();
            if (File.Exists(backup))
            {
                _previous = Path.GetTempFileName();
                File.Copy(_media.Filename, _previous, true);
                File.Copy(backup, _media.Filename, true);
                File.Delete(backup);
                _media.MediaFileContentChanged();
            }
        }

        public override void Unexecute()
        {
            if (_previous != null && File.Exists(_previous))
            {
                // The backup is rewritten from the current file, which holds the reverted content,
                // before the temp copy overwrites that file. A later Execute therefore finds the
                // backup again.
                File.Copy(_media.Filename, _media.Backuper.GetBackupPath(), true);
                File.Copy(_previous, _media.Filename, true);
                _media.MediaFileContentChanged();
            }
        }
    }
}

namespace FTM.Data.Commands.TapMedia
{
    using System.IO;
    using FTM.Data.Commands.Media;
    using FTM.Shared.AlbumWalk.Interfaces;
    using FTM.Shared.Commands;
    using TaldaTor.Shared.Interfaces;

    /// <summary>
    /// Works on the image file of the media's tap pool entry. When there is no image, or the new
    /// background file is missing, Execute leaves _previous null and Unexecute does nothing.
    /// </summary>
    public class CommandReplaceTapBackgroundMedia : FTMCommand
    {
        private readonly IAlbumWalkTapFilePool _pool;
        private readonly IMedia _media;
        private readonly string _newBackground;
        private string _previous;

        public CommandReplaceTapBackgroundMedia(IAlbumWalkTapFilePool pool, IMedia media, string newBackground)
        {
            _pool = pool;
            _media = media;
            _newBackground = newBackground;
        }

        public override void Execute()
        {
            var image = _pool?[_media]?.ImageFilePath;
            if (!string.IsNullOrEmpty(image) && File.Exists(_newBackground))
            {
                _previous = Path.GetTempFileName();
                File.Copy(image, _previous, true);
                File.Copy(_newBackground, image, true);
                _media.MediaFileContentChanged();
            }
        }

        public override void Unexecute()
        {
            var image = _pool?[_media]?.ImageFilePath;
            if (_previous != null && !string.IsNullOrEmpty(image))
            {
                File.Copy(_previous, image, true);
                _media.MediaFileContentChanged();
            }
        }
    }

    /// <summary>
    /// Reuses the replace logic with the backup path as the new background. The backup file is
    /// therefore left in place, and nothing happens if it does not exist.
    /// </summary>
    public class CommandRevertTapBackgroundMedia : CommandReplaceTapBackgroundMedia
    {
        public CommandRevertTapBackgroundMedia(IAlbumWalkTapFilePool pool, IMedia media)
            : base(pool, media, media.Backuper.GetBackupPath())
        {
        }
    }

    public class CommandEditTapMediaBackground : CommandEditMedia
    {
    }

    public class CommandReplaceTapMediaBackground : CommandBoundary
    {
    }

    public class CommandRestoreTapMediaBackground : CommandBoundary
    {
    }
}

namespace FTM.Data.Commands.Person
{
    using FTM.Shared.Commands;

    public class CommandSetPhoto : CommandBoundary
    {
    }

    public class CommandEditPhoto : CommandSetPhoto
    {
    }
}
