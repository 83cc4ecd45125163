// Downloading the missing images of a source citation in its plainest form: the fix-media dialog for the citation.
namespace FTM.Media
{
    using System;
    using System.Collections.Generic;
    using FTM.Media.Views;
    using FTM.Shared;
    using Microsoft.Practices.CompositeUI.Commands;

    public partial class ShellCommands
    {
        [CommandHandler("LaunchFixCitationImage")]
        public void LaunchFixCitationImage(object sender, EventArgs e)
        {
            if (ActiveWorkItem.State["SelectedMediaContainer"] is ICitation citation)
            {
                using (var dialog = ActiveWorkItem.Items.AddNew<FixMediaDialog>())
                {
                    dialog.Citations = new List<ICitation> { citation };
                    dialog.ShowDialog(FTMApplicationContext.Instance.MainForm);
                    ActiveWorkItem.Items.Remove(dialog);
                }
            }
        }
    }
}
