// Record identifiers of the family tree: a positive number, 0 when unset.
namespace TaldaTor.Shared.Interfaces
{
    using System;

    /// <summary>
    /// Wraps an int media ID. Conversion from int is explicit, and conversion from a string parses
    /// it. For example, (MediaID)"42" holds 42, while (MediaID)"abc" holds 0 and is invalid.
    /// </summary>
    public readonly struct MediaID : IEquatable<MediaID>
    {
        private readonly int _value;

        public MediaID(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Only positive values are valid, so the default value of 0 and any negative value count
        /// as unset.
        /// </summary>
        public bool IsValid => _value > 0;

        /// <summary>
        /// The implicit conversion to int lets an ID go straight to any int parameter, such as the
        /// mediaId of GetReferencesSortedByOwnerTitle.
        /// </summary>
        public static implicit operator int(MediaID id) => id._value;
        public static explicit operator MediaID(int value) => new MediaID(value);
        public static explicit operator MediaID(string value) => new MediaID(int.TryParse(value, out var v) ? v : 0);
        public static bool operator ==(MediaID a, MediaID b) => a._value == b._value;
        public static bool operator !=(MediaID a, MediaID b) => a._value != b._value;
        public bool Equals(MediaID other) => _value == other._value;
        public override bool Equals(object obj) => obj is MediaID other && other._value == _value;
        /// <summary>
        /// The hash is the value itself, which matches Equals, so IDs work as dictionary keys.
        /// </summary>
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>
    /// Wraps an int person ID. Unlike the other ID structs, conversion both to and from int is
    /// implicit, so IDataService.CurrentPerson = 5 compiles.
    /// </summary>
    public readonly struct PersonID : IEquatable<PersonID>
    {
        private readonly int _value;

        public PersonID(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Positive means valid, and 0, the default, means unset.
        /// </summary>
        public bool IsValid => _value > 0;

        public static implicit operator int(PersonID id) => id._value;
        public static implicit operator PersonID(int value) => new PersonID(value);
        public static bool operator ==(PersonID a, PersonID b) => a._value == b._value;
        public static bool operator !=(PersonID a, PersonID b) => a._value != b._value;
        public bool Equals(PersonID other) => _value == other._value;
        public override bool Equals(object obj) => obj is PersonID other && other._value == _value;
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>
    /// Wraps an int fact ID. It converts explicitly from int, and also from PersonID and
    /// RelationshipID.
    /// </summary>
    public readonly struct FactID : IEquatable<FactID>
    {
        private readonly int _value;

        public FactID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;

        public static implicit operator int(FactID id) => id._value;
        public static explicit operator FactID(int value) => new FactID(value);
        /// <summary>
        /// Keeps the number unchanged through the implicit int conversion, so person 7 becomes fact
        /// 7. Nothing checks that such a fact exists.
        /// </summary>
        public static explicit operator FactID(PersonID id) => new FactID(id);
        /// <summary>
        /// Works the same way, so relationship 12 becomes fact 12.
        /// </summary>
        public static explicit operator FactID(RelationshipID id) => new FactID(id);
        public static bool operator ==(FactID a, FactID b) => a._value == b._value;
        public static bool operator !=(FactID a, FactID b) => a._value != b._value;
        public bool Equals(FactID other) => _value == other._value;
        public override bool Equals(object obj) => obj is FactID other && other._value == _value;
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>
    /// Wraps an int source ID, shared by ICitation and IMasterSource. Conversion from int is
    /// explicit.
    /// </summary>
    public readonly struct SourceID : IEquatable<SourceID>
    {
        private readonly int _value;

        public SourceID(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Positive means valid, and 0 means unset.
        /// </summary>
        public bool IsValid => _value > 0;

        public static implicit operator int(SourceID id) => id._value;
        public static explicit operator SourceID(int value) => new SourceID(value);
        public static bool operator ==(SourceID a, SourceID b) => a._value == b._value;
        public static bool operator !=(SourceID a, SourceID b) => a._value != b._value;
        public bool Equals(SourceID other) => _value == other._value;
        public override bool Equals(object obj) => obj is SourceID other && other._value == _value;
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>
    /// Wraps an int relationship ID. Conversion from int is explicit, and IPerson.GetRelationship
    /// looks up by it.
    /// </summary>
    public readonly struct RelationshipID : IEquatable<RelationshipID>
    {
        private readonly int _value;

        public RelationshipID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;

        public static implicit operator int(RelationshipID id) => id._value;
        public static explicit operator RelationshipID(int value) => new RelationshipID(value);
        public static bool operator ==(RelationshipID a, RelationshipID b) => a._value == b._value;
        public static bool operator !=(RelationshipID a, RelationshipID b) => a._value != b._value;
        public bool Equals(RelationshipID other) => _value == other._value;
        public override bool Equals(object obj) => obj is RelationshipID other && other._value == _value;
        public override int GetHashCode() => _value;
        /// <summary>
        /// Decimal text of the value, so an unset ID prints "0".
        /// </summary>
        public override string ToString() => _value.ToString();
    }
}
