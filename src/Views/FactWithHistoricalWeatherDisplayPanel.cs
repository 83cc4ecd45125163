/*
 * A Windows Forms control that shows one fact's formatted text under a header, with a historical
 * weather section below it that can be expanded or collapsed. On Load the fact is taken from
 * PanelObject, its text is shown, and a weather lookup starts through the injected manager.
 * Setting LoadState recomputes DisplayState, and setting DisplayState calls UpdateView, which
 * sizes and shows the sub-panels and then resizes the whole control to fit. The weather button and
 * the weather link both pass an availability check before acting. Gaining or losing focus recolors
 * the background.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;
using MyFamily.Shared.HistoricalWeather;
using MyFamily.Shared.Interfaces;

namespace FTM.Media.Views
{
    [ToolboxItem(false)]
    public class FactWithHistoricalWeatherDisplayPanel : UserControl, IFactDisplayPanel
    {
        /// <summary>
        /// Set only when the manager returns a Loaded status for this fact; it stays null
        /// otherwise. UpdateView reads it in the Displayed state, and the load's finally block
        /// reads it to choose the final LoadState.
        /// </summary>
        string _historicalWeatherSentence;

        /// <summary>
        /// Both state fields start at their enum's first member, NotLoaded, so the first UpdateView
        /// shows only the weather header.
        /// </summary>
        HistoricalWeatherLoadState _loadState;
        HistoricalWeatherDisplayState _displayState;

        /// <summary>
        /// Assigned in the Load handler only when PanelObject is an IFact. While it is null,
        /// LoadHistoricalWeather does nothing.
        /// </summary>
        IFact _fact;

        IContainer components;
        Label _labelTitle;
        Label _labelLine;
        Button _button;
        ToolTip toolTip1;
        Panel _mainHeaderPanel;
        Panel _factPanel;
        WaitControl _historicalWeatherWaitControl;
        Panel _historicalWeatherPanel;
        Panel _historicalWeatherHeaderPanel;
        Label _historicalWeatherLabel;
        Button _historicalWeatherButton;
        Label _historicalWeatherLine;
        Panel _paddingTopPanel;
        Panel _paddingRight;
        Panel _historicalWeatherPaddingTopPanel;
        Panel _historicalWeatherPaddingRight;
        Panel _mainTextPaddingRight;
        Panel _mainTextPaddingLeft;
        Panel _historicalWeatherTextPaddingRight;
        Panel _historicalWeatherTextPaddingLeft;
        LinkLabel _historicalWeatherFactLink;
        Panel _historicalWeatherTextPanel;
        Label _factTextLabel;
        Label _historicalWeatherTextLabel;
        Panel _historicalWeatherPaddingLeft;
        ImageList _historicalWeatherImageList;

        /// <summary>
        /// Caps the label widths at the control width minus the padding panels. A height of 0 in
        /// MaximumSize leaves the height unbounded.
        /// </summary>
        public FactWithHistoricalWeatherDisplayPanel()
        {
            InitializeComponent();
            _factTextLabel.MaximumSize = new Size(Width - _mainTextPaddingLeft.Width - _mainTextPaddingLeft.Width, 0);
            _historicalWeatherLabel.MaximumSize =
                new Size(Width - _historicalWeatherPaddingRight.Width - _historicalWeatherTextPaddingLeft.Width, 0);
        }

        public string Title
        {
            set { _labelTitle.Text = value; }
        }

        public object PanelObject { get; set; }

        public IHistoricalWeatherManager HistoricalWeatherManager { get; set; }

        public IFormatProvider FormatProvider { get; set; }

        public string FormatString { get; set; }

        /// <summary>
        /// False only when a sentence has loaded and the section is collapsed. For example,
        /// LoadedWithResult with Displayed gives true, LoadedWithResult with Collapsed gives false,
        /// and NotLoaded gives true.
        /// </summary>
        public bool UseHistoricalWeather =>
            LoadState != HistoricalWeatherLoadState.LoadedWithResult || DisplayState != HistoricalWeatherDisplayState.Collapsed;

        private void FactDisplayPanel_Enter(object sender, EventArgs e)
        {
            SetFocused();
        }

        private void FactDisplayPanel_Leave(object sender, EventArgs e)
        {
            SetUnfocused();
        }

        /// <summary>
        /// Picks the color from whether focus currently lies anywhere inside this control.
        /// </summary>
        public void SetActive()
        {
            if (ContainsFocus)
            {
                SetFocused();
            }
            else
            {
                SetUnfocused();
            }
        }

        public void SetInactive()
        {
            SetFocused();
        }

        void SetFocused()
        {
            SetBaseColor(SystemColors.GradientInactiveCaption);
        }

        private void SetUnfocused()
        {
            SetBaseColor(SystemColors.Window);
        }

        /// <summary>
        /// The buttons get ForeColor rather than BackColor, matching the Window ForeColor they
        /// start with in InitializeComponent.
        /// </summary>
        void SetBaseColor(Color color)
        {
            _labelTitle.BackColor = color;
            BackColor = color;
            _factTextLabel.BackColor = color;
            _button.ForeColor = color;
            _historicalWeatherLabel.BackColor = color;
            _historicalWeatherTextLabel.BackColor = color;
            _historicalWeatherButton.ForeColor = color;
        }

        /// <summary>
        /// The fact label uses the format string and provider only when a format string is set.
        /// UpdateView runs before the await, so the fact text and the NotLoaded weather header are
        /// laid out while the lookup is pending.
        /// </summary>
        private async void FactDisplayPanel_Load(object sender, EventArgs e)
        {
            if (PanelObject is IFact fact)
            {
                _fact = fact;
                _factTextLabel.Cursor = Cursors.Hand;
                _factTextLabel.Text = string.IsNullOrEmpty(FormatString) ? _fact.ToString() : _fact.ToString(FormatString, FormatProvider);

                UpdateView();
                await LoadHistoricalWeather();
            }
        }

        /// <summary>
        /// Returns without touching LoadState when there is no manager, it is disabled, or there is
        /// no fact. That leaves the section at NotLoaded, so the weather button can start the load
        /// later.
        /// </summary>
        async Task LoadHistoricalWeather()
        {
            if (HistoricalWeatherManager == null || !HistoricalWeatherManager.IsEnabled || _fact == null)
            {
                return;
            }

            // Moving to Loading goes through the state chain to show the wait control.
            LoadState = HistoricalWeatherLoadState.Loading;

            try
            {
                // The manager is queried with a one-element array, and only the entry whose FactId
                // matches this fact's ID is used.
                var historicalWeather =
                    (await HistoricalWeatherManager.GetHistoricalWeather(new[] { _fact })).FirstOrDefault(x =>
                        x.FactId == _fact.ID);

                if (historicalWeather == null)
                {
                    return;
                }

                // Any status other than Loaded leaves the sentence empty, so the finally block
                // settles on LoadedWithNoResult and the section collapses.
                if (historicalWeather.Status == HistoricalWeatherStatus.Loaded)
                {
                    _historicalWeatherSentence = historicalWeather.HistoricalWeather;
                }
            }
            finally
            {
                // The finally block also runs on the early return above and on exceptions, so
                // LoadState leaves Loading on every path out of the try.
                LoadState = string.IsNullOrEmpty(_historicalWeatherSentence)
                    ? HistoricalWeatherLoadState.LoadedWithNoResult
                    : HistoricalWeatherLoadState.LoadedWithResult;
            }
        }

        /// <summary>
        /// While the left button is held, each mouse move over a child label raises the control's
        /// own MouseDown. This lets a drag started on the text act like a drag on the control.
        /// </summary>
        void OnRichTextBoxMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                OnMouseDown(e);
            }
        }

        void OnRichTextBoxDoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick(e);
        }

        /// <summary>
        /// Almost every child control routes Click here. Taking focus raises Enter, which applies
        /// the focused color.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            if (!Focused)
            {
                Focus();
            }
        }

        void OnButtonMouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        /// <summary>
        /// Copies the control's context menu onto both text labels, so right-clicking the text
        /// shows the same menu.
        /// </summary>
        void FactDisplayPanel_ContextMenuStripChanged(object sender, EventArgs e)
        {
            _factTextLabel.ContextMenuStrip = ContextMenuStrip;
            _historicalWeatherTextLabel.ContextMenuStrip = ContextMenuStrip;
        }

        private void OnButtonMouseEnter(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(_button, GlobalStrings.DragToInsertIntoDocument);
        }

        /// <summary>
        /// After the availability check, the action depends on LoadState. NotLoaded starts a load,
        /// Loading ignores the click, and a loaded result toggles the section. For example,
        /// Displayed becomes Collapsed with the add image, and the next click returns to Displayed.
        /// LoadedWithNoResult asks the manager to show its not-found notice.
        /// </summary>
        async void OnHistoricalWeatherButtonClick(object sender, EventArgs e)
        {
            if (!await CheckHWIsEnabledAndTryToEnableIt())
            {
                return;
            }

            switch (LoadState)
            {
                case HistoricalWeatherLoadState.NotLoaded:
                    await LoadHistoricalWeather();
                    break;
                case HistoricalWeatherLoadState.Loading:
                    break;
                case HistoricalWeatherLoadState.LoadedWithResult:
                    switch (DisplayState)
                    {
                        case HistoricalWeatherDisplayState.Collapsed:
                            DisplayState = HistoricalWeatherDisplayState.Displayed;
                            break;
                        case HistoricalWeatherDisplayState.Displayed:
                            DisplayState = HistoricalWeatherDisplayState.Collapsed;
                            break;
                    }
                    break;
                case HistoricalWeatherLoadState.LoadedWithNoResult:
                    HistoricalWeatherManager.ShowHistoricalWeatherNotFound(_fact);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Label heights depend on their allowed width, so the caps are recomputed before
        /// UpdateView measures the panels again.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            _factTextLabel.MaximumSize = new Size(Width - _mainTextPaddingLeft.Width - _mainTextPaddingLeft.Width, 0);
            _historicalWeatherTextLabel.MaximumSize =
                new Size(Width - _historicalWeatherTextPaddingRight.Width - _historicalWeatherTextPaddingLeft.Width, 0);
            UpdateView();
        }

        private async void OnHistoricalWeatherFactLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!await CheckHWIsEnabledAndTryToEnableIt())
            {
                return;
            }

            if (_fact != null)
            {
                HistoricalWeatherManager?.ShowHistoricalWeatherWindow(_fact);
            }
        }

        /// <summary>
        /// The checks run in order. Not connected shows the not-found notice and fails. Not logged
        /// in triggers TryEnable and fails if the manager is still not enabled. IsExpired being
        /// anything other than false opens the weather window and fails. True is returned only
        /// after all three pass.
        /// </summary>
        async Task<bool> CheckHWIsEnabledAndTryToEnableIt()
        {
            if (!HistoricalWeatherManager.IsConnected)
            {
                HistoricalWeatherManager.ShowHistoricalWeatherNotFound(_fact);
                return false;
            }

            if (!HistoricalWeatherManager.IsLoggedIn)
            {
                await HistoricalWeatherManager.TryEnable();
                if (!HistoricalWeatherManager.IsEnabled)
                {
                    return false;
                }
            }

            if (HistoricalWeatherManager.IsExpired != false)
            {
                HistoricalWeatherManager.ShowHistoricalWeatherWindow(_fact);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps each load state to one display state. A found sentence starts expanded, and no
        /// sentence starts collapsed.
        /// </summary>
        private void UpdateDisplayState()
        {
            switch (LoadState)
            {
                case HistoricalWeatherLoadState.NotLoaded:
                    DisplayState = HistoricalWeatherDisplayState.NotLoaded;
                    break;
                case HistoricalWeatherLoadState.Loading:
                    DisplayState = HistoricalWeatherDisplayState.Loading;
                    break;
                case HistoricalWeatherLoadState.LoadedWithResult:
                    DisplayState = HistoricalWeatherDisplayState.Displayed;
                    break;
                case HistoricalWeatherLoadState.LoadedWithNoResult:
                    DisplayState = HistoricalWeatherDisplayState.Collapsed;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The equality check means UpdateDisplayState, and through it UpdateView, runs only on a
        /// real change.
        /// </summary>
        HistoricalWeatherLoadState LoadState
        {
            get => _loadState;
            set
            {
                if (_loadState == value)
                {
                    return;
                }

                _loadState = value;
                UpdateDisplayState();
            }
        }

        /// <summary>
        /// Skipping equal values avoids relayout when a LoadState change maps to the DisplayState
        /// already shown.
        /// </summary>
        HistoricalWeatherDisplayState DisplayState
        {
            get => _displayState;
            set
            {
                if (_displayState == value)
                {
                    return;
                }

                _displayState = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Panel heights are taken from the labels' current heights first, then each state decides
        /// which sub-panels show and how tall the weather panel is.
        /// </summary>
        void UpdateView()
        {
            _factPanel.Height = _mainHeaderPanel.Height + _factTextLabel.Height;
            _historicalWeatherTextPanel.Height =
                _historicalWeatherTextLabel.Height + _historicalWeatherFactLink.Height;

            switch (DisplayState)
            {
                case HistoricalWeatherDisplayState.NotLoaded:
                    _historicalWeatherWaitControl.Height = 0;
                    _historicalWeatherWaitControl.Visible = false;
                    _historicalWeatherTextPanel.Height = 0;
                    _historicalWeatherTextPanel.Visible = false;
                    // With no wait control or text, the weather panel shrinks to just its header
                    // row.
                    _historicalWeatherPanel.Height = _historicalWeatherHeaderPanel.Height;
                    _historicalWeatherPanel.Visible = true;
                    _historicalWeatherButton.ImageIndex = 0;
                    break;
                case HistoricalWeatherDisplayState.Loading:
                    _historicalWeatherWaitControl.Height = 84;
                    _historicalWeatherWaitControl.Visible = true;
                    _historicalWeatherTextPanel.Height = 0;
                    _historicalWeatherTextPanel.Visible = false;
                    _historicalWeatherPanel.Height =
                        _historicalWeatherHeaderPanel.Height + _historicalWeatherWaitControl.Height;
                    _historicalWeatherPanel.Visible = true;
                    _historicalWeatherButton.ImageIndex = 0;
                    break;
                case HistoricalWeatherDisplayState.Collapsed:
                    _historicalWeatherWaitControl.Visible = false;
                    _historicalWeatherWaitControl.Height = 0;
                    // Text is cleared on collapse. The text panel's height is still computed but
                    // it stays hidden and is not added to the weather panel.
                    SetHistoricalWeatherText(null);
                    _historicalWeatherTextPanel.Height =
                        _historicalWeatherTextLabel.Height + _historicalWeatherFactLink.Height;
                    _historicalWeatherTextPanel.Visible = false;
                    _historicalWeatherPanel.Height = _historicalWeatherHeaderPanel.Height;
                    _historicalWeatherPanel.Visible = true;
                    _historicalWeatherButton.ImageIndex = 0;
                    break;
                case HistoricalWeatherDisplayState.Displayed:
                    _historicalWeatherWaitControl.Visible = false;
                    _historicalWeatherWaitControl.Height = 0;
                    // The sentence is set before the text panel height is read, so the height
                    // reflects the new text. Image index 1 is the remove image and index 0 the add
                    // image, per the key names set in InitializeComponent.
                    SetHistoricalWeatherText(_historicalWeatherSentence);
                    _historicalWeatherTextPanel.Height =
                        _historicalWeatherTextLabel.Height + _historicalWeatherFactLink.Height;
                    _historicalWeatherTextPanel.Visible = true;
                    _historicalWeatherPanel.Height =
                        _historicalWeatherHeaderPanel.Height + _historicalWeatherTextPanel.Height;
                    _historicalWeatherPanel.Visible = true;
                    _historicalWeatherButton.ImageIndex = 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Assigning Height raises SizeChanged, which calls UpdateView again. On that second
            // pass the height already matches, so the guard stops the loop. For example, a
            // 60-pixel fact panel plus a 24-pixel header gives a height of 84 when collapsed.
            var height = _factPanel.Height + _historicalWeatherPanel.Height;
            if (height != Height)
            {
                Height = height;
            }
        }

        /// <summary>
        /// Uses Invoke when called off the label's UI thread, so the text is always set on the
        /// thread that owns the label.
        /// </summary>
        void SetHistoricalWeatherText(string text)
        {
            if (_historicalWeatherTextLabel.InvokeRequired)
            {
                _historicalWeatherTextLabel.Invoke(new Action(() =>
                {
                    _historicalWeatherTextLabel.Text = text;
                }));
            }
            else
            {
                _historicalWeatherTextLabel.Text = text;
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the tooltip and the image list created with
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions and sizes come from resources. Most children send Click to OnClick, and the
        /// text labels also forward double-clicks and left-button drags to the control.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(FactWithHistoricalWeatherDisplayPanel));
            this._labelTitle = new Label();
            this._labelLine = new Label();
            this._button = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this._mainHeaderPanel = new Panel();
            this._paddingTopPanel = new Panel();
            this._paddingRight = new Panel();
            this._factPanel = new Panel();
            this._factTextLabel = new Label();
            this._mainTextPaddingRight = new Panel();
            this._mainTextPaddingLeft = new Panel();
            this._historicalWeatherWaitControl = new WaitControl();
            this._historicalWeatherPanel = new Panel();
            this._historicalWeatherTextPanel = new Panel();
            this._historicalWeatherFactLink = new LinkLabel();
            this._historicalWeatherTextLabel = new Label();
            this._historicalWeatherTextPaddingLeft = new Panel();
            this._historicalWeatherTextPaddingRight = new Panel();
            this._historicalWeatherHeaderPanel = new Panel();
            this._historicalWeatherLine = new Label();
            this._historicalWeatherPaddingTopPanel = new Panel();
            this._historicalWeatherPaddingRight = new Panel();
            this._historicalWeatherLabel = new Label();
            this._historicalWeatherButton = new Button();
            this._historicalWeatherImageList = new ImageList(this.components);
            this._historicalWeatherPaddingLeft = new Panel();
            this._mainHeaderPanel.SuspendLayout();
            this._factPanel.SuspendLayout();
            this._historicalWeatherPanel.SuspendLayout();
            this._historicalWeatherTextPanel.SuspendLayout();
            this._historicalWeatherHeaderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _labelTitle
            // 
            resources.ApplyResources(this._labelTitle, "_labelTitle");
            this._labelTitle.BackColor = SystemColors.Window;
            this._labelTitle.ForeColor = SystemColors.HotTrack;
            this._labelTitle.Name = "_labelTitle";
            this._labelTitle.Click += new EventHandler(this.OnClick);
            this._labelTitle.DoubleClick += new EventHandler(this.OnRichTextBoxDoubleClick);
            this._labelTitle.MouseMove += new MouseEventHandler(this.OnRichTextBoxMouseMove);
            // 
            // _labelLine
            // 
            this._labelLine.BackColor = SystemColors.InactiveCaption;
            resources.ApplyResources(this._labelLine, "_labelLine");
            this._labelLine.Name = "_labelLine";
            this._labelLine.Click += new EventHandler(this.OnClick);
            this._labelLine.DoubleClick += new EventHandler(this.OnRichTextBoxDoubleClick);
            this._labelLine.MouseMove += new MouseEventHandler(this.OnRichTextBoxMouseMove);
            // 
            // _button
            // 
            resources.ApplyResources(this._button, "_button");
            this._button.ForeColor = SystemColors.Window;
            this._button.Name = "_button";
            this._button.UseVisualStyleBackColor = true;
            this._button.MouseDown += new MouseEventHandler(this.OnButtonMouseDown);
            this._button.MouseEnter += new EventHandler(this.OnButtonMouseEnter);
            // 
            // _mainHeaderPanel
            // 
            this._mainHeaderPanel.Controls.Add(this._labelLine);
            this._mainHeaderPanel.Controls.Add(this._paddingTopPanel);
            this._mainHeaderPanel.Controls.Add(this._paddingRight);
            this._mainHeaderPanel.Controls.Add(this._labelTitle);
            this._mainHeaderPanel.Controls.Add(this._button);
            resources.ApplyResources(this._mainHeaderPanel, "_mainHeaderPanel");
            this._mainHeaderPanel.Name = "_mainHeaderPanel";
            // 
            // _paddingTopPanel
            // 
            resources.ApplyResources(this._paddingTopPanel, "_paddingTopPanel");
            this._paddingTopPanel.Name = "_paddingTopPanel";
            this._paddingTopPanel.Click += new EventHandler(this.OnClick);
            // 
            // _paddingRight
            // 
            resources.ApplyResources(this._paddingRight, "_paddingRight");
            this._paddingRight.Name = "_paddingRight";
            this._paddingRight.Click += new EventHandler(this.OnClick);
            // 
            // _factPanel
            // 
            this._factPanel.Controls.Add(this._factTextLabel);
            this._factPanel.Controls.Add(this._mainTextPaddingRight);
            this._factPanel.Controls.Add(this._mainTextPaddingLeft);
            this._factPanel.Controls.Add(this._mainHeaderPanel);
            resources.ApplyResources(this._factPanel, "_factPanel");
            this._factPanel.Name = "_factPanel";
            this._factPanel.Click += new EventHandler(this.OnClick);
            // 
            // _factTextLabel
            // 
            resources.ApplyResources(this._factTextLabel, "_factTextLabel");
            this._factTextLabel.Name = "_factTextLabel";
            this._factTextLabel.Click += new EventHandler(this.OnClick);
            this._factTextLabel.DoubleClick += new EventHandler(this.OnRichTextBoxDoubleClick);
            this._factTextLabel.MouseMove += new MouseEventHandler(this.OnRichTextBoxMouseMove);
            // 
            // _mainTextPaddingRight
            // 
            resources.ApplyResources(this._mainTextPaddingRight, "_mainTextPaddingRight");
            this._mainTextPaddingRight.Name = "_mainTextPaddingRight";
            // 
            // _mainTextPaddingLeft
            // 
            resources.ApplyResources(this._mainTextPaddingLeft, "_mainTextPaddingLeft");
            this._mainTextPaddingLeft.Name = "_mainTextPaddingLeft";
            // 
            // _historicalWeatherWaitControl
            // 
            this._historicalWeatherWaitControl.AutoValidate = AutoValidate.Disable;
            this._historicalWeatherWaitControl.CausesValidation = false;
            resources.ApplyResources(this._historicalWeatherWaitControl, "_historicalWeatherWaitControl");
            this._historicalWeatherWaitControl.Name = "_historicalWeatherWaitControl";
            this._historicalWeatherWaitControl.TabStop = false;
            this._historicalWeatherWaitControl.Click += new EventHandler(this.OnClick);
            // 
            // _historicalWeatherPanel
            // 
            this._historicalWeatherPanel.Controls.Add(this._historicalWeatherTextPanel);
            this._historicalWeatherPanel.Controls.Add(this._historicalWeatherWaitControl);
            this._historicalWeatherPanel.Controls.Add(this._historicalWeatherHeaderPanel);
            this._historicalWeatherPanel.Controls.Add(this._historicalWeatherPaddingLeft);
            resources.ApplyResources(this._historicalWeatherPanel, "_historicalWeatherPanel");
            this._historicalWeatherPanel.Name = "_historicalWeatherPanel";
            this._historicalWeatherPanel.Click += new EventHandler(this.OnClick);
            // 
            // _historicalWeatherTextPanel
            // 
            this._historicalWeatherTextPanel.Controls.Add(this._historicalWeatherFactLink);
            this._historicalWeatherTextPanel.Controls.Add(this._historicalWeatherTextLabel);
            this._historicalWeatherTextPanel.Controls.Add(this._historicalWeatherTextPaddingLeft);
            this._historicalWeatherTextPanel.Controls.Add(this._historicalWeatherTextPaddingRight);
            resources.ApplyResources(this._historicalWeatherTextPanel, "_historicalWeatherTextPanel");
            this._historicalWeatherTextPanel.Name = "_historicalWeatherTextPanel";
            this._historicalWeatherTextPanel.Click += new EventHandler(this.OnClick);
            // 
            // _historicalWeatherFactLink
            // 
            resources.ApplyResources(this._historicalWeatherFactLink, "_historicalWeatherFactLink");
            this._historicalWeatherFactLink.Name = "_historicalWeatherFactLink";
            this._historicalWeatherFactLink.TabStop = true;
            this._historicalWeatherFactLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHistoricalWeatherFactLinkClicked);
            // 
            // _historicalWeatherTextLabel
            // 
            resources.ApplyResources(this._historicalWeatherTextLabel, "_historicalWeatherTextLabel");
            this._historicalWeatherTextLabel.Name = "_historicalWeatherTextLabel";
            this._historicalWeatherTextLabel.Click += new EventHandler(this.OnClick);
            this._historicalWeatherTextLabel.DoubleClick += new EventHandler(this.OnRichTextBoxDoubleClick);
            this._historicalWeatherTextLabel.MouseMove += new MouseEventHandler(this.OnRichTextBoxMouseMove);
            // 
            // _historicalWeatherTextPaddingLeft
            // 
            resources.ApplyResources(this._historicalWeatherTextPaddingLeft, "_historicalWeatherTextPaddingLeft");
            this._historicalWeatherTextPaddingLeft.Name = "_historicalWeatherTextPaddingLeft";
            // 
            // _historicalWeatherTextPaddingRight
            // 
            resources.ApplyResources(this._historicalWeatherTextPaddingRight, "_historicalWeatherTextPaddingRight");
            this._historicalWeatherTextPaddingRight.Name = "_historicalWeatherTextPaddingRight";
            // 
            // _historicalWeatherHeaderPanel
            // 
            this._historicalWeatherHeaderPanel.Controls.Add(this._historicalWeatherLine);
            this._historicalWeatherHeaderPanel.Controls.Add(this._historicalWeatherPaddingTopPanel);
            this._historicalWeatherHeaderPanel.Controls.Add(this._historicalWeatherPaddingRight);
            this._historicalWeatherHeaderPanel.Controls.Add(this._historicalWeatherLabel);
            this._historicalWeatherHeaderPanel.Controls.Add(this._historicalWeatherButton);
            resources.ApplyResources(this._historicalWeatherHeaderPanel, "_historicalWeatherHeaderPanel");
            this._historicalWeatherHeaderPanel.Name = "_historicalWeatherHeaderPanel";
            this._historicalWeatherHeaderPanel.Click += new EventHandler(this.OnClick);
            // 
            // _historicalWeatherLine
            // 
            this._historicalWeatherLine.BackColor = SystemColors.InactiveCaption;
            resources.ApplyResources(this._historicalWeatherLine, "_historicalWeatherLine");
            this._historicalWeatherLine.Name = "_historicalWeatherLine";
            this._historicalWeatherLine.Click += new EventHandler(this.OnClick);
            // 
            // _historicalWeatherPaddingTopPanel
            // 
            resources.ApplyResources(this._historicalWeatherPaddingTopPanel, "_historicalWeatherPaddingTopPanel");
            this._historicalWeatherPaddingTopPanel.Name = "_historicalWeatherPaddingTopPanel";
            this._historicalWeatherPaddingTopPanel.Click += new EventHandler(this.OnClick);
            // 
            // _historicalWeatherPaddingRight
            // 
            resources.ApplyResources(this._historicalWeatherPaddingRight, "_historicalWeatherPaddingRight");
            this._historicalWeatherPaddingRight.Name = "_historicalWeatherPaddingRight";
            this._historicalWeatherPaddingRight.Click += new EventHandler(this.OnClick);
            // 
            // _historicalWeatherLabel
            // 
            resources.ApplyResources(this._historicalWeatherLabel, "_historicalWeatherLabel");
            this._historicalWeatherLabel.BackColor = SystemColors.Window;
            this._historicalWeatherLabel.ForeColor = SystemColors.HotTrack;
            this._historicalWeatherLabel.Name = "_historicalWeatherLabel";
            this._historicalWeatherLabel.Click += new EventHandler(this.OnClick);
            // 
            // _historicalWeatherButton
            // 
            this._historicalWeatherButton.AutoEllipsis = true;
            resources.ApplyResources(this._historicalWeatherButton, "_historicalWeatherButton");
            this._historicalWeatherButton.ForeColor = SystemColors.Window;
            this._historicalWeatherButton.ImageList = this._historicalWeatherImageList;
            this._historicalWeatherButton.Name = "_historicalWeatherButton";
            this._historicalWeatherButton.UseVisualStyleBackColor = true;
            this._historicalWeatherButton.Click += new EventHandler(this.OnHistoricalWeatherButtonClick);
            this._historicalWeatherButton.MouseEnter += new EventHandler(this.OnButtonMouseEnter);
            // 
            // _historicalWeatherImageList
            // 
            this._historicalWeatherImageList.Images.AddRange(new Image[] { (Image)resources.GetObject("_historicalWeatherImageList.Images"), (Image)resources.GetObject("_historicalWeatherImageList.Images1") });
            this._historicalWeatherImageList.TransparentColor = Color.Transparent;
            this._historicalWeatherImageList.Images.SetKeyName(0, "Add_HistoricalWeather.png");
            this._historicalWeatherImageList.Images.SetKeyName(1, "Remove_HistoricalWeather.png");
            // 
            // _historicalWeatherPaddingLeft
            // 
            resources.ApplyResources(this._historicalWeatherPaddingLeft, "_historicalWeatherPaddingLeft");
            this._historicalWeatherPaddingLeft.Name = "_historicalWeatherPaddingLeft";
            // 
            // FactWithHistoricalWeatherDisplayPanel
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this._historicalWeatherPanel);
            this.Controls.Add(this._factPanel);
            this.Cursor = Cursors.Hand;
            this.Name = "FactWithHistoricalWeatherDisplayPanel";
            this.Load += new EventHandler(this.FactDisplayPanel_Load);
            this.ContextMenuStripChanged += new EventHandler(this.FactDisplayPanel_ContextMenuStripChanged);
            this.SizeChanged += new EventHandler(this.OnSizeChanged);
            this.Click += new EventHandler(this.OnClick);
            this.Enter += new EventHandler(this.FactDisplayPanel_Enter);
            this.Leave += new EventHandler(this.FactDisplayPanel_Leave);
            this._mainHeaderPanel.ResumeLayout(false);
            this._mainHeaderPanel.PerformLayout();
            this._factPanel.ResumeLayout(false);
            this._factPanel.PerformLayout();
            this._historicalWeatherPanel.ResumeLayout(false);
            this._historicalWeatherTextPanel.ResumeLayout(false);
            this._historicalWeatherTextPanel.PerformLayout();
            this._historicalWeatherHeaderPanel.ResumeLayout(false);
            this._historicalWeatherHeaderPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Explicit interface member that forwards to Control.Focus and returns whether focus was
        /// taken.
        /// </summary>
        bool IFactDisplayPanel.Focus()
        {
            return Focus();
        }

        /// <summary>
        /// Collapsed and Displayed are both reached from LoadedWithResult through the button.
        /// LoadedWithNoResult also maps to Collapsed.
        /// </summary>
        private enum HistoricalWeatherDisplayState
        {
            NotLoaded,
            Loading,
            Collapsed,
            Displayed
        }

        private enum HistoricalWeatherLoadState
        {
            NotLoaded,
            Loading,
            LoadedWithResult,
            LoadedWithNoResult
        }
    }
}
