/*
 * A WPF control whose template stacks a full-size Thumb for moving, the content, and a
 * bottom-right Thumb for resizing. It never moves or resizes itself. Drag deltas go as
 * (horizontal, vertical) tuples to the bound commands, and only while the matching enable property
 * is true. Single and double clicks are told apart with a 0.2 second timer. A first press starts
 * the timer, and the tick runs MouseClickCommand. A double-click press stops the timer and runs
 * only MouseDoubleClickCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.ObjectBuilder;

namespace FTM.Media.Views
{
    public partial class AWSoundSpotControl
    {
        /// <summary>
        /// Used one shot at a time: Timer_Tick stops it, so each start fires at most once.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        public AWSoundSpotControl()
        {
            InitializeComponent();

            // A single click waits this long before MouseClickCommand runs. If a second press
            // comes after the tick but still counts as a double click, both commands run.
            _timer.Interval = TimeSpan.FromSeconds(0.2);
            _timer.Tick += Timer_Tick;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            _timer.Stop();
            // Runs with a null parameter, and CanExecute is not consulted.
            MouseClickCommand?.Execute(null);
        }

        /// <summary>
        /// The preview (tunnelling) event reaches this control before the Thumbs handle the press
        /// for dragging. A ClickCount of 3 falls into the else branch and starts the timer again.
        /// </summary>
        private void AWSoundSpotControl_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                _timer.Stop();
                MouseDoubleClickCommand?.Execute(null);
            }
            else
            {
                _timer.Start();
            }
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(AWSoundSpotControl),
                new PropertyMetadata((double) 0));

        public bool IsMovingEnabled
        {
            get => (bool)GetValue(IsMovingEnabledProperty);
            set => SetValue(IsMovingEnabledProperty, value);
        }
        /// <summary>
        /// Defaults to false, so dragging the body does nothing until it is enabled.
        /// </summary>
        public static readonly DependencyProperty IsMovingEnabledProperty =
            DependencyProperty.Register("IsMovingEnabled", typeof(bool), typeof(AWSoundSpotControl),
                new PropertyMetadata(false));

        public bool IsResizingEnabled
        {
            get => (bool)GetValue(IsResizingEnabledProperty);
            set => SetValue(IsResizingEnabledProperty, value);
        }
        /// <summary>
        /// Defaults to false, so the corner Thumb does nothing until it is enabled.
        /// </summary>
        public static readonly DependencyProperty IsResizingEnabledProperty =
            DependencyProperty.Register("IsResizingEnabled", typeof(bool), typeof(AWSoundSpotControl),
                new PropertyMetadata(false));


        public ICommand OnResizeCommand
        {
            get => (ICommand)GetValue(OnResizeCommandProperty);
            set => SetValue(OnResizeCommandProperty, value);
        }
        public static readonly DependencyProperty OnResizeCommandProperty =
            DependencyProperty.Register("OnResizeCommand", typeof(ICommand), typeof(AWSoundSpotControl),
                new PropertyMetadata(null));
        /// <summary>
        /// The parameter is a boxed ValueTuple&lt;double, double&gt;, so the command must cast it
        /// to (double, double). Dragging 10 right and 5 up sends (10, -5).
        /// </summary>
        private void OnDragDeltaResize(object sender, DragDeltaEventArgs e)
        {
            if (!IsResizingEnabled)
                return;

            var parameter = (e.HorizontalChange, e.VerticalChange);
            OnResizeCommand?.Execute(parameter);
        }


        public ICommand OnMoveCommand
        {
            get => (ICommand)GetValue(OnMoveCommandProperty);
            set => SetValue(OnMoveCommandProperty, value);
        }
        public static readonly DependencyProperty OnMoveCommandProperty =
            DependencyProperty.Register("OnMoveCommand", typeof(ICommand), typeof(AWSoundSpotControl),
                new PropertyMetadata(null));
        /// <summary>
        /// Uses the same (double, double) tuple as resizing, but is gated by IsMovingEnabled and
        /// sent to OnMoveCommand.
        /// </summary>
        private void OnDragDeltaMove(object sender, DragDeltaEventArgs e)
        {
            if (!IsMovingEnabled)
                return;

            var parameter = (e.HorizontalChange, e.VerticalChange);
            OnMoveCommand?.Execute(parameter);
        }

        public ICommand MouseClickCommand
        {
            get => (ICommand)GetValue(MouseClickCommandProperty);
            set => SetValue(MouseClickCommandProperty, value);
        }
        public static readonly DependencyProperty MouseClickCommandProperty =
            DependencyProperty.Register("MouseClickCommand", typeof(ICommand), typeof(AWSoundSpotControl),
                new PropertyMetadata(null));


        public ICommand MouseDoubleClickCommand
        {
            get => (ICommand)GetValue(MouseDoubleClickCommandProperty);
            set => SetValue(MouseDoubleClickCommandProperty, value);
        }
        public static readonly DependencyProperty MouseDoubleClickCommandProperty =
            DependencyProperty.Register("MouseDoubleClickCommand", typeof(ICommand), typeof(AWSoundSpotControl),
                new PropertyMetadata(null));
    }
}
