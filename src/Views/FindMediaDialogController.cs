/*
 * Copies the work item's state-injected options onto one reused find-media dialog, shows it
 * modally, and writes the outcome back into state after it closes. In pick-image mode the picked
 * images are published to this work item's state. Otherwise the first selected media item is
 * recorded at the root work item as the last one linked.
 */
namespace FTM.Media.Views {
    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.SmartClient.Library;
    using MyFamily.Shared;
    using MyFamily.Shared.Interfaces;
    using System.Collections.Generic;

    public class FindMediaDialogController : WorkItemController {
        private FindMediaDialog _findDialog;

        [State("SelectedMedia")]
        public IList<IMedia> SelectedMedia { get; set; }
        [State("SelectedPerson")]
        public IPerson SelectedPerson { get; set; }
        [State("MediaImagesOnly")]
        public bool ImagesOnly { get; set; }
        [State("FindMediaDialogAddMediaEnabled")]
        public bool AddMediaEnabled { get; set; }
        [State("FindMediaDialogPickImageMode")]
        public bool PickImageMode { get; set; }
        [State("FindMediaDialogHideTapFiles")]
        public bool HideTapFiles { get; set; }
        [State("MediaAllowMultiple")]
        public bool AllowMultiple { get; set; }

        public override void Run() {
            // The dialog is created once per controller and reused on later runs, so every option
            // below is reassigned on each run rather than carried over from the previous one.
            if (this._findDialog == null) {
                this._findDialog = this.WorkItem.Items.AddNew<FindMediaDialog>();
                this._findDialog.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            this._findDialog.SelectedMedia = SelectedMedia;
            this._findDialog.SelectedPerson = SelectedPerson;
            this._findDialog.ImagesOnly = ImagesOnly;
            this._findDialog.AddMediaEnabled = AddMediaEnabled;
            this._findDialog.PickImageMode = PickImageMode;
            this._findDialog.HideTapFiles = HideTapFiles;
            this._findDialog.Multiselect = AllowMultiple;
            // Control returns here only after the modal window closes, so the reads below see the
            // user's final choice.
            this.WorkItem.Workspaces["ModalWindows"].Show(_findDialog);
            this.WorkItem.State["SelectedMedia"] = this._findDialog.SelectedMedia;
            if (PickImageMode) {
                this.WorkItem.State["FindMediaDialogPickedImages"] = this._findDialog.PickedImages;
            }else {
                // The null-conditional makes a null selection compare as false, so a missing or
                // empty selection leaves the root LastMediaLinked value unchanged.
                if(this._findDialog.SelectedMedia?.Count > 0) {
                    this.WorkItem.RootWorkItem.State["LastMediaLinked"] = this._findDialog.SelectedMedia[0];
                }
            }
        }
    }
}
