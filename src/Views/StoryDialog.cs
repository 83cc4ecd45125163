/*
 * Hosts the modal story editor, with a rich-text editor on the left and the selected person's
 * insert panel on the right. Both come from StoryDialogPresenter and are placed into captioned
 * panels when the control loads. The presenter is injected first, then the MediaContainer and
 * Story setters forward to it, and Load builds the view, restores the splitter and can start
 * automatic story generation. Saving follows the editor's NeedSave flag: the editor's own save
 * request goes through the presenter, while OK wraps the save in an add-media or edit-media
 * command and closes only once nothing is left unsaved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using Microsoft.Practices.ObjectBuilder;
using TXTextControl;

using FTM.Data;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Extensions;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared;
using FTM.UI.Common;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Shared.Commands;
using FTM.Data.Commands.DataEntry;

namespace FTM.Media.Views
{
    [SmartPart]
    [ToolboxItem(false)]
    public class StoryDialog : System.Windows.Forms.UserControl, ISmartPartInfoProvider, IStoryDialog
    {
        /// <summary>
        /// Created by the presenter in InitView, so it is null until Load runs; NeedSave and the OK
        /// handler read it.
        /// </summary>
        private FullRTFEditor editor;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private StoryDialogPresenter _presenter;
        /// <summary>
        /// True only during StoryDialog_Load; while it is set, save requests raised by the editor
        /// are ignored.
        /// </summary>
        public Boolean Initializing { get; private set; }

        private SplitContainer splitContainer1;
        private CaptionPanel panel1;
        private CaptionPanel panel2;
        private Button buttonPersonIndex;
        private ToolTip toolTip1;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonHelp;
        private HelpProvider helpProvider;

        public StoryDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // At construction the designer's caption colours are replaced with the application's
            // configured theme colours.
            panel1.CaptionGradientBegin = Settings.Default.ControlDarkColor;
            panel1.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
            panel2.CaptionGradientBegin = Settings.Default.ControlDarkColor;
            panel2.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;

            buttonPersonIndex.Image = GlobalResources.index_sm;

            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
        }

        /// <summary>
        /// When set before the dialog loads, Load asks the options panel to generate a story
        /// automatically.
        /// </summary>
        public Boolean AutoGenerateStory { get; set; }
        public Boolean NeedSave
        {
            get
            {
                return this.editor.NeedSave;
            }
        }

        /// <summary>
        /// The injected presenter gets this control as its view at once. The MediaContainer and
        /// Story setters below write through to it, so they can only be used after injection.
        /// </summary>
        [CreateNew]
        public StoryDialogPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        public IMediaContainer MediaContainer { set { _presenter.MediaContainer = value; } }
        public IMedia Story { set { _presenter.Story = value; } }

        public void InitView()
        {
            this.editor = _presenter.GetEditor();
            this.editor.SaveReport += new System.EventHandler<System.EventArgs>(editor_SaveReport);

            // The editor sits below the caption bar and fills the rest of the panel. Anchoring on
            // all four sides keeps it sized with the panel as the dialog is resized.
            this.editor.Location = new Point(0, this.panel1.CaptionHeight);
            this.editor.Width = panel1.Width;
            this.editor.Height = panel1.Height - this.panel1.CaptionHeight;
            this.editor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Controls.Add(editor);

            var panel = _presenter.GetOptionsPanel();
            // The panel caption starts with the selected person's name; UpdatePersonName changes
            // it later.
            this.panel2.CaptionText = panel.SelectedPersonName;

            panel.Location = new Point(0, this.panel2.CaptionHeight); 
            panel.Width = this.panel2.Width;
            panel.Height = this.panel2.Height - this.panel2.CaptionHeight;
            panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel2.Controls.Add(panel);
        }

        public void UpdatePersonName(string name)
        {
            this.panel2.CaptionText = name;
        }

        private void editor_SaveReport(object sender, System.EventArgs e)
        {
            if (!this.Initializing)
            {
                // The presenter's result is inverted into NeedSave: a successful save clears the
                // flag, and a failed one leaves the text marked as unsaved.
                this.editor.NeedSave = !(_presenter.SaveReport(editor.RTF));
            }
        }

        #region ISmartPartInfoProvider Members
        /// <summary>
        /// Window workspaces get a modal, resizable dialog centred on its parent, with buttonCancel
        /// passed as the CancelButton and no minimise button, icon or taskbar entry. Any other
        /// workspace gets a new instance of the requested info type, and both get the same title.
        /// </summary>
        ISmartPartInfo ISmartPartInfoProvider.GetSmartPartInfo(Type type)
        {
            ISmartPartInfo info = null;
            if (type.IsAssignableFrom(typeof(Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo)))
            {
                Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo windowSmartPartInfo = new Microsoft.Practices.SmartClient.Library.Workspaces.WindowSmartPartInfo();
                windowSmartPartInfo.Modal = true;
                windowSmartPartInfo.ControlBox = true;
                windowSmartPartInfo.MinimizeBox = false;
                windowSmartPartInfo.MaximizeBox = true;
                windowSmartPartInfo.Keys["CancelButton"] = buttonCancel;
                windowSmartPartInfo.Keys["FormBorderStyle"] = FormBorderStyle.Sizable;
                windowSmartPartInfo.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
                windowSmartPartInfo.Keys["ShowInTaskBar"] = false;
                windowSmartPartInfo.Keys["ShowIcon"] = false;

                info = windowSmartPartInfo;
            }
            else
            {
                info = Activator.CreateInstance(type) as ISmartPartInfo;
            }
            info.Title = GlobalStrings.ProductName + GlobalStrings.SmartStory;
            info.Description = string.Empty;

            return info;
        }
        #endregion

        #region Event Handlers

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F1 is handled after normal processing: it clicks Help and the key is then reported
            // as handled.
            bool retVal = base.ProcessCmdKey(ref msg, keyData); // Process the keydown normally

            // Process F1 Help.
            if (keyData == Keys.F1)
            {
                this.buttonHelp.PerformClick();
                retVal = true;  // F1 was pressed return true so we don't get called twice
            }

            return retVal;
        }

        private void StoryDialog_Load(object sender, EventArgs e)
        {
            try
            {
                // Initializing is raised before InitView and cleared in finally, so even if
                // loading throws, later save requests are not ignored.
                this.Initializing = true;

                this.InitView();

                // Restores the splitter position that Dispose stored.
                this.splitContainer1.SplitterDistance = Settings.Default.StoryDialogSplitterDistance;

                if (this.AutoGenerateStory)
                {
                    _presenter.GetOptionsPanel().AutoGenerateStory();
                }
            }
            finally
            {
                this.Initializing = false;
            }
        }

        private void buttonPersonIndex_Click(object sender, EventArgs e)
        {
            _presenter.LaunchPersonIndexDialog();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Nothing is saved when the editor reports no unsaved changes, and the dialog then
            // closes directly.
            if (editor.NeedSave)
            {
                // if story is null then new story creation else editing story
                if (_presenter.Story == null)
                {
                    // For a new story the add-media command is created before FileSave. If
                    // NeedSave is still set afterwards the save failed and the command is
                    // cancelled; otherwise the command is updated with the presenter's Story and
                    // disposed.
                    var mediaCommand = MediaCommandCreator.Create<CommandAddMedia>() as CommandAddMedia;

                    editor.FileSave();
                    if (editor.NeedSave)
                    {
                        mediaCommand.CancelCommand();
                        mediaCommand = null;
                    }
                    else
                    {
                        mediaCommand.UpdateCommand(new List<IMedia>() { _presenter.Story });

                        //update related hash
                        var serviceContainer = _presenter.Story as IMediaServiceContainer;
                        // The stored file hash is refreshed after the write so it matches the
                        // saved content; stories that lack the service container interface skip
                        // this.
                        if (null != serviceContainer)
                        {
                            serviceContainer.GetHashService().UpdateFileHash();
                        }
                        mediaCommand.Dispose();
                    }
                }
                else
                {
                    var mediaList = new List<IMedia>();
                    mediaList.Add(_presenter.Story);

                    // An existing story is saved inside an edit-media command scope, and the hash
                    // refresh happens before that command is disposed.
                    using (var command = MediaCommandCreator.Create<CommandEditMedia>(mediaList))
                    {
                        editor.FileSave();

                        //update related hash
                        var serviceContainer = _presenter.Story as IMediaServiceContainer;
                        if (null != serviceContainer)
                        {
                            serviceContainer.GetHashService().UpdateFileHash();
                        }
                    }
                }
            }

            // Also reached after a failed save; NeedSave is then still set and the dialog stays
            // open.
            if (!editor.NeedSave)
            {
                this.ParentForm.Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closes without saving, so unsaved edits are discarded.
            this.ParentForm.Close();
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            HelpUtility.ShowHelp(this.helpProvider.HelpNamespace, this.helpProvider.GetHelpNavigator(this), this.helpProvider.GetHelpKeyword(this));
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The splitter position is stored on every Dispose call, before any disposal, so the
            // next dialog opens with the same layout.
            Settings.Default.StoryDialogSplitterDistance = splitContainer1.SplitterDistance;
            
            if (disposing && components != null)
            {
                // The presenter is disposed only on an explicit dispose while designer components
                // exist.
                _presenter.Dispose();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StoryDialog));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1 = new FTM.UI.Common.CaptionPanel();
            this.panel2 = new FTM.UI.Common.CaptionPanel();
            this.buttonPersonIndex = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            this.helpProvider.SetShowHelp(this.splitContainer1.Panel1, ((bool)(resources.GetObject("splitContainer1.Panel1.ShowHelp"))));
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel2);
            this.helpProvider.SetShowHelp(this.splitContainer1.Panel2, ((bool)(resources.GetObject("splitContainer1.Panel2.ShowHelp"))));
            this.helpProvider.SetShowHelp(this.splitContainer1, ((bool)(resources.GetObject("splitContainer1.ShowHelp"))));
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.panel1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panel1.BorderRoundedBottom = false;
            this.panel1.BorderRoundedTop = true;
            this.panel1.CaptionFont = null;
            this.panel1.CaptionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(64)))), ((int)(((byte)(96)))));
            this.panel1.CaptionGradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panel1.CaptionGradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(116)))), ((int)(((byte)(160)))));
            this.panel1.CaptionGradientPaint = false;
            this.panel1.CaptionHeight = 27;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.CaptionTextWidth = -1;
            this.panel1.CaptionVisible = true;
            this.panel1.FixResize = false;
            this.panel1.Name = "panel1";
            this.panel1.PanelGradientPaint = false;
            this.helpProvider.SetShowHelp(this.panel1, ((bool)(resources.GetObject("panel1.ShowHelp"))));
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.panel2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panel2.BorderRoundedBottom = false;
            this.panel2.BorderRoundedTop = true;
            this.panel2.CaptionFont = null;
            this.panel2.CaptionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(64)))), ((int)(((byte)(96)))));
            this.panel2.CaptionGradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panel2.CaptionGradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(116)))), ((int)(((byte)(160)))));
            this.panel2.CaptionGradientPaint = false;
            this.panel2.CaptionHeight = 27;
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.CaptionTextWidth = -1;
            this.panel2.CaptionVisible = true;
            this.panel2.Controls.Add(this.buttonPersonIndex);
            this.panel2.FixResize = false;
            this.panel2.Name = "panel2";
            this.panel2.PanelGradientPaint = false;
            this.helpProvider.SetShowHelp(this.panel2, ((bool)(resources.GetObject("panel2.ShowHelp"))));
            // 
            // buttonPersonIndex
            // 
            resources.ApplyResources(this.buttonPersonIndex, "buttonPersonIndex");
            this.buttonPersonIndex.Name = "buttonPersonIndex";
            this.helpProvider.SetShowHelp(this.buttonPersonIndex, ((bool)(resources.GetObject("buttonPersonIndex.ShowHelp"))));
            this.toolTip1.SetToolTip(this.buttonPersonIndex, resources.GetString("buttonPersonIndex.ToolTip"));
            this.buttonPersonIndex.UseVisualStyleBackColor = true;
            this.buttonPersonIndex.Click += new System.EventHandler(this.buttonPersonIndex_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.helpProvider.SetShowHelp(this.buttonOK, ((bool)(resources.GetObject("buttonOK.ShowHelp"))));
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.helpProvider.SetShowHelp(this.buttonCancel, ((bool)(resources.GetObject("buttonCancel.ShowHelp"))));
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // StoryDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.splitContainer1);
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "StoryDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.StoryDialog_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
