/*
 * Shows a person's facts, and the facts of each of their relationships, in a grouped two-column
 * list, and serves as the base for panels that hand one selected item to a text-report insert.
 * Update rebuilds the list. Designer groups 0 and 1 hold the person's identifying facts and their
 * other facts, and one group is appended for each relationship. An automatic reference-number fact
 * is shown when the settings ask for it and none is stored. Subclasses supply ItemToInsert, may
 * place a control beneath the list, and call OnItemSelected to raise ItemSelected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using FTM.Shared;
using TaldaTor.Shared;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.Data;
using Microsoft.Practices.ObjectBuilder;

namespace FTM.Media.Views
{
    /// <summary>
    /// Base class for displaying and inserting Generic fact details
    /// </summary>
    public abstract class BaseInsertFactDataPanel : UserControl, ITextItemReportInsertObjectPanel
    {
        #region Event Handlers

        /// <summary>
        /// Raised when an item is selected.
        /// </summary>
        public event EventHandler ItemSelected;

        #endregion  Event Handlers

        #region Public Methods

        /// <summary>
        /// Property to retrieve the fact or relationship object selected.
        /// </summary>
        public abstract Object ItemToInsert { get; }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Add the control to the bottom panel of the spilter panel.
        /// </summary>
        /// <param name="control">Control to display in the spliter panel</param>
        protected void AddControlToBottomPanel(Control control)
        {
            splitContainer1.Panel2.Controls.Add(control);
        }

        /// <summary>
        /// Remove the control from the bottom panel of the spilter panel.
        /// </summary>
        /// <param name="control">Control to remove in the spliter panel</param>
        protected void RemoveControlFromBottomPanel(UserControl control)
        {
            splitContainer1.Panel2.Controls.Remove(control);
        }

        /// <summary>
        /// Sends a notification when the selected item changes
        /// </summary>
        protected void OnItemSelected()
        {
            if (ItemSelected != null)
            {
                ItemSelected(this, EventArgs.Empty);
            }
        }

        #endregion Protected Methods

        #region ITextItemReportInsertObjectPanel Interface Methods

        /// <summary>
        /// Update data to use when generating the view
        /// </summary>
        /// <param name="person">Person containing attributes and tokenized strings to replace.</param>
        public virtual void Update(IPerson person)
        {
            // Until the panel is sited in a parent, Update returns at once and the list keeps its
            // previous contents.
            if (Parent == null)
            {
                return;
            }

            listView1.Items.Clear();

            // Counts down so that each removal does not shift indexes still to be visited. It
            // removes every group from index 2 on, keeping the two designer groups that are reused
            // below.
            for (int i = listView1.Groups.Count - 1; i > 1; i--)
            {
                listView1.Groups.RemoveAt(i);
            }

            List<IFact> facts = new List<IFact>(person.Facts.GetAll());
            IFact rinFact = facts.Find(f => f.Type.ID == FactTypeID.AutoReferenceNumber);

            // With no stored auto reference-number fact and the setting on, a fact is built from
            // the person's generated number and given the person's ID as its fact ID. It goes into
            // the local list only, so it is sorted and shown like the others.
            if (rinFact == null && Shared.Settings.Default.AutoRINPersonEnabled)
            {
                FactData factData = new FactData(new FactTypeData(FactTypeID.AutoReferenceNumber), new Text(person.GetAutoReferenceNumber()), null, null);
                factData.ID = (FactID)person.ID;
                rinFact = new global::TaldaTor.Shared.Data.Fact(person, factData);

                facts.Add(rinFact);
            }

            facts.Sort(new ChronologicalFactComparer());

            foreach (IFact fact in facts)
            {

                ListViewItem item = new ListViewItem(new string[] { fact.Type.Label, fact.ToString() });
                item.Tag = fact;

                // Name, reference number, ancestral file number and unique ID go to the first
                // designer group. Every other fact, including a generated auto reference number,
                // goes to the second.
                if (fact.Type.ID == FactTypeID.Name ||
                    fact.Type.ID == FactTypeID.ReferenceNumber ||
                    fact.Type.ID == FactTypeID.AncestralFileNumber ||
                    fact.Type.ID == FactTypeID.UniqueID)
                {
                    item.Group = listView1.Groups[0];
                }
                else
                {
                    item.Group = listView1.Groups[1];
                }

                listView1.Items.Add(item);
            }

            List<IRelationship> relationships = new List<IRelationship>(person.GetRelationships(false));
            foreach (IRelationship relationship in relationships)
            {
                ListViewGroup group = new ListViewGroup();

                string name = "";
                // The header names the other party: the secondary when this person is primary,
                // otherwise the primary. A missing party shows the unknown-spouse label.
                if (relationship.Primary == person)
                {
                    name = (relationship.Secondary != null) ? relationship.Secondary.ToString() : GlobalStrings.UnknownSpouseLabel;

                }
                else
                {
                    name = (relationship.Primary != null) ? relationship.Primary.ToString() : GlobalStrings.UnknownSpouseLabel;
                }

                string text = String.Format(GlobalStrings.SharedFactWith, name);
                group.Header = text;
                // Each relationship group carries its relationship in Tag, and each item carries
                // its fact, so a selection can be traced back to both.
                group.Tag = relationship;

                this.listView1.Groups.Add(group);

                List<IFact> relationshipFacts = new List<IFact>(relationship.Facts.GetAll());
                IFact relationshipRINFact = relationshipFacts.Find(f => f.Type.ID == FactTypeID.RelationshipIdentifier);

                // Mirrors the person case above, but takes the fact type from
                // FactTypeData.GetDefault and gives the fact the relationship's ID.
                if (relationshipRINFact == null && Shared.Settings.Default.AutoRINUnionEnabled)
                {
                    FactData factData = new FactData(FactTypeData.GetDefault(FactTypeID.RelationshipIdentifier), new Text(relationship.GetAutoReferenceNumber()), null, null);
                    factData.ID = (FactID)relationship.ID;
                    relationshipRINFact = new Fact(relationship, factData);
                    relationshipFacts.Add(relationshipRINFact);
                }

                foreach (IFact fact in relationshipFacts)
                {
                    ListViewItem item = new ListViewItem(new string[] { fact.Type.Label, fact.ToString() }, group);
                    item.Tag = fact;

                    this.listView1.Items.Add(item);

                }
            }
            AdjustSplitterDistance();
        }

        /// <summary>
        /// Determines the best splitter distance based on visible content and size of font
        /// </summary>
        private void AdjustSplitterDistance()
        {
            // Estimates the list height as (items + groups + the list's vertical margin) × font
            // height, capped at half the panel height. For example, 10 items, 3 groups and a
            // margin of 0 with a 13-pixel font give 169; a 300-pixel panel caps that at 150. In
            // the else branch the panel's own FontHeight is the multiplier.
            if ((listView1.Items.Count + listView1.Groups.Count + listView1.Margin.Vertical) * listView1.Font.Height > this.Height / 2)
            {
                splitContainer1.SplitterDistance = this.Height / 2;
            }
            else
            {
                splitContainer1.SplitterDistance = (listView1.Items.Count + listView1.Groups.Count + listView1.Margin.Vertical) * this.FontHeight;
            }
        }

        #endregion ITextItemReportInsertObjectPanel Interface Methods
        #region Private Properties

        private TextItemReportInsertObjectPanelPresenter _presenter = null;

        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// Presenter managing user interaction for displaying person facts
        /// </summary>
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

        #endregion Public Properties

        #region Private utility methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The presenter is disposed together with the designer components, and only on the
                // disposing path.
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a split container with the list in the top panel and an empty window-coloured
        /// bottom panel used by AddControlToBottomPanel. The two groups that Update keeps are
        /// loaded from resources here.
        /// </summary>
        protected void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseInsertFactDataPanel));
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.FullRowSelect = true;
            this.listView1.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            new System.Windows.Forms.ListViewGroup(resources.GetString("listView1.Groups")),
            new System.Windows.Forms.ListViewGroup(resources.GetString("listView1.Groups1"))});
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.HideSelection = false;
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.SizeChanged += new System.EventHandler(this.listView1_SizeChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Window;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // Control
            //      
            this.ContextMenuStrip = this.contextMenuStrip1;
            // 
            // InsertFactDataPanel
            // 
            this.Controls.Add(this.splitContainer1);
            this.Name = "BaseInsertFactDataPanel";
            resources.ApplyResources(this, "$this");
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Private utility methods
        #region Controls

        private void listView1_SizeChanged(object sender, EventArgs e)
        {
            // The first column gets a third of the width and the second gets the rest less 5
            // pixels; a 300-pixel list gives 100 and 195.
            listView1.Columns[0].Width = listView1.Width / 3;
            listView1.Columns[1].Width = listView1.Width - listView1.Columns[0].Width - 5;
        }

        public System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.ComponentModel.IContainer components;

        #endregion Controls
    }
}
