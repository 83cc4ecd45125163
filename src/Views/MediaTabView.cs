/*
 * Hosts a media list under a toolbar, with a thumbnail-size track bar and a panel shown when there
 * is no media. The injected presenter loads media into the list through DisplayMedia, which chains
 * loads so a new one starts only after the running one ends, and on completion shows the filter
 * buttons and refreshes the toolbar. UpdateToolbar is the central routine: selection changes, menu
 * openings, visibility changes and option changes all call it to recompute which items are
 * visible, enabled or checked. Toolbar and menu handlers call the presenter's UpdateMediaCommands
 * and then a matching MediaListView action, often gated on CanAddMedia. The mouse-enter handlers
 * and the New button set focus, which CanAddMedia requires.
 */
using FTM.Media.Views.Tools;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using InstallerLib;
using Settings = FTM.Shared.Settings;

namespace FTM.Media.Views
{
    [SmartPart]
    [ToolboxItem(false)]
    public partial class MediaTabView : UserControl, IMediaTabView, IOwnedMediaView
    {
        /// <summary>
        /// Set only by the Presenter setter; Dispose nulls it, and UpdateToolbar checks for null
        /// before using it.
        /// </summary>
        MediaTabViewPresenter viewPresenter;
        ToolstripOptions toolstripOptions;

        /// <summary>
        /// Backing field for ShowNoMedia; ProcessCmdKey also reads it to decide whether to forward
        /// keys to the list.
        /// </summary>
        bool showNoMedia;
        /// <summary>
        /// Set by the move and sort handlers; UpdateMediaOrder publishes an order change to the
        /// parent only while this is true.
        /// </summary>
        private bool orderChanged;
        /// <summary>
        /// The most recent load started by DisplayMedia; later calls chain onto it while it is
        /// still running.
        /// </summary>
        private Task _initializeMediaListTask;

        #region Properties

        /// <summary>
        /// Receives the presenter built by the object builder and wires it to this view and to the
        /// list; members that use viewPresenter need this setter to have run first.
        /// </summary>
        [CreateNew]
        public MediaTabViewPresenter Presenter
        {
            set { 
                viewPresenter = value; viewPresenter.View = this;
                viewPresenter.MediaList = mediaListView;
            }
        }

        public MenuOptions ContextMenuOptions
        {
            set { mediaListView.ContextMenuOptions = value; }
            get { return mediaListView.ContextMenuOptions; }
        }

        public bool PublishEvents
        {
            set { mediaListView.PublishEvents = value; }
            get { return mediaListView.PublishEvents; }
        }

        public bool ShowNoMedia
        {
            get { return showNoMedia; }
            set 
            { 
                // Stays false unless infoLabel has text; e.g. InitializeControl sets true while
                // the text is empty, so the result is false.
                showNoMedia = value && !string.IsNullOrEmpty(infoLabel.Text);

                // The empty panel and the list share the control, so z-order decides which one is
                // seen.
                if (showNoMedia) emptyPanel.BringToFront();
                else emptyPanel.SendToBack();
            }
        }

        public string NoMediaTitle
        {
            set { titleLabel.Text = value; }
            get { return titleLabel.Text; }
        }

        public string NoMediaText
        {
            set { infoLabel.Text = value; }
            get { return infoLabel.Text; }
        }

        public ToolstripOptions ToolstripMenuOptions
        {
            // Refreshes the toolbar at once so the visible and enabled items match the new
            // options.
            set { toolstripOptions = value; UpdateToolbar(); }
            get { return toolstripOptions; }
        }

        public bool AllowMultipleSelect
        {
            get { return mediaListView.MultipleSelect; }
            set { mediaListView.MultipleSelect = value; }
        }

        public bool ShowUsageInsteadOfUnlink
        {
            get { return this.mediaListView.ShowUsageInsteadOfUnlink; }
            set { this.mediaListView.ShowUsageInsteadOfUnlink = value; }
        }

        public bool AllowDuplicates { get; set; }

        /// <summary>
        /// Passed on as the third argument when the list reloads, both after sorting and when the
        /// All filter is chosen.
        /// </summary>
        public bool GetAllMedia { get; set; }

        /// <summary>
        /// When true, OnLoad uses the list's own ImageSize instead of the saved size setting.
        /// </summary>
        public bool IgnoreMediaSize { get; set; }

