/*
 * Wraps a WPF MediaPlayer so that opening, playing and pausing each return a task: Open yields
 * whether the media opened, Play completes when playback ends, stops or is cancelled, and Pause
 * completes when the pause is left. Each wait is an infinite delay that ends when a private
 * cancellation source is cancelled, which player events, external tokens, Stop, Close and later
 * calls do. After a player failure the Failed flag stays in State and playback runs on a stopwatch
 * measured against the duration read from the MPEG-4 file. Continuations and polling loops run on
 * the caller's synchronization context, so calls belong on the UI thread.
 */
using Microsoft.Practices.CompositeUI.Utility;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Application = System.Windows.Forms.Application;
using CancellationTokenSource = System.Threading.CancellationTokenSource;

namespace FTM.Media.Views
{
    public class AsyncMediaPlayer : Animatable, IAsyncSoundPlayer
    {
        /// <summary>
        /// Registered as a dependency property so FadeVolume can animate it; changes reach the
        /// player through OnVolumeChanged, while the CLR Volume property reads and writes the
        /// player directly.
        /// </summary>
        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register(nameof(Volume), typeof(double), typeof(AsyncMediaPlayer),
                new PropertyMetadata(OnVolumeChanged)
            );

        /// <summary>
        /// Forwards each new animated or set value to the player's volume; other object types and
        /// non-double values are ignored.
        /// </summary>
        private static void OnVolumeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (!(obj is AsyncMediaPlayer sp)) return;
            if (args.NewValue is double value) sp.Volume = value;
        }

        private readonly MediaPlayer _mediaPlayer = new MediaPlayer();
        private MPEG4.MPEG4MovieInfo _mediaInfo;
        private Task _pausedWaitTask;
        private Task _playWaitTask;
        private Task<bool> _openedWaitTask;
        private Task _updateTimelineTask;
        /// <summary>
        /// One animation object is reused by every fade; FadeVolume overwrites its From, To and
        /// Duration before restarting it.
        /// </summary>
        private DoubleAnimation _volumeAnimation = new DoubleAnimation();

        private CancellationTokenSource _openWaitCts;
        private CancellationTokenSource _pauseWaitCts;
        private CancellationTokenSource _playWaitCts;

        private SoundPlayerState _state;

        /// <summary>
        /// Elapsed play time, used as the position while the Failed flag is set: Play starts it,
        /// Pause stops it, and Open, Stop and Close reset it.
        /// </summary>
        private Stopwatch _fakePlayingStopwatch = new Stopwatch();

        public SoundPlayerState State
        {
            get => _state;
            private set
            {
                _state = value;

                // Leaving the paused state cancels a pending pause wait so the task from Pause
                // completes; when no pause source exists, the ?? true skips the cancel.
                if (!_state.HasFlag(SoundPlayerState.Paused) && !(_pauseWaitCts?.IsCancellationRequested ?? true))
                {
                    _pauseWaitCts?.Cancel();
                }

                // Refreshes duration and position as soon as the media is marked opened, including
                // an Opened|Failed result.
                if (_state.HasFlag(SoundPlayerState.Opened))
                {
                    UpdateTimeline();
                }

                // The timeline is shown only while playing or paused.
                Timeline.IsVisible = _state.HasFlag(SoundPlayerState.Playing) || _state.HasFlag(SoundPlayerState.Paused);
            }
        }

        public bool IsPlaying => State.HasFlag(SoundPlayerState.Playing);

        public bool IsPaused => State.HasFlag(SoundPlayerState.Paused);

        public bool Loop { get; set; }

        public Task PausedWaitTask => _pausedWaitTask;

        public Task PlayWaitTask => _playWaitTask;

        public double Volume
        {
            get => _mediaPlayer.Volume;
            set => _mediaPlayer.Volume = value;
        }

        public ITimelineVM Timeline { get; }

        public AsyncMediaPlayer()
        {
            Timeline = new TimelineVM();
        }

