/*
 * Holds the settings for building a slideshow movie and owns its temporary files and caption font.
 * Bare names given for the intermediate video and the final output are rooted in the shared temp
 * directory with .avi and .m4v extensions, and the getters turn any remaining relative path into a
 * full one. The movie size, the quality and whether an audio file exists decide the pixel
 * dimensions and which profile file beside the executing assembly is used. Disposing or finalizing
 * deletes the intermediate video and disposes the caption font. The output movie stays until
 * DeleteOutput is called.
 */
namespace FTM.Media.Views.Slideshow {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Threading;

    using FTM.Shared;

    /// <summary>
    /// Class containing options for and state of a movie.
    /// </summary>
    public class MovieOptions : IDisposable {
        /// <summary>
        /// GetQualityProfile picks one of these profile names and looks it up in the folder that
        /// holds the executing assembly.
        /// </summary>
        internal const string ProfileHighAudioVideo = "HighAudioVideo.prx";
        internal const string ProfileLowAudioVideo = "LowAudioVideo.prx";
        internal const string ProfileHighVideo = "HighVideo.prx";
        internal const string ProfileLowVideo = "LowVideo.prx";

        private const string DefaultName = "Movie";
        /// <summary>
        /// When given a bare name, the Video setter applies AviFormat and the Output setter applies
        /// M4Vformat.
        /// </summary>
        private const string AviFormat = "{0}.avi";
        private const string WmvFormat = "{0}.wmv";
        private const string M4Vformat = "{0}.m4v";

        /// <summary>
        /// Default milliseconds each picture stays on screen, and the default Rate; with both
        /// defaults Frames comes out as 4.
        /// </summary>
        private const int DefaultTransitionDelay = 4000;
        private const int DefaultFrameRate = 1;

        /// <summary>
        /// Owned by this object: assigning a new Font, or disposing this object, disposes the
        /// instance held here.
        /// </summary>
        private Font captionFont;

        private string videoFile;
        private string audioFile;
        private string outputFile;
        private string tempDirectory;
        private int transitionDelay;

        internal MovieOptions() {
            // Must be set before Video and Output below, because their setters combine a bare name
            // with this directory.
            tempDirectory = FileUtils.TempDirectory;
            this.Size = MovieSize.Large;
            this.Quality = MovieQuality.High;
            this.Rate = DefaultFrameRate;
            this.Delay = DefaultTransitionDelay;

            // Create default names. Can be changed though.
            this.Video = DefaultName;
            // Both defaults are bare names, so Video becomes the temp directory plus Movie.avi and
            // Output becomes the temp directory plus Movie.m4v.
            this.Output = DefaultName;

            this.Captions = CaptionType.None;
        }

        /// <summary>
        /// Finalizer path: it still deletes the intermediate video file and disposes the font when
        /// Dispose was never called.
        /// </summary>
        ~MovieOptions() {
            this.Dispose(false);
        }

        #region MovieSize Size

        internal MovieSize Size { get; set; }
        #endregion

        #region MovieQuality Quality
        internal MovieQuality Quality { get; set; }
        #endregion

        #region IList<IMedia> Files
        internal System.Collections.Generic.IList<TaldaTor.Shared.Interfaces.IMedia> Files { get; set; }
        #endregion

        #region string Title

        internal string Title { get; set; }

        #endregion

        #region int Rate
        internal int Rate { get; set; }

        #endregion

        #region CaptionType Captions
        internal CaptionType Captions { get; set; }
        #endregion

        #region Color FontColor
        internal Color FontColor { get; set; }
        #endregion

        #region bool IncludeFactMedia { get; set; }

        internal bool IncludeFactMedia { get; set; }
        #endregion

        #region bool IncludeRelationMedia

        internal bool IncludeRelationMedia { get; set; }
        #endregion

        #region Color Color
        /// <summary>
        /// The color that the video is filled with
        /// </summary>
        internal Color Color {
            // Always black; there is no setter.
            get {
                return System.Drawing.Color.Black;
            }
        }
        #endregion

        #region string Audio
        /// <summary>
        /// Audio file.
        /// </summary>
        internal string Audio {
            get {
                // A relative path is resolved against the process's current directory and stored
                // back, so later reads return the same full path.
                if (!string.IsNullOrEmpty(this.audioFile) && !Path.IsPathRooted(this.audioFile)) {
                    this.audioFile = Path.GetFullPath(this.audioFile);
                }

                return this.audioFile;
            }
            set {
                this.audioFile = value;
            }
        }

        /// <summary>
        /// Check if any audio file was given in options.
        /// </summary>
        internal bool HasAudio {
            get {
                // True only when a path was set and the file is on disk; GetQualityProfile uses
                // this to choose between the audio and video-only profiles.
                return (!string.IsNullOrEmpty(this.audioFile) && File.Exists(this.audioFile));
            }
        }

        #endregion

