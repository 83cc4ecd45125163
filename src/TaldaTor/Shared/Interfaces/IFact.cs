// Facts (events and attributes) with their type, date and place.
namespace TaldaTor.Shared.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A fact has an owner, and can carry its own media, citations and notes. It formats through
    /// both IFormattable and ToString(string).
    /// </summary>
    public interface IFact : IOwned, IMediaContainer, ICitationContainer, INoteContainer, IFormattable
    {
        FactID ID { get; }
        IFactType Type { get; }
        IDate Date { get; }
        IPlace Place { get; }
        string Text { get; }
        bool IsPrivate { get; }
        string ToString(string format);
    }

    public interface IFactType
    {
        FactTypeID ID { get; }
        /// <summary>
        /// FactTypeInfo flags for the type, such as whether it takes a date or a place.
        /// </summary>
        FactTypeInfo Info { get; }
        string Label { get; }
        string SentenceFormat { get; }
    }

    public interface IFactList
    {
        int Count { get; }
        IFact Get(FactID id);
        IEnumerable<IFact> GetAll();
        /// <summary>
        /// The single fact of a type chosen to stand for it. RelationshipDateComparer and
        /// RelationshipFormatInfo treat a null result as "no such fact".
        /// </summary>
        IFact GetPreferred(FactTypeID type);
        IEnumerable<IFact> FindAll(Predicate<IFact> match);
    }

    public interface IFactContainer
    {
        IFactList Facts { get; }
    }

    /// <summary>
    /// Year, month and day parts. SDNDate uses 0 for an unknown month or day, and CompareTo orders
    /// dates for sorting.
    /// </summary>
    public interface IDate : IComparable<IDate>
    {
        int Year { get; }
        int Month { get; }
        int Day { get; }
    }

    public interface IRange<T>
    {
        T Begin { get; }
        T End { get; }
    }
}
