// Fact sentences for stories: expands {person}, {spouse}, {date}, {place}, {time}, {text} in a fact type's
// sentence format; "{ ...{token}...}" is kept only when the token has a value. Records where each element lands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace FTM.Shared.PersonFormatUtilities
{
    /// <summary>
    /// Chooses how {person} is written: the full name (Root), the first word of the name (Short),
    /// or a pronoun by sex, capitalised for Relative and lower case for SubjectPronoun, falling
    /// back to the name when the sex is neither male nor female.
    /// </summary>
    public enum PersonTokenContext
    {
        Root,
        Relative,
        Short,
        SubjectPronoun
    }

    public enum FormattedElementType
    {
        Person,
        Spouse,
        Date,
        Place,
        Time,
        Event
    }

    /// <summary>
    /// Where one expanded token's text sits in the formatted output, as a character offset and
    /// length.
    /// </summary>
    public class FormattedElementTypeInfo
    {
        public FormattedElementTypeInfo(FormattedElementType type, int startIndex, int length)
        {
            FormattedElementType = type;
            StartIndex = startIndex;
            Length = length;
        }

        public FormattedElementType FormattedElementType { get; }
        public int StartIndex { get; }
        public int Length { get; }
    }

    public class CustomFactSentenceFormatInfo : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Finds the first {word} token inside a conditional group.
        /// </summary>
        private static readonly Regex Token = new Regex(@"\{(\w+)\}");

        public IPerson RootPerson { get; set; }

        public PersonTokenContext PersonTokenContext { get; set; }

        public List<FormattedElementTypeInfo> FormattedElements { get; } = new List<FormattedElementTypeInfo>();

        public object GetFormat(Type formatType) => formatType == typeof(ICustomFormatter) ? this : null;

        /// <summary>
        /// Reports the first ordinal occurrence of each non-empty value in text, with its type and
        /// span. Values that do not occur, and a null text, yield nothing.
        /// </summary>
        public static IEnumerable<FormattedElementTypeInfo> ExtractElementsFromString(Dictionary<FormattedElementType, string> values, string text)
        {
            foreach (var pair in values.Where(p => !string.IsNullOrEmpty(p.Value)))
            {
                int index = text?.IndexOf(pair.Value, StringComparison.Ordinal) ?? -1;
                if (index >= 0)
                {
                    yield return new FormattedElementTypeInfo(pair.Key, index, pair.Value.Length);
                }
            }
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // Spans from the previous call are cleared, so FormattedElements describes only the
            // latest result.
            FormattedElements.Clear();
            if (!(arg is IFact fact) || string.IsNullOrEmpty(format))
            {
                // Anything other than a fact with a format uses the argument's own formatting; a
                // null argument becomes an empty string.
                return (arg as IFormattable)?.ToString(format, null) ?? arg?.ToString() ?? string.Empty;
            }
            var text = new StringBuilder();
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] != '{')
                {
                    text.Append(format[i]);
                    continue;
                }
                // Example: for "{ in {place}}" starting at 0, the depth goes 1, 2, 1, 0, so end is
                // the final brace and the whole group is handled in one step.
                int end = MatchingBrace(format, i);
                var inner = format.Substring(i + 1, end - i - 1);
                var m = Token.Match(inner);
                // A bare {token} is replaced by its value. A group with surrounding text, such as
                // "{ in {place}}", is written as the text before, the value and the text after
                // only when its first token has a value; otherwise the whole group is dropped.
                if (Regex.IsMatch(inner, @"^\w+$"))
                {
                    Append(text, inner, fact);
                }
                else if (m.Success && !string.IsNullOrEmpty(Value(m.Groups[1].Value, fact)))
                {
                    text.Append(inner.Substring(0, m.Index));
                    Append(text, m.Groups[1].Value, fact);
                    text.Append(inner.Substring(m.Index + m.Length));
                }
                i = end;
            }
            return text.ToString();
        }

        private static int MatchingBrace(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                depth += s[i] == '{' ? 1 : s[i] == '}' ? -1 : 0;
                if (depth == 0)
                {
                    return i;
                }
            }
            // An unclosed brace makes the group run to the end of the string.
            return s.Length - 1;
        }

        private void Append(StringBuilder text, string token, IFact fact)
        {
            var value = Value(token, fact);
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            // Only tokens that name an element type are recorded, so {text} and {event} are not.
            // The offset is the output length before the value is appended, which is exactly where
            // the value lands.
            if (Enum.TryParse(token, true, out FormattedElementType type) && token.ToLowerInvariant() != "event")
            {
                FormattedElements.Add(new FormattedElementTypeInfo(type, text.Length, value.Length));
            }
            text.Append(value);
        }

        private string Value(string token, IFact fact)
        {
            // The person is the fact's owner if that owner is a person, otherwise the owning
            // relationship's primary partner, otherwise RootPerson.
            var owner = (fact as IOwned)?.Owner;
            var person = owner as IPerson ?? (owner as IRelationship)?.Primary ?? RootPerson;
            switch (token.ToLowerInvariant())
            {
                case "person": return PersonText(person);
                case "spouse":
                    var rel = owner as IRelationship;
                    // For a relationship owner, the spouse is whichever partner's ID differs from
                    // the person's. For a person owner, it is the person's own Spouse.
                    var spouse = rel == null ? person?.Spouse : (rel.Primary?.ID == person?.ID ? rel.Secondary : rel.Primary);
                    return spouse?.Name?.ToString();
                case "date": return RelationshipFormatInfo.FormatDate(fact.Date);
                case "place": return fact.Place?.Name;
                case "text": return fact.Text;
                // An unknown token yields empty text, so a bare one vanishes and a group holding
                // one is dropped.
                default: return string.Empty;
            }
        }

        private string PersonText(IPerson person)
        {
            if (person == null)
            {
                return string.Empty;
            }
            var name = person.Name?.ToString() ?? person.ToString();
            switch (PersonTokenContext)
            {
                // Short keeps the text before the first space: "Anna Maria Berg" gives "Anna".
                case PersonTokenContext.Short: return name.Split(' ').FirstOrDefault() ?? name;
                case PersonTokenContext.Relative: return person.Sex == Sex.Male ? GlobalStrings.BioSentenceHeUpper : person.Sex == Sex.Female ? GlobalStrings.BioSentenceSheUpper : name;
                case PersonTokenContext.SubjectPronoun: return person.Sex == Sex.Male ? GlobalStrings.BioSentenceHe : person.Sex == Sex.Female ? GlobalStrings.BioSentenceShe : name;
                default: return name;
            }
        }
    }

    public class PersonBioFormatInfo : CustomFactSentenceFormatInfo
    {
        /// <summary>
        /// Returns the person's facts that carry a date or a place, excluding names, sorted by
        /// ChronologicalFactComparer. A null person or a null fact collection gives an empty list.
        /// </summary>
        public IList<IFact> GetFilteredFactBioList(IPerson person)
        {
            var facts = person?.Facts?.GetAll()
                .Where(f => f?.Type != null && f.Type.ID != FactTypeID.Name && (f.Type.Info & (FactTypeInfo.HasDate | FactTypeInfo.HasPlace)) != 0)
                .ToList() ?? new List<IFact>();
            facts.Sort(new ChronologicalFactComparer());
            return facts;
        }
    }
}
