using FTM.Shared;
using Microsoft.Practices.CompositeUI.Collections;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library;
using System;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;
using InstallerLib;

namespace FTM.Media.Views
{
    class StoryDialogController : WorkItemController
    {
        #region Fields (3) 

        public IMediaContainer MediaContainer;
        public IMedia Story;
        /// <summary>
        /// Created on the first Run and kept; MediaContainer and Story are copied into it only
        /// then, so later changes to those fields do not reach it.
        /// </summary>
        StoryDialog storyDialog;

        public IWorkspace Form;
        #endregion Fields 

        #region Methods (7) 

        protected override void OnBuiltUp()
        {
            Form = this.WorkItem.Workspaces["ModalWindows"];
            // The workspace raises this for any smart part it closes; the handler filters for
            // StoryDialog itself.
            Form.SmartPartClosing += new EventHandler<WorkspaceCancelEventArgs>(Form_SmartPartClosing);
        }

        protected override void OnTearingDown()
        {
            // A new delegate instance still removes the earlier subscription because delegates
            // compare equal by target and method.
            Form.SmartPartClosing -= new EventHandler<WorkspaceCancelEventArgs>(Form_SmartPartClosing);
            base.OnTearingDown();
        }

        public override void Run()
        {
            // Returns before the dialog is created, so nothing is shown or saved in this edition.
            if (RegistryManager.IsStarterEdition)
            {
                MessageBox.Show(FTM.Shared.GlobalStrings.StartStoryFunctionalityUnavailable, FTM.Shared.GlobalStrings.SmartStory);
                return;
            }

            if (storyDialog == null)
            {
                storyDialog = WorkItem.Items.AddNew<StoryDialog>();
                storyDialog.MediaContainer = MediaContainer;
                storyDialog.Story = Story;

                // The saved size is restored only when the dialog is created, not on later runs.
                storyDialog.Size = Settings.Default.StoryDialogSize;
            }
            if (Story == null)
            {
                //or we will need to generate a story, ask now if we need
                if (Settings.Default.Auto_PopulateSmartStories == AutoPopulateSmartStories.Prompt)
                {
                    using (var dialog = new AutoGenerateStoryDialog())
                    {
                        DialogResult result = dialog.ShowDialog();
                        // Yes and No both show the dialog; any other result, such as closing the
                        // prompt, shows nothing.
                        if (result == DialogResult.Yes)
                        {
                            storyDialog.AutoGenerateStory = true;
                            Form.Show(storyDialog);
                            Settings.Default.StoryDialogSize = storyDialog.Size;
                        }
                        else if (result == DialogResult.No)
                        {
                            storyDialog.AutoGenerateStory = false;
                            Form.Show(storyDialog);
                            Settings.Default.StoryDialogSize = storyDialog.Size;
                        }

                        // Runs for every prompt outcome, including when the dialog was not shown.
                        Settings.Default.Save();
                    }
                }
                else
                {
                    // On gives true; any other non-Prompt setting gives false.
                    storyDialog.AutoGenerateStory = (Settings.Default.Auto_PopulateSmartStories == AutoPopulateSmartStories.On);
                    Form.Show(storyDialog);
                    Settings.Default.StoryDialogSize = storyDialog.Size;
                }
            }
            else
            {
                storyDialog.AutoGenerateStory = false;
                Form.Show(storyDialog);
                Settings.Default.StoryDialogSize = storyDialog.Size;
            }
        }
        private void Form_SmartPartClosing(object sender, WorkspaceCancelEventArgs e)
        {
            var dlg = e.SmartPart as StoryDialog;
            if (dlg != null && dlg.NeedSave)
            {
                // Answering No cancels the close and keeps the edits; Yes lets the dialog close
                // and drops them.
                if (MessageBox.Show(GlobalStrings.ChangesWillBeLost, GlobalStrings.ReallyCancel, MessageBoxButtons.YesNo) == DialogResult.No)
                    e.Cancel = true;
            }
        }

        #endregion Methods 
    }   //  StoryDialogController
}
