/*
 * Hosts a modal editor for one media item: its caption, date, description, categories, privacy and
 * watermark, its notes, and image edits made in the embedded MediaViewer. The injected presenter
 * must be set before Media, because setting Media calls InitializeDialog, which fills the controls
 * while _initializing is true so that their change events are ignored. Every edit handler ends in
 * EnableOkButton, which compares the controls with the presenter's media and ORs in sticky change
 * flags. Dark-room edits arrive through ApproveChanges as commands kept in _mediaChanges; OK hands
 * them to UpdateMedia, and Cancel unexecutes them in reverse. A FileSystemWatcher filtered to the
 * media file name redraws the viewer and the file links when that file changes.
 */
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.ObjectBuilder;
using System;
using MyFamily.Shared.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.Controls.WatermarkMediaPanel;
using FTM.Shared.ViewModels;
using System.Windows.Forms;
using FTM.Shared.Controls;
using FTM.UI.Common;
using FTM.Data.NextDB.Managers;
using System.Windows;
using Microsoft.Practices.CompositeUI;

namespace FTM.Media.Views
{
    [ToolboxItem(false)]
    [SmartPart]
    public partial class MediaViewerDialog : Form, IMediaViewerDialog, IMediaViewerHost, IElementHostContainer
    {
        /// <summary>
        /// Built in the constructor around this form and cleaned up in Dispose.
        /// </summary>
        private HiddenMenuManager _hiddenMenu;
        private MediaViewerDialogPresenter _presenter;
        private MediaDetailsAlbumWalkTranscriptView _mediaDetailsAlbumWalkTranscriptView;

        /// <summary>
        /// Commands already executed by ApproveChanges, in the order they ran. The list is set to
        /// null after OK or Cancel; after that ApproveChanges stops recording and Cancel has
        /// nothing to undo.
        /// </summary>
        private List<FTMCommand> _mediaChanges = new List<FTMCommand>();
        /// <summary>
        /// Category label text captured right after initialization, so EnableOkButton can tell
        /// whether the displayed list differs.
        /// </summary>
        private string _originalCategories;
        /// <summary>
        /// Like the other change flags below, this is only ever set to true in this class, so once
        /// set it keeps OK enabled.
        /// </summary>
        private bool _imageChanged;
        private bool _tapChanged;
        private bool _editedCategories;
        private bool _foundMissingMedia;
        private bool _initializing;
        /// <summary>
        /// Adds 90 for each left rotation and 270 for each right one, so one left plus one right
        /// gives 360.
        /// </summary>
        private int _rotationAngle;
        /// <summary>
        /// Set when the tap image is replaced, so Cancel clears the media thumbnail.
        /// </summary>
        private bool _refreshThumbnailOnCancel;
        /// <summary>
        /// Applied on Load: a dialog restored at 900 by 700 grows to 1045 by 700.
        /// </summary>
        private int minWidth = 1045;
        private int minHeight = 680;
        private NotesEditor _editor;
        private bool _noteChanged;
        private WatermarkMediaPanelVm _watermarkMediaPanelVm;
        /// <summary>
        /// Minimum size used while the dark room is open; _prevMinSize holds the earlier minimum
        /// and is null when nothing needs restoring.
        /// </summary>
        private static readonly System.Drawing.Size _dlgWithDarkRoomMinSize = new System.Drawing.Size(1045, 650);
        private System.Drawing.Size? _prevMinSize;

        /// <summary>
        /// Filled by injection; the setter also points the presenter back at this view.
        /// </summary>
        [CreateNew]
        public MediaViewerDialogPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        /// <summary>
        /// Reads and writes through the presenter, so Presenter must already be set. Each
        /// assignment reruns InitializeDialog.
        /// </summary>
        public IMedia Media
        {
            get
            {
                return _presenter.Media;
            }
            set
            {
                _presenter.Media = value;
                InitializeDialog();
            }
        }

        /// <summary>
        /// Read in InitializeDialog and EnableButtonsAndPanel, so set it before Media for the Links
        /// button to start enabled.
        /// </summary>
        public bool EnableUsage { get; set; }

        /// <summary>
        /// When true, EnableOkButton keeps OK enabled even if nothing else changed.
        /// </summary>
        public bool IsCropActive { get; set; }

        public MediaViewer MediaViewer
        {
            get
            {
                return mediaViewer;
            }
        }

