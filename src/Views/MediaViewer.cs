/*
 * Shows one media item in a captioned panel, using one of three hosted viewers: the alpha media
 * player for Tap files, a WPF PDF viewer, or a WPF image viewer, with the media icon as fallback.
 * DisplayMediaObject is the entry point: it stores the media on the presenter, goes through
 * DisplayImage and DisplayMediaFile to the right viewer, reapplies the remembered zoom and ends in
 * UpdateToolStripControls. The _zoom value, the zoom combo box and the presenter's MediaSize text
 * are kept in step by ApplyZoom and SetComboBoxZoomStringOnly. Rotation, the darkroom panel and
 * Tap background replacement rewrite files through commands, then call ApplyMediaChanges to
 * refresh caches and redisplay. Presenter must be set before media is shown, because most members
 * use it.
 */
namespace FTM.Media.Views {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Security;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using System.IO;
    using System.Windows;
    using MyFamily.Shared.Interfaces;
    using FTM.UI.Common;
    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.CompositeUI.Commands;
    using Microsoft.Practices.CompositeUI.SmartParts;
    using Microsoft.Practices.ObjectBuilder;
    using FTM.Shared.AlbumWalk.Interfaces;
    using FTM.Media.Views.Internal;
    using PdfiumLite;
    using PdfiumLiteWPFExtensions;
    using FTM.Shared;
    using RestorePhotoLibrary.ViewModel;
    using FTM.Data.Commands.Media;
    using FTM.Data.Commands.CommandCreators;
    using FTM.Data.Commands.TapMedia;
    using FTM.Shared.Commands;
    using FTM.Shared.Controls;
    using FTM.Shared.Controls.ImageProcessing;
    using FTM.Shared.Controls.WPFBehaviors;
    using FTM.Shared.Controls.WPFControls;
    using FTM.Shared.Controls.WPFControls.ZoomPanRotateControl;
    using FTM.Shared.Controls.WPFControls.ImageViewer2.Enums;
    using FTM.Shared.Controls.WPFConverters;
    using FTM.Shared.Services;
    using FTM.Media.Views.CropMediaDialog.EventsArgs;
    using Microsoft.Practices.SmartClient.Library;
    using ImageUtils = FTM.Shared.ImageUtils;

    [ToolboxItem(false)]
    [SmartPart]
    public class MediaViewer : UserControl, IMediaViewer, IDarkRoomParent
    {
        #region private fields
        private MediaViewerPresenter _presenter;
        private readonly ImageViewerViewModel _imageViewerVM;
        /// <summary>
        /// The current zoom choice, shared by ApplyZoom, the combo box handlers and the viewers'
        /// scale-change handlers. Before anything sets it, the default struct value is Fit mode
        /// with factor 0.
        /// </summary>
        private DocZoomType _zoom;

        private const char kZoomUnitsSymbol = '%';
        /// <summary>
        /// Set when the image viewer is visible but has no frames. It disables magnify, zoom and
        /// rotate until DisplayMediaFile clears it for the next file.
        /// </summary>
        private bool _isTextDocType;
        private IDarkRoom _darkRoom;

        private RestorePhotoLibrary.DarkroomPanelControl _darkroomPanelControl;

        #endregion

        #region IMediaViewer implementation

        /// <summary>
        /// Limits for custom zoom factors: 10 is 1000% and 0.05 is 5%. The PDF viewer gets them as
        /// its bounds, and ApplyComboBoxZoom clamps typed values to them.
        /// </summary>
        private const double maxZoom = 10;
        private const double minZoom = 0.05;

        private readonly ImageViewer _imageViewer;
        private readonly PdfViewer _pdfViewer;
        private ZoomedTargetBrushProviderBehavior _imageViewerMagnifierBehavior;
        private ZoomedTargetBrushProviderBehavior _pdfViewerMagnifierBehavior;
        private IFilePasswordService _filePasswordService;
        /// <summary>
        /// Raised while code itself writes to the combo box, so that its TextChanged and
        /// SelectedIndexChanged handlers don't apply zoom again in a loop.
        /// </summary>
        private bool _ignoreComboBoxZoomTextChangedHandler;
        /// <summary>
        /// The last combo box text that applied as a zoom. Leave writes it back, discarding
        /// whatever unparsable text was typed since.
        /// </summary>
        private string _comboBoxValidTextForRevert;
        /// <summary>
        /// Receives the darkroom panel when _elementHost is null.
        /// </summary>
        private IMediaViewerHost _darkRoomPanelContainer;

        private IContainer components;
        private CaptionPanel _panelMediaViewer;
        private ToolTip _toolTip;
        private ElementHost _pdfViewerElementHost;
        private ElementHost _imageViewerElementHost;
        private AlphaPlayerBase _alphaMediaPlayer;
        private ToolStrip _toolStrip;
        private ToolStripLabel _labelPageNo;
        private ToolStripButton _buttonGotoNext;
        private ToolStripButton _buttonGotoLast;
        private ToolStripSeparator _sepPdfEdit;
        private ToolStripButton _buttonEdit;
        private ToolStripSeparator _sepEditRotate;
        private ToolStripSeparator _sepRotateZoom;
        private ToolStripButton _buttonFitToScreen;
        private ToolStripButton _buttonShowActualSize;
        private ToolStripComboBox _comboBoxZoom;
        private ToolStrip miniToolStrip;
        private ToolStripButton _buttonRotateRight;
        private ToolStripButton _buttonRotateLeft;
        private ToolStripButton _buttonMagnify;
        private ToolStripSeparator _toolStripSeparator2;
        private StatusStrip _statusStrip;
        private ToolStripStatusLabel _lblImageSize;
        private ToolStripStatusLabel _lblFileSize;
        private VolumePanelWpf _volumePanel;
        private ToolStripButton _buttonGotoFirst;
        private ToolStripButton _buttonGotoPrev;
        private ToolStripButton _buttonReplaceTapImage;
        private ToolStripSplitButton _toolStripButtonDarkRoom;
        private ToolStripMenuItem _menuItemFadedPhotoRepairTool;
        private ToolStripMenuItem _menuItemCrop;
        private ToolStripMenuItem _menuItemFixFlaw;
        private ToolStripSeparator _toolStripSeparator1;
        private ToolStripSeparator _toolStripSeparator3;
        private ElementHost _elementHost;

        /// <summary>
        /// Injected by the composite UI container. Setting it links the presenter back to this view
        /// and subscribes to work-item deactivation, which saves and closes the darkroom. It also
        /// fetches the password store used by DisplayPdf, registers the media player as a work-item
        /// item, hooks the player's sound-spot event and refreshes the toolbar.
        /// </summary>
        [CreateNew]
        public MediaViewerPresenter Presenter {
            get { return _presenter; }
            set {
                _presenter = value;
                _presenter.View = this;
                _presenter.WorkItem.Deactivated += WorkItem_Deactivated;
                _filePasswordService = _presenter.WorkItem.Services.Get<IFilePasswordService>();
                _presenter.WorkItem.Items.Add(_alphaMediaPlayer);
                UpdateToolStripControls();

                _alphaMediaPlayer.SoundSpotChanged += AlphaMediaPlayerOnSoundSpotChanged;
            }
        }

        /// <summary>
        /// Gets whether a magnifier is being displayed. In this case mouse cursor is also hidden.
        /// </summary>
        public bool IsMagnifierOn => _buttonMagnify.Checked;

        public event EventHandler SoundSpotChanged;
        public event EventHandler<Tuple<Rect, Rect>> SelectionChanged;

        public CaptionPanel PanelMediaViewer => _panelMediaViewer;

        public ToolStripButton ButtonRotateRight => _buttonRotateRight;

        public ToolStripButton ButtonRotateLeft => _buttonRotateLeft;

        public ToolStripButton ButtonReplaceTapImage => _buttonReplaceTapImage;

        public IParentWindow ParentWindow { get; private set; }

        #endregion

        /// <summary>
        /// Guards against overlapping rotations. RotateImage clears it while a save runs and sets
        /// it again in finally.
        /// </summary>
        bool _saveComplete = true;
        /// <summary>
        /// True until the image viewer has decoded the current file. SaveImage refuses to write
        /// while it is set, so icons and undecodable files are never saved over media.
        /// </summary>
        private bool _isUnknownDocType = true;

        /// <summary>
        /// Size of the magnifier lens, 285 by 150 WPF units. It is passed with MagnifierZoomFactor
        /// to each viewer's magnifier behaviour.
        /// </summary>
        private System.Windows.Size MagnifierZoomRectSize { get; } = new System.Windows.Size(285, 150);

        private double _magnifierZoomFactor = 2;

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event Action DarkRoomOpening = () => { };
        public event Action<bool> DarkRoomClosed = mediaChanged => { };

        public MediaViewer() {
            InitializeComponent();

            _imageViewer = CreateImageViewer();
            _imageViewerElementHost.Child = _imageViewer;
            // Keeps the WinForms host's Visible in step with its WPF child, so GetCurrentViewType,
            // which reads the hosts, sees changes made on the WPF side.
            _imageViewer.IsVisibleChanged += (sender, e) => {
                bool isVisible = (bool)e.NewValue;
                if (_imageViewerElementHost.Visible != isVisible) {
                    _imageViewerElementHost.Visible = isVisible;
                }
            };
            _imageViewerVM = new ImageViewerViewModel();
            _imageViewer.DataContext = _imageViewerVM;

            _pdfViewer = CreatePdfViewer();
            _pdfViewerElementHost.Child = _pdfViewer;
            _pdfViewer.IsVisibleChanged += (sender, e) => {
                bool isVisible = (bool)e.NewValue;
                if (_pdfViewerElementHost.Visible != isVisible) {
                    _pdfViewerElementHost.Visible = isVisible;
                }
            };

            _buttonGotoFirst.Image = GlobalResources.Slide_MoveToFirst;
            _buttonGotoPrev.Image = GlobalResources.Slide_MoveForward;
            _buttonGotoNext.Image = GlobalResources.Slide_MoveBackward;
            _buttonGotoLast.Image = GlobalResources.Slide_MoveToLast;
            _buttonEdit.Image = GlobalResources.open_media_file;
            _buttonRotateLeft.Image = GlobalResources.ImageRotateLeft;
            _buttonRotateRight.Image = GlobalResources.ImageRotateRight;
            _buttonMagnify.Image = GlobalResources.view_media;
            _buttonFitToScreen.Image = GlobalResources.ImageFitToScreen;
            _buttonShowActualSize.Image = GlobalResources.ImageActualSize;

            // SetComboBoxZoomStringOnly selects an entry by the zoom text with its % sign removed,
            // so selection works only for entries written in that form.
            _comboBoxZoom.Items.AddRange(new object[] {
                GlobalStrings.ImageZoomFitImage,
                GlobalStrings.ImageZoomFitWidth,
                GlobalStrings.ImageZoomFitHeight,
                GlobalStrings.ImageZoom25,
                GlobalStrings.ImageZoom50,
                GlobalStrings.ImageZoom75,
                GlobalStrings.ImageZoom100,
                GlobalStrings.ImageZoom150,
                GlobalStrings.ImageZoom200,
                GlobalStrings.ImageZoom300,
                GlobalStrings.ImageZoom400
            });

            // The renderer, colours and caption width all use controls created in
            // InitializeComponent, so they must come after it.
            _toolStrip.Top = 1;
            _toolStrip.Renderer = new DarkRoomToolStripRenderer();
            this.VisibleChanged += MediaViewer_VisibleChanged;

            SetDisplayColors();
            UpdateToolStripWidth();

            // Restores the saved volume and binds the volume panel to the player, which has to
            // implement IVolumable for this cast.
            _alphaMediaPlayer.VolumeCurrent = Settings.Default.AlphaPlayerVolume;
            _volumePanel.ViewModel = (IVolumable)_alphaMediaPlayer;
            _alphaMediaPlayer.AWStorySpotSelectionChanged = AWStorySpotSelectionChanged;

            // With these two hidden, and the crop item created hidden in InitializeComponent, the
            // drop-down starts with no visible items. The split button's own click still opens the
            // faded-photo repair tool.
            _menuItemFixFlaw.Visible = false;
            _menuItemFadedPhotoRepairTool.Visible = false;
        }

        /// <summary>
        /// The player calls this when a story spot is picked. It takes focus back to the viewer and
        /// forwards the spot id to the presenter.
        /// </summary>
        private void AWStorySpotSelectionChanged(string spotId) {
            this.Focus();
            _presenter.RaiseAWSpotSelectedChanged(spotId);
        }

