// A WinForms control that hosts the control its subclass builds (an ElementHost or a browser).
using System;
using System.Windows.Forms;

namespace FTM.Shared.Controls.WPFUtils
{
    public abstract class WpfControlWrapper : Control
    {
        private Control _child;

        public new virtual bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        protected abstract Control ToControl();

        protected override void OnCreateControl()
        {
            if (_child == null && (_child = ToControl()) != null)
            {
                _child.Dock = DockStyle.Fill;
                Controls.Add(_child);
            }
            base.OnCreateControl();
        }
    }
}
