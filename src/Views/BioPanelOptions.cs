/*
 * Holds the biography options: photo, title, parents, spouse, all spouses, children, siblings and
 * historical weather. Every box starts checked except historical weather, which starts unchecked.
 * Text and layout come from the resource file, and the title and divider labels are private.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using FTM.Shared;
using TaldaTor.Shared;

namespace FTM.Media.Views
{
    /// <summary>
    /// Base Panel for Bio Options
    /// </summary>
    public class BioPanelOptions : UserControl
    {
        /// <summary>
        /// Constructor for base Panel
        /// </summary>
        public BioPanelOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BioPanelOptions));
            this.cbPhoto = new System.Windows.Forms.CheckBox();
            this.cbIncludeTitle = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludeParents = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludeSpouse = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludeAllSpouses = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludeChildren = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludeSiblings = new System.Windows.Forms.CheckBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelLine = new System.Windows.Forms.Label();
            this.labelLine2 = new System.Windows.Forms.Label();
            this.checkBoxIncludeHistoricalWeather = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbPhoto
            // 
            resources.ApplyResources(this.cbPhoto, "cbPhoto");
            this.cbPhoto.Checked = true;
            this.cbPhoto.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbPhoto.Name = "cbPhoto";
            this.cbPhoto.UseVisualStyleBackColor = true;
            // 
            // cbIncludeTitle
            // 
            resources.ApplyResources(this.cbIncludeTitle, "cbIncludeTitle");
            this.cbIncludeTitle.Checked = true;
            this.cbIncludeTitle.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbIncludeTitle.Name = "cbIncludeTitle";
            this.cbIncludeTitle.UseVisualStyleBackColor = true;
            // 
            // checkBoxIncludeParents
            // 
            resources.ApplyResources(this.checkBoxIncludeParents, "checkBoxIncludeParents");
            this.checkBoxIncludeParents.Checked = true;
            this.checkBoxIncludeParents.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIncludeParents.Name = "checkBoxIncludeParents";
            this.checkBoxIncludeParents.UseVisualStyleBackColor = true;
            // 
            // checkBoxIncludeSpouse
            // 
            resources.ApplyResources(this.checkBoxIncludeSpouse, "checkBoxIncludeSpouse");
            this.checkBoxIncludeSpouse.Checked = true;
            this.checkBoxIncludeSpouse.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIncludeSpouse.Name = "checkBoxIncludeSpouse";
            this.checkBoxIncludeSpouse.UseVisualStyleBackColor = true;
            // 
            // checkBoxIncludeAllSpouses
            // 
            resources.ApplyResources(this.checkBoxIncludeAllSpouses, "checkBoxIncludeAllSpouses");
            this.checkBoxIncludeAllSpouses.Checked = true;
            this.checkBoxIncludeAllSpouses.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIncludeAllSpouses.Name = "checkBoxIncludeAllSpouses";
            this.checkBoxIncludeAllSpouses.UseVisualStyleBackColor = true;
            // 
            // checkBoxIncludeChildren
            // 
            resources.ApplyResources(this.checkBoxIncludeChildren, "checkBoxIncludeChildren");
            this.checkBoxIncludeChildren.Checked = true;
            this.checkBoxIncludeChildren.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIncludeChildren.Name = "checkBoxIncludeChildren";
            this.checkBoxIncludeChildren.UseVisualStyleBackColor = true;
            // 
            // checkBoxIncludeSiblings
            // 
            resources.ApplyResources(this.checkBoxIncludeSiblings, "checkBoxIncludeSiblings");
            this.checkBoxIncludeSiblings.Checked = true;
            this.checkBoxIncludeSiblings.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIncludeSiblings.Name = "checkBoxIncludeSiblings";
            this.checkBoxIncludeSiblings.UseVisualStyleBackColor = true;
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // labelLine
            // 
            resources.ApplyResources(this.labelLine, "labelLine");
            this.labelLine.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.labelLine.Name = "labelLine";
            // 
            // labelLine2
            // 
            resources.ApplyResources(this.labelLine2, "labelLine2");
            this.labelLine2.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.labelLine2.Name = "labelLine2";
            // 
            // checkBoxIncludeHistoricalWeather
            // 
            resources.ApplyResources(this.checkBoxIncludeHistoricalWeather, "checkBoxIncludeHistoricalWeather");
            this.checkBoxIncludeHistoricalWeather.Checked = false;
            this.checkBoxIncludeHistoricalWeather.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.checkBoxIncludeHistoricalWeather.Name = "checkBoxIncludeHistoricalWeather";
            this.checkBoxIncludeHistoricalWeather.UseVisualStyleBackColor = true;
            // 
            // BioPanelOptions
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelLine);
            this.Controls.Add(this.checkBoxIncludeParents);
            this.Controls.Add(this.checkBoxIncludeSiblings);
            this.Controls.Add(this.checkBoxIncludeSpouse);
            this.Controls.Add(this.cbIncludeTitle);
            this.Controls.Add(this.checkBoxIncludeChildren);
            this.Controls.Add(this.cbPhoto);
            this.Controls.Add(this.checkBoxIncludeAllSpouses);
            this.Controls.Add(this.labelLine2);
            this.Controls.Add(this.checkBoxIncludeHistoricalWeather);
            this.Name = "BioPanelOptions";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        /// <summary>
        /// The option checkboxes are public fields, so whatever hosts this panel reads each Checked
        /// value directly rather than through properties.
        /// </summary>
        public System.Windows.Forms.CheckBox cbPhoto;
        public System.Windows.Forms.CheckBox cbIncludeTitle;
        public System.Windows.Forms.CheckBox checkBoxIncludeParents;
        public System.Windows.Forms.CheckBox checkBoxIncludeSpouse;
        public System.Windows.Forms.CheckBox checkBoxIncludeAllSpouses;
        public System.Windows.Forms.CheckBox checkBoxIncludeChildren;
        public System.Windows.Forms.CheckBox checkBoxIncludeSiblings;

        private IContainer components;

        private Label labelTitle;
        private Label labelLine;
        private Label labelLine2;
        public CheckBox checkBoxIncludeHistoricalWeather;
    }
}
