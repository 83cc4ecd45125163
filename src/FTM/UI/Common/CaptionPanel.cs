// A panel with a caption bar across its top.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    /// <summary>
    /// Paints the caption bar, its text and a one-pixel border in OnPaint; the area below the bar
    /// is left to the base panel.
    /// </summary>
    public class CaptionPanel : Panel
    {
        private string _captionText = string.Empty;
        private int _captionHeight = 24;
        private Font _boldFont;

        public CaptionPanel()
        {
            // Double buffering and ResizeRedraw make the bar and border repaint whole on resize
            // rather than flicker or keep stale edges.
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public string CaptionText
        {
            get { return _captionText; }
            // Null becomes empty, and only the bar area is invalidated because the text changes
            // nothing below it.
            set { _captionText = value ?? string.Empty; Invalidate(CaptionBounds); }
        }

        public int CaptionHeight
        {
            get { return _captionHeight; }
            // The whole control is invalidated, since a new bar height moves the boundary with the
            // area below.
            set { _captionHeight = value; Invalidate(); }
        }

        /// <summary>
        /// Zero or less means the text spans the panel width less 6 pixels of margin on each side.
        /// </summary>
        public int CaptionTextWidth { get; set; } = -1;
        public bool CaptionVisible { get; set; } = true;
        public Font CaptionFont { get; set; }
        public Color CaptionForeColor { get; set; } = SystemColors.ControlText;
        public Color CaptionGradientBegin { get; set; } = SystemColors.ControlLight;
        public Color CaptionGradientEnd { get; set; } = SystemColors.ControlDark;
        public bool CaptionGradientPaint { get; set; }
        public bool PanelGradientPaint { get; set; }
        public Color BorderColor { get; set; } = SystemColors.ControlDark;
        public bool BorderRoundedTop { get; set; }
        public bool BorderRoundedBottom { get; set; }
        public bool FixResize { get; set; }

        /// <summary>
        /// Has zero height while the caption is hidden, so invalidating it then repaints nothing.
        /// </summary>
        private Rectangle CaptionBounds => new Rectangle(0, 0, Width, CaptionVisible ? _captionHeight : 0);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A hidden, zero-height or zero-width bar returns here, so the border, which is drawn
            // last, is skipped too.
            if (!CaptionVisible || _captionHeight <= 0 || Width <= 0)
                return;
            var bar = CaptionBounds;
            if (CaptionGradientPaint)
            {
                using (var brush = new LinearGradientBrush(bar, CaptionGradientBegin, CaptionGradientEnd, LinearGradientMode.Vertical))
                    e.Graphics.FillRectangle(brush, bar);
            }
            else
            {
                // Without gradient painting the bar takes the begin color alone.
                using (var brush = new SolidBrush(CaptionGradientBegin))
                    e.Graphics.FillRectangle(brush, bar);
            }
            var textBounds = new Rectangle(6, 0, CaptionTextWidth > 0 ? CaptionTextWidth : Width - 12, bar.Height);
            // With no CaptionFont set, a bold copy of the panel font is built once and cached in
            // _boldFont.
            TextRenderer.DrawText(e.Graphics, _captionText, CaptionFont ?? (_boldFont ?? (_boldFont = new Font(Font, FontStyle.Bold))), textBounds, CaptionForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            using (var pen = new Pen(BorderColor))
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }
    }
}
