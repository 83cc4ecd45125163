/*
 * Hosts a WPF album-walk player view inside a WinForms ElementHost, with a view model as its data
 * context. Display, refresh, volume and visibility calls are forwarded to the view model. The view
 * model's spot-selection and sound-spot notifications are re-raised to this class's callers. The
 * tap file model comes from an injected pool, which must be set before DisplayMedia is called.
 * When the view unloads, playback stops and the view's handlers are detached.
 */
using FTM.Shared;
using FTM.Shared.AlbumWalk.Interfaces;
using Microsoft.Practices.CompositeUI;
using TaldaTor.Shared.Interfaces;
using System;
using System.Windows;
using System.Windows.Forms.Integration;

namespace FTM.Media.Views
{
    /// <summary>
    /// AlphaPlayer media viewer that utilizes Wpf.
    /// </summary>
    class AlphaMediaPlayerWpf : AlphaPlayerBase
    {
        /// <summary>
        /// Set by service injection. DisplayAwalk indexes it by media, so it must be assigned
        /// first.
        /// </summary>
        private IAlbumWalkTapFilePool _albumWalkTapFilePool;

        [ServiceDependency]
        public IAlbumWalkTapFilePool AlbumWalkTapFilePool
        {
            set => _albumWalkTapFilePool = value;
        }

        private readonly ElementHost _elementHost;
        private readonly AlphaMediaPlayerWpfView _alphaMediaPlayerWpfView;
        private readonly AlphaMediaPlayerWpfVM _alphaMediaPlayerWpfVM;
        /// <summary>
        /// The caller's callback, invoked after the selected spot is recorded in
        /// LastAwalkSelectedSpot.
        /// </summary>
        private Action<String> _aWStorySpotSelectionChanged;

        public override event EventHandler SoundSpotChanged;

        public override double VolumeMin => _alphaMediaPlayerWpfVM.VolumeMin;

        public override double VolumeMax => _alphaMediaPlayerWpfVM.VolumeMax;

        public override double VolumeCurrent
        {
            get => _alphaMediaPlayerWpfVM.VolumeCurrent;
            set
            {
                _alphaMediaPlayerWpfVM.VolumeCurrent = value;
                // The value is read back from the view model, so the saved setting matches
                // whatever the view model kept after the assignment.
                Settings.Default.AlphaPlayerVolume = _alphaMediaPlayerWpfVM.VolumeCurrent;
            }
        }

        public override bool Visible
        {
            get => base.Visible;
            set
            {
                // Hiding stops playback before the control is hidden. Showing only updates focus.
                if (!value)
                {
                    _alphaMediaPlayerWpfVM.StopCommand.Execute(null);
                }
                base.Visible = value;
                AlphaMediaPlayerFocusSet();
            }
        }

        /// <summary>
        /// Focus moves in three steps: WinForms focus to the host, WPF logical focus to the view,
        /// then keyboard focus. This lets keys reach the WPF player.
        /// </summary>
        private void AlphaMediaPlayerFocusSet()
        {
            _elementHost.Focus();
            _alphaMediaPlayerWpfView.Focus();
            System.Windows.Input.Keyboard.Focus(_alphaMediaPlayerWpfView);
        }

        public AlphaMediaPlayerWpf()
        {
            _elementHost = new ElementHost();
            _alphaMediaPlayerWpfView = new AlphaMediaPlayerWpfView();
            _alphaMediaPlayerWpfView.MouseDown += _alphaMediaPlayer_MouseDown;
            _alphaMediaPlayerWpfVM = new AlphaMediaPlayerWpfVM();
            _alphaMediaPlayerWpfView.DataContext = _alphaMediaPlayerWpfVM;
            _elementHost.BackColor = System.Drawing.Color.Transparent;
            _elementHost.Child = _alphaMediaPlayerWpfView;
            _alphaMediaPlayerWpfView.Unloaded += AlphaMediaPlayerWpfViewOnUnloaded;
            // Routed through a local method so LastAwalkSelectedSpot is updated before the
            // external callback runs.
            _alphaMediaPlayerWpfVM.AWStorySpotSelectionChanged = OnAWStorySpotSelectionChanged;
        }

        private void _alphaMediaPlayer_MouseDown(object sender, EventArgs e)
        {
            // Clicks only refocus the player while it is visible.
            if(Visible)
            {
                AlphaMediaPlayerFocusSet();
            }
        }

        private void AlphaMediaPlayerWpfViewOnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _alphaMediaPlayerWpfVM.StopCommand.Execute(null);
            // Once the view unloads, both handlers are gone. Clicking a reloaded view would no
            // longer refocus it, because the constructor is the only place that subscribes.
            _alphaMediaPlayerWpfView.Unloaded -= AlphaMediaPlayerWpfViewOnUnloaded;
            _alphaMediaPlayerWpfView.MouseDown -= _alphaMediaPlayer_MouseDown;
        }

        public override void Refresh()
        {
            _alphaMediaPlayerWpfVM.Refresh();
        }

        public override void DisplayMedia(IMedia tapMedia, Boolean isRefresh = false)
        {
            if (tapMedia.Filename.IsTap())
            {
                // A refresh keeps the current tap file and only asks the view model to refresh. A
                // new display also takes focus and loads the file.
                if (!isRefresh)
                {
                    AlphaMediaPlayerFocusSet();
                    DisplayAwalk(tapMedia);
                }
                else
                {
                    Refresh();
                }

                // Raised after both the new-display and refresh paths.
                OnPageDisplayed();
            }
            else
            {
                throw new NotSupportedException("Displaying is not supported for this file type.");
            }
        }

        public override Action<String> AWStorySpotSelectionChanged
        {
            set => _aWStorySpotSelectionChanged = value;
        }

        private void OnAWStorySpotSelectionChanged(String spotId)
        {
            LastAwalkSelectedSpot = spotId;
            _aWStorySpotSelectionChanged?.Invoke(spotId);
        }

        private void DisplayAwalk(IMedia tapMedia)
        {
            try
            {
                // The handler is detached from the previous tap file first, so an old file no
                // longer forwards SoundSpotChanged after the swap.
                if (_alphaMediaPlayerWpfVM.AlbumWalkTapFile != null)
                    _alphaMediaPlayerWpfVM.AlbumWalkTapFile.SoundSpotChanged -= AlbumWalkTapFileOnSoundSpotChanged;

                _alphaMediaPlayerWpfVM.AlbumWalkTapFile = _albumWalkTapFilePool[tapMedia];

                if (_alphaMediaPlayerWpfVM.AlbumWalkTapFile != null)
                    _alphaMediaPlayerWpfVM.AlbumWalkTapFile.SoundSpotChanged += AlbumWalkTapFileOnSoundSpotChanged;

                // This reselects the spot recorded from an earlier selection, so the previous
                // selection carries over to the newly loaded file.
                _alphaMediaPlayerWpfVM.SelectAWSpot(LastAwalkSelectedSpot);
            }
            catch
            {
                // On any failure, the recorded file is cleared before the exception continues to
                // the caller.
                LastAwalkfile = null;
                throw;
            }
        }

        private void AlbumWalkTapFileOnSoundSpotChanged(object sender, EventArgs e)
        {
            // The original sender, the tap file, is passed through unchanged.
            SoundSpotChanged?.Invoke(sender, e);
        }

        protected override System.Windows.Forms.Control ToControl()
        {
            return _elementHost;
        }
    }
}