        /// <summary>
        /// For example FadeVolume(0, 1, 500) ramps from silent to full over half a second; a new
        /// call replaces a running fade.
        /// </summary>
        public void FadeVolume(double from, double to, int durationInMilliseconds)
        {
            var duration = new Duration(TimeSpan.FromMilliseconds(durationInMilliseconds));
            _volumeAnimation.From = from;
            _volumeAnimation.To = to;
            _volumeAnimation.Duration = duration;
            BeginAnimation(VolumeProperty, _volumeAnimation);
        }

        /// <summary>
        /// Starts loading the file and returns a task that is true once MediaOpened or MediaFailed
        /// sets the Opened flag, and false if the wait is cancelled first by the token, a later
        /// Open or Close.
        /// </summary>
        public Task<bool> Open(string audioFilePath, CancellationToken token)
        {
            State = SoundPlayerState.Opening;

            // Cancelling the previous source ends any earlier open wait before a fresh source is
            // created for this one.
            _openWaitCts?.Cancel();
            _openWaitCts?.Dispose();
            _openWaitCts = new CancellationTokenSource();

            // The external token cancels whichever open source is current when it fires; the
            // registration is disposed when the wait finishes.
            var reg = token.Register(() =>
            {
                _openWaitCts?.Cancel();
            });

            _mediaInfo = null;
            // If the metadata cannot be read, _mediaInfo stays null, and failed playback then has
            // zero duration and a zero total length.
            try
            {
                _mediaInfo = MPEG4.MPEG4MovieInfo.ReadMovieInfo(audioFilePath);
            }
            catch (Exception)
            {
                // ignored
            }

            // UriKind.Absolute means a relative path throws UriFormatException here, before the
            // player is opened.
            var uri = new Uri(audioFilePath, UriKind.Absolute);
            _mediaPlayer.Open(uri);
            _fakePlayingStopwatch.Reset();

            //release prev
            if (_playWaitTask?.Status == TaskStatus.RanToCompletion
                        || _playWaitTask?.Status == TaskStatus.Faulted
                        || _playWaitTask?.Status == TaskStatus.Canceled)
            {
                _playWaitTask.Dispose();
            }
            _playWaitTask = null;

            if (_pausedWaitTask?.Status == TaskStatus.RanToCompletion
                        || _pausedWaitTask?.Status == TaskStatus.Faulted
                        || _pausedWaitTask?.Status == TaskStatus.Canceled)
            {
                _pausedWaitTask.Dispose();
            }
            _pausedWaitTask = null;

            // Cleared so MediaOpenedWaitTask builds a new wait instead of returning the previous
            // unfinished one.
            _openedWaitTask = null;
            _openedWaitTask = MediaOpenedWaitTask(_openWaitCts.Token).ContinueWith(t =>
            {
                reg.Dispose();

                // A fault in the wait is rethrown, so the returned task faults as well instead of
                // reporting false.
                if (t.IsFaulted)
                {
                    throw t.Exception;
                }

                return !t.IsCanceled && t.Result;
            }, CancellationToken.None);
            
            return _openedWaitTask;
        }

        /// <summary>
        /// Cancels every open, play and pause wait so their tasks complete, then closes the player
        /// and marks the state Closed, which also hides the timeline.
        /// </summary>
        public void Close()
        {
            _openWaitCts?.Cancel();
            _openWaitCts?.Dispose();
            _openWaitCts = null;

            _playWaitCts?.Cancel();
            _playWaitCts?.Dispose();
            _playWaitCts = null;

            _pauseWaitCts?.Cancel();
            _pauseWaitCts?.Dispose();
            _pauseWaitCts = null;

            _mediaPlayer.Close();
            _mediaInfo = null;
            _fakePlayingStopwatch.Reset();
            State = SoundPlayerState.Closed;
        }

