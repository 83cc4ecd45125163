// While active, shows a control in an adorner that follows the mouse over the element.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFBehaviors
{
    /// <summary>
    /// Shows Control in an adorner at the mouse position plus OffsetX and OffsetY, but only while
    /// IsActive is set and the mouse moves over the element. It swaps the element's cursor while
    /// the adorner is shown.
    /// </summary>
    public class FloatingAdornerBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Any change of IsActive calls Update(null), which removes the adorner; once activated,
        /// the adorner appears only on the next mouse move.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(FloatingAdornerBehavior), new PropertyMetadata(false, (d, e) => ((FloatingAdornerBehavior)d).Update(null)));
        public static readonly DependencyProperty OffsetXProperty = DependencyProperty.Register("OffsetX", typeof(double), typeof(FloatingAdornerBehavior), new PropertyMetadata(0.0));
        public static readonly DependencyProperty OffsetYProperty = DependencyProperty.Register("OffsetY", typeof(double), typeof(FloatingAdornerBehavior), new PropertyMetadata(0.0));

        private ControlAdorner _adorner;
        private Cursor _savedCursor;

        /// <summary>
        /// Lets the owner limit where the adorner shows. Perform receives the event's Source and
        /// OriginalSource and returns false to hide the adorner.
        /// </summary>
        public interface IHitTestFilter
        {
            bool Perform(object source, object originalSource);
        }

        public FrameworkElement Control { get; set; }

        public Cursor Cursor { get; set; }

        public IHitTestFilter HitTestFilter { get; set; }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.MouseMove += OnMouse;
            AssociatedObject.MouseLeave += OnMouse;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseMove -= OnMouse;
            AssociatedObject.MouseLeave -= OnMouse;
            Update(null);
        }

        private void OnMouse(object sender, MouseEventArgs e)
        {
            // MouseLeave, or a move the filter rejects, passes null and hides the adorner; an
            // accepted move passes its arguments on to be positioned.
            bool over = e.RoutedEvent == UIElement.MouseMoveEvent && (HitTestFilter == null || HitTestFilter.Perform(e.Source, e.OriginalSource));
            Update(over ? e : null);
        }

        private void Update(MouseEventArgs e)
        {
            var element = AssociatedObject;
            // Showing needs the element, Control, IsActive and mouse arguments all present.
            bool show = element != null && Control != null && IsActive && e != null;
            if (!show)
            {
                if (_adorner != null)
                {
                    AdornerLayer.GetAdornerLayer(element)?.Remove(_adorner);
                    _adorner = null;
                    // Restores the cursor saved when the adorner was made; only FrameworkElements
                    // have their cursor swapped.
                    if (element is FrameworkElement fe)
                        fe.Cursor = _savedCursor;
                }
                return;
            }
            if (_adorner == null)
            {
                var layer = AdornerLayer.GetAdornerLayer(element);
                // With no adorner layer among the element's ancestors, creation is skipped and
                // tried again on the next move.
                if (layer == null)
                    return;
                _adorner = new ControlAdorner(element, Control);
                layer.Add(_adorner);
                if (element is FrameworkElement fe)
                {
                    _savedCursor = fe.Cursor;
                    fe.Cursor = Cursor;
                }
            }
            var position = e.GetPosition(element);
            // Example: the mouse at (100, 40) with OffsetX 12 and OffsetY -8 places the control's
            // top-left corner at (112, 32).
            _adorner.Move(position.X + (double)GetValue(OffsetXProperty), position.Y + (double)GetValue(OffsetYProperty));
        }

        private sealed class ControlAdorner : Adorner
        {
            private readonly FrameworkElement _child;
            private Point _location;

            public ControlAdorner(UIElement adorned, FrameworkElement child) : base(adorned)
            {
                _child = child;
                // The adorner is not hit-testable, so mouse events keep reaching the adorned
                // element under the floating control.
                IsHitTestVisible = false;
                AddVisualChild(child);
            }

            protected override int VisualChildrenCount => 1;

            public void Move(double x, double y)
            {
                // Only the position changes; invalidating the arrange pass makes ArrangeOverride
                // place the child at the new point.
                _location = new Point(x, y);
                InvalidateArrange();
            }

            protected override Visual GetVisualChild(int index) => _child;

            protected override Size MeasureOverride(Size constraint)
            {
                _child.Measure(constraint);
                return _child.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                // The child keeps the size measured in MeasureOverride and is placed with its
                // top-left corner at the stored point.
                _child.Arrange(new Rect(_location, _child.DesiredSize));
                return finalSize;
            }
        }
    }
}