        public MediaViewerDialog()
        {
            InitializeComponent();
            this.Text = GlobalStrings.ViewImage;
            this.tabControl1.BackColor = Settings.Default.ControlColor;

            // Gives the viewer this form as its dark-room container and subscribes to the viewer's
            // edit events, which all lead to EnableOkButton.
            mediaViewer.DarkRoomPanelContainer = this;
            mediaViewer.DarkRoomOpening += MediaViewer_DarkRoomOpening;
            mediaViewer.DarkRoomClosed += MediaViewer_DarkRoomClosed;
            mediaViewer.ButtonRotateLeft.Click += buttonRotateLeft_Click;
            mediaViewer.ButtonRotateRight.Click += buttonRotateRight_Click;
            mediaViewer.ButtonReplaceTapImage.Click += buttonReplaceTapImage_Click;
            mediaViewer.SoundSpotChanged += MediaViewerOnSoundSpotChanged;
            mediaViewer.SelectionChanged += MediaViewerOnSelectionChanged;
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
            _hiddenMenu = new HiddenMenuManager(this);
        }

        /// <summary>
        /// Selection changes are checked only while the viewer is visible.
        /// </summary>
        private void MediaViewerOnSelectionChanged(object sender, Tuple<Rect, Rect> selectionRect)
        {
            if (mediaViewer.Visible)
            {
                EnableOkButton();
            }
        }

        public void UpdateView()
        {
            UpdateFileControls();
            UpdateCategoriesLabel();
        }

        /// <summary>
        /// F1 always opens help and reports the key as handled, whatever the base class returned.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool result = base.ProcessCmdKey(ref msg, keyData);

