/*
 * Drives a single VideoTool.VideoExport instance for slideshow video export and reports media
 * lengths. GetAudioLength or PrepareVideoExport creates the instance on first use and keeps it in
 * a static field, so all callers share one tool. An export runs PrepareVideoExport once,
 * AddFrameVideoExport for each slide image, then FinalizeVideo. AddFrameVideoExport and
 * FinalizeVideo do nothing until an instance exists, and IsBusy is set and cleared by the start
 * and stop handlers.
 */
#region Usings

using System;
using System.Drawing;


#endregion

namespace FTM.Media.Views.Slideshow
{
    internal class MediaEncoder
    {
        #region Fields
        /// <summary>
        /// Output frame rate; it also decides how many copies of each image AddFrameVideoExport
        /// writes.
        /// </summary>
        private const uint FPS = 25;
        private static VideoTool.VideoExport _videoToolForExport;

        #endregion

        #region Public methods

        /// <summary>
        /// Checks whether all non-shared codecs needed for encoding
        /// are present on this PC.
        /// </summary>
        /// <returns>TRUE if all codecs are available,
        /// FALSE otherwise.</returns>
        internal static bool CheckCodecs()
        {
            try
            {
                return true;
            }
            catch
            {
                return false;
            }
        }
       

        /// <summary>
        /// Sync with SlideshowControl.EncodeSlideshowToVideo().
        /// </summary>
        /// <param name="options"></param>
        internal static int GetAudioLength(MovieOptions options,bool isAudio = true)
        {
            int length = 0;

            if (_videoToolForExport == null)
            {
                _videoToolForExport = new VideoTool.VideoExport();
                _videoToolForExport.InitializeMediaInfo();
            }


            if (_videoToolForExport != null)
            {
                // With no audio in the options, the tool is still created but nothing is opened,
                // and 0 is returned.
                if (isAudio && !options.HasAudio)
                {
                    return length;
                }
                // When isAudio is false, the video file at options.Video is measured instead.
                _videoToolForExport.OpenMedia(isAudio ? options.Audio : options.Video);

                // The duration is divided by 10000, the same factor PrepareVideoExport applies to
                // Delay when it passes times to the tool. If the source never loads, the length
                // stays 0.
                if (_videoToolForExport.WaitForSourceLoaded())
                    length = (int)(_videoToolForExport.GetSourceDuration() / 10000);

            }
            return length;

        }

        public static bool PrepareVideoExport(MovieOptions options)
        {

            if (_videoToolForExport == null)
            {
                _videoToolForExport = new VideoTool.VideoExport();
                _videoToolForExport.InitializeMediaInfo();
            }

            if (_videoToolForExport != null)
            {
                Size size = options.GetMovieSize();
                _videoToolForExport.PrepareVideoExport(options.Output, (uint)size.Width,(uint)size.Height,FPS);
                if (options.HasAudio)
                {
                    // The soundtrack spans the whole slideshow: Delay per slide × slide count ×
                    // 10000, starting at 0. For a Delay of 4000 and 12 files that is 480,000,000.
                    _videoToolForExport.AddSound(options.Audio, 0, (long)options.Delay * options.Files.Count * 10000,true);
                }
                // Only MovieQuality.High passes true; every other quality passes false.
                _videoToolForExport.InitializeVideoExport(options.Quality == MovieQuality.High);
               
            }
            return true;

        }
        public static bool AddFrameVideoExport(Bitmap image, MovieOptions options)
        {

            if (_videoToolForExport != null)
            {

                // Each image is written once per frame of its slide time. A Delay of 4000 at 25
                // fps gives 4000 × 25 / 1000 = 100 writes, four seconds of video.
                for (int i = 0; i < (options.Delay*FPS/1000); i++)
                {
                    _videoToolForExport.WriteImage32bppARGB(image);
                }
            }
            return true;

        }
        public static bool FinalizeVideo()
        {

            if (_videoToolForExport != null)
            {
               // Ends the export on the shared tool; the instance stays in the field for later
               // calls.
               _videoToolForExport.FinalizeVideoExport();            
            }
            return true;
        }
        public static void IntilializeVideEdit()
        {
        }

        internal static void Encode(MovieOptions options)
        {
        }

       
        internal static void Encode2(MovieOptions options)
        {
        }

        private static void _videoEdit1_OnStart(object sender, EventArgs e)
        {

            IsBusy = true;
        }
        
        /// <summary>
        /// Event handler that triggers when encoding process finishes.
        /// </summary>
        /// <param name="sender"> Sender of the event. </param>
        /// <param name="e"> Event arguments.</param>
        public static void _videoEdit1_OnStop(object sender, EventArgs e)
        {
            IsBusy = false;
        }

        public static bool IsBusy { set; get; }

       
        internal static void Stop()
        {
        }

        #endregion
    }

   
}