        #region string Video
        internal string Video {
            get {
                // Should always have a rooted path
                if (!Path.IsPathRooted(this.videoFile)) {
                    this.videoFile = Path.GetFullPath(this.videoFile);
                }

                return this.videoFile;
            }
            set {
                // Null or empty values are ignored and the previous path is kept. A bare name such
                // as Slides.mp4 loses its extension and becomes the temp directory plus
                // Slides.avi; a rooted path is stored as given.
                if (!string.IsNullOrEmpty(value)) {
                    // Root in temp directory if there's no root.
                    // I.e. only filename given
                    this.videoFile = (!Path.IsPathRooted(value)) ? Path.Combine(this.tempDirectory, string.Format(MovieOptions.AviFormat, Path.GetFileNameWithoutExtension(value))) : value;
                }
            }
        }

        /// <summary>
        /// Looks at the output movie file, not the intermediate video: true only if that file
        /// exists and its length is above zero. It reads the field directly, so no path rooting
        /// happens here.
        /// </summary>
        internal bool HasVideo {
            get {
                // Check if output file exists and is not zero bytes
                var outputPath = string.Empty;
                outputPath = this.outputFile;
                if (!string.IsNullOrEmpty(outputPath)) {
                    var info = new FileInfo(outputPath);
                    return (info.Exists && info.Length > 0);
                }
                return false;
            }
        }

        #endregion

        #region string Output
        /// <summary>
        /// Output movie file.
        /// </summary>
        internal string Output {
            get {
                // Should always have a rooted path
                if (!string.IsNullOrEmpty(this.outputFile) && !Path.IsPathRooted(this.outputFile)) {
                    this.outputFile = Path.GetFullPath(this.outputFile);
                }

                return this.outputFile;
            }
            set {
                // Unlike Video, a bare name keeps any extension and .m4v is appended: Trip gives
                // the temp directory plus Trip.m4v, and Trip.wmv gives Trip.wmv.m4v.
                if (!string.IsNullOrEmpty(value)) {
                    // Root in temp directory if there's no root.
                    // I.e. only filename given
                    if (!Path.IsPathRooted(value)) {
                        this.outputFile = Path.Combine(this.tempDirectory, string.Format(M4Vformat, value));
                    } else {
                        this.outputFile = value;
                    }
                }
            }
        }

        internal bool HasOutput {
            get {
                // File.Exists returns false for a null or empty path, so this is false after
                // ClearOutput.
                return File.Exists(this.outputFile);
            }
        }
        #endregion

        #region int TransitionDelay

        internal int Delay {
            get {
                return this.transitionDelay;
            }
            set {
                // Negative values are clamped to 0; there is no upper bound.
                this.transitionDelay = value;
                if (this.transitionDelay < 0) {
                    this.transitionDelay = 0;
                }
            }
        }
        #endregion

        #region int Frames
        internal int Frames {
            get {
                // Delay / 1000 is integer division, so partial seconds are dropped before dividing
                // by Rate: Delay 4500 and Rate 2 give 4 / 2.0 = 2, and Delay 4000 and Rate 3 give
                // ceiling(1.33) = 2.
                return (int)Math.Ceiling((double)(this.Delay / 1000) / this.Rate);
            }
        }
        #endregion

        internal Font Font {
            get {
                return this.captionFont;
            }
            set {
                // Disposes the font currently held before storing the new one; the caller hands
                // ownership of value to this object.
                this.DeleteFont();
                this.captionFont = value;
            }
        }

        #region Delete Output/Video
        internal void DeleteOutput() {
            // Goes through the Output getter, so a relative stored path is made absolute before
            // deletion.
            this.DeleteFile(this.Output);
        }

        internal void ClearOutput() {
            // Forgets the path without deleting the file, so HasOutput and HasVideo report false
            // afterwards.
            this.outputFile = string.Empty;
        }

        internal void DeleteVideo() {
            this.DeleteFile(this.Video);
        }

        private void DeleteFile(string filename) {
            // Makes three delete calls and sleeps 250 ms after any call that throws; an exception
            // on the last call is swallowed, so failure is never reported to the caller.
            for (var i = 0; i < 3; i++) {
                try {
                    FileUtils.Delete(filename);
                } catch {
                    Thread.Sleep(250);
                }
            }
        }
        #endregion

        #region void Dispose()
        public void Dispose() {
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        private void Dispose(bool disposing) {
            // The explicit and the finalizer path both delete the intermediate video and dispose
            // the font; the output movie is left in place.
            this.DeleteVideo();
            this.DeleteFont();
        }

        private void DeleteFont() {
            if (this.captionFont != null) {
                this.captionFont.Dispose();
                this.captionFont = null;
            }
        }
        #endregion

        #region Size GetMovieSize()
        internal System.Drawing.Size GetMovieSize() {
            // Small gives 320 x 240; every other size gives 800 x 600.
            if (this.Size == MovieSize.Small) {
                return new System.Drawing.Size(320, 240);
            }

            return new System.Drawing.Size(800, 600);
        }
        #endregion

        #region string GetQualityProfile()
        internal string GetQualityProfile() {
            var path = Assembly.GetExecutingAssembly().Location;
            string name;
            // Any quality other than High uses the low profiles. The audio variant is chosen only
            // when HasAudio finds the audio file on disk.
            if (this.Quality == MovieQuality.High) {
                name = (this.HasAudio) ? ProfileHighAudioVideo : ProfileHighVideo;
            } else {
                name = (this.HasAudio) ? ProfileLowAudioVideo : ProfileLowVideo;
            }

            return Path.Combine(Directory.GetParent(path).FullName, name);
        }
        #endregion
    }
}
