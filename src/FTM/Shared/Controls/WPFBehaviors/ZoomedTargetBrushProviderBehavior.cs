// While active, provides a brush showing the element magnified around the mouse.
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFBehaviors
{
    /// <summary>
    /// Publishes, through ZoomedTargetBrush, a VisualBrush of the element's area around the mouse.
    /// A target of ZoomRectWidth × ZoomRectHeight painted with this brush shows that area magnified
    /// by the zoom factor.
    /// </summary>
    public class ZoomedTargetBrushProviderBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// IsActive only gates mouse updates; turning it off leaves the last brush in place.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(ZoomedTargetBrushProviderBehavior), new PropertyMetadata(false));
        public static readonly DependencyProperty ZoomedTargetBrushProperty = DependencyProperty.Register("ZoomedTargetBrush", typeof(Brush), typeof(ZoomedTargetBrushProviderBehavior), new PropertyMetadata(null));

        private readonly double _zoomFactor;

        /// <summary>
        /// Example: a 200×100 rectangle with zoom factor 2 shows a 100×50 area of the element.
        /// </summary>
        public ZoomedTargetBrushProviderBehavior(Size zoomRectSize, double zoomFactor)
        {
            ZoomRectWidth = zoomRectSize.Width;
            ZoomRectHeight = zoomRectSize.Height;
            _zoomFactor = zoomFactor;
        }

        public double ZoomRectWidth { get; }

        public double ZoomRectHeight { get; }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public Brush ZoomedTargetBrush
        {
            get { return (Brush)GetValue(ZoomedTargetBrushProperty); }
            private set { SetValue(ZoomedTargetBrushProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.MouseMove += OnMouseMove;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseMove -= OnMouseMove;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!IsActive)
                return;
            var p = e.GetPosition(AssociatedObject);
            // The viewbox is centered on the mouse: with the 100×50 area above and the mouse at
            // (300, 120), it is (250, 95, 100, 50). Near the element's edges, the viewbox reaches
            // past its bounds. Stretch.Fill scales the area to fill the target, and each move
            // assigns a new brush.
            double w = ZoomRectWidth / _zoomFactor, h = ZoomRectHeight / _zoomFactor;
            ZoomedTargetBrush = new VisualBrush(AssociatedObject)
            {
                ViewboxUnits = BrushMappingMode.Absolute,
                Viewbox = new Rect(p.X - w / 2, p.Y - h / 2, w, h),
                Stretch = Stretch.Fill
            };
        }
    }
}
