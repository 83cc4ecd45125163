/*
 * Maps kinship codes to English words and narrows neutral codes by sex. Genderize turns C, P, SP
 * or SB into a sex-specific code, which ToKinship then translates: ("P", Male) gives "F", then
 * "father". Codes neither method knows pass through unchanged.
 */
using System.Collections.Generic;
using System.Globalization;

namespace TaldaTor.Shared
{
    public static class StringExtensions
    {
        private static readonly Dictionary<string, string> Kinship = new Dictionary<string, string>
        {
            ["F"] = "father", ["M"] = "mother", ["P"] = "parent",
            ["C"] = "child", ["S"] = "son", ["D"] = "daughter",
            ["H"] = "husband", ["W"] = "wife", ["SP"] = "spouse",
            ["B"] = "brother", ["Z"] = "sister", ["SB"] = "sibling"
        };

        /// <summary>
        /// The lookup is case-insensitive because the code is upper-cased first. Null or an unknown
        /// code comes back as given, so "sp" gives "spouse" but "X" stays "X".
        /// </summary>
        public static string ToKinship(this string code) => code != null && Kinship.TryGetValue(code.ToUpperInvariant(), out var word) ? word : code;

        /// <summary>
        /// The text is lower-cased first because ToTitleCase leaves words that are entirely
        /// upper-case as they are.
        /// </summary>
        public static string ToProper(this string text) => string.IsNullOrEmpty(text) ? text : CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
    }

    public static class KinshipRole
    {
        public static string Genderize(string code, TaldaTor.Shared.Interfaces.Sex sex)
        {
            switch (code?.ToUpperInvariant())
            {
                case "C": return sex == Interfaces.Sex.Male ? "S" : sex == Interfaces.Sex.Female ? "D" : "C";
                case "P": return sex == Interfaces.Sex.Male ? "F" : sex == Interfaces.Sex.Female ? "M" : "P";
                case "SP": return sex == Interfaces.Sex.Male ? "H" : sex == Interfaces.Sex.Female ? "W" : "SP";
                case "SB": return sex == Interfaces.Sex.Male ? "B" : sex == Interfaces.Sex.Female ? "Z" : "SB";
                default: return code;
            }
        }
    }
}
