// Sources (master sources and their citations) and notes.
namespace TaldaTor.Shared.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Lets a record write itself using a FormatInfo, such as the RtfFormatInfo options, rather
    /// than a format string.
    /// </summary>
    public interface IFormattableEx
    {
        string ToString(FormatInfo info);
    }

    /// <summary>
    /// One use of a master source (Master) at a given Location. A citation can carry its own media
    /// and notes as well as a text form.
    /// </summary>
    public interface ICitation : IMediaContainer, INoteContainer, IFormattableEx
    {
        SourceID ID { get; }
        /// <summary>
        /// An ExternalID, kept apart from the numeric SourceID.
        /// </summary>
        ExternalID PID { get; }
        IMasterSource Master { get; }
        string Location { get; }
    }

    public interface IMasterSource : IMediaContainer
    {
        SourceID ID { get; }
        string Title { get; }
    }

    public interface ICitationList
    {
        int Count { get; }
        ICitation Get(SourceID id);
        IEnumerable<ICitation> GetAll();
    }

    public interface ICitationContainer
    {
        ICitationList Citations { get; }
    }

    public interface INote
    {
        int ID { get; }
        string Text { get; }
        NoteType Type { get; }
    }

    public interface INoteList
    {
        int Count { get; }
        IList<INote> GetAll();
    }

    public interface INoteContainer
    {
        INoteList Notes { get; }
    }

    /// <summary>
    /// Wraps a string identifier. Both null and empty strings count as unset, including the default
    /// value.
    /// </summary>
    public readonly struct ExternalID
    {
        private readonly string _value;

        public ExternalID(string value)
        {
            _value = value;
        }

        public bool IsValid => !string.IsNullOrEmpty(_value);

        /// <summary>
        /// Never returns null: an unset ID gives an empty string.
        /// </summary>
        public override string ToString() => _value ?? string.Empty;
    }
}
