using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Media.Properties;
using FTM.Media.Views.DragDrop;
using FTM.Media.Views.Drawing;
using FTM.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views.Internal
{
    /// <summary>
    /// Concrete implementation of some basic DragDrop operations defined in MediaListView.
    /// </summary>
    internal class MediaListViewDragDrop : MediaListViewCore
    {
        #region Constructors

        internal MediaListViewDragDrop()
        {
            // Always true, event if we cannot link or insert media because owner is undefined.
            this.AllowDrop = true;
        }
        #endregion

        #region Events

        internal event EventHandler<EventArgs<IMedia>> ItemsDragged;

        internal event EventHandler<EventArgs<IList<string>>> ItemsDropped;

        internal event EventHandler ItemsRelinking;

        internal event EventHandler ItemsRelinked;

        #endregion

        #region Properties

        internal IMediaContainer MediaContainer { get; set; }

        internal bool AllowDragIn
        {
            get { return this.AllowDrop && this.allowDragIn; }
            set { this.allowDragIn = value; }
        }

        internal bool AllowDragOut
        {
            get { return this.AllowDrop && this.allowDragOut; }
            set { this.allowDragOut = value; }
        }

        internal bool AllowDragMove
        {
            get { return this.AllowDrop && this.allowDragMove; }
            set { this.allowDragMove = value; }
        }

        internal bool AllowDragBetween
        {
            get { return this.AllowDrop && this.allowDragBetween; }
            set { this.allowDragBetween = value; }
        }

        private string OwnerName
        {
            get { return this.MediaContainer != null ? MediaContainer.ToString() : Name; }
        }

        private string DropTargetName
        {
            get { return this.MediaContainer is DataManager ? Resources.MediaDirectory : this.MediaContainer.ToString(); }
        }
        #endregion

        /// <summary>
        /// Defines a media format data format for serializing our private media cargo.
        /// See: http://support.microsoft.com/kb/817472 and http://www.lasthope.com/Support/KnowledgeBase/Articles/?Detail=58
        /// </summary>
        internal readonly static DataFormats.Format MediaFormat = new DataFormats.Format("MediaItem", 10001);

        #region Fields

        private DragItem draggedItem;
        private bool allowDragIn;
        private bool allowDragOut;
        private bool allowDragMove;
        private bool allowDragBetween;
        #endregion

        #region Event Handlers

        protected override void OnMouseDown(MouseEventArgs args)
        {
            base.OnMouseDown(args);

            ItemDragInit(args);
        }

        protected override void OnMouseMove(MouseEventArgs args)
        {
            base.OnMouseMove(args);

            if (Utils.IsOSVistaOrNewer())
            {
                ItemDragStart(args);
            }
        }

        protected override void OnMouseUp(MouseEventArgs args)
        {
            base.OnMouseUp(args);

            this.draggedItem = null; // draggedItem <- [item_x, startPoint] != null <=> next drag iteration
        }
        #endregion

        #region Event Handlers

        protected override void OnDragEnter(DragEventArgs args)
        {
            base.OnDragEnter(args);

            // Specific implementation for Windows Vista and above
            if (Utils.IsOSVistaOrNewer())
            {
                ItemDragEnter(args);
            }
            else
            {
                // For Windows XP, we only handle DataFormats.FileDrop
                if (this.AllowDragIn)
                {
                    if (args.Data.GetDataPresent(DataFormats.FileDrop))
                    {
                        args.Effect = DragDropEffects.Copy;
                    }
                    else
                    {
                        args.Effect = DragDropEffects.None;
                    }
                }
            }
        }

        protected override void OnDragLeave(EventArgs args)
        {
            base.OnDragLeave(args);

            if (Utils.IsOSVistaOrNewer())
            {
                ItemDragLeave(args);
            }
        }

        protected override void OnDragOver(DragEventArgs args)
        {
            base.OnDragOver(args);

            if (Utils.IsOSVistaOrNewer())
            {
                ItemDragOver(args);
            }
        }

        protected override void OnDragDrop(DragEventArgs args)
        {
            base.OnDragDrop(args);

            // Specific implementation for Windows Vista and above
            if (Utils.IsOSVistaOrNewer())
            {
                ItemDragDrop(args);
            }
            else
            {
                // For Windows XP, we only handle DataFormats.FileDrop
                if (this.AllowDrop)
                {
                    AcceptDroppedItems(args.Data);
                }
            }
        }
        #endregion

        #region Internal methods

        internal void ItemDragInit(MouseEventArgs args)
        {
            // We can start drag of a media item when:
            // (1) we drag out a media item (i.e. it gets linked/exported to a container)
            // (2) we move a media item inside a same container (i.e. it gets moved between columns)
            // (3) we drag a media item between different containers

            if (this.AllowDragOut || this.AllowDragMove || this.AllowDragBetween)
            {
                MediaItem mediaItem = GetItemAt(args.Location);
                if (mediaItem != null)
                {
                    this.draggedItem = new DragItem(mediaItem, args.Location);
                }
            }
        }

        internal void ItemDragStart(MouseEventArgs args)
        {
            if (args.Button == MouseButtons.Left &&
                this.draggedItem != null &&
                this.draggedItem.Item != null &&
                (Math.Abs(args.X - this.draggedItem.Location.X) > SystemInformation.DragSize.Width / 2 ||
                 Math.Abs(args.Y - this.draggedItem.Location.Y) > SystemInformation.DragSize.Height / 2))
            {
                if (this.AllowDragOut || this.AllowDragMove || this.AllowDragBetween)
                {
                    MediaItem mediaItem = this.draggedItem.Item;
                    if (mediaItem != null && mediaItem.Media != null)
                    {
                        // Prepare drag item data as a set of 2-tuples of specific data formats and corresponding data

                        // Use IMedia type as private data format for media between containers
                        // See: http://support.microsoft.com/kb/817472 and http://www.lasthope.com/Support/KnowledgeBase/Articles/?Detail=58
                        List<KeyValuePair<string, object>> data = new List<KeyValuePair<string, object>>();
                        data.Add(new KeyValuePair<string, object>(MediaListViewDragDrop.MediaFormat.Name, this.OwnerName));
                        if (this.AllowDragOut)
                        {
                            data.Add(new KeyValuePair<string, object>(DataFormats.FileDrop, new string[] {mediaItem.Media.Filename}));
                        }

                        if (this.SelectedCells != null && this.SelectedCells.Count > 0)
                        {
                            Size size = this.SelectedCells[0].Size;
                            Rectangle bounds = new Rectangle(0, 0, size.Width, size.Height);

                            DragItemDrawer drawer = new DragItemDrawer()
                                {
                                    Bounds = bounds,
                                    Font = this.Font,
                                    Media = mediaItem.Media,
                                    MediaSize = (int)mediaItem.MediaSize,
                                    BadgeValue = mediaItem.MediaBadgeValue,
                                };

                            Bitmap itemBmp = drawer.CreateItemWithShadow();

                            Point cursorOffset = new Point();
                            cursorOffset.X = size.Width / 2;
                            cursorOffset.Y = size.Height - 10;

                            // Specify allowed drag drop operations
                            DragDropEffects allowedEffect = DragDropEffects.None;
                            if (this.AllowDragIn || this.AllowDragOut)
                            {
                                allowedEffect |= DragDropEffects.Copy; // Export also view as the DragDropEffects.Copy behaviour
                            }

                            if (this.AllowDragBetween)
                            {
                                allowedEffect |= DragDropEffects.Link;
                            }

                            if (this.AllowDragMove)
                            {
                                allowedEffect |= DragDropEffects.Move;
                            }

                            DragSourceHelper.DoDragDrop(this, itemBmp, cursorOffset, allowedEffect, data.ToArray());
                        }
                    }
                }
            }
        }

        internal void ItemDragEnter(DragEventArgs args)
        {
            if (this.AllowDrop)
            {
                Point p = new Point(args.X, args.Y);

                // Define data formats that we can handle, i.e. the incoming data that we allow to be dropped into our control.

                // First, we check whether drag data contains an IMedia type or not, for dragging media between containers.
                // This check can only be part of the object itself, i.e. not depend on whether the "MediaContainer" has defined or not.
                // See: http://support.microsoft.com/kb/817472 and http://www.lasthope.com/Support/KnowledgeBase/Articles/?Detail=58
                if (args.Data.GetDataPresent(MediaListViewDragDrop.MediaFormat.Name))
                {
                    string dropTarget = args.Data.GetDataEx(MediaListViewDragDrop.MediaFormat.Name) as string;
                    if (!string.IsNullOrEmpty(dropTarget) && dropTarget != this.OwnerName)
                    {
                        args.Effect = args.AllowedEffect & DragDropEffects.Link; // Consider only relink between containers
                        if (this.MediaContainer != null)
                        {
                            DropTargetHelper.DragEnter(this, args.Data, p, args.Effect, Resources.DragLinkMessage, this.DropTargetName);
                        }
                        else
                        {
                            DropTargetHelper.DragEnter(this, args.Data, p, args.Effect);
                        }
                    }
                    else
                    {
                        if (this.AllowDragOut)
                        {
                            args.Effect = DragDropEffects.None;
                            DropTargetHelper.DragEnter(this, args.Data, p, args.Effect);
                        }
                        else
                        {
                            args.Effect = args.AllowedEffect & DragDropEffects.Move; // Consider only move locally

                            DropTargetHelper.DragEnter(this, args.Data, p, args.Effect);
                        }
                    }
                }
                else
                {
                    // Second, we check whether drag data contains a DataFormat.FileDrop data format, for dragging local media files from Explorer (or other app).
                    // This file system check can only be part of the object itself, i.e. not depend on whether the "MediaContainer" has defined or not.
                    if (this.AllowDragIn && args.Data.GetDataPresent(DataFormats.FileDrop))
                    {
                        args.Effect = args.AllowedEffect & DragDropEffects.Copy; // Consider only copying of media files
                        if (this.MediaContainer != null)
                        {
                            // Show drag drop image with additional text on drag data sent from outside to our container
                            DropTargetHelper.DragEnter(this, args.Data, p, args.Effect, Resources.DragCopyMessage, this.DropTargetName);
                        }
                        else
                        {
                            DropTargetHelper.DragEnter(this, args.Data, p, args.Effect, Resources.DragCopyMessage, Resources.DragInsertMessage);
                        }
                    }
                    else
                    {
                        // If no known data exists to drag drop with we don't allow it.
                        args.Effect = DragDropEffects.None;

                        DropTargetHelper.DragEnter(this, args.Data, p, args.Effect);
                    }
                }
            }
        }

        internal void ItemDragLeave(EventArgs args)
        {
            if (this.AllowDragBetween && ItemsRelinking != null)
            {
                ItemsRelinking(this, args);
            }

            DropTargetHelper.DragLeave(this);
        }

        internal void ItemDragOver(DragEventArgs args)
        {
            Point p = new Point(args.X, args.Y);

            DropTargetHelper.DragOver(p, args.AllowedEffect);
        }

        internal void ItemDragDrop(DragEventArgs args)
        {
            if (this.AllowDrop)
            {
                Point p = new Point(args.X, args.Y);

                // First, we check whether drag data contains an IMedia type or not, for drag media between containers.
                // This check can only be part of the object itself, i.e. not depend on whether the "MediaContainer" has defined or not.
                // See: http://support.microsoft.com/kb/817472 and http://www.lasthope.com/Support/KnowledgeBase/Articles/?Detail=58
                if (args.Data.GetDataPresent(MediaListViewDragDrop.MediaFormat.Name))
                {
                    string dropTarget = args.Data.GetDataEx(MediaListViewDragDrop.MediaFormat.Name) as string;
                    if (!String.IsNullOrEmpty(dropTarget) && dropTarget != this.OwnerName)
                    {
                        args.Effect = args.AllowedEffect & DragDropEffects.Link; // Consider only relink between containers

                        DropTargetHelper.Drop(args.Data, p, args.Effect);
                        LinkDraggedItems(args.Data);
                    }

                    // Otherwise use Move to move view items
                    else
                    {
                        args.Effect = args.AllowedEffect & DragDropEffects.Move; // Consider only move locally

                        DropTargetHelper.Drop(args.Data, p, args.Effect);
                        if (this.AllowDragMove || this.AllowDragBetween)
                        {
                            MoveDraggedItems(p);
                        }
                    }
                }
                else
                {
                    // Second, we check whether drag data contains a DataFormat.FileDrop data format, for drag media from Explorer (or other app).
                    // This file system check can only be part of the object itself, i.e. not depend on whether the "MediaContainer" has defined or not.
                    if (args.Data.GetDataPresent(DataFormats.FileDrop))
                    {
                        args.Effect = args.AllowedEffect & DragDropEffects.Copy; // Consider only copying of media files

                        DropTargetHelper.Drop(args.Data, p, args.Effect);
                        AcceptDroppedItems(args.Data);
                    }
                    else
                    {
                        // If no known data exists to drag drop with, then do not accept the drop.
                        args.Effect = DragDropEffects.None;

                        DropTargetHelper.Drop(args.Data, p, args.Effect);
                    }
                }
            }
        }
        #endregion

        #region Private methods

        private void MoveDraggedItems(Point point)
        {
            // Get the new position where the media item should be droped to ...
            MediaItem mediaItem = GetItemAt(this.PointToClient(point));

            if (this.ItemsDragged != null)
            {
                if (mediaItem != null && mediaItem.Media != null)
                {
                    ItemsDragged(this, new EventArgs<IMedia>(mediaItem.Media));
                }
            }
        }

        private void AcceptDroppedItems(IDataObject data)
        {
            // If drop data exists as FileDrop, we try to insert media from dropped filenames.
            string[] files = data.GetData(DataFormats.FileDrop) as string[];
            if (files != null)
            {
                if (this.ItemsDropped != null)
                {
                    ItemsDropped(this, new EventArgs<IList<string>>(files));
                }
            }
        }

        private void LinkDraggedItems(IDataObject data)
        {
            // If drop data exists as a IMedia object we try to link the media to a new owner.
            if (this.ItemsRelinked != null)
            {
                ItemsRelinked(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
