/*
 * Shows one biography panel for a person and produces the content to insert into a text item
 * report: the full biography, the highlighted text, or the smart story variant. Update replaces
 * the panel on each call and focuses it, falling back to a 100 ms timer that retries until the
 * panel can take focus. The public Include flags shape the output: ApplyBioPanelOptions adds a
 * centered photo and a title line in front of the arrays the presenter builds, and can strip
 * citation IDs from them. Entering the panel raises ItemSelected, and a left-button press drags
 * ItemToInsert.
 */
namespace FTM.Media.Views
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using FTM.UI.Common;
	using TaldaTor.Shared.Interfaces;
	using Microsoft.Practices.ObjectBuilder;
	using TaldaTor.Shared;

	[ToolboxItem(false)]
	public partial class InsertPersonBioPanel : UserControl, ITextItemReportInsertObjectPanel
	{
		FactDisplayPanel _bioPanel;
		/// <summary>
		/// The flags are read each time ItemToInsert or AutoSmartStory is evaluated; the family
		/// flags affect only AutoSmartStory, while IncludeHistoricalWeather affects both.
		/// </summary>
		public bool IncludeCitations, IncludePhoto, IncludeTitle, IncludeParents, IncludeSiblings, IncludeSpouse, IncludeAllSpouses, IncludeChildren, IncludeHistoricalWeather;
		TextItemReportInsertObjectPanelPresenter _presenter;
		/// <summary>
		/// Retries focus every 100 ms after Update when the new panel cannot take focus yet, and
		/// stops once it has focused it.
		/// </summary>
		Timer timer = new Timer();

		public InsertPersonBioPanel()
		{
			InitializeComponent();
			this.panel1.Leave += panel1_Leave;
			timer.Interval = 100; // 100 milliseconds
			timer.Tick += timer_Tick;
		}

		/// <summary>
		/// _bioPanel is set here, because the timer is only started by Update after InitBioPanel.
		/// </summary>
		void timer_Tick(object sender, EventArgs e)
		{
			if (_bioPanel.CanFocus)
			{
				_bioPanel.Focus();
				timer.Stop();
			}
		}

		void InitBioPanel(IPerson person)
		{
			_bioPanel = new FactDisplayPanel();
			_bioPanel.MouseDown += dataPanel_MouseDown;
			_bioPanel.Enter += _bioPanel_Enter;
			_bioPanel.Title = FTM.Shared.GlobalStrings.PersonalBiography;
			_bioPanel.PanelObject = person;
			_bioPanel.Dock = DockStyle.Fill;
			_bioPanel.Visible = false;
		}

		/// <summary>
		/// Assumes that Update has already created _bioPanel.
		/// </summary>
		void panel1_Leave(object sender, EventArgs e)
		{
			_bioPanel.SetInactive();
		}

		[CreateNew]
		public TextItemReportInsertObjectPanelPresenter Presenter
		{
			get { return _presenter; }
			set
			{
				_presenter = value;
				_presenter.View = this;
			}
		}

		void _bioPanel_Enter(object sender, EventArgs e)
		{
			if (ItemSelected != null)
				ItemSelected(this,EventArgs.Empty);
		}

		public event EventHandler ItemSelected;

		public object ItemToInsert
		{
			get
			{
				// The result type differs by case: an array of formattable items when no text is
				// highlighted, and the bare highlighted string otherwise.
				if (String.IsNullOrEmpty(_bioPanel.SelectedText))
				{
					var person = _bioPanel.PanelObject as IPerson;
					return ApplyBioPanelOptions(_presenter.GetPersonBioArray(person, IncludeHistoricalWeather));
				}
				return _bioPanel.SelectedText;
			}
		}

		public object AutoSmartStory
		{
			get
			{
				var person = _bioPanel.PanelObject as IPerson;
				return ApplyBioPanelOptions(_presenter.GetSmartPersonBioArray(person, IncludeParents, IncludeSiblings, IncludeSpouse, IncludeAllSpouses, IncludeChildren, IncludeHistoricalWeather));
			}
		}

		/// <summary>
		/// Insertions go to the front, so with both flags the photo and its "\n\n" are pushed down
		/// by the title, giving: title, "\n", photo, "\n\n", then the biography.
		/// </summary>
		FormattableDataObject[] ApplyBioPanelOptions(FormattableDataObject[] personBio)
		{
			var personBioList = new List<FormattableDataObject>(personBio);
			if (IncludePhoto && (_bioPanel.PanelObject as IPerson).Photo != null)
			{
				var photoItem = new FormattableDataObject()
				{
					DataItem = new ScaledMediaItem()
					{
						MediaItem = (_bioPanel.PanelObject as IPerson).Photo,
						MaxHeight = 150,
					},
					Alignment = HorizontalAlignment.Center,
				};
				personBioList.Insert(0, photoItem);
				personBioList.Insert(1, new FormattableDataObject("\n\n"));
			}
			if (IncludeTitle)
			{
				var nameItem = new InsertableDataItem();
				var nameFact = (IFact)(_bioPanel.PanelObject as IPerson).Name;
				nameItem.ObjectId = nameFact.ID.ToString();
				nameItem.ObjectType = SmartStoryObjectType.Name;
				var nameFormattable = new FormattableDataObject()
				{
					DataItem = nameItem,
					Alignment = HorizontalAlignment.Center,
					Font = new System.Drawing.Font("Times New Roman", 20, System.Drawing.FontStyle.Bold),
					FrameStyle = TXTextControl.Frame.BottomLine,
				};
				personBioList.Insert(0, nameFormattable);
				personBioList.Insert(1, new FormattableDataObject("\n"));
			}
			if (!IncludeCitations)
			{
				for (int i = 0; i < personBioList.Count; i++)
				{
					object obj = personBioList[i].DataItem;
					// Only items whose type is exactly InsertableDataItem, including the title
					// item, have their citation IDs cleared, and each is rewrapped keeping its
					// frame, font and alignment.
					if (obj.GetType().Equals(typeof(FTM.UI.Common.InsertableDataItem)))
					{
						FTM.UI.Common.InsertableDataItem dataItem = (FTM.UI.Common.InsertableDataItem)obj;
						dataItem.citationIDs = null;

						FTM.UI.Common.FormattableDataObject d = new FTM.UI.Common.FormattableDataObject()
						{
							DataItem = dataItem,
							FrameStyle = personBioList[i].FrameStyle,
							Font = personBioList[i].Font,
							Alignment = personBioList[i].Alignment

						};
						personBioList[i] = d;
					}
				}
			}
			return personBioList.ToArray();
		}

		public void Update(IPerson person)
		{
			if (this.Parent == null)
				return;
			// The previous panel is removed and disposed before a new one is built for this
			// person.
			panel1.Controls.Clear();
			if (_bioPanel != null)
				_bioPanel.Dispose();
			InitBioPanel(person);
			panel1.Controls.Add(_bioPanel);
			// Focuses the panel at once if it can; otherwise the timer keeps retrying.
			if (_bioPanel.CanFocus)
				_bioPanel.Focus();
			else
				timer.Start();
		}

		void dataPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
				this.DoDragDrop(ItemToInsert, DragDropEffects.All);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The timer is stopped and unhooked before disposal, so no later tick reaches the
				// panel.
				timer.Stop();
				timer.Tick -= timer_Tick;
				timer.Dispose();

				if (_bioPanel != null)
				{
					_bioPanel.MouseDown -= dataPanel_MouseDown;
				}

				if (_presenter != null)
					_presenter.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
