using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Generic;

using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared.Support;
using TaldaTor.Definitions.MediaSource;

using FTM.Services;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Controls.File;

using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using VELBELIO.Media.Views;

namespace FTM.Media.Views
{
    /// <summary>Dialog for restore missing media</summary>
    [ToolboxItem(false)]
    public partial class RestoreMediaDialog : UserControl, IRestoreMediaDialog, ISmartPartInfoProvider
    {
        #region Private members

        private const int ToolTipDelayTime = 200;
        private const int ToolTipDurationTime = 2000;

        private RestoreMediaDialogPresenter dialogPresenter;

        private MissingMediaItemCollection itemCollection;

        private string toolTipMessage;
        private string defaultMissingMediaLable;

        #endregion Private members

        #region Protected members

        /// <summary>Cell controls indexes</summary>
        internal const int CellItemId       = 0;
        internal const int CellItemChecked  = 1;
        internal const int CellItemName     = 2;
        internal const int CellItemPath     = 3;
        internal const int CellItemStatus   = 4;
        internal const int CellItemAttach   = 5;
     
        #endregion Protected members
        
        #region Public properties
        
        [CreateNew]
        public RestoreMediaDialogPresenter Presenter
        {
            set
            {
                dialogPresenter = value;
                dialogPresenter.View = this;
            }
        }

        /// <summary>Gets or sets media item collection</summary>
        public MissingMediaItemCollection ItemCollection {
            get {
                return itemCollection;
            }
            set {
                itemCollection = value;
                
                // Show copy type list
                this.columnAttach.DataSource = Enum.GetValues(typeof(MediaCopyType));

                this.dataGridView.AutoGenerateColumns = false;                
                this.dataGridView.DataSource = itemCollection;
                
                defaultMissingMediaLable = this.labelTitle.Text;
                UpdateMissingMediaLableText();
            }
        }

        public bool SearchCancelled { get; private set; }
        #endregion Public properties

        #region Constructors

        /// <summary>Constructor</summary>
        public RestoreMediaDialog()
        {            
            InitializeComponent();
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
        }

        private void UpdateMissingMediaLableText()
        {
            labelTitle.Text = string.Format("{0} ({1})", defaultMissingMediaLable, itemCollection.Count);
            labelTitle.Refresh();
        }

        /// <summary>Updates item status</summary>
        public void UpdateItemStatus(MissingMediaItem mediaItem)
        {
            UpdateRowValues(mediaItem.RowIndex);
        }

        /// <summary>Gets information about how this object should be displayed when hosted into a SmartPart</summary>
        public ISmartPartInfo GetSmartPartInfo(System.Type type) {
            ISmartPartInfo info = null;
            if (type.IsAssignableFrom(typeof(WindowSmartPartInfo))) {
                WindowSmartPartInfo smartPartInfo = new WindowSmartPartInfo();
                smartPartInfo.ControlBox        = true;
                smartPartInfo.Modal             = true;
                smartPartInfo.MinimizeBox       = false;
                smartPartInfo.MaximizeBox       = false;
                smartPartInfo.Width             = Properties.Settings.Default.RestoreMediaDialogSize.Width;
                smartPartInfo.Height            = Properties.Settings.Default.RestoreMediaDialogSize.Height;
                smartPartInfo.Keys["CancelButton"] = buttonCancel; // press Esc = press Cancel button
                smartPartInfo.Keys["FormBorderStyle"]   = FormBorderStyle.Sizable;
                smartPartInfo.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
                smartPartInfo.Keys["ShowInTaskBar"] = false; // disable it for this dialog                        
                smartPartInfo.Keys["ShowIcon"] = false;
                smartPartInfo.Keys["MinimumSize"] = Properties.Settings.Default.RestoreMediaDialogMinSize;

                info = smartPartInfo;
            }
            else {
                info = Activator.CreateInstance(type) as ISmartPartInfo;
            }
            info.Title = Properties.Resources.MissingMediaTitle;
            info.Description = string.Empty;
                        
            return info;
        }

