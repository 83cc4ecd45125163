namespace FTM.Media.Views
{
	partial class SlideShowDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlideShowDialog));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageOptions = new System.Windows.Forms.TabPage();
			this.labelCaption = new System.Windows.Forms.Label();
			this.comboBoxCaptions = new System.Windows.Forms.ComboBox();
			this.labelFont = new System.Windows.Forms.Label();
			this.buttonFont = new System.Windows.Forms.Button();
			this.labelSeconds = new System.Windows.Forms.Label();
			this.numericUpDownDelay = new System.Windows.Forms.NumericUpDown();
			this.labelTimeInterval = new System.Windows.Forms.Label();
			this.checkBoxIncludeFactMedia = new System.Windows.Forms.CheckBox();
			this.comboBoxQuality = new System.Windows.Forms.ComboBox();
			this.labelQuality = new System.Windows.Forms.Label();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.textBoxSoundFile = new System.Windows.Forms.TextBox();
			this.labelSoundTrack = new System.Windows.Forms.Label();
			this.comboBoxSize = new System.Windows.Forms.ComboBox();
			this.labelSize = new System.Windows.Forms.Label();
			this.groupBoxLength = new System.Windows.Forms.GroupBox();
			this.labelAudioLength = new System.Windows.Forms.Label();
			this.labelAudioInfo = new System.Windows.Forms.Label();
			this.labelShowLength = new System.Windows.Forms.Label();
			this.labelShowInfo = new System.Windows.Forms.Label();
			this.checkBoxIncludeRelationshipMedia = new System.Windows.Forms.CheckBox();
			this.comboBoxImages = new System.Windows.Forms.ComboBox();
			this.labelImages = new System.Windows.Forms.Label();
			this.textBoxTitle = new System.Windows.Forms.TextBox();
			this.labelTitle = new System.Windows.Forms.Label();
			this.tabPageSlideOrder = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonMoveToLast = new System.Windows.Forms.Button();
			this.buttonMoveBackward = new System.Windows.Forms.Button();
			this.buttonMoveForward = new System.Windows.Forms.Button();
			this.labelAudioLength2 = new System.Windows.Forms.Label();
			this.labelAudioInfo2 = new System.Windows.Forms.Label();
			this.labelShowLength2 = new System.Windows.Forms.Label();
			this.labelShowInfo2 = new System.Windows.Forms.Label();
			this.buttonMoveToFirst = new System.Windows.Forms.Button();
			this.labelSeconds2 = new System.Windows.Forms.Label();
			this.numericUpDownDelay2 = new System.Windows.Forms.NumericUpDown();
			this.labelTimeInterval2 = new System.Windows.Forms.Label();
			this.mediaListView = new MediaListView();
			this.tabPageProgress = new System.Windows.Forms.TabPage();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.labelStatus = new System.Windows.Forms.Label();
			this.labelAction = new System.Windows.Forms.Label();
			this.tabPageComplete = new System.Windows.Forms.TabPage();
			this.playerControl = new FTM.Media.Views.Slideshow.PlayerControl();
			this.checkBoxAddMedia = new System.Windows.Forms.CheckBox();
			this.checkBoxLaunchPlayer = new System.Windows.Forms.CheckBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonNext = new System.Windows.Forms.Button();
			this.buttonPrev = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.buttonFinish = new System.Windows.Forms.Button();
			this.fontDialog = new System.Windows.Forms.FontDialog();
			this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.timerDelay = new System.Windows.Forms.Timer(this.components);
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.tabControl.SuspendLayout();
			this.tabPageOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).BeginInit();
			this.groupBoxLength.SuspendLayout();
			this.tabPageSlideOrder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay2)).BeginInit();
			this.tabPageProgress.SuspendLayout();
			this.tabPageComplete.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.tabPageOptions);
			this.tabControl.Controls.Add(this.tabPageSlideOrder);
			this.tabControl.Controls.Add(this.tabPageProgress);
			this.tabControl.Controls.Add(this.tabPageComplete);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.helpProvider.SetShowHelp(this.tabControl, ((bool)(resources.GetObject("tabControl.ShowHelp"))));
			this.tabControl.TabStop = false;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageOptions
			// 
			this.tabPageOptions.Controls.Add(this.labelCaption);
			this.tabPageOptions.Controls.Add(this.comboBoxCaptions);
			this.tabPageOptions.Controls.Add(this.labelFont);
			this.tabPageOptions.Controls.Add(this.buttonFont);
			this.tabPageOptions.Controls.Add(this.labelSeconds);
			this.tabPageOptions.Controls.Add(this.numericUpDownDelay);
			this.tabPageOptions.Controls.Add(this.labelTimeInterval);
			this.tabPageOptions.Controls.Add(this.checkBoxIncludeFactMedia);
			this.tabPageOptions.Controls.Add(this.comboBoxQuality);
			this.tabPageOptions.Controls.Add(this.labelQuality);
			this.tabPageOptions.Controls.Add(this.buttonBrowse);
			this.tabPageOptions.Controls.Add(this.textBoxSoundFile);
			this.tabPageOptions.Controls.Add(this.labelSoundTrack);
			this.tabPageOptions.Controls.Add(this.comboBoxSize);
			this.tabPageOptions.Controls.Add(this.labelSize);
			this.tabPageOptions.Controls.Add(this.groupBoxLength);
			this.tabPageOptions.Controls.Add(this.checkBoxIncludeRelationshipMedia);
			this.tabPageOptions.Controls.Add(this.comboBoxImages);
			this.tabPageOptions.Controls.Add(this.labelImages);
			this.tabPageOptions.Controls.Add(this.textBoxTitle);
			this.tabPageOptions.Controls.Add(this.labelTitle);
			resources.ApplyResources(this.tabPageOptions, "tabPageOptions");
			this.tabPageOptions.Name = "tabPageOptions";
			this.helpProvider.SetShowHelp(this.tabPageOptions, ((bool)(resources.GetObject("tabPageOptions.ShowHelp"))));
			this.tabPageOptions.UseVisualStyleBackColor = true;
			// 
			// labelCaption
			// 
			resources.ApplyResources(this.labelCaption, "labelCaption");
			this.labelCaption.Name = "labelCaption";
			this.helpProvider.SetShowHelp(this.labelCaption, ((bool)(resources.GetObject("labelCaption.ShowHelp"))));
			// 
			// comboBoxCaptions
			// 
			this.comboBoxCaptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCaptions.FormattingEnabled = true;
			this.comboBoxCaptions.Items.AddRange(new object[] {
            resources.GetString("comboBoxCaptions.Items"),
            resources.GetString("comboBoxCaptions.Items1"),
            resources.GetString("comboBoxCaptions.Items2"),
            resources.GetString("comboBoxCaptions.Items3")});
			resources.ApplyResources(this.comboBoxCaptions, "comboBoxCaptions");
			this.comboBoxCaptions.Name = "comboBoxCaptions";
			this.helpProvider.SetShowHelp(this.comboBoxCaptions, ((bool)(resources.GetObject("comboBoxCaptions.ShowHelp"))));
			this.comboBoxCaptions.SelectedIndexChanged += new System.EventHandler(this.comboBoxCaptions_SelectedIndexChanged);
			this.comboBoxCaptions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
			// 
			// labelFont
			// 
			this.labelFont.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.labelFont, "labelFont");
			this.labelFont.Name = "labelFont";
			this.helpProvider.SetShowHelp(this.labelFont, ((bool)(resources.GetObject("labelFont.ShowHelp"))));
			// 
			// buttonFont
			// 
			resources.ApplyResources(this.buttonFont, "buttonFont");
			this.buttonFont.Name = "buttonFont";
			this.helpProvider.SetShowHelp(this.buttonFont, ((bool)(resources.GetObject("buttonFont.ShowHelp"))));
			this.buttonFont.UseVisualStyleBackColor = true;
			this.buttonFont.Click += new System.EventHandler(this.buttonFont_Click);
			// 
			// labelSeconds
			// 
			resources.ApplyResources(this.labelSeconds, "labelSeconds");
			this.labelSeconds.Name = "labelSeconds";
			this.helpProvider.SetShowHelp(this.labelSeconds, ((bool)(resources.GetObject("labelSeconds.ShowHelp"))));
			// 
			// numericUpDownDelay
			// 
			this.numericUpDownDelay.DecimalPlaces = 1;
			this.numericUpDownDelay.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.numericUpDownDelay, "numericUpDownDelay");
			this.numericUpDownDelay.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
			this.numericUpDownDelay.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownDelay.Name = "numericUpDownDelay";
			this.helpProvider.SetShowHelp(this.numericUpDownDelay, ((bool)(resources.GetObject("numericUpDownDelay.ShowHelp"))));
			this.numericUpDownDelay.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
			this.numericUpDownDelay.ValueChanged += new System.EventHandler(this.numericUpDownDelay_ValueChanged);
			this.numericUpDownDelay.KeyDown += new System.Windows.Forms.KeyEventHandler(this.numericUpDownDelay_KeyDown);
			// 
			// labelTimeInterval
			// 
			resources.ApplyResources(this.labelTimeInterval, "labelTimeInterval");
			this.labelTimeInterval.Name = "labelTimeInterval";
			this.helpProvider.SetShowHelp(this.labelTimeInterval, ((bool)(resources.GetObject("labelTimeInterval.ShowHelp"))));
			// 
			// checkBoxIncludeFactMedia
			// 
			resources.ApplyResources(this.checkBoxIncludeFactMedia, "checkBoxIncludeFactMedia");
			this.checkBoxIncludeFactMedia.Name = "checkBoxIncludeFactMedia";
			this.helpProvider.SetShowHelp(this.checkBoxIncludeFactMedia, ((bool)(resources.GetObject("checkBoxIncludeFactMedia.ShowHelp"))));
			this.checkBoxIncludeFactMedia.UseVisualStyleBackColor = true;
			this.checkBoxIncludeFactMedia.CheckedChanged += new System.EventHandler(this.checkBoxIncludeFactMedia_CheckedChanged);
			// 
			// comboBoxQuality
			// 
			this.comboBoxQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxQuality.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxQuality, "comboBoxQuality");
			this.comboBoxQuality.Name = "comboBoxQuality";
			this.helpProvider.SetShowHelp(this.comboBoxQuality, ((bool)(resources.GetObject("comboBoxQuality.ShowHelp"))));
			this.comboBoxQuality.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
			// 
			// labelQuality
			// 
			resources.ApplyResources(this.labelQuality, "labelQuality");
			this.labelQuality.Name = "labelQuality";
			this.helpProvider.SetShowHelp(this.labelQuality, ((bool)(resources.GetObject("labelQuality.ShowHelp"))));
			// 
			// buttonBrowse
			// 
			resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
			this.buttonBrowse.Name = "buttonBrowse";
			this.helpProvider.SetShowHelp(this.buttonBrowse, ((bool)(resources.GetObject("buttonBrowse.ShowHelp"))));
			this.buttonBrowse.UseVisualStyleBackColor = true;
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// textBoxSoundFile
			// 
			this.textBoxSoundFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBoxSoundFile, "textBoxSoundFile");
			this.textBoxSoundFile.Name = "textBoxSoundFile";
			this.helpProvider.SetShowHelp(this.textBoxSoundFile, ((bool)(resources.GetObject("textBoxSoundFile.ShowHelp"))));
			this.textBoxSoundFile.Leave += new System.EventHandler(this.textBoxSoundFile_Leave);
			// 
			// labelSoundTrack
			// 
			resources.ApplyResources(this.labelSoundTrack, "labelSoundTrack");
			this.labelSoundTrack.Name = "labelSoundTrack";
			this.helpProvider.SetShowHelp(this.labelSoundTrack, ((bool)(resources.GetObject("labelSoundTrack.ShowHelp"))));
			// 
			// comboBoxSize
			// 
			this.comboBoxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSize.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxSize, "comboBoxSize");
			this.comboBoxSize.Name = "comboBoxSize";
			this.helpProvider.SetShowHelp(this.comboBoxSize, ((bool)(resources.GetObject("comboBoxSize.ShowHelp"))));
			this.comboBoxSize.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
			// 
			// labelSize
			// 
			resources.ApplyResources(this.labelSize, "labelSize");
			this.labelSize.Name = "labelSize";
			this.helpProvider.SetShowHelp(this.labelSize, ((bool)(resources.GetObject("labelSize.ShowHelp"))));
			// 
			// groupBoxLength
			// 
			this.groupBoxLength.Controls.Add(this.labelAudioLength);
			this.groupBoxLength.Controls.Add(this.labelAudioInfo);
			this.groupBoxLength.Controls.Add(this.labelShowLength);
			this.groupBoxLength.Controls.Add(this.labelShowInfo);
			resources.ApplyResources(this.groupBoxLength, "groupBoxLength");
			this.groupBoxLength.Name = "groupBoxLength";
			this.helpProvider.SetShowHelp(this.groupBoxLength, ((bool)(resources.GetObject("groupBoxLength.ShowHelp"))));
			this.groupBoxLength.TabStop = false;
			// 
			// labelAudioLength
			// 
			resources.ApplyResources(this.labelAudioLength, "labelAudioLength");
			this.labelAudioLength.Name = "labelAudioLength";
			this.helpProvider.SetShowHelp(this.labelAudioLength, ((bool)(resources.GetObject("labelAudioLength.ShowHelp"))));
			// 
			// labelAudioInfo
			// 
			resources.ApplyResources(this.labelAudioInfo, "labelAudioInfo");
			this.labelAudioInfo.Name = "labelAudioInfo";
			this.helpProvider.SetShowHelp(this.labelAudioInfo, ((bool)(resources.GetObject("labelAudioInfo.ShowHelp"))));
			// 
			// labelShowLength
			// 
			resources.ApplyResources(this.labelShowLength, "labelShowLength");
			this.labelShowLength.Name = "labelShowLength";
			this.helpProvider.SetShowHelp(this.labelShowLength, ((bool)(resources.GetObject("labelShowLength.ShowHelp"))));
			// 
			// labelShowInfo
			// 
			resources.ApplyResources(this.labelShowInfo, "labelShowInfo");
			this.labelShowInfo.Name = "labelShowInfo";
			this.helpProvider.SetShowHelp(this.labelShowInfo, ((bool)(resources.GetObject("labelShowInfo.ShowHelp"))));
			// 
			// checkBoxIncludeRelationshipMedia
			// 
			resources.ApplyResources(this.checkBoxIncludeRelationshipMedia, "checkBoxIncludeRelationshipMedia");
			this.checkBoxIncludeRelationshipMedia.Name = "checkBoxIncludeRelationshipMedia";
			this.helpProvider.SetShowHelp(this.checkBoxIncludeRelationshipMedia, ((bool)(resources.GetObject("checkBoxIncludeRelationshipMedia.ShowHelp"))));
			this.checkBoxIncludeRelationshipMedia.UseVisualStyleBackColor = true;
			this.checkBoxIncludeRelationshipMedia.CheckedChanged += new System.EventHandler(this.checkBoxIncludeRelationshipMedia_CheckedChanged);
			// 
			// comboBoxImages
			// 
			this.comboBoxImages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxImages.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxImages, "comboBoxImages");
			this.comboBoxImages.Name = "comboBoxImages";
			this.helpProvider.SetShowHelp(this.comboBoxImages, ((bool)(resources.GetObject("comboBoxImages.ShowHelp"))));
			this.comboBoxImages.SelectedIndexChanged += new System.EventHandler(this.comboBoxImages_SelectedIndexChanged);
			this.comboBoxImages.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
			// 
			// labelImages
			// 
			resources.ApplyResources(this.labelImages, "labelImages");
			this.labelImages.Name = "labelImages";
			this.helpProvider.SetShowHelp(this.labelImages, ((bool)(resources.GetObject("labelImages.ShowHelp"))));
			// 
			// textBoxTitle
			// 
			resources.ApplyResources(this.textBoxTitle, "textBoxTitle");
			this.textBoxTitle.Name = "textBoxTitle";
			this.helpProvider.SetShowHelp(this.textBoxTitle, ((bool)(resources.GetObject("textBoxTitle.ShowHelp"))));
			this.textBoxTitle.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxTitle_KeyUp);
			this.textBoxTitle.Leave += new System.EventHandler(this.textBoxTitle_Leave);
			// 
			// labelTitle
			// 
			resources.ApplyResources(this.labelTitle, "labelTitle");
			this.labelTitle.Name = "labelTitle";
			this.helpProvider.SetShowHelp(this.labelTitle, ((bool)(resources.GetObject("labelTitle.ShowHelp"))));
			// 
			// tabPageSlideOrder
			// 
			this.tabPageSlideOrder.Controls.Add(this.label1);
			this.tabPageSlideOrder.Controls.Add(this.buttonRemove);
			this.tabPageSlideOrder.Controls.Add(this.buttonMoveToLast);
			this.tabPageSlideOrder.Controls.Add(this.buttonMoveBackward);
			this.tabPageSlideOrder.Controls.Add(this.buttonMoveForward);
			this.tabPageSlideOrder.Controls.Add(this.labelAudioLength2);
			this.tabPageSlideOrder.Controls.Add(this.labelAudioInfo2);
			this.tabPageSlideOrder.Controls.Add(this.labelShowLength2);
			this.tabPageSlideOrder.Controls.Add(this.labelShowInfo2);
			this.tabPageSlideOrder.Controls.Add(this.buttonMoveToFirst);
			this.tabPageSlideOrder.Controls.Add(this.labelSeconds2);
			this.tabPageSlideOrder.Controls.Add(this.numericUpDownDelay2);
			this.tabPageSlideOrder.Controls.Add(this.labelTimeInterval2);
			this.tabPageSlideOrder.Controls.Add(this.mediaListView);
			resources.ApplyResources(this.tabPageSlideOrder, "tabPageSlideOrder");
			this.tabPageSlideOrder.Name = "tabPageSlideOrder";
			this.helpProvider.SetShowHelp(this.tabPageSlideOrder, ((bool)(resources.GetObject("tabPageSlideOrder.ShowHelp"))));
			this.tabPageSlideOrder.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.Info;
			this.label1.Name = "label1";
			this.helpProvider.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Name = "buttonRemove";
			this.helpProvider.SetShowHelp(this.buttonRemove, ((bool)(resources.GetObject("buttonRemove.ShowHelp"))));
			this.toolTip.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
			this.buttonRemove.UseVisualStyleBackColor = true;
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonMoveToLast
			// 
			resources.ApplyResources(this.buttonMoveToLast, "buttonMoveToLast");
			this.buttonMoveToLast.Name = "buttonMoveToLast";
			this.helpProvider.SetShowHelp(this.buttonMoveToLast, ((bool)(resources.GetObject("buttonMoveToLast.ShowHelp"))));
			this.toolTip.SetToolTip(this.buttonMoveToLast, resources.GetString("buttonMoveToLast.ToolTip"));
			this.buttonMoveToLast.UseVisualStyleBackColor = true;
			this.buttonMoveToLast.Click += new System.EventHandler(this.buttonMoveToLast_Click);
			// 
			// buttonMoveBackward
			// 
			resources.ApplyResources(this.buttonMoveBackward, "buttonMoveBackward");
			this.buttonMoveBackward.Name = "buttonMoveBackward";
			this.helpProvider.SetShowHelp(this.buttonMoveBackward, ((bool)(resources.GetObject("buttonMoveBackward.ShowHelp"))));
			this.toolTip.SetToolTip(this.buttonMoveBackward, resources.GetString("buttonMoveBackward.ToolTip"));
			this.buttonMoveBackward.UseVisualStyleBackColor = true;
			this.buttonMoveBackward.Click += new System.EventHandler(this.buttonMoveBackward_Click);
			// 
			// buttonMoveForward
			// 
			resources.ApplyResources(this.buttonMoveForward, "buttonMoveForward");
			this.buttonMoveForward.Name = "buttonMoveForward";
			this.helpProvider.SetShowHelp(this.buttonMoveForward, ((bool)(resources.GetObject("buttonMoveForward.ShowHelp"))));
			this.toolTip.SetToolTip(this.buttonMoveForward, resources.GetString("buttonMoveForward.ToolTip"));
			this.buttonMoveForward.UseVisualStyleBackColor = true;
			this.buttonMoveForward.Click += new System.EventHandler(this.buttonMoveForward_Click);
			// 
			// labelAudioLength2
			// 
			resources.ApplyResources(this.labelAudioLength2, "labelAudioLength2");
			this.labelAudioLength2.Name = "labelAudioLength2";
			this.helpProvider.SetShowHelp(this.labelAudioLength2, ((bool)(resources.GetObject("labelAudioLength2.ShowHelp"))));
			// 
			// labelAudioInfo2
			// 
			resources.ApplyResources(this.labelAudioInfo2, "labelAudioInfo2");
			this.labelAudioInfo2.Name = "labelAudioInfo2";
			this.helpProvider.SetShowHelp(this.labelAudioInfo2, ((bool)(resources.GetObject("labelAudioInfo2.ShowHelp"))));
			// 
			// labelShowLength2
			// 
			resources.ApplyResources(this.labelShowLength2, "labelShowLength2");
			this.labelShowLength2.Name = "labelShowLength2";
			this.helpProvider.SetShowHelp(this.labelShowLength2, ((bool)(resources.GetObject("labelShowLength2.ShowHelp"))));
			// 
			// labelShowInfo2
			// 
			resources.ApplyResources(this.labelShowInfo2, "labelShowInfo2");
			this.labelShowInfo2.Name = "labelShowInfo2";
			this.helpProvider.SetShowHelp(this.labelShowInfo2, ((bool)(resources.GetObject("labelShowInfo2.ShowHelp"))));
			// 
			// buttonMoveToFirst
			// 
			resources.ApplyResources(this.buttonMoveToFirst, "buttonMoveToFirst");
			this.buttonMoveToFirst.Name = "buttonMoveToFirst";
			this.helpProvider.SetShowHelp(this.buttonMoveToFirst, ((bool)(resources.GetObject("buttonMoveToFirst.ShowHelp"))));
			this.toolTip.SetToolTip(this.buttonMoveToFirst, resources.GetString("buttonMoveToFirst.ToolTip"));
			this.buttonMoveToFirst.UseVisualStyleBackColor = true;
			this.buttonMoveToFirst.Click += new System.EventHandler(this.buttonMoveToFirst_Click);
			// 
			// labelSeconds2
			// 
			resources.ApplyResources(this.labelSeconds2, "labelSeconds2");
			this.labelSeconds2.Name = "labelSeconds2";
			this.helpProvider.SetShowHelp(this.labelSeconds2, ((bool)(resources.GetObject("labelSeconds2.ShowHelp"))));
			// 
			// numericUpDownDelay2
			// 
			resources.ApplyResources(this.numericUpDownDelay2, "numericUpDownDelay2");
			this.numericUpDownDelay2.DecimalPlaces = 1;
			this.numericUpDownDelay2.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.numericUpDownDelay2.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
			this.numericUpDownDelay2.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownDelay2.Name = "numericUpDownDelay2";
			this.helpProvider.SetShowHelp(this.numericUpDownDelay2, ((bool)(resources.GetObject("numericUpDownDelay2.ShowHelp"))));
			this.numericUpDownDelay2.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
			this.numericUpDownDelay2.ValueChanged += new System.EventHandler(this.numericUpDownDelay_ValueChanged);
			this.numericUpDownDelay2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.numericUpDownDelay_KeyDown);
			// 
			// labelTimeInterval2
			// 
			resources.ApplyResources(this.labelTimeInterval2, "labelTimeInterval2");
			this.labelTimeInterval2.Name = "labelTimeInterval2";
			this.helpProvider.SetShowHelp(this.labelTimeInterval2, ((bool)(resources.GetObject("labelTimeInterval2.ShowHelp"))));
			// 
			// mediaListView
			// 
			this.mediaListView.AllowAdd = false;
			this.mediaListView.AllowDelete = false;
			this.mediaListView.AllowDragBetween = false;
			this.mediaListView.AllowDragIn = false;
			this.mediaListView.AllowDragMove = true;
			this.mediaListView.AllowDragOut = false;
			this.mediaListView.AllowDuplicates = false;
			this.mediaListView.AllowEdit = true;
			this.mediaListView.AllowViewDetails = false;
			resources.ApplyResources(this.mediaListView, "mediaListView");
			this.mediaListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mediaListView.ContextMenuOptions = MenuOptions.Add | MenuOptions.Edit | MenuOptions.Categorize | MenuOptions.Print | MenuOptions.LinkTo;
			this.mediaListView.IgnoreSavedMediaSize = false;
			this.mediaListView.ImageSize = MediaSize.Small;
			this.mediaListView.IsCollectionView = false;
			this.mediaListView.MultipleSelect = true;
			this.mediaListView.Name = "mediaListView";
			this.mediaListView.PublishEvents = false;
			this.mediaListView.SelectFirstItem = false;
			this.mediaListView.ShowContextMenu = false;
			this.mediaListView.ShowDetailsView = false;
			this.helpProvider.SetShowHelp(this.mediaListView, ((bool)(resources.GetObject("mediaListView.ShowHelp"))));
			this.mediaListView.ShowToolTips = false;
			this.mediaListView.ShowUsageInsteadOfUnlink = false;
			this.mediaListView.SelectedItemsChanged += new System.EventHandler<FTM.Shared.MediaEventArgs>(this.mediaListView_SelectedMediaChanged);
			// 
			// tabPageProgress
			// 
			this.tabPageProgress.Controls.Add(this.progressBar);
			this.tabPageProgress.Controls.Add(this.labelStatus);
			this.tabPageProgress.Controls.Add(this.labelAction);
			resources.ApplyResources(this.tabPageProgress, "tabPageProgress");
			this.tabPageProgress.Name = "tabPageProgress";
			this.helpProvider.SetShowHelp(this.tabPageProgress, ((bool)(resources.GetObject("tabPageProgress.ShowHelp"))));
			this.tabPageProgress.UseVisualStyleBackColor = true;
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			this.helpProvider.SetShowHelp(this.progressBar, ((bool)(resources.GetObject("progressBar.ShowHelp"))));
			// 
			// labelStatus
			// 
			resources.ApplyResources(this.labelStatus, "labelStatus");
			this.labelStatus.Name = "labelStatus";
			this.helpProvider.SetShowHelp(this.labelStatus, ((bool)(resources.GetObject("labelStatus.ShowHelp"))));
			// 
			// labelAction
			// 
			resources.ApplyResources(this.labelAction, "labelAction");
			this.labelAction.Name = "labelAction";
			this.helpProvider.SetShowHelp(this.labelAction, ((bool)(resources.GetObject("labelAction.ShowHelp"))));
			// 
			// tabPageComplete
			// 
			this.tabPageComplete.Controls.Add(this.playerControl);
			this.tabPageComplete.Controls.Add(this.checkBoxAddMedia);
			this.tabPageComplete.Controls.Add(this.checkBoxLaunchPlayer);
			resources.ApplyResources(this.tabPageComplete, "tabPageComplete");
			this.tabPageComplete.Name = "tabPageComplete";
			this.helpProvider.SetShowHelp(this.tabPageComplete, ((bool)(resources.GetObject("tabPageComplete.ShowHelp"))));
			this.tabPageComplete.UseVisualStyleBackColor = true;
			// 
			// playerControl
			// 
			resources.ApplyResources(this.playerControl, "playerControl");
			this.playerControl.Name = "playerControl";
			this.helpProvider.SetShowHelp(this.playerControl, ((bool)(resources.GetObject("playerControl.ShowHelp"))));
			// 
			// checkBoxAddMedia
			// 
			resources.ApplyResources(this.checkBoxAddMedia, "checkBoxAddMedia");
			this.checkBoxAddMedia.Checked = true;
			this.checkBoxAddMedia.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAddMedia.Name = "checkBoxAddMedia";
			this.helpProvider.SetShowHelp(this.checkBoxAddMedia, ((bool)(resources.GetObject("checkBoxAddMedia.ShowHelp"))));
			this.checkBoxAddMedia.UseVisualStyleBackColor = true;
			// 
			// checkBoxLaunchPlayer
			// 
			resources.ApplyResources(this.checkBoxLaunchPlayer, "checkBoxLaunchPlayer");
			this.checkBoxLaunchPlayer.Name = "checkBoxLaunchPlayer";
			this.helpProvider.SetShowHelp(this.checkBoxLaunchPlayer, ((bool)(resources.GetObject("checkBoxLaunchPlayer.ShowHelp"))));
			this.checkBoxLaunchPlayer.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.helpProvider.SetShowHelp(this.buttonCancel, ((bool)(resources.GetObject("buttonCancel.ShowHelp"))));
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonNext
			// 
			resources.ApplyResources(this.buttonNext, "buttonNext");
			this.buttonNext.Name = "buttonNext";
			this.helpProvider.SetShowHelp(this.buttonNext, ((bool)(resources.GetObject("buttonNext.ShowHelp"))));
			this.buttonNext.UseVisualStyleBackColor = true;
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// buttonPrev
			// 
			resources.ApplyResources(this.buttonPrev, "buttonPrev");
			this.buttonPrev.Name = "buttonPrev";
			this.helpProvider.SetShowHelp(this.buttonPrev, ((bool)(resources.GetObject("buttonPrev.ShowHelp"))));
			this.buttonPrev.UseVisualStyleBackColor = true;
			this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.WorkerSupportsCancellation = true;
			this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
			this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
			// 
			// buttonFinish
			// 
			resources.ApplyResources(this.buttonFinish, "buttonFinish");
			this.buttonFinish.Name = "buttonFinish";
			this.helpProvider.SetShowHelp(this.buttonFinish, ((bool)(resources.GetObject("buttonFinish.ShowHelp"))));
			this.buttonFinish.UseVisualStyleBackColor = true;
			this.buttonFinish.Click += new System.EventHandler(this.buttonFinish_Click);
			// 
			// fontDialog
			// 
			this.fontDialog.AllowVerticalFonts = false;
			this.fontDialog.Color = System.Drawing.Color.White;
			this.fontDialog.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.fontDialog.FontMustExist = true;
			this.fontDialog.ShowColor = true;
			// 
			// folderBrowser
			// 
			resources.ApplyResources(this.folderBrowser, "folderBrowser");
			this.folderBrowser.RootFolder = System.Environment.SpecialFolder.MyComputer;
			// 
			// timerDelay
			// 
			this.timerDelay.Interval = 500;
			this.timerDelay.Tick += new System.EventHandler(this.timerDelay_Tick);
			// 
			// openFileDialog
			// 
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			// 
			// SlideShowDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonPrev);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.buttonFinish);
			this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "SlideShowDialog";
			this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.tabControl.ResumeLayout(false);
			this.tabPageOptions.ResumeLayout(false);
			this.tabPageOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).EndInit();
			this.groupBoxLength.ResumeLayout(false);
			this.groupBoxLength.PerformLayout();
			this.tabPageSlideOrder.ResumeLayout(false);
			this.tabPageSlideOrder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay2)).EndInit();
			this.tabPageProgress.ResumeLayout(false);
			this.tabPageProgress.PerformLayout();
			this.tabPageComplete.ResumeLayout(false);
			this.tabPageComplete.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageOptions;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.TabPage tabPageSlideOrder;
		private System.Windows.Forms.TextBox textBoxSoundFile;
		private System.Windows.Forms.Label labelSoundTrack;
		private System.Windows.Forms.NumericUpDown numericUpDownDelay2;
		private System.Windows.Forms.Label labelTimeInterval2;
		private System.Windows.Forms.ComboBox comboBoxSize;
		private System.Windows.Forms.Label labelSize;
		private System.Windows.Forms.ComboBox comboBoxImages;
		private System.Windows.Forms.Label labelImages;
		private System.Windows.Forms.TextBox textBoxTitle;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonNext;
		private System.Windows.Forms.Button buttonPrev;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonMoveToFirst;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonMoveToLast;
		private System.Windows.Forms.Button buttonMoveBackward;
		private System.Windows.Forms.Button buttonMoveForward;
		private MediaListView mediaListView;
		private System.Windows.Forms.TabPage tabPageProgress;
		private System.Windows.Forms.Label labelAction;
		private System.Windows.Forms.CheckBox checkBoxIncludeRelationshipMedia;
		private System.Windows.Forms.ComboBox comboBoxQuality;
		private System.Windows.Forms.Label labelQuality;
		private System.Windows.Forms.Label labelSeconds2;
		private System.ComponentModel.BackgroundWorker backgroundWorker;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.GroupBox groupBoxLength;
		private System.Windows.Forms.Label labelAudioLength2;
		private System.Windows.Forms.Label labelAudioInfo2;
		private System.Windows.Forms.Label labelShowLength2;
		private System.Windows.Forms.Label labelShowInfo2;
		private System.Windows.Forms.TabPage tabPageComplete;
		private System.Windows.Forms.CheckBox checkBoxIncludeFactMedia;
		private System.Windows.Forms.Button buttonFinish;
		private System.Windows.Forms.CheckBox checkBoxAddMedia;
		private System.Windows.Forms.CheckBox checkBoxLaunchPlayer;
		private System.Windows.Forms.Label labelAudioLength;
		private System.Windows.Forms.Label labelAudioInfo;
		private System.Windows.Forms.Label labelShowLength;
		private System.Windows.Forms.Label labelShowInfo;
		private System.Windows.Forms.Label labelSeconds;
		private System.Windows.Forms.NumericUpDown numericUpDownDelay;
		private System.Windows.Forms.Label labelTimeInterval;
		private System.Windows.Forms.Button buttonFont;
		private System.Windows.Forms.FontDialog fontDialog;
		private System.Windows.Forms.FolderBrowserDialog folderBrowser;
		private System.Windows.Forms.Label labelFont;
		private System.Windows.Forms.Timer timerDelay;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBoxCaptions;
		private System.Windows.Forms.Label labelCaption;
		private FTM.Media.Views.Slideshow.PlayerControl playerControl;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
	}
}
