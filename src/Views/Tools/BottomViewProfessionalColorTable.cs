/*
 * Tool strip colours that run from the system control colour to its dark shade, with dark borders;
 * all other colours come from ProfessionalColorTable.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Media.Views.Tools
{
    internal class BottomViewProfessionalColorTable : ProfessionalColorTable
    {
        public override Color ToolStripGradientBegin => SystemColors.Control;

        public override Color ToolStripGradientMiddle => SystemColors.Control;

        public override Color ToolStripGradientEnd => SystemColors.ControlDark;

        public override Color ToolStripBorder => SystemColors.ControlDark;
    }
}
