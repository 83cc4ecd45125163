/*
 * Saves a story's files into a media container after the user has a chance to rename them. Run
 * hands the file names to a child work item driven by RenameAndCopyMediaController, then reads
 * back the file list and categories that work item left in its state and passes the files to
 * AddItems. Both inputs come from the parent work item's state, so Run does nothing unless the
 * container is set and the list has at least one entry.
 */
using System;
using System.Collections.Generic;
using TaldaTor.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.Media.Views
{
    /// <summary>
    /// This controller saves the MediaFiles passed in the work item
    /// after asking the user if they want to rename them.
    /// </summary>
    public class SaveStoryController : FTM.Media.Controllers.AddMediaController
    {
        [State("SelectedMediaContainer")]
        public IMediaContainer MediaContainer
        {
            get;
            set;
        }

        [State("SelectedMediaFiles")]
        public IList<String> SelectedFiles
        {
            get;
            set;
        }

        public bool SavedFiles
        {
            get;
            private set;
        }

        public SaveStoryController()
        {
        }

        public override void Run()
        {
            if (MediaContainer != null && SelectedFiles != null && SelectedFiles.Count > 0)
            {
                ControlledWorkItem<RenameAndCopyMediaController> workItem = WorkItem.WorkItems.AddNew<ControlledWorkItem<RenameAndCopyMediaController>>();
                workItem.State["SelectedMediaFiles"] = SelectedFiles;
                workItem.Controller.DialogTitle = FTM.Media.Properties.Resources.SmartStorySaveTitle;
                workItem.Controller.FilePrompt = FTM.Media.Properties.Resources.SmartStorySavePrompt;
                workItem.Run();

                // Results are read from the child's state before Terminate is called. A null file
                // list means nothing is added and SavedFiles stays false.
                categoryList = workItem.State["SelectedCategories"] as IList<String>;
                IList<String> selectedFiles = workItem.State["SelectedMediaFiles"] as IList<String>;
                workItem.Terminate();

                if (selectedFiles != null)
                {
                    AddItems(selectedFiles, MediaContainer, true);
                    // True only when the inherited SelectedMedia is set once AddItems returns.
                    SavedFiles = (SelectedMedia != null);

                }
            }
        }
    }
}
