/*
 * Implements a modal picker in which the user first chooses a grouping (all media, category,
 * master source, linked person or immediate family) and a row in the virtual list on the left, and
 * then picks media items in the MediaListView that the presenter supplies. Changing the combo
 * calls RefreshList, which fetches a row count from the presenter, sets VirtualListSize, and lets
 * lstLists_RetrieveVirtualItem build each row on demand from the presenter's lists, with per-index
 * caches. Selecting a row loads that row's sorted media into the media view. Every asynchronous
 * result is marshalled back through FromCurrentSynchronizationContext, and cancellation sources
 * drop results that belong to an earlier list or selection. The Presenter setter must run before
 * OnLoad, because OnLoad and the handlers dereference _dialogPresenter and _mediaListView.
 */
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using static FTM.Media.Views.FindMediaDialog;

namespace FTM.Media.Views
{
    [SmartPart]
    [ToolboxItem(false)]
    public class FindMediaDialog : UserControl, IFindMediaDialog, ISmartPartInfoProvider
    {
        /// <summary>
        /// Supplies the group lists, row caches and media queries; it is assigned once through
        /// Presenter and disposed in Dispose.
        /// </summary>
        private FindMediaDialogPresenter _dialogPresenter;
        /// <summary>
        /// Media grid obtained from the presenter and docked inside mediaPanel; its selection
        /// becomes SelectedMedia.
        /// </summary>
        private MediaListView _mediaListView;
        /// <summary>
        /// Type-ahead text gathered by lstLists_KeyPress in upper case and consumed and cleared by
        /// delayTimer_Tick.
        /// </summary>
        private string _searchQuery;
        /// <summary>
        /// Grouping that the virtual-item callbacks read; cbxViewBy_SelectedIndexChanged updates it
        /// only after RefreshList has emptied the list.
        /// </summary>
        private int _currentlySelectedListByIndex;
        /// <summary>
        /// Used only by ScheduleHasItems, to queue the per-row "has media" checks.
        /// </summary>
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Token source for the pending ScheduleHasItems checks; RefreshList cancels and replaces
        /// it, so icon updates meant for a previous list are discarded.
        /// </summary>
        private CancellationTokenSource _refreshCts;
        /// <summary>
        /// Token source for the current row's media load; each new row selection cancels it, so a
        /// slower earlier load cannot overwrite a newer one.
        /// </summary>
        private CancellationTokenSource _initViewCts;
        /// <summary>
        /// Task returned by the latest RefreshList; OnLoad chains the restoring of the initial row
        /// onto it.
        /// </summary>
        private Task _refreshTask;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView lstLists;
        private System.Windows.Forms.ComboBox cbxViewBy;
        private System.Windows.Forms.Label lblViewBy;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.ColumnHeader colMedia;
        private System.Windows.Forms.Label lblMediaCount;
        private System.Windows.Forms.TrackBar tbarMediaSize;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.Timer delayTimer;
        private System.Windows.Forms.Panel mediaPanel;
        private System.Windows.Forms.Button buttonAddNewMedia;
        private System.Windows.Forms.Label labelNoItems;

        /// <summary>
        /// Links the presenter and this view and configures the presenter's media grid as a
        /// read-only picker with no delete, edit, details or context menu, unpublished events and
        /// medium thumbnails that ignore the saved size. The first item is auto-selected only when
        /// the presenter has no LastLinkedMedia, because lstLists_SelectedIndexChanged passes that
        /// item as the one to preselect.
        /// </summary>
        [CreateNew]
        public FindMediaDialogPresenter Presenter
        {
            set
            {
                _dialogPresenter = value;
                _dialogPresenter.View = this;

                _mediaListView = _dialogPresenter.MediaList;
                _mediaListView.Dock = DockStyle.Fill;
                _mediaListView.AllowDelete = false;
                _mediaListView.AllowEdit = false;
                _mediaListView.AllowViewDetails = false;
                _mediaListView.MultipleSelect = this.Multiselect;
                _mediaListView.IgnoreSavedMediaSize = true;
                _mediaListView.ImageSize = MediaSize.Medium;
                _mediaListView.PublishEvents = false;
                _mediaListView.SelectFirstItem = _dialogPresenter.LastLinkedMedia == null;
                _mediaListView.ShowContextMenu = false;
                _mediaListView.ItemsSelected += mediaListView_ItemsSelected;
                _mediaListView.SelectedItemsChanged += mediaListView_SelectedItemsChanged;
                _mediaListView.ShowToolTips = true;

                mediaPanel.Controls.Add(_mediaListView);
            }
        }

        /// <summary>
        /// Result of the dialog: OK sets it to the grid's selection and Cancel sets it to null.
        /// </summary>
        public IList<IMedia> SelectedMedia { get; set; }

        /// <summary>
        /// File names of the chosen media in PickImageMode, or files chosen from disk through the
        /// add button.
        /// </summary>
        public IList<string> PickedImages { get; private set; }

        /// <summary>
        /// When set, RefreshList preselects this person's row in the person and family groupings,
        /// and OnLoad does not force the first row.
        /// </summary>
        public IPerson SelectedPerson { get; set; }

        /// <summary>
        /// Restricts the media loaded for a row to pictures and changes the add button caption.
        /// </summary>
        public bool ImagesOnly { get; set; }

        public bool AddMediaEnabled { get; set; }

        /// <summary>
        /// In this mode OK also fills PickedImages, and the add button opens a file chooser instead
        /// of running the new-media command.
        /// </summary>
        public bool PickImageMode { get; set; }

        /// <summary>
        /// Considered only with ImagesOnly, where it selects MediaFileFilter.Pictures instead of
        /// PicturesAndTags.
        /// </summary>
        public bool HideTapFiles { get; set; }

