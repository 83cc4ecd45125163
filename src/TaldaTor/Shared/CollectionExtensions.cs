/*
 * List helpers for appending many items, finding the first person whose formatted name matches,
 * and writing a WPF bitmap to a file. FindIndex formats each id's person with the given provider
 * and compares using ordinal rules.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace TaldaTor.Shared
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Whole-name mode needs exact equality; otherwise a prefix is enough, and a null name
        /// matches any person. Ids whose person is null are skipped, and -1 means no match. For
        /// example, "Smi" finds "Smith" only in prefix mode.
        /// </summary>
        public static int FindIndex(this IList<PersonID> ids, Func<PersonID, IPerson> getPerson, string name, IFormatProvider format, bool matchCase, bool wholeName)
        {
            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            for (int i = 0; i < ids.Count; i++)
            {
                var person = getPerson(ids[i]);
                var text = person == null ? null : string.Format(format, "{0}", person);
                if (text != null && (wholeName ? string.Equals(text, name, comparison) : text.StartsWith(name ?? string.Empty, comparison)))
                {
                    return i;
                }
            }
            return -1;
        }

        public static void Save(this BitmapSource image, string path)
        {
            // The encoder is chosen from the path, and File.Create overwrites any existing file.
            var encoder = FTM.Shared.Controls.ImageProcessing.ImageUtils.GetBitmapEncoder(path);
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = System.IO.File.Create(path))
            {
                encoder.Save(stream);
            }
        }
    }
}
