/*
 * Feeds the find-media dialog with lazily loaded lists and media queries over the data service.
 * Each Get loader returning Task<int> works the same way: if its field is already filled it
 * returns that count, otherwise it builds the list asynchronously and stores it in the field
 * behind the matching property. Callers therefore await a loader before reading its property. The
 * media queries pick a manager method from a type name, category, master source or person, and a
 * null source or person means unlinked media. View mode and selected object live in root work item
 * state, and Dispose releases the two disposable sorted lists.
 */
namespace FTM.Media.Views {
    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.SmartClient.Library;
    using MyFamily.Shared;
    using MyFamily.Shared.Interfaces;
    using System;
    using System.Collections.Generic;
    using FTM.Data;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using FTM.Shared;
    using FTM.Data.Sort;
    using FTM.Data.DB;
    using FTM.Data.DF;

    public class FindMediaDialogPresenter : Presenter<IFindMediaDialog> {
        private MediaListView _mediaListView;
        private IFtmSortedList<IPerson> _personList;
        private IFtmMasterSourceSortedList _masterSourceList;
        private IList<string> _categoryList;
        private IList<string> _mediaList;
        private IList<PersonID> _familyList;
        public IDictionary<int, ListViewItem> CachedPersonItems = new CacheDictionary<int, ListViewItem>(1000);
        public IDictionary<int, ListViewItem> CachedFamilyItems = new CacheDictionary<int, ListViewItem>(1000);
        public IDictionary<int, ListViewItem> CachedMasterSourceItems = new CacheDictionary<int, ListViewItem>(1000);

        [ServiceDependency]
        public IDataService DataService { get; set; }

        /// <summary>
        /// Created on first access through the work item's items collection, then reused for the
        /// presenter's lifetime.
        /// </summary>
        internal MediaListView MediaList {
            get {
                if (this._mediaListView == null) {
                    this._mediaListView = this.WorkItem.Items.AddNew<MediaListView>();
                }
                return this._mediaListView;
            }
        }

        /// <summary>
        /// Kept in root work item state so the chosen view mode outlasts this presenter; -1 means
        /// no mode has been stored yet.
        /// </summary>
        internal int ViewByObject {
            get {
                if (this.WorkItem.RootWorkItem.State["MediaViewByObject"] != null) {
                    return (int)this.WorkItem.RootWorkItem.State["MediaViewByObject"];
                }
                return -1;
            }
            set {
                this.WorkItem.RootWorkItem.State["MediaViewByObject"] = value;
            }
        }

        /// <summary>
        /// Stored under the root state key SelectedCategories, so like ViewByObject it outlives
        /// this presenter.
        /// </summary>
        internal Object SelectedObject {
            get {
                return this.WorkItem.RootWorkItem.State["SelectedCategories"];
            }
            set {
                this.WorkItem.RootWorkItem.State["SelectedCategories"] = value;
            }
        }

        internal IPerson GetPerson(PersonID id) {
            return this.DataService.People.Get(id);
        }

        /// <summary>
        /// Null until GetPersonList completes; the other list properties likewise stay null until
        /// their own loader has filled them.
        /// </summary>
        internal IFtmSortedList<IPerson> PersonList {
            get {
                return this._personList;
            }
        }

        internal IList<PersonID> FamilyList {
            get {
                return this._familyList;
            }
        }


        internal IFtmSortedList<IMasterSource> MasterSourceList {
            get {
                return this._masterSourceList;
            }
        }

        internal IList<string> CategoryList {
            get { return this._categoryList;  }
        }

        internal IList<string> AllMedia {
            get { return this._mediaList; }
        }


        /// <summary>
        /// Prefers a value in this work item's own state and falls back to root state, which
        /// FindMediaDialogController sets after a run that is not in pick-image mode.
        /// </summary>
        internal IMedia LastLinkedMedia {
            get {
                IMedia media = this.WorkItem.State["LastMediaLinked"] as IMedia;
                if (media == null) {
                    media = this.WorkItem.RootWorkItem.State["LastMediaLinked"] as IMedia;
                }

                return media;
            }
        }

