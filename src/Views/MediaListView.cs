/*
 * Hosts a thumbnail grid of media items inside a user control and routes the grid's input,
 * drag-and-drop, keyboard shortcuts and context-menu clicks to a presenter that performs the media
 * operations. A MediaCollection holds the items and the current selection, and every
 * CollectionChanged on it triggers a rebind that pushes the collection, cell size and badge counts
 * into the grid. Selection changes are snapshotted and sent both to the presenter (when
 * PublishEvents is on) and to the SelectedItemsChanged event. Most permission properties combine a
 * local flag with the data service's read-only state, and the context menu recomputes each item's
 * visibility and enablement every time it opens. The presenter is injected after construction, so
 * members that use it assume it has already been set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Data.Linq.Data;
using FTM.Data.Sort;
using FTM.Media.Properties;
using FTM.Media.Views.Helpers;
using FTM.Media.Views.Internal;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Libs;
using static FTM.Shared.Utils;
using Microsoft.Practices.CompositeUI.BlockServices;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using FTM.Data.Invokers;
using FTM.Data.Commands;
using VideoTool;
using FTM.Data.Commands.SourceCitation;
using Size = System.Drawing.Size;
using FTM.Data.Commands.Events;
using System.Diagnostics;
using FTM.Shared.Extentions;
using FTM.Shared.Controls.Forms;
using InstallerLib;

namespace FTM.Media.Views
{
  /// <summary>
  /// Composite UI smart part that wraps a virtual-mode DataGridView-based media control; the
  /// presenter gets a back-reference to this view when it is injected.
  /// </summary>
  [SmartPart]
  [ToolboxItem(false)]
  public class MediaListView : UserControl, IMediaListView
  {

    #region Delegates and Events

    /// <summary>
    /// Raised on a double-click when details can't be opened, either because storage is read-only
    /// or because viewing details is not allowed.
    /// </summary>
    public event EventHandler ItemsSelected;

    /// <summary>
    /// Carries a copied list of the selection, so handlers may keep it after later selection
    /// changes.
    /// </summary>
    public event EventHandler<MediaEventArgs> SelectedItemsChanged;

    /// <summary>
    /// Raised by ChangeThumbSize before ImageSize is updated and the grid rebound.
    /// </summary>
    public event EventHandler<EventArgs<MediaSize>> ThumbnailSizeChanged;

    #endregion Delegates and Events

    private MediaListViewControl _mediaControl;

    private MediaListViewPresenter _mediaPresenter;

    private MediaCollection _mediaCollection;

    /// <summary>
    /// Current thumbnail size; the grid's cell size is derived from it through MediaCache on every
    /// rebind.
    /// </summary>
    private MediaSize _mediaSize;

    /// <summary>
    /// Raw flags; the public Allow* getters combine them with the data service's read-only state.
    /// </summary>
    private bool _allowViewDetails;
    private bool _allowDelete;
    private bool _allowEdit;

    /// <summary>
    /// Local publish flag, ignored while the presenter allows and supplies an override.
    /// </summary>
    private bool _publishEvents;

    /// <summary>
    /// Stays false until the collection first raises CollectionChanged, and BindMediaCollection
    /// does nothing before then.
    /// </summary>
    private bool _mediaCollectionReady;

    /// <summary>
    /// Single-concurrency scheduler behind _taskFactory.
    /// </summary>
    private LimitedConcurrencyLevelTaskScheduler _taskScheduler;

    private TaskFactory _taskFactory;

    private MenuOptions _menuOptions;

    /// <summary>
    /// Source for the most recent rebind; each new bind cancels and replaces it, so stale binds
    /// stop at their next cancellation check.
    /// </summary>
    private CancellationTokenSource _lastCancellationTokenSource;

    private System.ComponentModel.IContainer components;
    private PictureBox pictLoading;
    private ContextMenuStrip contextMenuStrip;
    private ToolStripMenuItem addNewMediaMenuItem;
    private ToolStripMenuItem linkToExistingMediaMenuItem;
    private ToolStripMenuItem scanMediaMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem viewMediaDetailsMenuItem;
    private ToolStripMenuItem openMediaFileMenuItem;
    private ToolStripMenuItem pasteMediaMenuItem;
    private ToolStripMenuItem copyMediaMenuItem;
    private ToolStripMenuItem deleteMediaMenuItem;
    private ToolStripMenuItem renameMediaFileMenuItem;
    private ToolStripMenuItem viewMediaUsageMenuItem;
    private ToolStripMenuItem categorizeMediaMenuItem;
    private ToolStripMenuItem unlinkMediaMenuItem;
    private ToolStripMenuItem printMenuItem;
    private ToolStripMenuItem printMediaMenuItem;
    private ToolStripMenuItem printMediaReportMenuItem;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem linkToPersonMenuItem;
    private ToolStripMenuItem linkToSouceCitationMenuItem;
    private ToolStripSeparator linkToSeparator;
    private ToolStripMenuItem refreshThumbnailMenuItem;
    private ToolStripMenuItem thumbnailSizeMenuItem;
    private ToolStripMenuItem thumbnailSizeSmallMenuItem;
    private ToolStripMenuItem thumbnailSizeMediumMenuItem;
    private ToolStripMenuItem thumbnailSizeLargeMenuItem;
    private ToolStripMenuItem thumbnailSizeIconlMenuItem;
    private ToolStripMenuItem thumbnailSizeXLargeMenuItem;
    private ToolStripMenuItem typeANewStoryToolStripMenuItem;
    private ToolStripMenuItem createSlideshowMenuItem;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripMenuItem findMissingMediaMenuItem;
    private ToolStripMenuItem markPrivateMenuItem;
    private ToolStripSeparator resyncSeparator;
    private ToolStripMenuItem resyncToAncestryToolStripMenuItem;
    private ToolStripMenuItem setAsProfilePictureMenuItem;
    private ToolStripMenuItem markWatermarkMenuItem;
    private ToolStripMenuItem importFromAlbumWALKGalleryToolStripMenuItem;

    /// <summary>
    /// Injection setter; it also sets the presenter's View, so the presenter and view reference
    /// each other from then on.
    /// </summary>
    [CreateNew]
    public MediaListViewPresenter Presenter
    {
      set
      {
        _mediaPresenter = value;
        _mediaPresenter.View = this;
      }
    }

    /// <summary>
    /// Reads and writes go through the presenter; the setter also forwards the container to the
    /// grid, and either target is skipped while it is null.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IMediaContainer MediaContainer
    {
      get
      {
        if (_mediaPresenter != null)
        {
          return _mediaPresenter.MediaContainer;
        }

        return null;
      }

      set
      {
        if (_mediaPresenter != null)
        {
          _mediaPresenter.MediaContainer = value;
        }

        if (_mediaControl != null)
        {
          _mediaControl.MediaContainer = value;
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IMediaCollection MediaCollection
    {
      get { return _mediaCollection; }
    }

    /// <summary>
    /// Which source is read depends on MultipleSelect; either branch can return null before the
    /// collection or control exists.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IList<IMedia> SelectedItems
    {
      // In single-select mode the collection's Selected list is the source, while in multi-select
      // mode the grid's own selection is read.
      get
      {
        if (!MultipleSelect)
        {
          return _mediaCollection?.Selected;
        }

        return _mediaControl?.SelectedItems;
      }

      // The given list is copied, and null becomes an empty selection; the collection is not
      // null-checked here.
      set
      {
        var selected = new List<IMedia>();

        if (value != null)
        {
          selected.AddRange(value);
        }

        _mediaCollection.Selected = selected;
      }
    }

    /// <summary>
    /// Setting the same size again does nothing; a new size rebinds the whole grid.
    /// </summary>
    public MediaSize ImageSize
    {
      get { return _mediaSize; }
      set
      {
        if (_mediaSize != value)
        {
          _mediaSize = value;
          BindMediaCollection();
        }
      }
    }

    /// <summary>
    /// Reads false before the control exists, but the setter assumes it exists.
    /// </summary>
    public bool MultipleSelect
    {
      get { return _mediaControl?.MultiSelect ?? false; }
      set { _mediaControl.MultiSelect = value; }
    }

    public bool SelectFirstItem
    {
      get { return _mediaControl.SelectFirstItem; }
      set { _mediaControl.SelectFirstItem = value; }
    }

    public bool ShowToolTips
    {
      get { return _mediaControl.ShowTooltips; }
      set { _mediaControl.ShowTooltips = value; }
    }

    public bool ShowDetailsView { get; set; }

    public bool ShowContextMenu { get; set; }

    /// <summary>
    /// The old strip is disposed before the new one is attached, and assigning a menu also forces
    /// ShowContextMenu on.
    /// </summary>
    public ContextMenuStrip ContextMenu
    {
      get { return contextMenuStrip; }
      set
      {
        if (contextMenuStrip != null)
        {
          contextMenuStrip.Dispose();
          contextMenuStrip = null;
        }

        contextMenuStrip = value;
        _mediaControl.ContextMenuStrip = contextMenuStrip;
        ShowContextMenu = true;
      }
    }

    public MenuOptions ContextMenuOptions
    {
      get { return _menuOptions; }
      set { _menuOptions = value; }
    }

    /// <summary>
    /// When the presenter exists and reports AllowPublishOverride, its PublishOverride wins over
    /// the locally set value.
    /// </summary>
    public bool PublishEvents
    {
      get
      {
        if ((_mediaPresenter != null) && (_mediaPresenter.AllowPublishOverride))
        {
          return _mediaPresenter.PublishOverride;
        }
        else
        {
          return _publishEvents;
        }
      }
      set { _publishEvents = value; }
    }

    public bool AllowDuplicates
    {
      get { return _mediaCollection.AllowDuplicates; }
      set { _mediaCollection.AllowDuplicates = value; }
    }

    public bool AllowDragIn
    {
      get { return _mediaControl.AllowDragIn; }
      set { _mediaControl.AllowDragIn = value; }
    }

    public bool AllowDragOut
    {
      get { return _mediaControl.AllowDragOut; }
      set { _mediaControl.AllowDragOut = value; }
    }

    public bool AllowDragMove
    {
      get { return _mediaControl.AllowDragMove; }
      set { _mediaControl.AllowDragMove = value; }
    }

    public bool AllowDragBetween
    {
      get { return _mediaControl.AllowDragBetween; }
      set { _mediaControl.AllowDragBetween = value; }
    }

    public bool AllowAdd
    {
      get { return _mediaControl.AllowAdd; }
      set { _mediaControl.AllowAdd = value; }
    }

    /// <summary>
    /// With a presenter, delete is allowed only if the flag is set and the data service is not
    /// read-only; without one, only the flag counts.
    /// </summary>
    public bool AllowDelete
    {
      get
      {
        if (_mediaPresenter != null)
        {
          return _allowDelete && !_mediaPresenter.DataService.IsReadOnly;
        }

        return _allowDelete;
      }

      set { _allowDelete = value; }
    }

    public bool AllowEdit
    {
      get
      {
        if (_mediaPresenter != null)
        {
          return _allowEdit && !_mediaPresenter.DataService.IsReadOnly;
        }

        return _allowEdit;
      }

      set { _allowEdit = value; }
    }

    /// <summary>
    /// Unlike AllowEdit and AllowDelete, this checks the read-only state of the DataManager's
    /// storage, and only when the data service is a DataManager.
    /// </summary>
    public bool AllowViewDetails
    {
      get
      {
        if (_mediaPresenter != null && _mediaPresenter.DataService is DataManager mgr)
        {
          return _allowViewDetails && !mgr.NextDB.Storage.IsReadOnly;
        }

        return _allowViewDetails;
      }

      set { _allowViewDetails = value; }
    }

    public bool IsCollectionView { get; set; }

    public bool ShowUsageInsteadOfUnlink { get; set; }

    public bool IgnoreSavedMediaSize { get; set; }

    /// <summary>
    /// InitializeComponent must run first because the grid below is given the contextMenuStrip it
    /// creates.
    /// </summary>
    public MediaListView()
    {
      InitializeComponent();

      // Virtual mode with read-only cells and cell selection: every thumbnail is a cell, and the
      // grid pulls its values from the bound collection.
      _mediaControl = new MediaListViewControl
      {
        AllowUserToAddRows = false,
        AllowUserToDeleteRows = false,
        AllowUserToOrderColumns = true,
        AllowUserToResizeColumns = false,
        AllowUserToResizeRows = false,
        AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
        BackgroundColor = SystemColors.Window,
        BorderStyle = BorderStyle.None,
        CellBorderStyle = DataGridViewCellBorderStyle.None,
        ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable,
        ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
        ColumnHeadersVisible = false,
        ContextMenuStrip = contextMenuStrip,
        Dock = DockStyle.Fill,
        EditMode = DataGridViewEditMode.EditProgrammatically,
        Location = new Point(0, 0),
        Name = "listViewControl",
        ReadOnly = true,
        RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None,
        RowHeadersVisible = false,
        RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing,
        ScrollBars = ScrollBars.Vertical,
        SelectionMode = DataGridViewSelectionMode.CellSelect,
        ShowCellErrors = false,
        ShowEditingIcon = false,
        ShowRowErrors = false,
        Size = new Size(747, 463),
        TabIndex = 1,
        VirtualMode = true,
      };

      _mediaControl.KeysPressed += mediaControl_KeysPressed;

      _mediaControl.CellDoubleClick += mediaControl_CellDoubleClick;
      _mediaControl.MediaItemSelected += mediaControl_MediaItemSelected;

      _mediaControl.ItemsDragged += mediaControl_ItemsDragged;
      _mediaControl.ItemsDropped += mediaControl_ItemsDropped;
      _mediaControl.ItemsRelinking += mediaControl_ItemsRelinking;
      _mediaControl.ItemsRelinked += mediaControl_ItemsRelinked;
      _mediaControl.MouseEnter += mediaControl_MouseEnter;
      _mediaControl.KeyUp += mediaControl_KeyUp;

      // The busy picture is created visible by the designer and hidden here until ShowBusy is
      // called.
      Controls.Add(_mediaControl);
      pictLoading.Hide();

      AllowDelete = true;
      PublishEvents = true;
      MultipleSelect = true;
      ShowContextMenu = true;
      MediaCache.MissingFont = Font;
      MediaCache.MissingText = FTM.Media.Properties.Resources.MediaMissing;

      // Default flags leave Usage, Link, Unlink, Privatize, Find and Slideshow unset, so those
      // menu items stay hidden until a host changes the options.
      ContextMenuOptions = MenuOptions.Add | MenuOptions.Edit | MenuOptions.Categorize | MenuOptions.Print | MenuOptions.LinkTo;

      // The collection starts not ready; its first CollectionChanged marks it ready and triggers
      // the first bind.
      _mediaCollection = new MediaCollection();
      _mediaCollectionReady = false;
      _mediaCollection.CollectionChanged += mediaCollection_CollectionChanged;

      // One task at a time, so binds queued through this factory cannot overlap.
      _taskScheduler = new LimitedConcurrencyLevelTaskScheduler(1, true);
      _taskFactory = new TaskFactory(_taskScheduler);
    }

    /// <summary>
    /// The move runs inside a CommandEditMedia scope created for the current selection, which is
    /// disposed once the collection has reordered.
    /// </summary>
    public void MoveItemsUp()
    {
      Cursor = Cursors.WaitCursor;

      using (MediaCommandCreator.Create<CommandEditMedia>(SelectedItems, null, true, true))
      {
        _mediaCollection.MoveItemsUp();
      }

      Cursor = Cursors.Default;
    }

    public void MoveItemsDown()
    {
      Cursor = Cursors.WaitCursor;

      using (MediaCommandCreator.Create<CommandEditMedia>(SelectedItems, null, true, true))
      {
        _mediaCollection.MoveItemsDown();
      }

      Cursor = Cursors.Default;
    }

    /// <summary>
    /// Unlike MoveItemsUp/Down, these moves run without a command scope.
    /// </summary>
    public void MoveItemsFirst()
    {
      Cursor = Cursors.WaitCursor;

      _mediaCollection.MoveItemsFirst();

      Cursor = Cursors.Default;
    }

    public void MoveItemsLast()
    {
      Cursor = Cursors.WaitCursor;

      _mediaCollection.MoveItemsLast();

      Cursor = Cursors.Default;
    }

    /// <summary>
    /// The selection is republished after removal so listeners see the new state.
    /// </summary>
    public void RemoveItems()
    {
      Cursor = Cursors.WaitCursor;

      _mediaCollection.RemoveItems();
      OnSelectedItemsChanged();

      Cursor = Cursors.Default;
    }

    /// <summary>
    /// Order matters: menu checks first, then the presenter (only when publishing), then the event,
    /// and finally the ImageSize setter, which triggers the rebind.
    /// </summary>
    public void ChangeThumbSize(MediaSize size)
    {
      if (ImageSize != size)
      {
        UpdateThumbnailSize(size);
        if (PublishEvents)
        {
          _mediaPresenter.OnMediaSizeChanged(size);
        }

        OnThumbnailSizeChanged(size);
        ImageSize = size;
      }
    }

    public void InitializeToolTips(int delay, int duration)
    {
      _mediaControl.ShowTooltips = true;
      _mediaControl.ToolTipDelay = delay;
      _mediaControl.ToolTipDuration = duration;
    }

    /// <summary>
    /// The continuation runs on the UI context with no options, so the busy indicator is hidden
    /// whether initialization succeeded, faulted or was cancelled.
    /// </summary>
    public Task InitializeView(IFtmMediaSortedList sorted, IList<IMedia> selected)
    {
      ShowBusy(true);

      return _mediaCollection.InitializeCollection(sorted, selected).ContinueWith(t =>
      {
        ShowBusy(false);
      }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());   // CT: currentSyncContext is now replaced with the UI specific one.
    }

    /// <summary>
    /// With refresh set, the presenter regenerates the item's thumbnail before the grid is redrawn.
    /// </summary>
    public void UpdateMedia(IMedia media, bool refresh)
    {
      _mediaCollection.UpdateItem(media);

      if (refresh)
      {
        _mediaPresenter.RefreshThumbnail(media);
      }

      RefreshView();
    }

    public void UpdateMediaView(int mediaId)
    {
      _mediaControl.UpdateCellWithMedia(mediaId);
    }

    /// <summary>
    /// Only redraws the grid; the list is not read.
    /// </summary>
    public void UpdateMedia(IList<IMedia> mediaList)
    {
      RefreshView();
    }

    public void SortItems(SortOrder order)
    {
      using (MediaCommandCreator.Create<CommandEditMedia>(SelectedItems, null, true, true))
      {
        _mediaCollection.SortItems(order);
      }
    }

    public void InitializeMediaControl()
    {
      _mediaControl.InitializeView();
    }

    /// <summary>
    /// Any exception from the redraw is swallowed, and nothing happens if the control is already
    /// gone.
    /// </summary>
    public void RefreshView()
    {
      try
      {
        _mediaControl?.Refresh();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Raising the collection's event directly runs mediaCollection_CollectionChanged, which marks
    /// the collection ready and rebinds.
    /// </summary>
    public void InvokeMediaCollectionChanged()
    {
      if (_mediaCollection != null)
      {
        _mediaCollection.CollectionChanged.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Requires both the local edit permission and the presenter's own check.
    /// </summary>
    internal bool CanDownloadAWALKFromTV()
    {
      return AllowEdit && _mediaPresenter.CanDownloadAWALKFromTV();
    }

    public void AddMedia()
    {
      if (AllowEdit)
      {
        _mediaPresenter.AddMedia();
      }
    }

    internal void ImportFromAWALK()
    {
      if (AllowEdit)
      {
        _mediaPresenter.ImportFromAlbumWALKfromTV();

      }
    }

    public void LinkMedia()
    {
      if (AllowEdit)
      {
        _mediaPresenter.LinkMedia();
      }
    }

    public void ScanMedia()
    {
      if (AllowEdit)
      {
        InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Scan", null);
        _mediaPresenter.ScanMedia();
      }
    }

    public void ShowDetails()
    {
      _mediaPresenter.ViewDetails();
    }

    /// <summary>
    /// If any selected file is missing from disk, the presenter looks for missing media instead of
    /// opening files.
    /// </summary>
    public void OpenMedia()
    {
      InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Open", null);
      if (HasMissingMedia())
      {
        _mediaPresenter.FindMissingMedia();
      }
      else
      {
        _mediaPresenter.OpenFile();
      }
    }

    public void UnlinkMedia()
    {
      _mediaPresenter.UnlinkMedia();
    }

    internal void PrivatizeMedia()
    {
      _mediaPresenter.PrivatizeMedia();
    }

    internal void UseWatermarkForMedia()
    {
    }

    public void ShowUsage()
    {
      _mediaPresenter.ViewUsage();
    }

    /// <summary>
    /// If the ID is not in the collection, both lookups get a negative index and leave the
    /// selection alone, but the rebind still runs.
    /// </summary>
    public void RestoreSelection(int mediaId)
    {
      // find row and select it for proper save
      SelectMediaItemByID(mediaId);

      // find row in collection and select it for proper restore 
      SelectMediaCollectionItemByID(mediaId);

      // select row in control to display proper position
      BindMediaCollection();
    }

    /// <summary>
    /// Selects in the grid and publishes the selection change; does nothing for an unknown ID.
    /// </summary>
    private void SelectMediaItemByID(int id)
    {
      var idx = _mediaCollection.IndexOf(id);
      if (idx >= 0)
      {
        SelectMediaItem(_mediaCollection[idx]);
      }
    }

    private void SelectMediaCollectionItemByID(int id)
    {
      var idx = _mediaCollection.IndexOf(id);
      if (idx >= 0)
      {
        var selected = new List<IMedia> { _mediaCollection[idx] };
        _mediaCollection.Selected = selected;
      }
    }

    /// <summary>
    /// Adds the item to the grid's selection and then publishes the collection's current selection.
    /// </summary>
    public void SelectMediaItem(IMedia item)
    {
      _mediaControl.SelectItem(item);
      OnSelectedItemsChanged();
    }

    /// <summary>
    /// The grid selection is cleared first, so an empty list leaves nothing selected, and the
    /// change is still published.
    /// </summary>
    public void SelectMediaItems(IList<IMedia> items)
    {
      _mediaControl.ClearSelection();
      foreach (var item in items)
      {
        _mediaControl.SelectItem(item);
      }

      OnSelectedItemsChanged();
    }

    #region Dispose Pattern

    /// <summary>
    /// The presenter is disposed here, so this view owns it once it has been injected.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
          components = null;
        }

        if (_mediaControl != null)
        {
          _mediaControl.Dispose();
          _mediaControl = null;
        }

        if (_mediaPresenter != null)
        {
          _mediaPresenter.Dispose();
          _mediaPresenter = null;
        }

        // Unhooking before Clear keeps a CollectionChanged raised during clearing from rebinding
        // into the disposed grid.
        if (_mediaCollection != null)
        {
          _mediaCollection.CollectionChanged -= mediaCollection_CollectionChanged;
          _mediaCollection.Clear();
        }
        
        MediaCache.ClearCache();
      }

      base.Dispose(disposing);
    }

    #endregion Dispose Pattern

    #region Protected Methods

    /// <summary>
    /// Shared keyboard dispatcher for shortcut keys forwarded from the grid; focus is taken first
    /// so the view owns input afterwards.
    /// </summary>
    internal void ProcessKeyCommand(Keys keys)
    {
      Focus();

      switch (keys)
      {
        // Ctrl+A only republishes; the selection itself is made by the grid.
        case Keys.A | Keys.Control:
          if (_mediaCollection.HasSelected)
          {
            OnSelectedItemsChanged();
          }
          break;
        // Cut copies first, then removes: items whose first selected element implements IOrdered
        // are unlinked, and other items are deleted.
        case Keys.X | Keys.Control:
          if (_mediaCollection.HasSelected && AllowDelete)
          {
            _mediaPresenter.CopyMedia();

            // Only the first selected item is tested, and the result applies to the whole
            // selection.
            if (_mediaCollection.Selected[0] is IOrdered)
            {
              _mediaPresenter.UnlinkMedia();
            }
            else
            {
              _mediaPresenter.DeleteMedia();
            }
          }
          break;
        case Keys.C | Keys.Control:
          if (_mediaCollection.HasSelected)
          {
            _mediaPresenter.CopyMedia();
          }
          break;
        case Keys.V | Keys.Control:
          if (!_mediaPresenter.DataService.IsReadOnly && AllowAdd)
          {
            _mediaPresenter.PasteMedia();
          }
          break;
        // Outside collection view, if the container holds the first selected item the selection is
        // unlinked from it; otherwise, or in collection view, the media is deleted.
        case Keys.Delete:
          if (_mediaCollection.HasSelected && AllowDelete)
          {
            var firstSelected = _mediaCollection.Selected.FirstOrDefault();

            // remove single media selection
            if (!IsCollectionView)
            {
              // For example, a person's media list showing item 12 that the person holds leads to
              // unlink, while the same item in collection view leads to delete.
              if (MediaContainer?.Media != null && firstSelected != null
                && MediaContainer.Media.Get(firstSelected.ID) != null)
              {
                _mediaPresenter.UnlinkMedia();
                break;
              }
            }

            // delete full collection
            _mediaPresenter.DeleteMedia();
          }
          break;
        // Enter opens details only when this view's form is the active form, so a key routed from
        // another window does nothing.
        case Keys.Enter:
          if (_mediaCollection.HasSelected && ParentForm == Form.ActiveForm && AllowViewDetails)
          {
            _mediaPresenter.ViewDetails();
          }
          break;
      }
    }

    #endregion Protected Methods

    #region Public Methods

    public void ItemDragEnter(DragEventArgs args)
    {
      _mediaControl.ItemDragEnter(args);
    }

    public void ItemDragLeave(EventArgs args)
    {
      _mediaControl.ItemDragLeave(args);
    }

    public void ItemDragOver(DragEventArgs args)
    {
      _mediaControl.ItemDragOver(args);
    }

    public void ItemDragDrop(DragEventArgs args)
    {
      _mediaControl.ItemDragDrop(args);
    }

    /// <summary>
    /// The cursor is set directly, but the picture box is only touched on the UI thread, through
    /// BeginInvoke when called from elsewhere.
    /// </summary>
    public void ShowBusy(bool isShow)
    {
      if (isShow)
      {
        Cursor.Current = Cursors.WaitCursor;

        if (InvokeRequired)
        {
          BeginInvoke(new MethodInvoker(() =>
          {
            pictLoading.Show();
          }));
        }
        else
        {
          pictLoading.Show();
        }
      }
      else
      {
        Cursor.Current = Cursors.Default;

        if (InvokeRequired)
        {
          BeginInvoke(new MethodInvoker(() =>
          {
            pictLoading.Hide();
          }));
        }
        else
        {
          pictLoading.Hide();
        }
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Each call first cancels the previous bind so that only the latest one finishes its selection
    /// and scrolling work.
    /// </summary>
    private void BindMediaCollection()
    {
      // The old source is replaced even when the collection is not ready yet, so a later bind
      // always starts from a fresh token.
      if (_lastCancellationTokenSource != null)
      {
        _lastCancellationTokenSource.Cancel();
        _lastCancellationTokenSource.Dispose();
      }
      _lastCancellationTokenSource = new CancellationTokenSource();

      if (_mediaCollectionReady == false)
      {
        return;
      }

      var token = _lastCancellationTokenSource.Token;

      ShowBusy(true);

      // Because a scheduler is passed explicitly, the work is queued on the UI synchronization
      // context captured here rather than on _taskScheduler, and a token already cancelled before
      // the work starts prevents it from running.
      _taskFactory.StartNew(() =>
      {
        try
        {
          // Cell size and MediaSize must be set before binding so the grid lays out cells at the
          // new size.
          _mediaControl.CellSize = MediaCache.GetMediaSize(_mediaSize);
          _mediaControl.MediaSize = _mediaSize;
          _mediaControl.BindDataCollection(_mediaCollection, GetMediaBadgeValueFunc);

          // Checked between steps so that a newer bind can stop this one before it scrolls or
          // publishes.
          if (token.IsCancellationRequested)
          {
            return;
          }

          // Scrolls so the first selected cell is visible after the rebind.
          if (_mediaControl.SelectedCells.Count != 0)
          {
            _mediaControl.FirstDisplayedCell = _mediaControl.SelectedCells[0];
          }

          if (token.IsCancellationRequested)
          {
            return;
          }

          OnSelectedItemsChanged();

        }
        catch (InvalidOperationException)
        {
          // An InvalidOperationException during binding ends this bind without publishing; the
          // finally block still hides the busy state.
          return;
        }

        finally
        {
          ShowBusy(false);
        }

      }, token, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Badge callback handed to the grid; it returns the presenter's spot count for each item.
    /// </summary>
    private int GetMediaBadgeValueFunc(IMedia media)
    {
      return _mediaPresenter.GetAWSpotsCount(media);
    }

    /// <summary>
    /// Exactly one of the five size items ends up checked, which overrides the designer default and
    /// any CheckOnClick toggling.
    /// </summary>
    private void UpdateThumbnailSize(MediaSize size)
    {
      InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.ThumbSize", null);
      thumbnailSizeIconlMenuItem.Checked = (size == MediaSize.Icon);
      thumbnailSizeSmallMenuItem.Checked = (size == MediaSize.Small);
      thumbnailSizeMediumMenuItem.Checked = (size == MediaSize.Medium);
      thumbnailSizeLargeMenuItem.Checked = (size == MediaSize.Large);
      thumbnailSizeXLargeMenuItem.Checked = (size == MediaSize.ExtraLarge);
    }

    private void OnItemsSelected()
    {
      if (ItemsSelected != null)
      {
        ItemsSelected(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// The selection is copied once and the same list goes to the presenter (when publishing) and
    /// then to event subscribers.
    /// </summary>
    private void OnSelectedItemsChanged()
    {
      var selected = _mediaCollection.Selected.ToList();

      if ((_mediaPresenter != null) && PublishEvents)
      {
        _mediaPresenter.OnMediaSelected(selected);
      }

      if (SelectedItemsChanged != null)
      {
        SelectedItemsChanged(this, new MediaEventArgs(selected));
      }
    }

    private void OnThumbnailSizeChanged(MediaSize size)
    {
      if (ThumbnailSizeChanged != null)
      {
        ThumbnailSizeChanged(this, new EventArgs<MediaSize>(size));
      }
    }

    #endregion Private Methods

    #region Event Handlers

    /// <summary>
    /// Every change of the collection marks it ready and starts a full rebind.
    /// </summary>
    private void mediaCollection_CollectionChanged(object sender, EventArgs args)
    {
      _mediaCollectionReady = true;
      BindMediaCollection();

    }

    private void mediaControl_MediaItemSelected(object sender, EventArgs<IMedia> args)
    {
      OnSelectedItemsChanged();
    }

    /// <summary>
    /// A null item is ignored; otherwise the move runs inside a command scope built for that single
    /// item.
    /// </summary>
    private void mediaControl_ItemsDragged(object sender, EventArgs<IMedia> args)
    {
      if ((args == null) || (args.Data == null))
      {
        return;
      }

      var media = new List<IMedia>();
      media.Add(args.Data);

      using (MediaCommandCreator.Create<CommandEditMedia>(media, null, true, true))
      {
        _mediaCollection.MoveItems(args.Data);
      }
    }

    /// <summary>
    /// The dropped data is a list of strings handed to the presenter's AddMedia overload.
    /// </summary>
    private void mediaControl_ItemsDropped(object sender, EventArgs<IList<String>> args)
    {
      Focus();

      _mediaPresenter.AddMedia(args.Data);
    }

    /// <summary>
    /// Relink setup happens only when dragging out of this grid is allowed; completion in
    /// ItemsRelinked is not gated.
    /// </summary>
    private void mediaControl_ItemsRelinking(object sender, EventArgs args)
    {
      if (_mediaControl.AllowDragOut)
      {
        _mediaPresenter.SetupRelink();
      }
    }

    private void mediaControl_ItemsRelinked(object sender, EventArgs args)
    {
      _mediaPresenter.RelinkMedia();
    }

    /// <summary>
    /// Mouse-enter is re-raised only while this view's form is active, so inactive windows don't
    /// react to hovering.
    /// </summary>
    private void mediaControl_MouseEnter(object sender, EventArgs args)
    {
      if (Form.ActiveForm == FindForm())
      {
        this.OnMouseEnter(args);
      }
    }

    /// <summary>
    /// After navigation keys the grid's selection is copied into the collection so both agree
    /// before publishing.
    /// </summary>
    private void mediaControl_KeyUp(object sender, KeyEventArgs args)
    {
      var key = args.KeyCode;

      // Keys.Prior through Keys.Down spans PageUp, PageDown, End, Home and the four arrow keys.
      if ((key >= Keys.Prior && key <= Keys.Down) || (key >= (Keys.Control | Keys.Left) && key <= (Keys.Control | Keys.Down)))
      {
        _mediaCollection.Selected = new List<IMedia>(_mediaControl.SelectedItems);

        OnSelectedItemsChanged();
      }
    }

    private void mediaControl_KeysPressed(object sender, EventArgs<Keys> args)
    {
      ProcessKeyCommand(args.Data);
      // Enter is handled only by ProcessKeyCommand; other keys are also raised as KeyDown on this
      // view.
      if (args.Data != Keys.Enter)
        OnKeyDown(new KeyEventArgs(args.Data));
    }

    /// <summary>
    /// A double-click acts on the first selected item; with no selection it does nothing.
    /// </summary>
    private void mediaControl_CellDoubleClick(object sender, DataGridViewCellEventArgs args)
    {
      if (SelectedItems.Count > 0)
      {
        var media = SelectedItems.FirstOrDefault();

        if (media != null)
        {
          // Without a DataManager data service the storage state can't be checked, so the
          // double-click is ignored.
          if (!(_mediaPresenter.DataService is DataManager mgr))
          {
            return;
          }

          if (!mgr.NextDB.Storage.IsReadOnly && AllowViewDetails)
          {
            var fileName = media.Filename;

            // Images, PDFs and files matching IsTap open the details view; any other file is
            // opened, or searched for if it is missing from disk.
            if (ImageUtils.IsImage(fileName) || ImageUtils.IsPdf(fileName)|| ImageUtils.IsTap(fileName))
            {
              _mediaPresenter.ViewDetails();
            }
            else
            {
              if (!File.Exists(fileName))
                _mediaPresenter.FindMissingMedia();
                else
              _mediaPresenter.OpenFile();
            }
          }
          else
          {
            // Read-only storage or disallowed details fall back to raising ItemsSelected.
            OnItemsSelected();
          }
        }
      }
    }

    #endregion


    /// <summary>
    /// Cancelling here keeps the menu from appearing when context menus are turned off.
    /// </summary>
    private void contextMenuStrip_Opening(object sender, CancelEventArgs args)
    {
      args.Cancel = !ShowContextMenu;
    }

    /// <summary>
    /// Visibility comes from the ContextMenuOptions flags, while enablement combines visibility
    /// with read-only state and the current selection; the thumbnail checks and presenter command
    /// states are refreshed on every open, even when the menu is hidden.
    /// </summary>
    private void contextMenuStrip_Opened(object sender, EventArgs args)
    {
      if (ShowContextMenu)
      {
        var isReadOnly = _mediaPresenter.DataService.IsReadOnly;
        var hasMedia = _mediaPresenter.DataService.Media.HasItems;
        var hasCitations = _mediaPresenter.DataService.Citations.Count > 0;
        var hasSelected = SelectedItems.Count > 0;
        var hasMultiSelected = SelectedItems.Count > 1;
        // Private is checked only if every selected item is private, and missing is true if any
        // selected file is absent.
        var isPrivate = hasSelected && SelectedItems.All(media => media.IsPrivate);
        var isMissing = hasSelected && SelectedItems.Any(media => !File.Exists(media.Filename));
        // Without a container, any image in the database counts; with one, only the container's
        // own media.
        var hasImage = _mediaPresenter.MediaContainer == null 
                       ? _mediaPresenter.DataService.Media.HasImages 
                       : _mediaPresenter.MediaContainer?.Media.Find(x => x.Filename.IsImage()) != null;
        var hasTap = hasMedia && SelectedItems.Any(b => b.Filename.IsTap());

        // A flag shows an item only when all of its bits are set; with the default options Usage
        // has no bit set, so that item stays hidden.
        pasteMediaMenuItem.Visible = (ContextMenuOptions & MenuOptions.Edit) == MenuOptions.Edit;
        copyMediaMenuItem.Visible = (ContextMenuOptions & MenuOptions.Edit) == MenuOptions.Edit; ;
        deleteMediaMenuItem.Visible = (ContextMenuOptions & MenuOptions.Edit) == MenuOptions.Edit;
        categorizeMediaMenuItem.Visible = (ContextMenuOptions & MenuOptions.Categorize) == MenuOptions.Categorize; ;
        viewMediaUsageMenuItem.Visible = (ContextMenuOptions & MenuOptions.Usage) == MenuOptions.Usage;
        linkToExistingMediaMenuItem.Visible = (ContextMenuOptions & MenuOptions.Link) == MenuOptions.Link;
        unlinkMediaMenuItem.Visible = (ContextMenuOptions & MenuOptions.Unlink) == MenuOptions.Unlink;
        markPrivateMenuItem.Visible = (ContextMenuOptions & MenuOptions.Privatize) == MenuOptions.Privatize;
        // Visibility follows the status of the root work item's OpenAlbumWalkGallery command.
        importFromAlbumWALKGalleryToolStripMenuItem.Visible = _mediaPresenter.WorkItem.RootWorkItem.Commands["OpenAlbumWalkGallery"].Status != Microsoft.Practices.CompositeUI.Commands.CommandStatus.Hidden;
        markWatermarkMenuItem.Visible = false;
        printMenuItem.Visible = (ContextMenuOptions & MenuOptions.Print) == MenuOptions.Print;
        linkToPersonMenuItem.Visible = (ContextMenuOptions & MenuOptions.LinkTo) == MenuOptions.LinkTo;
        linkToSouceCitationMenuItem.Visible = (ContextMenuOptions & MenuOptions.LinkTo) == MenuOptions.LinkTo;
        linkToSeparator.Visible = (ContextMenuOptions & MenuOptions.LinkTo) == MenuOptions.LinkTo;
        findMissingMediaMenuItem.Visible = (ContextMenuOptions & MenuOptions.Find) == MenuOptions.Find;
        

        // Starter edition hides the slideshow and story items whatever the options say.
        if (RegistryManager.IsStarterEdition)
        {
          createSlideshowMenuItem.Visible = false;
        }
        else
        {
          createSlideshowMenuItem.Visible = (ContextMenuOptions & MenuOptions.Slideshow) == MenuOptions.Slideshow;
        }

        addNewMediaMenuItem.Enabled = !isReadOnly;
        scanMediaMenuItem.Enabled = !isReadOnly;
        importFromAlbumWALKGalleryToolStripMenuItem.Enabled = _mediaPresenter.CanDownloadAWALKFromTV();

        if (RegistryManager.IsStarterEdition)
        {
          typeANewStoryToolStripMenuItem.Visible = false;
        }
        else
        {
          typeANewStoryToolStripMenuItem.Enabled = !isReadOnly;
        }

        // Linking needs existing media to pick from, so an empty database disables it.
        linkToExistingMediaMenuItem.Enabled = linkToExistingMediaMenuItem.Visible && !isReadOnly && hasMedia;
        unlinkMediaMenuItem.Enabled = unlinkMediaMenuItem.Visible && hasSelected && !isReadOnly;
        markPrivateMenuItem.Enabled = markPrivateMenuItem.Visible && hasSelected && !isReadOnly;
        markWatermarkMenuItem.Enabled = markWatermarkMenuItem.Visible && hasSelected && !isReadOnly;
        markWatermarkMenuItem.Checked = hasSelected && SelectedItems.All(media => media.WatermarkId.HasValue);
        markPrivateMenuItem.Checked = isPrivate;
        categorizeMediaMenuItem.Enabled = categorizeMediaMenuItem.Visible && hasSelected && !isReadOnly;
        linkToPersonMenuItem.Enabled = linkToPersonMenuItem.Visible && hasSelected && !isReadOnly;
        linkToSouceCitationMenuItem.Enabled = linkToSouceCitationMenuItem.Visible && hasSelected && hasCitations && !isReadOnly;

        printMenuItem.Enabled = printMenuItem.Visible && hasSelected && !isReadOnly;
        // Printing a single item needs exactly one selection without an IsTap file; the report
        // only needs one selection.
        printMediaMenuItem.Enabled = printMenuItem.Enabled && !hasMultiSelected && !hasTap;
        printMediaReportMenuItem.Enabled = printMenuItem.Enabled && !hasMultiSelected;

        // Renaming is blocked when any selected file is missing on disk.
        renameMediaFileMenuItem.Enabled = hasSelected && !hasMultiSelected && !isReadOnly && !isMissing;
        viewMediaUsageMenuItem.Enabled = viewMediaUsageMenuItem.Visible && hasSelected &&!hasMultiSelected && !isReadOnly;
        viewMediaDetailsMenuItem.Enabled = hasSelected && !hasMultiSelected;

        openMediaFileMenuItem.Enabled = hasSelected && !isReadOnly && !hasTap;
        refreshThumbnailMenuItem.Enabled = hasSelected && !hasMultiSelected && !isReadOnly;
        deleteMediaMenuItem.Enabled = deleteMediaMenuItem.Visible && hasSelected && !isReadOnly;
        findMissingMediaMenuItem.Enabled = findMissingMediaMenuItem.Visible && hasMedia && !isReadOnly;
        thumbnailSizeMenuItem.Enabled = !isReadOnly;

        if (RegistryManager.IsStarterEdition)
        {
          createSlideshowMenuItem.Enabled = false;
        }
        else
        {
          createSlideshowMenuItem.Enabled = createSlideshowMenuItem.Visible && hasMedia && !isReadOnly && hasImage;
        }
        // Paste is enabled only when nothing is selected and the clipboard holds data.
        pasteMediaMenuItem.Enabled = pasteMediaMenuItem.Visible && ClipboardHelper.HasData && !isReadOnly && !hasSelected;
        copyMediaMenuItem.Enabled = copyMediaMenuItem.Visible && hasSelected && !isReadOnly;
        
        // These items are reset to hidden on every open; only the profile-picture item can be
        // shown again below.
        resyncToAncestryToolStripMenuItem.Visible = false;
        resyncSeparator.Visible = false;
        setAsProfilePictureMenuItem.Visible = false;

        // Offered only for one selected image that the person holds and that is not already that
        // person's photo.
        if (MediaContainer is IPerson && SelectedItems.Count == 1)
        {
          var mediaCheck = MediaContainer.Media.Get(SelectedItems[0].ID);
          var isImage = SelectedItems[0].Filename.IsImage();
          var person = MediaContainer as IPerson;
          var isConnected = person.Photo != null && person.Photo.ID == SelectedItems[0].ID;


          setAsProfilePictureMenuItem.Visible = isImage && mediaCheck != null && !isConnected && !isReadOnly;
        }
      }

      UpdateThumbnailSize(ImageSize);
      _mediaPresenter.EnableCommands();
    }

    private void addNewMediaMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.AddMedia();
    }

    /// <summary>
    /// Re-checks read-only and empty media at click time, doing nothing if either holds.
    /// </summary>
    private void linkToExistingMediaMenuItem_Click(object sender, EventArgs args)
    {
      var isReadonly = _mediaPresenter.DataService.IsReadOnly;
      var hasMedia = _mediaPresenter.DataService.Media.Count > 0;

      if (!isReadonly && hasMedia)
      {
        _mediaPresenter.LinkMedia();
      }
    }

    private void scanMediaMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.ScanMedia();
    }

    private void printMediaMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.PrintMedia();
    }

    private void printMediaReportMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.PrintMediaReport();
    }

    private void importFromAlbumWALKGalleryToolStripMenuItem_Click(object sender, EventArgs e)
    {
      _mediaPresenter.ImportFromAlbumWALKfromTV();
    }

    private void viewMediaDetailsMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.ViewDetails();
    }

    /// <summary>
    /// Same missing-file routing as OpenMedia, without the trace event.
    /// </summary>
    private void openMediaFileMenuItem_Click(object sender, EventArgs args)
    {
      if (HasMissingMedia())
      {
        _mediaPresenter.FindMissingMedia();
      }

      else
      {
        _mediaPresenter.OpenFile();
      }
    }

    /// <summary>
    /// True as soon as one selected file is absent on disk; an empty selection returns false.
    /// </summary>
    bool HasMissingMedia()
    {
      foreach (var media in SelectedItems)
      {
        if (!File.Exists(media.Filename))
        {
          return true;
         
        }
      }
      return false;
    }
    private void pasteMediaMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.PasteMedia();
    }

    private void copyMediaMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.CopyMedia();
    }
    

    private void deleteMediaMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.DeleteMedia();
    }

    private void renameMediaFileMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.RenameMedia();
    }

    private void viewMediaUsageMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.ViewUsage();
    }

    private void categorizeMediaMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.CategorizeMedia();
    }

    private void unlinkMediaMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.UnlinkMedia();
    }

    private void markPrivateMenuItem_Click(object sender, EventArgs e)
    {
      _mediaPresenter.PrivatizeMedia();
    }

    private void linkToPersonMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.LinkToPerson();
    }

    private void linkToSouceCitationMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.LinkToSource();
    }

    private void refreshThumbnailMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.RefreshThumbnails();
    }

    private void typeANewStoryToolStripMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.LaunchStoryDialog(null);
    }

    private void createSlideshowMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.CreateSlideshow();
    }

    private void findMissingMediaMenuItem_Click(object sender, EventArgs args)
    {
      _mediaPresenter.FindMissingMedia();
    }

    private void thumbnailSizeIconMenuItem_Click(object sender, EventArgs args)
    {
      ChangeThumbSize(MediaSize.Icon);
    }

    private void thumbnailSizeSmallMenuItem_Click(object sender, EventArgs args)
    {
      ChangeThumbSize(MediaSize.Small);
    }

    private void thumbnailSizeMediumMenuItem_Click(object sender, EventArgs args)
    {
      ChangeThumbSize(MediaSize.Medium);
    }

    private void thumbnailSizeLargeMenuItem_Click(object sender, EventArgs args)
    {
      ChangeThumbSize(MediaSize.Large);
    }

    private void thumbnailSizeXLargelMenuItem_Click(object sender, EventArgs args)
    {
      ChangeThumbSize(MediaSize.ExtraLarge);
    }

    /// <summary>
    /// Only the vertical component is used, since the grid scrolls vertically only.
    /// </summary>
    public void Pan(Size offset)
    {
      _mediaControl.ScrollVertically(offset.Height);
    }

    private void resyncToAncestryToolStripMenuItem_Click(object sender, EventArgs e)
    {
      _mediaPresenter.ResyncMedia(SelectedItems);
    }

    private void tsmiThumbnail_Click(Object sender, EventArgs e)
    {
      _mediaPresenter.SetAsThumbnail(SelectedItems);
    }

    /// <summary>
    /// Repeats the single-person check made when the menu opened before the presenter is called.
    /// </summary>
    private void setAsProfilePictureMenuItem_Click(object sender, EventArgs e)
    {
      if (MediaContainer is IPerson && SelectedItems.Count == 1)
      {
        _mediaPresenter.SeatAsProfilePicture(MediaContainer as IPerson, SelectedItems[0]);
      }
    }

    private void markWatermarkMenuItem_Click(Object sender, EventArgs e)
    {
      _mediaPresenter.UseWatermarkForMedia();
    }

    /// <summary>
    /// Builds the picture box and the context menu tree, with layout and text taken from resources;
    /// item order here sets menu order, print and thumbnail-size items hold submenus, and Medium
    /// starts checked until UpdateThumbnailSize sets the real size.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(MediaListView));
      pictLoading = new PictureBox();
      contextMenuStrip = new ContextMenuStrip(components);
      addNewMediaMenuItem = new ToolStripMenuItem();
      linkToExistingMediaMenuItem = new ToolStripMenuItem();
      typeANewStoryToolStripMenuItem = new ToolStripMenuItem();
      scanMediaMenuItem = new ToolStripMenuItem();
      createSlideshowMenuItem = new ToolStripMenuItem();
      importFromAlbumWALKGalleryToolStripMenuItem = new ToolStripMenuItem();
      toolStripSeparator1 = new ToolStripSeparator();
      setAsProfilePictureMenuItem = new ToolStripMenuItem();
      openMediaFileMenuItem = new ToolStripMenuItem();
      viewMediaDetailsMenuItem = new ToolStripMenuItem();
      viewMediaUsageMenuItem = new ToolStripMenuItem();
      renameMediaFileMenuItem = new ToolStripMenuItem();
      categorizeMediaMenuItem = new ToolStripMenuItem();
      markPrivateMenuItem = new ToolStripMenuItem();
      markWatermarkMenuItem = new ToolStripMenuItem();
      toolStripSeparator2 = new ToolStripSeparator();
      deleteMediaMenuItem = new ToolStripMenuItem();
      unlinkMediaMenuItem = new ToolStripMenuItem();
      copyMediaMenuItem = new ToolStripMenuItem();
      pasteMediaMenuItem = new ToolStripMenuItem();
      toolStripSeparator3 = new ToolStripSeparator();
      linkToPersonMenuItem = new ToolStripMenuItem();
      linkToSouceCitationMenuItem = new ToolStripMenuItem();
      linkToSeparator = new ToolStripSeparator();
      findMissingMediaMenuItem = new ToolStripMenuItem();
      printMenuItem = new ToolStripMenuItem();
      printMediaMenuItem = new ToolStripMenuItem();
      printMediaReportMenuItem = new ToolStripMenuItem();
      refreshThumbnailMenuItem = new ToolStripMenuItem();
      thumbnailSizeMenuItem = new ToolStripMenuItem();
      thumbnailSizeIconlMenuItem = new ToolStripMenuItem();
      thumbnailSizeSmallMenuItem = new ToolStripMenuItem();
      thumbnailSizeMediumMenuItem = new ToolStripMenuItem();
      thumbnailSizeLargeMenuItem = new ToolStripMenuItem();
      thumbnailSizeXLargeMenuItem = new ToolStripMenuItem();
      resyncSeparator = new ToolStripSeparator();
      resyncToAncestryToolStripMenuItem = new ToolStripMenuItem();

      ((ISupportInitialize)pictLoading).BeginInit();
      contextMenuStrip.SuspendLayout();
      SuspendLayout();
      // 
      // pictLoading
      // 
      pictLoading.BackColor = System.Drawing.Color.White;
      resources.ApplyResources(pictLoading, "pictLoading");
      pictLoading.Name = "pictLoading";
      pictLoading.TabStop = false;
      // 
      // contextMenuStrip
      // 
      contextMenuStrip.Items.AddRange(new ToolStripItem[] { addNewMediaMenuItem, linkToExistingMediaMenuItem, typeANewStoryToolStripMenuItem, scanMediaMenuItem, createSlideshowMenuItem, importFromAlbumWALKGalleryToolStripMenuItem, toolStripSeparator1, setAsProfilePictureMenuItem, openMediaFileMenuItem, viewMediaDetailsMenuItem, viewMediaUsageMenuItem, renameMediaFileMenuItem, categorizeMediaMenuItem, markPrivateMenuItem, markWatermarkMenuItem, toolStripSeparator2, deleteMediaMenuItem, unlinkMediaMenuItem, copyMediaMenuItem, pasteMediaMenuItem, toolStripSeparator3, linkToPersonMenuItem, linkToSouceCitationMenuItem, linkToSeparator, findMissingMediaMenuItem, printMenuItem, refreshThumbnailMenuItem, thumbnailSizeMenuItem, resyncSeparator, resyncToAncestryToolStripMenuItem });
      contextMenuStrip.Name = "contextMenuStrip";
      resources.ApplyResources(contextMenuStrip, "contextMenuStrip");
      contextMenuStrip.Opening += new CancelEventHandler(contextMenuStrip_Opening);
      contextMenuStrip.Opened += new EventHandler(contextMenuStrip_Opened);
      // 
      // addNewMediaMenuItem
      // 
      addNewMediaMenuItem.Name = "addNewMediaMenuItem";
      resources.ApplyResources(addNewMediaMenuItem, "addNewMediaMenuItem");
      addNewMediaMenuItem.Click += addNewMediaMenuItem_Click;
      // 
      // linkToExistingMediaMenuItem
      // 
      linkToExistingMediaMenuItem.Name = "linkToExistingMediaMenuItem";
      resources.ApplyResources(linkToExistingMediaMenuItem, "linkToExistingMediaMenuItem");
      linkToExistingMediaMenuItem.Click += linkToExistingMediaMenuItem_Click;
      // 
      // typeANewStoryToolStripMenuItem
      // 
      typeANewStoryToolStripMenuItem.Name = "typeANewStoryToolStripMenuItem";
      resources.ApplyResources(typeANewStoryToolStripMenuItem, "typeANewStoryToolStripMenuItem");
      typeANewStoryToolStripMenuItem.Click += typeANewStoryToolStripMenuItem_Click;
      // 
      // scanMediaMenuItem
      // 
      scanMediaMenuItem.Name = "scanMediaMenuItem";
      resources.ApplyResources(scanMediaMenuItem, "scanMediaMenuItem");
      scanMediaMenuItem.Click += scanMediaMenuItem_Click;
      // 
      // createSlideshowMenuItem
      // 
      createSlideshowMenuItem.Name = "createSlideshowMenuItem";
      resources.ApplyResources(createSlideshowMenuItem, "createSlideshowMenuItem");
      createSlideshowMenuItem.Click += createSlideshowMenuItem_Click;
      // 
      // importFromAlbumWALKGalleryToolStripMenuItem
      // 
      importFromAlbumWALKGalleryToolStripMenuItem.Name = "importFromAlbumWALKGalleryToolStripMenuItem";
      resources.ApplyResources(importFromAlbumWALKGalleryToolStripMenuItem, "importFromAlbumWALKGalleryToolStripMenuItem");
      importFromAlbumWALKGalleryToolStripMenuItem.Click += importFromAlbumWALKGalleryToolStripMenuItem_Click;
      // 
      // toolStripSeparator1
      // 
      toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
      // 
      // setAsProfilePictureMenuItem
      // 
      setAsProfilePictureMenuItem.Name = "setAsProfilePictureMenuItem";
      resources.ApplyResources(setAsProfilePictureMenuItem, "setAsProfilePictureMenuItem");
      setAsProfilePictureMenuItem.Click += setAsProfilePictureMenuItem_Click;
      // 
      // openMediaFileMenuItem
      // 
      openMediaFileMenuItem.Name = "openMediaFileMenuItem";
      resources.ApplyResources(openMediaFileMenuItem, "openMediaFileMenuItem");
      openMediaFileMenuItem.Click += openMediaFileMenuItem_Click;
      // 
      // viewMediaDetailsMenuItem
      // 
      viewMediaDetailsMenuItem.Name = "viewMediaDetailsMenuItem";
      resources.ApplyResources(viewMediaDetailsMenuItem, "viewMediaDetailsMenuItem");
      viewMediaDetailsMenuItem.Click += viewMediaDetailsMenuItem_Click;
      // 
      // viewMediaUsageMenuItem
      // 
      viewMediaUsageMenuItem.Name = "viewMediaUsageMenuItem";
      resources.ApplyResources(viewMediaUsageMenuItem, "viewMediaUsageMenuItem");
      viewMediaUsageMenuItem.Click += viewMediaUsageMenuItem_Click;
      // 
      // renameMediaFileMenuItem
      // 
      renameMediaFileMenuItem.Name = "renameMediaFileMenuItem";
      resources.ApplyResources(renameMediaFileMenuItem, "renameMediaFileMenuItem");
      renameMediaFileMenuItem.Click += renameMediaFileMenuItem_Click;
      // 
      // categorizeMediaMenuItem
      // 
      categorizeMediaMenuItem.Name = "categorizeMediaMenuItem";
      resources.ApplyResources(categorizeMediaMenuItem, "categorizeMediaMenuItem");
      categorizeMediaMenuItem.Click += categorizeMediaMenuItem_Click;
      // 
      // markPrivateMenuItem
      // 
      markPrivateMenuItem.Name = "markPrivateMenuItem";
      resources.ApplyResources(markPrivateMenuItem, "markPrivateMenuItem");
      markPrivateMenuItem.Click += markPrivateMenuItem_Click;
      // 
      // markWatermarkMenuItem
      // 
      markWatermarkMenuItem.Name = "markWatermarkMenuItem";
      resources.ApplyResources(markWatermarkMenuItem, "markWatermarkMenuItem");
      markWatermarkMenuItem.Click += markWatermarkMenuItem_Click;
      // 
      // toolStripSeparator2
      // 
      toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
      // 
      // deleteMediaMenuItem
      // 
      deleteMediaMenuItem.Name = "deleteMediaMenuItem";
      resources.ApplyResources(deleteMediaMenuItem, "deleteMediaMenuItem");
      deleteMediaMenuItem.Click += deleteMediaMenuItem_Click;
      // 
      // unlinkMediaMenuItem
      // 
      unlinkMediaMenuItem.Name = "unlinkMediaMenuItem";
      resources.ApplyResources(unlinkMediaMenuItem, "unlinkMediaMenuItem");
      unlinkMediaMenuItem.Click += unlinkMediaMenuItem_Click;
      // 
      // copyMediaMenuItem
      // 
      copyMediaMenuItem.Name = "copyMediaMenuItem";
      resources.ApplyResources(copyMediaMenuItem, "copyMediaMenuItem");
      copyMediaMenuItem.Click += copyMediaMenuItem_Click;
      // 
      // pasteMediaMenuItem
      // 
      pasteMediaMenuItem.Name = "pasteMediaMenuItem";
      resources.ApplyResources(pasteMediaMenuItem, "pasteMediaMenuItem");
      pasteMediaMenuItem.Click += pasteMediaMenuItem_Click;
      // 
      // toolStripSeparator3
      // 
      toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
      // 
      // linkToPersonMenuItem
      // 
      linkToPersonMenuItem.Name = "linkToPersonMenuItem";
      resources.ApplyResources(linkToPersonMenuItem, "linkToPersonMenuItem");
      linkToPersonMenuItem.Click += linkToPersonMenuItem_Click;
      // 
      // linkToSouceCitationMenuItem
      // 
      linkToSouceCitationMenuItem.Name = "linkToSouceCitationMenuItem";
      resources.ApplyResources(linkToSouceCitationMenuItem, "linkToSouceCitationMenuItem");
      linkToSouceCitationMenuItem.Click += linkToSouceCitationMenuItem_Click;
      // 
      // linkToSeparator
      // 
      linkToSeparator.Name = "linkToSeparator";
      resources.ApplyResources(linkToSeparator, "linkToSeparator");
      // 
      // findMissingMediaMenuItem
      // 
      findMissingMediaMenuItem.Name = "findMissingMediaMenuItem";
      resources.ApplyResources(findMissingMediaMenuItem, "findMissingMediaMenuItem");
      findMissingMediaMenuItem.Click += findMissingMediaMenuItem_Click;
      // 
      // printMenuItem
      // 
      printMenuItem.DropDownItems.AddRange(new ToolStripItem[] { printMediaMenuItem, printMediaReportMenuItem });
      printMenuItem.Name = "printMenuItem";
      resources.ApplyResources(printMenuItem, "printMenuItem");
      // 
      // printMediaMenuItem
      // 
      printMediaMenuItem.Name = "printMediaMenuItem";
      resources.ApplyResources(printMediaMenuItem, "printMediaMenuItem");
      printMediaMenuItem.Click += printMediaMenuItem_Click;
      // 
      // printMediaReportMenuItem
      // 
      printMediaReportMenuItem.Name = "printMediaReportMenuItem";
      resources.ApplyResources(printMediaReportMenuItem, "printMediaReportMenuItem");
      printMediaReportMenuItem.Click += printMediaReportMenuItem_Click;
      // 
      // refreshThumbnailMenuItem
      // 
      refreshThumbnailMenuItem.Name = "refreshThumbnailMenuItem";
      resources.ApplyResources(refreshThumbnailMenuItem, "refreshThumbnailMenuItem");
      refreshThumbnailMenuItem.Click += refreshThumbnailMenuItem_Click;
      // 
      // thumbnailSizeMenuItem
      // 
      thumbnailSizeMenuItem.DropDownItems.AddRange(new ToolStripItem[] { thumbnailSizeIconlMenuItem, thumbnailSizeSmallMenuItem, thumbnailSizeMediumMenuItem, thumbnailSizeLargeMenuItem, thumbnailSizeXLargeMenuItem });
      thumbnailSizeMenuItem.Name = "thumbnailSizeMenuItem";
      resources.ApplyResources(thumbnailSizeMenuItem, "thumbnailSizeMenuItem");
      // 
      // thumbnailSizeIconlMenuItem
      // 
      thumbnailSizeIconlMenuItem.CheckOnClick = true;
      thumbnailSizeIconlMenuItem.Name = "thumbnailSizeIconlMenuItem";
      resources.ApplyResources(thumbnailSizeIconlMenuItem, "thumbnailSizeIconlMenuItem");
      thumbnailSizeIconlMenuItem.Click += thumbnailSizeIconMenuItem_Click;
      // 
      // thumbnailSizeSmallMenuItem
      // 
      thumbnailSizeSmallMenuItem.CheckOnClick = true;
      thumbnailSizeSmallMenuItem.Name = "thumbnailSizeSmallMenuItem";
      resources.ApplyResources(thumbnailSizeSmallMenuItem, "thumbnailSizeSmallMenuItem");
      thumbnailSizeSmallMenuItem.Tag = "0";
      thumbnailSizeSmallMenuItem.Click += thumbnailSizeSmallMenuItem_Click;
      // 
      // thumbnailSizeMediumMenuItem
      // 
      thumbnailSizeMediumMenuItem.Checked = true;
      thumbnailSizeMediumMenuItem.CheckOnClick = true;
      thumbnailSizeMediumMenuItem.CheckState = CheckState.Checked;
      thumbnailSizeMediumMenuItem.Name = "thumbnailSizeMediumMenuItem";
      resources.ApplyResources(thumbnailSizeMediumMenuItem, "thumbnailSizeMediumMenuItem");
      thumbnailSizeMediumMenuItem.Tag = "1";
      thumbnailSizeMediumMenuItem.Click += thumbnailSizeMediumMenuItem_Click;
      // 
      // thumbnailSizeLargeMenuItem
      // 
      thumbnailSizeLargeMenuItem.CheckOnClick = true;
      thumbnailSizeLargeMenuItem.Name = "thumbnailSizeLargeMenuItem";
      resources.ApplyResources(thumbnailSizeLargeMenuItem, "thumbnailSizeLargeMenuItem");
      thumbnailSizeLargeMenuItem.Tag = "2";
      thumbnailSizeLargeMenuItem.Click += thumbnailSizeLargeMenuItem_Click;
      // 
      // thumbnailSizeXLargeMenuItem
      // 
      thumbnailSizeXLargeMenuItem.CheckOnClick = true;
      thumbnailSizeXLargeMenuItem.Name = "thumbnailSizeXLargeMenuItem";
      resources.ApplyResources(thumbnailSizeXLargeMenuItem, "thumbnailSizeXLargeMenuItem");
      thumbnailSizeXLargeMenuItem.Click += thumbnailSizeXLargelMenuItem_Click;
      // 
      // resyncSeparator
      // 
      resyncSeparator.Name = "resyncSeparator";
      resources.ApplyResources(resyncSeparator, "resyncSeparator");
      // 
      // resyncToAncestryToolStripMenuItem
      // 
      resyncToAncestryToolStripMenuItem.Name = "resyncToAncestryToolStripMenuItem";
      resources.ApplyResources(resyncToAncestryToolStripMenuItem, "resyncToAncestryToolStripMenuItem");
      resyncToAncestryToolStripMenuItem.Click += resyncToAncestryToolStripMenuItem_Click;
      // 
      // MediaListView
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(pictLoading);
      Name = "MediaListView";
      ((ISupportInitialize)pictLoading).EndInit();
      contextMenuStrip.ResumeLayout(false);
      ResumeLayout(false);
    }
  }
}