        /// <summary>
        /// Forwards to the media grid. Before a grid exists the getter reports true and the setter
        /// has no effect.
        /// </summary>
        public bool Multiselect
        {
            get
            {
                if (_mediaListView == null)
                {
                    return true;
                }

                return _mediaListView.MultipleSelect;
            }
            set
            {
                if (_mediaListView != null)
                {
                    _mediaListView.MultipleSelect = value;
                }
            }
        }

        /// <summary>
        /// Media list read back from WorkItem state "SelectedMedia" after the new-media command,
        /// used to reselect the new items.
        /// </summary>
        private IList<IMedia> _media;
        /// <summary>
        /// Set to false after adding media, so that the next SelectedItemsChanged replaces the
        /// selection with _media once.
        /// </summary>
        private bool _isDefaultSelected = true;

        /// <summary>
        /// The image list ends up holding a single icon, at index 0, which rows use to show that
        /// they have media.
        /// </summary>
        public FindMediaDialog()
        {
            InitializeComponent();

            // initialize the image lists
            imageList.Images.Add(GlobalResources.media_small);
            imageList.ImageSize = new Size(GlobalResources.media_small.Size.Width, GlobalResources.media_small.Size.Height);
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();

            this.Multiselect = true;

            _taskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(1, false));
        }

        /// <summary>
        /// When the requested type can hold a WindowSmartPartInfo, returns a modal, sizable,
        /// centred window that uses the saved width and height, has a minimum of 600x400 and binds
        /// OK and Cancel as the accept and cancel buttons. Any other type is created through its
        /// parameterless constructor. Both branches then get the dialog title and an empty
        /// description.
        /// </summary>
        public ISmartPartInfo GetSmartPartInfo(Type type)
        {
            ISmartPartInfo info = null;

            if (type.IsAssignableFrom(typeof(Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo)))
            {
                Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo winInfo = new Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo();
                winInfo.Modal = true;
                winInfo.ControlBox = true;
                winInfo.MinimizeBox = false;
                winInfo.MaximizeBox = true;
                winInfo.Width = FTM.Media.Properties.Settings.Default.FindMediaDialogWidth;
                winInfo.Height = FTM.Media.Properties.Settings.Default.FindMediaDialogHeight;
                winInfo.Keys["AcceptButton"] = btnOK;
                winInfo.Keys["CancelButton"] = btnCancel;
                winInfo.Keys["FormBorderStyle"] = FormBorderStyle.Sizable;
                winInfo.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
                winInfo.Keys["ShowInTaskBar"] = false;
                winInfo.Keys["MinimumSize"] = new Size(600, 400);
                winInfo.Keys["SizeGripStyle"] = SizeGripStyle.Show;
                winInfo.Keys["ShowIcon"] = false;
                info = winInfo;
            }
            else
            {
                info = Activator.CreateInstance(type) as ISmartPartInfo;
            }

            info.Description = string.Empty;
            info.Title = GlobalStrings.FindMediaDialogTitle;

            return info;
        }

