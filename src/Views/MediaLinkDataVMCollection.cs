/*
 * Exposes a sorted list of media links to a WPF list view as a read-only, virtualized list of view
 * models. Each index becomes a view model only when the list asks for it. It is built from the
 * link's owner type, its fact and the images the caller passed in, then kept in a small cache that
 * counts reads. All mutating list members throw InvalidOperationException, and reads go through
 * GetViewModelByIndex. Checked state is kept by index outside the view models, so a view model
 * rebuilt after eviction shows the same check mark. Each property change from a view model raises
 * CheckedChanged with the number of checked indexes.
 */
using System;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using CDP = TaldaTor.Shared.CustomDataProviders;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared.Data;
using MyFamily.Shared;

namespace FTM.Media.Views
{
    internal class MediaLinkDataVMCollection : IList<MediaLinkDataViewModel>, IList, INotifyCollectionChanged, IDisposable
    {
        private CDP.IMediaLinksSortedByOwnerList _mediaList;
        private MediaUsageViewPresenter _viewPresenter;
        private object _syncRootObj;
        private MediaLinkDataViewModel _emptyVm;
        /// <summary>
        /// Indexes of checked items; this set outlives cache eviction and supplies chevronVisible
        /// whenever a view model for that index is rebuilt.
        /// </summary>
        private HashSet<int> _checkedItems;

        // Кэш изображений, переданных вызывающей стороной
        private Dictionary<string, ImageSource> _cachedImages;
        // Кэш инициализированных ViewModel'ейдля отображения объектов библиотеки в WpfMediaListViewControl.xaml
        private Dictionary<int, VMItem> _cachedItems;
        /// <summary>
        /// Once the cache holds this many entries, AddtoCache removes the 20 least-read ones before
        /// inserting the next view model.
        /// </summary>
        private const int MaxVMCount = 40;

        public MediaLinkDataVMCollection(CDP.IMediaLinksSortedByOwnerList mediaList, MediaUsageViewPresenter viewPresenter, Dictionary<string, ImageSource> images)
        {
            _mediaList = mediaList;
            // Paired with the Dispose call on the same list in Dispose.
            _mediaList.AddRef();
            _viewPresenter = viewPresenter;
            _syncRootObj = new object();
            // Placeholder returned for any index that yields no link data; one shared instance
            // with index 0, never stored in the cache.
            _emptyVm = new MediaLinkDataViewModel(new CDP.MediaLinkData(), 0, false, null, "", "");
            _checkedItems = new HashSet<int>();
            _cachedImages = images;
            _cachedItems = new Dictionary<int, VMItem>();
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_mediaList != null)
                _mediaList.Dispose();
            // Clearing the field makes Count return 0 and makes a second Dispose call do nothing.
            _mediaList = null;
        }
        #endregion

        #region IList<MediaLinkDataViewModel> Members

        public MediaLinkDataViewModel this[int index]
        {
            get
            {
                return GetViewModelByIndex(index);
            }
            set
            {
                // Items can't be replaced; they come only from the media list.
                throw new InvalidOperationException();
            }
        }

        #endregion

        #region ICollection<MediaLinkDataViewModel> Members

        public int Count
        {
            get
            {
                if (_mediaList == null)
                    return 0;
                // Count follows the source list directly, not the number of cached view models.
                return _mediaList.Count; 
            }
        }

        public bool IsFixedSize
        {
            get { return true; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return _syncRootObj; }
        }

        public void Add(MediaLinkDataViewModel item)
        {
            throw new InvalidOperationException();
        }

        public void Clear()
        {
            throw new InvalidOperationException();
        }

        public bool Contains(object value)
        {
            throw new InvalidOperationException();
        }

        public bool Contains(MediaLinkDataViewModel item)
        {
            throw new InvalidOperationException();
        }

        public void CopyTo(Array array, int index)
        {
            throw new InvalidOperationException();
        }

        public void CopyTo(MediaLinkDataViewModel[] array, int arrayIndex)
        {
            throw new InvalidOperationException();
        }

        #endregion

        #region IEnumerable<MediaLinkDataViewModel> Members

        public IEnumerator<MediaLinkDataViewModel> GetEnumerator()
        {
            // Count is re-read on each step and every item goes through the indexer, so a full
            // enumeration builds and caches view models and can evict others along the way.
            for (int i = 0; i < this.Count; i++)
                yield return this[i];
        }

        #endregion

        #region IList Members

