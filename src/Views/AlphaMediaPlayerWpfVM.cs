/*
 * Shows a photo with positioned sound spots and plays them as a guided sequence: each spot's audio
 * plays while a zoom animator moves into the spot, shows its caption and dims around it, then
 * zooms back out towards the next spot, with an optional background sound underneath. Setting
 * AlbumWalkTapFile runs Refresh, which loads the image, fits it into the player size, and rebuilds
 * SoundItems from the story's spots in that scaled coordinate space. Play, pause, stop, skip and
 * click commands share three cancellation sources: one for the whole run, one for the current
 * spot, and one for a skip-time zoom-out. Next and Prev only record a direction in _skipDirection
 * and cancel the spot; the play loop reads it. Moving or resizing a spot converts screen values
 * back to relative ones and writes them to the tap file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using FTM.Media.Views.ViewModels;
using FTM.Shared;
using FTM.Shared.AlbumWalk.Interfaces;
using FTM.Shared.Tasks;
using FTM.Shared.ViewModels;
using MPEG4;
using RelayCommand = FTM.Shared.RelayCommand;

namespace FTM.Media.Views
{
  internal class AlphaMediaPlayerWpfVM : ViewModelBase, IVolumable, IDisposable
  {
    #region Constants

    /// <summary>
    /// Durations in milliseconds, passed to TimeSpan.FromMilliseconds or Task.Delay. The zoom-in
    /// into a spot whose own IsFirstSpot is set uses this longer value instead of
    /// ZoomInAnimationDuration.
    /// </summary>
    private const int FirstZoomInAnimationDuration = 4000;
    /// <summary>
    /// Despite the name, PerformSoundSpot uses this as the zoom-out duration after the last item in
    /// play order, replacing ZoomOutAnimationDuration.
    /// </summary>
    private const int LastZoomInAnimationDuration = 4000;
    private const int ZoomInAnimationDuration = 3500;
    private const int ZoomOutAnimationDuration = 1500;
    private const int CreditsDuration = 2000;
    private const int BackgroudSoundFadeOutDuration = 1000;
    /// <summary>
    /// Floor on how long one spot occupies the sequence: short sounds are padded up to it, and a
    /// missing audio file during full play waits the whole span.
    /// </summary>
    private const int MinSoundPlaybackDuration = 7500;
    /// <summary>
    /// Audio longer than this keeps the caption on screen for only this long; shorter audio passes
    /// -1 instead.
    /// </summary>
    private const int MaxSpotTextShowDuration = 7000;
    /// <summary>
    /// Pause before every spot's sound starts, with an extra one before the first item when that
    /// item is a first spot rather than an intro.
    /// </summary>
    private const int IntroOrSpotSoundPlayDelay = 2000;
    /// <summary>
    /// Span the player buttons stay visible after a left click during full play.
    /// </summary>
    private const int HideUnusedControlsAfterDelay = 5000;
    private const int AWStorySaveTimerDelay = 1000;

    #endregion

    #region Private fields

    /// <summary>
    /// Photo pixel size times OriginalScale; spot X/Y/Radius, zoom rectangles and caption placement
    /// are all in this space.
    /// </summary>
    private double _scaledImageWidth;
    private double _scaledImageHeight;
    private IAlbumWalkTapFile _albumWalkTapFile;
    private ObservableCollection<SoundItemVM> _soundItems;
    private SoundItemVM _currentSoundItem;
    private BitmapImage _photoImage;
    /// <summary>
    /// Backs the BitmapImage's StreamSource, so it must outlive the image; it is disposed when the
    /// next photo is loaded and in Dispose.
    /// </summary>
    private MemoryStream _photoImageStream;
    private bool _isFullPlay;
    private bool _showPlayerButtons;
    private bool _showSkipButtons;
    private bool _hideSoundPoints;
    private bool _hasSound;
    private bool _canBeMoved;
    private Point _spotPoint;
    private double _spotPointRadius;
    private SpotDimmingType _spotDimmingType;
    private double _currentVolume;
    private ZoomAnimator _zoomAnimator;
    private SpotTextVM _spotTextVM;
    private CreditsVM _creditsVM;
    private IAsyncSoundPlayer _spotMediaPlayer;
    private IAsyncSoundPlayer _backgroundMediaPlayer;
    /// <summary>
    /// Cancels the whole play run; StopExecute cancels it without replacing it, so the play paths
    /// and double-click create a new one when they find it cancelled.
    /// </summary>
    private CancellationTokenSource _stopCts;
    /// <summary>
    /// Linked to the run token and alive only while one spot is being performed; Next/Prev test it
    /// for null to know whether a spot is running.
    /// </summary>
    private CancellationTokenSource _spotStopCts;
    /// <summary>
    /// Linked to the run token and alive only during DoZoomOut, so a skip pressed while zooming out
    /// can cut just that animation.
    /// </summary>
    private CancellationTokenSource _zoomOutCts;
    /// <summary>
    /// Set by NextExecute/PrevExecute before cancelling the spot and reset to None by the play loop
    /// after it has moved.
    /// </summary>
    private SkipDirection _skipDirection;
    /// <summary>
    /// Fit-to-player scale written by ReScaleImage; 1.0 until an image is loaded.
    /// </summary>
    private double _originalScale = 1.0;
    /// <summary>
    /// Placeholder player size used until the view assigns the real one.
    /// </summary>
    private double _playerWidth = 200;
    private double _playerHeight = 100;

    #endregion

    #region Commands

    private readonly RelayCommand _playCommand;
    private readonly RelayCommand _pauseCommand;
    private readonly RelayCommand _stopCommand;
    private readonly FTM.Shared.RelayCommand<bool> _isEnabledCommand;
    private readonly RelayCommand _leftClickCommand;
    private readonly RelayCommand _doubleClickZoomCommand;
    private readonly RelayCommand _playPauseCommand;
    private readonly RelayCommand _nextCommand;
    private readonly RelayCommand _prevCommand;

    #endregion

    #region Properties

    public bool ShowDebugInfo => false;
    public IAsyncSoundPlayer SpotMediaPlayer
    {
      get => _spotMediaPlayer;
      private set
      {
        if (ReferenceEquals(_spotMediaPlayer, value))
          return;

        _spotMediaPlayer = value;
        RaisePropertyChanged(nameof(SpotMediaPlayer));
      }
    }
    public IAsyncSoundPlayer BackgroundMediaPlayer
    {
      get => _backgroundMediaPlayer;
      private set
      {
        if (ReferenceEquals(_backgroundMediaPlayer, value))
          return;

        _backgroundMediaPlayer = value;
        RaisePropertyChanged(nameof(BackgroundMediaPlayer));
      }
    }
    public double OriginalScale
    {
      get => _originalScale;
      set
      {
        if (Math.Abs(_originalScale - value) < double.Epsilon)
          return;

        _originalScale = value;
        RaisePropertyChanged(nameof(OriginalScale));
      }
    }
    /// <summary>
    /// Allows eight times the fit scale, but never less than 1/OriginalScale, the factor at which
    /// one image pixel fills one unit. Example with a 800x600 player: a 4000x3000 photo fits at
    /// 0.2, giving max(1.6, 5) = 5; a 400x300 photo fits at 2, giving max(16, 0.5) = 16.
    /// </summary>
    public double MaxZoomFactor
    {
      get
      {
        if (PhotoImage == null)
          return 1.0;
        // A zero-size image would make both divisions infinite, so 1.0 is returned instead.
        if (Math.Abs(PhotoImage.PixelWidth) < double.Epsilon || Math.Abs(PhotoImage.PixelHeight) < double.Epsilon)
          return 1.0;
        return Math.Max(8.0 * Math.Min(PlayerWidth / PhotoImage.PixelWidth, PlayerHeight / PhotoImage.PixelHeight)
          , 1.0/OriginalScale);
      }
    }
    /// <summary>
    /// True while the sequenced play runs; it gates the commands, keeps ReScaleImage from resetting
    /// the zoom, and makes PlaySoundItem wait out missing files.
    /// </summary>
    public bool IsFullPlay
    {
      get => _isFullPlay;
      set
      {
        if (_isFullPlay == value)
          return;

        _isFullPlay = value;
        RaisePropertyChanged(nameof(IsFullPlay));
      }
    }
    public bool ShowPlayerButtons
    {
      get => _showPlayerButtons;
      set
      {
        if (_showPlayerButtons == value)
          return;

        _showPlayerButtons = value;
        RaisePropertyChanged(nameof(ShowPlayerButtons));
      }
    }
    public bool ShowSkipButtons
    {
      get => _showSkipButtons;
      set
      {
        if (_showSkipButtons == value)
          return;

        _showSkipButtons = value;
        RaisePropertyChanged(nameof(ShowSkipButtons));
      }
    }
    public ZoomAnimator ZoomAnimator
    {
      get => _zoomAnimator;
      set
      {
        if (ReferenceEquals(_zoomAnimator, value))
          return;

        _zoomAnimator = value;
        RaisePropertyChanged(nameof(ZoomAnimator));
      }
    }
    public SpotTextVM SpotTextVM
    {
      get => _spotTextVM;
      set
      {
        if (ReferenceEquals(_spotTextVM, value))
          return;

        _spotTextVM = value;
        RaisePropertyChanged(nameof(SpotTextVM));
      }
    }
    public CreditsVM CreditsVM
    {
      get => _creditsVM;
      set
      {
        if (ReferenceEquals(_creditsVM, value))
          return;

        _creditsVM = value;
        RaisePropertyChanged(nameof(CreditsVM));
      }
    }
    public double PlayerWidth
    {
      get => _playerWidth;
      set
      {
        if (Math.Abs(_playerWidth - value) < double.Epsilon)
          return;

        _playerWidth = value;
        RaisePropertyChanged(nameof(PlayerWidth));

        // A player resize recomputes the fit scale and every spot's position, and re-targets a
        // zoomed spot.
        ReScaleImage();
      }
    }
    public double PlayerHeight
    {
      get => _playerHeight;
      set
      {
        if (Math.Abs(_playerHeight - value) < double.Epsilon)
          return;

        _playerHeight = value;
        RaisePropertyChanged(nameof(PlayerHeight));

        ReScaleImage();
      }
    }
    public double ScaledImageWidth
    {
      get => _scaledImageWidth;
      set
      {
        if (Math.Abs(_scaledImageWidth - value) < double.Epsilon)
          return;

        _scaledImageWidth = value;
        RaisePropertyChanged(nameof(ScaledImageWidth));
      }
    }
    public double ScaledImageHeight
    {
      get => _scaledImageHeight;
      set
      {
        if (Math.Abs(_scaledImageHeight - value) < double.Epsilon)
          return;

        _scaledImageHeight = value;
        RaisePropertyChanged(nameof(ScaledImageHeight));
      }
    }
    public bool HideSoundPoints
    {
      get => _hideSoundPoints;
      set
      {
        if (_hideSoundPoints == value)
          return;

        _hideSoundPoints = value;
        RaisePropertyChanged(nameof(HideSoundPoints));
      }
    }
    public bool HasSound
    {
      get => _hasSound;
      set
      {
        if (_hasSound == value)
          return;

        _hasSound = value;
        RaisePropertyChanged(nameof(HasSound));
      }
    }
    public bool CanBeMoved
    {
      get => _canBeMoved;
      set
      {
        if (_canBeMoved == value)
          return;

        _canBeMoved = value;
        RaisePropertyChanged(nameof(CanBeMoved));
      }
    }
    public Point SpotPoint
    {
      get => _spotPoint;
      set
      {
        if (Equals(_spotPoint, value))
          return;

        _spotPoint = value;
        RaisePropertyChanged(nameof(SpotPoint));
      }
    }
    public double SpotPointRadius
    {
      get => _spotPointRadius;
      set
      {
        if (Math.Abs(_spotPointRadius - value) < double.Epsilon)
          return;

        _spotPointRadius = value;
        RaisePropertyChanged(nameof(SpotPointRadius));
      }
    }
    /// <summary>
    /// Raises the change notification on every set, even when the value is unchanged.
    /// </summary>
    public SpotDimmingType SpotDimmingType
    {
      get => _spotDimmingType;
      set
      {
        _spotDimmingType = value;
        RaisePropertyChanged(nameof(SpotDimmingType));
      }
    }
    /// <summary>
    /// A null value is ignored; any other value, including the same instance again, triggers a full
    /// Refresh.
    /// </summary>
    public IAlbumWalkTapFile AlbumWalkTapFile
    {
      get => _albumWalkTapFile;
      set 
      {
        if(value == null)
          return;
        _albumWalkTapFile = value;
        Refresh();
      }
    }
    /// <summary>
    /// Stops first so any running sequence unwinds before state is rebuilt. GetPhoto must run
    /// before GetAudio because the spot positions GetAudio computes depend on
    /// ScaledImageWidth/Height, which GetPhoto sets through ReScaleImage; GetAudio then clears and
    /// rebuilds SoundItems.
    /// </summary>
    public void Refresh()    
    {
      HideSoundPoints = false;
      HasSound = false;
      CanBeMoved = false;
      StopExecute();
      ZoomAnimator.Reset();
      GetPhoto();
      GetAudio();    
    }

    public ObservableCollection<SoundItemVM> SoundItems
    {
      get => _soundItems;
      private set
      {
        if (ReferenceEquals(_soundItems, value))
          return;

        _soundItems = value;
        RaisePropertyChanged(nameof(SoundItems));
      }
    }
    /// <summary>
    /// Builds a new list sorted by PlayIndex on every access; OrderBy is stable, so items with
    /// equal PlayIndex keep their collection order. Prev/Next and the play loop all walk this
    /// order.
    /// </summary>
    public IList<SoundItemVM> OrderedSoundItems => SoundItems.OrderBy(b => b.PlayIndex).ToList();
    public SoundItemVM CurrentSoundItem
    {
      get => _currentSoundItem;
      set
      {
        if (ReferenceEquals(_currentSoundItem, value))
          return;

        _currentSoundItem = value;
        RaisePropertyChanged(nameof(CurrentSoundItem));
        // Refreshing commands here keeps Prev/Next enablement in step with the playing position.
        UpdateCommands();
      }
    }
    /// <summary>
    /// First and last non-intro item in play order; both are false when no item is current. These
    /// differ from SoundItemVM's own IsFirstSpot flag used elsewhere.
    /// </summary>
    public bool IsFirstSpot => CurrentSoundItem != null && ReferenceEquals(CurrentSoundItem, OrderedSoundItems.FirstOrDefault(b => !b.IsIntro));
    public bool IsLastSpot => CurrentSoundItem != null && ReferenceEquals(CurrentSoundItem, OrderedSoundItems.LastOrDefault(b => !b.IsIntro));
    /// <summary>
    /// Returns null when nothing is current, the list is empty, or the current item is first or not
    /// in the list.
    /// </summary>
    public SoundItemVM PrevSoundItem
    {
      get
      {
        var csi = CurrentSoundItem;
        var items = OrderedSoundItems;
        if (csi == null || items.Count <= 0)
          return null;
        var i = items.IndexOf(csi);
        if (i <= 0)
          return null;
        var j = i - 1;
        if (j >= items.Count)
          return null;
        return items[j];
      }
    }
    /// <summary>
    /// Returns null at the end of the play order, which is what ends the play loop.
    /// </summary>
    public SoundItemVM NextSoundItem
    {
      get
      {
        var csi = CurrentSoundItem;
        var items = OrderedSoundItems;
        if (csi == null || items.Count <= 0)
          return null;
        var i = items.IndexOf(csi);
        if (i < 0)
          return null;
        var j = i + 1;
        if (j >= items.Count)
          return null;
        return items[j];
      }
    }

    public BitmapImage PhotoImage
    {
      get => _photoImage;
      set
      {
        _photoImage = value;
        RaisePropertyChanged(nameof(PhotoImage));
      }
    }

    public ICommand PlayCommand => _playCommand;
    public ICommand PauseCommand => _pauseCommand;
    public ICommand StopCommand => _stopCommand;
    public ICommand IsEnabledCommand => _isEnabledCommand;
    public ICommand LeftClickCommand => _leftClickCommand;
    public ICommand DoubleClickZoomCommand => _doubleClickZoomCommand;
    public ICommand PlayPauseCommand => _playPauseCommand;
    public ICommand PrevCommand => _prevCommand;
    public ICommand NextCommand => _nextCommand;

    public double VolumeMin => 0d;
    public double VolumeMax => 1d;
    /// <summary>
    /// Clamps into 0..1. The spot player gets the value directly, while the background player gets
    /// it multiplied by the story's background volume: a story volume of 0.5 and a setting of 0.8
    /// give 0.8 and 0.4.
    /// </summary>
    public double VolumeCurrent
    {
      get => _currentVolume;
      set
      {
        if (Math.Abs(_currentVolume - value) < double.Epsilon)
          return;
        if (value > VolumeMax)
          _currentVolume = VolumeMax;
        else if (value < VolumeMin)
          _currentVolume = VolumeMin;
        else
          _currentVolume = value;

        SpotMediaPlayer.Volume = _currentVolume;
        BackgroundMediaPlayer.Volume = (_albumWalkTapFile?.Story?.BackgroundSound?.Volume ?? 1.0) * _currentVolume;

        RaisePropertyChanged(nameof(VolumeCurrent));
      }
    }
    /// <summary>
    /// Called with the selected spot's Id, or with null when SelectAWSpot finds no matching spot.
    /// </summary>
    public Action<string> AWStorySpotSelectionChanged { private get; set; }
    #endregion

    /// <summary>
    /// Awaited by LeftClickExecute; if awaiting it throws, the handler returns and leaves the
    /// buttons shown.
    /// </summary>
    private readonly Delay _hideUnusedControlsDelay = new Delay(HideUnusedControlsAfterDelay);

    /// <summary>
    /// Creates the helper view models and two separate players, one for spot audio and one for
    /// background audio, then wires each command to its execute and can-execute pair.
    /// </summary>
    public AlphaMediaPlayerWpfVM()
    {
      ZoomAnimator = new ZoomAnimator();
      SpotTextVM = new SpotTextVM();
      CreditsVM = new CreditsVM();
      SoundItems = new ObservableCollection<SoundItemVM>();
      SpotMediaPlayer = new AsyncMediaPlayer();
      BackgroundMediaPlayer = new AsyncMediaPlayer();

      _playCommand = new RelayCommand(PlayExecute, CanPlayExecute);
      _pauseCommand = new RelayCommand(PauseExecute, CanPauseExecute);
      _stopCommand = new RelayCommand(StopExecute, CanStopExecute);
      _isEnabledCommand = new FTM.Shared.RelayCommand<bool>(EnableChangedExecute);
      _leftClickCommand = new RelayCommand(LeftClickExecute, CanLeftClickExecute);
      _doubleClickZoomCommand = new RelayCommand(DoubleClickZoomExecute, CanDoubleClickZoomExecute);
      _playPauseCommand = new RelayCommand(PlayPauseExecute);
      _prevCommand = new RelayCommand(PrevExecute, CanPrevExecute);
      _nextCommand = new RelayCommand(NextExecute, CanNextExecute);

      ShowPlayerButtons = true;
      ShowSkipButtons = true;
    }

    #region Functions

    /// <summary>
    /// Enabled when idle, or when a run is paused: while a spot is paused with items present, the
    /// second term is false, so the first clause passes. Example: full play with the spot player
    /// paused gives (true &amp;&amp; false) negated, which is true, so Play resumes. Hidden spot
    /// points outside full play block it.
    /// </summary>
    private bool CanPlayExecute()
    {
      return (!((IsFullPlay || SoundItems.Any(b => b.IsPlaying) || _backgroundMediaPlayer.IsPlaying)
                && (!SoundItems.Any() || !_spotMediaPlayer.IsPaused)
               )
              || _backgroundMediaPlayer.IsPaused
             )
             && (!HideSoundPoints || IsFullPlay);
    }
    /// <summary>
    /// Takes one of three paths: with no spots it plays or resumes the background sound alone;
    /// during an existing full play it resumes from pause; otherwise it starts the spot sequence.
    /// </summary>
    private async void PlayExecute()
    {
      // Reuses the current token source unless it was cancelled, so a resume keeps the tokens the
      // running sequence already holds.
      if (_stopCts == null || _stopCts.IsCancellationRequested)
        _stopCts = new CancellationTokenSource();
      var stopToken = _stopCts.Token;
      if (!SoundItems.Any())
      {
        if (BackgroundMediaPlayer.IsPaused)
          BackgroundMediaPlayer.Play(stopToken);
        else
          try
          {

            IsFullPlay = true;
            ShowPlayerButtons = false;
            // Awaits the whole background sound, including its padding delay, before the finally
            // block shows the credits and restores the idle UI.
            await PlayBackgroundSound(stopToken);
          }
          finally
          {
            // Credits appear only after a natural end, not after Stop.
            if (!stopToken.IsCancellationRequested)
              await _creditsVM.ShowCredits(_albumWalkTapFile?.Story?.Creator, CreditsDuration, stopToken);
            IsFullPlay = false;
            ShowPlayerButtons = true;
            HideSoundPoints = false;
            CanBeMoved = false;
            CurrentSoundItem = null;
          }
        UpdateCommands();
        return;
      }
      // Resume path: the sequence loop is still suspended on PausedWaitTask or the paused
      // animator, so resuming the players and the animator lets it continue.
      if (IsFullPlay)
      {
        if (_spotMediaPlayer.IsPaused)
          _spotMediaPlayer.Play(stopToken);
        if (_backgroundMediaPlayer.IsPaused)
          _backgroundMediaPlayer.Play(stopToken);
        ZoomAnimator.Resume();
        UpdateCommands();
        return;
      }

      try
      {
        if (stopToken.IsCancellationRequested)
          return;
        CanBeMoved = false;
        IsFullPlay = true;
        ShowPlayerButtons = false;
        UpdateCommands();

        // Not awaited: the background sound runs alongside the spot loop and ends on its own or
        // through the run token.
        if (!BackgroundMediaPlayer.IsPlaying)
          PlayBackgroundSound(stopToken);
        // A view already zoomed in is first brought back to the whole image so the first zoom-in
        // starts from the full view.
        if (ZoomAnimator.ZoomFactor > 1.0)
        {
          if (stopToken.IsCancellationRequested)
            return;
          var brect = new Rect(0, 0, ScaledImageWidth, ScaledImageHeight);
          await ZoomingToRectAsync(brect, ZoomOutAnimationDuration,stopToken);
        }
        UpdateCommands();

        HideSoundPoints = true;
        if (IsFullPlay)
        {
          // Each pass performs one item and then advances by NextSoundItem, or by the recorded
          // skip direction when the spot was cancelled; a null current item ends the loop.
          CurrentSoundItem = OrderedSoundItems.FirstOrDefault();
          while (CurrentSoundItem != null)
            try
            {
              var firstSoundItem = CurrentSoundItem;
              if (stopToken.IsCancellationRequested)
                return;
              // When the very first item is a first spot rather than an intro, the sequence waits
              // an extra IntroOrSpotSoundPlayDelay before starting it.
              if (ReferenceEquals(firstSoundItem, OrderedSoundItems.FirstOrDefault()) && firstSoundItem.IsFirstSpot)
                await Task.Delay(IntroOrSpotSoundPlayDelay, stopToken);
              // A linked source lets Next/Prev cancel only this spot while Stop, through the link,
              // also cancels it.
              using (_spotStopCts = CancellationTokenSource.CreateLinkedTokenSource(stopToken))
              {
                await PerformSoundSpot(firstSoundItem, _spotStopCts.Token);
                if (!_spotStopCts.IsCancellationRequested)
                  CurrentSoundItem = this.NextSoundItem;
                else
                {
                  // After a skip the spot may still be zoomed or dimmed, so it is zoomed out
                  // before moving on; intros never zoom.
                  if (!firstSoundItem.IsIntro)
                    await DoZoomOut(firstSoundItem, stopToken);
                  switch (_skipDirection)
                  {
                    case SkipDirection.Next:
                      CurrentSoundItem = this.NextSoundItem;
                      _skipDirection = SkipDirection.None;
                      break;
                    case SkipDirection.Previous:
                      CurrentSoundItem = this.PrevSoundItem;
                      _skipDirection = SkipDirection.None;
                      break;
                    // None here means the run token, not a skip, cancelled the spot; the stop
                    // check below then returns.
                    case SkipDirection.None:
                      break;
                    default:
                      throw new ArgumentOutOfRangeException();
                  }
                }
              }
              // Cleared after the using has disposed it, so Next/Prev see no running spot between
              // items.
              _spotStopCts = null;
              if (stopToken.IsCancellationRequested)
                return;                
            }
            catch (OperationCanceledException)
            {
              // A cancellation escaping PerformSoundSpot, such as the first-spot delay, resets the
              // caption, dimming and zoom state; the loop then repeats and returns on the stop
              // check.
              SpotTextVM.SetShowTextForATime(false, -1, stopToken);
              SpotDimmingType = SpotDimmingType.None;
              CurrentSoundItem.IsDimming = false;
              CurrentSoundItem.SoundItemZoomState = SoundItemZoomState.UnZoomed;
            }
        }
        
        if (stopToken.IsCancellationRequested)
          return;

        // Fades the background out over one second and waits for the fade before the finally block
        // resets the zoom and shows the credits.
        BackgroundMediaPlayer.FadeVolume(BackgroundMediaPlayer.Volume, 0d, BackgroudSoundFadeOutDuration);
        await Task.Delay(BackgroudSoundFadeOutDuration);
      }
      catch (Exception)
      {
        
      }
      finally
      {
        // Runs after a natural end, a Stop or an exception: resets the zoom, shows the credits
        // only if not stopped, stops the background and returns the UI to idle.
        if (ZoomAnimator.State != ZoomAnimatorState.Reset)
          ZoomAnimator.Reset();
        if (!stopToken.IsCancellationRequested)
          await _creditsVM.ShowCredits(_albumWalkTapFile?.Story?.Creator, CreditsDuration, stopToken);
        IsFullPlay = false;
        ShowPlayerButtons = true;
        HideSoundPoints = false;
        BackgroundMediaPlayer.Stop();
        CanBeMoved = false;
        CurrentSoundItem = null;
        UpdateCommands();
      }
    }
    /// <summary>
    /// Undoes a spot's zoom after a skip: it hides the caption, removes the dimming and animates
    /// out. When called from the play loop, CurrentSoundItem still equals soundItem, so the target
    /// is the spot's own rectangle widened by 20%.
    /// </summary>
    private async Task DoZoomOut(SoundItemVM soundItem,CancellationToken stopToken)
    {
      using (_zoomOutCts = CancellationTokenSource.CreateLinkedTokenSource(stopToken))
      {
        var token = _zoomOutCts.Token;
        if (soundItem.SoundItemZoomState != SoundItemZoomState.UnZoomed)
          try
          {
            soundItem.SoundItemZoomState = SoundItemZoomState.UnZooming;
            SpotTextVM.SetShowTextForATime(false, -1, token);
            soundItem.IsDimming = false;
            SpotDimmingType = SpotDimmingType.None;
            // Only the run token aborts before the animation; a skip cancelling _zoomOutCts during
            // the animation is caught, leaving the state at UnZooming because the next assignment
            // is skipped.
            stopToken.ThrowIfCancellationRequested();

            var rect = CurrentSoundItem != null
              ?CalculateSpotsRect(soundItem, CurrentSoundItem)
              : new Rect(0, 0, ScaledImageWidth, ScaledImageHeight);
            await ZoomingToRectAsync(rect, ZoomOutAnimationDuration,token);
            soundItem.SoundItemZoomState = SoundItemZoomState.UnZoomed;
          }
          catch (OperationCanceledException)
          {

          }
      }
      // Cleared once the using has disposed it; Next/Prev reach it only through a null-conditional
      // call.
      _zoomOutCts = null;
    }
    /// <summary>
    /// Performs one item. For a non-intro it sets the spot marker and caption, starts the zoom-in,
    /// dims and shows the text; for every item it waits, plays the audio, and then a non-intro
    /// zooms out to frame the next spot or the whole image. Each step first waits out a pause and
    /// checks cancellation.
    /// </summary>
    private async Task PerformSoundSpot(SoundItemVM soundItem,CancellationToken token)
    {
      // An item not in the current play order is skipped silently.
      if (soundItem == null
          || OrderedSoundItems == null
          || OrderedSoundItems.Count <= 0
          || !OrderedSoundItems.Contains(soundItem))
        return;
      try
      {
        token.ThrowIfCancellationRequested();
        if (!soundItem.IsIntro)
        {
          token.ThrowIfCancellationRequested();
          if (_spotMediaPlayer.IsPaused)
            await _spotMediaPlayer.PausedWaitTask;

          token.ThrowIfCancellationRequested();

          var zoomAnimationTime = soundItem.IsFirstSpot ? FirstZoomInAnimationDuration : ZoomInAnimationDuration;
          // X/Y are the top-left of the spot's bounding square, so adding Radius gives its centre.
          SpotPoint = new Point(soundItem.X + soundItem.Radius, soundItem.Y + soundItem.Radius);
          SpotPointRadius = soundItem.Radius;
          SpotTextVM.SetText(soundItem);
          // The title position must be computed after SetText, since placement uses the text's
          // measured width and height.
          var titlePosition = this.CalculateTitlePosition(soundItem);
          SpotTextVM.SetPosition(titlePosition);


          token.ThrowIfCancellationRequested();
          var rect = this.CalculateSpotRect(soundItem);
          // Not awaited, so the caption, dimming and delay proceed while the zoom animates. The
          // continuation runs on the thread pool only when the animation ran to completion, and
          // only then marks the spot Zoomed.
          ZoomingToRectAsync(rect, zoomAnimationTime,token)
            .ContinueWith(task =>
            {
              if (task.IsFaulted)
                throw task.Exception;
              if (task.IsCanceled)
                throw new TaskCanceledException();
              soundItem.SoundItemZoomState = SoundItemZoomState.Zoomed;
            }, token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
          
          soundItem.SoundItemZoomState = SoundItemZoomState.Zooming;
          soundItem.IsDimming = true;
          // One non-intro spot dims the whole spot; otherwise the first non-intro uses
          // RightBottomSpot, the last LeftTopSpot and any in between LeftBottomSpot. Example with
          // three spots: RightBottom, LeftBottom, LeftTop. IsFirstSpot/IsLastSpot test
          // CurrentSoundItem, which the loop sets to this item.
          SpotDimmingType = OrderedSoundItems.Count(b => !b.IsIntro) == 1
            ? SpotDimmingType.WholeSpot
            : IsFirstSpot
              ? SpotDimmingType.RightBottomSpot
              : IsLastSpot
                ? SpotDimmingType.LeftTopSpot
                : SpotDimmingType.LeftBottomSpot;
          if (ReferenceEquals(soundItem, OrderedSoundItems.FirstOrDefault()) && soundItem.IsFirstSpot)
            await Task.Delay(IntroOrSpotSoundPlayDelay, token);
          token.ThrowIfCancellationRequested();
          if (soundItem.MPEG4Info?.Duration.TotalMilliseconds > MaxSpotTextShowDuration)
            SpotTextVM.SetShowTextForATime(true, MaxSpotTextShowDuration, token);
          else
            SpotTextVM.SetShowTextForATime(true, -1, token);
        }
        // Each wait on PausedWaitTask holds the sequence at this step while the spot player is
        // paused.
        if (_spotMediaPlayer.IsPaused)
          await _spotMediaPlayer.PausedWaitTask;
        token.ThrowIfCancellationRequested();
        await Task.Delay(IntroOrSpotSoundPlayDelay, token);
        if (_spotMediaPlayer.IsPaused)
          await _spotMediaPlayer.PausedWaitTask;
        token.ThrowIfCancellationRequested();
        await PlaySoundItem(soundItem, token);
        if (_spotMediaPlayer.IsPaused)
          await _spotMediaPlayer.PausedWaitTask;
        token.ThrowIfCancellationRequested();
        if (!soundItem.IsIntro)
        {
          soundItem.SoundItemZoomState = SoundItemZoomState.UnZooming;
          SpotTextVM.SetShowTextForATime(false, -1, token);
          soundItem.IsDimming = false;
          SpotDimmingType = SpotDimmingType.None;
          // The last item in play order gets the 4000 ms zoom-out; every other item uses 1500 ms.
          var zoomAnimationTime = ReferenceEquals(soundItem, OrderedSoundItems.LastOrDefault())
            ? LastZoomInAnimationDuration
            : ZoomOutAnimationDuration;
          token.ThrowIfCancellationRequested();

          // Framing both this spot and the next makes the zoom-out travel towards the next spot;
          // after the last one it returns to the whole image.
          var rect = NextSoundItem != null
            ? CalculateSpotsRect(soundItem, this.NextSoundItem)
            : new Rect(0, 0, ScaledImageWidth, ScaledImageHeight) ;
          await ZoomingToRectAsync(rect, zoomAnimationTime,token);
          soundItem.SoundItemZoomState = SoundItemZoomState.UnZoomed;
        }
      }
      catch (OperationCanceledException)
      {
        // Halts the animator where it is; zoom and dim state are left for the caller's DoZoomOut
        // to undo.
        ZoomAnimator.Stop();
      }
      catch (Exception exception)
      {
      }
    }
    /// <summary>
    /// Allowed only while something plays, full play or background, and neither the spot player,
    /// when spots exist, nor the background player is already paused.
    /// </summary>
    private bool CanPauseExecute()
      => (IsFullPlay || (_backgroundMediaPlayer.IsPlaying))
         && (!SoundItems.Any() || !_spotMediaPlayer.IsPaused)
         && !_backgroundMediaPlayer.IsPaused;
    /// <summary>
    /// Pauses both players and the zoom; the sequence then holds on PausedWaitTask or the paused
    /// animation. Moving spots is disabled while paused.
    /// </summary>
    private void PauseExecute()
    {
      var token = _stopCts.Token;
      SpotMediaPlayer.Pause(token);
      BackgroundMediaPlayer.Pause(token);
      ZoomAnimator.Pause();
      CanBeMoved = false;
      UpdateCommands();
    }

    /// <summary>
    /// Play wins when both are allowed, so the toggle resumes a paused run rather than pausing it
    /// again.
    /// </summary>
    private void PlayPauseExecute()
    {
      if (CanPlayExecute())
      {
        this.PlayExecute();
        return;
      }
      if (CanPauseExecute())
      {
        this.PauseExecute();
      }
    }
    private bool CanStopExecute()
      => IsFullPlay 
         || SoundItems.Any(b => b.IsPlaying) 
         || _backgroundMediaPlayer.IsPlaying 
         || _backgroundMediaPlayer.IsPaused;
    /// <summary>
    /// Stops the animation, cancels the run token so every awaiting step unwinds, then stops and
    /// closes both players and clears each item's playing, dimming and zoom state. Exceptions are
    /// swallowed and the finally block always restores the idle UI.
    /// </summary>
    private void StopExecute()
    {
      try
      {
        ZoomAnimator.Stop();
        _stopCts?.Cancel();
        SpotMediaPlayer.Stop();
        SpotMediaPlayer.Close();
        BackgroundMediaPlayer.Stop();
        BackgroundMediaPlayer.Close();
        foreach (var t in SoundItems)
        {
          t.IsPlaying = false;
          t.IsDimming = false;
          SpotDimmingType = SpotDimmingType.None;
          t.SoundItemZoomState = SoundItemZoomState.UnZoomed;
        }
      }
      catch (Exception exception)
      {
      }
      finally
      {
        IsFullPlay = false;
        ShowPlayerButtons = true;
        // Hides the caption with no token, since the run token has just been cancelled.
        SpotTextVM.SetShowTextForATime(false, -1);
        SpotDimmingType = SpotDimmingType.None;
        UpdateCommands();

      }
    }
    /// <summary>
    /// Only acts while a spot is running. If the current spot is zooming out, only that animation
    /// is cut short; otherwise the direction is recorded, the spot token cancelled, and the spot
    /// audio stopped so the awaited playback returns.
    /// </summary>
    private void NextExecute()
    {
      if(_spotStopCts == null)
        return;

      if (IsFullPlay && (CurrentSoundItem.SoundItemZoomState == SoundItemZoomState.UnZooming))
      {
        _zoomOutCts?.Cancel();
        return;
      }
      _skipDirection = SkipDirection.Next;
      _spotStopCts?.Cancel();
      SpotMediaPlayer.Stop();
      SpotMediaPlayer.Close();
    }
    private bool CanNextExecute()
    {
      // Skipping requires an active, unpaused run and a running spot.
      if (!CanPauseExecute())
        return false;
      if (_spotStopCts == null)
        return false;

      var csi = CurrentSoundItem;
      var items = OrderedSoundItems;
      if (items.Count <= 0)
        return false;
      var i = items.IndexOf(csi);
      // True unless the current item is last. Example with three items: index 1 gives 1 < 2, true;
      // index 2 gives false.
      return i >= 0 && i < items.Count - 1;
    }
    private void PrevExecute()
    {
      if (_spotStopCts == null)
        return;

      if (IsFullPlay && (CurrentSoundItem.SoundItemZoomState == SoundItemZoomState.UnZooming))
      {
        _zoomOutCts?.Cancel();
        return;
      }
      _skipDirection = SkipDirection.Previous;
      _spotStopCts?.Cancel();
      SpotMediaPlayer.Stop();
      SpotMediaPlayer.Close();
    }
    private bool CanPrevExecute()
    {
      if (!CanPauseExecute())
        return false;
      if (_spotStopCts == null)
        return false;

      var csi = CurrentSoundItem;
      var items = OrderedSoundItems;
      if (items.Count <= 0)
        return false;
      var i = items.IndexOf(csi);
      // True for any current item after the first in play order.
      return i > 0 && i < items.Count;
    }

    /// <summary>
    /// Losing enabled state stops everything; regaining it starts nothing.
    /// </summary>
    private void EnableChangedExecute(bool isEnabled)
    {
      if (!isEnabled)
      {
        StopExecute();
      }
    }
    private bool CanLeftClickExecute()
      => CanStopExecute() || SoundItems.Any(b => b.IsFullScreen);
    /// <summary>
    /// When idle, a click selects the full-screen item, or clears the selection when none exists.
    /// During playback it shows the buttons, waits HideUnusedControlsAfterDelay, and hides them
    /// again if full play is still running.
    /// </summary>
    private async void LeftClickExecute()
    {
      if (!this.CanStopExecute())
      {
        OnSoundItemClick(SoundItems.FirstOrDefault(b => b.IsFullScreen));
        return;
      }
      this.ShowPlayerButtons = true;
      try
      {
        await _hideUnusedControlsDelay.StartNew();
      }
      catch
      {
        return;
      }
      if (IsFullPlay)
        this.ShowPlayerButtons = false;

    }
    private bool CanDoubleClickZoomExecute()
    {
      // Always false, so the command is disabled and DoubleClickZoomExecute is not reached through
      // it.
      return false;
    }
    /// <summary>
    /// Toggles between MaxZoomFactor and the unzoomed full view, allowing the image to be moved
    /// only while zoomed in.
    /// </summary>
    private async void DoubleClickZoomExecute()
    {
      if (this.ZoomAnimator.ZoomFactor < this.MaxZoomFactor)
      {
        this.ZoomAnimator.ZoomDuration = new Duration(TimeSpan.FromMilliseconds(ZoomInAnimationDuration));
        this.ZoomAnimator.ZoomFactor = this.MaxZoomFactor;
        await this.ZoomAnimator.BeginAsync();
        CanBeMoved = true;
      }
      else
      {
        CanBeMoved = false;
        this.ZoomAnimator.ZoomDuration = new Duration(TimeSpan.FromMilliseconds(ZoomOutAnimationDuration));
        this.ZoomAnimator.ZoomPoint = new Point(0, 0);
        this.ZoomAnimator.ZoomFactor = 1.0;
        await this.ZoomAnimator.BeginAsync();
      }
      UpdateCommands();
    }

    /// <summary>
    /// Converts milliseconds to a Duration; the overloads without a zoom value compute one from the
    /// rectangle.
    /// </summary>
    private Task ZoomingToRectAsync(Rect rect, long durationInMillis, CancellationToken token = default)
    {
      var time = new Duration(TimeSpan.FromMilliseconds(durationInMillis));
      return ZoomingToRectAsync(rect, time, token);
    }
    private Task ZoomingToRectAsync(Rect rect, Duration duration, CancellationToken token = default)
    {
      var zoom = this.CalculateRectZoomFactor(rect);
      return ZoomingToRectAsync(rect, zoom, duration, token);
    }
    private Task ZoomingToRectAsync(Rect rect, double zoom, long durationInMillis, CancellationToken token = default)
    {
      var time = new Duration(TimeSpan.FromMilliseconds(durationInMillis));
      return ZoomingToRectAsync(rect, zoom, time, token);
    }
    /// <summary>
    /// Centres on the rectangle's centre, clamped so the zoomed viewport stays within the image,
    /// then converts it to an offset from the image centre times zoom. Example with a 800x600
    /// player and image at zoom 2: the allowed range is x 200..600 and y 150..450, so a centre of
    /// (100,100) becomes (200,150) and the zoom point ((400-200)*2, (300-150)*2) = (400,300).
    /// </summary>
    private Task ZoomingToRectAsync(Rect rect, double zoom, Duration duration, CancellationToken token = default)
    {
      if (this.ZoomAnimator != null)
      {
        double x = rect.X + rect.Width / 2.0;
        double y = rect.Y + rect.Height / 2.0;
        double left = this.PlayerWidth / 2.0 / zoom;
        double top = this.PlayerHeight / 2.0 / zoom;
        double right = ScaledImageWidth - left;
        double bottom = ScaledImageHeight - top;
        // When the image is narrower than the viewport at this zoom the bounds cross: width 300,
        // player 800, zoom 1 gives left 400 and right -100, swapped to -100..400.
        if (right < left)
          Utils.Swap(ref left, ref right);
        if (bottom < top)
          Utils.Swap(ref top, ref bottom);
        if (x < left)
          x = left;
        if (x > right)
          x = right;
        if (y < top)
          y = top;
        if (y > bottom)
          y = bottom;
        x = (ScaledImageWidth / 2.0 - x) * zoom;
        y = (ScaledImageHeight / 2.0 - y) * zoom;
        var zp = new Point(x, y);
        this.ZoomAnimator.ZoomDuration = duration;
        this.ZoomAnimator.ZoomPoint = zp;
        this.ZoomAnimator.ZoomFactor = zoom;
        return this.ZoomAnimator.BeginAsync(token);
      }
      // With no animator there is nothing to animate, so the caller's await finishes at once.
      return Task.CompletedTask;
    }

    /// <summary>
    /// Frames two spots: their union is grown by 10% on each side (20% in all) and clipped to the
    /// image. Example: (100,100,50,50) and (300,100,50,50) unite to (100,100,250,50) and grow to
    /// (75,95,300,60).
    /// </summary>
    private Rect CalculateSpotsRect(SoundItemVM soundItem1,SoundItemVM soundItem2)
    {
      var soundItem1Rect = CalculateSpotRect(soundItem1);
      var soundItem2Rect = CalculateSpotRect(soundItem2);
      var unionRect = Rect.Union(soundItem1Rect, soundItem2Rect);
      var _w = unionRect.Width * 1.2;
      var _h = unionRect.Height * 1.2;
      var _x = unionRect.X - unionRect.Width * 0.1;
      var _y = unionRect.Y - unionRect.Height * 0.1;
      unionRect = new Rect(_x, _y, _w, _h);
      var screenRect = new Rect(0, 0, ScaledImageWidth, ScaledImageHeight);
      return Rect.Intersect(unionRect, screenRect);
    }
    /// <summary>
    /// Full-screen items frame the whole image; others use their bounding box clipped to the image.
    /// </summary>
    private Rect CalculateSpotRect(SoundItemVM soundItem)
    {
      Rect rct;
      var screenRect = new Rect(0, 0, ScaledImageWidth, ScaledImageHeight);
      if (soundItem.IsFullScreen)
        rct = screenRect;
      else
      {
        var x = soundItem.X;
        var y = soundItem.Y;
        var width = soundItem.Width;
        var height = soundItem.Height;
        var spotRect = new Rect(x, y, width, height);
        rct = Rect.Intersect(spotRect, screenRect);
      }
      return rct;
    }
    /// <summary>
    /// Fits the rectangle into the player, then halves the result so the target fills about half
    /// the view, clamped to 1..MaxZoomFactor. Example with a 800x600 player: a 100x100 rect gives
    /// min(8,6)/2 = 3; an 800x600 rect gives 0.5, raised to 1.
    /// </summary>
    private double CalculateRectZoomFactor(Rect rect)
    {
      var w = PlayerWidth / rect.Width;
      var h = PlayerHeight / rect.Height;
      var zoom = Math.Min(w, h) / 2.0;
      if (zoom > this.MaxZoomFactor)
        zoom = this.MaxZoomFactor;
      if (zoom < 1.0)
        zoom = 1.0;
      return zoom;
    }
    /// <summary>
    /// Predicts where the spot centre will appear after ZoomingToRectAsync, using the same viewport
    /// clamp, then places the caption's top-left beside the scaled circle and keeps it inside the
    /// player.
    /// </summary>
    private Point CalculateTitlePosition(SoundItemVM soundItem)
    {
      var rect = CalculateSpotRect(soundItem); 
      var zoom = CalculateRectZoomFactor(rect);
      
      // Starts from the player centre, where an unclamped zoom puts the spot.
      var screenCenterX = PlayerWidth / 2.0;
      var screenCenterY = PlayerHeight / 2.0;
      var left = PlayerWidth / 2.0 / zoom;
      var top = PlayerHeight / 2.0 / zoom;
      var right = ScaledImageWidth - left;
      var bottom = ScaledImageHeight - top;
      if (right < left)
        Utils.Swap(ref left, ref right);
      if (bottom < top)
        Utils.Swap(ref top, ref bottom);
      var spotPointX = soundItem.X + soundItem.Radius;
      var spotPointY = soundItem.Y + soundItem.Radius;
      // When the viewport is pinned at an image edge, the spot lands off centre by its distance
      // past the bound times zoom. Example: left 200, spot x 120, zoom 2, player width 800 gives
      // 400 - 80*2 = 240.
      if (spotPointX < left)
      {
        spotPointX = left - spotPointX;
        screenCenterX -= spotPointX * zoom;
      }
      // Here the difference is negative, so subtracting it moves the centre right.
      if (spotPointX > right)
      {
        spotPointX = right - spotPointX;
        screenCenterX -= spotPointX * zoom;
      }
      if (spotPointY < top)
      {
        spotPointY = top - spotPointY;
        screenCenterY -= spotPointY * zoom;
      }
      if (spotPointY > bottom)
      {
        spotPointY = bottom - spotPointY;
        screenCenterY -= spotPointY * zoom;
      }
      
      var textWidth = SpotTextVM.TextWidth;
      var textHeight = SpotTextVM.TextHeight;
      var scaledRadius = soundItem.Radius * zoom;
      // Tries below the circle first, then above, left, right, and finally inside its lower-left
      // area when the text fits within the scaled radius.
      if (screenCenterY + scaledRadius + textHeight <= PlayerHeight)
      {
        screenCenterY += scaledRadius;
        screenCenterX -= textWidth / 2.0;
      }
      else if (screenCenterY - scaledRadius - textHeight >= 0)
      {
        screenCenterY = screenCenterY - scaledRadius - textHeight;
        screenCenterX -= textWidth / 2.0;
      }
      else if (screenCenterX - scaledRadius - textWidth >= 0)
      {
        screenCenterX = screenCenterX - scaledRadius - textWidth;
        screenCenterY -= textHeight / 2.0;
      }
      else if (screenCenterX + scaledRadius + textWidth <= PlayerWidth)
      {
        screenCenterX += scaledRadius;
        screenCenterY -= textHeight / 2.0;
      }
      else if (textWidth <= scaledRadius && textHeight <= scaledRadius)
      {
        screenCenterX -= scaledRadius;
        screenCenterY = screenCenterY + scaledRadius - textHeight;
      }
      // Final clamp keeps the text inside the player even if that makes it overlap the spot.
      if (screenCenterX < 0)
      {
        screenCenterX = 0;
      }
      if (screenCenterX + textWidth > PlayerWidth)
      {
        screenCenterX = PlayerWidth - textWidth;
      }
      if (screenCenterY < 0)
      {
        screenCenterY = 0;
      }
      if (screenCenterY + textHeight > PlayerHeight)
      {
        screenCenterY = PlayerHeight - textHeight;
      }
      return new Point(screenCenterX, screenCenterY);
    }
    

    /// <summary>
    /// Refreshes enablement for the commands whose conditions depend on play state; IsEnabled,
    /// LeftClick and PlayPause are not refreshed here.
    /// </summary>
    private void UpdateCommands()
    {
      _playCommand.RaiseCanExecuteChanged();
      _pauseCommand.RaiseCanExecuteChanged();
      _stopCommand.RaiseCanExecuteChanged();
      _doubleClickZoomCommand.RaiseCanExecuteChanged();
      _prevCommand.RaiseCanExecuteChanged();
      _nextCommand.RaiseCanExecuteChanged();
    }
    /// <summary>
    /// Copies the file into memory and decodes from that copy, so the file stream is closed once
    /// the using ends. A missing path sets PhotoImage to null, and any failure does the same.
    /// </summary>
    private void GetPhoto()
    {
      try
      {
        var fileName = _albumWalkTapFile.ImageFilePath;
        if (string.IsNullOrWhiteSpace(fileName) || !FileUtils.Exists(fileName))
        {
          PhotoImage = null;
          return;
        }
        _photoImageStream?.Dispose();
        _photoImageStream = null;

        _photoImageStream = new MemoryStream();
        using (var stream = File.OpenRead(fileName))
        {
          stream.Seek(0, SeekOrigin.Begin);
          stream.CopyTo(_photoImageStream);
        }
        // CopyTo leaves the memory stream at its end, so it is rewound before decoding.
        _photoImageStream.Seek(0, SeekOrigin.Begin);
        var bi = new BitmapImage();
        bi.BeginInit();
        bi.StreamSource = _photoImageStream;
        bi.EndInit();
        PhotoImage = bi;
        
        // A new image changes the fit scale and every spot position.
        ReScaleImage();
      }
      catch (Exception exception)
      {
        PhotoImage = null;
      }
    }
    /// <summary>
    /// Fits the photo using the smaller ratio, so the whole image shows: a 800x600 player and
    /// 4000x2000 photo give 0.2 against 0.3, hence 0.2 and a scaled size of 800x400.
    /// </summary>
    private void ReScaleImage()
    {
      if(PhotoImage == null 
          || Math.Abs(PhotoImage.PixelWidth) < double.Epsilon 
          || Math.Abs(PhotoImage.PixelHeight) < double.Epsilon)
        return;

      var widthscale = PlayerWidth / PhotoImage.PixelWidth;
      var heightscale = PlayerHeight / PhotoImage.PixelHeight;
      OriginalScale = heightscale < widthscale ? heightscale : widthscale;
      ScaledImageWidth = PhotoImage.PixelWidth * OriginalScale;
      ScaledImageHeight = PhotoImage.PixelHeight * OriginalScale;

      // Outside full play the zoom is reset; during play it is kept so the zoomed spot can be
      // re-targeted below.
      if (IsFullPlay == false)
        this.ZoomAnimator.Reset();
      foreach (var soundItem in SoundItems)
      {
        // Relative spot values are fractions of the longer scaled side k, and X/Y become the
        // top-left of the circle's square. Example: k 800, RawRadius 0.05 and RawX 0.5 give r 40
        // and x 360.
        var k = ScaledImageWidth > ScaledImageHeight ? ScaledImageWidth : ScaledImageHeight;
        var r = k * soundItem.RawRadius;
        var x = soundItem.RawX * k - r;
        var y = soundItem.RawY * k - r;
        soundItem.X = x;
        soundItem.Y = y;
        soundItem.Radius = r;
        // A zoomed spot is re-framed at the current zoom factor, and its caption moved, without
        // waiting for the animation.
        if (soundItem.SoundItemZoomState == SoundItemZoomState.Zoomed)
        {
          var newPosition = CalculateTitlePosition(soundItem);
          SpotTextVM.SetPosition(newPosition);
          var rect = CalculateSpotRect(soundItem);
          var zoom = ZoomAnimator.ZoomFactor;
          ZoomingToRectAsync(rect, zoom, ZoomOutAnimationDuration);
        }

        // Any spot that is not unzoomed moves the shared spot marker; with several such spots, the
        // last one wins.
        if (soundItem.SoundItemZoomState == SoundItemZoomState.UnZoomed)
          continue;
        SpotPoint = new Point(soundItem.X + soundItem.Radius, soundItem.Y + soundItem.Radius);
        SpotPointRadius = soundItem.Radius;
      }
    }
    /// <summary>
    /// Rebuilds SoundItems from the story's spots. HasSound becomes true when there is a background
    /// sound or any spot. A null story returns before the clear, leaving the old items.
    /// </summary>
    private void GetAudio()
    {
      var story = _albumWalkTapFile?.Story;
      if (story == null)
        return;
      try
      {
        SoundItems.Clear();
        if (story?.BackgroundSound != null)
          HasSound = true;
        bool hasSound = story?.Spots?.Any() ?? false;
        HasSound |= hasSound;
        if (!hasSound)
          return;
        foreach (var spot in story?.Spots)
        {
          var centerStr = spot.Center;
          var relativeRadius = spot.Radius;
          var playIndex = spot.PlayIdx;
          var name = spot.FirstName;
          var lastName = spot.LastName;
          var nickName = spot.NickName;
          var relation = spot.Relation;
          var id = spot.Id;
          var k = ScaledImageWidth > ScaledImageHeight ? ScaledImageWidth : ScaledImageHeight;
          var r = k * relativeRadius;
          // Strips the braces, splits on commas and parses invariantly: "{0.1,-0.2}" gives [0.1,
          // -0.2]. A parse failure throws to the outer catch, which ends the loop and keeps the
          // items already added.
          var center = centerStr.Trim('{').Trim('}').Split(',').Select(b => double.Parse(b, CultureInfo.InvariantCulture)).ToArray();
          if (center.Length < 2)
            continue;
          // Stored centres are relative to the image centre in units of k; adding half the image
          // extent per k shifts them to the top-left origin. Example: an 800x400 image with k 800
          // and centre {0.1,-0.2} gives x 0.6 and y 0.05; with radius 0.05, r is 40, so newx = 440
          // and newy = 0.
          var x = center[0] + ScaledImageWidth / k * 0.5;
          var y = center[1] + ScaledImageHeight / k * 0.5;
          var newx = x * k - r;
          var newy = y * k - r;
          var audioFilePath = _albumWalkTapFile.GetSpotAudioFilePath(id);
          var soundItemVM = new SoundItemVM(spot, x, y, relativeRadius, OnSoundItemClick, OnSoundItemDoubleClick,
            OnSoundItemMove, OnSoundItemResize);
          // A full-screen spot covers the whole scaled image, and its Radius is not set here.
          if (soundItemVM.IsFullScreen)
          {
            soundItemVM.X = 0;
            soundItemVM.Y = 0;
            soundItemVM.Height = ScaledImageHeight;
            soundItemVM.Width = ScaledImageWidth;
          }
          else
          {
            soundItemVM.X = newx;
            soundItemVM.Y = newy;
            soundItemVM.Radius = r;
          }
          soundItemVM.Name = name;
          soundItemVM.LastName = lastName;
          soundItemVM.NickName = nickName;
          soundItemVM.Relation = relation;
          soundItemVM.PlayIndex = playIndex;
          soundItemVM.Id = id;
          soundItemVM.SetAudioFile(audioFilePath);
          SoundItems.Add(soundItemVM);
        }
      }
      catch (Exception exception)
      {
      }
    }

    /// <summary>
    /// Enforces a single selection. A null argument clears all selections and notifies nobody.
    /// </summary>
    private void OnSoundItemClick(SoundItemVM soundItemVM)
    {
      foreach (var soundItem in SoundItems)
      {
        soundItem.IsSelected = false;
      }
      if(soundItemVM == null)
        return;

      soundItemVM.IsSelected = true;
      AWStorySpotSelectionChanged?.Invoke(soundItemVM.AwSpot.Id);
    }
    /// <summary>
    /// Ignored during full play. Any playback is stopped first, so double-clicking the item that
    /// was playing only stops it; otherwise that one item is played on a fresh token, since
    /// StopExecute left the old source cancelled.
    /// </summary>
    private async void OnSoundItemDoubleClick(SoundItemVM soundItemVM)
    {
      if (IsFullPlay)
        return;
      
      var isPlaying = soundItemVM.IsPlaying;

      if (CanStopExecute())
        StopExecute();
      if (isPlaying)
        return;

      if (_stopCts == null)
        _stopCts = new CancellationTokenSource();
      if (_stopCts.IsCancellationRequested)
      {
        _stopCts.Dispose();
        _stopCts = new CancellationTokenSource();
      }
      var token = _stopCts.Token;
      await PlaySoundItem(soundItemVM, token);

    }
    private void OnSoundItemMove(SoundItemVM soundItemVM, (double dx, double dy) changes)
    {
      var x = soundItemVM.X + changes.dx;
      var y = soundItemVM.Y + changes.dy;
      // X/Y are the top-left corner, so limiting x to -Radius through ScaledImageWidth-Radius
      // keeps the spot centre inside the image.
      if (x < -soundItemVM.Radius)
        x = -soundItemVM.Radius;
      if (y < -soundItemVM.Radius)
        y = -soundItemVM.Radius;
      if (x + soundItemVM.Radius > ScaledImageWidth)
        x = ScaledImageWidth - soundItemVM.Radius;
      if (y + soundItemVM.Radius > ScaledImageHeight)
        y = ScaledImageHeight - soundItemVM.Radius;
      soundItemVM.X = x;
      soundItemVM.Y = y;

      // Inverts the GetAudio mapping: the centre is divided by k, and half the image extent per k
      // is subtracted, giving the centre-relative string in the same "{x,y}" form GetAudio parses.
      var k = ScaledImageWidth > ScaledImageHeight ? ScaledImageWidth : ScaledImageHeight;
      var r = k * soundItemVM.RawRadius;
      soundItemVM.RawX = (x + r) / k;
      soundItemVM.RawY = (y + r) / k;

      var realX = soundItemVM.RawX - ScaledImageWidth / k * 0.5;
      var realY = soundItemVM.RawY - ScaledImageHeight / k * 0.5;
      var newPos = "{" + realX.ToString(CultureInfo.InvariantCulture) + "," + realY.ToString(CultureInfo.InvariantCulture) + "}";

      _albumWalkTapFile.SetStorySpotCenter(soundItemVM.AwSpot.Id, newPos, true);

    }
    private void OnSoundItemResize(SoundItemVM soundItemVM, (double dx, double dy) changes)
    {
      // Only dx is applied; the radius is clamped between 20 and half the longer image side, e.g.
      // 400 for an 800x400 image.
      var radius = soundItemVM.Radius + changes.dx; //use dx, because of proportional resize
      var minRadius = 20;
      if (radius < minRadius)
        radius = minRadius;
      if (radius > Math.Max(ScaledImageHeight, ScaledImageWidth) / 2)
        radius = Math.Max(ScaledImageHeight, ScaledImageWidth) / 2;
      if (Math.Abs(soundItemVM.Radius - radius) < double.Epsilon)
        return;

      soundItemVM.Radius = radius;

      // Recomputes the top-left from the unchanged RawX/RawY so the circle grows about its centre.
      var k = ScaledImageWidth > ScaledImageHeight ? ScaledImageWidth : ScaledImageHeight;
      var rawRadius = radius / k;
      soundItemVM.RawRadius = rawRadius;
      var r = k * rawRadius;
      var x = soundItemVM.RawX * k - r;
      var y = soundItemVM.RawY * k - r;
      soundItemVM.X = x;
      soundItemVM.Y = y;
      _albumWalkTapFile.SetStorySpotRadius(soundItemVM.AwSpot.Id, soundItemVM.RawRadius, true);

    }

    /// <summary>
    /// Plays one item's audio on the spot player and waits for it. In full play a missing file, or
    /// a cancelled open, still consumes MinSoundPlaybackDuration so the sequence timing holds. The
    /// item is marked as the only one playing, and skip buttons show only during full play.
    /// </summary>
    private async Task PlaySoundItem(SoundItemVM soundItemVM, CancellationToken token)
    {
      try
      {
        SpotMediaPlayer.Stop();
        SpotMediaPlayer.Close();
        var fileName = soundItemVM?.AudioFilePath;
        if (fileName == null || !FileUtils.Exists(fileName))
        {
          if (IsFullPlay)
            await Task.Delay(MinSoundPlaybackDuration, token);
          return;
        }
        await SpotMediaPlayer.Open(fileName, token);
        if (token.IsCancellationRequested)
        {
          if (IsFullPlay)
            await Task.Delay(MinSoundPlaybackDuration, token);
          return;
        }

        SpotMediaPlayer.Volume = _currentVolume;
        var mediaPlayTask = SpotMediaPlayer.Play(token);
        foreach (var t in SoundItems)
          t.IsPlaying = false;
        soundItemVM.IsPlaying = true;
        ShowSkipButtons = IsFullPlay;
        UpdateCommands();
        //for not full sound play, is needed wait, while song is played
        var stopWatch = new Stopwatch();
        stopWatch.Start();
        await mediaPlayTask;
        stopWatch.Stop();
        if (token.IsCancellationRequested)
          return;
        //for very short sounds delay is needed in order to reset and redraw spot
        if (stopWatch.ElapsedMilliseconds < MinSoundPlaybackDuration)
          await Task.Delay(MinSoundPlaybackDuration - (int) stopWatch.ElapsedMilliseconds, token);
      }
      catch (OperationCanceledException)
      {

      }
      catch (Exception exception)
      {
      }
      finally
      {
        // Runs even after cancellation or errors, so the item never stays marked as playing.
        soundItemVM.IsPlaying = false;
        ShowSkipButtons = true;
        UpdateCommands();
      }
    }
    /// <summary>
    /// Opens and plays the background file with the story's volume scaled by the current volume,
    /// then awaits the end and pads to MinSoundPlaybackDuration, or adds 500 ms for longer sounds:
    /// a 2000 ms sound waits another 5500 ms. Cancellation and errors are swallowed.
    /// </summary>
    private async Task PlayBackgroundSound(CancellationToken token)
    {
      var fileName = _albumWalkTapFile?.BackgroundAudioFilePath;
      var story = _albumWalkTapFile?.Story;
      try
      {
        BackgroundMediaPlayer.Stop();
        BackgroundMediaPlayer.Close();
        if (fileName == null || !FileUtils.Exists(fileName) || token.IsCancellationRequested)
        {
          UpdateCommands();
          return;
        }

        await BackgroundMediaPlayer.Open(fileName, token);
        
        if (token.IsCancellationRequested)
        {
          UpdateCommands();
          return;
        }

        // Looping requires both spots and the story's loop option, so a background-only story
        // plays once.
        BackgroundMediaPlayer.Loop = SoundItems.Any() && story?.LoopOption != null && story.LoopOption;
        BackgroundMediaPlayer.Volume = (story?.BackgroundSound?.Volume ?? 1.0) * _currentVolume;

        var mediaPlayTask = BackgroundMediaPlayer.Play(token);
        UpdateCommands();
        //for not full sound play, is needed wait, while song is played
        var stopWatch = new Stopwatch();
        stopWatch.Start();
        await mediaPlayTask;
        stopWatch.Stop();
        //for very short sounds delay is needed in order to reset and redraw spot
        if (stopWatch.ElapsedMilliseconds < MinSoundPlaybackDuration)
          await Task.Delay(MinSoundPlaybackDuration - (int) stopWatch.ElapsedMilliseconds, token);
        else
          await Task.Delay(500, token);
      }
      catch (OperationCanceledException)
      {

      }
      catch (Exception exception)
      {
      }
      UpdateCommands();

    }

    /// <summary>
    /// Selects a spot by Id from outside. An unknown Id reports null to the callback but leaves any
    /// existing selection flags unchanged.
    /// </summary>
    public void SelectAWSpot(string spotId)
    {
      var soundItem = SoundItems.FirstOrDefault(b => b.AwSpot.Id == spotId);
      if (soundItem == null)
      {
        AWStorySpotSelectionChanged?.Invoke(null);
        return;
      }

      OnSoundItemClick(soundItem);
    }
    #endregion

    #region Release Dispose Pattern
    private void ReleaseUnmanagedResources()
    {
    }
    /// <summary>
    /// Disposes the assigned tap file as well, so the view model owns it once assigned; the
    /// finalizer path runs only ReleaseUnmanagedResources.
    /// </summary>
    private void Dispose(bool disposing)
    {
      ReleaseUnmanagedResources();
      if (disposing)
      {
        _albumWalkTapFile?.Dispose();
        _zoomAnimator?.Dispose();
        _stopCts?.Dispose();
        _spotStopCts?.Dispose();
        _zoomOutCts?.Dispose();
        _photoImageStream?.Dispose();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~AlphaMediaPlayerWpfVM()
    {
      Dispose(false);
    }
    #endregion
  }
}
