namespace FTM.Media.Views
{
    partial class FixMediaDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelMediaCountMessage;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelDownloading;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ProgressBar progressBarTotal;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Label labelMediaItemNamePrompt;
        private System.Windows.Forms.Label labelItemsRemainingPrompt;
        private System.Windows.Forms.Label labelMediaItemName;
        private System.Windows.Forms.ProgressBar progressBarCurrentFile;
        private System.Windows.Forms.Label labelCurrentFileProgress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelRemaining;
        private System.Windows.Forms.Label labelCurrentOperation;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FixMediaDialog));
            this.labelMediaCountMessage = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelRemaining = new System.Windows.Forms.Label();
            this.labelMediaItemNamePrompt = new System.Windows.Forms.Label();
            this.labelMediaItemName = new System.Windows.Forms.Label();
            this.labelItemsRemainingPrompt = new System.Windows.Forms.Label();
            this.labelDownloading = new System.Windows.Forms.Label();
            this.labelCurrentOperation = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.progressBarTotal = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.progressBarCurrentFile = new System.Windows.Forms.ProgressBar();
            this.labelCurrentFileProgress = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelMediaCountMessage
            // 
            resources.ApplyResources(this.labelMediaCountMessage, "labelMediaCountMessage");
            this.labelMediaCountMessage.Name = "labelMediaCountMessage";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.labelRemaining, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelMediaItemNamePrompt, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelMediaItemName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelItemsRemainingPrompt, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelDownloading, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelCurrentOperation, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // labelRemaining
            // 
            resources.ApplyResources(this.labelRemaining, "labelRemaining");
            this.labelRemaining.Name = "labelRemaining";
            // 
            // labelMediaItemNamePrompt
            // 
            resources.ApplyResources(this.labelMediaItemNamePrompt, "labelMediaItemNamePrompt");
            this.labelMediaItemNamePrompt.Name = "labelMediaItemNamePrompt";
            // 
            // labelMediaItemName
            // 
            resources.ApplyResources(this.labelMediaItemName, "labelMediaItemName");
            this.labelMediaItemName.AutoEllipsis = true;
            this.tableLayoutPanel1.SetColumnSpan(this.labelMediaItemName, 2);
            this.labelMediaItemName.Name = "labelMediaItemName";
            // 
            // labelItemsRemainingPrompt
            // 
            resources.ApplyResources(this.labelItemsRemainingPrompt, "labelItemsRemainingPrompt");
            this.labelItemsRemainingPrompt.Name = "labelItemsRemainingPrompt";
            // 
            // labelDownloading
            // 
            resources.ApplyResources(this.labelDownloading, "labelDownloading");
            this.labelDownloading.Name = "labelDownloading";
            // 
            // labelCurrentOperation
            // 
            resources.ApplyResources(this.labelCurrentOperation, "labelCurrentOperation");
            this.tableLayoutPanel1.SetColumnSpan(this.labelCurrentOperation, 3);
            this.labelCurrentOperation.Name = "labelCurrentOperation";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Name = "label6";
            // 
            // progressBarTotal
            // 
            resources.ApplyResources(this.progressBarTotal, "progressBarTotal");
            this.progressBarTotal.Name = "progressBarTotal";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // progressBarCurrentFile
            // 
            resources.ApplyResources(this.progressBarCurrentFile, "progressBarCurrentFile");
            this.progressBarCurrentFile.Name = "progressBarCurrentFile";
            // 
            // labelCurrentFileProgress
            // 
            resources.ApplyResources(this.labelCurrentFileProgress, "labelCurrentFileProgress");
            this.labelCurrentFileProgress.Name = "labelCurrentFileProgress";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // FixMediaDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelCurrentFileProgress);
            this.Controls.Add(this.progressBarCurrentFile);
            this.Controls.Add(this.progressBarTotal);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelMediaCountMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FixMediaDialog";
            this.ShowIcon = false;
            this.Shown += new System.EventHandler(this.FixMediaDialog_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
    }
}
