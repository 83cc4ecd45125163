/*
 * Lets the user insert a source citation of the chosen life event. Choosing a fact in listView1
 * fills a combo box with that fact's citations, and the chosen citation's plain text is shown in a
 * read-only text box. A left press on the text box drags ItemToInsert. That is the highlighted
 * text as plain text, or, when nothing is highlighted, a citation reference. AllInsertableItems
 * builds a reference for every citation of the chosen fact. Update keeps the same fact chosen
 * across list rebuilds.
 */
using System;
using TaldaTor.Shared.Interfaces;
using FTM.Shared;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using TaldaTor.Shared.Data;
using System.Linq;
using SharedFTMSecure;
using FTM.UI.Common;
using SharedFTMSDK;

namespace FTM.Media.Views {
    [System.ComponentModel.ToolboxItem(false)]
    public class InsertFactSourcePanel : BaseInsertFactDataPanel {
        private ComboBox comboBoxCitations;
        private TextBox textBoxContent;

        public InsertFactSourcePanel() {
            InitializeComponent();


            comboBoxCitations = new ComboBox();
            comboBoxCitations.Dock = DockStyle.Top;
            comboBoxCitations.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxCitations.SelectedIndexChanged += new EventHandler(comboBoxCitations_SelectedIndexChanged);

            textBoxContent = new TextBox();
            textBoxContent.Dock = DockStyle.Fill;
            textBoxContent.ReadOnly = true;
            textBoxContent.Multiline = true;
            textBoxContent.BackColor = Color.White;
            textBoxContent.Cursor = Cursors.Hand;
            textBoxContent.MouseDown += new MouseEventHandler(textBoxContent_MouseDown);
            // An empty ContextMenu replaces the TextBox's built-in one, so a right-click offers no
            // commands.
            textBoxContent.ContextMenu = new ContextMenu();

            AddControlToBottomPanel(textBoxContent);
            AddControlToBottomPanel(comboBoxCitations);

            listView1.SelectedIndexChanged += new EventHandler(listView1_SelectedIndexChanged);
        }

        void textBoxContent_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Without a selected citation or highlighted text there is nothing to drag, so no
                // drag starts.
                if (ItemToInsert != null)
                {
                    DoDragDrop(ItemToInsert, DragDropEffects.All);
                }
            }
        }

        public override object ItemToInsert
        {
            get
            {
                // Highlighted text takes priority and is inserted as plain text. Otherwise the
                // inserted item is a reference to the citation chosen in the combo box.
                if(string.IsNullOrEmpty(textBoxContent.SelectedText))
                {
                    // The placeholder shown for facts without citations is a string, not a
                    // CitationListItem, so it yields null.
                    if (comboBoxCitations.SelectedItem is CitationListItem)
                    {
                        InsertableDataItem toInsert = new InsertableDataItem();
                        ICitation citation = ((CitationListItem)comboBoxCitations.SelectedItem).Citation;
                        if (citation == null)
                            return null;
                        toInsert.ObjectId = citation.ID.ToString();
                        toInsert.ObjectType = SmartStoryObjectType.Citation;
                        return new FormattableDataObject(toInsert);
                    }
                    else
                        return null;
                }
                else
                {
                    return new FormattableDataObject(textBoxContent.SelectedText);
                }
            }
        }

        /// <summary>
        /// Requires a chosen fact, because SelectedItems[0] is read directly. Gives one citation
        /// reference per citation, in GetAll order, and an empty array when the fact has none.
        /// </summary>
        public FormattableDataObject[] AllInsertableItems
        {
            get
            {
                List<FormattableDataObject> ret = new List<FormattableDataObject>();
                var citations = (listView1.SelectedItems[0].Tag as IFact as ICitationContainer).Citations.GetAll();
                foreach (var citation in citations)
                {
                    InsertableDataItem toInsert = new InsertableDataItem();
                    toInsert.ObjectId = citation.ID.ToString();
                    toInsert.ObjectType = SmartStoryObjectType.Citation;
                    ret.Add(new FormattableDataObject(toInsert));
                }
                return ret.ToArray();
            }
        }

        /// <summary>
        /// Rebuilds the list while keeping the chosen fact, found again by ID. It falls back to the
        /// first item when the saved ID is not valid or not found, and chooses nothing when the
        /// list is empty.
        /// </summary>
        public override void Update(IPerson person)
        {
            int index = 0;
            FactID selectedFactID = (FactID)(-1);
            if (listView1.SelectedIndices.Count > 0)
            {
                selectedFactID = ((listView1.SelectedItems[0].Tag as IFact)).ID;
            }

            base.Update(person);

            if (selectedFactID.IsValid)
            {
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    if ((listView1.Items[i].Tag as IFact).ID == selectedFactID)
                    {
                        index = i;
                        break;
                    }
                }
            }

            listView1.SelectedIndices.Clear();

            if (listView1.Items.Count > index)
                listView1.SelectedIndices.Add(index);
        }

        #region CitationListItem

        /// <summary>
        /// Wraps a citation so the combo box shows its text instead of the type name.
        /// </summary>
        public struct CitationListItem
        {
            public ICitation Citation;
            public CitationListItem(ICitation c)
            {
                Citation = c;
            }

            public override string ToString()
            {
                // Converts the citation's RTF to plain text for the combo box entry.
                return RtfUtils.RtfToText(Citation.ToString(), true);
            }
        }                
        #endregion

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refills the combo box for the chosen fact. Leaving listView1 with no selection
            // disables it and empties both controls.
            if (listView1.SelectedIndices.Count > 0)
            {
                comboBoxCitations.Items.Clear();
                ICitationContainer citationContainer = (listView1.SelectedItems[0].Tag as IFact) as ICitationContainer;
                if (citationContainer.Citations.Count > 0)
                {
                    comboBoxCitations.Enabled = true;
                    foreach (var c in citationContainer.Citations.GetAll())
                    {
                        comboBoxCitations.Items.Add(new CitationListItem(c));
                        // Index 0 stays selected as items are added. That raises the combo box's
                        // SelectedIndexChanged, which fills the text box with the first citation.
                        comboBoxCitations.SelectedIndex = 0;
                    }

                    textBoxContent.BackColor = SystemColors.GradientInactiveCaption;
                }
                else
                {
                    // A fact without citations gets a disabled placeholder entry. Selecting it
                    // shows the placeholder text in the text box.
                    comboBoxCitations.Items.Add(GlobalStrings.NoSourceCitationInformation);
                    comboBoxCitations.Enabled = false;
                    comboBoxCitations.SelectedIndex = 0;
                    textBoxContent.BackColor = SystemColors.Window;
                }

            }
            else
            {
                comboBoxCitations.Enabled = false;
                comboBoxCitations.Items.Clear();
                textBoxContent.Clear();
            }

            // Listeners are told in every case, including when the selection was cleared.
            OnItemSelected();
        }

        private void comboBoxCitations_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxCitations.SelectedItem != null)
            {
                // The combo box entry's text (already plain text for a CitationListItem) is run
                // through RtfUtils.RtfToText again before display.
                textBoxContent.Text = RtfUtils.RtfToText(comboBoxCitations.SelectedItem.ToString(), false);
            }
            else
                textBoxContent.Clear();
        }

        private void listView1_SizeChanged(object sender, EventArgs e)
        {
            // Splits the width between the two columns. A width of 300 gives column 0 a width of
            // 100 and column 1 a width of 300 - 100 - 5 = 195.
            listView1.Columns[0].Width = listView1.Width / 3;
            listView1.Columns[1].Width = listView1.Width - listView1.Columns[0].Width - 5;
        }

    }
}
