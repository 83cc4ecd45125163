/*
 * Tells whether a file path lies under a media directory by comparing full paths, ignoring case;
 * an empty or null argument gives false.
 */
using System;
using System.IO;

namespace Library.Extentions
{
    public static class MediaPathExtensions
    {
        public static bool IsMediaInMediaFolder(this string file, string mediaDirectory)
        {
            if (string.IsNullOrEmpty(file) || string.IsNullOrEmpty(mediaDirectory))
            {
                return false;
            }
            // The single trailing separator makes "/media" contain "/media/a.jpg" but not
            // "/mediaold/a.jpg".
            var dir = Path.GetFullPath(mediaDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(file).StartsWith(dir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
