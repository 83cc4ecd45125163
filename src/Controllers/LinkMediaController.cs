/*
 * Links the selected media to one or more selected media containers (people, facts, citations,
 * relationships, master sources) and announces each new link. Run works in two phases: for each
 * media item it checks every target container for an existing link in NextDB and collects the
 * media still to be linked into per-container lists keyed by container ID. It then runs one
 * CommandLinkMedia over all linked media and calls the Media.Link business rule per container.
 * GetDdDataObject and GetIdFromMediaContainer translate a container into its database object and
 * integer ID for these lookups. Finally the media that got at least one link replace the work
 * item's "SelectedMedia" state.
 */
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Data.DF;
using FTM.Data.NextDB.Managers;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FTM.Media.Controllers
{
    public class LinkMediaController : WorkItemController
    {
        #region event publications
        [EventPublication(Topics.MediaLinkAdded)]
        public event EventHandler<MediaEventArgs> MediaLinkAdded;

        [EventPublication(Topics.MediaChanged)]
        public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;
        #endregion

        #region - Private Members -
        private Dictionary<MediaID, SourceID> sourceMedia;
        #endregion

        #region ctor
        public LinkMediaController()
        {
            sourceMedia = new Dictionary<MediaID, SourceID>();
        }
        #endregion

        #region Dependancy and State Injections
        [ServiceDependency]
        public IDataService DataService { get; set; }

        [State(StateConstants.SelectedMediaContainer)]
        public IMediaContainer MediaContainer { get; set; }

        [State(StateConstants.SelectedMediaContainerList)]
        public IList<IMediaContainer> MediaContainerList { get; set; }

        [State(StateConstants.SelectedMedia)]
        public IList<IMedia> MediaList { get; set; }

        [State(StateConstants.MediaSupressWarnings)]
        public bool SupressWarnings { get; set; }
        #endregion

        /// <summary>
        /// Returns null when the data service is not a DataManager or the object is none of the
        /// five handled types, which makes Run stop.
        /// </summary>
        private Data.DB.IDbDataObject GetDdDataObject(object ftmObject)
        {
            if (DataService is not DataManager dm)
            {
                return null;
            } 

            if (ftmObject is IPerson person)
            {
                return dm.NextDB.DbPersonManager.Get(person.ID);
            }

            if (ftmObject is ICitation citation)
            {
                return dm.NextDB.DbCitationManager.Get(citation.ID);
            }

            if (ftmObject is IFact fact)
            {
                return dm.NextDB.DbFactManager.Get(fact.ID);
            }

            if (ftmObject is IRelationship relat)
            {
                return dm.NextDB.DbRelationshipManager.Get(relat.ID);
            }

            if (ftmObject is IMasterSource msource)
            {
                return dm.NextDB.DbMasterSourceManager.Get(msource.ID);
            }

            return null;
        }

        public override void Run()
        {
            // A single selected container takes precedence; the container list is used only when
            // no single container is set.
            if (MediaContainer != null || MediaContainerList?.Count > 0 )
            {
                if (MediaList != null && MediaList.Count > 0)
                {
                    IList<IMedia> linkedMedia = new List<IMedia>(MediaList.Count);
                    IMedia media = null;
                    string errorString = string.Empty;
                    bool supressResele = false;

                    // Normalizes both cases to one list so the rest of Run handles one or many
                    // targets the same way.
                    IList<IMediaContainer> mediaContainers = (MediaContainer == null) ? MediaContainerList : new List<IMediaContainer> { MediaContainer };

                    // Maps a container ID to the media to be linked to that container; filled in
                    // the first phase and read in the second.
                    Dictionary<int, IList<IMedia>> mediaByMediaContainerList = new Dictionary<int, IList<IMedia>>();

                    for (int n = 0; n < MediaList.Count; n++)
                    {
                        media = MediaList[n];
                        supressResele = false;

                        bool linkItem = false;
                        // FindMediaHelper decides whether this item takes part at all; a false
                        // result leaves it unlinked, and its out flag requests a MediaChanged
                        // event later.
                        if (FindMediaHelper.FindMedia(WorkItem, media, out supressResele))
                        { 
                            var mediaLinkManager = (DataService as DataManager)?.NextDB.DbMediaLinkManager;
                            foreach (var mc in mediaContainers )
                            { 
                                var mediaContainerID = GetIdFromMediaContainer(mc);
                                if (!mediaByMediaContainerList.TryGetValue(mediaContainerID, out IList<IMedia> mediaList))
                                {
                                    mediaList = new List<IMedia>();
                                    mediaByMediaContainerList.Add(mediaContainerID, mediaList);
                                }

                                var targetObj = GetDdDataObject(mc);
                                // A null media item or an unresolvable container ends the whole
                                // Run at once, so nothing is linked and the "SelectedMedia" state
                                // is not rewritten.
                                if (media is null || targetObj is null)
                                {
                                    return;
                                }

                                // An existing link in NextDB means this pair is skipped; the
                                // message text is chosen by container type.
                                if (mediaLinkManager?.GetMediaLink(media.ID, targetObj) is not null)
                                {
                                    if (mc is IFact)
                                    {
                                        errorString = GlobalStrings.LinkToMediaExistsFact;
                                    }
                                    else if (mc is IPerson)
                                    {
                                        errorString = GlobalStrings.LinkToMediaExistsPerson;
                                    }
                                    else if (mc is ICitation)
                                    {
                                        errorString = GlobalStrings.LinkToMediaExistsSource;
                                    }
                                    else
                                    {
                                        errorString = GlobalStrings.LinkToMediaExistsGeneric;
                                    }

                                    if (!SupressWarnings)
                                    {
                                        // The message box appears only for a single target
                                        // container; with a container list duplicates are skipped
                                        // silently.
                                        if( (MediaContainerList?.Count ?? 0) == 0 )
                                            MessageBox.Show(errorString, GlobalStrings.LinkToMediaExistsCapation);
                                    }
                                }
                                else
                                {
                                    if (supressResele)
                                    {
                                        MediaChanged.Raise(this, new EventArgs<Tuple<MediaEventArgs, bool>>(Tuple.Create(new MediaEventArgs(MediaContainer, new List<IMedia> { media }), true)));
                                    }
                                    // The item is queued for this container only, and linkItem
                                    // marks it for linkedMedia if at least one container accepts
                                    // it.
                                    mediaList.Add(media);
                                    linkItem = true;
                                }
                            }
                        }
                        if (linkItem)
                        {
                            linkedMedia.Add(media);
                        }
                    }

                    // Nothing is linked or announced when no pair was new.
                    if (linkedMedia.Count > 0 && mediaContainers.Count > 0)
                    {
                        // A single container uses the overload that names it; several containers
                        // use the overload given only their count.
                        using (var linkMediaCommand = ((mediaContainers.Count == 1) ? MediaCommandCreator.Create<CommandLinkMedia>(linkedMedia, mediaContainers.FirstOrDefault()) : MediaCommandCreator.Create<CommandLinkMedia>(linkedMedia, mediaContainers.Count)))
                        {
                            foreach (var mediaContainer in mediaContainers )
                            {
                                var mediaContainerID = GetIdFromMediaContainer(mediaContainer);
                                // Containers whose bucket is missing or empty are skipped, so
                                // MediaLinkAdded fires only for containers that received media.
                                if ( mediaByMediaContainerList.TryGetValue(mediaContainerID, out var mediaList) && mediaList != null && mediaList.Count > 0)
                                { 
                                    FTM.Data.BusinessRules.Media.Link(mediaContainer, mediaList);
                                    MediaLinkAdded?.Raise(this, new MediaEventArgs(mediaContainer, mediaList));
                                }
                            }
                        }
                    }
                    // Null rather than an empty list is stored when nothing was linked.
                    WorkItem.State["SelectedMedia"] = linkedMedia.Any() ? linkedMedia : null;
                }
            }
        }
 
        /// <summary>
        /// Returns the ID of the five known container types and 0 for null or any other type.
        /// </summary>
        private int GetIdFromMediaContainer(IMediaContainer mediaContainer)
        {
            if( mediaContainer is null )
            {
                return 0;
            }
            if (mediaContainer is IFact fact )
            {
                return fact.ID;
            }
            if (mediaContainer is IPerson person)
            {
                return person.ID;
            }
            if (mediaContainer is ICitation citation)
            {
                return citation.ID;
            }
            if (mediaContainer is IRelationship relat)
            {
                return relat.ID;
            }
            if (mediaContainer is IMasterSource msource)
            {
                return msource.ID;
            }
            return 0;
        }
    }
}
