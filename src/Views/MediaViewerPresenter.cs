/*
 * Links the media viewer pane to the rest of the application through event-broker topics.
 * Selection, change, deletion, refresh and settings events arrive here and are passed on to the
 * IMediaViewer view. The current item is held in Media, and a zoom string is remembered for each
 * media ID. While the work item is inactive, redraws are put off by setting _isDirty, and the
 * Activated handler hooked in OnBuiltUp carries them out later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.SmartClient.Library;
using System.Windows.Forms;
using FTM.Shared;
using FTM.UI.Common;
using FTM.Media.Views;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.Services;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.Media.Views
{
    #region MediaViewerPresenter

    public class MediaViewerPresenter : Presenter<IMediaViewer>
    {
        #region Members

        /// <summary>
        /// Zoom setting for each media ID, filled through MediaSize and pruned on deletion; entries
        /// survive a change of selection, so going back to an item brings back its zoom.
        /// </summary>
        Dictionary<MediaID, string> mediaZoomCollection = new Dictionary<MediaID, string>();

        /// <summary>
        /// Set when an event arrives while the work item is inactive, and cleared on the next
        /// activation after any pending redraw.
        /// </summary>
        bool _isDirty;

        #endregion

        #region Events

        [EventPublication(EventTopicNames.MediaMissing)]
        public event EventHandler<EventArgs<IMedia>> MediaMissing;

        [EventPublication("AWSpotSelectedChanged")]
        public event EventHandler<EventArgs<string>> AWSpotSelectedChanged;
        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the data service dependency.
        /// </summary>
        /// <value>The data service.</value>
        [ServiceDependency]
        public IDataService DataService { get; set; }

        internal IMedia Media { get; set; }

        /// <summary>
        /// Reads fall back to the fit-image setting when there is no current item or no stored zoom
        /// for it; writes with no current item are dropped.
        /// </summary>
        internal string MediaSize
        {
            get 
            {
                if (Media != null && mediaZoomCollection.ContainsKey(Media.ID))
                	return mediaZoomCollection[Media.ID];
				else
					return GlobalStrings.ImageZoomFitImage;
            }
            set 
            {
                if (Media != null)
                	mediaZoomCollection[Media.ID] = value;
            }
        }

        /// <summary>
        /// When false, global refresh and media-changed events are ignored, but selection and
        /// deletion are still handled.
        /// </summary>
        public bool UseMediaChangedEvents { get; set; } = true;

        #endregion Properties

        #region Constructors

        public MediaViewerPresenter()
            : base()
        {
        }

        #endregion

        public void RaiseAWSpotSelectedChanged(string spotId)
        {
            AWSpotSelectedChanged?.Invoke(this, new EventArgs<string>(spotId));
        }

        #region EventHandlers
        [EventSubscription(EventTopicNames.GlobalRefresh, ThreadOption.UserInterface)]
        public void HandleGlobalRefresh(object sender, System.EventArgs e)
        {
            if (!UseMediaChangedEvents) return;

            if (WorkItem.Status == WorkItemStatus.Active)
            {
                View.DisplayMediaObject(Media, false);
            }
            else
            {
                _isDirty = true;
            }
        }

        [EventSubscription(EventTopicNames.MediaSelected, ThreadOption.UserInterface)]
        public void OnMediaSelected(object sender, MediaEventArgs args)
        {
            // Cleared first so that a selection event with no media leaves no current item rather
            // than the previous one.
            Media = null;

            // Only the first of several selected items becomes current.
            if (args.HasMedia)
                Media = args.Media[0];

            if (WorkItem.Status == WorkItemStatus.Active)
            {
                View.MediaSelected(Media);
                View.DisplayMediaObject(Media, false);
            }
            else
            {
                _isDirty = true;
            }
        }

        [EventSubscription(EventTopicNames.MediaChanged, ThreadOption.UserInterface)]
        public void OnMediaChanged(object sender, EventArgs<Tuple<MediaEventArgs,bool>> args)
        {
            if (!UseMediaChangedEvents) return;

            // Events this presenter raised itself are skipped; for other senders an active pane
            // redraws and an inactive one puts the redraw off.
            if (sender != this && WorkItem.Status == WorkItemStatus.Active)
            {
                // The changed item is drawn only when nothing is current or the event's flag asks
                // for it, and it is drawn without becoming Media.
                if ((Media == null || args.Data.Item2) && args.Data.Item1.Media != null 
                    && args.Data.Item1.Media.Count > 0)
                {
                    View.DisplayMediaObject(args.Data.Item1.Media[0], false);
                }
            }
            else if (sender != this && WorkItem.Status != WorkItemStatus.Active)
            {
                _isDirty = true;
            }
        }

        [EventSubscription(EventTopicNames.MediaDeleted, ThreadOption.UserInterface)]
        public void OnMediaDeleted(object sender, MediaEventArgs args)
        {
            // The pane is cleared on any deletion, whether or not the current item was among those
            // deleted.
            View.DisplayMediaObject(null, false);            

            if (args.HasMedia)
            {
                foreach (IMedia m in args.Media)
                {
                    mediaZoomCollection.Remove(m.ID);
                }
            }
        }

        [EventSubscription(EventTopicNames.ProgramSettingsChanged, ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged> args)
        {
            View.PreferencesChanged(args.Data);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Hooks activation so that put-off redraws can run; OnTearingDown removes the same
        /// handler.
        /// </summary>
        public override void OnBuiltUp(string id)
        {
            WorkItem.Activated += WorkItem_Activated;
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= WorkItem_Activated;
        }

        #endregion

        #region Methods

        internal void OpenMedia()
        {
            // The current item, which may be null, is handed to the open command as a one-element
            // list in WorkItem state, not as an argument.
            using (new VolatileState(WorkItem.State))
            {
                IList<IMedia> mediaToPass = new List<IMedia>(1);
                mediaToPass.Add(Media);
                WorkItem.State[WorkItemStateConstants.SelectedMedia] = mediaToPass;

                // The command is enabled just before Execute, whatever its earlier status.
                WorkItem.Commands[CommandConstants.MediaOpenMedia].Status = CommandStatus.Enabled;
                WorkItem.Commands[CommandConstants.MediaOpenMedia].Execute();
            }
        }

        internal void MediaObjectChanged()
        {

            if (Media != null)
            {
                // Assigns a temporary value and then the saved one, so the date ends unchanged
                // while the Date setter runs twice.
                string date = Media.Date;
                Media.Date = DateTime.Now.ToString();
                Media.Date = date;
            }

        }

        internal void MediaObjectMissing()
        {
            // Publishes the current item, possibly null, on the MediaMissing topic.
            MediaMissing.Raise(this, new EventArgs<IMedia>(Media));
        }

        private void WorkItem_Activated(object sender, System.EventArgs args)
        {
            View.Focus();

            if (_isDirty)
            {
                View.DisplayMediaObject(Media, false);
            }

            _isDirty = false;
        }

        #endregion

        internal void MediaObjectContentChanged()
        {
            // The media is told its file content changed before its date is touched; with no
            // current item, only the empty date step runs.
            Media?.MediaFileContentChanged();
            MediaObjectChanged();
        }
    }

    #endregion
}
