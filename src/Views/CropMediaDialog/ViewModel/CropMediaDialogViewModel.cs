/*
 * Backs the crop window. It holds the picture, the crop rectangle and the visibility flags bound
 * by the view. The constructor subscribes to three model events before asking the model to load
 * the image. When the image arrives, the picture state picks one of three view states, which set
 * the flags. For an original image, the state also sets the crop and starts face detection, whose
 * results arrive through a later event. OK saves the crop in pixel units and closes; Cancel closes
 * and may reopen the picture picker.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FTM.Media.Views.CropMediaDialog.Enums;
using FTM.Media.Views.CropMediaDialog.EventsArgs;
using FTM.Media.Views.CropMediaDialog.Model;
using FTM.Shared;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop;
using FTM.Shared.ViewModels;

namespace FTM.Media.Views.CropMediaDialog.ViewModel
{
	public class CropMediaDialogViewModel : ViewModelBase
	{
		/// <summary>
		/// Stays empty until an original image supplies a crop; an empty crop is saved as no crop.
		/// </summary>
		private Rect _cropRectangle = Rect.Empty;
		private ImageSource _profileImageSource;
		private bool _showFaceHighlightOnStart;
		private bool _isVisibilityUpdateButton;
		private bool _isVisibilityMessage;
		private bool _isFileNotFound;
		private bool _isModeReadOnly;
		private bool _isLoadingComplite;

		public CropMediaDialogModel Model { get; private set; }
		/// <summary>
		/// Set by the window's SetViewModel so the view model can close it.
		/// </summary>
		public Action ActionCloseWindow { get; internal set; }

		public CropMediaDialogViewModel(CropMediaDialogModel model)
		{
			Model = model;
			Model.LoadedImageSource += OnLoadedImageSource;
			Model.ImageSourceExistChanged += OnImageSourceExistChanged;
			Model.FacesDetectionComplеte += OnFacesDetectionComplеte;
			Model.LoadImageSource();
			InitCommands();
		}

		public ImageSource ProfileImageSource
		{
			get { return _profileImageSource; }
			private set
			{
				_profileImageSource = value;
				RaisePropertyChanged(nameof(ProfileImageSource));
			}
		}

		public Rect CropRectangle
		{
			get { return _cropRectangle; }
			set
			{
				// The equality check avoids notifications when a mouse move produces the same
				// rectangle.
				if (_cropRectangle != value)
				{
					_cropRectangle = value;
					RaisePropertyChanged("CropRectangle");
				}
			}
		}

		public bool IsDetectedFace => Model.IsFaceDectionEnabled;
		public IEnumerable<FaceHighlightItemData> DetectedFaces { get; private set; }

		public bool ShowFaceHighlightOnStart
		{
			get { return _showFaceHighlightOnStart; }
			private set
			{
				_showFaceHighlightOnStart = value;
				RaisePropertyChanged(nameof(ShowFaceHighlightOnStart));
			}
		}

		public bool IsVisibilityUpdateButton
		{
			get { return _isVisibilityUpdateButton; }
			private set
			{
				if (value == _isVisibilityUpdateButton)
					return;

				_isVisibilityUpdateButton = value;
				RaisePropertyChanged(nameof(IsVisibilityUpdateButton));
			}
		}

		public bool IsVisibilityMessage
		{
			get { return _isVisibilityMessage; }
			private set
			{
				if (value == _isVisibilityMessage)
					return;

				_isVisibilityMessage = value;
				RaisePropertyChanged(nameof(IsVisibilityMessage));
			}
		}

		public bool IsFileNotFound
		{
			get => _isFileNotFound;
			set
			{
				if (value == _isFileNotFound)
					return;

				// FileName and OK's enabled state both depend on this flag, so they are refreshed
				// with it.
				_isFileNotFound = value;
				RaisePropertyChanged(nameof(IsFileNotFound));
				RaisePropertyChanged(nameof(FileName));
				OkCommand.RaiseCanExecuteChanged();
			}
		}

		public bool IsModeReadOnly
		{
			get => _isModeReadOnly;
			set
			{
				if (value == _isModeReadOnly)
					return;

				_isModeReadOnly = value;
				RaisePropertyChanged(nameof(IsModeReadOnly));
			}
		}

		public bool IsLoadingComplite
		{
			get => _isLoadingComplite;
			set
			{
				_isLoadingComplite = value;
				RaisePropertyChanged(nameof(IsLoadingComplite));
			}
		}

		/// <summary>
		/// When the file is missing, the name is put into the FileNotFoundWarning format string.
		/// </summary>
		public string FileName => IsFileNotFound
			? string.Format(GlobalStrings.FileNotFoundWarning, Model.FileName)
			: Model.FileName;

		public Brush BackgroundBrush => CropMediaDialogModel.DrawingColorToBrush(Settings.Default.ControlColor);

		public RelayCommand UpdatePictureCommand { get; private set; }
		public RelayCommand ClickFileNameCommand { get; private set; }
		public RelayCommand ChangeProfilePictureCommand { get; private set; }

		public RelayCommand OkCommand { get; private set; }
		public RelayCommand CancelCommand { get; private set; }
		public RelayCommand HelpCommand { get; private set; }

		private void OnImageSourceExistChanged(object sender, EventsArgs.FileSourceArgs e)
		{
			// When the file is back, the message shows and the update button hides. A missing file
			// flips only IsFileNotFound here.
			IsFileNotFound = !e.IsFileExist;
			if (!IsFileNotFound)
			{
				IsVisibilityMessage = true;
				IsVisibilityUpdateButton = false;
			}

			UpdatePictureCommand.RaiseCanExecuteChanged();
		}

		private void OnFacesDetectionComplеte(object sender, EventsArgs.CropRectangleArgs e)
		{
			DetectedFaces = e.DetectedFaces;
			RaisePropertyChanged("DetectedFaces");
		}

		/// <summary>
		/// The first image event sets the picture, then the view state. The crop and face detection
		/// follow only for an original image, not a cached one.
		/// </summary>
		private void OnLoadedImageSource(object sender, CropImageSourceArgs e)
		{
			ProfileImageSource = e.Source;

			SetViewState(CalculateState(Model.IsExistFile, e.IsOriginalImage, e.IsImageSizeChanged));

			if (e.IsOriginalImage)
				CalculateCrop(e.IsImageSizeChanged);

			IsLoadingComplite = true;
		}

		private void CalculateCrop(bool isSizeChanged)
		{
			// On a size change in edit mode, the stored crop is not applied. The current rectangle
			// stays, and face highlights show at start when detection is enabled. Face detection
			// starts in every case.
			var isReload = isSizeChanged && Model.IsEditMode;
			if (!isReload)
				CropRectangle = Model.CropRect;

			ShowFaceHighlightOnStart = isReload && IsDetectedFace;
			Model.StartFaceDetection();
		}

		private ViewState CalculateState(bool isFileExist, bool isOriginalImage, bool isSizeChanged)
		{
			// A missing file wins; otherwise an original image allows editing, and anything else
			// is shown as a cache.
			if (!isFileExist)
				return ViewState.MediaNotFound;

			if (isOriginalImage)
				return ViewState.Edit;

			return ViewState.ShowCache;
		}

		private void SetViewState(ViewState state)
		{
			// Edit clears every flag. ShowCache makes the view read-only and shows the message and
			// update button. MediaNotFound marks the file missing, shows the message, hides the
			// update button and is read-only. Read-only makes the window ignore crop drags.
			switch (state)
			{
				case ViewState.Edit:
					IsFileNotFound = IsModeReadOnly = false;
					IsVisibilityMessage = IsVisibilityUpdateButton = false;
					break;
				case ViewState.ShowCache:
					IsFileNotFound = false;
					IsModeReadOnly = IsVisibilityMessage = IsVisibilityUpdateButton = true;
					break;
				case ViewState.MediaNotFound:
					IsVisibilityUpdateButton = false;
					IsFileNotFound = IsVisibilityMessage = IsModeReadOnly = true;
					break;
			}

			// The setters notify only on change, so FileName is refreshed here in any case.
			RaisePropertyChanged(nameof(FileName));
		}

		private void Apply()
		{
			// Saves only for a bitmap while the update button is hidden; the image bounds are in
			// pixels, so an 800 by 600 bitmap gives (0,0,800,600). The window closes either way.
			if (ProfileImageSource is BitmapSource bitmap && !IsVisibilityUpdateButton)
			{
				Model.SaveCropMedia(CropRectangle, new Rect(new Point(), new Size(bitmap.PixelWidth, bitmap.PixelHeight)));
			}

			CloseWindow();
		}

		private void CancelCommandExecute()
		{
			CloseWindow();

			// After the first showing, cancelling goes back to the picture picker.
			if (!Model.IsFirstTimeShow)
				Model.LinkAddPicture(true);
		}

		private void CloseWindow()
		{
			// The model stops watching first, and the image is released before the window closes.
			Model.StopWatching();
			ProfileImageSource = null;
			ActionCloseWindow?.Invoke();
		}

		private void InitCommands()
		{
			// OK is enabled only while the file is found.
			OkCommand = new RelayCommand(Apply, () => !IsFileNotFound);
			CancelCommand = new RelayCommand(CancelCommandExecute);
			HelpCommand = new RelayCommand(() => Model.Help());
			UpdatePictureCommand = new RelayCommand(() => Model.LoadOriginalSource());
			ClickFileNameCommand = new RelayCommand(Model.ShowFile);
			ChangeProfilePictureCommand = new RelayCommand(() => Model.LinkAddPicture(false));
		}
	}
}
