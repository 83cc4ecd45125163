// Linking the selected media to a person, or to a source citation, chosen from the tree, in their plainest form.
namespace FTM.Media
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using FTM.Shared;
    using FTM.UI.Common;
    using Microsoft.Practices.CompositeUI.Commands;
    using Microsoft.Practices.SmartClient.Library;

    public partial class ShellCommands
    {
        /// <summary>
        /// Runs a person finder as a child work item, reads its Person, terminates it, then links.
        /// A null Person is ignored by LinkSelectedMedia.
        /// </summary>
        [CommandHandler("MediaLinkToPerson")]
        public void LinkToPerson(object sender, EventArgs e)
        {
            var chooser = ActiveWorkItem.WorkItems.AddNew<ControlledWorkItem<FindPersonDialogController>>();
            chooser.Run();
            var person = chooser.Controller.Person;
            chooser.Terminate();
            LinkSelectedMedia(person);
        }

        [CommandHandler("MediaLinkToSource")]
        public void LinkToSource(object sender, EventArgs e)
        {
            var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            using (var form = OkCancelDialog.Create(GlobalStrings.Find, new Size(360, 300), list))
            {
                // Lists every citation sorted by its display text and preselects the first, if
                // there is one.
                list.Items.AddRange(WorkItem.Services.Get<IDataService>().Citations.GetAll().OrderBy(c => c.ToString()).ToArray<object>());
                list.SelectedIndex = list.Items.Count > 0 ? 0 : -1;
                if (form.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK)
                {
                    // With an empty list, SelectedItem is null, so OK links nothing.
                    LinkSelectedMedia(list.SelectedItem as ICitation);
                }
            }
        }

        /// <summary>
        /// Places the target under SelectedMediaContainer, the key ShellForm also sets, inside a
        /// VolatileState scope over that state. Then it runs MediaLinkMedia.
        /// </summary>
        private void LinkSelectedMedia(IMediaContainer container)
        {
            if (container == null)
            {
                return;
            }

            // Reading the active work item once keeps the state write and the command on the same
            // work item.
            var active = ActiveWorkItem;
            using (new VolatileState(active.State))
            {
                active.State["SelectedMediaContainer"] = container;
                active.Commands["MediaLinkMedia"].Execute();
            }
        }
    }
}
