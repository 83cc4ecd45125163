/*
 * Playback timeline state: a position, a WPF Duration that may also be Automatic or Forever, and
 * display text.
 */
using System;
using System.Windows;

namespace FTM.Media.Views
{
    public interface ITimelineVM
    {
        bool IsVisible { get; set; }
        TimeSpan Position { get; set; }
        Duration Duration { get; set; }
        string TimelineText { get; }
    }
}
