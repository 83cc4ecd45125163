// A button with a drop-down arrow at its right that opens its ContextMenuStrip.
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    public class SplitButton : Button
    {
        /// <summary>
        /// Width in pixels of the arrow zone at the right edge. On a 100-pixel-wide button, presses
        /// at X 82 and beyond count as arrow presses.
        /// </summary>
        private const int SplitWidth = 18;
        private bool _showSplit = true;
        private bool _showSplitLine = true;

        /// <summary>
        /// Both setters call Invalidate so the arrow and divider are repainted at once.
        /// </summary>
        public bool ShowSplit
        {
            get { return _showSplit; }
            set { _showSplit = value; Invalidate(); }
        }

        public bool ShowSplitLine
        {
            get { return _showSplitLine; }
            set { _showSplitLine = value; Invalidate(); }
        }

        /// <summary>
        /// A left release inside the arrow zone shows ContextMenuStrip just below the button's
        /// bottom-left corner and skips the base handling. Without a menu, the press acts as an
        /// ordinary click.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            if (_showSplit && mevent.Button == MouseButtons.Left && mevent.X >= Width - SplitWidth && ContextMenuStrip != null)
            {
                ContextMenuStrip.Show(this, new Point(0, Height));
                return;
            }
            base.OnMouseUp(mevent);
        }

        /// <summary>
        /// Re-checks the cursor against the same zone, so a press on the arrow does not also raise
        /// Click.
        /// </summary>
        protected override void OnClick(System.EventArgs e)
        {
            if (_showSplit && ContextMenuStrip != null && PointToClient(MousePosition).X >= Width - SplitWidth)
                return;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (!_showSplit)
                return;
            var g = pevent.Graphics;
            int x = Width - SplitWidth;
            if (_showSplitLine)
                g.DrawLine(SystemPens.ButtonShadow, x, 4, x, Height - 5);
            // Centres a downward triangle in the arrow zone, 8 pixels wide and 4 tall. It is drawn
            // in GrayText while the button is disabled.
            int cx = x + SplitWidth / 2, cy = Height / 2;
            using (var brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
                g.FillPolygon(brush, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) });
        }
    }
}
