/*
 * Models the rows of a list of media whose files are missing. Each MissingMediaItem wraps an
 * IMedia and a FileInfo for its recorded filename, with selected and restored flags, a status icon
 * and a copy type, and UpdateLocation points it at a new path. MissingMediaItemCollection is a
 * BindingList of these items that adds, removes and finds them by media or media ID, and reports
 * whether any item is selected or restored. A shared icon can be made with InitStaticIcons before
 * items are built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using MyFamily.Shared.Interfaces;
using Image = System.Drawing.Image;

namespace FTM.Media.Views
{
    #region MissingMediaItem class

    public class MissingMediaItem : IEquatable<MissingMediaItem>
    {
        #region Static members
        /// <summary>
        /// Shared icon clone; while it is null, new items use the resource image directly.
        /// </summary>
        static Image _mediaItemStaticImage = null;
        #endregion

        #region Properties

        internal IMedia Media { get; private set; }

        internal FileInfo File { get; private set; }

        internal bool Selected { get; set; }

        internal bool Restored { get; set; }

        internal int RowIndex { get; set; }
        #endregion

        #region Constructors

        internal MissingMediaItem(IMedia media)
        {
            this.Media = media;
            // A filename that FileInfo rejects throws here; the collection's Add catches this and
            // skips the item.
            this.File = new FileInfo(media.Filename);
            this.StatusIcon = _mediaItemStaticImage == null ? Properties.Resources.MediaItem : _mediaItemStaticImage;
            this.CopyType = MediaCopyType.Copy;
        }

        #endregion

        #region Public Properties
        public object ItemId
        {
            get
            {
                return Media.ID;
            }
        }

        public string FileName
        {
            get
            {
                return this.File.Name;
            }
        }
        
        public string FilePath
        {
            get
            {
                // When the file is absent, this column shows a not-found text, while FileName
                // still shows the recorded name.
                return this.File.Exists ? this.File.FullName : Properties.Resources.MissingMediaItemNotFoundText;
            }
        }

        public Image StatusIcon
        {
            get;
            set;
        }

        public MediaCopyType CopyType { get; set; }

        public bool ItemChecked { get { return this.Selected; } }

        #endregion

        #region Public Methods

        internal static void InitStaticIcons()
        {
            if (_mediaItemStaticImage == null)
            {
                _mediaItemStaticImage = Properties.Resources.MediaItem.Clone() as Image;
            }
        }

        internal static void DisposeStaticIcons()
        {
            if (_mediaItemStaticImage == null)
            {
                return;
            }
            _mediaItemStaticImage.Dispose();
            _mediaItemStaticImage = null;
        }

        internal void UpdateLocation(string path)
        {
            this.File = new FileInfo(path);
            // Restored only records whether the file exists at the new path at this moment.
            this.Restored = this.File.Exists;

            this.StatusIcon = this.Restored ? Properties.Resources.MediaFound : Properties.Resources.MediaNotFound;

            var directory = Path.GetDirectoryName(path);
            // Exact string comparison: for a path C:\Media\a.jpg the directory is C:\Media, and it
            // must match MediaDirectory character for character to switch to Link; a later path
            // elsewhere does not set Copy back.
            if( directory == RestoreMediaDialogPresenter.MediaDirectory)
            { 
                this.CopyType = MediaCopyType.Link;
            }
        }


        #region Overrides and implementations

        public override string ToString()
        {
            return (Media != null ? Media.ToString() : base.ToString());
        }

        public override bool Equals(object other)
        {
            return Equals(other as MissingMediaItem);
        }

        public bool Equals(MissingMediaItem other)
        {
            // Equal only when both items wrap non-null media that the media's own Equals finds
            // equal; a null other is never equal.
            return other != null && other.Media != null && this.Media != null && this.Media.Equals(other.Media);
        }

        public override int GetHashCode()
        {
            return this.Media != null ? this.Media.GetHashCode() : 0;
        }

        #endregion

        #endregion
    }

    #endregion

    #region MissingMediaItem collection class

    public class MissingMediaItemCollection : BindingList<MissingMediaItem>
    {
        #region Properties

        /// <summary>
        /// Linear scan; an empty collection gives false.
        /// </summary>
        internal bool HasSelected
        {
            get
            {
                foreach (MissingMediaItem item in this)
                {
                    if (item.Selected)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same scan over Restored; true once UpdateLocation has found any item's file.
        /// </summary>
        internal bool HasRestored
        {
            get
            {
                foreach (MissingMediaItem item in this)
                {
                    if (item.Restored)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion

        #region Constructors

        internal MissingMediaItemCollection()
            : base()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Null media, and media whose item cannot be built, are skipped without error, so the list
        /// may hold fewer items than were passed.
        /// </summary>
        internal void Add(IMedia media)
        {
            if (media == null)
            {
                return;
            }

            try
            {
                Add(new MissingMediaItem(media));
            }
            catch (NotSupportedException)
            {
                // NOOP
            }
            catch (System.Exception)
            {
            }
        }

        internal bool Delete(IMedia media)
        {
            if (media == null)
                return false;

            int index = 0;

            // After the loop, index is the first match or Items.Count when nothing matched; with
            // three items and no match it ends at 3 and the method returns false.
            for (index = 0; index < Items.Count; index++)
            {
                if (Items[index].Media.Equals(media))
                {
                    break;
                }
            }

            if (index >= Items.Count)
                return false;

            // RemoveItem tells bound lists of the removal, as BindingList does.
            RemoveItem(index);

            return true;
        }

        /// <summary>
        /// A null collection is ignored; each element goes through Add, so its skipping rules
        /// apply.
        /// </summary>
        internal void AddRange(ICollection<IMedia> collection)
        {
            if (collection != null)
            {
                foreach (IMedia media in collection)
                {
                    Add(media);
                }
            }
        }

        /// <summary>
        /// Returns the first item whose media ID equals id, or null when none does; ItemId gives
        /// the value to pass.
        /// </summary>
        internal MissingMediaItem FindItem(object id)
        {
            foreach (MissingMediaItem item in this)
            {
                if (item.Media.ID.Equals(id))
                {
                    return item;
                }
            }
            return null;
        }

        #endregion
    }

    #endregion
}
