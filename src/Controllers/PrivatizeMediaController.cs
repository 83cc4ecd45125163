/*
 * Toggles the privacy flag on every selected media item and announces the change. Run copies the
 * selection, decides the new value from it, and writes the flags inside a CommandEditMedia and a
 * NextDB transaction with update operations suspended. After committing it raises MediaPrivatized
 * with the copied list.
 */
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using DataManager = FTM.Data.DataManager;

namespace FTM.Media.Controllers
{
    public class PrivatizeMediaController : WorkItemController
    {
        #region Event Publications
        [EventPublication(Topics.MediaPrivatized)]
        public event EventHandler<MediaEventArgs> MediaPrivatized;
        #endregion

        #region Dependancy and State Injections
        [ServiceDependency]
        public IDataService DataService { get; set; }

        [State(StateConstants.SelectedMediaContainer)]
        public IMediaContainer MediaContainer { get; set; }

        [State(StateConstants.SelectedMedia)]
        public IList<IMedia> MediaList { get; set; }

        [State(StateConstants.MediaSupressWarnings)]
        public bool SupressWarnings { get; set; }
        #endregion

        public override void Run()
        {
            if (MediaList != null && MediaList.Count > 0)
            {
                // A copy keeps the edited set and the event argument fixed even if the state list
                // is replaced meanwhile.
                var currentMedia = new List<IMedia>(MediaList);
                // If every item is private all become public; otherwise all become private, e.g.
                // two private and one public item all end up private.
                bool allPrivate = currentMedia.All(media => media.IsPrivate);

                using (var command = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<FTM.Data.Commands.Media.CommandEditMedia>(currentMedia))
                {
                    var db = ((DataManager)DataService).NextDB;
                    // The using declaration disposes the transaction at the end of the command
                    // block, and Commit is skipped when setting a flag throws.
                    using var commit = db.BeginTransaction();
                    db.SuspendUpdateOperations();
                    try
                    {
                        foreach (var media in currentMedia)
                        {
                            media.IsPrivate = !allPrivate;
                        }
                    }
                    finally
                    {
                        // Resumed in the finally block so a failure while setting flags cannot
                        // leave NextDB updates suspended.
                        db.ResumeUpdateOperations();
                    }

                    // Committed only after updates are resumed, and the event below is raised only
                    // after the command is disposed.
                    commit.Commit();
                }

                MediaPrivatized?.Raise(this, new MediaEventArgs(currentMedia));
            }
        }
    }
}