            if (keyData == Keys.F1)
            {
                buttonHelp_Click(null, null);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Unhooks the viewer and watermark events before disposing, so the handlers do not run on
        /// a disposed form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_hiddenMenu != null)
                {
                    _hiddenMenu.Cleanup();
                }
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
                if (mediaViewer != null)
                {
                    mediaViewer.DarkRoomOpening -= MediaViewer_DarkRoomOpening;
                    mediaViewer.DarkRoomClosed -= MediaViewer_DarkRoomClosed;
                    mediaViewer.SelectionChanged -= MediaViewerOnSelectionChanged;
                    mediaViewer.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
                if (_watermarkMediaPanelVm != null)
                {
                    _watermarkMediaPanelVm.PropertyChanged -= _watermarkMediaPanelVm_PropertyChanged;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fresh watermark panel before _initializing is set. The text assignments below
        /// fire TextChanged, and those handlers skip their checks while the flag is true.
        /// </summary>
        private void InitializeDialog()
        {
            mediaViewer.PanelMediaViewer.BorderRoundedTop = false;
            GreateWatermakrMediaPanel();
            _initializing = true;

            textBoxCaption.Text = this.Media.Caption;
            textBoxDate.Text = this.Media.Date;
            textBoxDescription.Text = this.Media.Description;

            _watermarkMediaPanelVm.IsWatermarkEnable = ImageUtils.IsImage(this.Media.Filename);
            _watermarkMediaPanelVm.IsMediaPrivate = this.Media.IsPrivate;
            _watermarkMediaPanelVm.UseWatermark = this.Media.WatermarkId != null;
            _watermarkMediaPanelVm.MediaImagePath = this.Media.Filename;
            // The chain icon shows only when the presenter reports links.
            this.btnLinks.Image = _presenter.HasLinks ? GlobalResources.link_chain : null;

            this.Load += MediaViewerDialog_Load;

            UpdateFileControls();
            UpdateCategoriesLabel();
            // Captured after UpdateCategoriesLabel so the baseline matches the label exactly.
            _originalCategories = labelCategoriesList.Text;

            btnLinks.Enabled = EnableUsage;

            LoadNotesEditor();

            // Only tap files get the transcript view.
            if (ImageUtils.IsTap(this.Media.Filename))
            {
                AddAlbumWalkTranscriptView();
            }

            _initializing = false;
        }

        /// <summary>
        /// Looks up the watermark manager only when the data service is a DataManager; otherwise
        /// the view model is given null.
        /// </summary>
        private void GreateWatermakrMediaPanel()
        {
            IDbWatermarkManager dbWatermarkManager = (_presenter.WorkItem.Services.Get<IDataService>() as FTM.Data.DataManager)?.NextDB.DbWatermarkManager;

            _watermarkMediaPanelVm = new WatermarkMediaPanelVm(dbWatermarkManager,_presenter.WorkItem, true);
            var watermarkMediaPanel = new WatermarkMediaPanel() {DataContext = _watermarkMediaPanelVm};
            hostWatermarkMediaPanel.Child = watermarkMediaPanel;

            _watermarkMediaPanelVm.PropertyChanged += _watermarkMediaPanelVm_PropertyChanged;
        }

        /// <summary>
        /// The view is created only while the deck is empty, but the 100-pixel shrink of the
        /// description and the upward shift of the file controls run on every call.
        /// </summary>
        private void AddAlbumWalkTranscriptView()
        {
            if (albumWalkTranscriptDeckWorkspace.ActiveSmartPart == null)
            {
                _mediaDetailsAlbumWalkTranscriptView = _presenter.WorkItem.Items.AddNew<MediaDetailsAlbumWalkTranscriptView>();
                _mediaDetailsAlbumWalkTranscriptView.UseThemeColors = false;
                _mediaDetailsAlbumWalkTranscriptView.MediaItem = Media;
                _mediaDetailsAlbumWalkTranscriptView.TextChanged += _mediaDetailsAlbumWalkTranscriptView_TextChanged;
                albumWalkTranscriptDeckWorkspace.Show(_mediaDetailsAlbumWalkTranscriptView);
            }

            albumWalkTranscriptDeckWorkspace.Height = 100;
            textBoxDescription.Height -= 100;

            labelFilename.Top -= 100;
            labelLocation.Top -= 100;
            linkLocationPath.Top -= 100;
            linkLabelFilename.Top -= 100;
            hostWatermarkMediaPanel.Top -= 100;
        }

        /// <summary>
        /// Records a tap change only when the transcript view reports changes, but always rechecks
        /// OK.
        /// </summary>
        private void _mediaDetailsAlbumWalkTranscriptView_TextChanged(object sender, EventArgs e)
        {
            if (_mediaDetailsAlbumWalkTranscriptView.HasChanges)
            {
                _tapChanged = true;
            }
            EnableOkButton();
        }

        /// <summary>
        /// Only the privacy and watermark toggles affect OK. Other property changes are ignored, as
        /// are all changes made during initialization.
        /// </summary>
        private void _watermarkMediaPanelVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsMediaPrivate":
                case "UseWatermark":
                    if (!_initializing)
                    {
                        EnableOkButton();
                    }
                    break;
            }
        }

        /// <summary>
        /// Enforces the minimum size, then shows the media once the form exists, with false as
        /// DisplayMediaObject's second argument.
        /// </summary>
        private void MediaViewerDialog_Load(object sender, EventArgs e)
        {
            this.Width = this.Width < minWidth ? minWidth : this.Width;
            this.Height = this.Height < minHeight ? minHeight : this.Height;

            mediaViewer.SetParentWindow(this);
            mediaViewer.DisplayMediaObject(this.Media, false);
        }

        /// <summary>
        /// The filter is the bare file name, so only that file raises events. The path changes only
        /// when the directory exists. Any exception is swallowed, which leaves whatever settings
        /// were applied before it.
        /// </summary>
        private void UpdateFileWatcher(bool raiseEvents, string filter, string path)
        {
            try
            {
                fileWatcher.EnableRaisingEvents = raiseEvents;
                fileWatcher.Filter = filter;

                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    fileWatcher.Path = path;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops events and unhooks all four handlers so nothing fires while the form closes.
        /// </summary>
        private void ReleaseFileWatcher()
        {
            UpdateFileWatcher(false, string.Empty, string.Empty);
            fileWatcher.Renamed -= fileWatcher_Renamed;
            fileWatcher.Deleted -= fileWatcher_Changed;
            fileWatcher.Created -= fileWatcher_Changed;
            fileWatcher.Changed -= fileWatcher_Changed;
        }

        /// <summary>
        /// Splits at the last backslash: "C:\Pics\a.jpg" gives "a.jpg" and "C:\Pics". Without a
        /// backslash the path stays empty, Directory.Exists fails, and the location shows red.
        /// </summary>
        private void UpdateFileControls()
        {
            string file = this.Media.Filename;
            string path = string.Empty;

            if (file.IndexOf("\\") > -1)
            {
                file = file.Substring(file.LastIndexOf("\\") + 1);
                path = Path.GetDirectoryName(this.Media.Filename);
            }

            // A missing file shows the not-found warning text in red; clicking it then starts the
            // missing-media search.
            if (File.Exists(this.Media.Filename))
            {
                linkLabelFilename.Text = file;
                linkLabelFilename.LinkColor = Color.Blue;
            }
            else
            {
                linkLabelFilename.Text = String.Format(GlobalStrings.FileNotFoundWarning, file);
                linkLabelFilename.LinkColor = Color.Red;
            }

            if (Directory.Exists(path))
            {
                linkLocationPath.Text = path;
                linkLocationPath.LinkColor = Color.Blue;
            }
            else
            {
                linkLocationPath.Text = path;
                linkLocationPath.LinkColor = Color.Red;
            }

            // Tooltips use the displayed text, so a missing file's tooltip repeats the warning.
            toolTip.SetToolTip(linkLabelFilename, String.Format(GlobalStrings.ClickToOpen, linkLabelFilename.Text));
            toolTip.SetToolTip(linkLocationPath, String.Format(GlobalStrings.ClickToOpen, linkLocationPath.Text));

            try
            {
                UpdateFileWatcher(true, file, path);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Joins the categories with ", " ("A", "B" gives "A, B"); a null or empty list leaves the
        /// label empty. The flag named first is true after the first item, which places the
        /// separator. Setting the text fires labelCategoriesList_TextChanged.
        /// </summary>
        private void UpdateCategoriesLabel()
        {
            labelCategoriesList.Text = string.Empty;
            if (_presenter.Media.Categories != null && _presenter.Media.Categories.Count > 0)
            {
                var sb = new System.Text.StringBuilder();
                bool first = false;
                foreach (string category in _presenter.Media.Categories)
                {
                    if (first)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(category.ToString());
                    first = true;
                }

                labelCategoriesList.Text = sb.ToString();
            }
        }

        /// <summary>
        /// Stores every size change in the settings.
        /// </summary>
        private void MediaViewerDialog_SizeChanged(object sender, EventArgs e)
        {
            Settings.Default.MediaViewerDialogSize = this.Size;
        }

        /// <summary>
        /// An existing file is opened. Otherwise a successful search sets a sticky flag so the
        /// relink can be saved with OK.
        /// </summary>
        private void linkLabelFilename_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (File.Exists(_presenter.Media.Filename))
            {
                _presenter.OpenMediaFile();
            }
            else
            {
                _foundMissingMedia = _presenter.FindMissingMedia();
                EnableOkButton();
            }
        }

        /// <summary>
        /// Pushes the caption to the viewer only when it has more than one character.
        /// </summary>
        private void textBoxCaption_Leave(object sender, EventArgs e)
        {
            if (textBoxCaption.Text.Length > 1)
            {
                mediaViewer.PanelMediaViewer.CaptionText = textBoxCaption.Text;
            }
        }

        /// <summary>
        /// An open failure shows an error box instead of throwing out of the click handler.
        /// </summary>
        private void labelLocationPath_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(linkLocationPath.Text))
                {
                    FTM.Shared.FileUtils.Open(linkLocationPath.Text, false);
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(GlobalStrings.EditMediaFileErrorText, GlobalStrings.EditMediaFileErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// These TextChanged handlers all recheck OK, except during initialization.
        /// </summary>
        private void textBoxCaption_TextChanged(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                EnableOkButton();
            }
        }

        private void textBoxDate_TextChanged(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                EnableOkButton();
            }
        }

        private void labelCategoriesList_TextChanged(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                EnableOkButton();
            }
        }

        private void textBoxDescription_TextChanged(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                EnableOkButton();
            }
        }

        private void chkMarkPrivate_CheckedChanged(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                EnableOkButton();
            }
        }

