/*
 * Loads an image file into memory on a worker thread and runs OpenCV Haar-cascade face detection
 * on the same bytes, reporting results through events. The constructor captures the scheduler of
 * the calling synchronization context, so both continuations, and thus ImageLoaded and
 * CropRectangleLoaded, run on that thread. BeginLoadImage must finish before BeginFaceDetection,
 * which reuses the buffered stream rather than rereading the file. Dispose releases the image and
 * buffer and requests a garbage collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FTM.Media.Views.CropMediaDialog.EventsArgs;
using FTM.Shared.Controls;
using FTM.Shared.Controls.ImageProcessing;
using FTM.Shared.Controls.WPFControls.ImageViewer2.Tools.ProfileCrop;

namespace FTM.Media.Views.CropMediaDialog.Services
{
    public class ImageLoaderAndFaceDetectionService : IDisposable
    {
        /// <summary>
        /// Runs once, before the first instance, so the detector modules are ready before any
        /// detection.
        /// </summary>
        static ImageLoaderAndFaceDetectionService()
        {
            FTM.Shared.Controls.OpenCV.Library.InitObjectDetectorModules();
        }

        public ImageLoaderAndFaceDetectionService(string path)
        {
            ImagePath = path;
            // FromCurrentSynchronizationContext throws when the calling thread has no
            // synchronization context. Instances therefore have to be created on a thread that has
            // one, such as the UI thread.
            _currentTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        public event EventHandler<ImageSourceArgs> ImageLoaded;
        public event EventHandler<CropRectangleArgs> CropRectangleLoaded;


        public string ImagePath { get; private set; }

        /// <summary>
        /// Holds the whole file in memory after loading. Face detection decodes from it and then
        /// restores its position.
        /// </summary>
        public MemoryStream ImageSteam { get; private set; }

        public BitmapSource ImageSource { get; private set; }
        private bool _imageLoaded;
        private TaskScheduler _currentTaskScheduler;

        public void BeginLoadImage()
        {
            // A repeated call re-raises ImageLoaded synchronously with the cached image instead of
            // reading the file again.
            if (_imageLoaded)
            {
                OnImageLoaded(ImageSource);
                return;
            }
            // Checked up front so the caller gets FileNotFoundException synchronously; every other
            // failure happens inside the task.
            if (!File.Exists(ImagePath))
            {
                throw new FileNotFoundException("File not found " + ImagePath);
            }
            Task
                .Run(() =>
                {
                    try
                    {
                        using (var fs = File.OpenRead(ImagePath))
                        {
                            ImageSteam?.Dispose();
                            ImageSteam = new MemoryStream();
                            fs.CopyTo(ImageSteam);
                        }
                        // Rewound because the copy left the position at the end, and the decoder
                        // must read from the first byte.
                        ImageSteam.Seek(0, SeekOrigin.Begin);
                        var image = ImageUtils.ImageFromStream(ImageSteam, Path.GetExtension(ImagePath));
                        // Applies the orientation tag so the displayed pixels match how the photo
                        // was taken. Images with no tag, or with the identity orientation, are
                        // used as decoded.
                        if (ImageUtils.TryGetOrientationTag(image, out var orientation) &&
                            orientation != System.Drawing.RotateFlipType.RotateNoneFlipNone)
                        {
                            ImageSource = ImageUtils.RevertBitmapTransform(image, orientation);
                        }
                        else
                        {
                            ImageSource = image;
                        }
                        // Freezing lets the bitmap be used on the UI thread even though it was
                        // created on a worker thread.
                        ImageSource?.Freeze();
                        return (ImageSource);
                    }
                    catch (Exception ex)
                    {
                        throw new FileLoadException("Failed to upload a picture", ex);
                    }

                })
                .ContinueWith(i =>
                {
                    // A failed load is swallowed: the exception is marked handled and no
                    // ImageLoaded event is raised.
                    if (i.IsFaulted)
                    {
                        i.Exception?.Handle(e => true);
                        return;
                    }
                    _imageLoaded = true;
                    OnImageLoaded(i.Result);
                }, _currentTaskScheduler);

        }





        public void BeginFaceDetection()
        {
            if (!_imageLoaded)
            {
                // Detection needs the buffered stream, which exists only after a successful load.
                throw new Exception("Image not loaded yet.");
            }
            Task
                .Run(() =>
                {
                    var lst = new List<FaceHighlightItemData>();
                    using (var objectDetector = new opencvManaged.ObjectDetector())
                    {
                        // The cascade file is expected in an OpenCV\haarcascades folder next to
                        // the executing assembly.
                        var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                                "OpenCV\\haarcascades\\haarcascade_frontalface_alt.xml");
                        objectDetector.Load(path);

                        var streamPosition = ImageSteam.Position;
                        ImageSteam.Seek(0, SeekOrigin.Begin);

                        using (var frame = opencvManaged.Frame.Decode(ImageSteam))
                        {
                            foreach (var item in objectDetector.GetRects(frame))
                            {
                                lst.Add(new FaceHighlightItemData(IncreasedFaceCropping(item)));
                            }
                        }
                        ImageSteam.Seek(streamPosition, SeekOrigin.Begin);
                    }
                    return lst;
                })
                .ContinueWith(i =>
                 {
                     // A detection failure is dropped and no event is raised.
                     if (i.IsFaulted)
                     {
                         return;
                     }
                     CropRectangleLoaded?.Invoke(this, new CropRectangleArgs(i.Result));
                 }, _currentTaskScheduler);
        }

        /// <summary>
        /// Grows a detected face box into a square 1.6 times its height, centred on the original
        /// box. Example: a 100 by 80 box at (50,60) scales to 160 by 128. The square is 128 by 128
        /// and the offset is (14,24), giving a rectangle at (36,36).
        /// </summary>
        private static Rect IncreasedFaceCropping(Rect item)
        {
            var newSize = Vector.Multiply((Vector)item.Size, 1.6);
            var maxSize = new Size(newSize.Y, newSize.Y);
            return new Rect((Point)Point.Subtract(
                                item.Location,
                                new Point((maxSize.Width - item.Width) / 2d, (maxSize.Height - item.Height) / 2d)),
                            maxSize);
        }

        private void OnImageLoaded(ImageSource image)
        {
            // Setting the flag here as well covers the cached path, so detection is allowed once
            // any subscriber has been notified.
            _imageLoaded = true;
            ImageLoaded?.Invoke(this, new ImageSourceArgs(image));
        }


        public void Dispose()
        {
            // Nothing is released when no image has finished loading.
            if (!_imageLoaded)
            {
                return;
            }
            ImageSource = null;
            ImageSteam?.Dispose();
            _imageLoaded = false;
            // Optimized mode lets the runtime skip the collection if it judges it unproductive,
            // and false makes it non-blocking.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized, false);
        }
    }
}
