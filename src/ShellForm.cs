// The shell window: a drop-down to choose the whole tree, one person or one source citation, and the media tab for it.
namespace FTM.Media
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using FTM.Media.Views;
    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.CompositeUI.EventBroker;

    /// <summary>
    /// Offers the tree, each person and each citation in a drop-down. Choosing one shows its media
    /// in a tab hosted in a child work item.
    /// </summary>
    public class ShellForm : Form
    {
        /// <summary>
        /// DropDownList allows only the listed containers to be chosen.
        /// </summary>
        private readonly ComboBox _containers = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private WorkItem _host;
        private MediaTabView _tab;
        private IDataService _data;

        public ShellForm()
        {
            Text = "Family Tree Media";
            ClientSize = new Size(900, 620);
            StartPosition = FormStartPosition.CenterScreen;
        }

        [EventPublication("FtmDatabaseClosed")]
        public event EventHandler<EventArgs> DatabaseClosed;

        /// <summary>
        /// Runs when the work item is injected. It builds the host and tab, then fills the choices
        /// with the tree first, then people, then citations, and only then hooks selection changes.
        /// </summary>
        [ServiceDependency]
        public WorkItem WorkItem
        {
            set
            {
                _data = value.Services.Get<IDataService>();
                _host = value.WorkItems.AddNew<WorkItem>();
                _tab = _host.Items.AddNew<MediaTabView>();
                _tab.Dock = DockStyle.Fill;
                // Casting 0xFFFF sets all 16 low bits, turning on every option flag that fits in
                // them.
                _tab.ToolstripMenuOptions = (ToolstripOptions)0xFFFF;
                _tab.ContextMenuOptions = (MenuOptions)0xFFFF;
                _tab.GetAllMedia = true;
                Controls.Add(_tab);
                // Added after the tab, the combo is docked first and takes the top strip, while
                // the tab fills the rest.
                Controls.Add(_containers);
                // The first choice is the whole tree, titled by its file name without extension,
                // with the data service itself as the container.
                _containers.Items.Add(new Choice(System.IO.Path.GetFileNameWithoutExtension(_data.FileName), _data));
                foreach (var person in _data.People.GetAll())
                {
                    _containers.Items.Add(new Choice(person.Name.ToString(), person));
                }
                foreach (var citation in _data.Citations.GetAll())
                {
                    _containers.Items.Add(new Choice(citation.ToString(), citation));
                }

                _containers.SelectedIndexChanged += (s, e) => Show(((Choice)_containers.SelectedItem).Container);
            }
        }

        [EventSubscription("MediaAdded", ThreadOption.UserInterface)]
        public void OnMediaAdded(object sender, FTM.Shared.MediaEventArgs e)
        {
            // The media tab follows people, facts and citations; the whole tree's list is the host's to refresh.
            if ((_containers.SelectedItem as Choice)?.Container is IDataService tree)
            {
                // While a person or citation is shown, nothing is refreshed here.
                _tab.DisplayMedia(tree, false);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The host is activated before index 0 is selected. That selection fires
            // SelectedIndexChanged and first shows the tree's media.
            _host.Activate();
            _containers.SelectedIndex = 0;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Publishes FtmDatabaseClosed through the event broker before the base close handling.
            DatabaseClosed?.Invoke(this, EventArgs.Empty);
            base.OnFormClosed(e);
        }

        private void Show(IMediaContainer container)
        {
            // Stores the container for the commands that read SelectedMediaContainer. The root's
            // SelectedPerson becomes null for the tree or a citation.
            _host.State["SelectedMediaContainer"] = container;
            _host.RootWorkItem.State["SelectedPerson"] = container as IPerson;
            if (container is IPerson person)
            {
                // Only a person choice moves the data's current person.
                _data.CurrentPerson = person.ID;
            }
            _tab.DisplayMedia(container, true);
        }

        /// <summary>
        /// Pairs display text with its container; ToString supplies the combo's text.
        /// </summary>
        private class Choice
        {
            public Choice(string text, IMediaContainer container)
            {
                Text = text;
                Container = container;
            }

            public string Text { get; }
            public IMediaContainer Container { get; }
            public override string ToString() => Text;
        }
    }
}
