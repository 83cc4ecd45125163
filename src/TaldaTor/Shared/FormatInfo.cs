// Formatting options for text of the tree (citations, relationships) and plain text out of RTF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace TaldaTor.Shared
{
    /// <summary>
    /// Clone makes a shallow member-wise copy. A caller can change the options on the copy without
    /// altering the instance it came from.
    /// </summary>
    public class FormatInfo : ICloneable
    {
        public virtual object Clone() => MemberwiseClone();
    }

    public class RtfFormatInfo : FormatInfo
    {
        /// <summary>
        /// Each member is a separate bit, so options combine with | and None is the empty set.
        /// </summary>
        [Flags]
        public enum FormatOptions
        {
            None = 0,
            Superscript = 1,
            IncludeImages = 2,
            ReplaceCharacterByPictures = 4,
            AddRtfPrefixAndSuffix = 8
        }

        /// <summary>
        /// New instances start with Superscript and AddRtfPrefixAndSuffix, which is the value 9.
        /// </summary>
        public FormatOptions Options { get; set; } = FormatOptions.Superscript | FormatOptions.AddRtfPrefixAndSuffix;
    }

    public class CitationFormatInfo : RtfFormatInfo
    {
        /// <summary>
        /// One static instance shared by all callers. Any change to its Options is seen by everyone
        /// who reads Default.
        /// </summary>
        public static CitationFormatInfo Default { get; } = new CitationFormatInfo();
    }

    public class RelationshipFormatInfo : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// A null or empty nature reads as "spouse". Any other nature is lower-cased with invariant
        /// rules, so "Partner" gives "partner".
        /// </summary>
        public static string Format(string nature) => string.IsNullOrEmpty(nature) ? "spouse" : nature.ToLowerInvariant();

        public object GetFormat(Type formatType) => formatType == typeof(ICustomFormatter) ? this : null;

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // The format string is ignored. Only relationships get a sentence; any other argument
            // uses its own ToString, and null gives an empty string.
            if (!(arg is IRelationship rel))
            {
                return arg?.ToString() ?? string.Empty;
            }
            // Collects the non-empty names of Primary and then Secondary, skipping missing people.
            // With no names left, no sentence is written.
            var names = new[] { rel.Primary, rel.Secondary }.Where(p => p != null).Select(p => p.Name?.ToString()).Where(n => !string.IsNullOrEmpty(n)).ToList();
            if (names.Count == 0)
            {
                return string.Empty;
            }
            var marriage = rel.Facts?.GetPreferred(FactTypeID.Marriage);
            var text = new StringBuilder(names[0]);
            // With a single name the partner is left out. For example, if only Primary is named
            // "A" and the marriage is dated 3 May 1901, the result is "A married 3 May 1901."
            text.Append(names.Count > 1 ? " married " + names[1] : " married");
            // The date and the place each drop out when missing, so a relationship with no
            // marriage fact still gives "A married B."
            var date = FormatDate(marriage?.Date);
            if (!string.IsNullOrEmpty(date))
            {
                text.Append(" ").Append(date);
            }
            if (!string.IsNullOrEmpty(marriage?.Place?.Name))
            {
                text.Append(" in ").Append(marriage.Place.Name);
            }
            return text.Append(".").ToString();
        }

        public static string FormatDate(IDate date)
        {
            // A year of 0 or below counts as no date at all.
            if (date == null || date.Year <= 0)
            {
                return string.Empty;
            }
            // Month names come from the invariant culture, so they are English abbreviations
            // whatever the user's culture is. A month outside 1–12 drops both the month and the
            // day.
            var month = date.Month >= 1 && date.Month <= 12 ? CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(date.Month) : null;
            // Day 3, month 5 and year 1901 give "3 May 1901". Day 0 gives "May 1901", and month 0
            // gives "1901".
            return month == null ? date.Year.ToString() : date.Day > 0 ? $"{date.Day} {month} {date.Year}" : $"{month} {date.Year}";
        }
    }

    public class ChronologicalFactComparer : IComparer<IFact>
    {
        public int Compare(IFact x, IFact y)
        {
            // Facts compare by rank first. The date only decides between two facts of the same
            // rank.
            int result = Rank(x).CompareTo(Rank(y));
            if (result != 0 || x?.Date == null || y?.Date == null)
            {
                // Within a rank, an undated fact goes after a dated one. For example, x undated
                // and y dated gives 1 - 0 = 1, while two undated facts give 0.
                return result != 0 ? result : (x?.Date == null ? 1 : 0) - (y?.Date == null ? 1 : 0);
            }
            return x.Date.CompareTo(y.Date);
        }

        /// <summary>
        /// Birth is 0, Death 2 and Burial 3. Every other fact is 1, including a null fact or a fact
        /// with no type, so those sort between births and deaths.
        /// </summary>
        private static int Rank(IFact fact) => fact?.Type?.ID == FactTypeID.Birth ? 0 : fact?.Type?.ID == FactTypeID.Death ? 2 : fact?.Type?.ID == FactTypeID.Burial ? 3 : 1;
    }

    public static class RtfUtils
    {
        /// <summary>
        /// Groups whose text is not content. When one of these control words appears, the rest of
        /// its group is dropped, along with any groups nested in it.
        /// </summary>
        private static readonly string[] SkippedGroups = { "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "listtable", "listoverridetable" };

        public static string RtfToText(string rtf, bool singleLine = false)
        {
            // Input that does not begin with the {\rtf header, after leading whitespace, is
            // treated as plain text.
            if (string.IsNullOrEmpty(rtf) || !rtf.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal))
            {
                // In single-line mode each "\r" is removed and each "\n" becomes a space, so
                // "a\r\nb" gives "a b".
                return singleLine ? rtf?.Replace("\r", string.Empty).Replace("\n", " ") : rtf;
            }
            var text = new StringBuilder();
            // Each '{' saves the current skip state and the matching '}' restores it. A skip set
            // inside a group therefore ends with that group, and an unmatched '}' clears it.
            var skipDepth = new Stack<bool>();
            bool skip = false;
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    skipDepth.Push(skip);
                }
                else if (c == '}')
                {
                    skip = skipDepth.Count > 0 && skipDepth.Pop();
                }
                else if (c == '\\' && i + 1 < rtf.Length)
                {
                    char n = rtf[i + 1];
                    // An escaped backslash or brace is literal text and takes two characters.
                    if (n == '\\' || n == '{' || n == '}')
                    {
                        if (!skip) text.Append(n);
                        i++;
                    }
                    else if (n == '*')
                    {
                        // \* marks an ignorable group. Everything in it is skipped until its
                        // closing brace.
                        skip = true;
                        i++;
                    }
                    else if (n == '\'' && i + 3 < rtf.Length)
                    {
                        // \'hh holds two hex digits that are read as one byte in code page 1252.
                        // The backslash, quote and two digits are all consumed.
                        if (!skip) text.Append(Encoding.GetEncoding(1252).GetString(new[] { Convert.ToByte(rtf.Substring(i + 2, 2), 16) }));
                        i += 3;
                    }
                    else
                    {
                        // Reads the control word's letters, an optional signed number, then one
                        // space used as a delimiter. For example, "\fs24 x" gives word "fs" and
                        // param "24", and reading resumes at "x".
                        int j = i + 1;
                        while (j < rtf.Length && char.IsLetter(rtf[j])) j++;
                        var word = rtf.Substring(i + 1, j - i - 1);
                        int k = j;
                        if (k < rtf.Length && (rtf[k] == '-' || char.IsDigit(rtf[k]))) { k++; while (k < rtf.Length && char.IsDigit(rtf[k])) k++; }
                        var param = rtf.Substring(j, k - j);
                        if (k < rtf.Length && rtf[k] == ' ') k++;
                        // Unknown control words such as fs produce no text.
                        if (SkippedGroups.Contains(word)) skip = true;
                        else if (!skip && (word == "par" || word == "line")) text.Append(singleLine ? " " : Environment.NewLine);
                        else if (!skip && word == "tab") text.Append('\t');
                        else if (!skip && word == "u" && int.TryParse(param, out var code))
                        {
                            text.Append((char)(code < 0 ? code + 65536 : code));
                            if (k < rtf.Length && rtf[k] == '?') k++;
                        }
                        // The loop's i++ then moves to k, the first character after the control
                        // word.
                        i = k - 1;
                    }
                }
                else if (!skip && c != '\r' && c != '\n')
                {
                    text.Append(c);
                }
            }
            // Trims whitespace left over at both ends, such as a trailing \par.
            return text.ToString().Trim();
        }
    }
}