        protected override void OnSizeChanged(EventArgs args)
        {
            base.OnSizeChanged(args);

            if (this.Parent != null) {
                Properties.Settings.Default.RestoreMediaDialogSize = this.Parent.Size;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {                
                if (dialogPresenter != null)
                {
                    dialogPresenter.Dispose();
                    dialogPresenter = null;
                }

                if (components != null) {

                    timerToolTip.Stop();
                    timerToolTip.Dispose();

                    // Clean objects
                    try {
                        if (dataGridView != null) {
                            dataGridView.CancelEdit();
                            dataGridView.Dispose();
                            dataGridView.DataSource = null;
                        }                        
                    } catch { }
                    finally { dataGridView = null; }
                    
                    components.Dispose();
                    components = null;
                }

                MissingMediaItem.DisposeStaticIcons();
            }

            base.Dispose(disposing);
        }

        #endregion Constructors

        #region Protected methods

        protected override bool ProcessCmdKey(ref Message message, Keys keys)
        {
            if (keys == Keys.F1) {
                buttonHelp_Click(null, null);
                return true;
            }
            return base.ProcessCmdKey(ref message, keys);
        }        

        #endregion Protected methods

        #region Private methods
        
        private void UpdateCheckState(int row, bool? select)
        {
            MissingMediaItem item = itemCollection.FindItem(dataGridView.Rows[row].Cells[CellItemId].Value);
            if (item != null) {
                if (select.HasValue) {
                    item.Selected = select.Value; // Update check
                }
                else {
                    item.Selected = !item.Selected; // Invert check                
                }
                item.RowIndex = row;
            }            
            buttonSearch.Enabled = itemCollection.HasSelected;
        }

        private void UpdateRowValues(int row)
        {
            if (dataGridView != null) {
                dataGridView.Invoke(new MethodInvoker(
                    delegate
                    {
                        // Remove selection
                        dataGridView.Rows[row].DefaultCellStyle.BackColor = SystemColors.Control;
                        dataGridView.InvalidateRow(row);
                    }));
            }
        }

        private void CheckMediaItems(bool select)
        {
            Cursor prevCursor = Cursor.Current;

            this.Cursor = Cursors.WaitCursor;            
            for (int i = 0; i < dataGridView.Rows.Count; i++) {
                UpdateCheckState(i, select);
            }
            dataGridView.Invalidate();
            this.Cursor = prevCursor;
        }
                
        private void ChangeCopyState()
        {
            UpdateCommandControlState(true); // enable all the buttons
            buttonFinish.Enabled = itemCollection.HasRestored;
            buttonFinish.Focus();
        }
        
        private void UpdateCommandControlState(bool enabled)
        {
            buttonSearch.Enabled  = enabled;            
            buttonFinish.Enabled  = enabled;
            buttonSelect.Enabled  = enabled;
            buttonClear.Enabled   = enabled;
        }
              
        private void ShowErrorMessage(Exception exception, string message)
        {
            if (System.Diagnostics.Debugger.IsAttached) {
                MessageBox.Show(string.Format("{0}\n{1}", message, exception.Message), Properties.Resources.SearchFailedTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else {
                MessageBox.Show(message, Properties.Resources.SearchFailedTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion Private methods

        #region Public methods
        
        private void buttonSelect_Click(object sender, EventArgs args)
        {
            CheckMediaItems(true);
        }
        
        private void buttonClear_Click(object sender, EventArgs args)
        {
            CheckMediaItems(false);
        }
        
        private async void buttonSearch_Click(object sender, EventArgs args)
        {
            var prevCursor = Cursor.Current;
            try {                
                this.Cursor = Cursors.WaitCursor;
                UpdateCommandControlState(false); // disable all the buttons

                dataGridView.ClearSelection();                

                await dialogPresenter.FindMediaItems();
            }            
            catch (Exception) {
            }
            finally {
                ChangeCopyState();
                Cursor = prevCursor;
            }
        }

        private void buttonFinish_Click(object sender, EventArgs args)
        {
            Cursor prevCursor = Cursors.Default;
            try {
                prevCursor = Cursor.Current;
                Cursor = Cursors.WaitCursor;

                if (itemCollection.HasRestored) {
                    MediaProgressViewModel viewModel = new MediaProgressViewModel(dialogPresenter.UpdateItemSource);       
                    viewModel.Task = 
                        dialogPresenter.UpdateMissingMediaTask((string fileName, double progress, string label) => {
                            viewModel.Progress = (int)progress;
                            viewModel.FileName = fileName;
                            viewModel.PregressLabel = label;
                    });                    
                    using (MediaProgressDialog dlg = new MediaProgressDialog(viewModel)) {
                        try {
                            if (DialogResult.Cancel == dlg.ShowDialog()) {
                                dialogPresenter.CancelUpdateMissingMediaAsunc();
                                UpdateMissingMediaLableText();
                                Cursor = prevCursor;
                                return; // No close on cancel
                            }
                        }
                        catch (AggregateException) {
                        }                        
                    }                    
                }
            }            
            catch (Exception exception) {
                ShowErrorMessage(exception, Properties.Resources.SearchErrorData);
            }
            Cursor = prevCursor;

            dialogPresenter.CancelSearch();
            dialogPresenter.CloseDialog();
        }
        
        private void buttonCancel_Click(object sender, EventArgs args)
        {
            dialogPresenter.CancelSearch();
            SearchCancelled = true;
        }
        
        private void buttonHelp_Click(object sender, EventArgs args)
        {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        #endregion Public methods

        #region Cntrol events
        
        private void dataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs args)
        {
            dataGridView.ClearSelection();
        }
        
        private void dataGridView_KeyUp(object sender, KeyEventArgs args)
        {
            if (args.KeyCode == Keys.Space) {
                UpdateCheckState(dataGridView.CurrentCell.RowIndex, null);
            }
        }

        private void dataGridView_MouseUp(object sender, MouseEventArgs args)
        {
            DataGridView.HitTestInfo info = dataGridView.HitTest(args.X, args.Y);
			if (info.RowIndex >= 0) {
				if (info.ColumnIndex == CellItemChecked) {
					UpdateCheckState(info.RowIndex, null); // Invert state
				}
				else if (info.ColumnIndex == CellItemPath || info.ColumnIndex == CellItemStatus) {
                    object key = dataGridView.Rows[info.RowIndex].Cells[CellItemId].Value;
                    MissingMediaItem item = itemCollection.FindItem(key);
                    if (item != null && dialogPresenter.ShowFileDialog(item)) {
                        UpdateRowValues(info.RowIndex);
                        ChangeCopyState();
                        UpdateCheckState(info.RowIndex, true); // Update check
                    }
                }
            }
        }

        private void dataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs args)
        {
            if (args.RowIndex >= 0) {

                MissingMediaItem item = itemCollection.FindItem(dataGridView.Rows[args.RowIndex].Cells[CellItemId].Value);
                if (item != null) {

                    args.ToolTipText = string.Empty;
                    toolTipMessage = string.Empty;
                    toolTip.Hide(labelToolTip);

                    if (args.ColumnIndex == CellItemChecked) {
                        toolTipMessage = Properties.Resources.MissingMediaItemCheckTooltip;
                    }
                    else if (args.ColumnIndex == CellItemName) {
                        args.ToolTipText = item.File.Name;
                    }
                    else if (args.ColumnIndex == CellItemStatus) {
                        if (item.File.Exists) {
                            toolTipMessage = string.Format(Properties.Resources.MissingMediaItemFoundTooltip, item.File.Name, item.File.FullName);
                        }
                        else {
                            toolTipMessage = string.Format(Properties.Resources.MissingMediaItemNotFoundTooltip, item.File.Name);
                        }
                    }

                    if (!string.IsNullOrEmpty(toolTipMessage)) {
                        Point point = this.PointToClient(Control.MousePosition);
                        point.X -= 48; // adjust x position for better look
                        labelToolTip.Location = point;
                        timerToolTip.Interval = ToolTipDelayTime;
                        timerToolTip.Start();
                    }
                }
            }
        }

        private void dataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs args)
        {
            timerToolTip.Stop();
        }

        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs args)
        {
            if (dataGridView.CurrentCell.ColumnIndex == CellItemAttach) {
                (args.Control as ComboBox).SelectedIndexChanged += (s, e) => {
                    var item = dataGridView.CurrentRow.DataBoundItem as MissingMediaItem;
                    item.CopyType = ((ComboBox)s).SelectedIndex == 0 ? MediaCopyType.Copy : MediaCopyType.Link;
                    // give the datagrid back its focus
                    dataGridView.Select();
                };
            }
        }

        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs args)
        {
            if (System.Diagnostics.Debugger.IsAttached) {
                MessageBox.Show(string.Format("Data error: row {0} column {1}\n{2}", args.RowIndex, args.ColumnIndex, args.Exception.Message), 
                    "Data Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            args.ThrowException = false;
        }

        private void timerToolTip_Tick(object sender, EventArgs args)
        {
            timerToolTip.Stop();
            toolTip.Show(toolTipMessage, labelToolTip, ToolTipDurationTime);
        }
        
        public void RemoveItem(MissingMediaItem mediaItem)
        {
            this.BeginInvoke(new Action(() =>
            {
                ItemCollection.Remove(mediaItem);
                UpdateMissingMediaLableText();
            }));
        }

        private void RestoreMediaDialog_Load(object sender, EventArgs e)
        {
            MissingMediaItem.InitStaticIcons();
        }
        #endregion Cntrol events
    }
}