        /// <summary>
        /// The list is fixed to the all-media, photos and stories labels, so once built the count
        /// is always 3.
        /// </summary>
        internal Task<int> GetMediaAll() {
            if (this._mediaList != null) {
                // Even the cached branch returns a started task, so callers await both branches
                // the same way.
                return Task.Factory.StartNew(() => this._mediaList.Count, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
            else {
                return Task.Factory.StartNew(() => {
                    this._mediaList = new List<string>() {
                        GlobalStrings.CategoryAll,
                        GlobalStrings.Photos,
                        GlobalStrings.Stories
                    };

                    return this._mediaList.Count;
                }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
        }

        internal Task<int> GetMediaCategory() {
            if (this._categoryList != null) {
                return Task.Factory.StartNew(() => this._categoryList.Count, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
            else {
                return Task.Factory.StartNew(() => {
                    // Fetched once; categories added later are not seen by this presenter, because
                    // the field is never cleared except by recreating it.
                    this._categoryList = this.DataService.GetCategories();
                    return this._categoryList.Count;
                }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
        }

        internal Task<int> GetMasterSourceList() {
            if (this._masterSourceList != null) {
                return Task.Factory.StartNew(() => this._masterSourceList.Count, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
            else {
                // The continuation runs only if the load ran to completion. Otherwise the returned
                // task is cancelled instead of yielding a count, and the field stays null, so a
                // later call loads again.
                return ((IFtmMasterSourceManager)this.DataService.MasterSources).GetSortedByTitle().IgnoreExceptions().ContinueWith<int>((task) => {
                        IFtmMasterSourceSortedList resultSourceList = task.Result;

                        // Two overlapping calls can both see a null field and both load. The later
                        // one to finish disposes the list stored by the earlier one before
                        // replacing it.
                        if (this._masterSourceList != null) {
                            this._masterSourceList.Dispose();
                        }

                        this._masterSourceList = resultSourceList;
                        return this._masterSourceList.Count;
                    }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
        }

        internal Task<int> GetPersonList() {
            if (this._personList != null) {
                return Task.Factory.StartNew(() => this._personList.Count, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
            else {
                return ((IFtmPersonManager)this.DataService.People).GetSortedByName().IgnoreExceptions().ContinueWith<int>((task) => {
                        this._personList = task.Result;
                        return this._personList.Count;
                    }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
        }

        internal Task<int> GetImmediateFamily() {
            if (this._familyList != null) {
                return Task.Factory.StartNew(() => this._familyList.Count, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            }
            else {
                return Task.Factory.StartNew(() => {
                    // Reads the person from root state. With no person it returns 0 and leaves the
                    // list null, so the next call tries again.
                    IPerson selected = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                    if (selected != null) {
                        var family = Utils.GetImmediateFamily(selected);

                        // Sorted by name with the R format, then only IDs are kept; GetPerson
                        // turns an ID back into a person.
                        family.Sort(new PersonNameComparer("R"));

                        this._familyList = family.Select(p => p.ID).ToList();
                        return this._familyList.Count;
                    }

                    return 0;
                });
            }
        }

        internal Task <IFtmMediaSortedList> GetMediaByType(string type, MediaFileFilter filter = MediaFileFilter.All) {
            IFtmMediaManager MediaFacade = this.DataService.Media as IFtmMediaManager;

            Task<IFtmMediaSortedList> task;
            // Only the photos and stories labels get dedicated queries. Any other string,
            // including the all-media label, is passed on as a category name.
            if (type == GlobalStrings.Photos) {
                task =  MediaFacade.GetSortedPhotosMedia(filter);
            }else if (type == GlobalStrings.Stories) {
                task = MediaFacade.GetSortedStoriesMedia(filter);
            }else {
                task = MediaFacade.GetSortedAssociatedMediaFilteredByCategory(type, filter);
            }

            return task;
        }

        internal Task<IFtmMediaSortedList> GetMediaByCategory(string categoryName, MediaFileFilter filter = MediaFileFilter.All) {
            IFtmMediaManager MediaFacade = this.DataService.Media as IFtmMediaManager;

            // The uncategorized label has its own query instead of being treated as a real
            // category name.
            if (categoryName == GlobalStrings.MediaListUncategorized) {
                return MediaFacade.GetSortedUncategorizedMedia(filter);
            }
            else {
                return MediaFacade.GetSortedAssociatedMediaFilteredByCategory(categoryName, filter);
            }
        }

        internal Task<IFtmMediaSortedList> GetMediaByMasterSource(IMasterSource source, MediaFileFilter filter = MediaFileFilter.All) {
            if (source != null) {
                return ((FTM.Data.IMediaManager)source.Media).GetSortedAssociatedMedia(filter, true, false);
            }
            else {
                // A null source asks for media not linked to any master source, taken from the
                // data service's media container.
                IMediaContainer mediaContainer = this.WorkItem.Services.Get<IDataService>(true) as IMediaContainer;

                IFtmMediaManager MediaFacade = mediaContainer.Media as IFtmMediaManager;
                return MediaFacade.GetSortedUnlinkedMasterSourceMedia(filter);
            }
        }

        internal Task<IFtmMediaSortedList> GetMediaByLinkedPerson(IPerson person, MediaFileFilter filter = MediaFileFilter.All) {
            if (person != null) {
                // Same pattern as the master source query, but with different trailing flags:
                // true, true here versus true, false there.
                return ((FTM.Data.IMediaManager)person.Media).GetSortedAssociatedMedia(filter, true, true);
            }
            else {
                IMediaContainer mediaContainer = this.WorkItem.Services.Get<IDataService>(true) as IMediaContainer;
                IFtmMediaManager MediaFacade = mediaContainer.Media as IFtmMediaManager;

                return MediaFacade.GetSortedUnlinkedPersonMedia(filter);
            }
        }

        internal string GetObjectValue(object selected) {
            string objectValue = String.Empty;
            if (selected != null) {
                if (selected is IPerson) {
                    // People use the same R format used to sort family members. Other objects use
                    // their own ToString, and null yields an empty string.
                    objectValue = ((IPerson)selected).ToString("R");
                }
                else {
                    objectValue = selected.ToString();
                }


            }

            return objectValue;
        }

        internal bool IsCategoryUsed(string category) {
            return this.DataService.IsCategoryUsed(CategoryType.Media, category);
        }

        internal void CloseDialog() {
            this.CloseView();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Only the two disposable sorted lists are released. Nulling them means a later
                // loader call rebuilds the list instead of returning a disposed one.
                if (this._masterSourceList != null) {
                    this._masterSourceList.Dispose();
                    this._masterSourceList = null;
                }

                if (this._personList != null) {
                    this._personList.Dispose();
                    this._personList = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
