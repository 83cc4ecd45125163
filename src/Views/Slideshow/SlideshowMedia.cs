/*
 * Wraps a media item as a slideshow entry with its own position. The entry copies the fields it
 * needs from the source when it is built, so later edits to the source do not reach it. The source
 * stays reachable through Original. The entry answers the media interface with fixed or empty
 * behaviour where the slideshow has no use for a member.
 */
namespace FTM.Media.Views.Slideshow {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;

    using FTM.Shared;

    using TaldaTor.Shared.Interfaces;

    internal class SlideshowMedia : IMedia, IOrdered, ICloneable {
        #region MediaID PID { get; }
        public MediaID PID { get; private set; }
        #endregion

        #region MediaID ID { get; }
        public MediaID ID { get; private set; }
        #endregion

        #region string Filename { get; set; }
        public string Filename { get; set; }
        #endregion

        #region int Order { get; set; }
        /// <summary>
        /// Position within the slideshow, taken from the order argument at construction.
        /// </summary>
        public int Order { get; set; }
        #endregion

        #region IList<string> Categories { get; }
        public IList<string> Categories { get; set; }
        #endregion

        #region Image Thumbnail { get; set; }
        public Image Thumbnail { get; set; }
        #endregion

        #region string Caption { get; set; }
        public string Caption { get; set; }
        #endregion

        #region string Description { get; set; }
        public string Description { get; set; }
        #endregion

        #region string Date { get; set; }
        public string Date { get; set; }
        #endregion

        #region DateTime FileModifiedTime { get; set; }
        public DateTime FileModifiedTime { get; set; }
        #endregion

        #region string Type { get; set; }
        public string Type { get; set; }
        #endregion

        #region bool IsPrivate { get; set; }
        public bool IsPrivate { get; set; }
        #endregion

        #region long? WatermarkId { get; set; }
        public long? WatermarkId { get; set; }
        #endregion

        #region string FileHash { get; set; }
        public string FileHash { get; set; }
        #endregion

        /// <summary>
        /// The media object this entry was built from.
        /// </summary>
        internal IMedia Original { get; private set; }

        /// <summary>
        /// Always reports valid.
        /// </summary>
        bool IMedia.IsValid => true;

        public IMediaBackuper Backuper { get; private set; }

        internal SlideshowMedia(IMedia media, int order) {
            // Only these fields are copied; Date, Type, IsPrivate, WatermarkId and FileHash keep
            // their defaults. Thumbnail and Backuper are shared by reference with the source.
            this.ID = media.ID;
            this.PID = media.PID;

            this.Filename = media.Filename;
            this.Thumbnail = media.Thumbnail;
            this.Caption = media.Caption;
            this.Description = media.Description;
            this.FileModifiedTime = media.FileModifiedTime;
            this.Order = order;
            this.Original = media;

            this.Backuper = media.Backuper;

            // Categories are copied into a new list, so adding or removing categories here does
            // not change the source's list.
            this.Categories = new List<string>();
            foreach (var category in media.Categories) {
                this.Categories.Add(category);
            }
        }

        /// <summary>
        /// Shallow copy: clones share the same Categories list, Thumbnail, Backuper and Original.
        /// </summary>
        public object Clone() {
            return this.MemberwiseClone();
        }

        public override string ToString() {
            // Caption wins only when it is non-empty and the user setting asks for captions.
            // Otherwise the file name without folder or extension is used, so C:\Pics\Grandma.jpg
            // gives Grandma. With neither, the result is empty.
            if (!string.IsNullOrEmpty(this.Caption) && Settings.Default.UseMediaCaptionInsteadOfFilename) {
                return this.Caption;
            } else if (!string.IsNullOrEmpty(this.Filename)) {
                return Path.GetFileNameWithoutExtension(this.Filename);
            }

            return string.Empty;
        }

        public void MediaFileContentChanged() {
            // Nothing here. Just to satisfy interface.
        }

        public void MediaItemUpdateCreationDateToNowUtc() {
            // Nothing here. Just to satisfy interface.
        }
    }
}
