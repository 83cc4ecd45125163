namespace FTM.Media.Views
{
    partial class StoryOptionsPanel
    {
        private System.ComponentModel.IContainer components = null;
        private StoryOptionsPresenter _presenter;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panelToolStrip;
        private FTM.UI.Common.SplitButton splitButtonInsert;
        private System.Windows.Forms.ComboBox comboBox1;
        protected FTM.Shared.Controls.ToolStripEx toolStripExChartOptionsStrip;
        private System.Windows.Forms.ToolStripButton toolStripButtonFacts;
        private System.Windows.Forms.ToolStripButton toolStripButtonMedia;
        private System.Windows.Forms.ToolStripButton toolStripButtonTimeline;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripInsert;
        private System.Windows.Forms.ToolStripMenuItem includeCitationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertAllCitationsForThisFactToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertThisCitationToolStripMenuItem;
        private System.Windows.Forms.Panel panel1;
        private BioPanelOptions bioPanelOptions1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label labelInfoText;
        private System.Windows.Forms.ToolTip toolTip1;

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StoryOptionsPanel));
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.labelInfoText = new System.Windows.Forms.Label();
            this.bioPanelOptions1 = new BioPanelOptions();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelToolStrip = new System.Windows.Forms.Panel();
            this.splitButtonInsert = new FTM.UI.Common.SplitButton();
            this.contextMenuStripInsert = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.includeCitationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertAllCitationsForThisFactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertThisCitationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.toolStripExChartOptionsStrip = new FTM.Shared.Controls.ToolStripEx();
            this.toolStripButtonFacts = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMedia = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonTimeline = new System.Windows.Forms.ToolStripButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panelToolStrip.SuspendLayout();
            this.contextMenuStripInsert.SuspendLayout();
            this.toolStripExChartOptionsStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.panel3);
            this.panel4.Controls.Add(this.bioPanelOptions1);
            this.panel4.Controls.Add(this.panel1);
            this.panel4.Controls.Add(this.panelToolStrip);
            this.panel4.Controls.Add(this.toolStripExChartOptionsStrip);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.SystemColors.Info;
            this.panel3.Controls.Add(this.labelInfoText);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.panel3.Name = "panel3";
            this.panel3.LocationChanged += new System.EventHandler(this.panel3_LocationChanged);
            this.panel3.SizeChanged += new System.EventHandler(this.labelInfoText_setTooltip);
            // 
            // labelInfoText
            // 
            resources.ApplyResources(this.labelInfoText, "labelInfoText");
            this.labelInfoText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelInfoText.Name = "labelInfoText";
            this.labelInfoText.UseMnemonic = false;
            this.labelInfoText.TextChanged += new System.EventHandler(this.labelInfoText_setTooltip);
            // 
            // bioPanelOptions1
            // 
            resources.ApplyResources(this.bioPanelOptions1, "bioPanelOptions1");
            this.bioPanelOptions1.Name = "bioPanelOptions1";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Name = "panel1";
            // 
            // panelToolStrip
            // 
            resources.ApplyResources(this.panelToolStrip, "panelToolStrip");
            this.panelToolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.panelToolStrip.Controls.Add(this.splitButtonInsert);
            this.panelToolStrip.Controls.Add(this.comboBox1);
            this.panelToolStrip.Name = "panelToolStrip";
            // 
            // splitButtonInsert
            // 
            resources.ApplyResources(this.splitButtonInsert, "splitButtonInsert");
            this.splitButtonInsert.ContextMenuStrip = this.contextMenuStripInsert;
            this.splitButtonInsert.Name = "splitButtonInsert";
            this.splitButtonInsert.UseVisualStyleBackColor = true;
            this.splitButtonInsert.Click += new System.EventHandler(this.toolStripButtonInsert_Click);
            // 
            // contextMenuStripInsert
            // 
            this.contextMenuStripInsert.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.includeCitationToolStripMenuItem,
            this.insertAllCitationsForThisFactToolStripMenuItem,
            this.insertThisCitationToolStripMenuItem});
            this.contextMenuStripInsert.Name = "contextMenuStripInsert";
            resources.ApplyResources(this.contextMenuStripInsert, "contextMenuStripInsert");
            // 
            // includeCitationToolStripMenuItem
            // 
            this.includeCitationToolStripMenuItem.CheckOnClick = true;
            this.includeCitationToolStripMenuItem.Name = "includeCitationToolStripMenuItem";
            resources.ApplyResources(this.includeCitationToolStripMenuItem, "includeCitationToolStripMenuItem");
            this.includeCitationToolStripMenuItem.Click += new System.EventHandler(this.includeCitationToolStripMenuItem_CheckedChanged);
            // 
            // insertAllCitationsForThisFactToolStripMenuItem
            // 
            this.insertAllCitationsForThisFactToolStripMenuItem.Name = "insertAllCitationsForThisFactToolStripMenuItem";
            resources.ApplyResources(this.insertAllCitationsForThisFactToolStripMenuItem, "insertAllCitationsForThisFactToolStripMenuItem");
            this.insertAllCitationsForThisFactToolStripMenuItem.Click += new System.EventHandler(this.insertAllCitationsForThisFactToolStripMenuItem_Click);
            // 
            // insertThisCitationToolStripMenuItem
            // 
            this.insertThisCitationToolStripMenuItem.Name = "insertThisCitationToolStripMenuItem";
            resources.ApplyResources(this.insertThisCitationToolStripMenuItem, "insertThisCitationToolStripMenuItem");
            this.insertThisCitationToolStripMenuItem.Click += new System.EventHandler(this.insertThisCitationToolStripMenuItem_Click);
            // 
            // comboBox1
            // 
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectionChangeCommitted += new System.EventHandler(this.toolStripComboBox1_SelectedIndexChanged);
            // 
            // toolStripExChartOptionsStrip
            // 
            this.toolStripExChartOptionsStrip.ClickThrough = false;
            this.toolStripExChartOptionsStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExChartOptionsStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonFacts,
            this.toolStripButtonMedia,
            this.toolStripButtonTimeline});
            resources.ApplyResources(this.toolStripExChartOptionsStrip, "toolStripExChartOptionsStrip");
            this.toolStripExChartOptionsStrip.Name = "toolStripExChartOptionsStrip";
            this.toolStripExChartOptionsStrip.SuppressHighlighting = true;
            this.toolStripExChartOptionsStrip.TabStop = true;
            // 
            // toolStripButtonFacts
            // 
            this.toolStripButtonFacts.CheckOnClick = true;
            this.toolStripButtonFacts.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonFacts, "toolStripButtonFacts");
            this.toolStripButtonFacts.Name = "toolStripButtonFacts";
            this.toolStripButtonFacts.Click += new System.EventHandler(this.toolStripButtonFacts_CheckedChanged);
            // 
            // toolStripButtonMedia
            // 
            this.toolStripButtonMedia.CheckOnClick = true;
            this.toolStripButtonMedia.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonMedia, "toolStripButtonMedia");
            this.toolStripButtonMedia.Name = "toolStripButtonMedia";
            this.toolStripButtonMedia.Click += new System.EventHandler(this.toolStripButtonMedia_Click);
            // 
            // toolStripButtonTimeline
            // 
            this.toolStripButtonTimeline.CheckOnClick = true;
            this.toolStripButtonTimeline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonTimeline, "toolStripButtonTimeline");
            this.toolStripButtonTimeline.Name = "toolStripButtonTimeline";
            this.toolStripButtonTimeline.Click += new System.EventHandler(this.toolStripButtonPlaces_Click);
            // 
            // StoryOptionsPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.panel4);
            this.Name = "StoryOptionsPanel";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.StoryOptionsPanel_Load);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panelToolStrip.ResumeLayout(false);
            this.panelToolStrip.PerformLayout();
            this.contextMenuStripInsert.ResumeLayout(false);
            this.toolStripExChartOptionsStrip.ResumeLayout(false);
            this.toolStripExChartOptionsStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }   //  StoryOptionsPanel
}
