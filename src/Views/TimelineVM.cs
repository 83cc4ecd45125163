/*
 * Holds the playback position and duration of a recording and formats them for binding as a
 * minutes:seconds readout, such as 1:15/3:05.
 */
using System;
using System.Windows;
using FTM.Shared.ViewModels;

namespace FTM.Media.Views
{
  public class TimelineVM : ViewModelBase, ITimelineVM
  {
    private TimeSpan _position;
    private Duration _duration;
    private bool _isVisible;

    public bool IsVisible
    {
      get { return _isVisible; }
      set
      {
        if (_isVisible == value)
        {
          return;
        }

        _isVisible = value;
        RaisePropertyChanged();
      }
    }

    public TimeSpan Position
    {
      get { return _position; }
      set
      {
        if (_position == value)
        {
          return;
        }

        _position = value;
        // Only TimelineText is announced here, not Position itself.
        RaisePropertyChanged(nameof(TimelineText));
      }
    }

    public Duration Duration
    {
      get { return _duration; }
      set
      {
        if (_duration == value)
        {
          return;
        }

        _duration = value;
        RaisePropertyChanged(nameof(TimelineText));
      }
    }

    /// <summary>
    /// Only the Minutes and Seconds components are shown, so 1 h 2 min 3 s reads 2:03. A Duration
    /// without a TimeSpan, such as Automatic, reads 0:00.
    /// </summary>
    public string TimelineText => $"{Position.Minutes}:{Position.Seconds:00}/" + (Duration.HasTimeSpan ? $"{Duration.TimeSpan.Minutes}:{Duration.TimeSpan.Seconds:00}" : $"0:00");

    public TimelineVM()
    {
      Position = TimeSpan.Zero;
      Duration = new Duration(TimeSpan.Zero);
    }
  }
}
