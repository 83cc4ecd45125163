// Name formats and orderings of people and relationships ("R" = surname first).
namespace TaldaTor.Shared.Data
{
    using System;
    using System.Collections.Generic;
    using TaldaTor.Shared.Interfaces;

    /// <summary>
    /// Formatter for string.Format-style calls. GetFormat returns itself only when asked for
    /// ICustomFormatter, so each IPerson argument is written by IPerson.ToString with the
    /// placeholder's format.
    /// </summary>
    public class PersonFormatInfo : IFormatProvider, ICustomFormatter
    {
        public string DefaultFormat { get; set; }

        public object GetFormat(Type formatType) => formatType == typeof(ICustomFormatter) ? this : null;

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // A placeholder with no format string falls back to DefaultFormat. Any other argument
            // uses its own ToString, and a null argument becomes an empty string.
            return arg is IPerson person ? person.ToString(format ?? DefaultFormat) : arg?.ToString() ?? string.Empty;
        }
    }

    public class PersonNameComparer : IComparer<IPerson>
    {
        private readonly string _format;

        public PersonNameComparer(string format)
        {
            _format = format;
        }

        public int Compare(IPerson x, IPerson y)
        {
            // Compares the formatted names in the current culture, ignoring case. A null person
            // gives a null string, which sorts before any name.
            return StringComparer.CurrentCultureIgnoreCase.Compare(x?.ToString(_format), y?.ToString(_format));
        }
    }

    public class RelationshipDateComparer : IComparer<IRelationship>
    {
        private readonly FactTypeID _factType;

        public RelationshipDateComparer(FactTypeID factType)
        {
            _factType = factType;
        }

        public int Compare(IRelationship x, IRelationship y)
        {
            var a = x?.Facts.GetPreferred(_factType)?.Date;
            var b = y?.Facts.GetPreferred(_factType)?.Date;
            // A relationship with no preferred fact of the chosen type, or no date on it, sorts
            // after dated ones, and two undated ones tie. For example, if x is undated and y is
            // dated, a is null and b is not, so the result is 1 and x goes last.
            return a == null ? (b == null ? 0 : 1) : b == null ? -1 : a.CompareTo(b);
        }
    }
}
