/*
 * Shows the restore-missing-media dialog in the "ModalWindows" workspace, then publishes events
 * about the outcome. The media selection is read from WorkItem state before the dialog is shown.
 * After it returns, and unless the search was cancelled or nothing was listed, the media of
 * restored items goes out through MediaChanged and the saved selection through MediaSelected.
 */
using System;
using System.Collections.Generic;
using TaldaTor.Shared.Interfaces;
using FTM.Shared;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace FTM.Media.Views
{
    /// <summary>Manager for dialog for restore missing media</summary>
    public class RestoreMediaDialogController : WorkItemController
    {
        #region Private members

        /// <summary>
        /// Created on the first Run and reused on later runs, so its ItemCollection and
        /// SearchCancelled reflect the latest showing.
        /// </summary>
        private RestoreMediaDialog restoreDialog;
        
        #endregion Private members

        #region Public properties
        
        [EventPublication("MediaSelected")]
        public event EventHandler<MediaEventArgs> MediaSelected;
        [EventPublication("MediaChanged")]
        public event EventHandler<EventArgs<Tuple<MediaEventArgs,bool>>> MediaChanged;

        #endregion Public properties

        #region Public methods
        
        public override void Run()
        {
            if (restoreDialog == null) {
                restoreDialog = WorkItem.Items.AddNew<RestoreMediaDialog>();
            }

            IList<IMedia> selection = WorkItem.State["SelectedMedia"] as IList<IMedia>;

            WorkItem.Workspaces["ModalWindows"].Show(restoreDialog);

            if (restoreDialog.ItemCollection != null && !restoreDialog.SearchCancelled) {

                var copiedMedia = new MediaEventArgs();

                // Only items marked Restored are collected. If none are, MediaChanged still fires
                // with an empty media list.
                foreach (MissingMediaItem item in restoreDialog.ItemCollection)
                {
                    if (item.Restored) {
                        copiedMedia.Media.Add(item.Media);
                    }
                }

                if (MediaChanged != null) {
                    MediaChanged(this, new EventArgs<Tuple<MediaEventArgs,bool>>(Tuple.Create(copiedMedia,true)));
                }


                // Fires after MediaChanged, so subscribers receive the restored media before the
                // selection is announced again.
                if (selection != null && MediaSelected != null) {
                    MediaSelected(this, new MediaEventArgs(selection));
                }

            }
        }

        #endregion Public methods
    }
}
