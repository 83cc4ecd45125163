// Where the originals of edited media files are kept.
namespace FTM.Shared
{
    using System;
    using System.IO;

    public static class MediaBackuper
    {
        public static string BackupDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FamilyTree", "MediaBackup");
    }
}
