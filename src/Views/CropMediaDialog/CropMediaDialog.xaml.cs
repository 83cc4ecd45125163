/*
 * Shows a modal WPF window in which the user drags a crop rectangle over a picture, and a
 * work-item controller that chooses the picture, opens the window and saves the chosen crop as the
 * person's photo. Run reads the workflow name from work item state: picture workflows take the
 * first selected media, and the rest start from the person's stored cropped media. The controller
 * keeps the current source media, model and dialog in fields, and GetViewModelByNewMedia replaces
 * them together. Commands on the active work item are driven by writing keys such as
 * "SelectedMedia" into its State before executing them. The model is built with the controller
 * itself, so the model can call its public methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using FTM.Data;
using FTM.Media.Views.CropMediaDialog.ViewModel;
using FTM.Shared;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views.CropMediaDialog
{
	public partial class CropMediaDialog : Window
	{
		public CropMediaDialog()
		{
			InitializeComponent();
			// Making the main form the owner keeps this WPF window above that WinForms window and
			// tied to it while it is open.
			new WindowInteropHelper(this).Owner = FTMApplicationContext.Instance.MainForm.Handle;
		}

		/// <summary>
		/// A null view model clears the binding; otherwise the view model gets a way to close this
		/// window. OpenDialog also calls this on a window that is already open to swap in a new
		/// picture.
		/// </summary>
		public void SetViewModel(CropMediaDialogViewModel viewModel)
		{
			DataContext = viewModel;
			if (viewModel != null)
				viewModel.ActionCloseWindow = Close;
		}

		/// <summary>
		/// Pointer position when the button went down, in canvas coordinates.
		/// </summary>
		private Point _dragStart;
		/// <summary>
		/// Crop rectangle as it was when the button went down; moves are offsets from it.
		/// </summary>
		private Rect _dragRect;
		/// <summary>
		/// Fixed corner for drawing or resizing; null means the press was a move.
		/// </summary>
		private Point? _dragAnchor;

		// Pressed inside the crop rectangle it moves; pressed at its lower right corner, or outside it, the rectangle is drawn anew.
		private void CropCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// In read-only mode the mouse is never captured, so MouseMove ignores the gesture too.
			if (!(DataContext is CropMediaDialogViewModel viewModel) || viewModel.IsModeReadOnly)
				return;

			var canvas = (UIElement)sender;
			_dragStart = e.GetPosition(canvas);
			_dragRect = viewModel.CropRectangle;
			var inside = _dragRect.Contains(_dragStart);
			// Example: for a rectangle at (100,100) sized 200 by 100, the corner zone is X above
			// 250 and Y above 175. A press at (260,180) resizes from (100,100), one at (150,150)
			// moves the rectangle, and one at (10,10) starts a new one there.
			var atCorner = inside && _dragStart.X > _dragRect.X + _dragRect.Width * 3 / 4 && _dragStart.Y > _dragRect.Y + _dragRect.Height * 3 / 4;
			_dragAnchor = atCorner ? _dragRect.TopLeft : inside ? (Point?)null : _dragStart;
			// Capture keeps move events coming when the pointer leaves the canvas, and MouseMove
			// acts only while capture is held.
			canvas.CaptureMouse();
		}

		private void CropCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			var canvas = (UIElement)sender;
			if (!canvas.IsMouseCaptured || !(DataContext is CropMediaDialogViewModel viewModel))
				return;

			var point = e.GetPosition(canvas);
			// Rect(Point, Point) orders the corners, so dragging above or left of the anchor still
			// gives a positive size. A move from (150,150) to (170,140) shifts the rectangle by
			// (20,-10). Nothing is clamped here; CorrectSelectionRect clamps on save.
			viewModel.CropRectangle = _dragAnchor.HasValue ? new Rect(_dragAnchor.Value, point) : Rect.Offset(_dragRect, point - _dragStart);
		}

		/// <summary>
		/// Releasing capture ends the gesture, so later moves leave the rectangle alone.
		/// </summary>
		private void CropCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			((UIElement)sender).ReleaseMouseCapture();
		}
	}

	public class MediaCropDialogController : Microsoft.Practices.SmartClient.Library.WorkItemController, IMediaCropDialogController
	{
		/// <summary>
		/// Published globally; the payload pairs the changed media with the flag true.
		/// </summary>
		[EventPublication("MediaChanged", PublicationScope.Global)]
		public event EventHandler<global::FTM.Shared.EventArgs<Tuple<FTM.Shared.MediaEventArgs, bool>>> MediaChanged;

		private IMedia _sourceMedia;
		private CropMediaDialog _cropMediaDialog;
		private Model.CropMediaDialogModel _cropMediaModel;
		private IPerson _person;

		/// <summary>
		/// Taken from the first model Run builds for the person's stored crop, and not changed
		/// afterwards.
		/// </summary>
		public bool? HasProfilePricture { get; private set; }

		public override void Run()
		{
			_person = WorkItem.RootWorkItem.State["SelectedPerson"] as IPerson;
			// The workflow key on this work item wins over the one on the root.
			var mediaActionType = WorkItem.State["WorkFlow"] ?? WorkItem.RootWorkItem.State["WorkFlow"];
			switch (mediaActionType?.ToString())
			{
				// These workflows ignore the stored crop and open the first selected media in a
				// new window. With no selection, nothing is shown.
				case "AddNewPicture":
				case "LinkToExistingPicture":
				case "AddOrLinkToExistingPicture":
					{
						var media = WorkItem.State["SelectedMedia"] as IList<IMedia>;
						if (media != null && media.Count > 0)
						{
							var picture = media.First();
							OpenDialog(picture, true);
						}

						return;
					}
			}

			// Null when the person does not implement IPerson2; the model is then given null.
			var person = (_person as IPerson2)?.GetCroppedMedia();
			_sourceMedia = person?.SourceMedia;

			_cropMediaModel = new Model.CropMediaDialogModel(this, person);
			var viewModel = new CropMediaDialogViewModel(_cropMediaModel);
			// Without a valid picture the window is not shown.
			if (!_cropMediaModel.HasValidPicture)
				return;

			// An existing window is reused, and ShowDialog blocks until it closes.
			if (_cropMediaDialog == null)
				_cropMediaDialog = WorkItem.Items.AddNew<CropMediaDialog>();

			if (!HasProfilePricture.HasValue)
				HasProfilePricture = _cropMediaModel.IsExistProfilePicture;

			_cropMediaDialog.SetViewModel(viewModel);
			_cropMediaDialog.ShowDialog();
		}

		public void LinkAndSetMediaPhoto(Rect cropRect, Rect imageRect)
		{
			// Without a source media or a person nothing is saved.
			if (_sourceMedia == null || _person == null)
				return;

			var dataService = WorkItem.RootWorkItem.Services.Get<IDataService>();
			var activeWork = ((Microsoft.Practices.SmartClient.Library.WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
			// If the data service is not a DataManager, this chain gives null, and the media is
			// treated as not yet linked.
			var personManager = (dataService as DataManager)?.NextDB.DbPersonManager;
			var dbPerson = personManager?.Get(_person.ID);
			var mediaInPerson = dbPerson?.GetMediaLink(_sourceMedia.ID);
			// An unlinked picture is first linked to the person by running MediaLinkMedia with the
			// media and the person as the selection. The command status follows the read-only flag
			// of the data service.
			if (mediaInPerson == null)
			{
				activeWork.State["SelectedMedia"] = new List<IMedia> { _sourceMedia };
				activeWork.State["SelectedMediaContainer"] = _person;

				activeWork.Commands["MediaLinkMedia"].Status = dataService.IsReadOnly ? Microsoft.Practices.CompositeUI.Commands.CommandStatus.Disabled : Microsoft.Practices.CompositeUI.Commands.CommandStatus.Enabled;
				activeWork.Commands["MediaLinkMedia"].Execute();
			}

			// Edit is used when the picture is already the person's photo, Set otherwise. The crop
			// update, photo refresh and event all run before the command object is disposed.
			using (_person.Photo != null && _person.Photo.ID == _sourceMedia.ID
				? Data.Commands.CommandCreators.PersonCommandCreator.Create<Data.Commands.Person.CommandEditPhoto>(_person.ToString(), _person.ID)
				: Data.Commands.CommandCreators.PersonCommandCreator.Create<Data.Commands.Person.CommandSetPhoto>(_person.ToString(), _person.ID))
			{
				// A null shape means no crop: the selection was empty or covered the whole image.
				var shape = CorrectSelectionRect(cropRect, imageRect, _sourceMedia.FileHash);

				(_person as IPerson2)?.UpdateCroppedMedia(_sourceMedia, shape);
				(_person as IPerson2)?.RefreshPersonPhoto(_cropMediaModel.ImageSource);
				MediaChanged.Raise(this, new FTM.Shared.EventArgs<Tuple<FTM.Shared.MediaEventArgs, bool>>(Tuple.Create(new FTM.Shared.MediaEventArgs(FTM.Shared.MediaEventArgs.MediaToList(_sourceMedia)), true)));
			}
		}

		/// <summary>
		/// Runs MediaOpenMedia on the active work item with the current source media as the
		/// selection.
		/// </summary>
		public void OpenSourceMedia()
		{
			var activeWork = ((Microsoft.Practices.SmartClient.Library.WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

			using (new Microsoft.Practices.SmartClient.Library.VolatileState(activeWork.State))
			{
				activeWork.State["SelectedMedia"] = new List<IMedia> { _sourceMedia };
				activeWork.Commands["MediaOpenMedia"].Status = Microsoft.Practices.CompositeUI.Commands.CommandStatus.Enabled;
				activeWork.Commands["MediaOpenMedia"].Execute();
			}
		}

		public IMedia TryRecoveryMedia()
		{
			var ok = false;
			// The images-only flag is set only while FindMedia runs.
			using (new Microsoft.Practices.SmartClient.Library.VolatileState(WorkItem.RootWorkItem.State))
			{
				WorkItem.RootWorkItem.State["MediaImagesOnly"] = true;
				ok = FindMediaHelper.FindMedia(WorkItem.RootWorkItem, _sourceMedia);
			}

			// When it is found, the same media object is returned and MediaChanged is raised.
			// Otherwise the result is null.
			if (ok)
			{
				FTM.Shared.Utils.InstrumentationTracer.TraceEvent(TraceEventType.Information, 3, "Media.Edit");
				var mediaEventArgs = new FTM.Shared.MediaEventArgs(FTM.Shared.MediaEventArgs.MediaToList(_sourceMedia));
				MediaChanged?.Invoke(this, new FTM.Shared.EventArgs<Tuple<FTM.Shared.MediaEventArgs, bool>>(Tuple.Create(mediaEventArgs, true)));

				return _sourceMedia;
			}

			return null;
		}

		public void OpenDialogLinkAddPicture(bool reloadEditWindow)
		{
			var activeWork = ((Microsoft.Practices.SmartClient.Library.WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;

			using (new Microsoft.Practices.SmartClient.Library.VolatileState(activeWork.State))
			{
				// Clearing the selection first means a picture is opened only if MediaFindMedia
				// writes a new selection back.
				activeWork.State["SelectedMedia"] = null;
				activeWork.State["SelectedPerson"] = _person;
				activeWork.State["MediaSupressWarnings"] = true;
				activeWork.State["FindMediaDialogAddMediaEnabled"] = true;
				activeWork.State["MediaImagesOnly"] = true;
				activeWork.State["FindMediaDialogHideTapFiles"] = true;
				activeWork.State["SelectedCategories"] = MediaListFilterType.LinkedPerson;
				activeWork.RootWorkItem.State["MediaViewByObject"] = null;

				activeWork.Commands["MediaNewMedia"].Status = Microsoft.Practices.CompositeUI.Commands.CommandStatus.Enabled;
				activeWork.Commands["MediaFindMedia"].Execute();

				// Read after the command returns; the first item picked is opened.
				var media = activeWork.State["SelectedMedia"] as IList<IMedia>;
				if (media != null && media.Count > 0)
				{
					var picture = media.FirstOrDefault();
					OpenDialog(picture, reloadEditWindow);
				}
			}
		}

		/// <summary>
		/// With reloadWindow, a new modal window is built on the current dispatcher. If the picture
		/// is invalid, the find dialog is run again, which can repeat until a valid picture is
		/// picked or the selection comes back empty. Without it, the open window gets a new view
		/// model. If the picture is invalid, the code falls back to the current model, or opens the
		/// find dialog when there is none.
		/// </summary>
		private void OpenDialog(IMedia media, bool reloadWindow)
		{
			if (reloadWindow)
			{
				System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
				{
					var viewModel = GetViewModelByNewMedia(media);
					if (viewModel == null)
					{
						OpenDialogLinkAddPicture(reloadEditWindow: true);
						return;
					}

					_cropMediaDialog = WorkItem.Items.AddNew<CropMediaDialog>();
					_cropMediaDialog.SetViewModel(viewModel);
					_cropMediaDialog.ShowDialog();
				});
				return;
			}
			
			{
				var viewModel = GetViewModelByNewMedia(media);
				if (viewModel == null)
				{
					if (_cropMediaModel == null)
						OpenDialogLinkAddPicture(reloadEditWindow: true);
					else
						viewModel = new CropMediaDialogViewModel(_cropMediaModel);
				}
				_cropMediaDialog.SetViewModel(viewModel);
			}
		}

		/// <summary>
		/// Returns null for null media or an invalid picture, and then leaves the controller's
		/// fields as they were.
		/// </summary>
		private CropMediaDialogViewModel GetViewModelByNewMedia(IMedia media)
		{
			if (media == null)
				return null;

			if (media is IMediaServiceContainer container)
				container.GetHashService()?.EnableCalculation();

			var previousMedia = _sourceMedia;
			// _sourceMedia is switched before the model is built and restored if the picture
			// proves invalid.
			_sourceMedia = media;
			var cropMediaModel = new Model.CropMediaDialogModel(this, _sourceMedia);
			if (!cropMediaModel.HasValidPicture)
			{
				cropMediaModel.Dispose();
				_sourceMedia = previousMedia;
				return null;
			}

			var viewModel = new CropMediaDialogViewModel(cropMediaModel);
			// The old model is disposed only once the new one is known to be valid.
			_cropMediaModel?.Dispose();
			_cropMediaModel = cropMediaModel;

			return viewModel;
		}

		/// <summary>
		/// Snaps the crop to whole pixels and fits it inside the image. It returns null when the
		/// crop is empty or equals the whole image, so no crop is stored.
		/// </summary>
		private ICropShape CorrectSelectionRect(Rect cropRect, Rect imageRect, string fileHash)
		{
			if (cropRect.IsEmpty)
				return null;

			var rect = new Rect(Math.Round(cropRect.X), Math.Round(cropRect.Y),
								Math.Round(cropRect.Width), Math.Round(cropRect.Height));

			// Because of rounding, a crop of (0.3, 0, 799.8, 600) on an 800 by 600 image becomes
			// (0,0,800,600) and counts as no crop.
			if (imageRect.Equals(rect))
				return null;

			if (imageRect.Contains(rect))
				return new CropRect(rect, new Size(imageRect.Width, imageRect.Height), fileHash);

			// The clamp starts from the unrounded values. Example on an 800 by 600 image: a crop
			// of (700,500,200,200) has X+W = 900, so X becomes 600. Y+H = 700, so Y becomes 400.
			// The result is (600,400,200,200).
			var x = Math.Max(cropRect.X, 0);
			var y = Math.Max(cropRect.Y, 0);
			var width = Math.Min(cropRect.Width, imageRect.Width);
			var height = Math.Min(cropRect.Height, imageRect.Height);

			// A crop wider than the image has already been cut to the image width, so X here ends
			// at 0 or above.
			if (x + width > imageRect.Width)
				x = Math.Max(imageRect.Width - width, 0);

			if (y + height > imageRect.Height)
				y = Math.Max(imageRect.Height - height, 0);

			x = Math.Round(x);
			y = Math.Round(y);
			width = Math.Round(width);
			height = Math.Round(height);

			if (x < 0 || y < 0 || width < 0 || height < 0)
				return null;

			rect = new Rect(x, y, width, height);
			if (imageRect.Equals(rect))
				return null;

			return new CropRect(rect, new Size(imageRect.Width, imageRect.Height), fileHash);
		}
	}
}