        /// <summary>
        /// Keeps the Failed flag so a file that failed still plays on the stopwatch. Calling it
        /// while a play wait is unfinished, such as resuming after Pause, returns the same task.
        /// </summary>
        public Task Play(CancellationToken token)
        {
            if (State.HasFlag(SoundPlayerState.Failed))
            {
                State = SoundPlayerState.Playing | SoundPlayerState.Failed;
            }
            else
            {
                State = SoundPlayerState.Playing;
            }

            // The wait and its event handlers are set up before the player starts.
            _playWaitTask = MediaPlayedWaitTask(token);
            
            _mediaPlayer.Play();
            _fakePlayingStopwatch.Start();
            
            return _playWaitTask;
        }

        public void Stop()
        {
            _mediaPlayer.Stop();
            _fakePlayingStopwatch.Reset();
            // Ends the play wait, so an awaited Play completes and its timeline and fake loops stop.
            _playWaitCts?.Cancel();

            // The Failed flag carries over, as in Play and Pause, so the next Play still uses the
            // stopwatch.
            if (State.HasFlag(SoundPlayerState.Failed))
            {
                State = SoundPlayerState.Stopped | SoundPlayerState.Failed;
            }
            else
            {
                State = SoundPlayerState.Stopped;
            }

        }

        /// <summary>
        /// Returns a task that completes when the pause ends: when State leaves Paused, Pause is
        /// called again, Close runs or the token is cancelled.
        /// </summary>
        public Task Pause(CancellationToken token)
        {
            _mediaPlayer.Pause();
            _fakePlayingStopwatch.Stop();

            if (State.HasFlag(SoundPlayerState.Failed))
            {
                State = SoundPlayerState.Paused | SoundPlayerState.Failed;
            }
            else
            {
                State = SoundPlayerState.Paused;
            }

            // Cancelling the old source finishes any earlier pause wait; setting State to Paused
            // above did not, because the Paused flag is still set.
            _pauseWaitCts?.Cancel();
            _pauseWaitCts?.Dispose();
            _pauseWaitCts = new CancellationTokenSource();

            var reg = token.Register(() =>
            {
                _pauseWaitCts?.Cancel();
            });

            _pausedWaitTask = MediaPausedWaitTask(_pauseWaitCts.Token).ContinueWith(t =>
            {
                reg.Dispose();
            }, CancellationToken.None);
           
            return PausedWaitTask;
        }

        /// <summary>
        /// Refreshes the timeline at once, then every 250 ms on the caller's synchronization
        /// context until the token is cancelled, with a last refresh on cancellation;
        /// FromCurrentSynchronizationContext throws if the caller has no context.
        /// </summary>
        private Task GetUpdateTimelineTask(CancellationToken token) => Task.Factory.StartNew(async() =>
        {
            UpdateTimeline();

            while (!token.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(250, token);
                    UpdateTimeline();
                }
                catch (OperationCanceledException)
                {
                    UpdateTimeline();
                    break;
                }
            }
        }, token, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

        private void UpdateTimeline()
        {
            // When called from another thread, it reruns itself synchronously on the player's
            // dispatcher.
            if (!_mediaPlayer.CheckAccess())
            {
                _mediaPlayer.Dispatcher.Invoke(() =>
                {
                    UpdateTimeline();
                });

                return;
            }
            
            // With the Failed flag set, duration comes from the file metadata (zero if unread) and
            // position from the stopwatch; otherwise both come from the player.
            if (State.HasFlag(SoundPlayerState.Failed))
            {
                Timeline.Duration = _mediaInfo?.Duration ?? TimeSpan.Zero;
                Timeline.Position = _fakePlayingStopwatch.Elapsed;
            }
            else
            {
                Timeline.Duration = _mediaPlayer.NaturalDuration;
                Timeline.Position = _mediaPlayer.Position;
            }
        }

