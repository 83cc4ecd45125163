// A ToolStrip that can take the first click of an inactive window and hide the hover highlight.
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    public class ToolStripEx : ToolStrip
    {
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int MA_ACTIVATE = 1;
        private const int MA_ACTIVATEANDEAT = 2;

        public bool ClickThrough { get; set; }

        public bool SuppressHighlighting { get; set; }

        /// <summary>
        /// After default handling, an activate-and-eat answer to WM_MOUSEACTIVATE is changed to
        /// plain activate. The click that activates the window then also reaches the strip item
        /// instead of being discarded.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (ClickThrough && m.Msg == WM_MOUSEACTIVATE && m.Result == (System.IntPtr)MA_ACTIVATEANDEAT)
                m.Result = (System.IntPtr)MA_ACTIVATE;
        }

        protected override void OnMouseMove(MouseEventArgs mea)
        {
            // With SuppressHighlighting on, a move over a disabled item is not passed to the base
            // class, so no hover highlight is drawn for it. Enabled items and empty space are
            // handled as usual.
            if (SuppressHighlighting && GetItemAt(mea.Location) is ToolStripItem item && !item.Enabled)
                return;
            base.OnMouseMove(mea);
        }
    }
}
