// Lets the user pick a person of the tree; Person is the choice, or null when cancelled.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Run blocks on a modal list with a filter box; Person is read as the initial selection and
    /// then overwritten with the result.
    /// </summary>
    public class FindPersonDialogController : WorkItemController
    {
        public IPerson Person { get; set; }

        public override void Run()
        {
            // Sorted once by the "R" display form; each filter pass works on this snapshot.
            var people = WorkItem.Services.Get<IDataService>()?.People.GetAll().OrderBy(p => p.ToString("R")).ToList();
            var filter = new TextBox { Dock = DockStyle.Top };
            var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            using (var form = OkCancelDialog.Create(GlobalStrings.Find + GlobalStrings.Person, new Size(360, 420), list, filter))
            {
                list.Format += (s, e) => e.Value = ((IPerson)e.ListItem).ToString("R");
                // Rebuilt on each keystroke: keeps people whose "R" text contains the filter,
                // ignoring case, then reselects Person if still listed, else the first item.
                void Fill()
                {
                    list.BeginUpdate();
                    list.Items.Clear();
                    foreach (var p in people ?? Enumerable.Empty<IPerson>())
                    {
                        if (filter.Text.Length == 0 || p.ToString("R").IndexOf(filter.Text, System.StringComparison.CurrentCultureIgnoreCase) >= 0)
                            list.Items.Add(p);
                    }
                    list.EndUpdate();
                    list.SelectedItem = Person != null && list.Items.Contains(Person) ? Person : null;
                    if (list.SelectedIndex < 0 && list.Items.Count > 0)
                        list.SelectedIndex = 0;
                }
                filter.TextChanged += (s, e) => Fill();
                // Double-click confirms only when a person is selected.
                list.DoubleClick += (s, e) => { if (list.SelectedItem != null) form.DialogResult = DialogResult.OK; };
                Fill();
                // Cancel or closing the dialog sets Person to null, and so does OK with nothing
                // selected.
                Person = form.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK ? list.SelectedItem as IPerson : null;
            }
        }
    }
}
