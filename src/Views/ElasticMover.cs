/*
 * Lets XAML turn on mouse dragging and wheel zooming for an element through attached properties,
 * by acting on the first ScaleTransform and TranslateTransform inside the element's TransformGroup
 * RenderTransform. Turning CanBeMoved or CanBeZoomedByWheel on subscribes static handlers, and
 * turning it off unsubscribes them and animates the element back to its rest state. A drag is a
 * left press, which stores the pointer position per element in a static dictionary, then moves
 * that are clamped so the scaled element still covers its parent, then a release that clears the
 * entry. Each wheel step changes a per-element target scale and animates the scale and its center
 * toward the pointer. The animation objects are static fields shared by every element and refilled
 * on each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FTM.Media.Views
{
    /// <summary>
    /// This class animates controls. You can move and zoom a control.
    /// Moving it around with the mouse.
    /// And zooming it by using the mouse wheel (if it is enabled).
    /// Use this class as you would a static one. E.g.:
    /// <![CDATA[
    /// <Image src="myPicture"
    ///           Stretch="Uniform"
    ///           helpers:ElasticMover.CanBeMoved="True"
    ///           helpers:ElasticMover.CanBeZoomedByWheel="True" />
    /// ]]>
    /// </summary>
    public class ElasticMover
    {
        #region static

        /// <summary>
        /// Private per-element target scale, starting at 1.0. Wheel steps are computed from this
        /// value rather than from ScaleX, which may still be partway through an animation.
        /// </summary>
        private static readonly DependencyProperty CurrentScaleFactorProperty =
            DependencyProperty.RegisterAttached("CurrentScaleFactor", typeof(double), typeof(ElasticMover), new PropertyMetadata(1.0));
        /// <summary>
        /// Lower bound for zooming. Zooming out is clamped to this value, and reaching it also
        /// resets the drag offset.
        /// </summary>
        private const double DefaultScaleFactor = 1.0;
        /// <summary>
        /// Pointer position at the last left press, keyed by element. An entry exists only between
        /// a press and the release or ResetMove, and mouse moves are ignored while it is missing.
        /// </summary>
        private static Dictionary<UIElement, Point> _pointDictionary = new Dictionary<UIElement, Point>();
        /// <summary>
        /// Length of every wheel zoom and zoom reset animation.
        /// </summary>
        private static TimeSpan AnimationDuration { get; } = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// One instance is shared across all elements. CreateOrResetAnimation clears and refills
        /// its key frames before each BeginAnimation.
        /// </summary>
        private static DoubleAnimationUsingKeyFrames _zoomAnimation;
        private static DoubleAnimationUsingKeyFrames _moveXAnimation;
        private static DoubleAnimationUsingKeyFrames _moveYAnimation;
        private static DoubleAnimationUsingKeyFrames _zoomChangeCenterXAnimation;
        private static DoubleAnimationUsingKeyFrames _zoomChangeCenterYAnimation;

        #region CanBeMoved

        /// <summary>
        /// Turning this on wires the preview mouse handlers used for dragging. Turning it off
        /// unwires them and animates the offset back to zero.
        /// </summary>
        public static readonly DependencyProperty CanBeMovedProperty =
            DependencyProperty.RegisterAttached("CanBeMoved", typeof(bool), typeof(ElasticMover),
                                                new PropertyMetadata(CanBeMovedChanged));

        public static bool GetCanBeMoved(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanBeMovedProperty);
        }

        public static void SetCanBeMoved(DependencyObject obj, bool value)
        {
            obj.SetValue(CanBeMovedProperty, value);
        }

        #endregion

        #region CanBeZoomedByWheel

        /// <summary>
        /// Turning this on subscribes the wheel handler. Turning it off unsubscribes it and
        /// animates the scale back to 1 with its center at 0,0.
        /// </summary>
        public static readonly DependencyProperty CanBeZoomedByWheelProperty =
            DependencyProperty.RegisterAttached("CanBeZoomedByWheel", typeof(bool), typeof(ElasticMover),
                                                new PropertyMetadata(CanBeZoomedByWheelChanged));

        public static bool GetCanBeZoomedByWheel(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanBeZoomedByWheelProperty);
        }

        public static void SetCanBeZoomedByWheel(DependencyObject obj, bool value)
        {
            obj.SetValue(CanBeZoomedByWheelProperty, value);
        }

        #endregion

        #region WheelZoomDelta

        /// <summary>
        /// Amount added or removed per wheel event, 0.2 by default. Only the sign of the wheel
        /// delta is used, not its size.
        /// </summary>
        public static readonly DependencyProperty WheelZoomDeltaProperty =
            DependencyProperty.RegisterAttached("WheelZoomDelta", typeof(double), typeof(ElasticMover), new PropertyMetadata(0.2));

        public static double GetWheelZoomDelta(DependencyObject obj)
        {
            return (double)obj.GetValue(WheelZoomDeltaProperty);
        }

        public static void SetWheelZoomDelta(DependencyObject obj, double value)
        {
            obj.SetValue(WheelZoomDeltaProperty, value);
        }

        #endregion

        #region ZoomMax

        /// <summary>
        /// Upper bound for zooming. The default is double.MaxValue, so zoom is unbounded unless
        /// this is set.
        /// </summary>
        public static readonly DependencyProperty ZoomMaxProperty =
            DependencyProperty.RegisterAttached("ZoomMax", typeof(double), typeof(ElasticMover), new PropertyMetadata(Double.MaxValue));

        public static double GetZoomMax(DependencyObject obj)
        {
            return (double)obj.GetValue(ZoomMaxProperty);
        }

        public static void SetZoomMax(DependencyObject obj, double value)
        {
            obj.SetValue(ZoomMaxProperty, value);
        }

        #endregion

        /// <summary>
        /// Set to true by C_MouseMove once a drag has a nonzero delta, and to false on release. The
        /// change callback does nothing.
        /// </summary>
        public static readonly DependencyProperty IsMovingProperty =
            DependencyProperty.RegisterAttached("IsMoving", typeof(bool), typeof(ElasticMover), new PropertyMetadata(IsMovingChanged));

        public static bool GetIsMoving(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMovingProperty);
        }

        public static void SetIsMoving(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMovingProperty, value);
        }

        private static void IsMovingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The target must be a UIElement, because the cast result is used without a null check.
        /// </summary>
        private static void CanBeZoomedByWheelChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue is bool && (bool)e.NewValue)
            {
                (o as UIElement).MouseWheel += C_MouseWheel;
            }
            else
            {
                (o as UIElement).MouseWheel -= C_MouseWheel;
                ResetZoom(o as UIElement);
            }
        }

        private static void CanBeMovedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // The tunneling Preview events reach this element before its children handle the
            // mouse.
            if (e.NewValue is bool && (bool)e.NewValue)
            {
                (o as UIElement).PreviewMouseDown += C_MouseDown;
                (o as UIElement).PreviewMouseUp += C_MouseUp;
                (o as UIElement).PreviewMouseMove += C_MouseMove;
            }
            else
            {
                (o as UIElement).PreviewMouseDown -= C_MouseDown;
                (o as UIElement).PreviewMouseUp -= C_MouseUp;
                (o as UIElement).PreviewMouseMove -= C_MouseMove;
                // Always reset move when un-setting it.
                ResetMove(o as UIElement);
            }
        }

        /// <summary>
        /// Returns null when RenderTransform is not a TransformGroup or holds no ScaleTransform.
        /// Callers then skip their work.
        /// </summary>
        private static ScaleTransform GetScaleTransform(UIElement e)
        {
            return (ScaleTransform)(e.RenderTransform as TransformGroup)?.Children.FirstOrDefault(tr => tr is ScaleTransform);
        }

        private static TranslateTransform GetTranslateTransform(UIElement e)
        {
            return (TranslateTransform)(e.RenderTransform as TransformGroup)?.Children.FirstOrDefault(tr => tr is TranslateTransform);
        }


        /// <summary>
        /// Steps the stored target scale by WheelZoomDelta and clamps it to the range from 1 to
        /// ZoomMax. Example with delta 0.2 and ZoomMax 1.5: scrolling up from 1.0 gives 1.2, then
        /// 1.4, then 1.6, which is clamped to 1.5. Scrolling down from 1.5 gives 1.3, then 1.1,
        /// then 0.9, which is clamped to 1.0. A zero delta leaves the value unchanged.
        /// </summary>
        private static double GetNewScaleFactor(double scrollDelta, DependencyObject o)
        {
            double currentScaleFactor = (double)o.GetValue(CurrentScaleFactorProperty);
            double newScaleFactor = currentScaleFactor;
            double scaleFactorDeltaOnMousewheel = GetWheelZoomDelta(o);
            var maxScaleFactor = GetZoomMax(o);
            if (scrollDelta > 0 && currentScaleFactor < maxScaleFactor)
            {
                newScaleFactor += scaleFactorDeltaOnMousewheel;
            }
            if (scrollDelta < 0 && currentScaleFactor > DefaultScaleFactor)
            {
                newScaleFactor -= scaleFactorDeltaOnMousewheel;
            }

            if (newScaleFactor < DefaultScaleFactor)
            {
                newScaleFactor = DefaultScaleFactor;
            }
            else if (newScaleFactor > maxScaleFactor)
            {
                newScaleFactor = maxScaleFactor;
            }

            return newScaleFactor;
        }

        /// <summary>
        /// Builds a two-frame animation from an explicit start value to the target. Duration is set
        /// only when the instance is first created, and a reused instance keeps it. Paced key times
        /// put the first frame at the start and the last at the end.
        /// </summary>
        private static void CreateOrResetAnimation(ref DoubleAnimationUsingKeyFrames animation, double @from, double to,
                                                   Duration duration)
        {
            if (animation == null)
            {
                animation = new DoubleAnimationUsingKeyFrames
                {
                    Duration = duration
                };
            }
            else
            {
                animation.KeyFrames.Clear();
            }

            animation.KeyFrames.Add(new LinearDoubleKeyFrame(@from, KeyTime.Paced));
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(to, KeyTime.Paced));
        }

        /// <summary>
        /// Builds a single-frame animation that starts from the property's current value. With the
        /// zero duration used by dragging, the value jumps straight to the target.
        /// </summary>
        private static void CreateOrResetAnimation(ref DoubleAnimationUsingKeyFrames animation, double to, Duration duration)
        {
            if (animation == null)
            {
                animation = new DoubleAnimationUsingKeyFrames
                {
                    Duration = duration
                };
            }
            else
            {
                animation.KeyFrames.Clear();
            }
            
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(to));
        }

        #region Zooming

        private static void C_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var element = sender as UIElement;

            var scaleTransform = GetScaleTransform(element);
            if (element == null || scaleTransform == null)
            {
                return;
            }

            double newScaleFactor = GetNewScaleFactor(e.Delta, element);
            

            // The pointer position in element coordinates becomes the new scale center, so the
            // zoom grows around the spot under the cursor.
            Point mousewheelPosition = e.GetPosition(element);

            // Starting from the current ScaleX and center means a wheel event that arrives
            // mid-animation continues from the visible state.
            CreateOrResetAnimation(ref _zoomAnimation, scaleTransform.ScaleX, newScaleFactor, AnimationDuration);
            CreateOrResetAnimation(ref _zoomChangeCenterXAnimation, scaleTransform.CenterX, mousewheelPosition.X,
                                   AnimationDuration);
            CreateOrResetAnimation(ref _zoomChangeCenterYAnimation, scaleTransform.CenterY, mousewheelPosition.Y,
                                   AnimationDuration);

            // Only a zoom-out that lands on the minimum resets the drag. Example: 1.2 to 1.0
            // resets, while scrolling down again at 1.0 gives 1.0, which is not smaller than 1.0,
            // so nothing happens.
            if (newScaleFactor <= DefaultScaleFactor && newScaleFactor < (double)element.GetValue(CurrentScaleFactorProperty))
            {
                ResetMove(element);
            }
            // Stored before the animation runs, so the next wheel event steps from this target.
            element.SetValue(CurrentScaleFactorProperty, newScaleFactor);

            scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, _zoomAnimation);
            // The same animation drives both axes, which keeps the scaling uniform.
            scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, _zoomAnimation);
            scaleTransform.BeginAnimation(ScaleTransform.CenterXProperty, _zoomChangeCenterXAnimation);
            scaleTransform.BeginAnimation(ScaleTransform.CenterYProperty, _zoomChangeCenterYAnimation);
        }

        /// <summary>
        /// Animates the scale back to 1 with its center at 0,0 over AnimationDuration, and resets
        /// the stored target scale immediately.
        /// </summary>
        private static void ResetZoom(UIElement control)
        {
            var scaleTransform = GetScaleTransform(control);
            if (scaleTransform == null)
            {
                return;
            }
            CreateOrResetAnimation(ref _zoomAnimation, scaleTransform.ScaleX, DefaultScaleFactor, AnimationDuration);
            CreateOrResetAnimation(ref _zoomChangeCenterXAnimation, scaleTransform.CenterX, 0, AnimationDuration);
            CreateOrResetAnimation(ref _zoomChangeCenterYAnimation, scaleTransform.CenterY, 0, AnimationDuration);

            control.SetValue(CurrentScaleFactorProperty, DefaultScaleFactor);
            scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, _zoomAnimation);
            scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, _zoomAnimation);
            scaleTransform.BeginAnimation(ScaleTransform.CenterXProperty, _zoomChangeCenterXAnimation);
            scaleTransform.BeginAnimation(ScaleTransform.CenterYProperty, _zoomChangeCenterYAnimation);
        }

        #endregion

        #region Moving

        /// <summary>
        /// Eases the translation back to 0,0 over 500 ms with new animations that have no start
        /// value, so they begin from wherever the element currently is. Removing the pressed point
        /// means later moves are ignored until the next press.
        /// </summary>
        private static void ResetMove(UIElement control)
        {
            var translateTransform = GetTranslateTransform(control);

            var easingFunction = new PowerEase { EasingMode = EasingMode.EaseInOut, Power = 2.75 };
            var animationX = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(500))) { EasingFunction = easingFunction };
            var animationY = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(500))) { EasingFunction = easingFunction };

            translateTransform?.BeginAnimation(TranslateTransform.XProperty, animationX);
            translateTransform?.BeginAnimation(TranslateTransform.YProperty, animationY);

            if(_pointDictionary.ContainsKey(control))
                _pointDictionary.Remove(control);
        }

        private static void C_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging follows only the left button. Other moves do nothing.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var element = sender as FrameworkElement;

                // The delta is measured against the pressed point. That point is stored on mouse
                // down and is not updated here.
                if (!_pointDictionary.ContainsKey(element))
                    return;
                Point origMousewheelPosition = _pointDictionary[element];
                Point mousewheelPosition = e.GetPosition(element);

                var translateTransform = GetTranslateTransform(element);
                var scaleTransform = GetScaleTransform(element);
                if (translateTransform == null || scaleTransform == null)
                {
                    return;
                }

                // The visual parent's size serves as the viewport for the clamping bounds below.
                var parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
                if (parent == null)
                {
                    return;
                }

                var duration = new Duration(TimeSpan.Zero);

                double xDelta = Math.Round(mousewheelPosition.X - origMousewheelPosition.X);
                // Horizontal dragging is allowed only while the scaled width exceeds the parent's
                // width. The offset is then kept between minus and plus (width × scale − parent
                // width) / 2. Example: width 400 at scale 2 in a 400-wide parent gives bounds of
                // ±200.
                if (Math.Abs(xDelta) > double.Epsilon && element.ActualWidth * scaleTransform.ScaleX > parent.ActualWidth)
                {
                    double newXPos = translateTransform.X + xDelta;
                    var rightDragXBorder = (element.ActualWidth / 2 * scaleTransform.ScaleX) - parent.ActualWidth / 2;
                    if (translateTransform.X + xDelta > rightDragXBorder)
                    {
                        newXPos = rightDragXBorder;
                    }
                    var leftDragXBorder = -((element.ActualWidth / 2 * scaleTransform.ScaleX) - parent.ActualWidth / 2);
                    if (translateTransform.X + xDelta < leftDragXBorder)
                    {
                        newXPos = leftDragXBorder;
                    }

                    xDelta *= scaleTransform.ScaleX;
                    // Zero duration makes the offset jump to newXPos. The held animation value
                    // then overrides the transform's base value.
                    CreateOrResetAnimation(ref _moveXAnimation, newXPos, duration);
                    translateTransform.BeginAnimation(TranslateTransform.XProperty, _moveXAnimation);
                }

                double yDelta = Math.Round(mousewheelPosition.Y - origMousewheelPosition.Y);
                // Vertical counterpart of the horizontal step, using heights and ScaleY.
                if (Math.Abs(yDelta) > double.Epsilon && element.ActualHeight * scaleTransform.ScaleY > parent.ActualHeight)
                {
                    double newYPos = translateTransform.Y + yDelta;
                    var bottomDragYBorder = (element.ActualHeight / 2 * scaleTransform.ScaleY) - parent.ActualHeight / 2;
                    if (translateTransform.Y + yDelta > bottomDragYBorder)
                    {
                        newYPos = bottomDragYBorder;
                    }
                    var topDragYBorder = -((element.ActualHeight / 2 * scaleTransform.ScaleY) - parent.ActualHeight / 2);
                    if (translateTransform.Y + yDelta < topDragYBorder)
                    {
                        newYPos = topDragYBorder;
                    }

                    yDelta *= scaleTransform.ScaleY;
                    CreateOrResetAnimation(ref _moveYAnimation, newYPos, duration);
                    translateTransform.BeginAnimation(TranslateTransform.YProperty, _moveYAnimation);
                }

                // Deltas are rounded first, so movement of half a unit or less counts as zero. The
                // deltas are tested even when an axis was not dragged because the element fits its
                // parent on that axis, so IsMoving can become true without any movement.
                if (Math.Abs(xDelta) > 0 || Math.Abs(yDelta) > 0)
                {
                    SetIsMoving(element, true);
                }
            }
        }

        /// <summary>
        /// LeftButton reports the state after the release, so the drag ends whenever the left
        /// button is no longer down.
        /// </summary>
        private static void C_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                SetIsMoving(sender as UIElement, false);
                _pointDictionary.Remove(sender as UIElement);
            }
        }

        /// <summary>
        /// A new left press overwrites any earlier stored point, so each drag is measured from its
        /// own press position.
        /// </summary>
        private static void C_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var element = sender as UIElement;
                Point newMousewheelPosition = e.GetPosition(element);
                _pointDictionary[element] = newMousewheelPosition;
            }
        }

        #endregion
        #endregion
    }
}
