// The links of one media item, sorted by the title of their owners.
using System;

namespace TaldaTor.Shared.CustomDataProviders
{
    /// <summary>
    /// One link of a media item: the owner's id and type, the fact it sits on, the media file, the
    /// person's sex and the owner's title.
    /// </summary>
    public struct MediaLinkData
    {
        public int OwnerId { get; set; }
        public Type OwnerType { get; set; }
        public int FactId { get; set; }
        public int MediaFileId { get; set; }
        public Sex PersonSex { get; set; }
        public string Title { get; set; }
    }

    public interface IMediaLinksSortedByOwnerList : IDisposable
    {
        int Count { get; }
        void AddRef();
        MediaLinkData? GetDataByIndex(int index);
        /// <summary>
        /// A result of -1 means no link matches; the empty list always returns it.
        /// </summary>
        int FindIndex(int ownerId, Type ownerType, int factId);
    }

    /// <summary>
    /// A list that never holds links: Count is 0, every index gives null, FindIndex gives -1, and
    /// AddRef and Dispose do nothing.
    /// </summary>
    public class FtmEmptyMediaLinksSortedByOwnerList : IMediaLinksSortedByOwnerList
    {
        public int Count => 0;

        public void AddRef()
        {
        }

        public void Dispose()
        {
        }

        public MediaLinkData? GetDataByIndex(int index) => null;

        public int FindIndex(int ownerId, Type ownerType, int factId) => -1;
    }
}
