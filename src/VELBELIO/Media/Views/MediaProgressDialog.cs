/*
 * Shows a modal progress window for the media task held by the view model, starting that task when
 * the form loads and turning its outcome into the dialog result. Progress changes raised by the
 * view model are passed to the UI thread, which updates the bar and labels. The cancel button
 * refreshes the item list and closes with Cancel.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Media;

namespace VELBELIO.Media.Views
{
    public class MediaProgressDialog : Form
    {
        /// <summary>
        /// Subscribing here lets progress reports reach the controls; the binding source points at
        /// the same view model instance.
        /// </summary>
        public MediaProgressDialog(MediaProgressViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
            taskProgressViewModelBindingSource.DataSource = _vm;
            _vm.PropertyChanged += ProgressPropertyChangedHandler;
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!string.IsNullOrEmpty(_vm.FileName))
                this.Text = _vm.FileName;
            // Falls back to the label's designer text when the view model carries no message.
            if (string.IsNullOrEmpty(_vm.Message))
                _vm.Message = labelMessage.Text;
            // Continuations are attached before Start so each outcome maps to one result (OK,
            // Abort or Cancel); Start throws if the task was already started.
            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            _vm.Task.ContinueWith(t => Completed(), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, uiScheduler);
            _vm.Task.ContinueWith(t => Faulted(), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
            _vm.Task.ContinueWith(t => Cancelled(), CancellationToken.None, TaskContinuationOptions.OnlyOnCanceled, uiScheduler);
            _vm.Task.Start();
            TopMost = false;
        }


        private void Completed()
        {
            DialogResult = DialogResult.OK;
        }


        private void Faulted()
        {
            DialogResult = DialogResult.Abort;
        }


        private void Cancelled() 
        {
            DialogResult = DialogResult.Cancel;
        }


        private void ProgressPropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            // Only "Progress" changes refresh the display; the checks skip updates once the bar is
            // disposed or before its handle exists.
            if (args.PropertyName == "Progress" && !progressBar.IsDisposed && progressBar.IsHandleCreated)
            {
                // The event is probably caused by the background thread, meaning a cross-thread invocation is required
                if (progressBar.InvokeRequired)
                {
                    progressBar.Invoke(new Action(UpdateProgressBar));
                }
                else
                {
                    UpdateProgressBar();
                }
            }
        }


        private void UpdateProgressBar()
        {
            // Value must stay within the bar's Minimum to Maximum range, or ProgressBar throws
            // ArgumentOutOfRangeException.
            progressBar.Value = _vm.Progress;
            labelMessage.Text = _vm.FileName;
            labelPercent.Text = _vm.PregressLabel;
        }


        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Disabling the button blocks a second click while the item list refreshes.
            Cursor = Cursors.WaitCursor;
            buttonCancel.Enabled = false;
            _vm.UpdateItemSource();
            DialogResult = DialogResult.Cancel;
            Close();
        }


        #region Windows Form Designer generated code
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaProgressDialog));
            progressBar = new System.Windows.Forms.ProgressBar();
            labelMessage = new System.Windows.Forms.Label();
            buttonCancel = new System.Windows.Forms.Button();
            labelPercent = new System.Windows.Forms.Label();
            taskProgressViewModelBindingSource = new System.Windows.Forms.BindingSource(components);
            ((System.ComponentModel.ISupportInitialize)(taskProgressViewModelBindingSource)).BeginInit();
            SuspendLayout();
            // 
            // progressBar
            // 
            resources.ApplyResources(progressBar, "progressBar");
            progressBar.Name = "progressBar";
            progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // labelMessage
            // 
            resources.ApplyResources(labelMessage, "labelMessage");
            labelMessage.Name = "labelMessage";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            // 
            // labelPercent
            // 
            resources.ApplyResources(labelPercent, "labelPercent");
            labelPercent.Name = "labelPercent";
            // 
            // taskProgressViewModelBindingSource
            // 
            taskProgressViewModelBindingSource.DataSource = typeof(MediaProgressViewModel);
            // 
            // MediaProgressDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ControlBox = false;
            Controls.Add(labelPercent);
            Controls.Add(progressBar);
            Controls.Add(labelMessage);
            Controls.Add(buttonCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MediaProgressDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(taskProgressViewModelBindingSource)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        /// <summary>
        /// Set once in the constructor; it supplies the task, the progress values and the file
        /// name.
        /// </summary>
        private MediaProgressViewModel _vm;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.BindingSource taskProgressViewModelBindingSource;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelPercent;

    }
}
