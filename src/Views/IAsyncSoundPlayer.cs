/*
 * Contract for an asynchronous audio player: opening, playing and pausing take a cancellation
 * token, and state, volume, looping and the timeline are exposed as properties.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace FTM.Media.Views
{
    public interface IAsyncSoundPlayer
    {
        SoundPlayerState State { get; }
        bool IsPlaying { get; }
        bool IsPaused { get; }
        bool Loop { get; set; }
        double Volume { get; set; }
        void FadeVolume(double from, double to, int durationInMilliseconds);
        Task<bool> Open(string audioFilePath, CancellationToken token);
        void Close();
        Task Play(CancellationToken token);
        void Stop();
        Task Pause(CancellationToken token);
        Task PausedWaitTask { get; }

        ITimelineVM Timeline { get; }
    }

    /// <summary>
    /// Each state is its own bit, so states can be combined and tested with HasFlag; for example,
    /// Opened | Paused is 0x0014. No member has the value zero.
    /// </summary>
    [Flags]
    public enum SoundPlayerState
    {
        JustCreated = 0x0001,
        Opening = 0x0002,
        Opened = 0x0004,
        Playing = 0x0008,
        Paused = 0x0010,
        Stopped = 0x0020,
        Ended = 0x0040,
        Closed = 0x0080,
        Failed = 0x0100,
    }
}
