/*
 * Reads caption, notes and date from the first frame of a JPEG or TIFF through the WPF bitmap
 * decoder and exposes them as read-only properties. Callers pass ReadData a media item or a path,
 * then read Caption (the image Title), Description (the Comment) and Date (DateTaken). The bool
 * result says whether any of the three came back non-empty.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing.Imaging;
using MyFamily.Shared.Interfaces;
using FTM.Shared;

namespace FTM.Media
{
    public class MediaMetadata
    {
        /// <summary>
        /// Subject (description) from metadata
        /// </summary>
        public string Caption
        {
            get;
            private set;
        }

        /// <summary>
        /// Caption (notes) from metadata
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// Date from metadata
        /// </summary>
        public string Date
        {
            get;
            private set;
        }

        public MediaMetadata()
        {

        }

        public bool ReadData(IMedia media)
        {
            // A null media item or an empty filename returns false without touching the file.
            return media != null && String.IsNullOrEmpty(media.Filename) == false && ReadData(media.Filename);
        }

        public bool ReadData(string filename)
        {
            Caption = null;
            Description = null;
            Date = null;

            try
            {
                // Files in other formats skip decoding entirely.
                if (IsValidImage(filename))
                    ReadFrameMetadata();

                // Its own method, so that where WPF is missing the failure comes inside this try.
                void ReadFrameMetadata()
                {
                    // The file is opened read-only. With BitmapCacheOption.None the decoder reads
                    // from this stream on demand, so the metadata must be read before the using
                    // block disposes the stream.
                    Stream stream = File.Open(filename, FileMode.Open, FileAccess.Read);

                    using (stream)
                    {
                        // this will only read metadata wihtout trying to incorporate
                        // any color profile found inside the .tif file
                        BitmapDecoder bitmapDecoder = BitmapDecoder.Create(stream,
                            BitmapCreateOptions.PreservePixelFormat |
                            BitmapCreateOptions.IgnoreColorProfile,
                            BitmapCacheOption.None);

                        // Frames[0] throws on an image with no frames, and the catch turns that
                        // into false.
                        if (bitmapDecoder != null && bitmapDecoder.Frames[0] != null)
                        {
                            BitmapMetadata metaData = bitmapDecoder.Frames[0].Metadata as BitmapMetadata;

                            if (metaData != null)
                            {
                                Caption = metaData.Title;
                                Description = metaData.Comment;
                                Date = metaData.DateTaken;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure, such as a locked, missing or corrupt file, gives false.
                return false;
            }

            if (String.IsNullOrEmpty(Caption) == false || String.IsNullOrEmpty(Description) == false || String.IsNullOrEmpty(Date) == false)
            {
                return true;
            }
            return false;
        }

        private bool IsValidImage(string filename)
        {
            // insure that the file is one that FTM supports
            if (ImageUtils.IsImage(filename))
            {
                // Lowercasing makes the test case-insensitive, so 'PHOTO.JPG' passes as '.jpg'.
                string suffix = Path.GetExtension(filename).ToLower();

                // verify that the format supports Metadata (CAPTION, NOTES & DATE)
                if (suffix == ".tif" || suffix == ".tiff" || suffix == ".jpg" || suffix == ".jpeg")
                {
                    return true;
                }
            }

            return false;
        }

    }
}
