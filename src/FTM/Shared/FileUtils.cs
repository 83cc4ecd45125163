/*
 * Static file helpers built around a shared temp folder: copying, moving, deleting, comparing and
 * opening paths. TempDirectory creates its folder on every read, and both temp-name methods build
 * on it, probing until a name is free. Delete and FileCompare go through Exists, which treats a
 * null or empty path as missing.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace FTM.Shared
{
    public static class FileUtils
    {
        public static string TempDirectory
        {
            get
            {
                var dir = Path.Combine(Path.GetTempPath(), "FTM");
                // CreateDirectory leaves an existing folder alone, so every read returns a folder
                // that exists and recreates it if it was removed.
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static bool Exists(string path) => !string.IsNullOrEmpty(path) && File.Exists(path);

        public static void Copy(string source, string destination, bool overwrite)
        {
            // Creates the destination's folder chain first; GetFullPath resolves a relative
            // destination against the current directory.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination)));
            File.Copy(source, destination, overwrite);
        }

        public static void Move(string source, string destination)
        {
            // Moving a file onto its own path returns early; otherwise the delete below would
            // remove the only copy.
            if (string.Equals(Path.GetFullPath(source), Path.GetFullPath(destination), StringComparison.Ordinal))
            {
                return;
            }
            if (File.Exists(destination))
            {
                // An existing destination is removed first, because File.Move does not overwrite.
                File.Delete(destination);
            }
            File.Move(source, destination);
        }

        public static void Delete(string path)
        {
            if (Exists(path))
            {
                // Clearing the attributes first lets a read-only file be deleted.
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
        }

        public static bool FileCompare(string first, string second)
        {
            if (!Exists(first) || !Exists(second))
            {
                return false;
            }
            // Two paths that match ignoring case count as equal without reading either file.
            if (string.Equals(Path.GetFullPath(first), Path.GetFullPath(second), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            using (var a = File.OpenRead(first))
            using (var b = File.OpenRead(second))
            {
                if (a.Length != b.Length)
                {
                    return false;
                }
                var bufA = new byte[65536];
                var bufB = new byte[65536];
                int n;
                // Reads A in blocks of up to 64 KB and fills the same count from B, looping
                // because Read may return fewer bytes than asked. If B ends early, the files
                // differ.
                while ((n = a.Read(bufA, 0, bufA.Length)) > 0)
                {
                    int m = 0;
                    while (m < n)
                    {
                        int r = b.Read(bufB, m, n - m);
                        if (r <= 0)
                        {
                            return false;
                        }
                        m += r;
                    }
                    for (int i = 0; i < n; i++)
                    {
                        if (bufA[i] != bufB[i])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        public static FileInfo FilePathToFileUrl(string path) => string.IsNullOrEmpty(path) ? null : new FileInfo(path);

        public static void Open(string path, bool selectInFolder)
        {
            if (selectInFolder && Exists(path))
            {
                path = Path.GetDirectoryName(path);
            }
            // With selectInFolder and an existing file, the file's folder is opened instead; any
            // other path goes to the shell as given.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        public static string CreateNextTempFile(string prefix, string extension, ref int count)
        {
            extension = extension.StartsWith(".") ? extension : "." + extension;
            string path;
            do
            {
                // count is passed by ref and moves past every name tried. With prefix "img",
                // extension "png" and count 3 where img3.png exists, the result is img4.png and
                // count is left at 5.
                path = Path.Combine(TempDirectory, prefix + count++ + extension);
            }
            while (File.Exists(path));
            return path;
        }

        public static string GetNextTempDir(bool create)
        {
            string path;
            do
            {
                // Uses the first 8 hex digits of a new GUID and retries while a folder of that
                // name exists.
                path = Path.Combine(TempDirectory, Guid.NewGuid().ToString("N").Substring(0, 8));
            }
            while (Directory.Exists(path));
            if (create)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
