/*
 * Shows the images and PDFs associated with a person in a media list view so that one can be
 * picked for insertion into a text item report. Update asks the person's media manager for sorted
 * associated media, drops .ftms files, and fills the view on the UI thread. A change in selection
 * raises ItemSelected, and ItemToInsert wraps the first selected item. The presenter injected
 * through the Presenter setter is pointed back at this panel and is disposed with it.
 */
namespace FTM.Media.Views
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using FTM.Data;
	using FTM.Data.Sort;
	using FTM.Shared;
	using FTM.UI.Common;
	using TaldaTor.Shared;
	using TaldaTor.Shared.Interfaces;
	using Microsoft.Practices.ObjectBuilder;

	[ToolboxItem(false)]
	public partial class InsertMediaPanel : UserControl, ITextItemReportInsertObjectPanel
	{

		TextItemReportInsertObjectPanelPresenter _presenter;

		[CreateNew]
		public TextItemReportInsertObjectPanelPresenter Presenter
		{
			// The presenter's WorkItem must already exist here, because the list view is
			// registered in it right after the presenter is pointed at this panel.
			set
			{
				_presenter = value;
				_presenter.View = this;
				_presenter.WorkItem.Items.Add(mediaView);

				// need to let FMP know not to apply a saved media size, since some of it's stuff expects a specific size media list view.
				mediaView.IgnoreSavedMediaSize = true;
			}
		}

		public InsertMediaPanel()
		{
			InitializeComponent();
		}

		public event EventHandler ItemSelected;

		public object ItemToInsert
		{
			get
			{
				// Only the first selected item is used, which matches the designer setting
				// MultipleSelect to false.
				if (mediaView.SelectedItems.Count > 0)
					return new FormattableDataObject(mediaView.SelectedItems[0]);
				return null;
			}
		}

		public void Update(IPerson person)
		{
			// The casts below assume that every IPerson passed in is an IMediaContainer whose
			// Media is an IMediaManager.
			if (Parent == null || person == null)
				return;

			var mContainer = person as IMediaContainer;
			var mManager = mContainer.Media as IMediaManager;
			mediaView.MediaContainer = mContainer;

			// The continuation runs only if the task completed and is scheduled on the calling
			// synchronization context, so Update must be called from the UI thread for mediaView
			// to be filled there.
			mManager.GetSortedAssociatedMedia(MediaFileFilter.ImagesAndPdfs, true, false, CancellationToken.None).IgnoreExceptions().ContinueWith(task =>
			{
				var associatedMedia = task.Result;
				try
				{
					if (associatedMedia == null)
						return;

					var photos = associatedMedia.ToEnumerable().Where(media =>
					{
						var condition = false;
						try
						{
							// If reading the extension throws, for example on a null Filename,
							// condition stays false and only that item is dropped.
							condition = System.IO.Path.GetExtension(media.Filename).ToLower() != ".ftms";
						}
						catch (Exception) { }
						return condition;
					});
					var col = new MediaList(); // to work around the mem leak in Framework v3.5, c.f. http://support.microsoft.com/kb/947525
					col.AddRange(photos);
					// The sorted wrapper is disposed once the view is initialized, and the source
					// list is disposed after it.
					using (var sortedMedia = new FtmMediaSortedFromList(col))
					{
						mediaView.InitializeView(sortedMedia, null);
					}
					((IDisposable)associatedMedia).Dispose();
				}
				catch (Exception) { }
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
		}

		void mediaView_SelectedItemsChanged(object sender, MediaEventArgs args)
		{
			if (ItemSelected != null)
				ItemSelected(this, EventArgs.Empty);
		}

		void mediaView_ItemsSelected(object sender, EventArgs e)
		{
			_presenter.GetMediaViewerDialog(mediaView.SelectedItems);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (_presenter != null)
				{
					_presenter.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
