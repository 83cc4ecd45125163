// Editing the categories of the selected media, and the host's own media editor, in their plainest form.
namespace FTM.Media
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using FTM.Data.Commands.CommandCreators;
    using FTM.Data.Commands.Media;
    using FTM.Shared;
    using FTM.UI.Common;
    using FTM.UI.Common.Categories;
    using Microsoft.Practices.CompositeUI.Commands;

    public partial class ShellCommands
    {
        /// <summary>
        /// Applies the categories the user checks to every selected media item. It adds newly
        /// checked ones and removes unchecked ones, leaving categories outside the dialog's start
        /// set alone.
        /// </summary>
        [CommandHandler("CategoyEditCategories")]
        public void EditCategories(object sender, EventArgs e)
        {
            // The selection is read from the active work item first, then from the shell's own. An
            // empty or missing selection does nothing.
            var media = ActiveWorkItem.State["SelectedMedia"] as IList<IMedia> ?? WorkItem.State["SelectedMedia"] as IList<IMedia>;
            if (media == null || media.Count == 0)
            {
                return;
            }

            var manager = new CategoryManager(WorkItem.Services.Get<IDataService>());
            // Only categories that every selected item has start checked. With items A {x, y} and
            // B {x}, only x starts checked.
            var before = manager.AllCategories.Where(c => media.All(m => m.Categories.Contains(c))).ToList();
            before.ForEach(c => manager.Select(c, true));
            var list = new CategoryListView { Dock = DockStyle.Fill, HeaderText = "Category" };
            using (var form = OkCancelDialog.Create("Categories", new Size(320, 360), list))
            {
                list.InitializeCategories(manager);
                if (form.ShowDialog(FTMApplicationContext.Instance.MainForm) != DialogResult.OK)
                {
                    return;
                }
            }

            using (MediaCommandCreator.Create<CommandEditMedia>(media, null))
            {
                foreach (var item in media)
                {
                    // Continuing the example, checking z adds z to A and B. Unchecking x removes
                    // it from both. Leaving y unchecked keeps it on A, because y was never in
                    // before, but checking y adds it to B.
                    foreach (var category in manager.Categories.Except(before).Where(c => !item.Categories.Contains(c)))
                    {
                        item.Categories.Add(category);
                    }
                    foreach (var category in before.Except(manager.Categories))
                    {
                        item.Categories.Remove(category);
                    }
                }
            }
        }

        /// <summary>
        /// Editing media runs the active work item's MediaViewDetails command.
        /// </summary>
        [CommandHandler("MediaEditMedia")]
        public void EditMedia(object sender, EventArgs e)
        {
            ActiveWorkItem.Commands["MediaViewDetails"].Execute();
        }
    }
}
