using System.Windows.Forms;

namespace FTM.Media.Views
{
    partial class MediaTabView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTM.Media.Views.MediaTabView));
            this.sizeTrackBar = new System.Windows.Forms.TrackBar();
            this.panelTrackBar = new System.Windows.Forms.Panel();
            this.emptyPanel = new System.Windows.Forms.Panel();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.linkContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeANewStoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scanContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importFromAlbumWALKGalleryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.titleLabel = new System.Windows.Forms.Label();
            this.infoLabel = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolStrip = new FTM.Shared.Controls.ToolStripEx();
            this.buttonAllMedia = new System.Windows.Forms.ToolStripButton();
            this.buttonPhotos = new System.Windows.Forms.ToolStripButton();
            this.buttonStories = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.newButton = new System.Windows.Forms.ToolStripSplitButton();
            this.addMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.linkMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.typeANewStoryToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.scanMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importFromAlbumWALKGalleryItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editButton = new System.Windows.Forms.ToolStripButton();
            this.openButton = new System.Windows.Forms.ToolStripButton();
            this.privatizeButton = new System.Windows.Forms.ToolStripButton();
            this.watermarkButton = new System.Windows.Forms.ToolStripButton();
            this.unlinkButton = new System.Windows.Forms.ToolStripButton();
            this.usageButton = new System.Windows.Forms.ToolStripButton();
            this.slideshowButton = new System.Windows.Forms.ToolStripButton();
            this.forwardButton = new System.Windows.Forms.ToolStripButton();
            this.backwardButton = new System.Windows.Forms.ToolStripButton();
            this.sortButton = new System.Windows.Forms.ToolStripButton();
            this.missingButton = new System.Windows.Forms.ToolStripButton();
            this.mediaListView = new FTM.Media.Views.MediaListView();
            ((System.ComponentModel.ISupportInitialize)(this.sizeTrackBar)).BeginInit();
            this.panelTrackBar.SuspendLayout();
            this.emptyPanel.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // sizeTrackBar
            // 
            resources.ApplyResources(this.sizeTrackBar, "sizeTrackBar");
            this.sizeTrackBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(220)))), ((int)(((byte)(238)))));
            this.sizeTrackBar.LargeChange = 1;
            this.sizeTrackBar.Maximum = 4;
            this.sizeTrackBar.Name = "sizeTrackBar";
            this.sizeTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.toolTip.SetToolTip(this.sizeTrackBar, resources.GetString("sizeTrackBar.ToolTip"));
            this.sizeTrackBar.Value = 2;
            this.sizeTrackBar.Scroll += new System.EventHandler(this.sizeTrackBar_Scroll);
            // 
            // panelTrackBar
            // 
            resources.ApplyResources(this.panelTrackBar, "panelTrackBar");
            this.panelTrackBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panelTrackBar.Controls.Add(this.sizeTrackBar);
            this.panelTrackBar.Name = "panelTrackBar";
            this.panelTrackBar.TabStop = true;
            this.panelTrackBar.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTrackBar_Paint);
            // 
            // emptyPanel
            // 
            this.emptyPanel.BackColor = System.Drawing.SystemColors.Window;
            this.emptyPanel.ContextMenuStrip = this.contextMenu;
            this.emptyPanel.Controls.Add(this.titleLabel);
            this.emptyPanel.Controls.Add(this.infoLabel);
            resources.ApplyResources(this.emptyPanel, "emptyPanel");
            this.emptyPanel.Name = "emptyPanel";
            this.emptyPanel.MouseEnter += new System.EventHandler(this.emptyPanel_MouseEnter);
            // 
            // contextMenuStrip
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addContextMenuItem,
            this.linkContextMenuItem,
            this.typeANewStoryToolStripMenuItem,
            this.scanContextMenuItem,
            this.importFromAlbumWALKGalleryToolStripMenuItem});
            this.contextMenu.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // addContextMenuItem
            // 
            this.addContextMenuItem.Name = "addContextMenuItem";
            resources.ApplyResources(this.addContextMenuItem, "addContextMenuItem");
            this.addContextMenuItem.Click += new System.EventHandler(this.addContextMenuItem_Click);
            // 
            // linkContextMenuItem
            // 
            this.linkContextMenuItem.Name = "linkContextMenuItem";
            resources.ApplyResources(this.linkContextMenuItem, "linkContextMenuItem");
            this.linkContextMenuItem.Click += new System.EventHandler(this.linkContextMenuItem_Click);
            // 
            // typeANewStoryToolStripMenuItem
            // 
            this.typeANewStoryToolStripMenuItem.Name = "typeANewStoryToolStripMenuItem";
            resources.ApplyResources(this.typeANewStoryToolStripMenuItem, "typeANewStoryToolStripMenuItem");
            this.typeANewStoryToolStripMenuItem.Click += new System.EventHandler(this.typeANewStoryToolStripMenuItem_Click);
            // 
            // scanContextMenuItem
            // 
            this.scanContextMenuItem.Name = "scanContextMenuItem";
            resources.ApplyResources(this.scanContextMenuItem, "scanContextMenuItem");
            this.scanContextMenuItem.Click += new System.EventHandler(this.scanContextMenuItem_Click);
            // 
            // importFromAlbumWALKGalleryToolStripMenuItem
            // 
            this.importFromAlbumWALKGalleryToolStripMenuItem.Name = "importFromAlbumWALKGalleryToolStripMenuItem";
            resources.ApplyResources(this.importFromAlbumWALKGalleryToolStripMenuItem, "importFromAlbumWALKGalleryToolStripMenuItem");
            this.importFromAlbumWALKGalleryToolStripMenuItem.Click += new System.EventHandler(this.importFromAlbumWALKGalleryToolStripMenuItem_Click);
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.AutoEllipsis = true;
            this.titleLabel.ContextMenuStrip = this.contextMenu;
            this.titleLabel.ForeColor = System.Drawing.Color.DarkGray;
            this.titleLabel.Name = "titleLabel";
            // 
            // infoLabel
            // 
            resources.ApplyResources(this.infoLabel, "infoLabel");
            this.infoLabel.ContextMenuStrip = this.contextMenu;
            this.infoLabel.ForeColor = System.Drawing.Color.DarkGray;
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.MouseEnter += new System.EventHandler(this.infoLabel_MouseEnter);
            // 
            // toolStrip
            // 
            this.toolStrip.ClickThrough = true;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonAllMedia,
            this.buttonPhotos,
            this.buttonStories,
            this.toolStripSeparator1,
            this.newButton,
            this.editButton,
            this.openButton,
            this.privatizeButton,
            this.watermarkButton,
            this.unlinkButton,
            this.usageButton,
            this.slideshowButton,
            this.forwardButton,
            this.backwardButton,
            this.sortButton,
            this.missingButton});
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip.SuppressHighlighting = false;
            this.toolStrip.TabStop = true;
            this.toolStrip.SizeChanged += new System.EventHandler(this.toolStrip_SizeChanged);
            // 
            // buttonAllMedia
            // 
            this.buttonAllMedia.Checked = true;
            this.buttonAllMedia.CheckState = System.Windows.Forms.CheckState.Checked;
            this.buttonAllMedia.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.buttonAllMedia, "buttonAllMedia");
            this.buttonAllMedia.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
            this.buttonAllMedia.Name = "buttonAllMedia";
            this.buttonAllMedia.Tag = "All";
            this.buttonAllMedia.CheckedChanged += new System.EventHandler(this.MediaFilterButton_CheckedChanged);
            this.buttonAllMedia.Click += new System.EventHandler(this.MediaFilterButton_Click);
            // 
            // buttonPhotos
            // 
            this.buttonPhotos.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.buttonPhotos, "buttonPhotos");
            this.buttonPhotos.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
            this.buttonPhotos.Name = "buttonPhotos";
            this.buttonPhotos.Tag = "Photos";
            this.buttonPhotos.CheckedChanged += new System.EventHandler(this.MediaFilterButton_CheckedChanged);
            this.buttonPhotos.Click += new System.EventHandler(this.MediaFilterButton_Click);
            // 
            // buttonStories
            // 
            this.buttonStories.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.buttonStories, "buttonStories");
            this.buttonStories.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
            this.buttonStories.Name = "buttonStories";
            this.buttonStories.Tag = "Stories";
            this.buttonStories.CheckedChanged += new System.EventHandler(this.MediaFilterButton_CheckedChanged);
            this.buttonStories.Click += new System.EventHandler(this.MediaFilterButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // newButton
            // 
            this.newButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addMenuItem,
            this.linkMenuItem,
            this.typeANewStoryToolStripMenuItem1,
            this.scanMenuItem,
            this.importFromAlbumWALKGalleryItem});
            resources.ApplyResources(this.newButton, "newButton");
            this.newButton.Name = "newButton";
            this.newButton.ButtonClick += new System.EventHandler(this.newButton_Click);
            this.newButton.DropDownOpening += new System.EventHandler(this.newButton_DropDownOpening);
            // 
            // addMenuItem
            // 
            resources.ApplyResources(this.addMenuItem, "addMenuItem");
            this.addMenuItem.Name = "addMenuItem";
            this.addMenuItem.Click += new System.EventHandler(this.addMenuItem_Click);
            // 
            // linkMenuItem
            // 
            resources.ApplyResources(this.linkMenuItem, "linkMenuItem");
            this.linkMenuItem.Name = "linkMenuItem";
            this.linkMenuItem.Click += new System.EventHandler(this.linkMenuItem_Click);
            // 
            // typeANewStoryToolStripMenuItem1
            // 
            resources.ApplyResources(this.typeANewStoryToolStripMenuItem1, "typeANewStoryToolStripMenuItem1");
            this.typeANewStoryToolStripMenuItem1.Name = "typeANewStoryToolStripMenuItem1";
            this.typeANewStoryToolStripMenuItem1.Click += new System.EventHandler(this.typeANewStoryToolStripMenuItem_Click);
            // 
            // scanMenuItem
            // 
            resources.ApplyResources(this.scanMenuItem, "scanMenuItem");
            this.scanMenuItem.Name = "scanMenuItem";
            this.scanMenuItem.Click += new System.EventHandler(this.scanMenuItem_Click);
            // 
            // importFromAlbumWALKGalleryItem
            // 
            resources.ApplyResources(this.importFromAlbumWALKGalleryItem, "importFromAlbumWALKGalleryItem");
            this.importFromAlbumWALKGalleryItem.Name = "importFromAlbumWALKGalleryItem";
            this.importFromAlbumWALKGalleryItem.Click += new System.EventHandler(this.importFromAlbumWALKGalleryItem_Click);
            // 
            // editButton
            // 
            this.editButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // openButton
            // 
            this.openButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.openButton, "openButton");
            this.openButton.Name = "openButton";
            this.openButton.Click += new System.EventHandler(this.openButton_Click);
            // 
            // privatizeButton
            // 
            this.privatizeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.privatizeButton, "privatizeButton");
            this.privatizeButton.Name = "privatizeButton";
            this.privatizeButton.Click += new System.EventHandler(this.privatizeButton_Click);
            // 
            // watermarkButton
            // 
            this.watermarkButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.watermarkButton, "watermarkButton");
            this.watermarkButton.Name = "watermarkButton";
            this.watermarkButton.Click += new System.EventHandler(this.watermarkButton_Click);
            // 
            // unlinkButton
            // 
            this.unlinkButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.unlinkButton, "unlinkButton");
            this.unlinkButton.Name = "unlinkButton";
            this.unlinkButton.Click += new System.EventHandler(this.unlinkButton_Click);
            // 
            // usageButton
            // 
            this.usageButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.usageButton, "usageButton");
            this.usageButton.Name = "usageButton";
            this.usageButton.Click += new System.EventHandler(this.usageButton_Click);
            // 
            // slideshowButton
            // 
            this.slideshowButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.slideshowButton, "slideshowButton");
            this.slideshowButton.Name = "slideshowButton";
            this.slideshowButton.Click += new System.EventHandler(this.slideshowButton_Click);
            // 
            // forwardButton
            // 
            this.forwardButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.forwardButton, "forwardButton");
            this.forwardButton.Name = "forwardButton";
            this.forwardButton.Click += new System.EventHandler(this.forwardButton_Click);
            // 
            // backwardButton
            // 
            this.backwardButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.backwardButton, "backwardButton");
            this.backwardButton.Name = "backwardButton";
            this.backwardButton.Click += new System.EventHandler(this.backwardButton_Click);
            // 
            // sortButton
            // 
            this.sortButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.sortButton, "sortButton");
            this.sortButton.Name = "sortButton";
            this.sortButton.Click += new System.EventHandler(this.sortButton_Click);
            // 
            // missingButton
            // 
            this.missingButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.missingButton, "missingButton");
            this.missingButton.Name = "missingButton";
            this.missingButton.Click += new System.EventHandler(this.missingButton_Click);
            // 
            // mediaListView
            // 
            this.mediaListView.AllowAdd = true;
            this.mediaListView.AllowDelete = true;
            this.mediaListView.AllowDragBetween = true;
            this.mediaListView.AllowDragIn = true;
            this.mediaListView.AllowDragMove = true;
            this.mediaListView.AllowDragOut = false;
            this.mediaListView.AllowDrop = true;
            this.mediaListView.AllowDuplicates = false;
            this.mediaListView.AllowEdit = true;
            this.mediaListView.AllowViewDetails = true;
            this.mediaListView.ContextMenuOptions = ((FTM.Media.Views.MenuOptions)((((FTM.Media.Views.MenuOptions.Add | FTM.Media.Views.MenuOptions.Edit) 
            | FTM.Media.Views.MenuOptions.Categorize) 
            | FTM.Media.Views.MenuOptions.Print) 
            | FTM.Media.Views.MenuOptions.LinkTo));
            resources.ApplyResources(this.mediaListView, "mediaListView");
            this.mediaListView.IgnoreSavedMediaSize = false;
            this.mediaListView.ImageSize = FTM.Media.Views.MediaSize.Medium;
            this.mediaListView.IsCollectionView = false;
            this.mediaListView.MultipleSelect = true;
            this.mediaListView.Name = "mediaListView";
            this.mediaListView.PublishEvents = true;
            this.mediaListView.SelectFirstItem = true;
            this.mediaListView.ShowContextMenu = true;
            this.mediaListView.ShowDetailsView = false;
            this.mediaListView.ShowToolTips = true;
            this.mediaListView.ShowUsageInsteadOfUnlink = false;
            this.mediaListView.SelectedItemsChanged += new System.EventHandler<FTM.Shared.MediaEventArgs>(this.mediaListView_SelectedItemsChanged);
            this.mediaListView.ThumbnailSizeChanged += new System.EventHandler<FTM.Shared.EventArgs<FTM.Media.Views.MediaSize>>(this.mediaListView_ThumbnailSizeChanged);
            this.mediaListView.MouseEnter += new System.EventHandler(this.mediaListView_MouseEnter);
            // 
            // MediaTabView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.emptyPanel);
            this.Controls.Add(this.panelTrackBar);
            this.Controls.Add(this.mediaListView);
            this.Controls.Add(this.toolStrip);
            this.Name = "MediaTabView";
            resources.ApplyResources(this, "$this");
            this.VisibleChanged += new System.EventHandler(this.MediaTabView_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.sizeTrackBar)).EndInit();
            this.panelTrackBar.ResumeLayout(false);
            this.emptyPanel.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ToolStripButton unlinkButton;
        private ToolStripButton editButton;
        private ToolStripSplitButton newButton;
        private ToolStripMenuItem addMenuItem;
        private ToolStripMenuItem linkMenuItem;
        private FTM.Shared.Controls.ToolStripEx toolStrip;
        private TrackBar sizeTrackBar;
        private Panel panelTrackBar;
        private ToolStripButton openButton;
        private Panel emptyPanel;
        private Label infoLabel;
        private Label titleLabel;
        private ToolStripButton usageButton;
        private ToolTip toolTip;
        private ToolStripButton forwardButton;
        private ToolStripButton sortButton;
        private ToolStripButton backwardButton;
        private ToolStripButton slideshowButton;
        private ToolStripMenuItem scanMenuItem;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem addContextMenuItem;
        private ToolStripMenuItem linkContextMenuItem;
        private ToolStripMenuItem scanContextMenuItem;
        private MediaListView mediaListView;
        private ToolStripButton missingButton;
        private ToolStripMenuItem typeANewStoryToolStripMenuItem;
        private ToolStripMenuItem typeANewStoryToolStripMenuItem1;
        private ToolStripButton buttonAllMedia;
        private ToolStripButton buttonPhotos;
        private ToolStripButton buttonStories;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton privatizeButton;
        private ToolStripButton watermarkButton;
        private ToolStripMenuItem importFromAlbumWALKGalleryToolStripMenuItem;
        private ToolStripMenuItem importFromAlbumWALKGalleryItem;
    }
}
