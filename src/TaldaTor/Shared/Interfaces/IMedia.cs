// A media record of the family tree (photo, sound, video, document, story) and its file services.
namespace TaldaTor.Shared.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// A media record. Most of its data can be set directly on it, and IsValid and Backuper are
    /// read-only.
    /// </summary>
    public interface IMedia
    {
        MediaID ID { get; }
        MediaID PID { get; }
        /// <summary>
        /// Filename, FileHash and FileModifiedTime are separate settable values. Setting one does
        /// not, through this interface, update the others.
        /// </summary>
        string Filename { get; set; }
        string Caption { get; set; }
        string Description { get; set; }
        string Date { get; set; }
        IList<string> Categories { get; }
        Image Thumbnail { get; set; }
        DateTime FileModifiedTime { get; set; }
        string Type { get; set; }
        bool IsPrivate { get; set; }
        long? WatermarkId { get; set; }
        string FileHash { get; set; }
        bool IsValid { get; }
        IMediaBackuper Backuper { get; }
        void MediaFileContentChanged();
        void MediaItemUpdateCreationDateToNowUtc();
    }

    /// <summary>
    /// Paths for backing up the media file: a temporary path, whether a backup exists, and where it
    /// is.
    /// </summary>
    public interface IMediaBackuper
    {
        string GetTempFilePath();
        bool IsBackupExists();
        string GetBackupPath();
    }

    /// <summary>
    /// Controls file-hash work. Calculation can be postponed or turned off and on, and IsEqual
    /// takes a file path to check.
    /// </summary>
    public interface IMediaHashService
    {
        void UpdateFileHash();
        void Postpone();
        void DisableCalculation();
        void EnableCalculation();
        bool IsEqual(string path);
    }

    public interface IMediaServiceContainer
    {
        IMediaHashService GetHashService();
    }

    /// <summary>
    /// Position of an item in a user-ordered list.
    /// </summary>
    public interface IOrdered
    {
        int Order { get; set; }
    }

    /// <summary>
    /// Owner is typed as object, so a caller must test or cast it before use.
    /// </summary>
    public interface IOwned
    {
        object Owner { get; }
    }
}