        /// <summary>
        /// Marks categories as edited after the dialog closes, whether or not anything changed, so
        /// OK stays enabled.
        /// </summary>
        private void buttonEditCategories_Click(object sender, EventArgs e)
        {
            _presenter.ShowCategoriesDialog();
            _editedCategories = true;
            UpdateCategoriesLabel();
        }

        /// <summary>
        /// Replacing the tap image counts as a tap change, and Cancel will then reset the
        /// thumbnail.
        /// </summary>
        private void buttonReplaceTapImage_Click(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                _tapChanged = true;
                _refreshThumbnailOnCancel = true;
                EnableOkButton();
            }
        }

        private void MediaViewerOnSoundSpotChanged(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                _tapChanged = true;
                EnableOkButton();
            }
        }

        /// <summary>
        /// Each right rotation adds 270 degrees.
        /// </summary>
        private void buttonRotateRight_Click(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                _imageChanged = true;
                EnableOkButton();
                _rotationAngle += 270;
            }
        }

        /// <summary>
        /// Each left rotation adds 90 degrees.
        /// </summary>
        private void buttonRotateLeft_Click(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                _imageChanged = true;
                EnableOkButton();
                _rotationAngle += 90;
            }
        }

        /// <summary>
        /// Usage can change links, so the chain icon is refreshed afterwards.
        /// </summary>
        private void btnShowUsage_Click(object sender, EventArgs e)
        {
            _presenter.ShowMediaUsage();
            this.btnLinks.Image = _presenter.HasLinks ? GlobalResources.link_chain : null;
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            this._presenter.PrintMediaItemReport();
        }

        /// <summary>
        /// The watermark name is null when watermarking is off. The rebuild flag is true when the
        /// image or tap changed. The command list goes to the presenter and is then dropped, so a
        /// later Cancel cannot undo it.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            var watermark = _watermarkMediaPanelVm.UseWatermark ? _watermarkMediaPanelVm.SelectedWatermarkName : null;

            _presenter.UpdateMedia(textBoxCaption.Text, textBoxDescription.Text, textBoxDate.Text,
                _watermarkMediaPanelVm.IsMediaPrivate, watermark, (_imageChanged || _tapChanged), _mediaChanges);

            if (_mediaChanges != null)
            {
                _mediaChanges = null;
            }

            mediaViewer.DarkroomPanelReset(false);

            // The notes editor has AutoSave off, so notes are written only here, and only when
            // changed.
            if (_noteChanged)
            {
                _editor.Save();
            }
        }

        /// <summary>
        /// Undoes recorded commands newest first (c3, c2, c1). A failing Unexecute is ignored so
        /// the remaining ones still run.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (_refreshThumbnailOnCancel)
            {
                this.Media.Thumbnail = null;
            }

            if (_mediaChanges != null && _mediaChanges.Count > 0)
            {
                for (int j = _mediaChanges.Count - 1; j >= 0; j--)
                {
                    FTMCommand cmd = _mediaChanges[j];
                    try
                    {
                        cmd.Unexecute();
                    }
                    catch (Exception)
                    {
                    }
                }

                _mediaChanges = null;
            }
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        /// <summary>
        /// Runs on the UI thread because the watcher's SynchronizingObject is this form. It redraws
        /// only when the file exists, but the link labels are refreshed either way.
        /// </summary>
        private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (File.Exists(_presenter.Media.Filename))
            {
                mediaViewer.DisplayMediaObject(this.Media, true);
            }

            UpdateFileControls();
        }

        private void fileWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            UpdateFileControls();
        }

        /// <summary>
        /// Frees the viewer's picture controls and stops the watcher before the form closes.
        /// </summary>
        private void MediaViewerDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            mediaViewer.ReleasePictureControls();
            ReleaseFileWatcher();
        }

        #region Notes

        /// <summary>
        /// Runs while _initializing is true, so note events raised by DisplayNote do not mark the
        /// note as changed.
        /// </summary>
        private void LoadNotesEditor()
        {
            _editor = new NotesEditor();
            _editor.NoteCreated += _editor_NoteChanged;
            _editor.NoteUpdated += _editor_NoteChanged;
            _editor.NoteDeleted += _editor_NoteChanged;
            _editor.NoteTouched += _editor_NoteChanged;
            _editor.AutoSave = false;
            _editor.Dock = DockStyle.Fill;
            _editor.InitNotesEditor(NoteOwner.MediaGalleryViewer);
            this.tabNotes.Controls.Add(this._editor);
            _editor.DisplayNote(Media as INoteContainer);
            _editor.ResizeMe();
        }

        /// <summary>
        /// Any create, update, delete or touch marks the note for saving on OK.
        /// </summary>
        private void _editor_NoteChanged(object sender, FTM.Shared.EventArgs<INote> e)
        {
            if (_initializing) return;
            _noteChanged = true;
            EnableOkButton();
        }

        #endregion

        #region Darkroom

        /// <summary>
        /// Saves the current minimum size and raises it to fit the dark room.
        /// </summary>
        private void MediaViewer_DarkRoomOpening()
        {
            _prevMinSize = MinimumSize;
            MinimumSize = _dlgWithDarkRoomMinSize;
        }

        /// <summary>
        /// Executes the edit; if that throws, returns Decline and records nothing. On success it
        /// redraws the viewer with the changed media, records the command for undo while the list
        /// exists, and takes ownership.
        /// </summary>
        public MediaViewerHostResponse ApproveChanges(IMedia changedMedia, FTMCommand applyChangesCommand)
        {
            try
            {
                applyChangesCommand.Execute();
                _imageChanged = true;
            }

            catch (Exception)
            {
                return MediaViewerHostResponse.Decline;
            }

            //Important note: notify DisplayMedia that media parameters are changed
            //or image still displays as it was before
            mediaViewer.DisplayMediaObject(changedMedia, false);

            if (_mediaChanges != null)
            {
                _mediaChanges.Add(applyChangesCommand);
            }

            return MediaViewerHostResponse.TakeOwnership;
        }

        /// <summary>
        /// Restores the saved minimum size once. A reported change keeps OK enabled through
        /// _imageChanged.
        /// </summary>
        private void MediaViewer_DarkRoomClosed(bool mediaChanged)
        {
            if (_prevMinSize != null)
            {
                MinimumSize = _prevMinSize.Value;
                _prevMinSize = null;
            }

            if (mediaChanged)
            {
                _imageChanged = true;
                EnableOkButton();
            }
        }
        #endregion

        #region Button Cliks
        /// <summary>
        /// OK is enabled if any field differs from the stored media or any sticky flag is set.
        /// Typing the original caption back disables OK again unless a flag is set.
        /// </summary>
        private void EnableOkButton()
        {
            bool enable = false;
            enable |= (textBoxCaption.Text == _presenter.Media.Caption) ? false : true;
            enable |= (textBoxDate.Text == _presenter.Media.Date) ? false : true;
            enable |= (labelCategoriesList.Text == _originalCategories) ? false : true;
            enable |= (textBoxDescription.Text == _presenter.Media.Description) ? false : true;
            enable |= (_watermarkMediaPanelVm.IsMediaPrivate == _presenter.Media.IsPrivate) ? false : true;
            enable |= (_watermarkMediaPanelVm.UseWatermark == (_presenter.Media.WatermarkId != null)) ? false : true;
            enable |= _editedCategories;
            enable |= _foundMissingMedia;
            enable |= _imageChanged;
            enable |= _tapChanged;
            enable |= _noteChanged;
            enable |= IsCropActive;

            btnOK.Enabled = enable;
        }
        #endregion

        /// <summary>
        /// With the magnifier on, Escape goes to OnKeyDown instead of reaching CancelButton and
        /// closing the dialog.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape && mediaViewer.IsMagnifierOn)
            {
                this.OnKeyDown(new KeyEventArgs(keyData));
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        #region IElementHostContainer

        /// <summary>
        /// Disables the rest of the dialog and installs the child only when the host is hidden or
        /// empty; otherwise the call does nothing.
        /// </summary>
        public void ShowElementHost(System.Windows.UIElement child)
        {
            if (elementHost == null)
            {
                return;
            }

            if (!this.elementHost.Visible || this.elementHost.Child == null)
            {
                this.EnableButtonsAndPanel(false);
                this.elementHost.Child = child;
                this.elementHost.Visible = true;
            }
        }

        /// <summary>
        /// Re-enables the dialog and clears the child only if the host was shown.
        /// </summary>
        public void HideElementHost()
        {
            if (elementHost == null)
            {
                return;
            }

            if (this.elementHost.Visible)
            {
                this.EnableButtonsAndPanel(true);
                this.elementHost.Visible = false;
                this.elementHost.Child = null;
            }
        }

        /// <summary>
        /// Re-enabling recomputes OK instead of forcing it on. Links also requires EnableUsage.
        /// </summary>
        private void EnableButtonsAndPanel(bool enable)
        {
            panelLayout.Enabled = enable;
            if (enable == true)
            {
                this.EnableOkButton();
            }
            else
            {
                btnOK.Enabled = enable;
            }

            btnLinks.Enabled = enable && EnableUsage;
            buttonCancel.Enabled = enable;
            btnPrint.Enabled = enable;
            buttonHelp.Enabled = enable;
        }
        #endregion
    }
}