        /// <summary>
        /// Creates the darkroom view model and its panel once, on first use; later calls keep the
        /// same pair. The view model gets this control as its IDarkRoomParent, so ApplyChanges,
        /// Cancel and RevertToOriginal below are its callbacks.
        /// </summary>
        public void InitializeDarkroom() {
            if (_darkroomPanelControl == null) {
                _darkRoom = new DarkRoomViewModel(this);
                _darkroomPanelControl = new RestorePhotoLibrary.DarkroomPanelControl(this);
                _darkroomPanelControl.DataContext = _darkRoom;
            }
        }

        private double MagnifierZoomFactor {
            get { return _magnifierZoomFactor; }
            set {
                // Zero or negative factors are rejected with ArgumentOutOfRangeException. The
                // field starts at 2, meaning double magnification.
                if (value <= 0) {
                    throw new ArgumentOutOfRangeException("value", "Zoom factor should be greater than zero!");
                }

                _magnifierZoomFactor = value;
            }
        }

        /// <summary>
        /// Attaches a magnifier to a WPF viewer. A brush-providing behaviour renders the zoomed
        /// area, and a floating adorner shows that brush in a bordered box while the cursor is
        /// hidden. Both start inactive. The adorner's IsActive is bound to the brush behaviour, so
        /// switching the returned behaviour is enough.
        /// </summary>
        private ZoomedTargetBrushProviderBehavior AddMagnifierTo(FrameworkElement element) {
            var magnifierBehavior = new ZoomedTargetBrushProviderBehavior(MagnifierZoomRectSize, MagnifierZoomFactor) { IsActive = false };

            var floatingAdornerBehavior = new FloatingAdornerBehavior();
            floatingAdornerBehavior.HitTestFilter = FloatingAdornerHitTestFilter.Instance;
            floatingAdornerBehavior.Cursor = System.Windows.Input.Cursors.None;

            var magnifierControl = new System.Windows.Controls.Border {
                Width = magnifierBehavior.ZoomRectWidth,
                Height = magnifierBehavior.ZoomRectHeight,
                BorderThickness = new Thickness(2),
                BorderBrush = System.Windows.Media.Brushes.Black,
                IsHitTestVisible = false,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            magnifierControl.SetBinding(System.Windows.Controls.Border.BackgroundProperty, new System.Windows.Data.Binding("ZoomedTargetBrush") { Source = magnifierBehavior });
            floatingAdornerBehavior.Control = magnifierControl;

            // These offsets are −0.5 times the box's actual width and height, moving it back by
            // half its size: 142.5 and 75 for a 285 by 150 box.
            System.Windows.Data.BindingOperations.SetBinding(
                floatingAdornerBehavior,
                FloatingAdornerBehavior.OffsetXProperty, 
                new System.Windows.Data.Binding("ActualWidth") {
                    Source = magnifierControl,
                    Converter = MultiplicationConverter.Instance,
                    ConverterParameter = -0.5
                });

            System.Windows.Data.BindingOperations.SetBinding(
                floatingAdornerBehavior,
                FloatingAdornerBehavior.OffsetYProperty,
                new System.Windows.Data.Binding("ActualHeight") {
                    Source = magnifierControl,
                    Converter = MultiplicationConverter.Instance,
                    ConverterParameter = -0.5
                });

            System.Windows.Data.BindingOperations.SetBinding(
                floatingAdornerBehavior,
                FloatingAdornerBehavior.IsActiveProperty,
                new System.Windows.Data.Binding("IsActive") { Source = magnifierBehavior });

            var behaviors = System.Windows.Interactivity.Interaction.GetBehaviors(element);
            behaviors.Add(magnifierBehavior);
            behaviors.Add(floatingAdornerBehavior);

            return magnifierBehavior;
        }

        private ImageViewer CreateImageViewer() {
            var imageViewer = new ImageViewer();
            imageViewer.PreviewMouseDown += ImageViewer_PreviewMouseDown;
            imageViewer.CurrentFrameChanged += ImageViewer_CurrentFrameChanged;
            imageViewer.ImageScaleChanged += ImageViewer_ImageScaleChanged;

            _imageViewerMagnifierBehavior = AddMagnifierTo(imageViewer);

            return imageViewer;
        }

        private PdfViewer CreatePdfViewer() {
            // The custom zoom limits are the same constants that ApplyComboBoxZoom clamps typed
            // values to.
            var pdfViewer = new PdfViewer {
                PageBorderThickness = 0,
                MinCustomZoomFactor = minZoom,
                MaxCustomZoomFactor = maxZoom
            };
            pdfViewer.PreviewMouseDown += PdfViewer_PreviewMouseDown;
            pdfViewer.ActualCurrentPageIndexChanged += PdfViewer_ActualCurrentPageIndexChanged;
            pdfViewer.ActualZoomFactorChanged += PdfViewer_ActualZoomFactorChanged;

            _pdfViewerMagnifierBehavior = AddMagnifierTo(pdfViewer);

            return pdfViewer;
        }

        private void OnProfilerViewModelZoomChanged(object sender, ZoomChangedArgs e) {
            switch (e.ZoomBehavior) {
                case Stretch.None:
                case Stretch.Fill:
                case Stretch.Uniform:
                case Stretch.UniformToFill:
                    _zoom = new DocZoomType(e.ZoomPercent);
                    break;
                default:
                    throw new Exception("Invalid image scale mode");
            }

            SetComboBoxZoomStringOnly(_zoom);
        }

        private void ImageViewer_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            _imageViewer.Focus();
        }

        private void PdfViewer_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            _pdfViewer.Focus();
        }

        /// <summary>
        /// Converts the image viewer's scale mode to a DocZoomType. Auto reports the scale actually
        /// applied as a custom factor, so the combo box shows a percentage. Unknown modes throw.
        /// </summary>
        private static DocZoomType ZoomTypeToDocZoomType(ImageViewer imageViewer) {
            switch (imageViewer.ImageScale.Mode) {
                case ZoomType.ModeType.Fit:
                    return DocZoomType.Fit;
                case ZoomType.ModeType.FitWidth:
                    return DocZoomType.FitWidth;
                case ZoomType.ModeType.FitHeight:
                    return DocZoomType.FitHeight;
                case ZoomType.ModeType.CustomZoomFactor:
                    return new DocZoomType(imageViewer.ImageScale.CustomZoomFactor);
                case ZoomType.ModeType.Auto:
                    return new DocZoomType(imageViewer.ActualImageScale);
                default:
                    throw new Exception("Invalid image scale mode");
            }
        }

        /// <summary>
        /// Follows scale changes made inside the viewer, so _zoom and the combo box match what is
        /// shown.
        /// </summary>
        private void ImageViewer_ImageScaleChanged(object sender, EventArgs e) {
            _zoom = ZoomTypeToDocZoomType(_imageViewer);
            SetComboBoxZoomStringOnly(_zoom);
        }