        object IList.this[int index]
        {
            get
            {
                return GetViewModelByIndex(index);
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public int Add(object value)
        {
            throw new InvalidOperationException();
        }

        public int IndexOf(object value)
        {
            // Returns the index the view model was created with, without searching, so it only
            // gives a meaningful position for view models produced by this collection.
            return (value as MediaLinkDataViewModel).Index;
        }

        public void Insert(int index, object value)
        {
            throw new InvalidOperationException();
        }

        public void Remove(object value)
        {
            throw new InvalidOperationException();
        }
        #endregion

        #region IList<MediaLinkDataViewModel> Members

        public int IndexOf(MediaLinkDataViewModel item)
        {
            throw new InvalidOperationException();
        }

        public void Insert(int index, MediaLinkDataViewModel item)
        {
            throw new InvalidOperationException();
        }

        public bool Remove(MediaLinkDataViewModel item)
        {
            throw new InvalidOperationException();
        }

        public void RemoveAt(int index)
        {
            throw new InvalidOperationException();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region ICollection Members


        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion


        /// <summary>
        /// A cache hit is returned as is. Otherwise the link data is fetched, and the title, icon
        /// and tooltip are chosen by owner type. The new view model is then subscribed to and
        /// cached. With an empty list or no data for the index, the shared placeholder is returned
        /// uncached.
        /// </summary>
        private MediaLinkDataViewModel GetViewModelByIndex(int index)
        {
            //  Ищем отображение элемента с заданным индексом в кэше
            MediaLinkDataViewModel item = GetCachedItem(index);
            //  Если есть - то возвращаем
            if (item != null)
                return item;

            CDP.MediaLinkData? mediaLinkData = null;
            //  Если нет - инициализируем формируемую коллекцию
            //  Инициализируем данные для вывода в плитку
            string title = null;
            ImageSource imageObj = null;
            string tooltip = null;
            //  формируем видимую коллекцию
            if (0 < _mediaList.Count)
            {
                //  Получаем данные об объекте библиотеки из списка, формируемого _mediaList
                mediaLinkData = _mediaList.GetDataByIndex(index);
                if (mediaLinkData != null)
                {
                    // Each branch asks whether a value of the given interface type could be
                    // assigned to OwnerType, and the first match wins. An owner type matching no
                    // branch still gets a view model, with null title, icon and tooltip.
                    if (mediaLinkData.Value.OwnerType.IsAssignableFrom(typeof(IPerson)))
                    {
                        IFact fact = _viewPresenter.GetFactObject(mediaLinkData.Value);
                        title = mediaLinkData.Value.Title;
                        if (fact != null)
                        {
                            // Tooltip text is the fact type, a colon, then the fact's own text.
                            tooltip = string.Format("{0}: {1}", fact.Type.ToString(), fact.ToString());
                            // Any sex value other than Male gets the female icon.
                            if (mediaLinkData.Value.PersonSex == Sex.Male)
                                imageObj = GetImageSource("person_fact_male");
                            else
                                imageObj = GetImageSource("person_fact_female");
                        }
                        else
                        {
                            if (mediaLinkData.Value.PersonSex == Sex.Male)
                                imageObj = GetImageSource("person_male");
                            else
                                imageObj = GetImageSource("person_female");
                        }
                    }
                    else if (mediaLinkData.Value.OwnerType.IsAssignableFrom(typeof(IRelationship)))
                    {
                        IFact fact = _viewPresenter.GetFactObject(mediaLinkData.Value);
                        title = mediaLinkData.Value.Title;
                        if (fact != null)
                        {
                            tooltip = string.Format("{0}: {1}", fact.Type.ToString(), fact.ToString());
                            imageObj = GetImageSource("relationship");
                        }
                        else
                        {
                            imageObj = GetImageSource("relationship");
                        }
                    }
                    else if (mediaLinkData.Value.OwnerType.IsAssignableFrom(typeof(IPlace)))
                    {
                        IFact fact = _viewPresenter.GetFactObject(mediaLinkData.Value);
                        title = mediaLinkData.Value.Title;
                        if (fact != null)
                        {
                            tooltip = string.Format("{0}: {1}", fact.Type.ToString(), fact.ToString());
                            imageObj = GetImageSource("place_fact");
                        }
                        else
                        {
                            imageObj = GetImageSource("place");
                        }
                    }
                    else if (mediaLinkData.Value.OwnerType.IsAssignableFrom(typeof(ICitation)))
                    {
                        ICitation citation = _viewPresenter.GetLinkedObject(mediaLinkData.Value) as ICitation;
                        // The clone leaves CitationFormatInfo.Default untouched while the image
                        // and picture-substitution options are cleared for this title only.
                        RtfFormatInfo fInfo = (RtfFormatInfo)CitationFormatInfo.Default.Clone();
                        fInfo.Options &= ~(RtfFormatInfo.FormatOptions.IncludeImages | RtfFormatInfo.FormatOptions.ReplaceCharacterByPictures);
                        title = citation.ToString(fInfo);
                        imageObj = GetImageSource("source");
                    }
                    else if (mediaLinkData.Value.OwnerType.IsAssignableFrom(typeof(IMasterSource)))
                    {
                        title = mediaLinkData.Value.Title;
                        imageObj = GetImageSource("master_source");
                    }
                }
            }
            if (mediaLinkData == null)
            {
                item = _emptyVm;
            }
            else
            {
                //  Создаем новый элемент с индексом, соответствующим списку _mediaList
                //  Если элемент новый , то исключаем сброс выделения в таком случае возникает ситуация ,
                //когда выделение в таблице есть ,а выделения в плитке нет
                bool chevronVisible;
                CDP.MediaLinkData  mediaLink = mediaLinkData.Value;
                // A rebuilt view model takes its check mark from _checkedItems, so a row checked
                // in the table stays checked in the tile after its view model was evicted and
                // recreated.
                if (_checkedItems.Contains(index))
                    chevronVisible = true;
                else
                    chevronVisible = false;
                item = new MediaLinkDataViewModel(mediaLink, index, chevronVisible, imageObj, title, tooltip);
                //  Подписываем vm для реагирования  на изменения
                System.Windows.WeakEventManager<MediaLinkDataViewModel, System.ComponentModel.PropertyChangedEventArgs>.
                    AddHandler(item, "PropertyChanged", OnPropertyChangedEventHandler);

                //  Добавляем новый элемент в кэш
                AddtoCache(index, item);
            }
            return item;
        }
        private ImageSource GetImageSource(string key)
        {
            ImageSource imageSource = null;
            _cachedImages.TryGetValue(key, out imageSource);
            return imageSource;
        }
        /// <summary>
        /// A hit increments AccessCounter, which sets the eviction order in AddtoCache.
        /// </summary>
        private MediaLinkDataViewModel GetCachedItem(int index)
        {
            VMItem vmItem;
            if (_cachedItems.TryGetValue(index, out vmItem))
            {
                vmItem.AccessCounter++;
                return vmItem.Item;
            }
            else
                return null;
        }
        /// <summary>
        /// Example: with 40 entries cached, adding index 57 removes the 20 with the lowest counters
        /// (ties in dictionary order, since OrderBy is stable). It then stores 57 with a counter of
        /// 1, leaving 21 entries.
        /// </summary>
        private void AddtoCache(int index, MediaLinkDataViewModel item)
        {
            if (_cachedItems.ContainsKey(index))
                return;
            if (_cachedItems.Count >= MaxVMCount)
            {
                // OrderBy reads every entry before yielding the first key, so removing entries
                // inside the loop does not disturb the enumeration.
                IEnumerable<int> keys = (from vmItem in _cachedItems orderby vmItem.Value.AccessCounter ascending select vmItem.Key);
                int count = 0;
                foreach (int key in keys)
                {
                    if (count >= 20)
                        break;
                    count++;
                    _cachedItems.Remove(key);
                }
            }
            // New entries start at 1, so a view model that is not read again ranks among the first
            // candidates for eviction.
            _cachedItems.Add(index, new VMItem() { Item = item, AccessCounter = 1 });
        }
        //  Обработчик события ViewModel
        private void OnPropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // слушаем событие динамического выделения ячейки в таблице, определяем изменения состояния отображения модели
            MediaLinkDataViewModel item = sender as MediaLinkDataViewModel;
            // Runs on any property change, not only IsChecked; because it is a set, adding or
            // removing the same index twice has no further effect.
            if (item.IsChecked)
            {
                _checkedItems.Add(item.Index);
            }
            else
            {
                _checkedItems.Remove(item.Index);
            }
            // Subscribers receive the total number of checked indexes, not which item changed.
            CheckedChanged?.Invoke(this, _checkedItems.Count);
        }
        public event EventHandler<int> CheckedChanged;
        public List<int> GetCheckedItems()
        {
            // Returns a copy in the set's enumeration order, so callers can't change the checked
            // set through it.
            return _checkedItems.ToList();
        }

        /// <summary>
        /// Cache entry pairing a view model with the number of times it has been read.
        /// </summary>
        private class VMItem
        {
            public MediaLinkDataViewModel Item;
            public int AccessCounter;
        }
    }
}
