// Objects that media can be linked to, and the list of media linked to one of them.
namespace TaldaTor.Shared.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using FTM.Data.Sort;
    using TaldaTor.Shared.CustomDataProviders;

    /// <summary>
    /// IPerson, IRelationship, IFact, ICitation, IMasterSource, IPlace and IDataService all expose
    /// their linked media through this one property.
    /// </summary>
    public interface IMediaContainer
    {
        IMediaList Media { get; }
    }

    public interface IMediaList
    {
        int Count { get; }
        bool HasItems { get; }
        bool HasImages { get; }
        IMedia Get(MediaID id);
        IList<IMedia> GetAll();
        /// <summary>
        /// The deep flag is also taken by GetSortedAssociatedMedia; GetAll() takes no flag.
        /// </summary>
        IList<IMedia> GetAll(bool deep);
        IMedia Find(Predicate<IMedia> match);
        IList<IMedia> FindAll(Predicate<IMedia> match);
        void Attach(IMedia media);
        /// <summary>
        /// fileNameOnly defaults to false when left out.
        /// </summary>
        IMedia GetMediaByFileName(string fileName, bool fileNameOnly = false);
        /// <summary>
        /// Reverse lookup: the containers that link to the given media item.
        /// </summary>
        IList<IMediaContainer> GetReferences(IMedia media);
        /// <summary>
        /// Takes the media ID as a plain int, which every MediaID converts to implicitly.
        /// personNameFormat is a format string for IPerson.ToString, as used by PersonNameComparer.
        /// </summary>
        Task<IMediaLinksSortedByOwnerList> GetReferencesSortedByOwnerTitle(int mediaId, string personNameFormat);
        Task<IFtmMediaSortedList> GetSortedAssociatedMedia(MediaFileFilter filter, bool deep, bool distinct);
        Task<IFtmMediaSortedList> GetSortedStoriesMedia(MediaFileFilter filter);
        Task<IFtmMediaSortedList> GetSortedPhotosMedia(MediaFileFilter filter);
    }
}
