/*
 * A modal Windows Forms dialog that asks for a media file name and lets the user tick categories
 * from a CategoryManager. Setting Filename also records the starting name, and ValidateFilename
 * puts that name back when the typed text is not a valid file name. Validation runs when the name
 * box loses focus and again when OK is clicked. OK stays enabled only while the trimmed name is
 * non-empty. F1 opens the same help as the Help button.
 */
using FTM.Shared;
using FTM.UI.Common.Categories;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Media.Views
{
    [ToolboxItem(false)]
    public class RenameAndCategorizeView : Form
    {
        /// <summary>
        /// Set only by the second constructor and passed to the category list in OnLoad, so with
        /// the parameterless constructor it stays null.
        /// </summary>
        private CategoryManager categoryManager;
        /// <summary>
        /// The last value given through Filename; ValidateFilename restores it after rejecting
        /// typed text.
        /// </summary>
        private string originalName;

        public RenameAndCategorizeView()
        {
            InitializeComponent();
            Text = GlobalStrings.MediaCopyFolder;
        }

        /// <summary>
        /// Chains to this() so the controls exist before the manager is stored; the manager must be
        /// set before the form is shown because OnLoad uses it.
        /// </summary>
        public RenameAndCategorizeView(CategoryManager manager) : this()
        {
            categoryManager = manager;
        }

        /// <summary>
        /// The header and message texts set here replace the hard-coded designer texts.
        /// </summary>
        protected override void OnLoad(EventArgs args)
        {
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
            Text = GlobalStrings.MediaCopyFolder;
            categoryListView.InitializeCategories(categoryManager);
            categoryListView.HeaderText = GlobalStrings.Category;
            categoryListView.MessageText = GlobalStrings.Categories;
            textBoxName.Focus();

            base.OnLoad(args);
        }

        /// <summary>
        /// Catching F1 here makes it work whichever control has focus; returning true stops further
        /// handling of the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message message, Keys keys)
        {
            switch (keys)
            {
                case Keys.F1:
                    buttonHelp_Click(this, EventArgs.Empty);
                    return true;
            }
            return base.ProcessCmdKey(ref message, keys);
        }

        /// <summary>
        /// Checks the trimmed text, but the warning shows the text as typed, and a failure resets
        /// the box to originalName.
        /// </summary>
        private void ValidateFilename()
        {
            if (!RenameFileDialog.IsValidFileName(textBoxName.Text.Trim()))
            {
                MessageBox.Show(string.Format(GlobalStrings.FileInvalidCharacterWarning, textBoxName.Text), GlobalStrings.FileInvalidCharacterCaption,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxName.Text = originalName;
            }
        }

        /// <summary>
        /// For example, a name of only spaces trims to length 0 and disables OK.
        /// </summary>
        private void textBoxName_TextChanged(object sender, EventArgs args)
        {
            buttonOK.Enabled = textBoxName.Text.Trim().Length > 0;
        }

        private void textBoxName_Leave(object sender, EventArgs args)
        {
            ValidateFilename();
        }

        private void buttonOK_Click(object sender, EventArgs args)
        {
            ValidateFilename();
        }

        private void buttonHelp_Click(object sender, EventArgs args)
        {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        public string Message
        {
            get { return labelName.Text; }
            set { labelName.Text = value; }
        }

        /// <summary>
        /// The getter returns the text untrimmed; the setter also resets originalName.
        /// </summary>
        public string Filename
        {
            get { return textBoxName.Text; }
            set
            {
                textBoxName.Text = value;
                originalName = value;
            }
        }

        #region Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private FTM.UI.Common.Categories.CategoryListView categoryListView;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelName;
        private TextBox textBoxName;
        private System.Windows.Forms.HelpProvider helpProvider;

        /// <summary>
        /// Layout, captions and help settings come from the resource file. AcceptButton makes Enter
        /// click OK, and CancelButton makes Esc close the dialog with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameAndCategorizeView));
            categoryListView = new FTM.UI.Common.Categories.CategoryListView();
            buttonHelp = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            buttonOK = new System.Windows.Forms.Button();
            labelName = new System.Windows.Forms.Label();
            textBoxName = new System.Windows.Forms.TextBox();
            helpProvider = new System.Windows.Forms.HelpProvider();
            SuspendLayout();
            // 
            // categoryListView
            // 
            resources.ApplyResources(categoryListView, "categoryListView");
            categoryListView.HeaderText = "Category";
            helpProvider.SetHelpKeyword(categoryListView, resources.GetString("categoryListView.HelpKeyword"));
            helpProvider.SetHelpNavigator(categoryListView, (HelpNavigator)resources.GetObject("categoryListView.HelpNavigator"));
            helpProvider.SetHelpString(categoryListView, resources.GetString("categoryListView.HelpString"));
            categoryListView.MessageText = "Ca&tegories:";
            categoryListView.Name = "categoryListView";
            helpProvider.SetShowHelp(categoryListView, (bool)resources.GetObject("categoryListView.ShowHelp"));
            // 
            // buttonHelp
            // 
            resources.ApplyResources(buttonHelp, "buttonHelp");
            helpProvider.SetHelpKeyword(buttonHelp, resources.GetString("buttonHelp.HelpKeyword"));
            helpProvider.SetHelpNavigator(buttonHelp, (HelpNavigator)resources.GetObject("buttonHelp.HelpNavigator"));
            helpProvider.SetHelpString(buttonHelp, resources.GetString("buttonHelp.HelpString"));
            buttonHelp.Name = "buttonHelp";
            helpProvider.SetShowHelp(buttonHelp, (bool)resources.GetObject("buttonHelp.ShowHelp"));
            buttonHelp.UseVisualStyleBackColor = true;
            buttonHelp.Click += new System.EventHandler(buttonHelp_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            helpProvider.SetHelpKeyword(buttonCancel, resources.GetString("buttonCancel.HelpKeyword"));
            helpProvider.SetHelpNavigator(buttonCancel, (HelpNavigator)resources.GetObject("buttonCancel.HelpNavigator"));
            helpProvider.SetHelpString(buttonCancel, resources.GetString("buttonCancel.HelpString"));
            buttonCancel.Name = "buttonCancel";
            helpProvider.SetShowHelp(buttonCancel, (bool)resources.GetObject("buttonCancel.ShowHelp"));
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            helpProvider.SetHelpKeyword(buttonOK, resources.GetString("buttonOK.HelpKeyword"));
            helpProvider.SetHelpNavigator(buttonOK, (HelpNavigator)resources.GetObject("buttonOK.HelpNavigator"));
            helpProvider.SetHelpString(buttonOK, resources.GetString("buttonOK.HelpString"));
            buttonOK.Name = "buttonOK";
            helpProvider.SetShowHelp(buttonOK, (bool)resources.GetObject("buttonOK.ShowHelp"));
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += new System.EventHandler(buttonOK_Click);
            // 
            // labelName
            // 
            resources.ApplyResources(labelName, "labelName");
            helpProvider.SetHelpKeyword(labelName, resources.GetString("labelName.HelpKeyword"));
            helpProvider.SetHelpNavigator(labelName, (HelpNavigator)resources.GetObject("labelName.HelpNavigator"));
            helpProvider.SetHelpString(labelName, resources.GetString("labelName.HelpString"));
            labelName.Name = "labelName";
            helpProvider.SetShowHelp(labelName, (bool)resources.GetObject("labelName.ShowHelp"));
            // 
            // textBoxName
            // 
            resources.ApplyResources(textBoxName, "textBoxName");
            helpProvider.SetHelpKeyword(textBoxName, resources.GetString("textBoxName.HelpKeyword"));
            helpProvider.SetHelpNavigator(textBoxName, (HelpNavigator)resources.GetObject("textBoxName.HelpNavigator"));
            helpProvider.SetHelpString(textBoxName, resources.GetString("textBoxName.HelpString"));
            textBoxName.Name = "textBoxName";
            helpProvider.SetShowHelp(textBoxName, (bool)resources.GetObject("textBoxName.ShowHelp"));
            textBoxName.TextChanged += new System.EventHandler(textBoxName_TextChanged);
            textBoxName.Leave += new System.EventHandler(textBoxName_Leave);
            // 
            // helpProvider
            // 
            resources.ApplyResources(helpProvider, "helpProvider");
            // 
            // RenameAndCategorizeView
            // 
            AcceptButton = buttonOK;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(textBoxName);
            Controls.Add(labelName);
            Controls.Add(buttonHelp);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Controls.Add(categoryListView);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            helpProvider.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
            helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RenameAndCategorizeView";
            helpProvider.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion
    }
}
