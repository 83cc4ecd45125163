/*
 * Static helpers used across the program: cleaning, checking and numbering file names,
 * de-duplicating media, gathering immediate family, and small queries on people, citations and the
 * operating system. None of them keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace FTM.Shared
{
    public static class Utils
    {
        public static class InstrumentationTracer
        {
            /// <summary>
            /// Ignores every call; nothing is written.
            /// </summary>
            public static void TraceEvent(TraceEventType type, int id, string message, params object[] args)
            {
            }
        }

        public static string CleanFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            // Adding the Windows-reserved characters gives the same result whether or not the
            // platform list already contains them.
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();
            var sb = new StringBuilder(name.Length);
            foreach (var c in name)
            {
                // Each invalid character becomes one underscore, so the length is kept: "a:b?.txt"
                // becomes "a_b_.txt".
                sb.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
            }
            return sb.ToString();
        }

        public static bool IsFileNameValid(string name)
        {
            // A name is valid when cleaning changes nothing and it is not made only of dots and
            // spaces; "..", for example, fails.
            return !string.IsNullOrWhiteSpace(name) && CleanFileName(name) == name && name.Trim('.', ' ').Length > 0;
        }

        public static string FileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path ?? string.Empty);

        public static string FindNextAvailableFileName(string directory, string baseName, string extension)
        {
            // A missing leading dot is added, so "jpg" and ".jpg" both give ".jpg".
            extension = string.IsNullOrEmpty(extension) || extension.StartsWith(".") ? extension : "." + extension;
            var path = Path.Combine(directory, baseName + extension);
            // Numbering starts at 2: if "Photo.jpg" is taken, the next tries are "Photo (2).jpg",
            // then "Photo (3).jpg", until no file or folder has the path.
            for (int i = 2; File.Exists(path) || Directory.Exists(path); i++)
            {
                path = Path.Combine(directory, $"{baseName} ({i}){extension}");
            }
            return path;
        }

        public static List<IMedia> DeDuplicateMediaList(IEnumerable<IMedia> media)
        {
            var seen = new HashSet<int>();
            // Keeps the first item for each ID, in order, and drops nulls; IDs are compared after
            // the cast to int.
            return media.Where(m => m != null && seen.Add((int)m.ID)).ToList();
        }

        public static List<IPerson> GetImmediateFamily(IPerson person)
        {
            var family = new List<IPerson>();
            void Add(IPerson p)
            {
                // People are compared by ID, so a person reached twice appears once, at the first
                // position.
                if (p != null && !family.Any(f => f.ID == p.ID))
                {
                    family.Add(p);
                }
            }
            // The order is the person, then both partners of each parent relationship, then each
            // of the person's relationships with its partners and children.
            Add(person);
            foreach (var parents in person.GetParents() ?? Enumerable.Empty<IRelationship>())
            {
                Add(parents.Primary);
                Add(parents.Secondary);
            }
            foreach (var rel in person.GetRelationships(false) ?? Enumerable.Empty<IRelationship>())
            {
                Add(rel.Primary);
                Add(rel.Secondary);
                foreach (var child in rel.GetChildren(true) ?? new List<IChild>())
                {
                    Add(child.Person);
                }
            }
            return family;
        }

        public static bool IsMissingMedia(ICitation citation)
        {
            // Missing means the citation has a valid PID but no media attached.
            return citation != null && citation.PID.IsValid && (citation.Media == null || citation.Media.Count == 0);
        }

        public static bool BuildEstimatedBirthDeathDates(IPerson person, out IDate birth, out IDate death)
        {
            birth = person?.Birth?.Date;
            death = person?.Death?.Date;
            // Only the recorded birth and death dates are copied, and nothing is estimated; the
            // result is true when both dates exist.
            return birth != null && death != null;
        }

        public static IEnumerable<HistoricalFact> GetHistoricalFactListForPerson(IPerson person) => Enumerable.Empty<HistoricalFact>();

        public static string GetHelpFilePath() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "Help.chm");

        /// <summary>
        /// True on Windows NT with a major version of 6 or above.
        /// </summary>
        public static bool IsOSVistaOrNewer() => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;

        public static void Swap<T>(ref T left, ref T right)
        {
            T tmp = left;
            left = right;
            right = tmp;
        }
    }
}
