/*
 * Classifies paths by extension, ignoring case, and reads the linked people from a story file.
 * IsAlbum goes past the extension and opens the zip, returning true only if some file entry inside
 * ends in .tap. IsAlbum and GetAwalkLinkedPeople turn any exception into false or an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FTM.Shared.AlbumWalk;
using ICSharpCode.SharpZipLib.Zip;

namespace FTM.Shared
{
    public static class ImageUtils
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".jpe", ".bmp", ".gif", ".tif", ".tiff", ".png" };

        private static bool HasExtension(string path, params string[] extensions)
        {
            var ext = string.IsNullOrEmpty(path) ? null : Path.GetExtension(path);
            // GetExtension keeps the dot and the table holds lowercase entries, so "A.JPG" matches
            // ".jpg"; a path without an extension gives an empty string and false.
            return !string.IsNullOrEmpty(ext) && extensions.Contains(ext.ToLowerInvariant());
        }

        public static bool IsImage(this string path) => HasExtension(path, ImageExtensions);

        public static bool IsPdf(string path) => HasExtension(path, ".pdf");

        public static bool IsTap(this string path) => HasExtension(path, ".tap");

        public static bool IsAlbum(string path)
        {
            if (!HasExtension(path, ".zip") || !File.Exists(path))
            {
                return false;
            }
            try
            {
                using (var zip = new ZipFile(path))
                {
                    return zip.Cast<ZipEntry>().Any(e => e.IsFile && IsTap(e.Name));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static ICollection<(string syncId, long personId)> GetAwalkLinkedPeople(string tapPath)
        {
            try
            {
                // Each linked person becomes a (syncId, personId) tuple, collected into a list
                // before returning.
                return AWStory.Read(tapPath).LinkedPeople.Select(p => (p.SyncId, p.PersonId)).ToList();
            }
            catch (Exception)
            {
                return new List<(string, long)>();
            }
        }
    }
}
