// A fact of a person or a relationship: its type, date, place and text.
namespace TaldaTor.Shared.Data
{
    using System;
    using System.Globalization;
    using System.Linq;
    using FTM.Data;
    using TaldaTor.Shared.Interfaces;

    /// <summary>
    /// Date, Place and Text are computed from the record on every read. Type, media, citations and
    /// notes are built once, in the constructor.
    /// </summary>
    public class Fact : IName, FTM.Data.DB.IDbDataObject
    {
        private readonly DataManager _db;
        private readonly FactRecord _record;

        /// <summary>
        /// The public constructors use DataManager.Current and turn FactData into a record; the
        /// owner is kept as a plain object.
        /// </summary>
        public Fact(IPerson owner, FactData data)
            : this(DataManager.Current, owner, data.ToRecord())
        {
        }

        public Fact(IRelationship owner, FactData data)
            : this(DataManager.Current, owner, data.ToRecord())
        {
        }

        internal Fact(DataManager db, object owner, FactRecord record)
        {
            _db = db;
            _record = record;
            Owner = owner;
            // The type is a new default FactTypeData for the record's type id, so its label and
            // sentence format follow FactTypeData's rules.
            Type = FactTypeData.GetDefault(record.Type);
            Media = new MediaLinkList(db, this);
            Citations = new CitationList(db, record.CitationIDs);
            Notes = new NoteList(record.Notes, NoteType.PersonNote);
        }

        public FactID ID => (FactID)_record.ID;
        public IFactType Type { get; }
        public IDate Date => ParseDate(_record.Date);
        /// <summary>
        /// The place is looked up by id in the place map on each read, or is null when there is no
        /// DataManager.
        /// </summary>
        public IPlace Place => _db == null ? null : DataManager.Get(_db.PlaceMap, _record.PlaceID);
        public string Text => _record.Text;
        public bool IsPrivate => _record.IsPrivate;
        public object Owner { get; }
        public IMediaList Media { get; }
        public ICitationList Citations { get; }
        public INoteList Notes { get; }
        /// <summary>
        /// FamilyName is the surname half of NameParts; FullNameReversed is the "R" format.
        /// </summary>
        public object FamilyName => NameParts().Item2;
        public string FullNameReversed => ToString("R");

