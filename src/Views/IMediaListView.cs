using System.Collections.Generic;
using FTM.Data.Sort;
using MyFamily.Shared.Interfaces;
using FTM.Shared;
using Microsoft.Practices.SmartClient;
using FTM.Media.Views.Internal;
using System.Windows.Forms;
using System.Collections;
using System.Threading.Tasks;

namespace FTM.Media.Views
{
    /// <summary>
    /// This interface defines the IMediaListView contract. IMediaListViews provide a view
    /// of IMedia items in a list.
    /// </summary>
    public interface IMediaListView
    {
        #region PROPERTY: MediaContainer

        /// <summary>
        /// Reference to the parent media container which holds the list of media.
        /// </summary>
        IMediaContainer MediaContainer { get; set; }
        #endregion

        #region PROPERTY: SelectedItems

        /// <summary>
        /// Reference to the selected media items in the view.
        /// </summary>
        IList<IMedia> SelectedItems { get; set; }
        #endregion

        #region PROPERTY: MediaCollection

        /// <summary>
        /// Reference to the collection of media objects contained in the view.
        /// </summary>
        IMediaCollection MediaCollection { get; }
        #endregion

        #region PROPERTY: ImageSize

        /// <summary>
        /// Indicates the size of the images displayed in the list.
        /// </summary>
        MediaSize ImageSize { get; set; }
        #endregion

        #region PROPERTY: SelectFirstItem

        bool SelectFirstItem { get; set; }
        bool ShowDetailsView { get; set; }
        bool AllowEdit       { get; set; }
        bool AllowDelete     { get; set; }
        bool AllowViewDetails{ get; set; }
        bool AllowDragIn { get; set; }
        bool AllowDragOut { get; set; }
        bool AllowDragMove { get; set; }
        bool AllowDragBetween { get; set; }
        bool AllowDrop { get; set; }
        bool ShowContextMenu { get; set; }
        bool ShowToolTips { get; set; }
        bool PublishEvents { get; set; }
        bool MultipleSelect { get; set; }
        bool ShowUsageInsteadOfUnlink { get; set; }
        bool IgnoreSavedMediaSize { get; set; }
        #endregion

        #region METHOD: InitializeView

        /// <summary>
        /// Initializes the media list view. Any media listed in the collection will be
        /// displayed once this method is called.
        /// </summary>
        Task InitializeView(IFtmMediaSortedList collection, IList<IMedia> selected);
        #endregion
        #region METHOD: InitializeToolTips

        /// <summary>
        /// Inits the tool tip text boxes to our custom FTM tool tips. We had to move
        /// these out of the init view cause it was possible to init view more than
        /// once. This method must be called after init view.
        /// </summary>
        void InitializeToolTips(int delay, int duration);
        #endregion

        #region METHOD: ChangeThumbSize

        /// <summary>
        /// This method was added to allow people to change the thumbnail size by clicking
        /// the thumbnail size buttons. It causes this media list view to display the new
        /// previews.
        /// </summary>
        void ChangeThumbSize(MediaSize size);
        #endregion

        #region METHOD: UpdateMedia

        /// <summary>
        /// This function will force updates to the associated media item. It will send an
        /// update event. Typically a container, a media viewer, etc.
        /// 
        /// media: Represents the media obj to be updated. If refresh is false, it represents
        ///        the new item values, otherwise it represents the updated DB row.
        /// refresh: Indicates whether the media db object should be reloaded. If I set this
        ///        false I am indicating that the media in question is a fresh instance which
        ///        doesn't need to be reloaded (i.e. a new media object or the result of a
        ///        swab operation...).
        /// </summary>
        void UpdateMedia(IMedia media, bool refresh);

        /// <summary>
        /// This function will attempt to update the media view associated with the medaId
        /// passed in. There is search code associated with this function so it should work
        /// even on lists that use a weird DF.
        /// </summary>
        void UpdateMediaView(int mediaId);

        /// <summary>
        /// Updates all the items in the list.
        /// </summary>
        void UpdateMedia(IList<IMedia> mediaList);
        #endregion

        #region METHOD: MoveItemsUp

        /// <summary>
        /// Moves any selected items up one index in the list.
        /// </summary>
        void MoveItemsUp();
        #endregion
        #region METHOD: MoveItemsDown

        /// <summary>
        /// Moves any selected items down one index in the list.
        /// </summary>
        void MoveItemsDown();
        #endregion
        #region METHOD: MoveItemsFirst

        /// <summary>
        /// Moves any selected items to the beginning of the list.
        /// </summary>
        void MoveItemsFirst();
        #endregion
        #region METHOD: MoveItemsLast

        /// <summary>
        /// Moves any selected items to the end of the list.
        /// </summary>
        void MoveItemsLast();
        #endregion
        #region METHOD: RemoveItems

        /// <summary>
        /// Removes any selected items from the list.
        /// </summary>
        void RemoveItems();
        #endregion
        #region METHOD: SortItems

        /// <summary>
        /// Sorts all the items in the list.
        /// </summary>
        void SortItems(SortOrder order);
        #endregion

        void AddMedia();
        void LinkMedia();
        void ScanMedia();
        void ShowDetails();
        void OpenMedia();
        void UnlinkMedia();
        void ShowUsage();

        void RefreshView();

        #region METHOD: ShowBusy

        /// <summary>
        /// This function allows the caller to display a centered spinner across the bounds
        /// of the media list as well as a message saying 'Loading'.
        /// </summary>
        void ShowBusy(bool isShow);
        #endregion
    }
}