        /// <summary>
        /// Ends when the player raises MediaOpened or MediaFailed, each of which sets State and
        /// cancels the open source, or when the source is cancelled from outside; the continuation
        /// then detaches both handlers on the caller's context and returns whether the Opened flag
        /// is set.
        /// </summary>
        private Task<bool> MediaOpenedWaitTask(CancellationToken token)
        {
            //return true if you can run and not loaded yet, false if you cannot run
            if (_openedWaitTask != null && !_openedWaitTask.IsCompleted)
            {
                return _openedWaitTask;
            }


            void OnMediaOpened(object sender, EventArgs args)
            {
                State = SoundPlayerState.Opened;

                // Task.Delay(Timeout.Infinite) finishes only through cancellation, so cancelling
                // here is what completes the open wait.
                _openWaitCts.Cancel();
                _openWaitCts.Dispose();
                _openWaitCts = null;
            }

            void OnMediaFailed(object sender, ExceptionEventArgs args)
            {
                // A failed open still counts as opened; the Failed flag makes Play use the
                // stopwatch.
                State = SoundPlayerState.Opened | SoundPlayerState.Failed;
                
                _openWaitCts.Cancel();
                _openWaitCts.Dispose();
                _openWaitCts = null;
            }

            _mediaPlayer.MediaOpened += OnMediaOpened;
            _mediaPlayer.MediaFailed += OnMediaFailed;

            _openedWaitTask = Task.Delay(Timeout.Infinite, token).ContinueWith(t =>
            {
                _mediaPlayer.MediaOpened -= OnMediaOpened;
                _mediaPlayer.MediaFailed -= OnMediaFailed;
  
                return State.HasFlag(SoundPlayerState.Opened);
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            return _openedWaitTask;
        }

        /// <summary>
        /// Builds the task that Play returns. It ends when the play source is cancelled: at the end
        /// of non-looping media, after the remaining time of a mid-play failure, when the stopwatch
        /// runs out, or by Stop, Close or the external token.
        /// </summary>
        private Task MediaPlayedWaitTask(CancellationToken token)
        {
            //return immediately if already playing
            if (_playWaitTask != null && !_playWaitTask.IsCompleted)
            {
                return _playWaitTask;
            }

            double failedPosition = 0d;
            // Total length in milliseconds is the file duration only when the metadata lists an
            // audio track, otherwise 0.
            var totalLength = _mediaInfo?.Tracks.FirstOrDefault(b => b.TrackType == MPEG4.MPEG4TrackType.Audio) != null ? _mediaInfo.Duration.TotalMilliseconds : 0d;

            try
            {
                void OnMediaEnded(object sender, EventArgs args)
                {
                    // With Loop set, the position rewinds to zero and the wait stays open;
                    // otherwise the state becomes Ended and the source is cancelled.
                    if (Loop)
                    {
                        _mediaPlayer.Position = TimeSpan.Zero;

                        if (State.HasFlag(SoundPlayerState.Failed))
                        {
                            State = SoundPlayerState.Playing | SoundPlayerState.Failed;
                        }
                        else
                        {
                            State = SoundPlayerState.Playing;
                        }
                    }
                    else
                    {
                        if (State.HasFlag(SoundPlayerState.Failed))
                        {
                            State = SoundPlayerState.Ended | SoundPlayerState.Failed;
                        }
                        else
                        {
                            State = SoundPlayerState.Ended;
                        }

                        _playWaitCts?.Cancel();
                        _playWaitCts?.Dispose();
                        _playWaitCts = null;
                    }

                }

                // Waits out the rest of the file before ending the play wait; for example a 180000
                // ms file failing at 60000 ms waits 120000 ms. A zero or negative remainder ends
                // the wait at once.
                async void OnMediaFailed(object sender, ExceptionEventArgs args)
                {
                    //play it manually when error occurred
                    failedPosition = _mediaPlayer.Position.TotalMilliseconds;
                    State = SoundPlayerState.Playing | SoundPlayerState.Failed;
                    var remainTime = (int)(totalLength - failedPosition);

                    if (remainTime > 0)
                    {
                        try
                        {
                            await Task.Delay(remainTime, _playWaitCts.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            //canceled manually
                        }
                    }

                    _playWaitCts?.Cancel();
                    _playWaitCts?.Dispose();
                    _playWaitCts = null;
                }

                // A missing or already cancelled source is replaced, so a new play wait never
                // starts out finished.
                if (_playWaitCts == null)
                {
                    _playWaitCts = new CancellationTokenSource();
                }

                if (_playWaitCts.IsCancellationRequested)
                {
                    _playWaitCts.Dispose();
                    _playWaitCts = new CancellationTokenSource();
                }

                // The external token cancels whichever play source is current when it fires.
                var reg = token.Register(() =>
                {
                    _playWaitCts?.Cancel();
                });

                // The timeline loop shares the play source, so it stops when the play wait ends.
                _updateTimelineTask = GetUpdateTimelineTask(_playWaitCts.Token);

                // With the Failed flag set, the player's events are not used; the stopwatch loop
                // decides when playback ends.
                if (State.HasFlag(SoundPlayerState.Failed))
                {
                    _playWaitTask = GetFakePlayingTask(_playWaitCts.Token);
                }
                else
                {
                    _mediaPlayer.MediaEnded += OnMediaEnded;
                    _mediaPlayer.MediaFailed += OnMediaFailed;

                    _playWaitTask = Task.Delay(Timeout.Infinite, _playWaitCts.Token);
                }
                

                //register resource dispose and Cancel() call for external tokens
                _playWaitTask = _playWaitTask.ContinueWith(t =>
                {
                    _mediaPlayer.MediaEnded -= OnMediaEnded;
                    _mediaPlayer.MediaFailed -= OnMediaFailed;

                    _playWaitTask = null;

                    //external task dispose and Cancel()
                    _playWaitCts?.Cancel();
                    _playWaitCts?.Dispose();
                    _playWaitCts = null;

                    reg.Dispose();

                    _updateTimelineTask?.Dispose();
                    _updateTimelineTask = null;
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (OperationCanceledException)
            {
                //task cancelled
            }

            return _playWaitTask;
        }

        /// <summary>
        /// Every 100 ms, compares the stopwatch with the file duration; once it is reached, Loop
        /// restarts the stopwatch, otherwise the state becomes Ended and the play source is
        /// cancelled. For example a 30 s file without Loop ends about 30 to 30.1 s after Play; with
        /// no metadata the duration is zero, so the first check already passes.
        /// </summary>
        private Task GetFakePlayingTask(CancellationToken token) => Task.Factory.StartNew(async () =>
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    if (_fakePlayingStopwatch.Elapsed >= (_mediaInfo?.Duration ?? TimeSpan.Zero))
                    {
                        if (Loop)
                        {
                            _fakePlayingStopwatch.Restart();
                            State = SoundPlayerState.Playing | SoundPlayerState.Failed;
                        }
                        else
                        {
                            State = SoundPlayerState.Ended | SoundPlayerState.Failed;

                            _fakePlayingStopwatch.Stop();
                            _playWaitCts?.Cancel();
                            _playWaitCts?.Dispose();
                            _playWaitCts = null;
                            break;
                        }
                    }

                    await Task.Delay(100, token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }, token, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();

        /// <summary>
        /// Ends when the given token is cancelled, and remembers which pause source it was built
        /// for.
        /// </summary>
        private Task MediaPausedWaitTask(CancellationToken token)
        {
            var cts = _pauseWaitCts;
            _pausedWaitTask = Task.Delay(Timeout.Infinite, token).ContinueWith(task =>
            {
                // If a newer Pause has replaced the source, this older wait leaves the field alone
                // so the newer source is not disposed.
                if (_pauseWaitCts != cts) return;

                _pauseWaitCts?.Cancel();
                _pauseWaitCts?.Dispose();
                _pauseWaitCts = null;

            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            return _pausedWaitTask;
        }

        /// <summary>
        /// Freezable requires this factory; it returns a fresh, unopened player.
        /// </summary>
        protected override Freezable CreateInstanceCore() => new AsyncMediaPlayer();
    }
}
