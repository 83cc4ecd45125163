/*
 * Unlinks media from a container. When SupressWarnings is set it unlinks directly; otherwise it
 * places the selection in the active work item's state and runs the MediaViewUsage command.
 * UnlinkItems is shared with derived controllers: it wraps the business-rule unlink in a
 * CommandUnlinkMedia scope and then raises ContainerMediaChanged and MediaLinkDeleted with the
 * same container and list.
 */
using System;
using System.Collections.Generic;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.CompositeUI.EventBroker;
using FTM.Data.BusinessRules;
using Microsoft.Practices.CompositeUI;
using FTM.Shared;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using Microsoft.Practices.CompositeUI.Services;

namespace FTM.Media.Controllers
{
    public class UnlinkMediaController : DeleteMediaController
    {
        [EventPublication("ContainerMediaChanged")]
        public event EventHandler<MediaEventArgs> ContainerMediaChanged;

        [EventPublication("MediaLinkDeleted")]
        public event EventHandler<MediaEventArgs> MediaLinkDeleted;

        [State("MediaLinksCollection")]
        public MediaLinkCollection LinkCollection { get; set; }

        public override void Run()
        {
            if (MediaList == null || MediaList.Count == 0)
                return;

            if (SupressWarnings)
            {
                UnlinkItems(MediaContainer, MediaList);
                return;
            }

            // The cast requires the registered activation service to be a
            // WorkItemActivationService; any other implementation throws InvalidCastException.
            var workitem = ((WorkItemActivationService)WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            // The selection, the container and a true MediaAllowLinking flag are written inside
            // this VolatileState scope before MediaViewUsage executes.
            using (new VolatileState(workitem.State))
            {

                workitem.State["SelectedMedia"] = MediaList;
                workitem.State["SelectedMediaContainer"] = MediaContainer;
                workitem.State["MediaAllowLinking"] = true;
                workitem.Commands["MediaViewUsage"].Execute();
            }

        }

        protected void UnlinkItems(IMediaContainer mediaContainer, IList<IMedia> mediaList)
        {
            using (MediaCommandCreator.Create<CommandUnlinkMedia>(mediaList, mediaContainer))
            {
                FTM.Data.BusinessRules.Media.Unlink(mediaContainer, mediaList);
                // Both events fire after Unlink returns and while the command scope is still open;
                // each is skipped when it has no subscribers.
                ContainerMediaChanged?.Invoke(this, new MediaEventArgs(mediaContainer, mediaList));

                MediaLinkDeleted?.Invoke(this, new MediaEventArgs(mediaContainer, mediaList));
            }
        }

        /// <summary>
        /// Wraps one media item in a list of capacity 1, for calls that take a list.
        /// </summary>
        protected IList<IMedia> MediaToList(IMedia mediaItem)
        {
            IList<IMedia> mediaList = new List<IMedia>(1);
            mediaList.Add(mediaItem);
            return mediaList;
        }
    }
}
