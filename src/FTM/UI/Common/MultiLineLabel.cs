// A label whose text wraps over several lines.
using System.Windows.Forms;

namespace FTM.UI.Common
{
    public class MultiLineLabel : Label
    {
        public MultiLineLabel()
        {
            AutoSize = false;
        }
    }
}
