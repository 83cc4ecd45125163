namespace FTM.Media.Views
{
  partial class MediaUsageView
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaUsageView));
      this.listViewLinks = new System.Windows.Forms.ListView();
      this.colLink = new System.Windows.Forms.ColumnHeader();
      this.colFact = new System.Windows.Forms.ColumnHeader();
      this.imageListLinks = new System.Windows.Forms.ImageList(this.components);
      this.btnClose = new System.Windows.Forms.Button();
      this.btnHelp = new System.Windows.Forms.Button();
      this.imgMedia = new System.Windows.Forms.PictureBox();
      this.lblCaption = new System.Windows.Forms.Label();
      this.helpProvider = new System.Windows.Forms.HelpProvider();
      this.btnUnlink = new System.Windows.Forms.Button();
      this.dividerLine = new FTM.UI.Common.MultiLineLabel();
      this.checkBoxDelete = new System.Windows.Forms.CheckBox();
      this._elementHost1 = new System.Windows.Forms.Integration.ElementHost();
      ((System.ComponentModel.ISupportInitialize)(this.imgMedia)).BeginInit();
      this.SuspendLayout();
      // 
      // listViewLinks
      // 
      resources.ApplyResources(this.listViewLinks, "listViewLinks");
      this.listViewLinks.CheckBoxes = true;
      this.listViewLinks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.colLink,
        this.colFact});
      this.listViewLinks.FullRowSelect = true;
      this.listViewLinks.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.listViewLinks.MultiSelect = false;
      this.listViewLinks.Name = "listViewLinks";
      this.helpProvider.SetShowHelp(this.listViewLinks, ((bool)(resources.GetObject("listViewLinks.ShowHelp"))));
      this.listViewLinks.ShowItemToolTips = true;
      this.listViewLinks.SmallImageList = this.imageListLinks;
      this.listViewLinks.UseCompatibleStateImageBehavior = false;
      this.listViewLinks.View = System.Windows.Forms.View.Details;
      this.listViewLinks.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listViewLinks_ColumnWidthChanged);
      this.listViewLinks.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewLinks_ItemChecked);
      this.listViewLinks.SizeChanged += new System.EventHandler(this.listViewLinks_SizeChanged);
      // 
      // colLink
      // 
      resources.ApplyResources(this.colLink, "colLink");
      // 
      // colFact
      // 
      resources.ApplyResources(this.colFact, "colFact");
      // 
      // imageListLinks
      // 
      this.imageListLinks.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      resources.ApplyResources(this.imageListLinks, "imageListLinks");
      this.imageListLinks.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // btnClose
      // 
      resources.ApplyResources(this.btnClose, "btnClose");
      this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnClose.Name = "btnClose";
      this.helpProvider.SetShowHelp(this.btnClose, ((bool)(resources.GetObject("btnClose.ShowHelp"))));
      this.btnClose.UseVisualStyleBackColor = true;
      // 
      // btnHelp
      // 
      resources.ApplyResources(this.btnHelp, "btnHelp");
      this.btnHelp.Name = "btnHelp";
      this.helpProvider.SetShowHelp(this.btnHelp, ((bool)(resources.GetObject("btnHelp.ShowHelp"))));
      this.btnHelp.UseVisualStyleBackColor = true;
      this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
      // 
      // imgMedia
      // 
      resources.ApplyResources(this.imgMedia, "imgMedia");
      this.imgMedia.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.imgMedia.Cursor = System.Windows.Forms.Cursors.Default;
      this.imgMedia.Name = "imgMedia";
      this.helpProvider.SetShowHelp(this.imgMedia, ((bool)(resources.GetObject("imgMedia.ShowHelp"))));
      this.imgMedia.TabStop = false;
      this.imgMedia.Paint += new System.Windows.Forms.PaintEventHandler(this.imgMedia_Paint);
      // 
      // lblCaption
      // 
      resources.ApplyResources(this.lblCaption, "lblCaption");
      this.lblCaption.AutoEllipsis = true;
      this.lblCaption.Name = "lblCaption";
      this.helpProvider.SetShowHelp(this.lblCaption, ((bool)(resources.GetObject("lblCaption.ShowHelp"))));
      this.lblCaption.UseMnemonic = false;
      // 
      // btnUnlink
      // 
      resources.ApplyResources(this.btnUnlink, "btnUnlink");
      this.btnUnlink.Name = "btnUnlink";
      this.helpProvider.SetShowHelp(this.btnUnlink, ((bool)(resources.GetObject("btnUnlink.ShowHelp"))));
      this.btnUnlink.UseVisualStyleBackColor = true;
      this.btnUnlink.Click += new System.EventHandler(this.btnUnlink_Click);
      // 
      // dividerLine
      // 
      resources.ApplyResources(this.dividerLine, "dividerLine");
      this.dividerLine.BackColor = System.Drawing.Color.Black;
      this.dividerLine.Name = "dividerLine";
      this.helpProvider.SetShowHelp(this.dividerLine, ((bool)(resources.GetObject("dividerLine.ShowHelp"))));
      this.dividerLine.TabStop = false;
      // 
      // checkBoxDelete
      // 
      resources.ApplyResources(this.checkBoxDelete, "checkBoxDelete");
      this.checkBoxDelete.Name = "checkBoxDelete";
      this.helpProvider.SetShowHelp(this.checkBoxDelete, ((bool)(resources.GetObject("checkBoxDelete.ShowHelp"))));
      this.checkBoxDelete.UseVisualStyleBackColor = true;
      // 
      // _elementHost1
      // 
      resources.ApplyResources(this._elementHost1, "_elementHost1");
      this._elementHost1.Name = "_elementHost1";
      this._elementHost1.Child = null;
      // 
      // MediaUsageView
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnClose;
      this.Controls.Add(this._elementHost1);
      this.Controls.Add(this.checkBoxDelete);
      this.Controls.Add(this.btnUnlink);
      this.Controls.Add(this.imgMedia);
      this.Controls.Add(this.lblCaption);
      this.Controls.Add(this.dividerLine);
      this.Controls.Add(this.btnHelp);
      this.Controls.Add(this.btnClose);
      this.Controls.Add(this.listViewLinks);
      this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MediaUsageView";
      this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.imgMedia)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.ListView listViewLinks;
    private System.Windows.Forms.ColumnHeader colLink;
    private System.Windows.Forms.ColumnHeader colFact;
    private System.Windows.Forms.Button btnClose;
    private System.Windows.Forms.Button btnHelp;
    private System.Windows.Forms.PictureBox imgMedia;
    private System.Windows.Forms.Label lblCaption;
    private FTM.UI.Common.MultiLineLabel dividerLine;
    private System.Windows.Forms.ImageList imageListLinks;
    private System.Windows.Forms.HelpProvider helpProvider;
    private System.Windows.Forms.Button btnUnlink;
    private System.Windows.Forms.CheckBox checkBoxDelete;
    private System.Windows.Forms.Integration.ElementHost _elementHost1;
  }
}
