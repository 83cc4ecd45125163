namespace FTM.Media.Views
{
	partial class MediaDetailsAlbumWalkTranscriptView
	{
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaDetailsAlbumWalkTranscriptView));
			this._albumWalkSpotTranscriptPanel = new System.Windows.Forms.Panel();
			this._textBoxTranscript = new System.Windows.Forms.TextBox();
			this._alignPanel1 = new System.Windows.Forms.Panel();
			this._labelTranscript = new System.Windows.Forms.Label();
			this._buttonGenerate = new System.Windows.Forms.Button();
			this._buttonStop = new System.Windows.Forms.Button();
			this._albumWalkSpotTranscriptPanel.SuspendLayout();
			this._alignPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _albumWalkSpotTranscriptPanel
			// 
			this._albumWalkSpotTranscriptPanel.BackColor = System.Drawing.SystemColors.Control;
			this._albumWalkSpotTranscriptPanel.Controls.Add(this._textBoxTranscript);
			this._albumWalkSpotTranscriptPanel.Controls.Add(this._alignPanel1);
			resources.ApplyResources(this._albumWalkSpotTranscriptPanel, "_albumWalkSpotTranscriptPanel");
			this._albumWalkSpotTranscriptPanel.Name = "_albumWalkSpotTranscriptPanel";
			// 
			// _textBoxTranscript
			// 
			resources.ApplyResources(this._textBoxTranscript, "_textBoxTranscript");
			this._textBoxTranscript.HideSelection = false;
			this._textBoxTranscript.Name = "_textBoxTranscript";
			this._textBoxTranscript.Leave += new System.EventHandler(this._textBoxTranscript_Leave);
			// 
			// _alignPanel1
			// 
			this._alignPanel1.Controls.Add(this._labelTranscript);
			this._alignPanel1.Controls.Add(this._buttonGenerate);
			this._alignPanel1.Controls.Add(this._buttonStop);
			resources.ApplyResources(this._alignPanel1, "_alignPanel1");
			this._alignPanel1.Name = "_alignPanel1";
			// 
			// _labelTranscript
			// 
			resources.ApplyResources(this._labelTranscript, "_labelTranscript");
			this._labelTranscript.Name = "_labelTranscript";
			// 
			// _buttonGenerate
			// 
			resources.ApplyResources(this._buttonGenerate, "_buttonGenerate");
			this._buttonGenerate.Name = "_buttonGenerate";
			this._buttonGenerate.UseVisualStyleBackColor = true;
			this._buttonGenerate.Click += new System.EventHandler(this._buttonGenerate_Click);
			// 
			// _buttonStop
			// 
			resources.ApplyResources(this._buttonStop, "_buttonStop");
			this._buttonStop.Name = "_buttonStop";
			this._buttonStop.UseVisualStyleBackColor = true;
			this._buttonStop.Click += new System.EventHandler(this._buttonStop_Click);
			// 
			// MediaDetailsAlbumWalkTranscriptView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._albumWalkSpotTranscriptPanel);
			this.Name = "MediaDetailsAlbumWalkTranscriptView";
			this._albumWalkSpotTranscriptPanel.ResumeLayout(false);
			this._albumWalkSpotTranscriptPanel.PerformLayout();
			this._alignPanel1.ResumeLayout(false);
			this._alignPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel _albumWalkSpotTranscriptPanel;
		private System.Windows.Forms.Panel _alignPanel1;
		private System.Windows.Forms.Label _labelTranscript;
		private System.Windows.Forms.Button _buttonGenerate;
		private System.Windows.Forms.TextBox _textBoxTranscript;
		private System.Windows.Forms.Button _buttonStop;
	}
}