        private bool CanAddMedia
        {
            // Stricter than the canAddMedia flag in UpdateToolbar because it also needs focus
            // inside this control; the mouse-enter handlers and the New button call Focus so this
            // test can pass.
            get { return ContainsFocus && !viewPresenter.DataService.IsReadOnly && mediaListView.MediaContainer != null; }
        }
        #endregion

        #region Constructor
        public MediaTabView()
        {
            AllowDrop = true;

            // Designer controls must exist before InitializeControl sets their images and texts.
            InitializeComponent();
            InitializeControl();

            watermarkButton.Visible = false;
            // Removed from Items so it stays off the strip even after UpdateToolbar sets its
            // Visible from the Watermark option; it is also left out of the item widths that
            // FilterButtonsVisible adds up.
            toolStrip.Items.Remove(watermarkButton);
        }

        #endregion

        #region Entry point

        /// <summary>
        /// clearSelection passes null instead of the current selection, so the reload does not try
        /// to keep the selected items; deep and distinct go to the presenter unchanged.
        /// </summary>
        public void DisplayMedia(IMediaContainer container, bool clearSelection, bool deep = true, bool distinct = true)
        {
        
            // The continuation runs on the UI thread's scheduler and only when the wrapped load
            // ran to completion; it shows filter buttons only for a person and then refreshes the
            // toolbar.
            Func<Task> initializeMediaListTask = () => TaldaTor.Shared.TaskExtensions.IgnoreExceptions(viewPresenter.InitializeMediaList(
                    container, clearSelection ? null : mediaListView.SelectedItems, deep, distinct))
                .ContinueWith(task =>
                {
                    FilterButtonsVisible = container is IPerson;
                    UpdateToolbar();
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

            // TaskScheduler.FromCurrentSynchronizationContext throws when there is no
            // synchronization context, so this method must be called from the UI thread.
            if (_initializeMediaListTask == null || _initializeMediaListTask.IsCompleted)
            {
                _initializeMediaListTask = initializeMediaListTask();
            }
            else
            {
                // While a load is running, the new load is chained onto the task stored now and
                // starts only after it finishes, replacing the stored task when it starts.
                _initializeMediaListTask.ContinueWith(task1 => _initializeMediaListTask = initializeMediaListTask(), 
                    CancellationToken.None, TaskContinuationOptions.None, 
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
        }


        public void UpdateView()
        {
            mediaListView.RefreshView();
            UpdateToolbar();

            // Setting Checked on a button that was not checked raises
            // MediaFilterButton_CheckedChanged, which reloads the list for that filter; an unknown
            // filter leaves the buttons as they are.
            switch (viewPresenter.CurrentFilter)
            {
                case MediaTabViewPresenter.MediaFilter.All:
                    buttonAllMedia.Checked = true;
                    buttonPhotos.Checked = false;
                    buttonStories.Checked = false;
                    break;
                case MediaTabViewPresenter.MediaFilter.Photos:
                    buttonAllMedia.Checked = false;
                    buttonPhotos.Checked = true;
                    buttonStories.Checked = false;
                    break;
                case MediaTabViewPresenter.MediaFilter.Stories:
                    buttonAllMedia.Checked = false;
                    buttonPhotos.Checked = false;
                    buttonStories.Checked = true;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region IOwnerView members

        public void UpdateMediaOrder()
        {
            // The flag is set by the forward, backward and sort handlers, so only a reordered list
            // is published.
            if (orderChanged)
                viewPresenter.PublishOrderChanged(Parent);
        }

        public void UpdateThumbnailSize(MediaSize size)
        {
            // The track bar range set in the designer is 0 to 4, and a value outside the range
            // makes the assignment throw. A value set from code does not raise Scroll, so this
            // does not resize the list again.
            sizeTrackBar.Value = (int)size;
        }

        public void PreferencesChanged(FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged settings)
        {
            // Colors are reapplied only when the Colors flag is set; the toolbar is refreshed for
            // any change.
            if ((settings & FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged.Colors) != 0)
                UpdateColors();

            this.UpdateToolbar();
        }

        #endregion

        #region Overrides
        protected override void OnLoad(EventArgs args)
        {
            // Uses the saved size unless IgnoreMediaSize is set; then the list's ImageSize, Medium
            // from the designer, is used instead.
            var size = Settings.Default.MediaSizeInTabPanel;

            if (IgnoreMediaSize)
                size = (int)mediaListView.ImageSize;

            // Pushes the size to the list and then the track bar, so both agree before the first
            // paint.
            UpdateThumbSize(size);
            UpdateColors();

            base.OnLoad(args);
        }

        /// <summary>
        /// The control itself accepts drops, so drags over areas outside the list, such as the
        /// empty panel, are forwarded to the list.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs args)
        {
            base.OnDragEnter(args);
            mediaListView.ItemDragEnter(args);
        }

        protected override void OnDragLeave(EventArgs args)
        {
            base.OnDragLeave(args);
            mediaListView.ItemDragLeave(args);
        }

        protected override void OnDragOver(DragEventArgs args)
        {
            base.OnDragOver(args);
            mediaListView.ItemDragOver(args);
        }

        protected override void OnDragDrop(DragEventArgs args)
        {
            base.OnDragDrop(args);
            mediaListView.ItemDragDrop(args);
        }

        protected override bool ProcessCmdKey(ref Message message, Keys keys)
        {
            // Keys are forwarded only when the base did not handle them, the no-media panel is
            // showing, the message id is 0x0100 and the key is not Delete.
            bool retVal = base.ProcessCmdKey(ref message, keys);
            if (retVal == false && showNoMedia && message.Msg == 0x0100 &&
                keys != Keys.Delete)
            {
                mediaListView.ProcessKeyCommand(keys);
            }
            return retVal;
        }

        protected override void OnVisibleChanged(EventArgs args)
        {
            base.OnVisibleChanged(args);
            // The base call raises VisibleChanged, so MediaTabView_VisibleChanged runs before this
            // toolbar refresh.
            this.UpdateToolbar();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (viewPresenter != null)
                {
                    // Disposing and nulling the presenter makes later UpdateToolbar calls skip
                    // their work.
                    viewPresenter.Dispose();
                    viewPresenter = null;
                }
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private methods
        private void InitializeControl()
        {
            // Set up the toolstrip with the connect colors scheme for thumbnail view.
            ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer(new BottomViewProfessionalColorTable());
            renderer.RoundedEdges = false;
            toolStrip.Renderer = renderer;

            newButton.Image = GlobalResources.artifact_add_new;
            editButton.Image = GlobalResources.EditFactPencilIcon;
            openButton.Image = GlobalResources.open_media_file;
            privatizeButton.Image = GlobalResources.lock_mini;
            watermarkButton.Image = GlobalResources.Add_Watermark;
            unlinkButton.Image = GlobalResources.unlink;
            usageButton.Image = GlobalResources.media_usage;
            forwardButton.Image = GlobalResources.arrow_left;
            backwardButton.Image = GlobalResources.arrow_right;
            sortButton.Image = GlobalResources._switch;
            slideshowButton.Image = GlobalResources.Slide_Launch;
            missingButton.Image = GlobalResources.downloadImage;

            titleLabel.Text = String.Empty;
            infoLabel.Text = String.Empty;
            // infoLabel was just emptied, so this ends with ShowNoMedia false and the empty panel
            // sent to the back.
            ShowNoMedia = true;

            // Set on the field rather than the property, so no toolbar refresh runs here; the
            // presenter is not set yet anyway.
            toolstripOptions = ToolstripOptions.Add;
        }

        private void UpdateColors()
        {
            this.BackColor = Settings.Default.ControlLightColor;
            sizeTrackBar.BackColor = Settings.Default.ControlColor;
            emptyPanel.BackColor = Settings.Default.ControlLightColor;

            titleLabel.ForeColor = Settings.Default.ControlTextSoft;
            infoLabel.ForeColor = Settings.Default.ControlTextSoft;
            // Repaints the strip so it matches the new colors.
            toolStrip.Invalidate();
        }

        private void UpdateToolbar()
        {
            if (viewPresenter != null && mediaListView != null)
            {
                // Unlike CanAddMedia, this does not need focus, so buttons can look enabled while
                // the click handlers still refuse to act.
                bool canAddMedia = !viewPresenter.DataService.IsReadOnly && mediaListView.MediaContainer != null;
                // Counts the container's media rather than the filtered list, so a filter showing
                // nothing can still allow the slideshow.
                bool allMediaCollection = (mediaListView.MediaContainer != null && 
                    mediaListView.MediaContainer.Media.Count > 0);
                // Also true when the data service holds any media, so Link can be enabled even
                // while this list is empty.
                bool hasMedia = (mediaListView.MediaCollection != null && 
                    mediaListView.MediaCollection.Count > 0) || viewPresenter.DataService.Media.Count > 0;
                bool canShowSlides = mediaListView?.MediaCollection?.HasImages ?? false;
                // Example: with 3 items and 2 selected, hasSelection and hasMultpleSelection are
                // true, so Edit and Usage are disabled while Unlink, Privatize, Sort and both move
                // buttons are enabled, since 3 is more than 1.
                bool hasSelection = mediaListView.MediaCollection != null && 
                    mediaListView.MediaCollection.Count > 0 && mediaListView.SelectedItems.Count > 0;
                bool hasMultpleSelection = mediaListView.MediaCollection != null && 
                    mediaListView.MediaCollection.Count > 0 && mediaListView.SelectedItems.Count > 1;
                bool hasMultpleItems = mediaListView.MediaCollection != null && 
                    mediaListView.MediaCollection.Count > 1;
              
                // Both Checked states are false when nothing is selected, because All is not
                // reached.
                bool allPrivate = hasSelection &&
                    mediaListView.SelectedItems.All(media => media.IsPrivate);
                bool allWatermark = hasSelection &&
                    mediaListView.SelectedItems.All(media => media.WatermarkId != null);

                // Any selected item that passes IsTap disables the Open button below.
                bool hasStory = hasMedia &&
                    mediaListView.SelectedItems.Any(b => FTM.Shared.ImageUtils.IsTap(b.Filename));

                // Update menu settings
                newButton.Enabled = canAddMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add;
                addMenuItem.Enabled = canAddMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add;
                linkMenuItem.Enabled = canAddMedia && hasMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add;
                scanMenuItem.Enabled = canAddMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add;
                addContextMenuItem.Enabled = canAddMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add;
                linkContextMenuItem.Enabled = canAddMedia && hasMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add;
                scanContextMenuItem.Enabled = canAddMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add;

                typeANewStoryToolStripMenuItem.Enabled = canAddMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add;
                typeANewStoryToolStripMenuItem1.Enabled = canAddMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add;

                // Update toolbar settings
                editButton.Visible = ((toolstripOptions & ToolstripOptions.Edit) == ToolstripOptions.Edit);
                openButton.Visible = ((toolstripOptions & ToolstripOptions.Open) == ToolstripOptions.Open);
                privatizeButton.Visible = ((toolstripOptions & ToolstripOptions.Privatize) == ToolstripOptions.Privatize);
                watermarkButton.Visible = ((toolstripOptions & ToolstripOptions.Watermark) == ToolstripOptions.Watermark);
                unlinkButton.Visible = ((toolstripOptions & ToolstripOptions.Unlink) == ToolstripOptions.Unlink);
                usageButton.Visible = ((toolstripOptions & ToolstripOptions.Usage) == ToolstripOptions.Usage);
                slideshowButton.Visible = ((toolstripOptions & ToolstripOptions.Slideshow) == ToolstripOptions.Slideshow);
                backwardButton.Visible = forwardButton.Visible = ((toolstripOptions & ToolstripOptions.Reorder) == ToolstripOptions.Reorder);
                sortButton.Visible = ((toolstripOptions & ToolstripOptions.Sort) == ToolstripOptions.Sort);
                // Set from the presenter here and narrowed by canAddMedia further down.
                missingButton.Visible = viewPresenter.HasMissingMedia;

                // Both import items are hidden while the root work item's OpenAlbumWalkGallery
                // command reports Unavailable.
                importFromAlbumWALKGalleryToolStripMenuItem.Visible = viewPresenter.WorkItem.RootWorkItem.Commands["OpenAlbumWalkGallery"].Status != CommandStatus.Unavailable;
                importFromAlbumWALKGalleryItem.Visible = viewPresenter.WorkItem.RootWorkItem.Commands["OpenAlbumWalkGallery"].Status != CommandStatus.Unavailable;

                // Each Enabled test starts from Visible, so a button turned off by the options is
                // also disabled.
                editButton.Enabled = editButton.Visible && canAddMedia && hasSelection && !hasMultpleSelection;
                openButton.Enabled = openButton.Visible && canAddMedia && hasSelection && !hasStory;
                privatizeButton.Enabled = privatizeButton.Visible && canAddMedia && hasSelection;
                watermarkButton.Enabled = watermarkButton.Visible && canAddMedia && hasSelection;
                privatizeButton.Checked = allPrivate; 
                watermarkButton.Checked = allWatermark; 
                unlinkButton.Enabled = unlinkButton.Visible && canAddMedia && hasSelection;
                usageButton.Enabled = usageButton.Visible && canAddMedia && hasSelection && !hasMultpleSelection;
                slideshowButton.Enabled = slideshowButton.Visible && canAddMedia && allMediaCollection && canShowSlides;
                sortButton.Enabled = sortButton.Visible && canAddMedia && hasSelection && hasMultpleItems;
                backwardButton.Enabled = backwardButton.Visible && canAddMedia && hasSelection && hasMultpleItems;
                forwardButton.Enabled = forwardButton.Visible && canAddMedia && hasSelection && hasMultpleItems;
                missingButton.Visible = missingButton.Visible && canAddMedia;
               
                sizeTrackBar.Enabled = canAddMedia;
             
                importFromAlbumWALKGalleryItem.Enabled = canAddMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add && ImportFromAlbumWALKGalleryItemEnabled();
                importFromAlbumWALKGalleryToolStripMenuItem.Enabled = canAddMedia && (toolstripOptions & ToolstripOptions.Add) == ToolstripOptions.Add && ImportFromAlbumWALKGalleryItemEnabled();

                typeANewStoryToolStripMenuItem.Visible = !RegistryManager.IsStarterEdition;
                typeANewStoryToolStripMenuItem1.Visible = !RegistryManager.IsStarterEdition;

                // Runs last so the empty panel follows the final list state; it appears only if
                // infoLabel also has text.
                ShowNoMedia = mediaListView.MediaCollection == null || mediaListView.MediaCollection.Count == 0;
            }
        }

        bool ImportFromAlbumWALKGalleryItemEnabled()
        {
            return this.mediaListView.CanDownloadAWALKFromTV();
        }

        private void UpdateThumbSize(int size)
        {
            // The int is cast to MediaSize without a check; the track bar assignment that follows
            // throws outside 0 to 4.
            if (mediaListView != null)
                mediaListView.ChangeThumbSize((MediaSize)size);

            sizeTrackBar.Value = size;
        }
        #endregion

        #region Controls AND Events

        private void panelTrackBar_Paint(object sender, PaintEventArgs args)
        {
            using (Pen pen = new Pen(Settings.Default.ControlDarkColor))
            {
                // Dark lines go along the top and left edges, white lines along the right and
                // bottom ones.
                args.Graphics.DrawLine(pen, 0, 0, panelTrackBar.Width, 0);
                args.Graphics.DrawLine(pen, 0, 0, 0, panelTrackBar.Height);
            }
            using (Pen pen = new Pen(Color.White))
            {
                // Width - 1 and Height - 1 are the last pixel column and row; Width and Height
                // themselves fall outside the panel.
                args.Graphics.DrawLine(pen,
                    panelTrackBar.Width - 1, 0, panelTrackBar.Width - 1, panelTrackBar.Height - 1);
                args.Graphics.DrawLine(pen,
                    0, panelTrackBar.Height - 1, panelTrackBar.Width - 1, panelTrackBar.Height - 1);
            }
        }

        private void mediaListView_SelectedItemsChanged(object sender, MediaEventArgs args)
        {
            // Called for every selection change so the Enabled and Checked states follow the new
            // selection.
            UpdateToolbar();
            viewPresenter.UpdateMediaCommands();
        }

        private void mediaListView_ThumbnailSizeChanged(object sender, EventArgs<MediaSize> args)
        {
            UpdateThumbnailSize(args.Data);
        }

        private void contextMenu_Opening(object sender, CancelEventArgs args)
        {
            // Commands are refreshed only when the control sits on a form; the toolbar refresh
            // runs either way, so the menu's Enabled states are current before it shows.
            if (this.ParentForm != null)
            { 
                viewPresenter.UpdateMediaCommands();
            }
            UpdateToolbar();
        }

        private void addContextMenuItem_Click(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            // The context items reuse the toolbar menu handlers, which run their own focus and
            // read-only checks.
            addMenuItem_Click(sender, args);
        }

        private void linkContextMenuItem_Click(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            linkMenuItem_Click(sender, args);
        }

        private void scanContextMenuItem_Click(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            scanMenuItem_Click(sender, args);
        }

        private void newButton_DropDownOpening(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            UpdateToolbar();
            // Taking focus here lets the drop-down items pass CanAddMedia when clicked.
            Focus();
        }

        private void newButton_Click(object sender, EventArgs args)
        {
            // Focus comes first because addMenuItem_Click tests CanAddMedia, which requires
            // ContainsFocus.
            Focus();
            viewPresenter.UpdateMediaCommands();
            addMenuItem_Click(sender, args);
        }

        private void addMenuItem_Click(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            if (CanAddMedia)
                mediaListView.AddMedia();
        }

        private void linkMenuItem_Click(object sender, EventArgs args)
        {
            if (CanAddMedia)
            {
                viewPresenter.UpdateMediaCommands();
                mediaListView.LinkMedia();
            }
        }

        private void scanMenuItem_Click(object sender, EventArgs args)
        {
            if (CanAddMedia)
            {
                viewPresenter.UpdateMediaCommands();
                mediaListView.ScanMedia();
            }
        }

        private void editButton_Click(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            mediaListView.ShowDetails();
        }

        private void openButton_Click(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            mediaListView.OpenMedia();
        }

        private void unlinkButton_Click(object sender, EventArgs args)
        {
            // These handlers check read-only and container state themselves and do not require
            // focus.
            if (!viewPresenter.DataService.IsReadOnly && mediaListView.MediaContainer != null)
            {
                viewPresenter.UpdateMediaCommands();
                mediaListView.UnlinkMedia();
            }
        }

        private void privatizeButton_Click(object sender, EventArgs e)
        {
            if (!viewPresenter.DataService.IsReadOnly && mediaListView.MediaContainer != null)
            {
                viewPresenter.UpdateMediaCommands();
                mediaListView.PrivatizeMedia();
            }
        }

        private void watermarkButton_Click(object sender, EventArgs e)
        {
        }

        private void usageButton_Click(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            mediaListView.ShowUsage();
        }

        private void slideshowButton_Click(object sender, EventArgs args)
        {
            if (!viewPresenter.DataService.IsReadOnly && mediaListView.MediaContainer != null)
            {
                viewPresenter.UpdateMediaCommands();
                viewPresenter.CreateSlideshow();
            }
        }

        private void forwardButton_Click(object sender, EventArgs args)
        {
            // orderChanged is set only when the move does not throw; an exception skips it and the
            // cursor reset.
            try
            {
                Cursor = Cursors.WaitCursor;
                mediaListView.MoveItemsUp();
                viewPresenter.UpdateMediaCommands();
                orderChanged = true;
                Cursor = Cursors.Default;
            }
            catch (Exception)
            {
            }
        }

        private void backwardButton_Click(object sender, EventArgs args)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                mediaListView.MoveItemsDown();
                viewPresenter.UpdateMediaCommands();
                orderChanged = true;
                Cursor = Cursors.Default;
            }
            catch (Exception)
            {
            }
        }

        private void sortButton_Click(object sender, EventArgs args)
        {
            Cursor = Cursors.WaitCursor;
            mediaListView.SortItems(SortOrder.Auto);
            viewPresenter.UpdateMediaCommands();
            // Reloads with the selection cleared, passing GetAllMedia as deep, so the list shows
            // the new order.
            DisplayMedia(mediaListView.MediaContainer, true, GetAllMedia);
            orderChanged = true;
            Cursor = Cursors.Default;
        }

        private void missingButton_Click(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            viewPresenter.GetMissingMedia();
        }

        private void sizeTrackBar_Scroll(object sender, EventArgs args)
        {
            viewPresenter.UpdateMediaCommands();
            // User moves of the thumb arrive here with a value from 0 to 4, which UpdateThumbSize
            // casts to MediaSize.
            UpdateThumbSize(sizeTrackBar.Value);
        }

        private void infoLabel_MouseEnter(object sender, EventArgs args)
        {
            // Focus is taken on mouse-over so ContainsFocus holds for CanAddMedia and for key
            // handling.
            Focus();
        }

        private void emptyPanel_MouseEnter(object sender, EventArgs args)
        {
            Focus();
        }

        private void mediaListView_MouseEnter(object sender, EventArgs args)
        {
            Focus();
        }

        private void typeANewStoryToolStripMenuItem_Click(object sender, EventArgs args)
        {
            // Null is passed straight to the presenter; the same handler serves both story menu
            // items.
            viewPresenter.LaunchStoryDialog(null);
        }

        #endregion

        private void MediaFilterButton_Click(object sender, EventArgs args)
        {
            var button = sender as ToolStripButton;

            // initialize current state
            buttonAllMedia.Checked = false;
            // Clearing all three first leaves exactly one checked. Clearing raises CheckedChanged,
            // but that handler ignores buttons that become unchecked.
            buttonStories.Checked = false;
            buttonPhotos.Checked = false;

            // Example: Tag "Photos" gives "(Photos)", formatted with GlobalStrings.Person into the
            // title.
            var tagText = "(" + button.Tag?.ToString() + ")";
            titleLabel.Text = string.Format(GlobalStrings.TabMediaToolTip, GlobalStrings.Person, tagText);

            // Clicking the already checked button unchecks and rechecks it, so CheckedChanged
            // fires and the list reloads.
            button.Checked = true;

        }

        private void MediaFilterButton_CheckedChanged(object sender, EventArgs args)
        {
            var button = sender as ToolStripButton;

            // Only the newly checked button reloads; the list's current container and selection go
            // to the presenter.
            if (button.Checked)
            {
                IMediaContainer container = mediaListView.MediaContainer;
                IList<IMedia> selectedItems = mediaListView.SelectedItems;

              
                // initialize current state
                if (button == buttonAllMedia)
                    viewPresenter.InitializeMediaList(container, selectedItems, GetAllMedia);
                else
                if (button == buttonPhotos)
                    viewPresenter.InitializeMediaList(container, selectedItems, MediaTabViewPresenter.MediaFilter.Photos);
                else
                if (button == buttonStories)
                    viewPresenter.InitializeMediaList(container, selectedItems, MediaTabViewPresenter.MediaFilter.Stories);

            }
        }


        private void toolStrip_SizeChanged(object sender, EventArgs args)
        {
            // Passes true, so after a resize visibility depends only on the presenter's flag and
            // the free width.
            FilterButtonsVisible = true;
        }

        private bool FilterButtonsVisible
        {
            set
            {
                int itemsWidth = 0;
                // Adds up all items, the filter buttons among them; e.g. a 400 pixel strip with
                // 420 pixels of items hides the filter buttons.
                foreach (ToolStripItem tsItem in toolStrip.Items) itemsWidth += tsItem.Width;

                // Before a presenter is set, the buttons keep their current visibility.
                if (viewPresenter != null)
                {
                    bool showAllTheFilterButtons = 
                        (value && viewPresenter.ShowFilterButtons && 
                        toolStrip.Width > itemsWidth);

                    buttonAllMedia.Visible = showAllTheFilterButtons;
                    buttonStories.Visible = showAllTheFilterButtons;
                    buttonPhotos.Visible = showAllTheFilterButtons;
                    toolStripSeparator1.Visible = showAllTheFilterButtons;
                }
            }
        }

        private void MediaTabView_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                // Each time the control becomes visible, the list goes through a disable and
                // enable cycle.
                mediaListView.Enabled = false;
                mediaListView.Enabled = true;
            }
        }

        private void importFromAlbumWALKGalleryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            viewPresenter.UpdateMediaCommands();
            // Both import items do the same work, gated on CanAddMedia after commands are
            // refreshed.
            if (CanAddMedia)
                mediaListView.ImportFromAWALK();
        }

        private void importFromAlbumWALKGalleryItem_Click(object sender, EventArgs e)
        {
            viewPresenter.UpdateMediaCommands();
            if (CanAddMedia)
                mediaListView.ImportFromAWALK();
        }
    }
}
