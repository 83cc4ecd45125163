/*
 * Shows one titled, read-only entry (a fact in a chosen format, a note's rich text, or a person's
 * biography sentences) and acts as a drag handle for its container. It keeps no selection of its
 * own. Selection changes are collapsed, and mouse moves with the left button held, or presses on
 * the button, are raised as this control's own MouseDown so the parent can start a drag. The
 * parent supplies PanelObject, FormatString and FormatProvider before the control loads. The Load
 * handler renders the text, and any later text change runs it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TaldaTor.Shared.Data;
using FTM.Shared.PersonFormatUtilities;
using FTM.Shared;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views
{
    [ToolboxItem(false)]
    public class FactDisplayPanel : UserControl, IFactDisplayPanel
    {
        /// <summary>
        /// True while the Load handler writes to richTextBox1, so the TextChanged it raises does
        /// not start a second, recursive load.
        /// </summary>
        bool _loading = false;

        private IContainer components = null;
        private Label labelTitle;
        private Label labelLine;
        private RichTextBox richTextBox1;
        private Button button1;
        private ToolTip toolTip1;

        public FactDisplayPanel()
        {
            InitializeComponent();
        }

        #region Properties

        public string Title
        {
            set
            {
                labelTitle.Text = value;
            }
        }

        #endregion

        #region IFactDisplayPanel Members

        public object PanelObject
        {
            get;
            set;
        }

        public IFormatProvider FormatProvider
        {
            get;
            set;
        }

        public string FormatString
        {
            get;
            set;
        }

        public string SelectedText
        {
            get;
            set;
        }

        private void FactDisplayPanel_Enter(object sender, EventArgs e)
        {
            SetFocused();
        }

        private void FactDisplayPanel_Leave(object sender, EventArgs e)
        {
            SetUnfocused();
        }

        /// <summary>
        /// Repaints from the real focus state: highlight colours if focus is still inside this
        /// control, window colours if not.
        /// </summary>
        public void SetActive()
        {
            if (ContainsFocus)
                SetFocused();
            else
                SetUnfocused();
        }

        public void SetInactive()
        {
            SetFocused();
        }

        public bool UseHistoricalWeather
        { get { return false; } }

        private void SetFocused()
        {
            labelTitle.BackColor = SystemColors.GradientInactiveCaption;
            BackColor = SystemColors.GradientInactiveCaption;
            richTextBox1.BackColor = SystemColors.GradientInactiveCaption;
            // The button's text colour always tracks the background, so its caption stays the same
            // colour as the panel.
            button1.ForeColor = SystemColors.GradientInactiveCaption;
        }

        private void SetUnfocused()
        {
            labelTitle.BackColor = BackColor = SystemColors.Window;
            richTextBox1.BackColor = SystemColors.Window;
            button1.ForeColor = SystemColors.Window;
        }

        /// <summary>
        /// Renders PanelObject by its type; a PanelObject of any other type leaves the text
        /// unchanged. A null PanelObject means nothing was assigned yet, so nothing is drawn.
        /// </summary>
        private void FactDisplayPanel_Load(object sender, EventArgs e)
        {
            if (PanelObject == null)
                return;

            _loading = true;

            if (PanelObject is IFact)
            {
                richTextBox1.Cursor = Cursors.Hand;
                richTextBox1.SelectionBackColor = richTextBox1.BackColor;
                // With no FormatString the fact's default ToString is used; otherwise the given
                // format and provider decide the text.
                richTextBox1.Text = (String.IsNullOrEmpty(FormatString)) ? (PanelObject as IFact).ToString() : (PanelObject as IFact).ToString(FormatString, FormatProvider);
            }
            else if (PanelObject is INote)
            {
                try
                {
                    // Setting Rtf throws ArgumentException when the note is not valid RTF, so the
                    // note's text is shown as plain text instead.
                    richTextBox1.Rtf = (PanelObject as INote).Text;
                }
                catch (ArgumentException)
                {
                    richTextBox1.Text = (PanelObject as INote).Text;
                }
            }
            else if (PanelObject is IPerson)
            {
                StringBuilder sb = new StringBuilder();
                IPerson person = (PanelObject as IPerson);
                IList<IFact> bioFacts = new PersonBioFormatInfo().GetFilteredFactBioList(person);
                CustomFactSentenceFormatInfo context = new CustomFactSentenceFormatInfo();
                context.RootPerson = person;
                foreach (IFact fact in bioFacts)
                {
                    // The person's preferred birth fact is left out of the biography.
                    if (person.Facts.GetPreferred(SharedFTMSDK.FactTypeID.BIRTH) != fact)
                    {
                        sb.AppendFormat("{0} ", fact.ToString(fact.Type.SentenceFormat, context));
                        // Only the first sentence uses the context's initial person form; every
                        // later sentence is written with the short form.
                        context.PersonTokenContext = PersonTokenContext.Short;
                    }
                }
                // Each sentence is followed by a space, so Trim removes the trailing one; two
                // facts give "A. B." rather than "A. B. ".
                richTextBox1.Text = sb.ToString().Trim();
            }

            _loading = false;
        }

        private void richTextBox1_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            // Grows the panel to fit its text. For content 40 px high, Font.Height 13 (13 × 0.5 =
            // 6.5, truncated to 6) and a 15 px title, the height is 40 + 6 + 15 + 10 = 71.
            Height = e.NewRectangle.Height + (int)(Font.Height * 0.5) + labelTitle.Height + 10;
        }

        private void richTextBox1_SelectionChanged(object sender, EventArgs e)
        {
            // Collapses every selection at once, so text can never be highlighted and a
            // press-and-drag reaches the parent as a drag of the whole item.
            richTextBox1.SelectionLength = 0;
        }

        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {
            if (!_loading)
            {
                // Any text change from outside a load redraws the content from PanelObject.
                FactDisplayPanel_Load(this, EventArgs.Empty);
            }
        }

        private void richTextBox1_Enter(object sender, EventArgs e)
        {
            Focus();
        }

        private void richTextBox1_MouseMove(object sender, MouseEventArgs e)
        {
            // A move with the left button held is raised as this control's MouseDown, which the
            // parent handles by starting a drag.
            if (e.Button == MouseButtons.Left)
                OnMouseDown(e);
        }

        private void richTextBox1_DoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick(e);
        }

        private void button1_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        private void FactDisplayPanel_ContextMenuStripChanged(object sender, EventArgs e)
        {
            // Keeps the rich text box on the same context menu as the panel, so right-clicking the
            // text shows it too.
            richTextBox1.ContextMenuStrip = ContextMenuStrip;
        }

        private void button1_MouseEnter(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(button1, GlobalStrings.DragToInsertIntoDocument);
        }

        #endregion

        #region IFactDisplayPanel Members


        /// <summary>
        /// Explicit interface member that returns the result of Control.Focus.
        /// </summary>
        bool IFactDisplayPanel.Focus()
        {
            return this.Focus();
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FactDisplayPanel));
            this.labelTitle = new Label();
            this.labelLine = new Label();
            this.richTextBox1 = new RichTextBox();
            this.button1 = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.BackColor = SystemColors.Window;
            this.labelTitle.ForeColor = SystemColors.HotTrack;
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Click += new EventHandler(this.richTextBox1_Enter);
            this.labelTitle.DoubleClick += new EventHandler(this.richTextBox1_DoubleClick);
            this.labelTitle.MouseMove += new MouseEventHandler(this.richTextBox1_MouseMove);
            // 
            // labelLine
            // 
            resources.ApplyResources(this.labelLine, "labelLine");
            this.labelLine.BackColor = SystemColors.InactiveCaption;
            this.labelLine.Name = "labelLine";
            this.labelLine.Click += new EventHandler(this.richTextBox1_Enter);
            this.labelLine.DoubleClick += new EventHandler(this.richTextBox1_DoubleClick);
            this.labelLine.MouseMove += new MouseEventHandler(this.richTextBox1_MouseMove);
            // 
            // richTextBox1
            // 
            resources.ApplyResources(this.richTextBox1, "richTextBox1");
            this.richTextBox1.BackColor = SystemColors.Window;
            this.richTextBox1.BorderStyle = BorderStyle.None;
            this.richTextBox1.Cursor = Cursors.Hand;
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.ContentsResized += new ContentsResizedEventHandler(this.richTextBox1_ContentsResized);
            this.richTextBox1.SelectionChanged += new EventHandler(this.richTextBox1_SelectionChanged);
            this.richTextBox1.TextChanged += new EventHandler(this.richTextBox1_TextChanged);
            this.richTextBox1.DoubleClick += new EventHandler(this.richTextBox1_DoubleClick);
            this.richTextBox1.Enter += new EventHandler(this.richTextBox1_Enter);
            this.richTextBox1.MouseMove += new MouseEventHandler(this.richTextBox1_MouseMove);
            // 
            // button1
            // 
            this.button1.AutoEllipsis = true;
            resources.ApplyResources(this.button1, "button1");
            this.button1.ForeColor = SystemColors.Window;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.MouseDown += new MouseEventHandler(this.button1_MouseDown);
            this.button1.MouseEnter += new EventHandler(this.button1_MouseEnter);
            // 
            // FactDisplayPanel
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelLine);
            this.Cursor = Cursors.Hand;
            this.Name = "FactDisplayPanel";
            resources.ApplyResources(this, "$this");
            this.Load += new EventHandler(this.FactDisplayPanel_Load);
            this.ContextMenuStripChanged += new EventHandler(this.FactDisplayPanel_ContextMenuStripChanged);
            this.Enter += new EventHandler(this.FactDisplayPanel_Enter);
            this.Leave += new EventHandler(this.FactDisplayPanel_Leave);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