        /// <summary>
        /// Restores the thumbnail slider and chooses the starting grouping. The presenter's
        /// ViewByObject is used when it is non-negative (OK stores it); otherwise WorkItem state
        /// "SelectedCategories" is used, and failing that the saved setting.
        /// </summary>
        protected override void OnLoad(EventArgs args)
        {
            base.OnLoad(args);

            Cursor cursor = Cursor.Current;
            Cursor = Cursors.WaitCursor;

            tbarMediaSize.Value = (int)_mediaListView.ImageSize;

            int viewByObject = _dialogPresenter.ViewByObject;
            if (viewByObject < 0)
            {
                MediaListFilterType? viewBy = (MediaListFilterType?)_dialogPresenter.WorkItem.State["SelectedCategories"];
                viewByObject = (int)(viewBy != null ? viewBy.Value : (MediaListFilterType)FTM.Media.Properties.Settings.Default.FindMediaDialogListBy);
            }
            // An index beyond the five combo items falls back to the first grouping, and no row is
            // restored.
            if (viewByObject >= cbxViewBy.Items.Count)
            {
                cbxViewBy.SelectedIndex = 0;
            }
            else
            {
                // Setting SelectedIndex raises cbxViewBy_SelectedIndexChanged synchronously, which
                // assigns _refreshTask, so the continuation below attaches to this new refresh and
                // runs after its row count and default selection are applied.
                cbxViewBy.SelectedIndex = viewByObject;
                // Restores the row. A value that parses as an in-range index selects that row,
                // other non-empty text selects the first row with exactly that text, and an empty
                // value picks a default: the first row for All, the last row for categories (the
                // Uncategorized row), and for the other groupings the first row only when no
                // SelectedPerson was already chosen by RefreshList.
                _refreshTask?.ContinueWith(t =>
                {
                    string objectValue = _dialogPresenter.GetObjectValue(_dialogPresenter.SelectedObject);
                    int index = 0;
                    if (int.TryParse(objectValue, out index) && index >= 0 && index < lstLists.Items.Count)
                    {
                        lstLists.Items[index].Selected = true;
                    }
                    else if (!string.IsNullOrEmpty(objectValue))
                    {
                        for (int i = 0; i < lstLists.VirtualListSize; i++)
                        {
                            if (string.Equals(lstLists.Items[i].Text, objectValue))
                            {
                                lstLists.Items[i].Selected = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (lstLists.Items.Count > 0)
                        {
                            if (cbxViewBy.SelectedIndex == (int)MediaListFilterType.All)
                            {
                                lstLists.Items[0].Selected = true;
                            }
                            else if (cbxViewBy.SelectedIndex == (int)MediaListFilterType.MediaCategory)
                            {
                                lstLists.Items[lstLists.Items.Count - 1].Selected = true;
                            }
                            else if (SelectedPerson == null)
                            {
                                lstLists.Items[0].Selected = true;
                            }
                        }
                    }
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
            }

            // The cursor is restored at once. The row-selection handler shows its own wait cursor
            // while media load.
            Cursor = cursor;

            // The add button shows only when AddMediaEnabled is set, and its caption follows
            // ImagesOnly.
            this.buttonAddNewMedia.Visible = this.AddMediaEnabled;
            this.buttonAddNewMedia.Text = this.ImagesOnly ? GlobalStrings.AddNewPicture : GlobalStrings.AddNewMedia;
        }

        /// <summary>
        /// Saves the hosting window's size so that GetSmartPartInfo reopens at that size, and
        /// widens the single column to the list width minus a scrollbar and a 4-pixel margin.
        /// </summary>
        protected override void OnSizeChanged(EventArgs args)
        {
            base.OnSizeChanged(args);

            Control parent = Parent;
            if (parent != null)
            {
                FTM.Media.Properties.Settings.Default.FindMediaDialogWidth = parent.Width;
                FTM.Media.Properties.Settings.Default.FindMediaDialogHeight = parent.Height;
            }

            this.lstLists.Columns[0].Width = this.lstLists.Width - SystemInformation.VerticalScrollBarWidth - 4;
        }

        /// <summary>
        /// Persists the grouping for the next opening, writing only when it differs from the stored
        /// value.
        /// </summary>
        protected override void OnLeave(EventArgs args)
        {
            if (FTM.Media.Properties.Settings.Default.FindMediaDialogListBy != cbxViewBy.SelectedIndex)
            {
                FTM.Media.Properties.Settings.Default.FindMediaDialogListBy = cbxViewBy.SelectedIndex;
            }

            base.OnLeave(args);
        }

        /// <summary>
        /// F1 always opens help and is reported as handled, whatever the base class returned.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message message, Keys keys)
        {
            bool processed = base.ProcessCmdKey(ref message, keys);

            if (keys == Keys.F1)
            {
                btnHelp_Click(null, null);
                processed = true;
            }

            return processed;
        }

        /// <summary>
        /// Cancels the pending has-items checks before the presenter and the designer components
        /// are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _refreshCts?.Cancel();
                _refreshCts?.Dispose();
                _refreshCts = null;

                if (_dialogPresenter != null)
                {
                    _dialogPresenter.Dispose();
                    _dialogPresenter = null;
                }

                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Rebuilds the left list for a grouping. It cancels the old has-items checks, empties the
        /// list and the three row caches so no stale row survives, and starts the presenter query
        /// whose result is the number of rows. Every grouping except All starts count at 1 to
        /// reserve the trailing Uncategorized or Unlinked row, which RetrieveVirtualItem serves at
        /// index VirtualListSize-1: a category query yielding 5 gives VirtualListSize 6, with
        /// categories in rows 0–4 and Uncategorized in row 5.
        /// </summary>
        private Task RefreshList(MediaListFilterType selectedFilter)
        {
            int selectedIndex = 0;

            int count = 0;

            Task<int> task = null;

            _refreshCts?.Cancel();
            _refreshCts?.Dispose();
            _refreshCts = new CancellationTokenSource();

            lstLists.VirtualListSize = 0;

            _dialogPresenter.CachedMasterSourceItems.Clear();
            _dialogPresenter.CachedPersonItems.Clear();
            _dialogPresenter.CachedFamilyItems.Clear();

            // A presenter call that throws synchronously leaves task null, so the empty-list
            // fallback is returned.
            try
            {
                switch (selectedFilter)
                {
                    case MediaListFilterType.All:
                        count = 0;
                        task = _dialogPresenter.GetMediaAll();
                        break;
                    case MediaListFilterType.MediaCategory:
                        count = 1;
                        task = _dialogPresenter.GetMediaCategory();
                        break;
                    case MediaListFilterType.MasterSource:
                        count = 1;
                        task = _dialogPresenter.GetMasterSourceList();
                        break;
                    case MediaListFilterType.LinkedPerson:
                        count = 1;
                        task = _dialogPresenter.GetPersonList();
                        break;
                    case MediaListFilterType.ImmediateFamily:
                        count = 1;
                        task = _dialogPresenter.GetImmediateFamily();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }

            if (task != null)
            {
                // Runs on the UI context only when the query completes successfully. It applies
                // the row count and selects the default row inside BeginUpdate/EndUpdate.
                return task.IgnoreExceptions().ContinueWith(task1 =>
                {
                    lstLists.BeginUpdate();
                    count += task1.Result;
                    lstLists.VirtualListSize = count;

                    // LinkedPerson looks up the person's ID in PersonList, and ImmediateFamily
                    // matches the person's "R"-formatted name in FamilyList. An index that is not
                    // found is reset to 0 by SelectListViewItem.
                    if (SelectedPerson != null)
                    {
                        if (selectedFilter == MediaListFilterType.LinkedPerson)
                        {
                            selectedIndex = _dialogPresenter.PersonList.IndexOf((int)SelectedPerson.ID);
                        }
                        else if (selectedFilter == MediaListFilterType.ImmediateFamily)
                        {
                            var formatInfo = new PersonFormatInfo { DefaultFormat = "R" };
                            selectedIndex = _dialogPresenter.FamilyList.FindIndex(
                                _dialogPresenter.DataService.People.Get,
                                SelectedPerson.ToString("R"),
                                formatInfo,
                                false,
                                true);
                        }
                    }

                    SelectListViewItem(selectedIndex);
                    lstLists.EndUpdate();
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
            }

            // An unknown grouping or a failed start leaves the list empty, but it still returns a
            // task that callers can chain onto.
            return Task.Factory.StartNew(() =>
            {
                lstLists.BeginUpdate();
                lstLists.VirtualListSize = 0;
                lstLists.EndUpdate();
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Selects, focuses and scrolls to a row. An out-of-range index, such as -1 from a failed
        /// lookup, becomes 0, and an empty list is left alone.
        /// </summary>
        private void SelectListViewItem(int index)
        {
            if (lstLists.VirtualListSize == 0)
                return;

            if (index < 0 || lstLists.VirtualListSize <= index)
            {
                index = 0;
            }

            lstLists.Items[index].Selected = true;
            lstLists.FocusedItem = lstLists.Items[index];
            lstLists.EnsureVisible(index);
        }

        /// <summary>
        /// Casts the slider position (0–4) straight to MediaSize.
        /// </summary>
        private void UpdateThumbSize(int size)
        {
            this._mediaListView.ChangeThumbSize((MediaSize)size);
        }

        /// <summary>
        /// Activating items in the grid acts as OK and then closes the dialog through the
        /// presenter.
        /// </summary>
        private void mediaListView_ItemsSelected(object sender, EventArgs args)
        {
            btnOK_Click(sender, args);
            _dialogPresenter.CloseDialog();
        }

        /// <summary>
        /// OK is enabled only while the grid has a selection.
        /// </summary>
        private void mediaListView_SelectedItemsChanged(object sender, MediaEventArgs args)
        {
            this.btnOK.Enabled = this._mediaListView.SelectedItems != null && this._mediaListView.SelectedItems.Count > 0;
            // After media are added, the first change replaces the selection with the new items
            // and moves them to the top. The flag is reset first, so a change raised by setting
            // SelectedItems skips this block.
            if (!_isDefaultSelected)
            {
                _isDefaultSelected = true;
                this._mediaListView.Select();
                this._mediaListView.SelectedItems = this._media;
                this._mediaListView.MoveItemsFirst();
            }
        }

        /// <summary>
        /// Each key press restarts the 500 ms timer, so the search runs only after typing pauses.
        /// </summary>
        private void lstLists_KeyPress(object sender, KeyPressEventArgs args)
        {
            delayTimer.Stop();

            _searchQuery += args.KeyChar.ToString().ToUpper();
            delayTimer.Start();
        }

        /// <summary>
        /// The combo starts out of the tab order and joins it once the list has been focused.
        /// </summary>
        private void lstLists_Enter(object sender, EventArgs args)
        {
            cbxViewBy.TabStop = true;
        }

        /// <summary>
        /// Loads media for the selected row. The row's Tag decides the query: a string for All and
        /// categories (including the Uncategorized text), an IMasterSource, or a person. On the
        /// trailing Unlinked row of a source or person grouping the Tag is a string, so the cast
        /// passes null to the presenter.
        /// </summary>
        private void lstLists_SelectedIndexChanged(object sender, EventArgs args)
        {
            if (lstLists.SelectedIndices.Count == 0)
                return;

            this.Cursor = Cursors.WaitCursor;

            var selectedItem = lstLists.Items[lstLists.SelectedIndices[0]].Tag;

            Task<FTM.Data.Sort.IFtmMediaSortedList> getMediaTask = null;

            // ImagesOnly with HideTapFiles gives Pictures, ImagesOnly alone gives PicturesAndTags,
            // and otherwise NoFilter is used.
            var mediaFileFilter = this.ImagesOnly
                    ? this.HideTapFiles ? MediaFileFilter.Pictures : MediaFileFilter.PicturesAndTags
                    : MediaFileFilter.NoFilter;

            switch ((MediaListFilterType)cbxViewBy.SelectedIndex)
            {
                case MediaListFilterType.All:
                    getMediaTask = _dialogPresenter.GetMediaByType(selectedItem as string, mediaFileFilter);
                    break;

                case MediaListFilterType.MediaCategory:
                    getMediaTask = _dialogPresenter.GetMediaByCategory(selectedItem as string, mediaFileFilter);
                    break;

                case MediaListFilterType.MasterSource:
                    getMediaTask = _dialogPresenter.GetMediaByMasterSource(selectedItem as IMasterSource, mediaFileFilter);
                    break;

                case MediaListFilterType.LinkedPerson:
                case MediaListFilterType.ImmediateFamily:
                    getMediaTask = _dialogPresenter.GetMediaByLinkedPerson(selectedItem as TaldaTor.Shared.Interfaces.IPerson, mediaFileFilter);
                    break;

                default:
                    break;
            }

            if (getMediaTask == null)
                return;

            // Both continuations below take this token, so picking another row before loading
            // finishes drops the earlier results.
            _initViewCts?.Cancel();
            _initViewCts?.Dispose();
            _initViewCts = new CancellationTokenSource();
            CancellationToken initViewToken = _initViewCts.Token;

            getMediaTask.IgnoreExceptions().ContinueWith(task =>
            {
                // LastLinkedMedia is passed as the item to preselect in the grid.
                var items = new List<IMedia> { _dialogPresenter.LastLinkedMedia };
                using (FTM.Data.Sort.IFtmMediaSortedList mediaItems = task.Result)
                {
                    _mediaListView.InitializeView(mediaItems, items).ContinueWith(_ =>
                    {
                        // Updates the count label and shows the "no items" hint only when the list
                        // is empty and adding media is enabled.
                        int numUsed = _mediaListView.MediaCollection?.Count ?? 0;
                        lblMediaCount.Text = string.Format(GlobalStrings.MediaItems, numUsed);

                        labelNoItems.Visible = numUsed == 0 && AddMediaEnabled;

                        this.Cursor = Cursors.Default;
                    }, initViewToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }, initViewToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Set true the first time building a row throws.
        /// </summary>
        private bool assertShown = false;
        /// <summary>
        /// Supplies each virtual row on demand for the grouping in _currentlySelectedListByIndex.
        /// Master-source, person and family rows are cached by index because ScheduleHasItems later
        /// sets the icon on that same ListViewItem instance, and returning the cached instance
        /// keeps the icon. With 3 people and VirtualListSize 4, indices 0–2 are people and index 3
        /// is Unlinked.
        /// </summary>
        private void lstLists_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs args)
        {
            try
            {
                bool unlinked = false;

                switch ((MediaListFilterType)_currentlySelectedListByIndex)
                {
                    case MediaListFilterType.All:
                        if ((args.ItemIndex < lstLists.VirtualListSize) && _dialogPresenter.AllMedia != null && _dialogPresenter.AllMedia.Count > 0)
                        {
                            var item = _dialogPresenter.AllMedia[args.ItemIndex];
                            args.Item = new ListViewItem(item);
                            args.Item.Tag = item;
                        }
                        break;

                    case MediaListFilterType.MediaCategory:
                        // Any index past the category data, including the reserved last row,
                        // becomes the Uncategorized row. Used categories get the icon immediately.
                        if (args.ItemIndex < lstLists.VirtualListSize - 1 && _dialogPresenter.CategoryList != null && _dialogPresenter.CategoryList.Count > 0)
                        {
                            if (_dialogPresenter.CategoryList.Count > args.ItemIndex)
                            {
                                var item = _dialogPresenter.CategoryList[args.ItemIndex];
                                args.Item = new ListViewItem(item);
                                args.Item.Tag = item;

                                if (_dialogPresenter.IsCategoryUsed(item))
                                {
                                    args.Item.ImageIndex = 0;
                                }
                            }
                        }
                        else
                        {
                            args.Item = new ListViewItem(GlobalStrings.MediaListUncategorized);
                            args.Item.Tag = GlobalStrings.MediaListUncategorized;
                        }
                        break;

                    case MediaListFilterType.MasterSource:
                        if (_dialogPresenter.CachedMasterSourceItems.ContainsKey(args.ItemIndex))
                        {
                            args.Item = _dialogPresenter.CachedMasterSourceItems[args.ItemIndex];
                            return;
                        }

                        // Indexes outside the source data, including the reserved last one, fall
                        // through to the shared Unlinked row below.
                        if (args.ItemIndex < lstLists.VirtualListSize - 1 && _dialogPresenter.MasterSourceList != null && _dialogPresenter.MasterSourceList.Count > 0)
                        {
                            var item = _dialogPresenter.MasterSourceList[args.ItemIndex];
                            string text = item.ToString();
                            args.Item = new ListViewItem(text);
                            args.Item.Tag = item;

                            IMediaContainer mc = item as IMediaContainer;
                            ScheduleHasItems(args, mc);

                            _dialogPresenter.CachedMasterSourceItems.Add(args.ItemIndex, args.Item);
                        }
                        else
                        {
                            unlinked = true;
                        }
                        
                        break;

                    case MediaListFilterType.LinkedPerson:
                        if (_dialogPresenter.CachedPersonItems.ContainsKey(args.ItemIndex))
                        {
                            args.Item = _dialogPresenter.CachedPersonItems[args.ItemIndex];
                            return;
                        }

                        if (args.ItemIndex < lstLists.VirtualListSize - 1 && _dialogPresenter.PersonList != null && _dialogPresenter.PersonList.Count > 0)
                        {
                            var person = _dialogPresenter.PersonList[args.ItemIndex];

                            // A null person produces no item, so that index gets the empty
                            // fallback row and is not cached.
                            if (person != null)
                            {
                                args.Item = new ListViewItem(person.ToString("R"));
                                args.Item.Tag = person;

                                IMediaContainer mc = person as IMediaContainer;
                                ScheduleHasItems(args, mc);

                                _dialogPresenter.CachedPersonItems.Add(args.ItemIndex, args.Item);
                            }
                        }
                        else
                        {
                            unlinked = true;
                        }
                        break;

                    case MediaListFilterType.ImmediateFamily:
                        if (_dialogPresenter.CachedFamilyItems.ContainsKey(args.ItemIndex))
                        {
                            args.Item = _dialogPresenter.CachedFamilyItems[args.ItemIndex];
                            return;
                        }

                        if (args.ItemIndex < lstLists.VirtualListSize - 1 && _dialogPresenter.FamilyList != null && _dialogPresenter.FamilyList.Count > 0)
                        {
                            // Family entries are resolved to a person through the presenter before
                            // being displayed.
                            var person = _dialogPresenter.GetPerson(_dialogPresenter.FamilyList[args.ItemIndex]);

                            if (person != null)
                            {
                                args.Item = new ListViewItem(person.ToString("R"));
                                args.Item.Tag = person;

                                IMediaContainer mc = person as IMediaContainer;
                                ScheduleHasItems(args, mc);

                                _dialogPresenter.CachedFamilyItems.Add(args.ItemIndex, args.Item);
                            }
                        }
                        else
                        {
                            unlinked = true;
                        }
                        break;
                }

                if (unlinked)
                {
                    args.Item = new ListViewItem(GlobalStrings.MediaListUnlinked);
                    args.Item.Tag = GlobalStrings.MediaListUnlinked;
                }
            }
            catch (Exception)
            {
                if (!assertShown)
                {
                    assertShown = true;
                }
            }

            // The ListView needs an item for every index, so a failure or missing data yields a
            // blank row.
            if (args.Item == null)
            {
                args.Item = new ListViewItem(string.Empty);
            }
        }

        /// <summary>
        /// Maps text to a row index for the ListView's own lookups, such as FindItemWithText in
        /// SelectСhosenItem. The Uncategorized and Unlinked texts map to the list Count, which
        /// matches the trailing index used by RetrieveVirtualItem. Person lists that are
        /// IFtmPersonSortedList use its name search, and other cases scan the rows one by one.
        /// </summary>
        private void lstLists_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
        {
            MediaListFilterType filter = (MediaListFilterType)_currentlySelectedListByIndex;

            switch (filter)
            {
                case MediaListFilterType.All:
                    e.Index = this._dialogPresenter.AllMedia.IndexOf(e.Text);
                    break;
                case MediaListFilterType.MediaCategory:
                    e.Index = string.Equals(e.Text, GlobalStrings.MediaListUncategorized) ? this._dialogPresenter.CategoryList.Count : this._dialogPresenter.CategoryList.IndexOf(e.Text);
                    break;
                case MediaListFilterType.LinkedPerson:
                    if (string.Equals(e.Text, GlobalStrings.MediaListUnlinked))
                    {
                        e.Index = this._dialogPresenter.PersonList.Count;
                    }
                    else
                    {
                        FTM.Data.Sort.IFtmPersonSortedList peopleSortedList = this._dialogPresenter.PersonList as FTM.Data.Sort.IFtmPersonSortedList;
                        if (peopleSortedList != null)
                        {
                            e.Index = peopleSortedList.FindFirstIndexAmongName(e.Text, true);
                        }
                        else
                        {
                            var lvi = FilterSelectUnlinked(e.Text);
                            e.Index = lvi?.Index ?? -1;
                        }
                    }
                    
                    break;
                case MediaListFilterType.MasterSource:
                    if (string.Equals(e.Text, GlobalStrings.MediaListUnlinked))
                        e.Index = this._dialogPresenter.MasterSourceList.Count;
                    else
                    {
                        var lvi = FilterSelectUnlinked(e.Text);
                        e.Index = lvi?.Index ?? -1;
                    }

                    break;
                case MediaListFilterType.ImmediateFamily:
                    if (string.Equals(e.Text, GlobalStrings.MediaListUnlinked))
                        e.Index = this._dialogPresenter.FamilyList.Count;
                    else
                    {
                        var lvi = FilterSelectUnlinked(e.Text);
                        e.Index = lvi?.Index ?? -1;
                    }
                    break;
                default:
                    {
                        var lvi = FilterSelectUnlinked(e.Text);
                        e.Index = lvi?.Index ?? -1;
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Checks in the background whether a row's container has media. The current refresh token
        /// is captured so that the check and its UI continuation are skipped once the list is
        /// rebuilt. A null container counts as having no media. On success, the cached row gets
        /// icon 0 and just that row is redrawn.
        /// </summary>
        private void ScheduleHasItems(RetrieveVirtualItemEventArgs args, IMediaContainer mc)
        {
            CancellationToken cancellationToken = _refreshCts.Token;

            this._taskFactory.StartNew(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();

                return mc?.Media?.HasItems ?? false;
            }, cancellationToken).ContinueWith(task =>
            {
                if (!cancellationToken.IsCancellationRequested && task.Result)
                {
                    args.Item.ImageIndex = 0;
                    lstLists.RedrawItems(args.ItemIndex, args.ItemIndex, true);
                }
            }, cancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }
        
        /// <summary>
        /// RefreshList empties the list synchronously, so no row can be built with the old grouping
        /// before the index below is updated. Rows are requested only after its continuation sets
        /// the new size.
        /// </summary>
        private void cbxViewBy_SelectedIndexChanged(object sender, EventArgs args)
        {
            _refreshTask = RefreshList((MediaListFilterType)cbxViewBy.SelectedIndex);
            _refreshTask.IgnoreExceptions();
            _currentlySelectedListByIndex = cbxViewBy.SelectedIndex;
        }

        private void tbarMediaSize_Scroll(object sender, EventArgs args)
        {
            UpdateThumbSize(tbarMediaSize.Value);
        }

        /// <summary>
        /// Runs before the dialog closes with DialogResult.OK. With no selection nothing changes.
        /// It also stores the grouping and row index in the presenter, which OnLoad uses to restore
        /// them the next time the dialog opens.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs args)
        {
            if (_mediaListView.SelectedItems.Count > 0)
            {
                this.SelectedMedia = this._mediaListView.SelectedItems;
                if (this.PickImageMode)
                {
                    this.PickedImages = this._mediaListView.SelectedItems.Select(m => m.Filename).ToList();
                }

                if (lstLists.SelectedIndices.Count > 0)
                {
                    _dialogPresenter.ViewByObject = cbxViewBy.SelectedIndex;
                    _dialogPresenter.SelectedObject = lstLists.SelectedIndices[0];
                }
            }
        }

        /// <summary>
        /// Only SelectedMedia is cleared. PickedImages keeps any earlier value.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs args)
        {
            SelectedMedia = null;
        }

        private void btnHelp_Click(object sender, EventArgs args)
        {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        /// <summary>
        /// The timer is stopped so that it fires once per pause. The first row whose text starts
        /// with the query (ignoring case) is selected and scrolled so that it sits five rows below
        /// the top when possible: a match at 12 puts row 7 on top, and a match at 3 keeps row 3 on
        /// top. The query is then cleared whether or not anything matched.
        /// </summary>
        private void delayTimer_Tick(object sender, EventArgs args)
        {
            try
            {
                delayTimer.Stop();

                if (_searchQuery.Length > 0)
                {
                    for (int i = 0; i < lstLists.Items.Count; i++)
                    {
                        if (lstLists.Items[i].Text.StartsWith(_searchQuery, StringComparison.CurrentCultureIgnoreCase))
                        {
                            lstLists.Items[i].Selected = true;
                            lstLists.Items[i].Focused = true;
                            lstLists.TopItem = i > 4 ? lstLists.Items[i - 5] : lstLists.Items[i];
                            break;
                        }
                    }

                    _searchQuery = string.Empty;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// In normal mode, clears the WorkItem state keys so that the "MediaNewMedia" command
        /// starts without a preset category, media or container. The finally block restores
        /// SelectedCategories even if the command throws, then reads back "SelectedMedia" and
        /// refreshes the list so the new media can be reselected.
        /// </summary>
        private void buttonAddNewMedia_Click(object sender, EventArgs e)
        {
            if (!this.PickImageMode)
            {
                object viewBy = this._dialogPresenter.WorkItem.State["SelectedCategories"];
                try
                {
                    this._dialogPresenter.WorkItem.State["SelectedCategories"] = null;
                    this._dialogPresenter.WorkItem.State["SelectedMedia"] = null;
                    this._dialogPresenter.WorkItem.State["SelectedMediaContainer"] = null;
                    this._dialogPresenter.WorkItem.Commands["MediaNewMedia"].Execute();
                }
                finally
                {
                    this._dialogPresenter.WorkItem.State["SelectedCategories"] = viewBy;
                    _media = _dialogPresenter.WorkItem.State["SelectedMedia"] as IList<IMedia>;
                    this._isDefaultSelected = false;
                    // After the refresh, selects the row that should contain the first new item,
                    // which in turn loads its media into the grid.
                    RefreshList((MediaListFilterType)this.cbxViewBy.SelectedIndex).ContinueWith(
                        (t) =>
                        {
                            if (_media != null)
                            {
                                SelectСhosenItem(_media.FirstOrDefault());
                            }
                        }
                        , CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext()
                    );
                }
            }
            else
            {
                // In pick mode, a single file is chosen from disk, and the dialog closes only when
                // at least one file was returned.
                SelectMediaHelper mediaHelper = new SelectMediaHelper { ImagesOnly = this.ImagesOnly, Multiselect = false };
                IList<string> files = mediaHelper.SelectFiles();

                if (files.Any())
                {
                    this.PickedImages = files.ToList();
                    this._dialogPresenter.CloseDialog();
                }
            }
        }

        /// <summary>
        /// Finds the row text for the media in the current grouping and selects that row.
        /// FindItemWithText with an exact match is answered by lstLists_SearchForVirtualItem.
        /// </summary>
        private void SelectСhosenItem(IMedia media)
        {
            var filterByText = GetFilterByItem(media);

            if (string.IsNullOrEmpty(filterByText))
            {
                return;
            }

            var item = this.lstLists.FindItemWithText(filterByText, false, 0, false);

            this.UpdateListView(item);
            
        }

        /// <summary>
        /// Returns the label of the row that should hold the media: the All text, the media's last
        /// category or Uncategorized, or Unlinked for the source and person groupings. Null media
        /// gives an empty string, which the caller treats as "do nothing".
        /// </summary>
        private string GetFilterByItem(IMedia media)
        {
            var filterByText = string.Empty;

            if (media == null)
                return filterByText;
            List<string> mediaCategories;
            switch (this.cbxViewBy.SelectedIndex)
            {
                case (int)MediaListFilterType.All:
                    filterByText = GlobalStrings.All;
                    break;
                case (int)MediaListFilterType.MediaCategory:
                    mediaCategories = media.Categories.ToList();
                    filterByText = mediaCategories != null && mediaCategories.Count > 0 ? mediaCategories.LastOrDefault() : GlobalStrings.MediaListUncategorized;
                    break;
                case (int)MediaListFilterType.LinkedPerson:
                case (int)MediaListFilterType.MasterSource:
                case (int)MediaListFilterType.ImmediateFamily:
                    filterByText = GlobalStrings.MediaListUnlinked;
                    break;
            }

            return filterByText;
        }

        /// <summary>
        /// Scans the rows in order and returns the first whose text equals the filter exactly, or
        /// null. Each access in virtual mode fetches the row through RetrieveVirtualItem.
        /// </summary>
        private ListViewItem FilterSelectUnlinked(string filter)
        {
            ListViewItem lvi = null;
            for (int i = 0; i < this.lstLists.Items.Count; i++)
            {
                lvi = this.lstLists.Items[i];
                if (filter.Equals(lvi.Text))
                    break;
                lvi = null;
            }

            return lvi;
        }

        /// <summary>
        /// Selects and scrolls to the row, then calls the selection handler directly so that the
        /// row's media are loaded.
        /// </summary>
        private void UpdateListView(ListViewItem item)
        {
            if (item == null)
                return;

            item.Focused = true;
            item.Selected = true;
            item.EnsureVisible();
            lstLists_SelectedIndexChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Designer layout. lstLists runs in virtual mode with single selection and owns the small
        /// image list. The five combo items are cast by position to MediaListFilterType throughout
        /// this class. The slider spans 0–4 starting at 2, the type-ahead timer waits 500 ms, and
        /// OK and Cancel carry the dialog results.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ColumnHeader colCategories;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindMediaDialog));
            this.lstLists = new System.Windows.Forms.ListView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.cbxViewBy = new System.Windows.Forms.ComboBox();
            this.lblViewBy = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.lblMediaCount = new System.Windows.Forms.Label();
            this.colMedia = new System.Windows.Forms.ColumnHeader();
            this.tbarMediaSize = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.mediaPanel = new System.Windows.Forms.Panel();
            this.labelNoItems = new System.Windows.Forms.Label();
            this.buttonAddNewMedia = new System.Windows.Forms.Button();
            this.delayTimer = new System.Windows.Forms.Timer(this.components);
            colCategories = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this.tbarMediaSize)).BeginInit();
            this.mediaPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // colCategories
            // 
            resources.ApplyResources(colCategories, "colCategories");
            // 
            // lstLists
            // 
            resources.ApplyResources(this.lstLists, "lstLists");
            this.lstLists.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            colCategories});
            this.lstLists.FullRowSelect = true;
            this.lstLists.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstLists.HideSelection = false;
            this.lstLists.MultiSelect = false;
            this.lstLists.Name = "lstLists";
            this.helpProvider.SetShowHelp(this.lstLists, ((bool)(resources.GetObject("lstLists.ShowHelp"))));
            this.lstLists.ShowItemToolTips = true;
            this.lstLists.SmallImageList = this.imageList;
            this.lstLists.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lstLists.UseCompatibleStateImageBehavior = false;
            this.lstLists.View = System.Windows.Forms.View.Details;
            this.lstLists.VirtualMode = true;
            this.lstLists.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lstLists_RetrieveVirtualItem);
            this.lstLists.SearchForVirtualItem += new System.Windows.Forms.SearchForVirtualItemEventHandler(this.lstLists_SearchForVirtualItem);
            this.lstLists.SelectedIndexChanged += new System.EventHandler(this.lstLists_SelectedIndexChanged);
            this.lstLists.Enter += new System.EventHandler(this.lstLists_Enter);
            this.lstLists.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lstLists_KeyPress);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList, "imageList");
            this.imageList.TransparentColor = System.Drawing.Color.White;
            // 
            // cbxViewBy
            // 
            this.cbxViewBy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxViewBy.FormattingEnabled = true;
            this.cbxViewBy.Items.AddRange(new object[] {
            resources.GetString("cbxViewBy.Items"),
            resources.GetString("cbxViewBy.Items1"),
            resources.GetString("cbxViewBy.Items2"),
            resources.GetString("cbxViewBy.Items3"),
            resources.GetString("cbxViewBy.Items4")});
            resources.ApplyResources(this.cbxViewBy, "cbxViewBy");
            this.cbxViewBy.Name = "cbxViewBy";
            this.helpProvider.SetShowHelp(this.cbxViewBy, ((bool)(resources.GetObject("cbxViewBy.ShowHelp"))));
            this.cbxViewBy.TabStop = false;
            this.cbxViewBy.SelectedIndexChanged += new System.EventHandler(this.cbxViewBy_SelectedIndexChanged);
            // 
            // lblViewBy
            // 
            resources.ApplyResources(this.lblViewBy, "lblViewBy");
            this.lblViewBy.Name = "lblViewBy";
            this.helpProvider.SetShowHelp(this.lblViewBy, ((bool)(resources.GetObject("lblViewBy.ShowHelp"))));
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.helpProvider.SetShowHelp(this.btnOK, ((bool)(resources.GetObject("btnOK.ShowHelp"))));
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.helpProvider.SetShowHelp(this.btnCancel, ((bool)(resources.GetObject("btnCancel.ShowHelp"))));
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.helpProvider.SetShowHelp(this.btnHelp, ((bool)(resources.GetObject("btnHelp.ShowHelp"))));
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // lblMediaCount
            // 
            resources.ApplyResources(this.lblMediaCount, "lblMediaCount");
            this.lblMediaCount.Name = "lblMediaCount";
            this.helpProvider.SetShowHelp(this.lblMediaCount, ((bool)(resources.GetObject("lblMediaCount.ShowHelp"))));
            // 
            // colMedia
            // 
            resources.ApplyResources(this.colMedia, "colMedia");
            // 
            // tbarMediaSize
            // 
            resources.ApplyResources(this.tbarMediaSize, "tbarMediaSize");
            this.tbarMediaSize.LargeChange = 1;
            this.tbarMediaSize.Maximum = 4;
            this.tbarMediaSize.Name = "tbarMediaSize";
            this.helpProvider.SetShowHelp(this.tbarMediaSize, ((bool)(resources.GetObject("tbarMediaSize.ShowHelp"))));
            this.tbarMediaSize.Value = 2;
            this.tbarMediaSize.Scroll += new System.EventHandler(this.tbarMediaSize_Scroll);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.helpProvider.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // mediaPanel
            // 
            resources.ApplyResources(this.mediaPanel, "mediaPanel");
            this.mediaPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mediaPanel.Controls.Add(this.labelNoItems);
            this.helpProvider.SetHelpKeyword(this.mediaPanel, resources.GetString("mediaPanel.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.mediaPanel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("mediaPanel.HelpNavigator"))));
            this.mediaPanel.Name = "mediaPanel";
            this.helpProvider.SetShowHelp(this.mediaPanel, ((bool)(resources.GetObject("mediaPanel.ShowHelp"))));
            // 
            // labelNoItems
            // 
            this.labelNoItems.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.labelNoItems, "labelNoItems");
            this.labelNoItems.ForeColor = System.Drawing.SystemColors.GrayText;
            this.labelNoItems.Name = "labelNoItems";
            // 
            // buttonAddNewMedia
            // 
            resources.ApplyResources(this.buttonAddNewMedia, "buttonAddNewMedia");
            this.buttonAddNewMedia.Name = "buttonAddNewMedia";
            this.helpProvider.SetShowHelp(this.buttonAddNewMedia, ((bool)(resources.GetObject("buttonAddNewMedia.ShowHelp"))));
            this.buttonAddNewMedia.UseVisualStyleBackColor = true;
            this.buttonAddNewMedia.Click += new System.EventHandler(this.buttonAddNewMedia_Click);
            // 
            // delayTimer
            // 
            this.delayTimer.Interval = 500;
            this.delayTimer.Tick += new System.EventHandler(this.delayTimer_Tick);
            // 
            // FindMediaDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonAddNewMedia);
            this.Controls.Add(this.mediaPanel);
            this.Controls.Add(this.lblViewBy);
            this.Controls.Add(this.tbarMediaSize);
            this.Controls.Add(this.lblMediaCount);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbxViewBy);
            this.Controls.Add(this.lstLists);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "FindMediaDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            ((System.ComponentModel.ISupportInitialize)(this.tbarMediaSize)).EndInit();
            this.mediaPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
