/*
 * Holds the state behind the profile picture crop dialog and drives image loading, face detection
 * and file watching for it. Both public constructors chain to the protected one, which starts an
 * ImageWatcherService on the source file. They then fill crop state either from an existing
 * cropped media or from a fresh media in edit mode. LoadImageSource picks a path and hands it to a
 * new ImageLoaderAndFaceDetectionService, whose load and face events are re-raised as
 * LoadedImageSource and FacesDetectionComplеte. When the file is missing, TryRecovery gets a
 * replacement media from the controller and restarts watching and loading on it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using FTM.Media.Views.CropMediaDialog.EventsArgs;
using FTM.Media.Views.CropMediaDialog.Services;
using FTM.Shared;
using FTM.Shared.Controls;

namespace FTM.Media.Views.CropMediaDialog.Model
{
    public class CropMediaDialogModel : IDisposable
    {
        #region Events
        public event EventHandler<CropImageSourceArgs> LoadedImageSource;
        public event EventHandler<CropRectangleArgs> FacesDetectionComplеte;
        public event EventHandler<FileSourceArgs> ImageSourceExistChanged;
        #endregion

        #region Fields
        private IMediaCropDialogController _controller;
        private ImageLoaderAndFaceDetectionService _imageManager;
        private ImageWatcherService _imageWatcher;
        private Dispatcher _dispatcher;
        private readonly TaldaTor.Shared.Interfaces.IFtmCroppedMedia _croppedMedia;
        private string _originalFilePath;
        private string _cacheFilePath;
        private TaldaTor.Shared.CropRect _cropRect;

        public TaldaTor.Shared.Interfaces.IMedia Media { get; private set; }

        /// <summary>
        /// Set when a user selects a new image, in the case of change in size 
        /// new CropRect object will be created
        /// </summary>
        public bool IsImageSizeChanged { get; private set; }

        /// <summary>
        /// Truth when some new image selected or file in media was changed
        /// </summary>
        public bool IsOriginalImageChanged { get; private set; }


        /// <summary>
        /// Check if existing profile picture is absent
        /// </summary>
        public bool IsFirstTimeShow => !(_controller?.HasProfilePricture ?? false);


        /// <summary>
        /// Check if existing profile picture is exist
        /// </summary>
        public bool IsExistFile => _imageWatcher?.IsExistFile == true;

        /// <summary>
        /// Cropped profile picture exist
        /// ignore in case when new picture just set
        /// </summary>
        public bool IsExistProfilePicture => !string.IsNullOrEmpty(_cacheFilePath) && !IsEditMode;

        /// <summary>
        /// The stored crop shape converts to a Rect. With no crop shape, the dialog gets
        /// Rect.Empty.
        /// </summary>
        public Rect CropRect => _cropRect ?? Rect.Empty;
        public BitmapSource ImageSource => _imageManager.ImageSource;
        public string FileName => _imageWatcher?.FileName;
        public bool IsEditMode { get; private set; }

        public bool HasValidPicture { get; private set; }

        /// <summary>
        /// Enables face recognition and cropping
        /// </summary>
        public bool IsFaceDectionEnabled
        {
            get => true;
            set { }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Opens an existing crop. The source media's file is watched when there is one, otherwise
        /// the cropped file itself. The cropped file becomes the cache path, used when the original
        /// is missing or changed.
        /// </summary>
        public CropMediaDialogModel(IMediaCropDialogController controller, TaldaTor.Shared.Interfaces.IFtmCroppedMedia croppedMedia)
          : this(croppedMedia.SourceMedia == null ? croppedMedia.Filename : croppedMedia.SourceMedia.Filename)
        {
            _controller = controller;
            _croppedMedia = croppedMedia;
            _cropRect = croppedMedia.CropShape as TaldaTor.Shared.CropRect;
            IsImageSizeChanged = croppedMedia.IsImageSizeChanged;
            HasValidPicture = !croppedMedia.HasThumbnailOnly;
            IsOriginalImageChanged = croppedMedia.IsOriginalImageChanged;
            _cacheFilePath = croppedMedia.Filename;
        }

        /// <summary>
        /// Opens a newly chosen media. There is no cached crop and the size counts as changed. If
        /// the file is already missing, recovery is attempted straight away.
        /// </summary>
        public CropMediaDialogModel(IMediaCropDialogController controller, TaldaTor.Shared.Interfaces.IMedia media)
            : this(media.Filename)
        {
            _controller = controller;
            Media = media;
            HasValidPicture = media != null;
            IsImageSizeChanged = true;
            IsOriginalImageChanged = false;
            _cacheFilePath = null;
            IsEditMode = true;
            if (!_imageWatcher.IsExistFile)
            {
                TryRecovery();
            }
        }


        /// <summary>
        /// Base constructor
        /// </summary>
        /// <param name="filePath"></param>
        protected CropMediaDialogModel(string filePath)
        {
            _originalFilePath = filePath;
            // The dispatcher must be captured before the watcher starts. A missing file raises
            // ImageDeleted synchronously inside InitFileSystemWatecher, and that handler invokes
            // through this dispatcher.
            _dispatcher = Dispatcher.CurrentDispatcher;

            _imageWatcher = new ImageWatcherService(filePath);
            _imageWatcher.ImageDeleted += ImageWatcherFileDeleted;
            _imageWatcher.ImageRestored += ImageWatcherFileFound;
            _imageWatcher.InitFileSystemWatecher();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Uses the original file unless it changed or is gone; in those cases the cached crop file
        /// is preferred when one exists. Example: original changed with a cache set gives the cache
        /// path, loaded with isOriginalImage false. A missing original with no cache falls back to
        /// the original path, whose load then throws and starts recovery.
        /// </summary>
        public void LoadImageSource()
        {
            var pathToSource = string.Empty;
            if (IsOriginalImageChanged || !_imageWatcher.IsExistFile)
            {
                pathToSource = string.IsNullOrEmpty(_cacheFilePath)
                                   ? _originalFilePath
                                   : _cacheFilePath;
            }
            else
            {
                pathToSource = _originalFilePath;
            }
            LoadBitmapImage(pathToSource, pathToSource.Equals(_originalFilePath));
        }

        public void StartFaceDetection()
        {
            // Does nothing before any load has started. The service itself throws if its image has
            // not finished loading.
            _imageManager?.BeginFaceDetection();
        }


        public void SaveCropMedia(Rect cropRect, Rect imageRect)
        {
            _controller.LinkAndSetMediaPhoto(cropRect, imageRect);
        }

        public void ShowFile()
        {
            // A missing source file triggers recovery instead of being opened.
            if (_imageWatcher.IsExistFile)
            {
                _controller.OpenSourceMedia();
            }
            else
            {
                TryRecovery();
            }
        }

        private void TryRecovery()
        {
            // The old hash must be read before Media is replaced, because GetFileHash prefers
            // Media's hash.
            var oldHash = GetFileHash();
            Media = _controller.TryRecoveryMedia();
            HasValidPicture = Media != null;
            if (!HasValidPicture)
            {
                return;
            }
            // The image counts as new unless the old hash exists and equals the recovered hash. So
            // a recovery with no previous hash always clears the crop rectangle.
            LoadNewMedia(Media, oldHash?.Equals(Media.FileHash) != true);
        }

        private string GetFileHash()
        {
            if (Media != null)
            {
                return Media.FileHash;
            }
            // Falls back to the hash recorded in the crop shape, and returns null when neither is
            // available.
            return _croppedMedia?.CropShape?.OriginalFileHash;
        }

        public void Help()
        {
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "/z_CS_Help/Edit_Profile_Picture.htm");
        }


        /// <summary>
        /// Convert a GDI color to a WPF brush
        /// </summary>
        /// <param name="dColor">dColor to convert</param>
        /// <returns>brush</returns>
        public static Brush DrawingColorToBrush(System.Drawing.Color dColor)
        {
            return new SolidColorBrush(ColorCodingUtil.ToMediaColor(dColor));
        }



        public void LoadOriginalSource()
        {
            if (!string.IsNullOrEmpty(_originalFilePath))
            {
                LoadBitmapImage(_originalFilePath, true);
            }
        }

        public void StopWatching()
        {
            _imageWatcher?.Dispose();
        }


        public void LinkAddPicture(bool reload = false)
        {
            _controller.OpenDialogLinkAddPicture(reload);
        }
        #endregion


        /// <summary>
        /// Disposes the previous loader before creating a new one. isOriginalImage is captured per
        /// call, but IsImageSizeChanged is read only when the event fires, so a later LoadNewMedia
        /// changes what is reported.
        /// </summary>
        private void LoadBitmapImage(string filePath, bool isOriginalImage)
        {
            try
            {
                _imageManager?.Dispose();
                _imageManager = new ImageLoaderAndFaceDetectionService(filePath);
                _imageManager.ImageLoaded += (s, e) =>
                    LoadedImageSource?.Invoke(this, new CropImageSourceArgs(e.Source, isOriginalImage, IsImageSizeChanged));
                _imageManager.CropRectangleLoaded += (s, e) =>
                    FacesDetectionComplеte?.Invoke(this, e);
                _imageManager.BeginLoadImage();
            }
            catch (FileNotFoundException)
            {
                // BeginLoadImage throws this synchronously for a missing file. Decode failures
                // happen on a background task and never reach here.
                TryRecovery();
            }
        }


        /// <summary>
        /// Resets crop state for a recovered media: the cache path is dropped and the watcher is
        /// rebuilt on the new file. The crop rectangle is cleared only when the image differs from
        /// the previous one.
        /// </summary>
        private void LoadNewMedia(TaldaTor.Shared.Interfaces.IMedia media, bool isNewImage)
        {
            IsImageSizeChanged = isNewImage;
            IsOriginalImageChanged = isNewImage;
            _cacheFilePath = null;

            _originalFilePath = media.Filename;
            // Recaptured so that watcher events reach the thread performing the recovery.
            _dispatcher = Dispatcher.CurrentDispatcher;
            StopWatching();

            _imageWatcher = new ImageWatcherService(media.Filename);
            _imageWatcher.ImageDeleted += ImageWatcherFileDeleted;
            _imageWatcher.ImageRestored += ImageWatcherFileFound;
            _imageWatcher.InitFileSystemWatecher();
            if (isNewImage)
            {
                _cropRect = null;
            }
            LoadBitmapImage(_originalFilePath, true);
        }

        private void ImageWatcherFileDeleted(object sender, FileSourceArgs e)
        {
            // FileSystemWatcher raises its events on a worker thread, so the event is forwarded
            // through the captured dispatcher to reach UI subscribers on their own thread.
            _dispatcher.Invoke(() => ImageSourceExistChanged?.Invoke(this, e));
        }

        private void ImageWatcherFileFound(object sender, FileSourceArgs e)
        {
            _dispatcher.Invoke(() => ImageSourceExistChanged?.Invoke(this, e));
        }

        public void Dispose()
        {
            _imageManager?.Dispose();
            _imageWatcher.Dispose();
        }
    }
}
