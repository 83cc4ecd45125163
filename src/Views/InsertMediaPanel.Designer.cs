namespace FTM.Media.Views
{
	using System.Windows.Forms;

	partial class InsertMediaPanel
	{
		System.ComponentModel.IContainer components = null;

		MediaListView mediaView;

		void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertMediaPanel));
			mediaView = new FTM.Media.Views.MediaListView();
			SuspendLayout();
			//
			// mediaView
			//
			mediaView.AllowAdd = false;
			mediaView.AllowDelete = false;
			mediaView.AllowDragBetween = false;
			mediaView.AllowDragIn = false;
			mediaView.AllowDragMove = false;
			mediaView.AllowDragOut = true;
			mediaView.AllowDuplicates = false;
			mediaView.AllowEdit = false;
			mediaView.AllowViewDetails = false;
			mediaView.ContextMenuOptions = FTM.Media.Views.MenuOptions.Add | FTM.Media.Views.MenuOptions.Edit | FTM.Media.Views.MenuOptions.Categorize | FTM.Media.Views.MenuOptions.Print | FTM.Media.Views.MenuOptions.LinkTo;
			resources.ApplyResources(mediaView, "mediaView");
			mediaView.IgnoreSavedMediaSize = false;
			mediaView.ImageSize = FTM.Media.Views.MediaSize.Medium;
			mediaView.IsCollectionView = false;
			mediaView.MultipleSelect = false;
			mediaView.Name = "mediaView";
			mediaView.PublishEvents = false;
			mediaView.SelectFirstItem = true;
			mediaView.ShowContextMenu = false;
			mediaView.ShowDetailsView = false;
			mediaView.ShowToolTips = true;
			mediaView.ShowUsageInsteadOfUnlink = false;
			mediaView.ItemsSelected += new System.EventHandler(this.mediaView_ItemsSelected);
			mediaView.SelectedItemsChanged += new System.EventHandler<FTM.Shared.MediaEventArgs>(this.mediaView_SelectedItemsChanged);
			//
			// InsertMediaPanel
			//
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			Controls.Add(mediaView);
			Name = "InsertMediaPanel";
			resources.ApplyResources(this, "$this");
			ResumeLayout(false);
		}

	}
}
