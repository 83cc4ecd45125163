// A plain dialog: the given controls above an OK / Cancel bar.
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    public static class OkCancelDialog
    {
        /// <summary>
        /// The caller owns and must dispose the returned form; the content is added before the
        /// button bar, so a Fill control docks last and does not cover it.
        /// </summary>
        public static Form Create(string title, Size clientSize, params Control[] content)
        {
            var form = new Form { Text = title, ClientSize = clientSize, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false, MaximizeBox = false };
            // RightToLeft puts Cancel at the far right with OK to its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            form.Controls.AddRange(content);
            form.Controls.Add(buttons);
            // Enter clicks OK and Escape clicks Cancel; either button closes the modal form
            // through its DialogResult.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            return form;
        }
    }
}
