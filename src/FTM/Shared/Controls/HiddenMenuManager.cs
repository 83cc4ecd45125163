// Shows a form's hidden main menu while Alt is held, and hides it again.
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    public class HiddenMenuManager
    {
        private Form _form;

        /// <summary>
        /// When the form or its MainMenuStrip is null, no handlers are attached. Otherwise
        /// KeyPreview lets the form see key events before the focused child control, so Alt works
        /// wherever focus is.
        /// </summary>
        public HiddenMenuManager(Form form)
        {
            _form = form;
            if (_form?.MainMenuStrip == null)
                return;
            _form.KeyPreview = true;
            _form.KeyDown += OnKey;
            _form.KeyUp += OnKey;
        }

        /// <summary>
        /// Removing handlers that were never attached has no effect, so this works after an early
        /// return too. A second call does nothing.
        /// </summary>
        public void Cleanup()
        {
            if (_form != null)
            {
                _form.KeyDown -= OnKey;
                _form.KeyUp -= OnKey;
                _form = null;
            }
        }

        /// <summary>
        /// Keys.Menu is the Alt key. e.Alt is set while Alt is down and clear when it is released,
        /// so the strip's visibility follows the key.
        /// </summary>
        private void OnKey(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Menu && _form?.MainMenuStrip != null)
                _form.MainMenuStrip.Visible = e.Alt;
        }
    }
}
