/*
 * Toggles the watermark on the selected media. When every item already has a WatermarkId, all of
 * them are cleared; otherwise all of them get the id returned by the database watermark manager.
 * The edits run inside one CommandEditMedia scope, and MediaWatermarkUsed is raised afterwards
 * with the edited list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Data.NextDB.Managers;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Services;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.Media.Controllers
{
    public class UseWatermarkMediaController : WorkItemController
    {
        [EventPublication("MediaWatermarkUsed")]
        public event EventHandler<MediaEventArgs> MediaWatermarkUsed;

        [ServiceDependency]
        public IDataService DataService { get; set; }

        [State("SelectedMediaContainer")]
        public IMediaContainer MediaContainer { get; set; }

        [State("SelectedMedia")]
        public IList<IMedia> MediaList { get; set; }

        public override void Run()
        {
            if (MediaList != null && MediaList.Count > 0)
            {
                // The loop works on a copy, so changes to the state list cannot disturb it.
                var mediaList = new List<IMedia>(MediaList);

                var dataManager = WorkItem.Services.Get<IDataService>() as DataManager;
                var watermarkManager = dataManager?.NextDB.DbWatermarkManager;
                // Example: with three items, two of them watermarked, this is false, so all three
                // get the id. If the data service is not a DataManager, the manager is null and
                // every WatermarkId is set to null.
                var removingFromMedia = mediaList.All(media => media.WatermarkId != null);
                using (MediaCommandCreator.Create<CommandEditMedia>(mediaList, null))
                {
                    foreach (var mediaItem in mediaList)
                        mediaItem.WatermarkId = removingFromMedia ? null : watermarkManager?.GetWatermarkIdByName();
                }

                MediaWatermarkUsed?.Invoke(this, new MediaEventArgs(mediaList));
            }
        }
    }
}
