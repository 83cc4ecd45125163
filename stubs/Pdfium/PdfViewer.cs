// Stands in for the PDFium wrapper's WPF viewer: shows the current page number of the open document.
using System;
using System.Windows;
using System.Windows.Controls;
using PdfiumLite;

namespace PdfiumLiteWPFExtensions
{
    public enum PageViewerZoomMode
    {
        Fit,
        FitWidth,
        FitHeight,
        Custom
    }

    public class PdfPageControl : Control
    {
    }

    public class PdfViewer : ContentControl
    {
        private readonly TextBlock _text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private PdfDocument _document;
        private PageViewerZoomMode _zoomMode = PageViewerZoomMode.Fit;
        private int _page;
        private int _rotation;

        public PdfViewer()
        {
            Content = _text;
        }

        public event RoutedEventHandler ActualCurrentPageIndexChanged;
        public event RoutedEventHandler ActualZoomFactorChanged;

        public double PageBorderThickness { get; set; }
        public double MinCustomZoomFactor { get; set; }
        public double MaxCustomZoomFactor { get; set; } = 10;
        public double CustomZoomFactor { get; set; } = 1;
        public double ActualZoomFactor => _zoomMode == PageViewerZoomMode.Custom ? CustomZoomFactor : 1;
        public int ActualCurrentPageIndex => _page;

        public PdfDocument Document
        {
            get => _document;
            set
            {
                _document = value;
                _page = 0;
                Update(true);
            }
        }

        public PageViewerZoomMode ZoomMode
        {
            get => _zoomMode;
            set
            {
                _zoomMode = value;
                ActualZoomFactorChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        public void BringItemIntoView(int index)
        {
            if (_document != null)
            {
                _page = Math.Max(0, Math.Min(index, _document.PagesCount - 1));
                Update(true);
            }
        }

        public void PagesRotateLeft()
        {
            _rotation = (_rotation + 270) % 360;
            Update(false);
        }

        public void PagesRotateRight()
        {
            _rotation = (_rotation + 90) % 360;
            Update(false);
        }

        private void Update(bool pageChanged)
        {
            _text.Text = _document == null ? string.Empty : System.IO.Path.GetFileName(_document.FileName) + "  " + (_page + 1) + " / " + _document.PagesCount;
            _text.LayoutTransform = new System.Windows.Media.RotateTransform(_rotation);
            if (pageChanged)
            {
                ActualCurrentPageIndexChanged?.Invoke(this, new RoutedEventArgs());
            }
        }
    }
}
