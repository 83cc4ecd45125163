/*
 * Drives an animated pan-and-zoom of one element by running a storyboard of four key-frame
 * animations against the TranslateTransform and ScaleTransform inside the element's TransformGroup
 * render transform. The Zoom attached property hands the element in through FrameworkElement,
 * which targets the animations. ZoomDuration, ZoomPoint and ZoomFactor then set their length and
 * end values. State is raised as a bindable property and moves through Began, Paused, Resumed,
 * Stopped, Completed or Reset as the public methods and storyboard events run. BeginAsync waits on
 * a cancellation source that the storyboard's completion or stop releases.
 */
using FTM.Shared.ViewModels;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FTM.Media.Views
{
  public class ZoomAnimator : ViewModelBase, IDisposable
  {
    /// <summary>
    /// Holds the four animations once FrameworkElement is set. All of them share ZoomDuration, so
    /// translate and scale finish together.
    /// </summary>
    private readonly Storyboard _storyboard;
    private readonly DoubleAnimationUsingKeyFrames _translateXAnimation;
    private readonly DoubleAnimationUsingKeyFrames _translateYAnimation;
    private readonly DoubleAnimationUsingKeyFrames _scaleXAnimation;
    private readonly DoubleAnimationUsingKeyFrames _scaleYAnimation;

    private ZoomAnimatorState _state;
    private FrameworkElement _frameworkElement;

    private Duration _zoomDuration;
    private double _zoomFactor;
    private Point _zoomPoint;
    /// <summary>
    /// Source awaited by BeginAsync; cancelling it is how completion, a stop, a newer BeginAsync or
    /// Dispose end that wait.
    /// </summary>
    private CancellationTokenSource _delayCts;

    public FrameworkElement FrameworkElement
    {
      get
      {
        return _frameworkElement;
      }
      set
      {
        // A null element only clears the reference. A non-null one adds the four animations and
        // points them at its transforms, leaving an animation untargeted when the matching
        // transform is absent.
        if (value != null)
        {
          _storyboard.Children.Add(_translateXAnimation);
          _storyboard.Children.Add(_translateYAnimation);
          _storyboard.Children.Add(_scaleXAnimation);
          _storyboard.Children.Add(_scaleYAnimation);

          SetupTranslateAnimations(value, _translateXAnimation, _translateYAnimation);
          SetupScaleAnimation(value, _scaleXAnimation, _scaleYAnimation);
        }

        _frameworkElement = value;
      }
    }

    public ZoomAnimatorState State
    {
      get
      {
        return _state;
      }
      private set
      {
        if (_state == value)
        {
          return;
        }

        _state = value;
        RaisePropertyChanged();
      }
    }

    public Duration ZoomDuration
    {
      get
      {
        return _zoomDuration;
      }
      set
      {
        _zoomDuration = value;

        _translateXAnimation.Duration = _zoomDuration;
        _translateYAnimation.Duration = _zoomDuration;
        _scaleXAnimation.Duration = _zoomDuration;
        _scaleYAnimation.Duration = _zoomDuration;

        _storyboard.Duration = _zoomDuration;

        RaisePropertyChanged();
      }
    }

    public double ZoomFactor
    {
      get
      {
        return _zoomFactor;
      }
      set
      {
        _zoomFactor = value;

        _scaleXAnimation.KeyFrames.Clear();
        _scaleYAnimation.KeyFrames.Clear();

        // X and Y share one key frame, so both scale equally. With no KeyTime, the single frame
        // lands at the end of the duration, and the spline's control points give a slow start and
        // a slow finish.
        var spline = new SplineDoubleKeyFrame(_zoomFactor) { KeySpline = new KeySpline(0.42, 0, 0.58, 1) };

        _scaleXAnimation.KeyFrames.Add(spline);
        _scaleYAnimation.KeyFrames.Add(spline);

        RaisePropertyChanged();
      }
    }

    public Point ZoomPoint
    {
      get
      {
        return _zoomPoint;
      }
      set
      {
        _zoomPoint = value;

        // Clearing first keeps exactly one target frame per axis, so the pan always runs from the
        // starting offset to ZoomPoint.
        _translateXAnimation.KeyFrames.Clear();
        _translateYAnimation.KeyFrames.Clear();

        var xSpline = new SplineDoubleKeyFrame(_zoomPoint.X) { KeySpline = new KeySpline(0.42, 0, 0.58, 1) };
        var ySpline = new SplineDoubleKeyFrame(_zoomPoint.Y) { KeySpline = new KeySpline(0.42, 0, 0.58, 1) };

        _translateXAnimation.KeyFrames.Add(xSpline);
        _translateYAnimation.KeyFrames.Add(ySpline);

        RaisePropertyChanged();
      }
    }

    public ZoomAnimator()
    {
      _storyboard = new Storyboard();

      _translateXAnimation = new DoubleAnimationUsingKeyFrames { Duration = _zoomDuration };
      _translateYAnimation = new DoubleAnimationUsingKeyFrames { Duration = _zoomDuration };

      // Until ZoomPoint and ZoomFactor are set, the frames target (0, 0) and a scale of 0, taken
      // from the fields' default values.
      var xSpline = new SplineDoubleKeyFrame(_zoomPoint.X) { KeySpline = new KeySpline(0.42, 0, 0.58, 1) };
      var ySpline = new SplineDoubleKeyFrame(_zoomPoint.Y) { KeySpline = new KeySpline(0.42, 0, 0.58, 1) };

      _translateXAnimation.KeyFrames.Add(xSpline);
      _translateYAnimation.KeyFrames.Add(ySpline);

      _scaleXAnimation = new DoubleAnimationUsingKeyFrames { Duration = _zoomDuration };
      _scaleYAnimation = new DoubleAnimationUsingKeyFrames { Duration = _zoomDuration };

      var spline = new SplineDoubleKeyFrame(_zoomFactor) { KeySpline = new KeySpline(0.42, 0, 0.58, 1) };

      _scaleXAnimation.KeyFrames.Add(spline);
      _scaleYAnimation.KeyFrames.Add(spline);

      _storyboard.Completed += StoryboardOnCompleted;
      _storyboard.CurrentStateInvalidated += StoryboardOnCurrentStateInvalidated;
    }

    private void StoryboardOnCompleted(object sender, EventArgs eventArgs)
    {
      // A Reset run keeps its Reset state instead of reporting Completed.
      if (State != ZoomAnimatorState.Reset)
      {
        State = ZoomAnimatorState.Completed;
      }

      _delayCts?.Cancel();
    }

    private void StoryboardOnCurrentStateInvalidated(object sender, EventArgs e)
    {
      // A storyboard halted through Stop also releases a pending BeginAsync wait.
      if (State == ZoomAnimatorState.Stopped)
      {
        _delayCts?.Cancel();
      }
    }


    private static void SetupTranslateAnimations(UIElement uiElement, Timeline xAnimation, Timeline yAnimation)
    {
      var transformGroup = uiElement.RenderTransform as TransformGroup;
      var translateTransform = transformGroup?.Children.FirstOrDefault(b => b is TranslateTransform);

      if (translateTransform == null)
      {
        return;
      }

      // For example, with the translate transform at index 1 the path reads (0).(1)[1].(2), which
      // resolves to RenderTransform, then Children[1], then X.
      var childIndex = transformGroup.Children.IndexOf(translateTransform);

      var xProperty = new PropertyPath($"(0).(1)[{childIndex}].(2)", UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, TranslateTransform.XProperty);
      var yProperty = new PropertyPath($"(0).(1)[{childIndex}].(2)", UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, TranslateTransform.YProperty);

      Storyboard.SetTarget(xAnimation, uiElement);
      Storyboard.SetTargetProperty(xAnimation, xProperty);

      Storyboard.SetTarget(yAnimation, uiElement);
      Storyboard.SetTargetProperty(yAnimation, yProperty);
    }

    private static void SetupScaleAnimation(UIElement uiElement, Timeline xAnimation, Timeline yAnimation)
    {
      var transformGroup = uiElement.RenderTransform as TransformGroup;
      var scaleTransform = transformGroup?.Children.FirstOrDefault(b => b is ScaleTransform);

      if (scaleTransform == null)
      {
        return;
      }

      var childIndex = transformGroup.Children.IndexOf(scaleTransform);

      var xProperty = new PropertyPath($"(0).(1)[{childIndex}].(2)", UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, ScaleTransform.ScaleXProperty);
      var yProperty = new PropertyPath($"(0).(1)[{childIndex}].(2)", UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, ScaleTransform.ScaleYProperty);

      Storyboard.SetTarget(xAnimation, uiElement);
      Storyboard.SetTargetProperty(xAnimation, xProperty);

      Storyboard.SetTarget(yAnimation, uiElement);
      Storyboard.SetTargetProperty(yAnimation, yProperty);
    }

    public void Begin()
    {
      State = ZoomAnimatorState.Began;

      _storyboard.Begin();
    }

    public async Task BeginAsync(CancellationToken token = default(CancellationToken))
    {
      // A previous BeginAsync that is still waiting is released before its source is replaced.
      _delayCts?.Cancel();
      _delayCts?.Dispose();
      var cts = new CancellationTokenSource();
      _delayCts = cts;
      State = ZoomAnimatorState.Began;
      _storyboard.Begin();
      using (token.Register(() =>
      {
        _delayCts?.Cancel();
      }))
      {
        try
        {
          // Waits with no time limit until completion, a stop, a newer BeginAsync, Dispose or the
          // caller's token cancels the source.
          await Task.Delay(Timeout.Infinite, _delayCts.Token);
        }
        catch (OperationCanceledException)
        {
          // Only the caller's cancellation propagates; an internal release makes the call return
          // normally.
          if (token.IsCancellationRequested)
          {
            throw;
          }
        }
        finally
        {
          // Stop ignores the Completed and Stopped states, so a zoom that ran to its end is left
          // as it ended. A call replaced by a newer BeginAsync leaves the newer zoom running.
          if (_delayCts == cts || _delayCts == null)
          {
            Stop();
          }
        }
      }
    }

    public void Resume()
    {
      State = ZoomAnimatorState.Resumed;

      _storyboard.Resume();
    }

    public void Pause()
    {
      State = ZoomAnimatorState.Paused;

      _storyboard.Pause();
    }

    public void Stop()
    {
      // Repeated stops, and stops after completion, do nothing and keep State at its final value.
      if (State == ZoomAnimatorState.Stopped || State == ZoomAnimatorState.Completed)
      {
        return;
      }

      State = ZoomAnimatorState.Stopped;

      _storyboard.Stop();
    }

    public void Reset()
    {
      State = ZoomAnimatorState.Reset;

      // A zero duration makes the restart jump straight to no pan and a scale of 1.
      ZoomDuration = new Duration(TimeSpan.Zero);
      ZoomPoint = new Point(0, 0);
      ZoomFactor = 1;
      
      _storyboard.Begin();
    }

    /// <summary>
    /// Releases any pending BeginAsync wait and detaches the completion handler.
    /// </summary>
    public void Dispose()
    {
      _delayCts?.Cancel();
      _delayCts?.Dispose();
      _delayCts = null;

      if (_storyboard != null)
      {
        _storyboard.Completed -= StoryboardOnCompleted;
      }
    }
  }
}
