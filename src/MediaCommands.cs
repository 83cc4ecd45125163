/*
 * Sets the status of the media commands held in the root work item's command collection from flags
 * describing the current view. ChangeStatus works out each command's status from those flags when
 * editing is allowed, and otherwise hands off to UpdateStatus to disable the whole set. After
 * either branch it sets MediaViewDetails, so that one command follows the selection even in
 * read-only mode. UpdateStatus can also be called on its own to force every command it lists to a
 * single status.
 */
using FTM.Media.Views.Helpers;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using MyFamily.Shared.Interfaces;

namespace FTM.Media
{
    public static class MediaCommands
    {
        /// <summary>
        /// Gates commands on how much is selected. For example, with hasSelected true,
        /// hasMulitpleSelected false and hasMissingMedia false, Rename, Print Report and Refresh
        /// Thumbnail are enabled. With a multiple selection, those three are disabled, but Delete,
        /// Categorize, Link To Person and Copy stay enabled. hasSelectedAwalk disables Open and
        /// Print Media whatever else is true. When the view is not read-only, MediaUseWatermark is
        /// never touched here, so it keeps its previous status.
        /// </summary>
        public static void ChangeStatus(WorkItem workItem, bool readOnly, bool hasMedia, bool hasSelected, bool hasMulitpleSelected, bool hasMissingMedia, 
                         bool hasImages = false, bool hasSelectedAwalk = false, bool enableImportAWalk = true)
        {
            if(!readOnly)
            {
                IDataService _dataService = workItem.Services.Get<IDataService>();
                // Citations that are null or empty both give false, so Link To Source needs a
                // selection and at least one existing citation.
                bool hasCitation = _dataService.Citations != null ? _dataService.Citations.Count > 0 : false;

                workItem.RootWorkItem.Commands["MediaOpenMedia"].Status = hasSelected && hasSelectedAwalk == false ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaDeleteMedia"].Status = hasSelected ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaCategorizeMedia"].Status = hasSelected ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaFindMissingMedia"].Status = !readOnly && hasMedia ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaRenameFile"].Status = hasSelected && hasMulitpleSelected == false && hasMissingMedia == false ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaPrintMenu"].Status = hasSelected ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaPrintMedia"].Status = hasSelected && hasMulitpleSelected == false && hasSelectedAwalk == false ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaPrintMediaReport"].Status = hasSelected && hasMulitpleSelected == false ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaLinkToPerson"].Status = hasSelected ? CommandStatus.Enabled : CommandStatus.Disabled;
                // A slide show needs media that includes images, with hasImages passed as true;
                // hasImages defaults to false, so callers that omit it leave this command
                // disabled.
                workItem.RootWorkItem.Commands["MediaCreateSlideShow"].Status = !readOnly && hasMedia && hasImages ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaLinkToSource"].Status = hasSelected && hasCitation ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaRefreshThumbnail"].Status = hasSelected && hasMulitpleSelected == false ? CommandStatus.Enabled : CommandStatus.Disabled;
                // Paste depends on clipboard content rather than on the selection, so it can be
                // enabled with nothing selected.
                workItem.RootWorkItem.Commands["MediaPasteMedia"].Status = !readOnly && ClipboardHelper.HasData ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaCopyMedia"].Status = !readOnly && hasSelected ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaThumbnailIcon"].Status = !readOnly ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaThumbnailSmall"].Status = !readOnly ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaThumbnailMedium"].Status = !readOnly ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaThumbnailLarge"].Status = !readOnly ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaThumbnailExtraLarge"].Status = !readOnly ? CommandStatus.Enabled : CommandStatus.Disabled;
                workItem.RootWorkItem.Commands["MediaNewMedia"].Status = CommandStatus.Enabled;
                workItem.RootWorkItem.Commands["MediaScanImage"].Status = CommandStatus.Enabled;
                workItem.RootWorkItem.Commands["LaunchStoryDialog"].Status = CommandStatus.Enabled;
                workItem.RootWorkItem.Commands["MediaPickMedia"].Status = CommandStatus.Enabled;
                workItem.RootWorkItem.Commands["MediaPrivatizeMedia"].Status = CommandStatus.Enabled;
                // This command gets Visible rather than Enabled. UpdateStatus does not list it, so
                // the read-only path leaves its earlier status in place.
                workItem.RootWorkItem.Commands["OpenAlbumWalkGallery"].Status = CommandStatus.Visible;
            }
            else
            {
                // UpdateStatus also sets MediaViewDetails here, but the line after this branch
                // overwrites that value straight away.
                UpdateStatus(workItem, CommandStatus.Disabled);
            }
            // Runs on both paths, so details stay viewable in read-only mode, but only for exactly
            // one selected item. Two selected items, for example, give Disabled.
            workItem.RootWorkItem.Commands["MediaViewDetails"].Status = hasSelected && hasMulitpleSelected == false ? CommandStatus.Enabled : CommandStatus.Disabled;

        }
        /// <summary>
        /// Assigns the same status to every command it lists, with no conditions. This list
        /// includes MediaUseWatermark but not OpenAlbumWalkGallery.
        /// </summary>
        public static void UpdateStatus(WorkItem workItem, CommandStatus commandStatus)
        {
            workItem.RootWorkItem.Commands["MediaNewMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaOpenMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaPickMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaDeleteMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaCategorizeMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaFindMissingMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaRenameFile"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaPrintMenu"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaPrintMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaPrintMediaReport"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaRefreshThumbnail"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaScanImage"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaCreateSlideShow"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaThumbnailIcon"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaThumbnailSmall"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaThumbnailMedium"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaThumbnailLarge"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaThumbnailExtraLarge"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaLinkToPerson"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaLinkToSource"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaPasteMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaCopyMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaViewDetails"].Status = commandStatus;
            workItem.RootWorkItem.Commands["LaunchStoryDialog"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaPrivatizeMedia"].Status = commandStatus;
            workItem.RootWorkItem.Commands["MediaUseWatermark"].Status = commandStatus;
        }
    }
}