        /// <summary>
        /// Parts are split on space, dash, slash, dot or comma. A part starting with an English
        /// month abbreviation sets the month. A number over 31, or any number once a day is set,
        /// becomes the year; otherwise the number is the day. Without a year the result is null.
        /// </summary>
        public static IDate ParseDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            int year = 0, month = 0, day = 0;
            var months = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames;
            foreach (var part in text.Split(new[] { ' ', '-', '/', '.', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // The list of abbreviated names ends with an empty entry, and the length check
                // stops it from matching every part.
                var index = Array.FindIndex(months, m => m.Length > 0 && part.StartsWith(m, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                {
                    month = index + 1;
                }
                else if (int.TryParse(part, out var number))
                {
                    // "12 Mar 1850" gives day 12, month 3 and year 1850. "3 4 1850" gives day 3,
                    // then year 4, then year 1850, so the last number wins.
                    if (number > 31 || day > 0)
                    {
                        year = number;
                    }
                    else
                    {
                        day = number;
                    }
                }
            }

            // A month or day that was never found stays 0 and is encoded as 0.
            return year > 0 ? TaldaTor.Shared.Date.CreateInstance(SDNDate.Encode(year, month, day)) : null;
        }

        public override string ToString()
        {
            // Name facts print the given names, then the surname. Other facts join the raw date
            // text, place name and text with commas, skipping empty ones, such as "1 Mar 1850,
            // Springfield".
            if (Type.ID == FactTypeID.Name)
            {
                var parts = NameParts();
                return (parts.Item1 + " " + parts.Item2).Trim();
            }

            return string.Join(", ", new[] { _record.Date, Place?.Name, _record.Text }.Where(s => !string.IsNullOrEmpty(s)));
        }

        public string ToString(string format)
        {
            // Only name facts have a reversed form, "Smith, John", or just the surname when there
            // is no given name. Every other case falls back to ToString().
            if (Type.ID == FactTypeID.Name && format == "R")
            {
                var parts = NameParts();
                return string.IsNullOrEmpty(parts.Item1) ? parts.Item2 : parts.Item2 + ", " + parts.Item1;
            }

            return ToString();
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // A provider that supplies an ICustomFormatter decides the text; otherwise format goes
            // to ToString(format).
            return formatProvider?.GetFormat(typeof(ICustomFormatter)) is ICustomFormatter formatter
                ? formatter.Format(format, this, formatProvider)
                : ToString(format);
        }

        /// <summary>
        /// Returns (given, surname). "John /Smith/" gives ("John", "Smith"). With a single slash,
        /// everything after it is the surname.
        /// </summary>
        private Tuple<string, string> NameParts()
        {
            var text = _record.Text ?? string.Empty;
            var start = text.IndexOf('/');
            var end = start < 0 ? -1 : text.IndexOf('/', start + 1);
            if (start < 0)
            {
                var last = text.Trim().LastIndexOf(' ');
                // Without slashes, the last word is the surname: "John Henry Smith" gives ("John
                // Henry", "Smith"). A single word is a surname with no given name.
                return last < 0 ? Tuple.Create(string.Empty, text.Trim()) : Tuple.Create(text.Substring(0, last).Trim(), text.Substring(last + 1).Trim());
            }

            // The given part joins the text before and after the slashes, and only its ends are
            // trimmed.
            var surname = end < 0 ? text.Substring(start + 1) : text.Substring(start + 1, end - start - 1);
            var given = (text.Substring(0, start) + " " + (end < 0 ? string.Empty : text.Substring(end + 1))).Trim();
            return Tuple.Create(given, surname.Trim());
        }
    }

    /// <summary>
    /// Input for a new fact. ToRecord copies its id, type id, date and text into a FactRecord.
    /// </summary>
    public class FactData
    {
        public FactData(FactTypeData type, Text text, string date, string place)
        {
            Type = type;
            Text = text;
            Date = date;
            Place = place;
        }

        public FactID ID { get; set; }
        public FactTypeData Type { get; }
        public Text Text { get; }
        public string Date { get; }
        public string Place { get; }

        internal FactRecord ToRecord() => new FactRecord { ID = ID, Type = Type.ID, Date = Date, Text = Text?.ToString() };
    }

    public class FactTypeData : IFactType
    {
        public FactTypeData(FactTypeID id)
        {
            ID = id;
            // The label is the enum name, except for two ids that have spelled-out labels.
            Label = id == FactTypeID.AutoReferenceNumber ? "Auto reference number" : id == FactTypeID.RelationshipIdentifier ? "Relationship identifier" : id.ToString();
            // Birth, death, marriage, burial, residence and occupation count as dated. They get
            // date and place flags and a sentence such as "{person} birth{ {date}}{ in {place}}."
            // Every other type gets no flags and "{person}: {text}.".
            var dated = id == FactTypeID.Birth || id == FactTypeID.Death || id == FactTypeID.Marriage || id == FactTypeID.Burial || id == FactTypeID.Residence || id == FactTypeID.Occupation;
            Info = dated ? FactTypeInfo.HasDate | FactTypeInfo.HasPlace | FactTypeInfo.Date | FactTypeInfo.Location : FactTypeInfo.None;
            SentenceFormat = dated ? "{person} " + Label.ToLowerInvariant() + "{ {date}}{ in {place}}." : "{person}: {text}.";
        }

        public FactTypeID ID { get; }
        public FactTypeInfo Info { get; }
        public string Label { get; }
        public string SentenceFormat { get; }

        /// <summary>
        /// Builds a new instance on every call.
        /// </summary>
        public static FactTypeData GetDefault(FactTypeID id) => new FactTypeData(id);

        public override string ToString() => Label;
    }

    public class Text
    {
        private readonly string _value;

        public Text(string value)
        {
            _value = value;
        }

        /// <summary>
        /// A null value reads as an empty string.
        /// </summary>
        public override string ToString() => _value ?? string.Empty;
    }
}
