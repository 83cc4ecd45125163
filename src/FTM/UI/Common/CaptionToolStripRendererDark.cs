// Renders a tool strip on a dark caption bar: light text, no border.
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    public class CaptionToolStripRendererDark : ToolStripProfessionalRenderer
    {
        public CaptionToolStripRendererDark()
        {
            RoundedEdges = false;
        }

        /// <summary>
        /// Left empty so no border is drawn around the strip.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Only items on the strip itself get white text, or gray when disabled; drop-down
            // menus keep the base renderer's text colors.
            if (e.ToolStrip != null && !(e.ToolStrip is ToolStripDropDown))
                e.TextColor = e.Item.Enabled ? Color.White : Color.Gray;
            base.OnRenderItemText(e);
        }
    }
}
