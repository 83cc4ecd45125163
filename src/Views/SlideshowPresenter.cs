/*
 * Drives slideshow movie creation for a view. Initialize checks codecs and sets up the provider
 * and a MovieOptions with a title that does not collide with an existing output. The view
 * validates file and audio inputs and checks frame count and free disk space, then CreateSlideshow
 * runs on a BackgroundWorker to render each media file and encode it. Errors go through
 * ProcessError into LastError, which can set TryAgain for size or disk problems, and images that
 * fail to render are gathered in BadImages for ProcessBadImages to report. Options is shared by
 * most methods and is disposed with the presenter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.SmartClient.Library;
using FTM.Shared.Controls.ImageProcessing;
using FTM.Media.Properties;
using System.ComponentModel;
using FTM.Media.Views.Slideshow;
using VideoTool;
using MyFamily.Shared.Interfaces;

namespace FTM.Media.Views
{
    /// <summary>
    /// Presenter for the Slide Show View
    /// </summary>
    public class SlideShowPresenter : Presenter<ISlideShow>
    {
        /// <summary>
        /// Upper bound on Options.Frames times the file count; with 30 frames per image, 50 images
        /// give exactly 1500 and 51 exceed it.
        /// </summary>
        private const int MaxFrames = 1500;
        private const double OneFiveGigaBytes = 1.5;
        private const double TwoGigaBytes = 2;
        /// <summary>
        /// Used three times as a divisor in BytesToGigaBytes, so sizes are in binary units.
        /// </summary>
        private const double OneMegaByte = 1024;

        /// <summary>
        /// Passed as the percentage argument of ReportProgress to mark a stage, not a real
        /// percentage.
        /// </summary>
        private const int WorkerStatusReset = 0;
        private const int WorkerStatusEncode = 1;
        private const int WorkerStatusComplete = 2;

        /// <summary>
        /// The last <see cref="FTM.Media.Views.Slideshow.SlideShowError"/> that occured.
        /// </summary>
        internal SlideShowError LastError { get; private set; }
        /// <summary>
        /// Slideshow Movie Options
        /// </summary>
        public MovieOptions Options { get; private set; }

        /// <summary>
        /// <see cref="IMediaProvider"/> - allows the slideshow to get the list
        /// of <see cref="IMedia"/> and their order.
        /// </summary>
        public IMediaProvider Provider { get; private set; }

        /// <summary>
        /// Set by CreateSlideshow; true only when encoding succeeded and no cancel was pending.
        /// </summary>
        public bool MovieCreated { get; private set; }

        /// <summary>
        /// Set only in the catch of the create methods, for FileTooBig or LowDiskSpace errors, from
        /// the user's answer to the error message.
        /// </summary>
        public bool TryAgain { get; private set; }

        /// <summary>
        /// Recreated empty at the start of each create call, then filled with filenames whose
        /// images could not be rendered.
        /// </summary>
        public List<string> BadImages { get; private set; }

        /// <summary>
        /// Win32 call; bytesAvailable is the free space available to the calling user.
        /// </summary>
        [DllImport( "kernel32.dll", SetLastError = true )]
        private static extern bool GetDiskFreeSpaceEx( string directory, out UInt64 bytesAvailable, out UInt64 totalBytes, out UInt64 freeBytes );

        /// <summary>
        /// Initializes the <see cref="IMediaProvider"/>
        /// </summary>
        /// <param name="provider"><see cref="IMediaProvider"/> to use</param>
        public bool Initialize( IMediaProvider provider )
        {
            // With codecs missing, the error is shown through ProcessError and Provider and
            // Options remain unset.
            if ( !MediaEncoder.CheckCodecs() )
            {
                this.ProcessError( new SlideShowError( ErrorType.MissingCodecs ) );
                return false;
            }

            this.Provider = provider;
            this.Options = new MovieOptions();
            // VerifyOutputName needs Options to exist already, because it sets Options.Output as a
            // probe.
            this.Options.Title = VerifyOutputName( provider.SlideshowTitle );

            return true;
        }

        /// <summary>
        /// Sets Options.Output and reads HasOutput, appending _1, _2 and so on until no output
        /// exists; with "Family" and "Family_1" taken it returns "Family_2". Options.Output is left
        /// set to the returned name.
        /// </summary>
        private string VerifyOutputName( string movieTitle )
        {
            string name = movieTitle;
            int count = 1;

            Options.Output = name;

            while ( Options.HasOutput )
            {
                name = String.Format( "{0}_{1}", movieTitle, count++ );
                Options.Output = name;
            }

            return name;
        }

        /// <summary>
        /// Check if the <paramref name="testValue"/> only contains valid file characters.
        /// If it contains any invalid characters a warning is shown to the user.
        /// </summary>
        /// <param name="testValue">String to test</param>
        /// <param name="checkExists">True to verify that <paramref name="testValue"/> exists</param>
        /// <returns>True if <paramref name="testValue"/> only contains valid file characters and doesn't have extraneous slashes.</returns>
        public bool ValidateFilename( string testValue, bool checkExists )
        {
            try
            {
                // A null or empty input, or a path ending in a separator, gives an empty name and
                // is rejected; exceptions from Path.GetFileName land in the same catch.
                string filename = Path.GetFileName( testValue );
                if ( String.IsNullOrEmpty( filename ) ||
                     !Utils.IsFileNameValid( filename ) )
                {
                    throw new InvalidDataException();
                }
            }
            catch
            {
                // Any failure here, including a null testValue, shows the illegal-characters
                // warning.
                ShowIllegalCharactersWarning( testValue );
                return false;
            }

            // Existence is checked on the full path, and only after the name check passes.
            if ( checkExists && !File.Exists( testValue ) )
            {
                MessageBox.Show( GlobalStrings.FileNotFound, GlobalStrings.InvalidValue,
                                 MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }

            return true;
        }

        #region Audio files

        internal const string AudioFormatMp3 = ".mp3";
        internal const string AudioFormatWma = ".wma";
        internal const string AudioFormatM4a = ".m4a";

        /// <summary>
        /// Accepts only files that pass ValidateFilename with the existence check and end in .mp3,
        /// .wma or .m4a, compared case-insensitively; each kind of failure shows its own message.
        /// </summary>
        public bool ValidateAuidoFile( string testValue )
        {
            bool success = ValidateFilename( testValue, true );
            if ( success )
            {
                string extension = Path.GetExtension( testValue ).ToLowerInvariant();
                if ( extension != AudioFormatMp3
                        && extension != AudioFormatWma
                        && extension != AudioFormatM4a )
                {
                    MessageBox.Show( Resources.SlideshowInvalidAudioFile, Resources.SlideshowInvalidAudioTitle,
                                     MessageBoxButtons.OK, MessageBoxIcon.Error );
                    success = false;
                }
            }

            return success;
        }

        #endregion

        /// <summary>
        /// Displays a full size version of the passed IMedia item.
        /// </summary>
        /// <param name="media">Item to display</param>
        /// <returns><see cref="IMedia"/> the updated <see cref="IMedia"/></returns>
        public IMedia ShowMediaItem( IMedia media )
        {
            // Only a non-empty filename that is missing on disk triggers a search through
            // FindMediaHelper; if that also fails, the item is returned unchanged.
            if ( !String.IsNullOrEmpty( media.Filename ) &&
                 !File.Exists( media.Filename ) &&
                 !FindMediaHelper.FindMedia( WorkItem, media ) )
            {
                // If it doesn't exist, return.
                return media;
            }

            if ( media is SlideshowMedia )
            {
                SlideshowMedia ssm = media as SlideshowMedia;
                // The MediaViewDetails command runs inside a VolatileState scope and receives the
                // original item rather than the slideshow wrapper.
                using ( new VolatileState( WorkItem.State ) )
                {
                    WorkItem.State["SelectedMedia"] = ssm.Original;
                    WorkItem.Commands["MediaViewDetails"].Execute();
                }

                // The caller gets back the provider's refreshed item for the same order position.
                return Provider.RefreshMedia( media, ssm.Order );
            }

            // Media that is not a SlideshowMedia is returned without showing anything.
            return media;
        }

        /// <summary>
        /// Runs on the worker thread and uses the M4V path. On success, MovieCreated also requires
        /// that no cancel is pending; on failure or cancellation, both the output and the
        /// intermediate video are deleted.
        /// </summary>
        public void CreateSlideshow( BackgroundWorker worker )
        {
            worker.ReportProgress( WorkerStatusReset, Resources.SlideshowActionCreate );

            if ( CreateM4VFile( worker ) )
            {
                worker.ReportProgress( WorkerStatusReset, Resources.SlideshowActionEncode );
                worker.ReportProgress( WorkerStatusComplete, String.Empty );
                this.MovieCreated = !worker.CancellationPending;
            }
            else
            {
                this.MovieCreated = false;

                Options.DeleteOutput();
                Options.DeleteVideo();
            }
        }

        public void PlaySlideshow()
        {
            // Process.Start opens the output with its associated application; nothing happens when
            // no output exists.
            if ( Options.HasOutput )
            {
                System.Diagnostics.Process.Start( Options.Output );
            }
        }

        /// <summary>
        /// Move the slideshow movie from its temp spot to <paramref name="destination"/>.
        /// Error if file copy fails.
        /// </summary>
        /// <param name="destination">new file name</param>
        public void CopyMovie( string destination )
        {
            try
            {
                if ( File.Exists( destination ) )
                {
                    // An existing destination is removed first because File.Move fails when the
                    // target exists.
                    FileUtils.Delete( destination );
                }
                File.Move( Options.Output, destination );
                // ClearOutput runs only after a successful move; if the move fails, the catch
                // shows the message and the temporary output stays.
                Options.ClearOutput();
            }
            catch
            {
                MessageBox.Show( String.Format( Resources.SlideshowCopyFailed, destination ), Resources.SlideshowCopyFailedTitle,
                                 MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }

        /// <summary>
        /// Cleanup and exit
        /// </summary>
        /// <param name="cancelled">True if the user cancelled, false if the dialog was completed.</param>
        public void SlideshowComplete( bool cancelled )
        {
            // Remove partial output if slideshow not completed
            if ( cancelled && Options.HasOutput )
            {
                // The encoder busy flag is reset only on this cancelled path.
                Options.DeleteOutput();
                MediaEncoder.IsBusy = false;
            }

            this.CloseView();
        }

        /// <summary>
        /// Attempt to convert a generic error to a <see cref="SlideShowError"/>
        /// </summary>
        /// <param name="exception"><see cref="Exception"/> that was thrown.</param>
        /// <returns><see cref="DialogResult"/> what should be done.</returns>
        public DialogResult ProcessError( Exception exception )
        {
            // A SlideShowError keeps its own type. A VideoExportException counts as low disk space
            // only when its message has that exact English text, and anything else becomes
            // Unknown. The return value is the user's answer from ShowMessageForError.
            if ( exception is SlideShowError )
            {
                LastError = exception as SlideShowError;
            }
            else if ( exception is VideoExportException
                && exception.Message.Contains( "There is not enough space on the disk." ) )
            {
                LastError = new SlideShowError( ErrorType.LowDiskSpace, exception );
            }
            else
            {
                LastError = new SlideShowError( ErrorType.Unknown, exception );
            }

            return LastError.ShowMessageForError();
        }

        public void ProcessBadImages()
        {
            // Nothing is shown when no create call ran (null) or every image rendered.
            if ( this.BadImages != null
                && this.BadImages.Count > 0 )
            {
                StringBuilder sb = new StringBuilder( Resources.SlideshowInvalidImages );

                foreach ( string filename in this.BadImages )
                {
                    // Each bad file is listed by name only, on its own line under the heading
                    // text.
                    sb.AppendFormat( "\r\n{0}", Path.GetFileName( filename ) );
                }

                MessageBox.Show( sb.ToString(), Resources.SlideshowInvalidImagesTitle, MessageBoxButtons.OK, MessageBoxIcon.Information );
            }
        }

        /// <summary>
        /// Checks for too many frames in the slideshow.
        /// </summary>
        /// <returns>Returns a <see cref="DialogResult"/> that should be used to determine the next course of action.</returns>
        public DialogResult CheckMovieSize()
        {
            // Check for too many frames which result in a file that is too big.
            if ( Options.Frames * Options.Files.Count > MaxFrames )
            {
                // Over the limit, the user's answer to the FileTooBig message is returned for the
                // caller to act on; otherwise OK.
                SlideShowError error = new SlideShowError( ErrorType.FileTooBig );
                return error.ShowMessageForError();
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// Checks for enough disk space related to the size of the Slideshow movie.
        /// </summary>
        /// <returns>Returns a <see cref="DialogResult"/> that should be used to determine the next course of action.</returns>
        public DialogResult CheckDiskSpace()
        {
            ulong bytesAvailable = 0;
            ulong totalBytes = 0;
            ulong freeBytes = 0;

            // Free space is measured on the folder of Options.Video; if the API call fails, the
            // check is skipped and OK is returned.
            if ( GetDiskFreeSpaceEx( Path.GetDirectoryName( Options.Video ), out bytesAvailable, out totalBytes, out freeBytes ) )
            {
                // For example, 1,073,741,824 available bytes is 1.0 GB, below 1.5, so the warning
                // shows.
                if ( BytesToGigaBytes( ( long )bytesAvailable ) < OneFiveGigaBytes )
                {
                    SlideShowError error = new SlideShowError( ErrorType.LowDiskSpace );
                    return error.ShowMessageForError();
                }
            }

            return DialogResult.OK;
        }

        protected override void Dispose( bool disposing )
        {
            if ( this.Options != null )
            {
                // Options is nulled after disposal so a second Dispose does not dispose it again.
                this.Options.Dispose();
                this.Options = null;
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Caption mode returns the caption even when it is empty. CaptionOrFilename falls back to
        /// the filename without extension when the caption is null or empty, and any other mode
        /// gives an empty string.
        /// </summary>
        internal string GetMediaCaption( IMedia media )
        {
            if ( this.Options.Captions == CaptionType.Caption )
            {
                return media.Caption;
            }
            if ( this.Options.Captions == CaptionType.Filename )
            {
                return Path.GetFileNameWithoutExtension( media.Filename );
            }
            if ( this.Options.Captions == CaptionType.CaptionOrFilename )
            {
                if ( !String.IsNullOrEmpty( media.Caption ) )
                {
                    return media.Caption;
                }
                else
                {
                    return Path.GetFileNameWithoutExtension( media.Filename );
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Files missing on disk are skipped silently, and render failures go to BadImages. success
        /// becomes true once any frame is added. Returns false on cancel without finalizing, or
        /// after ProcessError on any thrown error.
        /// </summary>
        internal bool CreateM4VFile( BackgroundWorker worker )
        {
            this.BadImages = new List<string>();

            Size movieDimenstions = this.Options.GetMovieSize();
            Image img = null;
            bool success = false;
            
            try
            {
                // If preparation returns false, the loop is skipped, but CheckVideoFile still runs
                // and decides the outcome.
                if ( MediaEncoder.PrepareVideoExport( this.Options ) )
                {
                    for ( int i = 0; i < this.Options.Files.Count; i++ )
                    {
                        IMedia media = this.Options.Files[i];
                        if ( File.Exists( media.Filename ) )
                        {
                            try
                            {
                                worker.ReportProgress( WorkerStatusEncode, Path.GetFileName( media.Filename ) );
                                if ( this.Options.Captions != CaptionType.None )
                                {
                                    // With captions on, Combine loads the file itself and draws
                                    // the caption with the options' colors and font at the movie
                                    // size.
                                    img = FTM.Shared.Controls.ImageProcessing.ImageUtils.Combine( media.Filename, GetMediaCaption( media ), 
                                                                              this.Options.Color, this.Options.FontColor, 
                                                                              this.Options.Font, movieDimenstions );
                                }
                                else
                                {
                                    // Without captions, the image is loaded from a TAP file or
                                    // through GDI, resized, and the source is disposed as soon as
                                    // resizing ends.
                                    using ( Image originalImg = FTM.Shared.ImageUtils.IsTap( media.Filename ) ? 
                                                                FTM.Shared.Controls.ImageProcessing.ImageUtils.GetImageFromTap( media.Filename) : FTM.Shared.Controls.ImageProcessing.ImageUtils.GdiImageFromFile( media.Filename ) )
                                    {
                                        img = FTM.Shared.Controls.ImageProcessing.ImageUtils.ResizeForSlideShow(originalImg, movieDimenstions, this.Options.Color);
                                    }
                                }

                                // A 180-degree rotation plus a horizontal flip amounts to a
                                // vertical flip of each frame before encoding.
                                img.RotateFlip( RotateFlipType.Rotate180FlipX );
                                // If the image is not a Bitmap, the cast throws into the generic
                                // catch and the file is counted as bad.
                                MediaEncoder.AddFrameVideoExport( (Bitmap)img, this.Options );
                                success = true;
                            }
                            catch ( VideoExportException )
                            {
                                // Encoder failures are rethrown to the outer catch, so they abort
                                // the whole movie rather than marking one image bad.
                                throw;
                            }
                            catch
                            {
                                this.BadImages.Add( media.Filename );
                            }
                            finally
                            {
                                // img is disposed and nulled for each file, so a failure on the
                                // next file cannot dispose the previous frame again.
                                if ( img != null )
                                {
                                    img.Dispose();
                                    img = null;
                                }
                            }
                        }

                        // Cancellation is checked after every file, including skipped ones, and
                        // returns before FinalizeVideo.
                        if ( worker.CancellationPending ) // User Cancelled
                        {
                            return false;
                        }
                    }

                    MediaEncoder.FinalizeVideo();
                }

                // Throws NoValidImages when no video exists, which the catch below turns into a
                // message.
                this.CheckVideoFile();

                return success;
            }
            catch ( Exception ex )
            {
                DialogResult result = this.ProcessError( ex );
                if ( this.LastError.Error == ErrorType.FileTooBig
                     || this.LastError.Error == ErrorType.LowDiskSpace )
                {
                    // Here both Yes and OK mean try again, whereas CreateAviFile accepts only Yes.
                    this.TryAgain = (result == DialogResult.Yes || result == DialogResult.OK);
                }
            }

            return false;
        }

        /// <summary>
        /// Follows the same per-file flow as CreateM4VFile, but writes each image through an
        /// ImageWriter without flipping and then checks the file against the 2 GB limit.
        /// </summary>
        internal bool CreateAviFile( BackgroundWorker worker )
        {
            this.BadImages = new List<string>();

            Size movieDimenstions = this.Options.GetMovieSize();
            Image img = null;
            bool success = false;

            try
            {
                using ( ImageWriter writer = new ImageWriter( this.Options ) )
                {
                    for ( int i = 0; i < this.Options.Files.Count; i++ )
                    {
                        IMedia media = this.Options.Files[i];
                        if ( File.Exists( media.Filename ) )
                        {
                            try
                            {
                                worker.ReportProgress( WorkerStatusEncode, Path.GetFileName( media.Filename ) );
                                if ( this.Options.Captions != CaptionType.None )
                                {
                                    img = FTM.Shared.Controls.ImageProcessing.ImageUtils.Combine( media.Filename, GetMediaCaption( media ), this.Options.Color, this.Options.FontColor, this.Options.Font, movieDimenstions );
                                }
                                else
                                {
                                    using ( Image originalImg = FTM.Shared.ImageUtils.IsTap( media.Filename ) ? 
                                                                FTM.Shared.Controls.ImageProcessing.ImageUtils.GetImageFromTap( media.Filename) : FTM.Shared.Controls.ImageProcessing.ImageUtils.GdiImageFromFile( media.Filename ) )
                                    {
                                        // Resize is used here rather than ResizeForSlideShow.
                                        img = FTM.Shared.Controls.ImageProcessing.ImageUtils.Resize( originalImg, movieDimenstions, this.Options.Color );
                                    }
                                }

                                // Each image is written Options.Frames times; 30 frames per image
                                // with 10 images writes 300 frames.
                                for ( int j = 0; j < this.Options.Frames; j++ )
                                {
                                    writer.AddFrame( (Bitmap)img );
                                }

                                success = true;
                            }
                            catch
                            {
                                // Writer failures are not rethrown here, so they only mark the
                                // current file as bad.
                                this.BadImages.Add( media.Filename );
                            }
                            finally
                            {
                                if ( img != null )
                                {
                                    img.Dispose();
                                    img = null;
                                }
                            }
                        }

                        if ( worker.CancellationPending ) // User Cancelled
                        {
                            return false;
                        }
                    }
                }

                // Both checks throw SlideShowError, which the catch turns into a message and
                // possibly TryAgain.
                CheckVideoFile();
                CheckFileSize();

                return success;
            }
            catch ( Exception ex )
            {
                DialogResult result = this.ProcessError( ex );
                if ( this.LastError.Error == ErrorType.FileTooBig
                     || this.LastError.Error == ErrorType.LowDiskSpace )
                {
                    this.TryAgain = (result == DialogResult.Yes);
                }
            }

            return false;
        }

        /// <summary>
        /// Lists each invalid file-name character once per occurrence; "a:b*" builds ":, *, ",
        /// which becomes ":, *" after trimming.
        /// </summary>
        private void ShowIllegalCharactersWarning( string value )
        {
            if ( !string.IsNullOrEmpty( value ) )
            {
                StringBuilder sb = new StringBuilder();
                string illegalChars = string.Empty;

                // Find the illegal characters
                for ( int i = 0; i < value.Length; i++ )
                {
                    foreach ( char c in Path.GetInvalidFileNameChars() )
                    {
                        if ( value[i] == c )
                        {
                            sb.Append( c );
                            sb.Append( ", " );
                        }
                    }
                }

                // When no invalid file-name character is found, illegalChars stays empty and only
                // the heading line shows.
                if ( sb.Length > 0 )
                {
                    // Remove the trailing ", " if any
                    illegalChars = sb.ToString().Trim();
                    // Trim has already removed the trailing space, so cutting one character drops
                    // the final comma.
                    illegalChars = illegalChars.Substring( 0, illegalChars.Length - 1 );
                    illegalChars = string.Format( GlobalStrings.InvalidCharacter, illegalChars );
                }

                MessageBox.Show( string.Format( "{0}\n\n{1}", GlobalStrings.NameContainsIllegalCharacters, illegalChars ),
                    GlobalStrings.InvalidValue,
                    MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
            else
            {
                MessageBox.Show( GlobalStrings.NameContainsIllegalCharacters,
                    GlobalStrings.InvalidValue,
                    MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }

        /// <summary>
        /// Check that the video file has actually been created.
        /// Throws: <see cref="SlideShowError"/> if the file wasn't created.
        /// </summary>
        private void CheckVideoFile()
        {
            if ( !Options.HasVideo )
            {
                throw new SlideShowError( ErrorType.NoValidImages );
            }
        }

        /// <summary>
        /// Check to see if the file size is too big.
        /// If it is throw an exception.
        /// Throws: <see cref="SlideShowError"/> if the file is too big.
        /// </summary>
        private void CheckFileSize()
        {
            FileInfo f = new FileInfo( Options.Video );
            // For example, 2,684,354,560 bytes is 2.5 GB, over the limit, and the size is
            // formatted right-aligned in width 3.
            double fileSize = BytesToGigaBytes( f.Length );
            if ( fileSize > TwoGigaBytes )
            {
                throw new SlideShowError( ErrorType.FileTooBig, String.Format( "File too big ({0, 3} Gb)", fileSize ) );
            }
        }

        private double BytesToGigaBytes( long bytesValue )
        {
            // Divides by 1024 three times; 1,610,612,736 bytes gives exactly 1.5.
            return bytesValue / OneMegaByte / OneMegaByte / OneMegaByte;
        }
    }
}
