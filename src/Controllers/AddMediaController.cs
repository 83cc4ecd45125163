/*
 * Adds files chosen by the user to a media container, whether from disk or downloaded with caption
 * and description text, then announces the changes through global broker events. CopyFiles runs
 * the copy-and-categorize dialog and stores the chosen categories in categoryList, which the later
 * Add calls pass on, so it should run before AddItems or AddDownloadedItems. Files already in the
 * database are either reported or linked, new files are added under one add command, and tagged
 * photos are then linked to the people they name. The resulting items are left in shared work item
 * state as the current selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Library.Extentions;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.SmartClient.Library;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using FTM.Media.Views;
using Microsoft.Practices.CompositeUI.Services;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.BusinessRules;
using FTM.Data.Commands.Media;
using MyFamily.Shared;
using FTM.Media.Properties;
using System.Windows.Forms;
using FTM.Shared.Interfaces;
using FTM.Data;
using FTM.Data.NextDB.Journal.Journals;

namespace FTM.Media.Controllers {
    public class AddMediaController : WorkItemController {
        [EventPublication("MediaAdded", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaAdded;
        [EventPublication("MediaLinkAdded", PublicationScope.Global)]
        public event EventHandler<MediaEventArgs> MediaLinkAdded;
        /// <summary>
        /// Categories picked in the last CopyFiles dialog, passed to every Media.Add call; null
        /// until CopyFiles has run.
        /// </summary>
        protected IList<string> categoryList;
        /// <summary>
        /// Read from the root work item but written to both this and the root work item, so other
        /// parts of the shell see the same selection; the setter does nothing when this work item
        /// has no state.
        /// </summary>
        protected IList<IMedia> SelectedMedia {
            get { return WorkItem.RootWorkItem.State["SelectedMedia"] as IList<IMedia>; }
            set { 
                if(WorkItem.State != null) {
                    WorkItem.State["SelectedMedia"] = value;
                    WorkItem.RootWorkItem.State["SelectedMedia"] = value;
                }
            }
        }

        [ServiceDependency]
        public IDataService DataService { get; set; }

        /// <summary>
        /// Runs the dialog as a child work item and reads its results from the dialog's state after
        /// Run returns, before Terminate discards it; either list in the returned pair is null if
        /// the dialog did not store it.
        /// </summary>
        protected Tuple<IList<string>, IList<(string caption, string filename, string note, string description)>> CopyFiles(IList<string> fileList, bool allowLink) {
            var dialog = WorkItem.WorkItems.AddNew<ControlledWorkItem<CopyAndCategorizeViewController>>();
            dialog.State["SelectedMediaFiles"] = fileList;
            dialog.State["MediaAllowLinking"] = allowLink;
            dialog.State["SelectedMediaFromTV"] = WorkItem.State["SelectedMediaFromTV"];
            dialog.Run();
            this.categoryList = dialog.State["SelectedCategories"] as IList<string>;
            var files = dialog.State["SelectedMediaFiles"] as IList<string>;
            IList<(string caption, string filename, string note, string description)> filesFromTv = (dialog.State["SelectedMediaFromTV"] as IList<(string From, string Source, string File, string SourceDB, string SourceID)>)?.Select(f => (f.From, f.File, Path.GetFileNameWithoutExtension(f.From), f.Source)).ToList();
            dialog.Terminate();

            return Tuple.Create(files, filesFromTv);
        }

        /// <summary>
        /// Falls back to the whole database when no container was placed in state.
        /// </summary>
        protected void AddDownloadedItems(IList<(string caption, string filename, string note, string description)> fileList) {
            if(WorkItem.State != null) {
                var mediaContainer = WorkItem.State["SelectedMediaContainer"] as IMediaContainer;
                if(mediaContainer == null)
                    mediaContainer = DataService;
                AddDownloadedItems(fileList, mediaContainer);
            }
        }

        protected void AddItems(IList<string> fileList) {
            if(WorkItem.State != null) {
                var mediaContainer = WorkItem.State["SelectedMediaContainer"] as IMediaContainer;
                if(mediaContainer == null)
                    mediaContainer = DataService;
                // A missing or unparsable flag counts as linking: no value gives isLink false, so
                // true is passed; the text "False" parses, giving !true || false, which is false.
                var isLink = bool.TryParse(WorkItem.State["MediaLinkToPerson"]?.ToString(), out var value);
                AddItems(fileList, mediaContainer, (!isLink || value));
            }
        }

        /// <summary>
        /// Downloaded duplicates are never linked: they are reported when the target is the
        /// DataManager and skipped silently otherwise. Each new item gets the current time as its
        /// date and the entry's note as its caption.
        /// </summary>
        protected void AddDownloadedItems(IList<(string caption, string filename, string note, string description)> fileList, IMediaContainer mediaContainer) {
            var data = new List<MediaData>();
            foreach(var downloadedFile in fileList) {
                var mediaItem = FindMediaHelper.IsFileInDatabase(WorkItem, downloadedFile.filename);
                if(mediaItem != null) {
                    if(mediaContainer is DataManager) {
                        MessageBox.Show(string.Format(Resources.AddMediaDuplicateText, Path.GetFileName(mediaItem.Filename)), Resources.AddMediaDuplicateTitle);
                    }
                } else {
                    data.Add(new MediaData() {
                        Filename = downloadedFile.filename,
                        Date = DateTime.Now.ToString(),
                        Caption = downloadedFile.note,
                        Description = downloadedFile.description
                    });
                }
            }
            if(data.Count > 0) {
                // The add command is created around Media.Add and updated only when at least one
                // item was actually added.
                using(var updater = MediaCommandCreator.Create<CommandAddMedia>()) {
                    var addedItems = FTM.Data.BusinessRules.Media.Add(mediaContainer, data, categoryList);
                    if(addedItems.Any()) {
                        updater.UpdateCommand(addedItems);
                        OnMediaAdded(mediaContainer, addedItems);
                        SelectedMedia = addedItems;
                    }
                }
            }
            // Runs for every downloaded file, duplicates included, so tagged people are still
            // linked to an item that was already present.
            LinkMediaToAWLinkedPeople(fileList.Select(p => p.Item2));

            // When nothing was new, the downloaded files are deleted if copying is the default,
            // and the selection is cleared.
            if(data.Count == 0) {
                if(FTM.Shared.Settings.Default.CopyMediaFilesDefault) {
                    foreach(var downloadedFile in fileList) {
                        FileUtils.Delete(downloadedFile.filename);
                    }
                }
                // clear selected items, none could be added (all duplicates defensive code)
                SelectedMedia = null;
            }
        }

        /// <summary>
        /// Does nothing unless the data service is a NextDBProvider with a tree sync id. For each
        /// tagged photo, every linked-person pair whose sync id matches this tree links the
        /// database item to that person. A person who cannot be found is skipped; if the media item
        /// cannot be found, break abandons the remaining pairs of that file and moves on to the next file.
        /// </summary>
        private void LinkMediaToAWLinkedPeople(IEnumerable<string> mediaFileList) {
            var treeSyncId = (DataService as NextDBProvider)?.NextDB?.TreeVaultJournalJournalProvider?.SyncId;
            if (treeSyncId == null)
                return;
            foreach (var mediaFile in mediaFileList) {
                if (ImageUtils.IsTap(mediaFile)) {
                    var ids = ImageUtils.GetAwalkLinkedPeople(mediaFile);

                    if (ids != null && ids.Count > 0) {
                        var mediaItem = FindMediaHelper.IsFileInDatabase(WorkItem, mediaFile);
                        foreach ((string linkedSyncId, long linkedPersonId) in ids) {
                            if ((linkedSyncId == treeSyncId.Value.ToString())) {
                                // The stored person id is a long but People.Get takes an int, so
                                // it is cast down here.
                                var linkedPerson = DataService.People.Get((int)linkedPersonId) as IMediaContainer;
                                if(linkedPerson == null)
                                    continue;
                                if(mediaItem == null)
                                    break;
                                var medias = new List<IMedia>() { mediaItem };
                                using(MediaCommandCreator.Create<CommandLinkMedia>(medias, linkedPerson, true)) {
                                    FTM.Data.BusinessRules.Media.Link(linkedPerson, medias);
                                    OnMediaLinkAdded(linkedPerson, medias);
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Sorts the files into new ones to add and existing ones to link. With the DataManager as
        /// target, an existing file is reported and goes into neither list; with any other
        /// container it is linked.
        /// </summary>
        protected void AddItems(IList<string> fileList, IMediaContainer mediaContainer, bool isLinkedToPerson = true) {
            IList<string> copyItems = new List<string>();
            IList<IMedia> linkItems = new List<IMedia>();
            //figure out if any of the files are already in the database, handle them seperately
            for(int i = 0; i < fileList.Count; ++i) {
                var mediaItem = FindMediaHelper.IsFileInDatabase(WorkItem, fileList[i]);
                if(mediaItem != null) {
                    if(mediaContainer is DataManager) {
                        MessageBox.Show(string.Format(Resources.AddMediaDuplicateText, Path.GetFileName(mediaItem.Filename)), Resources.AddMediaDuplicateTitle);
                    } else {
                        linkItems.Add(mediaItem);
                    }
                } else {
                    copyItems.Add(fileList[i]);
                }

            }
            // Switching to the whole database happens after the duplicate check, so that check
            // still used the container the caller passed in.
            if(!isLinkedToPerson)
                mediaContainer = DataService;

            // handle new files!
            if(copyItems.Count > 0) {
                using(var updater = MediaCommandCreator.Create<CommandAddMedia>()) {
                    var addedItems = FTM.Data.BusinessRules.Media.Add(mediaContainer, copyItems, categoryList);
                    if(addedItems.Any()) {
                        updater.UpdateCommand(addedItems);
                        // add exif das data
                        foreach(var addedItem in addedItems) {
                            // Embedded metadata overrides a field only when its trimmed value is
                            // non-empty; otherwise the value set by Media.Add stays. These edits
                            // happen after UpdateCommand has been called.
                            MediaMetadata mediaMetadata = new MediaMetadata();
                            if(mediaMetadata.ReadData(addedItem.Filename)) {
                                var caption = !string.IsNullOrEmpty(mediaMetadata.Caption) ? mediaMetadata.Caption.Trim() : string.Empty;
                                var description = !string.IsNullOrEmpty(mediaMetadata.Description) ? mediaMetadata.Description.Trim() : string.Empty;
                                var date = !string.IsNullOrEmpty(mediaMetadata.Date) ? mediaMetadata.Date.Trim() : string.Empty;
                                if(!string.IsNullOrEmpty(caption))
                                    addedItem.Caption = caption;
                                if(!string.IsNullOrEmpty(description))
                                    addedItem.Description = description;
                                if(!string.IsNullOrEmpty(date))
                                    addedItem.Date = date;
                            }
                        }

                        OnMediaAdded(mediaContainer, addedItems);
                        SelectedMedia = addedItems;
                    }
                }
            }

            // handle existing files!
            if(linkItems.Count > 0) {
                // When not linking to a person, existing items are only selected, not linked.
                if(isLinkedToPerson) {
                    using(MediaCommandCreator.Create<CommandLinkMedia>(linkItems, mediaContainer, true)) {
                        FTM.Data.BusinessRules.Media.Link(mediaContainer, linkItems);
                        OnMediaLinkAdded(mediaContainer, linkItems);
                        // This replaces any selection set for new items: two new files plus one
                        // existing file leave only the existing item selected.
                        SelectedMedia = linkItems;
                    }
                } else {
                    SelectedMedia = linkItems;
                }
            }

            LinkMediaToAWLinkedPeople(fileList);
            

            // Reached only when every file was a reported duplicate or the list was empty; then
            // files inside the media folder are deleted unless the copy warning setting is Never.
            if(copyItems.Count == 0 && linkItems.Count == 0) {
                if(FTM.Shared.Settings.Default.CopyMediaFilesDefault && FTM.Shared.Settings.Default.CopyMediaFiles != CopyMediaFilesWarning.Never) {
                    foreach(var fn in fileList) {
                        if(fn.IsMediaInMediaFolder(DataService?.MediaDirectory)) {
                            FileUtils.Delete(fn);
                        }
                    }
                }
                // clear selected items, none could be added (all duplicates defensive code)
                SelectedMedia = null;
            }
        }

        /// <summary>
        /// Raised only when a subscriber exists; the event args carry the target container and the
        /// affected items.
        /// </summary>
        private void OnMediaAdded(IMediaContainer mediaContainer, IList<IMedia> mediaList) {
            if(MediaAdded != null) {
                MediaAdded(this, new MediaEventArgs(mediaContainer, mediaList));
            }
        }

        private void OnMediaLinkAdded(IMediaContainer mediaContainer, IList<IMedia> mediaList) {
            if(MediaLinkAdded != null) {
                MediaLinkAdded(this, new MediaEventArgs(mediaContainer, mediaList));
            }
        }
    }
}
