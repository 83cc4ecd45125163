using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Shared.SortedList;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Media.Views.Internal
{
    /// <summary>
    /// Defines a collection of media items
    /// </summary>
    internal class MediaCollection : IMediaCollection
    {
        private IList<IMedia> _selectedList;
        internal EventHandler CollectionChanged;
        private IFtmMediaSortedList _sortedMediaCollection;

        /// <summary>
        /// Gets or sets the selected media items
        /// </summary>
        internal IList<IMedia> Selected
        {
            get => _selectedList;
            set => _selectedList = value;
        }

        /// <summary>
        /// Gets a value indicating if there are any media selected
        /// </summary>
        internal bool HasSelected => _selectedList.Count > 0;

        /// <summary>
        /// Gets or sets a value indicating whether this collection allows duplicate media items
        /// </summary>
        public bool AllowDuplicates { get; set; }
        
        internal MediaCollection()
        {
            _selectedList = new List<IMedia>();
        }

        /// <summary>
        /// Returns the media item at the specified index
        /// </summary>
        /// <param name="i">The index of media item to return</param>
        /// <returns></returns>
        public IMedia this[int i] => _sortedMediaCollection?[i];

        /// <summary>
        /// Returns true if id exists in the current collection
        /// </summary>
        /// <param name="id">The Id to search for</param>
        public bool Contains(int id) => IndexOf(id) != -1;

        /// <summary>
        /// Search for a Id and return the index of the media item in the collection
        /// </summary>
        /// <param name="id">The Id to search for</param>
        public int IndexOf(int id) => _sortedMediaCollection?.IndexOf(id) ?? -1;

        /// <summary>
        /// Gets the number of media items in the collection
        /// </summary>
        public int Count => _sortedMediaCollection?.Count ?? 0;

        /// <summary>
        /// Gets a value indicating if there are any images within the collection
        /// </summary>
        public bool HasImages => _sortedMediaCollection?.HasImages ?? false;

        /// <summary>
        /// Clears the media collection
        /// </summary>
        public void Clear()
        {
            _sortedMediaCollection?.Dispose();
            _sortedMediaCollection = null;
        }

        /// <summary>
        /// Converts the collection to list of <see cref="IMedia"/>
        /// </summary>
        public IList<IMedia> ToList() => _sortedMediaCollection?.ToEnumerable()?.ToList() ?? new List<IMedia>();

        /// <summary>
        /// Converts the collection to a list of IDs
        /// </summary>
        private IList<int> ToSortedIDList() => _sortedMediaCollection?.GetOrderedIDs() ?? new List<int>();

        /// <summary>
        /// Initializes the media collection
        /// </summary>
        /// <param name="sortedMedia">An enumerable collection of media to view within the panel</param>
        /// <param name="selectedMedia">The media to select</param>
        internal Task InitializeCollection(IFtmMediaSortedList sortedMedia, IList<IMedia> selectedMedia)
        {
            var filteredIDs = (sortedMedia as IFtmUpdatableSortedList<IMedia>)?.GetFilteredIds();

            // check if the selected media is part of the filtered media
            if (selectedMedia != null)
                _selectedList = selectedMedia.Where(m =>
                    m != null && (filteredIDs?.Count > 0
                        ? filteredIDs.Contains(m.ID)
                        : (sortedMedia?.Contains(m.ID) ?? false))).ToList();
            else
                _selectedList.Clear();

            if (sortedMedia != null)
            {
                var result = Task.CompletedTask;
                if (!ReferenceEquals(_sortedMediaCollection, sortedMedia))
                {
                    // replace collection
                    var oldCollection = _sortedMediaCollection;

                    // dispose old collection in a background task
                    Task.Run(() => { oldCollection?.Dispose(); });

                    _sortedMediaCollection = sortedMedia;
                    _sortedMediaCollection.AddRef();
                }
                else
                {
                    result = _sortedMediaCollection.Update();
                }

                return result.ContinueWith(_ => { RaiseCollectionChanged(); },
                    CancellationToken.None,
                    TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext());
            }

            return Task.Factory.StartNew(RaiseCollectionChanged,
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        internal void UpdateItem(IMedia media)
        {
        }

        /// <summary>
        /// Moves the currently selected media up within the collection
        /// </summary>
        internal void MoveItemsUp()
        {
            if (HasSelected)
                MoveItemsForward(IndexOf(_selectedList[0].ID) - 1);
        }

        /// <summary>
        /// Moves the currently selected media down within the collection
        /// </summary>
        internal void MoveItemsDown()
        {
            if (HasSelected)
                MoveItemsBackward(IndexOf(_selectedList[_selectedList.Count - 1].ID) + 1);
        }

        /// <summary>
        /// Moves the currently selected media up to the beginning of the collection
        /// </summary>
        internal void MoveItemsFirst()
        {
            if (HasSelected)
                MoveItemsForward(0);
        }

        /// <summary>
        /// Moves the currently selected media to the end of the collection
        /// </summary>
        internal void MoveItemsLast()
        {
            if (HasSelected)
                MoveItemsBackward(Count - 1);
        }

        /// <summary>
        /// Moves the selected media to the drop item
        /// </summary>
        /// <param name="dropItem">The item to drop on</param>
        internal void MoveItems(IMedia dropItem)
        {
            // null  == end of the collection
            dropItem ??= this[Count - 1];

            if (HasSelected && dropItem != null && dropItem is IOrdered && _selectedList[0] is IOrdered)
            {
                var dropIndex = IndexOf(dropItem.ID);
                var dragIndex = IndexOf(_selectedList[0].ID);

                // moving forward
                if (dropIndex < dragIndex)
                    MoveItemsForward(dropIndex);
                else if (dropIndex > dragIndex) MoveItemsBackward(dropIndex);
            }
        }

        /// <summary>
        /// Removes all selected media from the collection
        /// </summary>
        internal void RemoveItems()
        {
            if (HasSelected && _sortedMediaCollection != null)
            {
                var index = IndexOf(_selectedList[0].ID);
                var filter = (_sortedMediaCollection as IFtmUpdatableSortedList<IMedia>)?.GetFilteredIds() ??
                             new List<int>();
                var isInclusive = (_sortedMediaCollection as IFtmUpdatableSortedList<IMedia>)?.FilterMode ==
                                  FilterMode.Inclusive && filter.Count > 0;

                IList<int> newFilter = null;
                if (isInclusive)
                    newFilter = filter.Except(_selectedList.Select(m => m.ID)).ToList();
                else
                    newFilter = filter.Concat(_selectedList.Select(m => m.ID)).ToList();

                // Update Filter
                _sortedMediaCollection.SetFilteredIds(newFilter,
                        isInclusive ? FilterMode.Inclusive : FilterMode.Exclusive)
                    // Re-calculate selected items
                    .ContinueWith(_ =>
                    {
                        _selectedList.Clear();
                        if (Count > 0)
                        {
                            if (index < 0)
                                index = 0;

                            if (index > Count - 1)
                                index = Count - 1;

                            _selectedList.Add(this[index]);
                        }
                    }, CancellationToken.None, TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext()).ContinueWith(t => RaiseCollectionChanged(),
                        CancellationToken.None,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Removes the specified media from the collection
        /// </summary>
        /// <param name="media">The item to remove</param>
        internal void RemoveItem(IMedia media)
        {
            if (media == null || _sortedMediaCollection == null) return;

            var index = IndexOf(media.ID);
            var filter = (_sortedMediaCollection as IFtmUpdatableSortedList<IMedia>)?.GetFilteredIds() ??
                         new List<int>();
            var isInclusive = (_sortedMediaCollection as IFtmUpdatableSortedList<IMedia>)?.FilterMode ==
                              FilterMode.Inclusive && filter.Count > 0;

            var newFilter = isInclusive
                ? filter.Except(new[] { media.ID }).ToList()
                : filter.Concat(new[] { media.ID }).ToList();

            // Update Filter
            _sortedMediaCollection.SetFilteredIds(newFilter,
                    isInclusive ? FilterMode.Inclusive : FilterMode.Exclusive)
                // Re-calculate selected items
                .ContinueWith(t =>
                {
                    _selectedList.Clear();
                    if (Count <= 0) return;

                    // make sure the index is not outside the collection
                    index = Math.Min(Math.Max(index, 0), Count - 1);

                    _selectedList.Add(this[index]);
                }, CancellationToken.None, TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext()).ContinueWith(t => RaiseCollectionChanged(),
                    CancellationToken.None,
                    TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Clears all selected media items
        /// </summary>
        internal void ClearSelectedItems()
        {
            // remove the media from the collection of selected media
            _selectedList.Clear();
        }

        /// <summary>
        /// Selects all media items
        /// </summary>
        internal void SelectAllItems()
        {
            _selectedList.Clear();
            for (var i = 0; i < Count; i++)
            {
                var media = this[i];
                _selectedList.Add(media);
            }
        }

        /// <summary>
        /// Selects the first next media item
        /// </summary>
        internal void SelectNextItem()
        {
            if (Count > 0)
            {
                _selectedList.Clear();
                _selectedList.Add(this[0]);
                RaiseCollectionChanged();
            }
        }

        /// <summary>
        /// Sorts the media collection based on the specified sort order
        /// </summary>
        /// <param name="sortOrded"></param>
        internal void SortItems(SortOrder sortOrded) => SortItems(sortOrded, ToSortedIDList());

        internal void SortItems(SortOrder sortOrder, IList<int> mediaIdList)
        {
            using (var sorting = new PublishBehavior())
            {
                if (sortOrder == SortOrder.Unsorted)
                {
                    foreach (var media in mediaIdList
                            .Select(id => this[IndexOf(id)])
                            .OfType<IOrdered>()
                            .Where(m => m != null))
                        media.Order = 0;
                }
                else
                {
                    // Reorder
                    var sortedIndex = 0;
                    foreach (var media in mediaIdList
                            .Select(id => this[IndexOf(id)])
                            .OfType<IOrdered>()
                            .Where(m => m != null))
                        media.Order = sortedIndex++;
                }
            }

            // Update collection
            UpdateCollection(true);
        }

        private void MoveItemsForward(int insertIndex)
        {
            // Get the ids in the list's current order
            var idList = ToList().Select(m => (int)m.ID).ToList();
            foreach (var media in _selectedList)
            {
                var oldIndex = idList.IndexOf(media.ID);
                var currentIndex = oldIndex - 1;
                if (currentIndex >= 0)
                {
                    // move media up
                    for (var i = oldIndex; i > insertIndex; i--)
                    {
                        var item1 = idList[i];
                        var item2 = idList[currentIndex];

                        // swap the media positions
                        idList.Remove(item1);
                        idList.Remove(item2);
                        idList.Insert(currentIndex, item1);
                        idList.Insert(i, item2);
                        currentIndex--;
                        if (currentIndex < 0)
                            break;
                    }

                    insertIndex++;
                }
            }

            // update the sorted list
            SortItems(SortOrder.Current, idList);
        }

        private void MoveItemsBackward(int insertIndex)
        {
            // Get the ids in the list's current order
            var idList = ToList().Select(m => (int)m.ID).ToList();

            // start at the last selected item
            for (var si = _selectedList.Count - 1; si >= 0; si--)
                if (_selectedList[si] is IOrdered)
                {
                    var oldIndex = idList.IndexOf(_selectedList[si].ID);
                    if (oldIndex >= 0)
                    {
                        var currentIndex = oldIndex + 1;

                        // move media down
                        for (var i = oldIndex; i < insertIndex; i++)
                            if (currentIndex < Count)
                            {
                                var item1 = idList[i];
                                var item2 = idList[currentIndex];

                                // swap the media 
                                idList.Remove(item1);
                                idList.Remove(item2);
                                idList.Insert(i, item2);
                                idList.Insert(currentIndex, item1);
                                currentIndex++;
                            }

                        insertIndex--;
                    }
                }

            // update the sorted list
            SortItems(SortOrder.Current, idList);
        }

        public Task UpdateCollection(bool notify)
        {
            if (_sortedMediaCollection != null)
            {
                var result = _sortedMediaCollection.Update();
                return notify ? result.ContinueWith(t => RaiseCollectionChanged(),
                    CancellationToken.None,
                    TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext()) : result;
            }

            return Task.CompletedTask;
        }

        private void RaiseCollectionChanged() => CollectionChanged?.Invoke(this, EventArgs.Empty);

        public int FindFirstIndex(string searchedText) => _sortedMediaCollection.FindFirstIndex(searchedText);

        [DebuggerDisplay("Index:{Index} SortIndex:{SortedIndex} ID:{MediaId}")]
        private class MediaOrderEntity
        {
            public int Index { get; set; }

            public int SortedIndex { get; set; }

            public int MediaId { get; }

            public MediaOrderEntity(int index, int sortedIndex, int mediaId)
            {
                Index = index;
                SortedIndex = sortedIndex;
                MediaId = mediaId;
            }
        }
    }
}
