/*
 * View model for one clickable sound spot on a photo. It keeps the spot's raw coordinates and
 * radius, its current centre and size, its play and selection flags, and its audio file with
 * parsed media info. Clicks, double-clicks, moves and resizes arrive as commands and are passed,
 * together with this item, to callbacks that the owner supplies at construction; the owner decides
 * what they do. Clicks made while moving are dropped. Area and Bounds are derived from the current
 * centre and size.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.AlbumWalk.Interfaces;
using FTM.Shared.ViewModels;
using MPEG4;

namespace FTM.Media.Views
{
  [DebuggerDisplay("Index:{" + nameof(PlayIndex) +
                   "} State:{" + nameof(SoundItemZoomState) +
                   "} IsPlaying:{" + nameof(IsPlaying) +
                   "} IsDimming:{" + nameof(IsDimming) + "}")]
  public class SoundItemVM : ViewModelBase
  {
    /// <summary>
    /// These are the owner's callbacks. Any of them may be null, and then the matching command does
    /// nothing.
    /// </summary>
    private readonly Action<SoundItemVM> _clickAction;
    private readonly Action<SoundItemVM> _doubleClickAction;
    private readonly Action<SoundItemVM, (double, double)> _onMoveAction;
    private readonly Action<SoundItemVM, (double, double)> _onResizeAction;
    private double _x;
    private double _y;
    private double _height;
    private double _width;
    private bool _isPlaying;
    private bool _isDimming;
    private bool _isSelected;

    /// <summary>
    /// Typed relay commands: the bool parameter flags an ongoing move, and the tuple carries the
    /// change pair.
    /// </summary>
    private readonly RelayCommand<bool> _leftClickCommand;
    private readonly RelayCommand<bool> _doubleClickCommand;
    private readonly RelayCommand<(double, double)> _onMoveCommand;
    private readonly RelayCommand<(double, double)> _onResizeCommand;
    private double _radius;

    public IAWSpot AwSpot { get; }

    /// <summary>
    /// The raw values are kept apart from X, Y and Radius, which are set separately.
    /// </summary>
    public double RawX { get; set; }

    public double RawY { get; set; }

    public double RawRadius { get; set; }

    public double X
    {
      get { return _x; }
      set
      {
        // double.Epsilon is the smallest positive double, so only an identical value skips the
        // change notification.
        if (Math.Abs(_x - value) < double.Epsilon)
        {
          return;
        }

        _x = value;
        RaisePropertyChanged();
      }
    }

    public double Y
    {
      get { return _y; }
      set
      {
        if (Math.Abs(_y - value) < double.Epsilon)
        {
          return;
        }

        _y = value;
        RaisePropertyChanged();
      }
    }

    public double Height
    {
      get { return _height; }
      set
      {
        // Height and Width always notify, even when unchanged, and also refresh Area.
        _height = value;
        RaisePropertyChanged();
        RaisePropertyChanged(nameof(Area));
      }
    }

    public double Width
    {
      get { return _width; }
      set
      {
        _width = value;
        RaisePropertyChanged();
        RaisePropertyChanged(nameof(Area));
      }
    }

    public int PlayIndex { get; set; }

    /// <summary>
    /// A negative raw radius marks the intro spot; IsFullScreen tests the same condition.
    /// </summary>
    public bool IsIntro => RawRadius < 0;

    public bool IsFullScreen => IsIntro || RawRadius < 0;

    public bool IsFirstSpot => PlayIndex == 1;

    public double Radius
    {
      get { return _radius; }
      set
      {
        _radius = value;
        // Radius sets a square of its diameter: radius 10 gives 20 by 20 and an Area of 400.
        Height = _radius * 2;
        Width = _radius * 2;
      }
    }

    public string Name { get; set; }

    public string LastName { get; set; }

    public string NickName { get; set; }

    public string Relation { get; set; }

    public string Id { get; set; }

    public string AudioFilePath { get; private set; }

    public IMPEG4Info MPEG4Info { get; private set; }

    public Point CenterPoint => new Point(X, Y);

    /// <summary>
    /// Bounds is centred on X, Y: at (50, 40) with a size of 20 by 20, it is Rect(40, 30, 20, 20).
    /// </summary>
    public Rect Bounds => new Rect(X - Width / 2, Y - Height / 2, Width, Height);

    public double Area => Width * Height;

    public bool IsPlaying
    {
      get { return _isPlaying; }
      set
      {
        if (_isPlaying == value)
        {
          return;
        }

        _isPlaying = value;
        RaisePropertyChanged();
      }
    }

    public bool IsDimming
    {
      get { return _isDimming; }
      set
      {
        if (_isDimming == value)
        {
          return;
        }

        _isDimming = value;
        RaisePropertyChanged();
      }
    }

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        if (_isSelected == value)
        {
          return;
        }

        _isSelected = value;
        RaisePropertyChanged();
      }
    }

    public ICommand LeftClickCommand => _leftClickCommand;

    public ICommand DoubleClickCommand => _doubleClickCommand;

    public ICommand OnMoveCommand => _onMoveCommand;

    public ICommand OnResizeCommand => _onResizeCommand;

    public SoundItemZoomState SoundItemZoomState { get; set; }

    public SoundItemVM(IAWSpot awSpot, double rawX, double rawY, double rawRadius,
      Action<SoundItemVM> clickAction, Action<SoundItemVM> doubleClickAction, 
      Action<SoundItemVM, (double, double)> onMoveAction, Action<SoundItemVM, (double, double)> onResizeAction)
    {
      AwSpot = awSpot;
      RawX = rawX;
      RawY = rawY;
      RawRadius = rawRadius;
      SoundItemZoomState = SoundItemZoomState.UnZoomed;

      _clickAction = clickAction;
      _doubleClickAction = doubleClickAction;
      _onMoveAction = onMoveAction;
      _onResizeAction = onResizeAction;
      _leftClickCommand = new RelayCommand<bool>(LeftClick);
      _doubleClickCommand = new RelayCommand<bool>(DoubleClick);
      _onMoveCommand = new RelayCommand<(double, double)>(OnMove);
      _onResizeCommand = new RelayCommand<(double, double)>(OnResize);
    }

    private void LeftClick(bool isMoving)
    {
      // A click reported while the spot is moving is ignored.
      if (isMoving == false)
      {
        _clickAction?.Invoke(this);
      }
    }

    private void DoubleClick(bool isMoving)
    {
      if (isMoving == false)
      {
        _doubleClickAction?.Invoke(this);
      }
    }

    /// <summary>
    /// Move and resize pass the change pair on unaltered, and the owner applies it.
    /// </summary>
    private void OnMove((double, double) changes)
    {
      _onMoveAction?.Invoke(this, changes);
    }

    private void OnResize((double, double) changes)
    {
      _onResizeAction?.Invoke(this, changes);
    }

    public void SetAudioFile(string audioFilePath)
    {
      // The path is stored even when the file is missing. MPEG4Info is read only for an existing
      // file; a missing file or a failed read leaves it null.
      this.AudioFilePath = audioFilePath;
      MPEG4Info = null;

      try
      {
        if (FileUtils.Exists(audioFilePath))
        {
          MPEG4Info = MPEG4MovieInfo.ReadMovieInfo(audioFilePath);
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
