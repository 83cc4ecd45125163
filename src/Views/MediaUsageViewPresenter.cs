using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using FTM.Shared;
using TaldaTor.Shared.CustomDataProviders;
using TaldaTor.Shared.Interfaces;
using FTM.Data;
using FTM.Data.Sort;
using FTM.Media.Views;


namespace FTM.Media.Views
{
  /// <summary>
  /// Provides the user interface logic for <see cref="MediaUsageView"/>.
  /// </summary>
  public class MediaUsageViewPresenter : Presenter<MediaUsageView>
  {
    #region DataService

    /// <summary>
    /// Get and sets the data service to use when retrieving information
    /// </summary>
		[ServiceDependency]
		public IDataService DataService { get; set; }

    #endregion // DataService

    #region MediaItem

    /// <summary>
    /// Gets or sets the media to find usage for.
    /// </summary>
    /// <value>The media.</value>
		internal IMedia MediaItem { get; set; }

    #endregion // MediaItem

    /// <summary>
    /// Create an instance of the <see cref="MediaUsageViewPresenter" /> class
    /// </summary>
    public MediaUsageViewPresenter()
    {
    }

    #region Methods

    /// <summary>
    /// Creates an IMediaLinksSortedByOwnerList of media links.
    /// </summary>
    /// <returns>List of media links.</returns>
    internal async System.Threading.Tasks.Task<IMediaLinksSortedByOwnerList>  CreateLinksList(string personNameFormat)
    {
      IMediaLinksSortedByOwnerList mediaLinks = null;

      // Create new list
      if (this.MediaItem != null)
      {
        mediaLinks = await DataService.Media.GetReferencesSortedByOwnerTitle((int) MediaItem.ID,
          personNameFormat);
      }
      else
      {
        mediaLinks = new FtmEmptyMediaLinksSortedByOwnerList();
      }

      return mediaLinks;
    }

    /// <summary>
    /// Deletes the links from the linking collection.
    /// </summary>
    internal void DeleteLinks(List<MediaLinkData> collection, bool delete)
    {
      // Get Handle to active Work Item
      var activeWorkItem = ((WorkItemActivationService) WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
      FTM.Shared.MediaLinkCollection links = new FTM.Shared.MediaLinkCollection(collection.Count);
      foreach (var item in collection)
      {
        var mediaLink = new FTM.Shared.MediaLink();
        mediaLink.Owner = GetLinkedObject(item);
        mediaLink.Fact = GetFactObject(item);
        mediaLink.Media = GetMediaObject(item);
        links.Add(mediaLink);
      }

      // Create a new scope and supply the needed data
      using (new VolatileState(activeWorkItem.State))
      {
        // Supply data needed
        List<IMedia> mediaList = new List<IMedia>(1);
        mediaList.Add(this.MediaItem);
        activeWorkItem.State["SelectedMedia"] = mediaList;
        activeWorkItem.State["MediaLinksCollection"] = links;
        activeWorkItem.State["MediaDeleteItems"] = delete;

        // Make request
        activeWorkItem.Commands["MediaUnlinkAllMedia"].Execute();
      }
    }

    /// <summary>
    /// Returns the object that's linked to this media link
    /// </summary>
    /// <param name="item">Data</param>
    /// <returns>Object</returns>
    internal object GetLinkedObject(MediaLinkData item)
    {
      object linkedItem = null;
      if (item.OwnerType == typeof(IPerson))
      {
        // Person
        linkedItem = this.DataService.People.Get(item.OwnerId);
      }
      else if (item.OwnerType == typeof(IRelationship))
      {
        // Relationship
        linkedItem = this.DataService.Relationships.Get((RelationshipID) item.OwnerId);
      }
      else if (item.OwnerType == typeof(ICitation))
      {
        // Source
        linkedItem = this.DataService.Citations.Get((SourceID) item.OwnerId);
      }
      else if (item.OwnerType == typeof(IMasterSource))
      {
        // Source
        linkedItem = this.DataService.MasterSources.Get((SourceID) item.OwnerId);
      }

      return linkedItem;
    }

    /// <summary>
    /// Returns the media that's linked to this media link
    /// </summary>
    /// <param name="item">Data</param>
    /// <returns>Media</returns>
    internal IMedia GetMediaObject(MediaLinkData item)
    {
      return this.DataService.Media.Get((MediaID) item.MediaFileId);
    }

    /// <summary>
    /// Returns the fact that's linked to this media link
    /// </summary>
    /// <param name="item">Data</param>
    /// <returns>Fact</returns>
    internal IFact GetFactObject(MediaLinkData item)
    {
      IFact fact = null;

      if (item.FactId > 0)
      {
        fact = this.DataService.Facts.Get((FactID) item.FactId);
      }

      return fact;
    }

    #endregion // Methods
  }
}