        /// <summary>
        /// Once loaded, the combo box shows _zoom. If no media has set it yet, that is the default
        /// Fit mode, so the fit-image label appears.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            SetComboBoxZoomStringOnly(_zoom);
        }

        /// <summary>
        /// Deactivating the work item saves pending darkroom edits before closing the darkroom. A
        /// visibility change closes it without saving.
        /// </summary>
        private void WorkItem_Deactivated(object sender, EventArgs e) {
            DarkroomPanelReset(true);
        }

        private void MediaViewer_VisibleChanged(object sender, EventArgs e) {
            DarkroomPanelReset(false);
        }

        /// <summary>
        /// The presenter is disposed and cleared. The open PDF document is detached from the viewer
        /// before it is disposed, and the darkroom view model is disposed if it was ever created.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (_presenter != null) {
                    _presenter.Dispose();
                    _presenter = null;
                }

                ReleasePdfViewerDocument();

                if (components != null) {
                    components.Dispose();
                    components = null;
                }

                if (_darkRoom != null) {
                    ((IDisposable)_darkRoom).Dispose();
                }
            }

            base.Dispose(disposing);
        }

        void IMediaViewer.Focus() {
            this.Focus();
        }

        /// <summary>
        /// Applies the colour settings to the panel and its strips. System.Drawing colours are
        /// copied channel by channel into WPF brushes for the image viewer. It also hides the
        /// darkroom panel, so a colour change hides an open panel.
        /// </summary>
        private void SetDisplayColors() {
            this.BackColor = Settings.Default.ControlLightColor;
            _panelMediaViewer.BackColor = Settings.Default.ControlLightColor;

            _panelMediaViewer.BorderColor = Settings.Default.GrayTextColor;

            _panelMediaViewer.CaptionGradientBegin = Settings.Default.ControlDarkColor;
            _panelMediaViewer.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
            _panelMediaViewer.CaptionForeColor = Settings.Default.GrayTextColorDark;

            _panelMediaViewer.ForeColor = Settings.Default.ControlTextColor;

            var c = Settings.Default.ControlLightColor;
            _imageViewer.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));
            c = Settings.Default.ControlTextColor;
            _imageViewer.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));

            _statusStrip.BackColor = Settings.Default.ControlLightColor;

            _volumePanel.BackColor = Settings.Default.ControlDarkColor;

            HideDarkroomControl();
        }

        private void AlphaMediaPlayerOnSoundSpotChanged(object sender, EventArgs e) {
            SoundSpotChanged?.Invoke(sender, e);
        }

        #region Edit Photo color button

        private void DarkRoomButton_DropDownOpened(object sender, EventArgs e) {
            var dropButton = (ToolStripSplitButton)sender;
            // While the drop-down is open it captures the mouse, so a release anywhere reaches
            // DarkRoomButtonDropDown_MouseUp. The handler is removed on close, so each opening
            // adds it only once.
            dropButton.DropDown.MouseUp += DarkRoomButtonDropDown_MouseUp;
            dropButton.DropDown.Capture = true;
        }

        private void DarkRoomButton_DropDownClosed(object sender, EventArgs e) {
            var dropButton = (ToolStripSplitButton)sender;
            dropButton.DropDown.Capture = false;
            dropButton.DropDown.MouseUp -= DarkRoomButtonDropDown_MouseUp;

        }

        /// <summary>
        /// Closes the drop-down when the mouse is released outside both the menu and the split
        /// button. Releases inside either are left to normal handling.
        /// </summary>
        private void DarkRoomButtonDropDown_MouseUp(object sender, MouseEventArgs e) {
            ToolStripDropDown dropDown = (ToolStripDropDown)sender;

            // click on inside part of menu
            if (dropDown.ClientRectangle.Contains(e.Location))
                return;

            // click on button
            Rectangle buttonBounds = _toolStrip.RectangleToScreen(_toolStripButtonDarkRoom.Bounds);
            // e.Location is in the drop-down's client coordinates, so it is converted to the
            // screen, as the button bounds are from the toolstrip's coordinates, before the two
            // are compared.
            if (buttonBounds.Contains(dropDown.PointToScreen(e.Location)))
                return;

            _toolStripButtonDarkRoom.HideDropDown();
        }

        #endregion

        #region DarkRoom

        /// <summary>
        /// Opens the darkroom on the current media with the chosen tool. Without media or a file
        /// name nothing is shown, and a read-only file gets a warning instead. An out-of-memory
        /// error is reported in a message box; any other failure just hides the panel again.
        /// </summary>
        private void DisplayDarkroom(DarkRoomTool initialTool = DarkRoomTool.FadedPhotoRepair) {
            if (_presenter.Media == null)
                return;
            try {
                InitializeDarkroom();

                var filename = _presenter.Media.Filename;
                if (string.IsNullOrEmpty(filename)) {
                    return;
                }

                var fileInfo = new FileInfo(filename);
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) > 0) {
                    System.Windows.MessageBox.Show(GlobalStrings.ChangeImageReadOnlyWarning, GlobalStrings.ChangeImageReadOnlyTitle, MessageBoxButton.OK);
                    return;
                }

                ShowDarkroomControl();
                _darkRoom.Open(_presenter.Media);
                _darkRoom.SwitchTo(initialTool);
            }
            catch (OutOfMemoryException ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
            catch (Exception) {
                HideDarkroomControl();
            }
        }

        /// <summary>
        /// The caption width is the toolstrip's Left minus the panel's Left. For example, a
        /// toolstrip at 400 and a panel at 0 give 400.
        /// </summary>
        private void UpdateToolStripWidth() {
            _panelMediaViewer.CaptionTextWidth = _toolStrip.Left - _panelMediaViewer.Left;
        }
        #endregion

        /// <summary>
        /// Colours are reapplied only when the colour flag is set. The toolbar refresh runs for
        /// every change and checks again through CanRewriteImages whether images may be rewritten.
        /// </summary>
        public void PreferencesChanged(FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged info) {
            if ((info & FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged.Colors) != 0)
                SetDisplayColors();

            if ((info & FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged.ReadOnlyChanged) != 0) {
                var dataService = _presenter.WorkItem.Services.Get<IDataService>();
                if (dataService != null)
                    _ = ((FTM.Data.NextDB.IDbManagersProvider)((FTM.Data.DataManager)dataService).NextDB).IsPrivitized;
            }

            UpdateToolStripControls();
        }

        public void DisplayImageCaption(IMedia media) {
            if (media != null)
                _panelMediaViewer.CaptionText = media.ToString();
            else
                _panelMediaViewer.CaptionText = string.Empty;
            UpdateToolStripControls();
        }

        /// <summary>
        /// Entry point for showing media. Unless refreshing, the previous picture state is reset
        /// first. For a missing file the viewer is hidden; unless the data is read-only, the
        /// presenter is told and FindMediaHelper.FindMedia is tried, and only a successful find
        /// reports the media changed and displays it. The toolbar refresh is in finally, so it runs
        /// even if an exception escapes.
        /// </summary>
        public void DisplayMediaObject(IMedia media, bool isRefresh = false) {
            try {
                _presenter.Media = media;
                if (!isRefresh)
                    this.ReleasePictureControls();
                if (media == null) {
                    HideViewer();
                    return;
                }
                _panelMediaViewer.CaptionText = media.ToString();
                if (!File.Exists(media.Filename)) {
                    HideViewer();
                    if (_presenter.DataService.IsReadOnly) return;
                    _presenter.MediaObjectMissing();
                    if (!FindMediaHelper.FindMedia(_presenter.WorkItem, media)) return;
                    _presenter.MediaObjectChanged();
                }

                DisplayImage(isRefresh);
            }
            finally {
                UpdateToolStripControls();
            }
        }

        /// <summary>
        /// Recomputes toolbar state from the current file. No media, a bad path (the exception is
        /// swallowed) or a missing file leave fileInfo null, which disables the file-dependent
        /// buttons. Pages are shown 1-based: a PDF's page and page count, or an image's frame and
        /// frame count. The third frame of five gives "3/5" with all four paging buttons enabled, a
        /// single page gives "1/1" with all four disabled, and no file gives "0/0".
        /// </summary>
        private void UpdateToolStripControls() {
            int curPageIndex = 0;
            int pagesCount = 0;

            FileInfo fileInfo = null;
            var filePath = _presenter?.Media?.Filename;
            if (!string.IsNullOrWhiteSpace(filePath)) {
                try {
                    var info = new FileInfo(filePath);
                    if (info.Exists)
                        fileInfo = info;
                }
                catch {
                    // ignored
                }
            }

            bool isTap = false, isPdf = false, isImage = false;
            System.Windows.Size imageSize = System.Windows.Size.Empty;
            if (fileInfo != null) {
                isTap = ImageUtils.IsTap(fileInfo.FullName);
                isPdf = ImageUtils.IsPdf(fileInfo.FullName);
                isImage = ImageUtils.IsImage(fileInfo.FullName);
                if (isPdf) {
                    curPageIndex = _pdfViewer.ActualCurrentPageIndex + 1;
                    pagesCount = (_pdfViewer.Document != null) ? _pdfViewer.Document.PagesCount : 0;
                }
                else if (isImage) {
                    curPageIndex = _imageViewer.CurrentFrameIndex + 1;
                    pagesCount = _imageViewer.Frames?.Count ?? 0;
                    if (_imageViewer.CurrentFrame != null)
                        imageSize = new System.Windows.Size(_imageViewer.CurrentFrame.Source.PixelWidth, _imageViewer.CurrentFrame.Source.PixelHeight);
                }
            }

            _buttonEdit.Enabled = fileInfo != null && !isTap;

            _buttonMagnify.Enabled = fileInfo != null && !isTap && !_isTextDocType;
            if (!_buttonMagnify.Enabled) {
                // A magnifier that is on when its button becomes disabled is switched off here.
                TurnMagnifierOff();
            }

            _buttonFitToScreen.Enabled = fileInfo != null && !isTap && !_isTextDocType;
            _buttonShowActualSize.Enabled = fileInfo != null && !isTap && !_isTextDocType;
            _comboBoxZoom.Enabled = fileInfo != null && !isTap && !_isTextDocType;

            bool canRewriteImages = CanRewriteImages();

            _buttonGotoFirst.Enabled = 1 < curPageIndex;
            _buttonGotoPrev.Enabled = _buttonGotoFirst.Enabled;
            _buttonGotoNext.Enabled = 1 < pagesCount && curPageIndex < pagesCount;
            _buttonGotoLast.Enabled = _buttonGotoNext.Enabled;

            _labelPageNo.Text = $"{curPageIndex}/{pagesCount}";
            _labelPageNo.Enabled = fileInfo != null;
            _buttonRotateLeft.Enabled = fileInfo != null && canRewriteImages && !isPdf && !isTap && !_isTextDocType;
            _buttonRotateRight.Enabled = fileInfo != null && canRewriteImages && !isPdf && !isTap && !_isTextDocType;
            // The darkroom is enabled for rewritable non-PDF files and for every Tap file, even
            // when images may not be rewritten.
            _toolStripButtonDarkRoom.Enabled = ((fileInfo != null && canRewriteImages && !isPdf && !_isTextDocType) || isTap);


            // The replace-background button is shown and enabled only for a Tap file that may be
            // rewritten.
            _buttonReplaceTapImage.Visible = _buttonReplaceTapImage.Enabled = fileInfo != null && canRewriteImages && isTap;

            // The file size goes to the format string in KiB as a double: 2048 bytes gives 2.0.
            // The image size is the current frame's pixel size and appears only for image files.
            _lblFileSize.Text = fileInfo == null ? "" : string.Format(GlobalStrings.MediaFileSize, fileInfo.Length / 1024.0);
            _lblImageSize.Text = imageSize.IsEmpty ? "" : string.Format(GlobalStrings.MediaImageSize, imageSize.Width, imageSize.Height);
        }


        /// <summary>
        /// Clears the caption and hides the player. The content is marked unknown, so nothing can
        /// be saved until a new file decodes.
        /// </summary>
        public void ReleasePictureControls() {
            _isUnknownDocType = true;
            _panelMediaViewer.CaptionText = string.Empty;

            _alphaMediaPlayer.Visible = false;
        }

        /// <summary>
        /// Shows the presenter's media. DisplayMediaFile chooses the viewer; then the presenter's
        /// MediaSize text, if it parses, replaces _zoom, so a chosen zoom carries over to the next
        /// media. A missing file, an exception or a file no viewer can open falls back to
        /// DisplayIcon.
        /// </summary>
        private void DisplayImage(bool isRefresh = false) {
            if (_presenter.Media == null)
                return;
            bool displayIcon = true;
            try {
                IMedia media = _presenter.Media;
                if (File.Exists(media.Filename)) {
                    displayIcon = !(DisplayMediaFile(media, isRefresh));

                    DocZoomType? zoom = TryStringToZoom(_presenter.MediaSize);
                    if (zoom != null) {
                        _zoom = zoom.Value;
                    }
                    ApplyZoom();
                    SetComboBoxZoomStringOnly(_zoom);
                }
            }
            catch {
                displayIcon = true;
            }

            if (displayIcon) {
                DisplayIcon();
            }

            UpdateToolStripControls();
        }
        /// <summary>
        /// Which hosted viewer is visible; None means all are hidden.
        /// </summary>
        private enum ViewerType
        {
            None,
            AlphaMediaPlayer,
            PdfViewer,
            ImageViewer
        }

        /// <summary>
        /// Sets each host's Visible from a comparison with the requested type and uses that value
        /// in the if, so at most one host ends up visible. The volume panel and its separator
        /// appear only with the player. If the requested viewer is already visible, the method
        /// returns early and focus stays where it is.
        /// </summary>
        private void ShowViewer(ViewerType viewerType, bool setFocus = true) {
            if (GetCurrentViewType() == viewerType) return;

            _volumePanel.Visible = false;
            _toolStripSeparator3.Visible = false;
            Control c = null;
            if (_alphaMediaPlayer.Visible = (viewerType == ViewerType.AlphaMediaPlayer)) {
                _volumePanel.Visible = true;
                _toolStripSeparator3.Visible = true;
                c = _alphaMediaPlayer;
            }

            if (_pdfViewerElementHost.Visible = (viewerType == ViewerType.PdfViewer)) {
                c = _pdfViewerElementHost;
            }

            if (_imageViewerElementHost.Visible = (viewerType == ViewerType.ImageViewer)) {
                c = _imageViewerElementHost;
            }

            if (setFocus) {
                c?.Focus();
            }
        }

        /// <summary>
        /// Checks the hosts in a fixed order and reports the first visible one.
        /// </summary>
        ViewerType GetCurrentViewType() {
            if (_alphaMediaPlayer.Visible)
                return ViewerType.AlphaMediaPlayer;
            if (_pdfViewerElementHost.Visible)
                return ViewerType.PdfViewer;
            if (_imageViewerElementHost.Visible)
                return ViewerType.ImageViewer;

            return ViewerType.None;
        }

        private void HideViewer() {
            ShowViewer(ViewerType.None);
            ReleasePdfViewerDocument();
        }

        /// <summary>
        /// The player is made visible before DisplayMedia runs. Any exception from the player gives
        /// false, which leads DisplayImage to show the icon instead.
        /// </summary>
        bool DisplayAwalk(IMedia tapMedia, bool isRefresh) {
            try {
                ShowViewer(ViewerType.AlphaMediaPlayer);
                _alphaMediaPlayer.DisplayMedia(tapMedia, isRefresh);
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Hides all viewers and releases any open document, then opens the PDF, trying a stored
        /// password first. A password error removes the stored one and prompts again, looping until
        /// the file opens or the prompt is cancelled. A password that works is stored. Any other
        /// error is traced and ends the loop. On failure the viewers stay hidden and the method
        /// returns false.
        /// </summary>
        bool DisplayPdf(string fileName) {
            ShowViewer(ViewerType.None);
            ReleasePdfViewerDocument();

            SecureString password = null;
            // Without a password service or a stored entry, the first attempt passes null.
            _filePasswordService?.TryGet(fileName, out password);
            while ( true ) {
                try {
                    _pdfViewer.Document = PdfiumLite.PdfDocument.OpenPdfDocument(fileName, password);
                    _filePasswordService?.Set(fileName, password);
                    ShowViewer(ViewerType.PdfViewer);
                    return true;
                }
                catch (PdfException ex) when (ex.Error == PdfError.Password) {
                    _filePasswordService.TryRemove(fileName, out var oldPassword);
                    var dlg = new PdfPasswordPrompt();
                    // The prompt is owned by the application's first open form.
                    dlg.Owner = System.Windows.Forms.Application.OpenForms[0];
                    if (dlg.ShowDialog() != DialogResult.OK) {
                        break;
                    }
                    password = dlg.Password;
                }
                catch (Exception ex) {
                    System.Diagnostics.Trace.WriteLine(ex);
                    break;
                }
            }

            HideViewer();
            return false;
        }

        /// <summary>
        /// The document is detached from the viewer before it is disposed, so the viewer never
        /// holds a disposed document.
        /// </summary>
        void ReleasePdfViewerDocument() {
            var doc = _pdfViewer?.Document;
            if (doc != null) {
                _pdfViewer.Document = null;
                doc.Dispose();
            }
        }


        /// <summary>
        /// Routes by file type: Tap files go to the player, PDFs to the PDF viewer, everything else
        /// to the image viewer. Returns whether the file could be shown; on success it refreshes
        /// the paging controls and reapplies the magnifier state. canChangeOrientation, passed on
        /// as showPaging, is true for PDFs and for images with more than one frame.
        /// </summary>
        bool DisplayMediaFile(IMedia media, bool isRefresh) {
            bool viewerReady = false;
            bool canChangeOrientation = false;
            _isTextDocType = false;
            if (ImageUtils.IsTap(media.Filename)) {
                viewerReady = DisplayAwalk(media, isRefresh);
            }
            else if (ImageUtils.IsPdf(media.Filename)) {
                viewerReady = DisplayPdf(media.Filename);
                canChangeOrientation = true;
            }
            else {
                try {
                    FileInfo fileInfo = FileUtils.FilePathToFileUrl(media.Filename);
                    if (fileInfo.Exists) {
                        using (var stream = fileInfo.OpenRead()) {
                            // BitmapDecoderLite.Create returns null for formats it can't decode.
                            // The stream is then rewound and decoded by WPF's BitmapImage,
                            // re-encoded as one PNG frame in memory, and decoded again from that
                            // PNG. Only a single frame comes through this path.
                            var bitmapDecoder = BitmapDecoderLite.Create(stream, fileInfo.Extension);
                            if (bitmapDecoder == null) {
                                // Do it slow and expensive way if decoding is not supported.
                                stream.Seek(0, SeekOrigin.Begin);

                                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                                bitmap.BeginInit();
                                bitmap.StreamSource = stream;
                                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.None;
                                bitmap.EndInit();
                                bitmap.Freeze();

                                using (var newStream = new MemoryStream()) {
                                    var pngBitmapEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder() {
                                        Frames = {  System.Windows.Media.Imaging.BitmapFrame.Create(bitmap) }
                                    };

                                    pngBitmapEncoder.Save(newStream);

                                    newStream.Seek(0, SeekOrigin.Begin);

                                    bitmapDecoder = BitmapDecoderLite.Create(newStream, ".png");
                                }
                            }
                            _imageViewer.ImageSourceBitmapDecoder = bitmapDecoder;
                        }
                        // A null decoder is turned into an exception, so the catch below marks the
                        // content unknown and reports failure.
                        if (_imageViewer.ImageSourceBitmapDecoder == null) {
                            throw new Exception("Failed to decode image!");
                        }
                        canChangeOrientation = _imageViewer.Frames.Count > 1;
                        viewerReady = true;
                        _isUnknownDocType = false;
                    }
                }
                catch {
                    _isUnknownDocType = true;
                    viewerReady = false;
                }
                finally {
                    // The image viewer is made visible whether decoding succeeded or failed.
                    ShowViewer(ViewerType.ImageViewer);
                }
            }

            if (viewerReady) {
                UpdatePageControls(canChangeOrientation);
                ResetMagnifier();
            }

            return viewerReady;
        }

        /// <summary>
        /// Shows the media-type icon in the image viewer. The icon is saved to memory as BMP and
        /// read into a native decoder at Fit zoom. If that throws, the icon extracted from the file
        /// is used at 150% instead. The content stays marked unknown, so an icon is never saved.
        /// Returns false only if both attempts throw; a missing icon still counts as success.
        /// </summary>
        bool DisplayIcon() {
            bool result = false;
            if (_presenter.Media != null) {
                try {
                    var bm = FTM.Shared.Controls.ImageProcessing.ImageUtils.GetMediaIcon(_presenter.Media) as Bitmap;
                    if (bm != null) {
                        using (MemoryStream ms = new MemoryStream()) {
                            bm.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                            ms.Position = 0;

                            NativeBitmapDecoderLite bitmapDecoder = new NativeBitmapDecoderLite();
                            bitmapDecoder.TryReadFrom(ms, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                            _imageViewer.ImageSourceBitmapDecoder = bitmapDecoder;

                            _zoom = new DocZoomType(DocZoomType.ModeType.Fit);
                            ApplyZoom();
                            SetComboBoxZoomStringOnly(_zoom);
                        }
                    }
                    result = true;
                }
                catch (Exception) {
                    try {
                        var img = FTM.Shared.Controls.ImageProcessing.ImageUtils.ExtractIcon(_presenter.Media.Filename);
                        if (img != null) {
                            using (MemoryStream ms = new MemoryStream()) {
                                ((Bitmap)img).Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                                ms.Position = 0;

                                var bitmapDecoder = new NativeBitmapDecoderLite();
                                bitmapDecoder.TryReadFrom(ms, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                                _imageViewer.ImageSourceBitmapDecoder = bitmapDecoder;

                                _zoom = new DocZoomType(1.5);
                                ApplyZoom();
                                SetComboBoxZoomStringOnly(_zoom);
                            }
                        }
                        result = true;
                    }
                    catch (Exception) {
                    }
                }

                ShowViewer(ViewerType.ImageViewer);
                _isUnknownDocType = true;
            }

            return result;
        }

        /// <summary>
        /// Updates only the combo box display, without applying zoom. The guard flag keeps the text
        /// and selection handlers from reacting, and finally clears it even if an assignment
        /// throws. The list entry is chosen by the text minus %: a factor of 1.5 gives "150%",
        /// which selects "150".
        /// </summary>
        private void SetComboBoxZoomStringOnly(DocZoomType zoom) {
            string newText = ZoomToString(zoom);
            if (_comboBoxZoom.Text != newText) {
                _ignoreComboBoxZoomTextChangedHandler = true;
                try {
                    _comboBoxZoom.SelectedItem = newText.Replace(new string(kZoomUnitsSymbol, 1), string.Empty);
                    _comboBoxZoom.Text = newText;
                }
                finally {
                    _ignoreComboBoxZoomTextChangedHandler = false;
                }
            }
        }

        private void SetImageZoomPercent(double percentage) {
            var scale = percentage / 100.0;
            if (_imageViewer.IsVisible) {
                _imageViewer.ZoomTo(scale);
            }
            else if (_pdfViewer.IsVisible) {
                SetPdfViewerCustomZoom(scale);
            }
        }

        /// <summary>
        /// Rotates the current image frame by angle degrees and writes it back into the media file.
        /// After the permission, read-only and re-entrancy checks, the viewer's rotation is changed
        /// and the image is saved to a temp path from the media's Backuper. That file then replaces
        /// the media, and the thumbnail, cache and presenter are refreshed. If the save fails, the
        /// message is shown and the old rotation restored; any later failure redisplays the image
        /// from disk.
        /// </summary>
        public void RotateImage(float angle) {
            if (!CanRewriteImages()) {
                return;
            }

            if (_presenter.Media != null && !string.IsNullOrEmpty(_presenter.Media.Filename)) {
                FileInfo fileInfo = new FileInfo(_presenter.Media.Filename);
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) > 0) {
                    System.Windows.MessageBox.Show(GlobalStrings.RotateImageReadOnlyWarning, GlobalStrings.RotateImageReadOnlyTitle, MessageBoxButton.OK);
                    return;
                }

                // While a rotation is still saving, a further click is ignored, not queued.
                if (!_saveComplete) {
                    return;
                }

                _saveComplete = false;

                Cursor cursor = this.Cursor;
                this.Cursor = Cursors.WaitCursor;

                try {
                    // The edit command is created before any file is touched. If it is a
                    // CommandBoundary, the replace command is added to it before it is disposed.
                    using (var command = MediaCommandCreator.Create<CommandEditMedia>(new[] { _presenter.Media })) {
                        double prevRotation = _imageViewer.CurrentFrame.Rotation;
                        _imageViewer.CurrentFrame.Rotation += angle;

                        string tempFilePath = _presenter.Media.Backuper.GetTempFilePath();
                        try {
                            SaveImage(tempFilePath);
                        }
                        catch (Exception ex) {
                            System.Windows.MessageBox.Show(ex.Message);
                            _imageViewer.CurrentFrame.Rotation = prevRotation;
                            return;
                        }

                        var replaceMediaCommand = new CommandReplaceMedia(tempFilePath, _presenter.Media);
                        replaceMediaCommand.Execute();
                        (command as CommandBoundary)?.Add(replaceMediaCommand);
                        FTM.Shared.Controls.ImageProcessing.ImageUtils.RefreshThumbnail(_presenter.Media);
                        MediaCache.UpdateMedia(_presenter.Media);
                        _presenter.MediaObjectContentChanged();
                    }
                }
                catch {
                    DisplayImage();
                }
                finally {
                    _saveComplete = true;
                    this.Cursor = cursor;
                }
            }
        }

        /// <summary>
        /// Images may be rewritten only when there is a data service whose database is not
        /// IsPrivitized, and only for image or Tap files. Without a data service the answer is
        /// false.
        /// </summary>
        private bool CanRewriteImages() {
            var dataService = _presenter.WorkItem.Services.Get<IDataService>();
            if (dataService != null) {
                if (((FTM.Data.NextDB.IDbManagersProvider)((FTM.Data.DataManager)dataService).NextDB).IsPrivitized) {
                    return false;
                }

                return ImageUtils.IsImage(_presenter.Media?.Filename) || ImageUtils.IsTap(_presenter.Media?.Filename);
            }

            return false;
        }

        private void SaveImage() {
            if (!CanRewriteImages()) {
                throw new InvalidOperationException("Can't rewrite image!");
            }

            SaveImage(_presenter.Media.Filename);
        }

        /// <summary>
        /// Encodes every frame the image viewer holds into filename, using an encoder created from
        /// the decoded file's decoder. It throws when the content was never decoded or no encoder
        /// exists. FileMode.CreateNew also throws if the file exists, so the target must be an
        /// unused path, like the temp path RotateImage passes.
        /// </summary>
        private void SaveImage(string filename) {
            if (_isUnknownDocType) {
                throw new InvalidOperationException("Unknown document type!");
            }

            var encoder = _imageViewer.ImageSourceBitmapDecoder.CreateEncoder();
            if(encoder == null) {
                throw new InvalidOperationException("Encoder is not supported!");
            }

            foreach (var frame in _imageViewer.Frames) {
                encoder.Frames.Add(new BitmapFrameLite(frame.Decoder, frame.Source));
            }

            using (var stream = new FileStream(filename, FileMode.CreateNew)) {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Both WPF hosts. TurnMagnifierOnImpl focuses the first visible one.
        /// </summary>
        private IEnumerable<Control> GetAllMagnifiebleViewers() {
            var viewers = new Control[] {
                _imageViewerElementHost,
                _pdfViewerElementHost
            };

            return viewers;
        }

        private IEnumerable<ZoomedTargetBrushProviderBehavior> GetAllViewerMagnifierBehaviors() {
            var viewers = new ZoomedTargetBrushProviderBehavior[] {
                _imageViewerMagnifierBehavior,
                _pdfViewerMagnifierBehavior,
            };

            return viewers;
        }

        private void TurnMagnifierOnImpl() {
            GetAllMagnifiebleViewers().FirstOrDefault(v => v.Visible).Focus();
            SetIsMagnifierBehaviorActive(true);
        }

        private void TurnMagnifierOffImpl() {
            SetIsMagnifierBehaviorActive(false);
        }

        /// <summary>
        /// Switches both viewers' magnifiers together, skipping any that don't exist yet.
        /// </summary>
        private void SetIsMagnifierBehaviorActive(bool isActive) {
            var magnifierBehaviors = GetAllViewerMagnifierBehaviors().Where(b => b != null);

            foreach (var magnifierBehavior in magnifierBehaviors) {
                magnifierBehavior.IsActive = isActive;
            }
        }

        /// <summary>
        /// After a new document loads, the button's checked state is applied to the magnifiers
        /// again, so an open magnifier works on the new content.
        /// </summary>
        private void ResetMagnifier() {
            if (IsMagnifierOn) {
                TurnMagnifierOnImpl();
            }
            else {
                TurnMagnifierOffImpl();
            }
        }

        /// <summary>
        /// Each paging button acts on the visible viewer: images change frame index, and PDFs
        /// scroll a page into view. UpdateToolStripControls enables first and previous only after
        /// page 1, and next and last only before the last page, which keeps the new index in range.
        /// </summary>
        private void buttonGotoFirst_Click(object sender, EventArgs e) {
            if (_imageViewer.IsVisible) {
                _imageViewer.CurrentFrameIndex = 0;
            }
            else if (_pdfViewer.IsVisible) {
                _pdfViewer.BringItemIntoView(0);
            }
        }

        private void buttonGotoPrev_Click(object sender, EventArgs e) {
            if (_imageViewer.IsVisible) {
                _imageViewer.CurrentFrameIndex--;
            }
            else if (_pdfViewer.IsVisible) {
                _pdfViewer.BringItemIntoView(_pdfViewer.ActualCurrentPageIndex - 1);
            }
        }

        private void buttonGotoNext_Click(object sender, EventArgs e) {
            if (_imageViewer.IsVisible) {
                _imageViewer.CurrentFrameIndex++;
            }
            else if (_pdfViewer.IsVisible) {
                _pdfViewer.BringItemIntoView(_pdfViewer.ActualCurrentPageIndex + 1);
            }
        }

        private void buttonGotoLast_Click(object sender, EventArgs e) {
            if (_imageViewer.IsVisible) {
                _imageViewer.CurrentFrameIndex = _imageViewer.Frames.Count - 1;
            }
            else if (_pdfViewer.IsVisible) {
                _pdfViewer.BringItemIntoView(_pdfViewer.Document.PagesCount - 1);
            }
        }

        private void buttonEdit_Click(object sender, EventArgs e) {
            _presenter.OpenMedia();
        }

        /// <summary>
        /// A visible PDF has its pages turned in the viewer. Otherwise RotateImage writes the turn
        /// to disk.
        /// </summary>
        private void buttonRotateRight_Click(object sender, EventArgs e) {
            if (_pdfViewer.IsVisible) {
                _pdfViewer.PagesRotateRight();
            }
            else {
                RotateImage(90.0f);
            }
        }

        private void buttonRotateLeft_Click(object sender, EventArgs e) {
            if (_pdfViewer.IsVisible) {
                _pdfViewer.PagesRotateLeft();
            }
            else {
                // A left turn is done as a 270° turn, so the angle stays positive.
                RotateImage(270.0f);
            }
        }

        private void buttonMagnify_CheckedChanged(object sender, EventArgs e) {
            if (_buttonMagnify.Checked) {
                TurnMagnifierOnImpl();
            }
            else {
                TurnMagnifierOffImpl();
            }
        }

        #region Zoom Options

        /// <summary>
        /// Applies _zoom to whichever viewer is visible; if neither is, nothing changes. Fit modes
        /// map to the viewers' own fit modes, and a custom factor goes to ZoomTo or to the PDF
        /// viewer's custom mode.
        /// </summary>
        private void ApplyZoom() {
            switch (_zoom.Mode) {
                case DocZoomType.ModeType.Fit:
                    if (_imageViewer.IsVisible) {
                        _imageViewer.ScaleToFit();
                    }
                    else if (_pdfViewer.IsVisible) {
                        _pdfViewer.ZoomMode = PageViewerZoomMode.Fit;
                    }

                    break;
                case DocZoomType.ModeType.FitWidth:
                    if (_imageViewer.IsVisible) {
                        _imageViewer.ScaleToFitWidth();
                    }
                    else if (_pdfViewer.IsVisible) {
                        _pdfViewer.ZoomMode = PageViewerZoomMode.FitWidth;
                    }

                    break;
                case DocZoomType.ModeType.FitHeight:
                    if (_imageViewer.IsVisible) {
                        _imageViewer.ScaleToFitHeight();
                    }
                    else if (_pdfViewer.IsVisible) {
                        _pdfViewer.ZoomMode = PageViewerZoomMode.FitHeight;
                    }

                    break;
                case DocZoomType.ModeType.CustomZoomFactor:
                    if (_imageViewer.IsVisible) {
                        _imageViewer.ZoomTo(_zoom.CustomZoomFactor);
                    }
                    else if (_pdfViewer.IsVisible) {
                        SetPdfViewerCustomZoom(_zoom.CustomZoomFactor);
                    }
                    break;
            }
        }

        private void buttonFitToScreen_Click(object sender, EventArgs e) {
            _zoom = DocZoomType.Fit;
            ApplyZoom();
            SetComboBoxZoomStringOnly(_zoom);
        }

        /// <summary>
        /// A factor of 1.0 is shown as "100%".
        /// </summary>
        private void buttonShowActualSize_Click(object sender, EventArgs e) {
            _zoom = new DocZoomType(1.0);
            ApplyZoom();
            SetComboBoxZoomStringOnly(_zoom);
        }

        /// <summary>
        /// Applies a preset picked from the list and stores its text in the presenter's MediaSize,
        /// which DisplayImage reads for the next media. It does nothing while
        /// SetComboBoxZoomStringOnly is writing to the box.
        /// </summary>
        private void comboBoxZoom_SelectedIndexChanged(object sender, EventArgs e) {
            if (_comboBoxZoom.SelectedItem == null || _ignoreComboBoxZoomTextChangedHandler) {
                return;
            }

            var zoom = TryStringToZoom(_comboBoxZoom.SelectedItem.ToString());
            if (zoom == null) {
                return;
            }

            _zoom = zoom.Value;
            ApplyZoom();
            SetComboBoxZoomStringOnly(_zoom);

            if (_presenter != null) {
                _presenter.MediaSize = _comboBoxZoom.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Enter moves focus to the panel, which makes the combo box raise Leave and restore the
        /// last valid text. The key is marked handled.
        /// </summary>
        private void _comboBoxZoom_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == '\r') {
                _panelMediaViewer.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Typed text is tried on every change. Only text that parses and is in range becomes the
        /// revert value.
        /// </summary>
        private void comboBoxZoom_TextChanged(object sender, EventArgs e) {
            if (_ignoreComboBoxZoomTextChangedHandler) {
                return;
            }

            if (ApplyComboBoxZoom()) {
                _comboBoxValidTextForRevert = _comboBoxZoom.Text;
            }
        }

        /// <summary>
        /// Records the text on entry, so Leave can restore it if nothing typed since then applied.
        /// </summary>
        private void comboBoxZoom_Enter(object sender, EventArgs e) {
            _comboBoxValidTextForRevert = _comboBoxZoom.Text;
        }

        private void comboBoxZoom_Leave(object sender, EventArgs e) {
            if (_comboBoxValidTextForRevert != null) {
                _comboBoxZoom.Text = _comboBoxValidTextForRevert;
            }
        }

        /// <summary>
        /// Out-of-range factors replace the text with the limit and report failure: "2000" becomes
        /// "1000" and "2" becomes "5". That assignment raises TextChanged again, which then applies
        /// the limit.
        /// </summary>
        private bool ApplyComboBoxZoom() {
            var zoom = TryStringToZoom(_comboBoxZoom.Text);
            if (zoom == null) {
                return false;
            }

            if (zoom != null) {
                if (zoom.Value.Mode == DocZoomType.ModeType.CustomZoomFactor) {
                    var zoomFactor = zoom.Value.CustomZoomFactor;
                    if (zoomFactor > maxZoom) {
                        _comboBoxZoom.Text = (maxZoom * 100.0).ToString();
                        return false;
                    }

                    if (zoomFactor < minZoom) {
                        _comboBoxZoom.Text = (minZoom * 100.0).ToString();
                        return false;
                    }
                }
            }

            _zoom = zoom.Value;
            ApplyZoom();
            SetComboBoxZoomStringOnly(_zoom);

            // The typed text goes into the presenter's MediaSize, so DisplayImage reapplies it to
            // the next media.
            _presenter.MediaSize = _comboBoxZoom.Text;

            return true;
        }

        /// <summary>
        /// Matches the three fit labels case-insensitively. Otherwise the text is parsed in the
        /// current culture as a number with any trailing % signs removed, rounded to one decimal
        /// and divided by 100: "150%" gives 1.5, and "33.33" gives 0.333. Non-numeric text returns
        /// null. So do zero and negative values, because DocZoomType throws
        /// ArgumentOutOfRangeException, which is an ArgumentException.
        /// </summary>
        private static DocZoomType? TryStringToZoom(string str) {
            if (str.Equals(GlobalStrings.ImageZoomFitImage, StringComparison.OrdinalIgnoreCase)) {
                return DocZoomType.Fit;
            }

            if (str.Equals(GlobalStrings.ImageZoomFitWidth, StringComparison.OrdinalIgnoreCase)) {
                return DocZoomType.FitWidth;
            }

            if (str.Equals(GlobalStrings.ImageZoomFitHeight, StringComparison.OrdinalIgnoreCase)) {
                return DocZoomType.FitHeight;
            }

            str = str.TrimEnd(kZoomUnitsSymbol);
            if (!double.TryParse(str, out double zoom)) {
                return null;
            }

            zoom = Math.Round(zoom, 1);
            try {
                return new DocZoomType(zoom / 100.0);
            }
            catch (ArgumentException) {
                return null;
            }
        }

        /// <summary>
        /// Custom factors print as whole percentages with the current culture's digit grouping:
        /// 0.333 gives "33%", and 10 gives "1,000%" in English cultures.
        /// </summary>
        private static string ZoomToString(DocZoomType zoom) {
            switch (zoom.Mode) {
                case DocZoomType.ModeType.Fit:
                    return GlobalStrings.ImageZoomFitImage;
                case DocZoomType.ModeType.FitWidth:
                    return GlobalStrings.ImageZoomFitWidth;
                case DocZoomType.ModeType.FitHeight:
                    return GlobalStrings.ImageZoomFitHeight;
                case DocZoomType.ModeType.CustomZoomFactor:
                    return string.Format("{0:N0}{1}", zoom.CustomZoomFactor * 100.0, kZoomUnitsSymbol);
                default:
                    throw new ArgumentException("Invalid zoom mode!", "zoom");
            }
        }
        #endregion

        private void captionPanelArtifactDetails_SizeChanged(object sender, EventArgs e) {
            UpdateToolStripWidth();
        }

        /// <summary>
        /// Pages shown by the player hide the paging controls.
        /// </summary>
        private void _alphaMediaPlayer_PageDisplayed(object sender, EventArgs e) {
            UpdatePageControls(false);
        }

        private void ImageViewer_CurrentFrameChanged(object sender, System.Windows.RoutedEventArgs e) {
            OnDisplayRectangleChanged();
        }

        private void PdfViewer_ActualCurrentPageIndexChanged(object sender, System.Windows.RoutedEventArgs e) {
            OnDisplayRectangleChanged();
        }

        /// <summary>
        /// Runs on image frame and PDF page changes. A visible image viewer without frames marks
        /// the content text-like, which disables zoom and rotate. Otherwise paging is shown when
        /// there is more than one frame or page. For PDFs the caption width is not recalculated,
        /// because the second argument is false. Update repaints invalidated areas at once.
        /// </summary>
        private void OnDisplayRectangleChanged() {
            int framesCount = 0;
            bool hasOrientationControl = true;
            bool hasValidContent = true;

            if (_imageViewer.IsVisible) {
                if (_imageViewer.Frames == null) {
                    _isTextDocType = true;
                }
                else {
                    framesCount = _imageViewer.Frames.Count;
                }
            }
            else if (_pdfViewer.IsVisible && _pdfViewer.Document != null) {
                framesCount = _pdfViewer.Document.PagesCount;
                hasOrientationControl = false;
            }
            else {
                hasValidContent = false;
            }

            if (hasValidContent) {
                UpdatePageControls(framesCount > 1, hasOrientationControl);
            }

            this.Update();
        }

        private void SetPdfViewerCustomZoom(double value) {
            _pdfViewer.CustomZoomFactor = value;
            _pdfViewer.ZoomMode = PageViewerZoomMode.Custom;
        }

        /// <summary>
        /// In custom mode the combo box shows the factor the PDF viewer actually applied. Fit modes
        /// leave the label unchanged.
        /// </summary>
        private void PdfViewer_ActualZoomFactorChanged(object sender, System.Windows.RoutedEventArgs e) {
            if (_pdfViewer.ZoomMode == PageViewerZoomMode.Custom) {
                SetComboBoxZoomStringOnly(new DocZoomType(_pdfViewer.ActualZoomFactor));
            }
        }

        /// <summary>
        /// Shows or hides all paging items together, then refreshes their enabled state and, if
        /// asked, the caption width.
        /// </summary>
        private void UpdatePageControls(bool showPaging, bool updateToolStripWidth = true) {
            _buttonGotoLast.Visible = _sepPdfEdit.Visible = _buttonGotoNext.Visible = _labelPageNo.Visible = _buttonGotoPrev.Visible = _buttonGotoFirst.Visible = showPaging;
            UpdateToolStripControls();

            if (updateToolStripWidth) {
                UpdateToolStripWidth();
            }
        }

        /// <summary>
        /// Escape turns an active magnifier off and is consumed. Other keys take the normal path.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            if (keyData == Keys.Escape && IsMagnifierOn) {
                TurnMagnifierOff();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Unchecking the button raises CheckedChanged, which deactivates the magnifiers, so the
        /// button and the magnifiers stay in step.
        /// </summary>
        public void TurnMagnifierOff() {
            if (!IsMagnifierOn) {
                return;
            }

            _buttonMagnify.Checked = false;
        }

        /// <summary>
        /// Opens dialog in IDM and sets new image for selected file.
        /// </summary>
        private async void buttonReplaceTapImage_Click(object sender, EventArgs e) {
            // Sets work-item state keys inside a VolatileState scope so the find-media command
            // runs in pick-image mode. For Tap media, the first picked image is encoded with the
            // encoder chosen for the Tap's current background file. It is then saved to a temp
            // path and installed through a command on a pool thread, with a progress dialog
            // meanwhile. Errors appear in a message box.
            var activeWorkItem = ((WorkItemActivationService)_presenter.WorkItem.Services.Get<IWorkItemActivationService>()).ActiveWorkItem;
            using (var state = new VolatileState(activeWorkItem.State)) {
                activeWorkItem.State["SelectedMedia"] = null;
                activeWorkItem.State["MediaSupressWarnings"] = true;
                activeWorkItem.State["FindMediaDialogAddMediaEnabled"] = true;
                activeWorkItem.State["FindMediaDialogPickImageMode"] = true;
                activeWorkItem.State["FindMediaDialogHideTapFiles"] = true;
                activeWorkItem.State["MediaImagesOnly"] = true;
                activeWorkItem.RootWorkItem.State["MediaViewByObject"] = null;
                activeWorkItem.Commands["MediaNewMedia"].Status = CommandStatus.Enabled;

                activeWorkItem.Commands["MediaFindMedia"].Execute();

                // IDM case.
                if (ImageUtils.IsTap(_presenter.Media.Filename)) {
                    var selectedImageUrl = (activeWorkItem.State["FindMediaDialogPickedImages"] as IList<string>)?.FirstOrDefault();

                    if (selectedImageUrl != null && ImageUtils.IsImage(selectedImageUrl)) {
                        var progressDialog = new IndeterminateProgressDialog {Text = GlobalStrings.AlbumWALK_UpdatingFile};
                        var mainForm = FTMApplicationContext.Instance.MainForm;
                        new System.Windows.Interop.WindowInteropHelper(progressDialog).Owner = mainForm != null ? mainForm.Handle : IntPtr.Zero;

                        await Task.Run(() => {
                            // The dialog is shown and closed through InvokeAsync on its own
                            // dispatcher, so the pool thread queues these calls without waiting.
                            // ApplyMediaChanges called from this thread reaches the UI through
                            // BeginInvoke.
                            progressDialog.Dispatcher.InvokeAsync(progressDialog.ShowDialog);
                            try {
                                var encoder = FTM.Shared.Controls.ImageProcessing.ImageUtils.GetBitmapEncoder(AlbumWalkTapFilePool[_presenter.Media].ImageFilePath);
                                string newBg = string.Format("{0}.{1}", _presenter.Media.Backuper.GetTempFilePath(), encoder);

                                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(selectedImageUrl), System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache, System.Windows.Media.Imaging.BitmapCacheOption.None));
                                using (var stream = new FileStream(newBg, FileMode.Create, FileAccess.Write))
                                    encoder.Save(stream);
                                var bgReplaceCommand = new CommandReplaceTapBackgroundMedia(AlbumWalkTapFilePool, _presenter.Media, newBg);
                                using (var command = MediaCommandCreator.Create<CommandReplaceTapMediaBackground>(_presenter.Media)) {
                                    bgReplaceCommand.Execute();
                                    (command as CommandBoundary)?.Add(bgReplaceCommand);
                                    ApplyMediaChanges(_presenter.Media);
                                }
                            }
                            catch (Exception ex) { System.Windows.MessageBox.Show(ex.Message); }
                            finally {
                                progressDialog.Dispatcher.InvokeAsync(progressDialog.Close);
                            }
                        });
                    }
                }
            }
        }

        private void buttonDarkroom_Click(object sender, EventArgs e) {
            DisplayDarkroom();
        }

        /// <summary>
        /// Selecting any media saves and closes an open darkroom first.
        /// </summary>
        public void MediaSelected(IMedia media) {
            DarkroomPanelReset(true);
        }

        private void _menuItemFixFlaw_Click(object sender, EventArgs e) {
            DisplayDarkroom(DarkRoomTool.FadedPhotoFlaw);
        }

        private void _menuItemCrop_Click(object sender, EventArgs e) {
            DisplayDarkroom(DarkRoomTool.Crop);
        }

        private void _menuItemFadedPhotoRepairTool_Click(object sender, EventArgs e) {
            DisplayDarkroom(DarkRoomTool.FadedPhotoRepair);
        }
        #region darkroom related code

        /// <summary>
        /// Declared async void, so callers return at once; the panel hides and DarkRoomClosed is
        /// raised after msecDelay milliseconds. Exceptions after the delay are swallowed. The
        /// flaw-fix toolbar is hidden immediately, and when the built-in host is already hidden
        /// nothing more happens.
        /// </summary>
        async void CloseDarkRoomWithDelay(bool mediaChanged, int msecDelay) {
            _darkroomPanelControl?.HideFlawFixToolbar();
            if (_elementHost != null && !_elementHost.Visible)
                return;

            await Task.Delay(msecDelay);
            try {
                HideDarkroomControl();
                DarkRoomClosed(mediaChanged);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// With forceSavingChanges the darkroom saves before closing. Work-item deactivation and
        /// media selection pass true; a visibility change passes false.
        /// </summary>
        public void DarkroomPanelReset(bool forceSavingChanges) {
            if (_darkRoom != null) {
                if (forceSavingChanges) {
                    _darkRoom.Save();
                }
                _darkRoom.Close();
            }
            HideDarkroomControl();
        }

        /// <summary>
        /// Raises DarkRoomOpening, then shows the panel in the built-in host, or hands it to
        /// DarkRoomPanelContainer when that host is null. The child is assigned only when the host
        /// is hidden or empty, so an open panel isn't attached again.
        /// </summary>
        void ShowDarkroomControl() {
            DarkRoomOpening();

            _darkroomPanelControl.ResetPreviewMode();
            if (_elementHost != null) {
                if (!_elementHost.Visible || _elementHost.Child == null) {
                    _elementHost.Child = _darkroomPanelControl;
                    _elementHost.Visible = true;
                }
            }
            else if (DarkRoomPanelContainer != null) {
                DarkRoomPanelContainer.ShowElementHost(_darkroomPanelControl);
            }
        }

        /// <summary>
        /// The panel is detached from the host when hidden, so ShowDarkroomControl can attach it
        /// again.
        /// </summary>
        void HideDarkroomControl() {
            if (_elementHost != null) {
                if (_elementHost.Visible) {
                    _darkroomPanelControl.HideFlawFixToolbar();
                    _elementHost.Visible = false;
                    _elementHost.Child = null;
                }
            }
            else if (DarkRoomPanelContainer != null) {
                DarkRoomPanelContainer.HideElementHost();
            }
        }

        public IMediaViewerHost DarkRoomPanelContainer {
            get => _darkRoomPanelContainer;
            set => _darkRoomPanelContainer = value;
        }

        public void SetParentWindow(Form form) {
            ParentWindow = new ParentFormProxy(form);
        }

        #endregion

        [ServiceDependency]
        public IAlbumWalkTapFilePool AlbumWalkTapFilePool { get; set; }

        /// <summary>
        /// Delay in milliseconds before the panel is hidden after applying, cancelling or
        /// reverting.
        /// </summary>
        private const int DarkRoomFadeDelayMsec = 450;
        /// <summary>
        /// The darkroom calls this with the edited bitmap. It starts the delayed close, then saves
        /// the bitmap to a temp file and builds a plain replace command or a Tap background replace
        /// command. A host container may decline, which deletes the temp file, or take ownership of
        /// the command, which ends the work here. Otherwise the command runs inside an edit command
        /// and the view refreshes. Errors appear in a message box.
        /// </summary>
        void IDarkRoomParent.ApplyChanges(IMedia media, System.Windows.Media.Imaging.BitmapSource newBitmap) {
            try {

                CloseDarkRoomWithDelay(true, DarkRoomFadeDelayMsec);

                if (media == null)
                    return;

                if (!CanRewriteImages()) {
                    return;
                }

                string tempFilePath = media.Backuper.GetTempFilePath();

                newBitmap.Save(tempFilePath);
                FTMCommand editMediaCommand;
                if (!ImageUtils.IsTap(_presenter.Media.Filename)) {
                    editMediaCommand = new CommandReplaceMedia(tempFilePath, media);
                }
                else {
                    editMediaCommand = new CommandReplaceTapBackgroundMedia(AlbumWalkTapFilePool, _presenter.Media, tempFilePath);
                }

                if (DarkRoomPanelContainer != null) {
                    switch (DarkRoomPanelContainer.ApproveChanges(media, editMediaCommand)) {
                        case MediaViewerHostResponse.Decline:
                            FileUtils.Delete(tempFilePath);
                            return;
                        case MediaViewerHostResponse.TakeOwnership:
                            return;
                    }
                }

                using (var command = (ImageUtils.IsTap(_presenter.Media.Filename) ? MediaCommandCreator.Create<CommandEditTapMediaBackground>(_presenter.Media) : MediaCommandCreator.Create<CommandEditMedia>(new List<IMedia> { _presenter.Media }))) {
                    editMediaCommand.Execute();
                    (command as CommandBoundary)?.Add(editMediaCommand);

                    ApplyMediaChanges(media);
                }
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        void IDarkRoomParent.Cancel() {
            CloseDarkRoomWithDelay(false, DarkRoomFadeDelayMsec);
        }

        void IDarkRoomParent.ShowHelp() {
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "/z_CS_Help/Darkroom.htm");
        }

        /// <summary>
        /// Restores the file as it was before editing. Tap media restore the background from the
        /// pool's backup, other media from their Backuper. Nothing happens without media, without
        /// write permission, without a backup, or without the container's approval. Exceptions are
        /// swallowed.
        /// </summary>
        void IDarkRoomParent.RevertToOriginal(IMedia media) {
            try {
                CloseDarkRoomWithDelay(true, DarkRoomFadeDelayMsec);

                if (media == null)
                    return;

                if (!CanRewriteImages()) {
                    return;
                }

                if (ImageUtils.IsTap(_presenter.Media.Filename)) {
                    RevertTapToOriginal(media);
                } else {
                    RevertMediaToOriginal(media);
                }
            }
            catch (Exception) { }
        }

        private void RevertMediaToOriginal(IMedia media) {
            if (!media.Backuper.IsBackupExists()) {
                return;
            }

            var editMedia = new CommandRevertMedia(media);
            if (DarkRoomPanelContainer != null) {
                if (DarkRoomPanelContainer.ApproveChanges(media, editMedia) != MediaViewerHostResponse.Approve) {
                    return;
                }
            }

            // Here the revert runs and the view refreshes before the command is added to the
            // boundary.
            using (var command = MediaCommandCreator.Create<CommandEditMedia>(new[] { _presenter.Media })) {
                editMedia.Execute();
                ApplyMediaChanges(media);
                (command as CommandBoundary)?.Add(editMedia);
            }
        }

        private void RevertTapToOriginal(IMedia media) {
            if (!((IAlbumWalkTapFileBackup)AlbumWalkTapFilePool[_presenter.Media]).HasBackup) {
                return;
            }

            var editTap = new CommandRevertTapBackgroundMedia(AlbumWalkTapFilePool, _presenter.Media);
            if (DarkRoomPanelContainer != null) {
                if (DarkRoomPanelContainer.ApproveChanges(media, editTap) != MediaViewerHostResponse.Approve) {
                    return;
                }
            }

            using (var command =  MediaCommandCreator.Create<CommandRestoreTapMediaBackground>(_presenter.Media)) {
                editTap.Execute();
                ApplyMediaChanges(media);
                (command as CommandBoundary)?.Add(editTap);
            }
        }

        /// <summary>
        /// Reloads the cache entry and thumbnail. If the media is the same object the presenter
        /// shows, it notifies the presenter and redisplays; off the UI thread the redisplay is
        /// posted with BeginInvoke.
        /// </summary>
        private void ApplyMediaChanges(IMedia media) {
            if (media == null)
                return;

            MediaCache.LoadImage(media);
            FTM.Shared.Controls.ImageProcessing.ImageUtils.RefreshThumbnail(media);

            if (_presenter != null && _presenter.Media == media) {
                _presenter.MediaObjectContentChanged();
                if (_presenter.View != null) {
                    if (this.InvokeRequired) {
                        this.BeginInvoke(new Action(delegate() { _presenter.View.DisplayMediaObject(media); }));
                    }
                    else {
                        _presenter.View.DisplayMediaObject(media);
                    }
                }
            }
        }

        /// <summary>
        /// Any exception while checking the backup counts as no backup.
        /// </summary>
        bool IDarkRoomParent.HasOriginalBitmap(IMedia media) {
            if (media == null)
                return false;

            try {
                return media.Backuper.IsBackupExists();
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// OnLoad reads the whole backup into memory, and IgnoreImageCache bypasses WPF's URI
        /// cache, so a backup rewritten at the same path is read fresh.
        /// </summary>
        System.Windows.Media.Imaging.BitmapSource IDarkRoomParent.GetOriginalBitmap(IMedia media) {
            if (media == null)
                return null;

            try {
                if (!media.Backuper.IsBackupExists()) {
                    return null;
                }
                var originalUri = new Uri(media.Backuper.GetBackupPath(), UriKind.Absolute);
                return System.Windows.Media.Imaging.BitmapFrame.Create(originalUri, System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Builds the controls. The darkroom host _elementHost is added to this control beside the
        /// media panel, not inside it, and fills it with a 720x50 minimum. Each paint copies the
        /// panel's back colour onto that host. Every toolstrip item listed here is right-aligned,
        /// so they lay out from the right edge in list order. The volume panel starts hidden, and
        /// ShowViewer shows it only for the player.
        /// </summary>
        private void InitializeComponent() {
            this.DoubleBuffered = true;
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MediaViewer));
            this._toolTip = new ToolTip(this.components);
            this.miniToolStrip = new ToolStrip();
            this._panelMediaViewer = new CaptionPanel();
            this._elementHost = new ElementHost();
            this._statusStrip = new StatusStrip();
            this._lblImageSize = new ToolStripStatusLabel();
            this._lblFileSize = new ToolStripStatusLabel();
            this._toolStrip = new ToolStrip();
            this._toolStripSeparator2 = new ToolStripSeparator();
            this._comboBoxZoom = new ToolStripComboBox();
            this._buttonShowActualSize = new ToolStripButton();
            this._buttonFitToScreen = new ToolStripButton();
            this._buttonMagnify = new ToolStripButton();
            this._sepRotateZoom = new ToolStripSeparator();
            this._buttonRotateLeft = new ToolStripButton();
            this._buttonRotateRight = new ToolStripButton();
            this._volumePanel = new VolumePanelWpf();
            this._sepEditRotate = new ToolStripSeparator();
            this._buttonEdit = new ToolStripButton();
            this._sepPdfEdit = new ToolStripSeparator();
            this._buttonGotoLast = new ToolStripButton();
            this._buttonGotoNext = new ToolStripButton();
            this._labelPageNo = new ToolStripLabel();
            this._buttonGotoPrev = new ToolStripButton();
            this._buttonGotoFirst = new ToolStripButton();
            this._toolStripSeparator1 = new ToolStripSeparator();
            this._toolStripSeparator3 = new ToolStripSeparator();
            this._pdfViewerElementHost = new ElementHost();
            this._imageViewerElementHost = new ElementHost();
            this._buttonReplaceTapImage = new ToolStripButton();
            this._alphaMediaPlayer = new AlphaMediaPlayerWpf();
            this._menuItemFadedPhotoRepairTool = new ToolStripMenuItem();
            this._menuItemFadedPhotoRepairTool.Click += new EventHandler(this._menuItemFadedPhotoRepairTool_Click);
            resources.ApplyResources(this._menuItemFadedPhotoRepairTool, "_menuItemFadedPhotoRepairTool");
            this._menuItemCrop = new ToolStripMenuItem { Visible = false };
            this._menuItemCrop.Click += new EventHandler(this._menuItemCrop_Click);
            resources.ApplyResources(this._menuItemCrop, "_menuItemCrop");
            this._menuItemFixFlaw = new ToolStripMenuItem();
            this._menuItemFixFlaw.Click += new EventHandler(this._menuItemFixFlaw_Click);
            resources.ApplyResources(this._menuItemFixFlaw, "_menuItemFixFlaw");
            this._toolStripButtonDarkRoom = new DarkRoomToolStripSplitButton(resources.GetString("PhotoDarkroom"), new ToolStripItem[] {
                this._menuItemFadedPhotoRepairTool,
                this._menuItemCrop,
                this._menuItemFixFlaw});
            this._toolStripButtonDarkRoom.DropDownOpened += new EventHandler(this.DarkRoomButton_DropDownOpened);
            this._toolStripButtonDarkRoom.DropDownClosed += new EventHandler(this.DarkRoomButton_DropDownClosed);
            this._panelMediaViewer.SuspendLayout();
            this._statusStrip.SuspendLayout();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // miniToolStrip
            // 
            this.miniToolStrip.CanOverflow = false;
            resources.ApplyResources(this.miniToolStrip, "miniToolStrip");
            this.miniToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.miniToolStrip.Name = "miniToolStrip";
            // 
            // _panelMediaViewer
            // 
            this._panelMediaViewer.BackColor = Color.FromArgb(242, 245, 249);
            this._panelMediaViewer.BorderColor = Color.FromArgb(158, 178, 201);
            this._panelMediaViewer.BorderRoundedBottom = false;
            this._panelMediaViewer.BorderRoundedTop = true;
            this._panelMediaViewer.BorderStyle = BorderStyle.FixedSingle;
            this._panelMediaViewer.CaptionFont = null;
            this._panelMediaViewer.CaptionForeColor = Color.FromArgb(32, 64, 96);
            this._panelMediaViewer.CaptionGradientBegin = Color.FromArgb(158, 178, 201);
            this._panelMediaViewer.CaptionGradientEnd = Color.FromArgb(96, 116, 160);
            this._panelMediaViewer.CaptionGradientPaint = false;
            this._panelMediaViewer.CaptionHeight = 27;
            resources.ApplyResources(this._panelMediaViewer, "_panelMediaViewer");
            this._panelMediaViewer.CaptionTextWidth = -1;
            this._panelMediaViewer.CaptionVisible = true;
            this.Controls.Add(this._elementHost);
            this._panelMediaViewer.Controls.Add(this._statusStrip);
            this._panelMediaViewer.Controls.Add(this._toolStrip);
            this._panelMediaViewer.Controls.Add(this._pdfViewerElementHost);
            this._panelMediaViewer.Controls.Add(this._imageViewerElementHost);
            this._panelMediaViewer.Controls.Add(this._alphaMediaPlayer);
            this._panelMediaViewer.FixResize = false;
            this._panelMediaViewer.Name = "_panelMediaViewer";
            this._panelMediaViewer.PanelGradientPaint = false;
            this._panelMediaViewer.SizeChanged += new EventHandler(this.captionPanelArtifactDetails_SizeChanged);
            this._panelMediaViewer.Padding = new Padding(1, 28, 1, 23);
            // 
            // _elementHost
            // 
            resources.ApplyResources(this._elementHost, "_elementHost");
            this._elementHost.BackColorTransparent = false;
            this._elementHost.Name = "_elementHost";
            this._elementHost.Child = null;
            this._elementHost.MinimumSize = new System.Drawing.Size(720, 50);
            this._elementHost.Dock = DockStyle.Fill;
            this.Paint += (sender, e) => {
                _elementHost.BackColor = _panelMediaViewer.BackColor;
            };
            // 
            // _statusStrip
            // 
            resources.ApplyResources(this._statusStrip, "_statusStrip");
            this._statusStrip.Items.AddRange(new ToolStripItem[] {
                this._lblImageSize,
                this._lblFileSize});
            this._statusStrip.Name = "_statusStrip";
            this._statusStrip.SizingGrip = false;
            // 
            // _lblImageSize
            // 
            this._lblImageSize.AutoToolTip = true;
            this._lblImageSize.BorderStyle = Border3DStyle.SunkenOuter;
            this._lblImageSize.Margin = new Padding(3, 3, 0, 2);
            this._lblImageSize.Name = "_lblImageSize";
            resources.ApplyResources(this._lblImageSize, "_lblImageSize");
            this._lblImageSize.Spring = true;
            // 
            // _lblFileSize
            // 
            this._lblFileSize.AutoToolTip = true;
            this._lblFileSize.BorderStyle = Border3DStyle.SunkenOuter;
            this._lblFileSize.Name = "_lblFileSize";
            resources.ApplyResources(this._lblFileSize, "_lblFileSize");
            // 
            // _toolStrip
            // 
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new ToolStripItem[] {
                this._toolStripSeparator2,
                this._comboBoxZoom,
                this._buttonShowActualSize,
                this._buttonFitToScreen,
                this._buttonMagnify,
                this._sepRotateZoom,
                this._buttonRotateLeft,
                this._buttonRotateRight,
                this._toolStripSeparator3,
                this._volumePanel,
                this._sepEditRotate,
                this._buttonEdit,
                this._sepPdfEdit,
                this._buttonGotoLast,
                this._buttonGotoNext,
                this._labelPageNo,
                this._buttonGotoPrev,
                this._buttonGotoFirst,
                this._toolStripSeparator1,
                this._buttonReplaceTapImage,
                this._toolStripButtonDarkRoom});
            this._toolStrip.Name = "_toolStrip";
            // 
            // _toolStripSeparator2
            // 
            this._toolStripSeparator2.Alignment = ToolStripItemAlignment.Right;
            this._toolStripSeparator2.Name = "_toolStripSeparator2";
            resources.ApplyResources(this._toolStripSeparator2, "_toolStripSeparator2");
            // 
            // _toolStripSeparator3
            // 
            this._toolStripSeparator3.Alignment = ToolStripItemAlignment.Right;
            this._toolStripSeparator3.Name = "_toolStripSeparator3";
            resources.ApplyResources(this._toolStripSeparator3, "_toolStripSeparator3");
            // 
            // _comboBoxZoom
            // 
            this._comboBoxZoom.Alignment = ToolStripItemAlignment.Right;
            this._comboBoxZoom.Name = "_comboBoxZoom";
            resources.ApplyResources(this._comboBoxZoom, "_comboBoxZoom");
            this._comboBoxZoom.SelectedIndexChanged += new EventHandler(this.comboBoxZoom_SelectedIndexChanged);
            this._comboBoxZoom.KeyPress += new KeyPressEventHandler(this._comboBoxZoom_KeyPress);
            this._comboBoxZoom.TextChanged += new EventHandler(this.comboBoxZoom_TextChanged);
            this._comboBoxZoom.Enter += new EventHandler(this.comboBoxZoom_Enter);
            this._comboBoxZoom.Leave += new EventHandler(this.comboBoxZoom_Leave);
            // 
            // _buttonShowActualSize
            // 
            this._buttonShowActualSize.Alignment = ToolStripItemAlignment.Right;
            this._buttonShowActualSize.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonShowActualSize, "_buttonShowActualSize");
            this._buttonShowActualSize.Name = "_buttonShowActualSize";
            this._buttonShowActualSize.Click += new EventHandler(this.buttonShowActualSize_Click);
            // 
            // _buttonFitToScreen
            // 
            this._buttonFitToScreen.Alignment = ToolStripItemAlignment.Right;
            this._buttonFitToScreen.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonFitToScreen, "_buttonFitToScreen");
            this._buttonFitToScreen.Name = "_buttonFitToScreen";
            this._buttonFitToScreen.Click += new EventHandler(this.buttonFitToScreen_Click);
            // 
            // _buttonMagnify
            // 
            this._buttonMagnify.Alignment = ToolStripItemAlignment.Right;
            this._buttonMagnify.CheckOnClick = true;
            this._buttonMagnify.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonMagnify, "_buttonMagnify");
            this._buttonMagnify.Name = "_buttonMagnify";
            this._buttonMagnify.CheckedChanged += new EventHandler(this.buttonMagnify_CheckedChanged);
            // 
            // _sepRotateZoom
            // 
            this._sepRotateZoom.Alignment = ToolStripItemAlignment.Right;
            this._sepRotateZoom.Name = "_sepRotateZoom";
            resources.ApplyResources(this._sepRotateZoom, "_sepRotateZoom");
            // 
            // _buttonRotateLeft
            // 
            this._buttonRotateLeft.Alignment = ToolStripItemAlignment.Right;
            this._buttonRotateLeft.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonRotateLeft, "_buttonRotateLeft");
            this._buttonRotateLeft.Name = "_buttonRotateLeft";
            this._buttonRotateLeft.Click += new EventHandler(this.buttonRotateLeft_Click);
            // 
            // _buttonRotateRight
            // 
            this._buttonRotateRight.Alignment = ToolStripItemAlignment.Right;
            this._buttonRotateRight.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonRotateRight, "_buttonRotateRight");
            this._buttonRotateRight.Name = "_buttonRotateRight";
            this._buttonRotateRight.Click += new EventHandler(this.buttonRotateRight_Click);
            // 
            // _sepEditRotate
            // 
            this._sepEditRotate.Alignment = ToolStripItemAlignment.Right;
            this._sepEditRotate.Name = "_sepEditRotate";
            resources.ApplyResources(this._sepEditRotate, "_sepEditRotate");
            // 
            // _buttonEdit
            // 
            this._buttonEdit.Alignment = ToolStripItemAlignment.Right;
            this._buttonEdit.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonEdit, "_buttonEdit");
            this._buttonEdit.Name = "_buttonEdit";
            this._buttonEdit.Click += new EventHandler(this.buttonEdit_Click);
            // 
            // _sepPdfEdit
            // 
            this._sepPdfEdit.Alignment = ToolStripItemAlignment.Right;
            this._sepPdfEdit.Name = "_sepPdfEdit";
            resources.ApplyResources(this._sepPdfEdit, "_sepPdfEdit");
            // 
            // _buttonGotoLast
            // 
            this._buttonGotoLast.Alignment = ToolStripItemAlignment.Right;
            this._buttonGotoLast.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonGotoLast, "_buttonGotoLast");
            this._buttonGotoLast.Name = "_buttonGotoLast";
            this._buttonGotoLast.Click += new EventHandler(this.buttonGotoLast_Click);
            // 
            // _buttonGotoNext
            // 
            this._buttonGotoNext.Alignment = ToolStripItemAlignment.Right;
            this._buttonGotoNext.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonGotoNext, "_buttonGotoNext");
            this._buttonGotoNext.Name = "_buttonGotoNext";
            this._buttonGotoNext.Click += new EventHandler(this.buttonGotoNext_Click);
            // 
            // _labelPageNo
            // 
            this._labelPageNo.Alignment = ToolStripItemAlignment.Right;
            this._labelPageNo.AutoToolTip = true;
            this._labelPageNo.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this._labelPageNo, "_labelPageNo");
            this._labelPageNo.Name = "_labelPageNo";
            // 
            // _buttonGotoPrev
            // 
            this._buttonGotoPrev.Alignment = ToolStripItemAlignment.Right;
            this._buttonGotoPrev.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonGotoPrev, "_buttonGotoPrev");
            this._buttonGotoPrev.Name = "_buttonGotoPrev";
            this._buttonGotoPrev.Click += new EventHandler(this.buttonGotoPrev_Click);
            // 
            // _buttonGotoFirst
            // 
            this._buttonGotoFirst.Alignment = ToolStripItemAlignment.Right;
            this._buttonGotoFirst.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._buttonGotoFirst, "_buttonGotoFirst");
            this._buttonGotoFirst.Name = "_buttonGotoFirst";
            this._buttonGotoFirst.Click += new EventHandler(this.buttonGotoFirst_Click);
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Alignment = ToolStripItemAlignment.Right;
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            resources.ApplyResources(this._toolStripSeparator1, "_toolStripSeparator1");
            // 
            // _buttonReplaceTapImage
            // 
            this._buttonReplaceTapImage.Alignment = ToolStripItemAlignment.Right;
            this._buttonReplaceTapImage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this._buttonReplaceTapImage.ForeColor = Color.Black;
            this._buttonReplaceTapImage.Image = FTM.Media.Properties.Resources.ReplaceTapImage;
            this._buttonReplaceTapImage.Margin = new Padding(4, 1, 5, 1);
            this._buttonReplaceTapImage.Padding = new Padding(0, 3, 0, 0);
            this._buttonReplaceTapImage.Name = "_buttonReplaceTapImage";
            resources.ApplyResources(this._buttonReplaceTapImage, "_buttonReplaceTapImage");
            this._buttonReplaceTapImage.Click += new EventHandler(this.buttonReplaceTapImage_Click);
            // 
            // _toolStripButtonDarkRoom
            // 
            this._toolStripButtonDarkRoom.Alignment = ToolStripItemAlignment.Right;
            this._toolStripButtonDarkRoom.ForeColor = Color.Black;
            resources.ApplyResources(this._toolStripButtonDarkRoom, "_toolStripButtonDarkRoom");
            this._toolStripButtonDarkRoom.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this._toolStripButtonDarkRoom.Margin = new Padding(2);
            this._toolStripButtonDarkRoom.Name = "_toolStripButtonDarkRoom";
            this._toolStripButtonDarkRoom.ButtonClick += new EventHandler(this.buttonDarkroom_Click);
            // 
            // _volumePanel
            // 
            resources.ApplyResources(this._volumePanel, "_volumePanel");
            this._volumePanel.AutoSize = false;
            this._volumePanel.Name = "_volumePanel";
            this._volumePanel.Alignment = ToolStripItemAlignment.Right;
            this._volumePanel.DisplayStyle = ToolStripItemDisplayStyle.None;
            this._volumePanel.BackColor = Color.Transparent;
            this._volumePanel.Margin = new Padding(3, 0, 0, 0);
            this._volumePanel.Visible = false;
            this._volumePanel.Size = new System.Drawing.Size(120, 23);
            // 
            // _pdfViewerElementHost
            // 
            resources.ApplyResources(this._pdfViewerElementHost, "_pdfViewerElementHost");
            this._pdfViewerElementHost.BackColor = Color.Transparent;
            this._pdfViewerElementHost.Name = "_pdfViewerElementHost";
            this._pdfViewerElementHost.Child = null;
            // 
            // _imageViewerElementHost
            // 
            resources.ApplyResources(this._imageViewerElementHost, "_imageViewerElementHost");
            this._imageViewerElementHost.BackColor = Color.Transparent;
            this._imageViewerElementHost.Name = "_imageViewerElementHost";
            this._imageViewerElementHost.Child = null;
            // 
            // _alphaMediaPlayer
            // 
            resources.ApplyResources(this._alphaMediaPlayer, "_alphaMediaPlayer");
            this._alphaMediaPlayer.BackColor = Color.Transparent;
            this._alphaMediaPlayer.Name = "_alphaMediaPlayer";
            // 
            // MediaViewer
            // 
            this.Controls.Add(this._panelMediaViewer);
            this.Name = "MediaViewer";
            resources.ApplyResources(this, "$this");
            this._panelMediaViewer.ResumeLayout(false);
            this._panelMediaViewer.PerformLayout();
            this._statusStrip.ResumeLayout(false);
            this._statusStrip.PerformLayout();
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Presents a WinForms form as the IParentWindow the darkroom uses. It forwards Shown,
        /// Closed and disposal, the last as Unloaded, and turns form moves into LocationChanged
        /// events carrying the old and new position. The move subscription is dropped on close and
        /// added again on each Shown.
        /// </summary>
        private class ParentFormProxy : IParentWindow
        {
            private Form _windowForm;
            private double _prevLeft;
            private double _prevTop;

            public ParentFormProxy(Form windowForm) {
                _windowForm = windowForm;
                // The starting position is recorded so the first move has a previous location.
                _prevLeft = Left;
                _prevTop = Top;
                SubscribeToEvent(_windowForm);
                _windowForm.Shown += WindowForm_Shown;
                _windowForm.FormClosed += WindowForm_FormClosed;
                _windowForm.Disposed += WindowForm_Disposed;
            }

            public event EventHandler Shown;
            public event EventHandler Closed;
            public event EventHandler<LocationChangedEventArgs> LocationChanged;
            public event EventHandler Unloaded;

            public IntPtr Handle => _windowForm.Handle;

            public double Left => _windowForm.Left;

            public double Top => _windowForm.Top;

            public RestorePhotoLibrary.ViewModel.WindowState WindowState {
                get {
                    switch (_windowForm.WindowState) {
                        case FormWindowState.Normal:
                            return RestorePhotoLibrary.ViewModel.WindowState.Normal;
                        case FormWindowState.Minimized:
                            return RestorePhotoLibrary.ViewModel.WindowState.Minimized;
                        case FormWindowState.Maximized:
                            return RestorePhotoLibrary.ViewModel.WindowState.Maximized;
                        default:
                            // Any form state other than the three mapped ones throws.
                            throw new Exception("Unknown window state!");
                    }
                }
            }

            /// <summary>
            /// Unhooks the Shown, FormClosed and Disposed handlers, then raises Unloaded.
            /// </summary>
            private void WindowForm_Disposed(object sender, EventArgs e) {
                _windowForm.Disposed -= WindowForm_Disposed;
                _windowForm.FormClosed -= WindowForm_FormClosed;
                _windowForm.Shown -= WindowForm_Shown;
                Unloaded?.Invoke(this, EventArgs.Empty);
            }

            private void WindowForm_Shown(object sender, EventArgs e) {
                var form = (Form)sender;
                SubscribeToEvent(form);
                Shown?.Invoke(this, EventArgs.Empty);
            }

            private void WindowForm_FormClosed(object sender, FormClosedEventArgs e) {
                var form = (Form)sender;
                UnsubscribeToEvent(form);
                Closed?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Removing before adding means repeated Shown events never subscribe the handler
            /// twice.
            /// </summary>
            private void SubscribeToEvent(Form form) {
                form.LocationChanged -= WindowForm_LocationChanged;
                form.LocationChanged += WindowForm_LocationChanged;
            }

            private void UnsubscribeToEvent(Form form) {
                form.LocationChanged -= WindowForm_LocationChanged;
            }

            private void WindowForm_LocationChanged(object sender, EventArgs e) {
                // Moving from (100, 50) to (120, 80) raises args with the previous position (100,
                // 50) and the new one (120, 80), then stores the new pair for the next move.
                var args = new LocationChangedEventArgs((_prevLeft, _prevTop), (Left, Top));
                _prevLeft = Left;
                _prevTop = Top;
                LocationChanged?.Invoke(this, args);
            }
        }

        /// <summary>
        /// A zoom choice: one of three fit modes, or a custom factor where 1.0 means 100%. Only the
        /// double constructor sets CustomZoomFactor, and default(DocZoomType) is Fit with factor 0.
        /// </summary>
        public struct DocZoomType
        {
            public static readonly DocZoomType Fit = new DocZoomType(ModeType.Fit);
            public static readonly DocZoomType FitWidth = new DocZoomType(ModeType.FitWidth);
            public static readonly DocZoomType FitHeight = new DocZoomType(ModeType.FitHeight);

            public DocZoomType(ModeType mode) : this() {
                Mode = mode;
            }

            public DocZoomType(double customZoomFactor) : this() {
                // Zero or negative factors throw ArgumentOutOfRangeException, which
                // TryStringToZoom catches as ArgumentException.
                if (customZoomFactor <= 0) {
                    throw new ArgumentOutOfRangeException("customZoomFactor", "Custom zoom factor value should be greater then zero");
                }

                CustomZoomFactor = customZoomFactor;
                Mode = ModeType.CustomZoomFactor;
            }

            public ModeType Mode { get; }

            public double CustomZoomFactor { get; }

            public enum ModeType
            {
                Fit,
                FitWidth,
                FitHeight,
                CustomZoomFactor
            }
        }

        /// <summary>
        /// A single shared hit-test filter for the magnifier adorner, with a private constructor
        /// and a static Instance. Perform returns true only when the original source is a
        /// PdfPageControl or a WPF Image.
        /// </summary>
        private sealed class FloatingAdornerHitTestFilter : FloatingAdornerBehavior.IHitTestFilter
        {
            private FloatingAdornerHitTestFilter() {
            }

            public static FloatingAdornerHitTestFilter Instance { get; } = new FloatingAdornerHitTestFilter();

            public bool Perform(object source, object originalSource) {
                return originalSource is PdfPageControl || originalSource is System.Windows.Controls.Image;
            }
        }
    }
}
