// Lists the tree's categories with check boxes and lets the user add a new one.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common.Categories
{
    /// <summary>
    /// Works against a CategoryManager: the check boxes mirror its Categories, and until
    /// InitializeCategories supplies one, checking and adding do nothing.
    /// </summary>
    public class CategoryListView : UserControl
    {
        private readonly Label _message = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.BottomLeft };
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, CheckBoxes = true, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
        private readonly TextBox _newCategory = new TextBox { Dock = DockStyle.Fill };
        private readonly Button _add = new Button { Text = "&Add", Dock = DockStyle.Right, Width = 75, Enabled = false };
        private CategoryManager _manager;
        /// <summary>
        /// True while this code fills or adds items itself, so ItemChecked does not send those
        /// checks back to the manager.
        /// </summary>
        private bool _filling;

        public CategoryListView()
        {
            _list.Columns.Add("Category");
            var addRow = new Panel { Dock = DockStyle.Bottom, Height = 26, Padding = new Padding(0, 3, 0, 0) };
            addRow.Controls.Add(_newCategory);
            // The Fill list was added first, so the bottom row and the top label take their edges
            // before it fills what remains.
            addRow.Controls.Add(_add);
            Controls.Add(_list);
            Controls.Add(addRow);
            Controls.Add(_message);
            _list.ItemChecked += (s, e) =>
            {
                if (!_filling)
                    _manager?.Select(e.Item.Text, e.Item.Checked);
            };
            // Keeps the single column as wide as the list less 4 pixels, never under 50; a
            // 300-pixel client area gives 296.
            _list.Resize += (s, e) => _list.Columns[0].Width = Math.Max(50, _list.ClientSize.Width - 4);
            // Add is enabled only when a manager is set and the text is not blank.
            _newCategory.TextChanged += (s, e) => _add.Enabled = _manager != null && _newCategory.Text.Trim().Length > 0;
            _add.Click += (s, e) => AddCategory();
        }

        public string HeaderText
        {
            get { return _list.Columns[0].Text; }
            set { _list.Columns[0].Text = value; }
        }

        public string MessageText
        {
            get { return _message.Text; }
            set { _message.Text = value; }
        }

        public void InitializeCategories(CategoryManager manager)
        {
            _manager = manager;
            // These checks only reflect categories already picked, so the flag stops them being
            // passed back through Select.
            _filling = true;
            _list.BeginUpdate();
            _list.Items.Clear();
            if (manager != null)
            {
                foreach (var category in manager.AllCategories)
                    _list.Items.Add(new ListViewItem(category) { Checked = manager.Categories.Contains(category) });
            }
            _list.EndUpdate();
            _filling = false;
        }

        private void AddCategory()
        {
            string name = _newCategory.Text.Trim();
            // The manager's Add rejects blank text and case-insensitive duplicates; the text then
            // stays in the box and no item is added.
            if (_manager == null || !_manager.Add(name))
                return;
            // The new category is selected in the manager here because ItemChecked is suppressed
            // for the item added below.
            _manager.Select(name, true);
            _filling = true;
            _list.Items.Add(new ListViewItem(name) { Checked = true }).EnsureVisible();
            _filling = false;
            _newCategory.Clear();
        }
    }
}
