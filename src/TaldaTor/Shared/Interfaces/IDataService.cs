// The open family tree: its records, media folder and categories. The whole tree is also a media container.
namespace TaldaTor.Shared.Interfaces
{
    using System;
    using System.Collections.Generic;
    using TaldaTor.Shared.HistoricalWeather;

    /// <summary>
    /// Gives access to every record of the tree through typed lists. Each list is keyed by its own
    /// ID struct, so a FactID cannot be used to look up a person.
    /// </summary>
    public interface IDataService : IMediaContainer
    {
        IRecordList<PersonID, IPerson> People { get; }
        IRecordList<RelationshipID, IRelationship> Relationships { get; }
        IRecordList<FactID, IFact> Facts { get; }
        IRecordList<SourceID, ICitation> Citations { get; }
        IRecordList<SourceID, IMasterSource> MasterSources { get; }
        string FileName { get; }
        string MediaDirectory { get; }
        bool IsReadOnly { get; }
        /// <summary>
        /// The person currently selected, as a PersonID. It is settable, and an int converts to
        /// PersonID implicitly.
        /// </summary>
        PersonID CurrentPerson { get; set; }
        IHistoricalWeatherManager HistoricalWeather { get; }
        IList<string> GetCategories(CategoryType type = CategoryType.Media);
        bool IsCategoryUsed(CategoryType type, string category);
        /// <summary>
        /// The returned predicate can be passed to IMediaList.Find or FindAll, which both take a
        /// Predicate&lt;IMedia&gt;.
        /// </summary>
        Predicate<IMedia> FilterMedia_ByCategory(string category);
    }

    /// <summary>
    /// Get looks up one record by its typed ID, and GetAll returns every record as a list.
    /// </summary>
    public interface IRecordList<TId, T>
    {
        int Count { get; }
        T Get(TId id);
        IList<T> GetAll();
    }
}
