// A spinner shown while something loads.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    public class WaitControl : UserControl
    {
        private const int Spokes = 12;
        /// <summary>
        /// This is a WinForms timer, so Tick runs on the UI thread and can call Invalidate
        /// directly. Each tick moves the highlight one spoke, every 100 ms.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = 100 };
        private int _step;

        public WaitControl()
        {
            DoubleBuffered = true;
            _timer.Tick += (s, e) => { _step = (_step + 1) % Spokes; Invalidate(); };
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The timer runs only while the control is visible, so hiding the spinner stops both
            // the animation and the repaints.
            _timer.Enabled = Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The radius is half the smaller side less 4, capped at 24. Below 4 nothing is drawn,
            // so a 10x10 control gets a radius of 1 and stays blank.
            int radius = Math.Min(Math.Min(Width, Height) / 2 - 4, 24);
            if (radius < 4)
                return;
            var center = new PointF(Width / 2f, Height / 2f);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            for (int i = 0; i < Spokes; i++)
            {
                double angle = 2 * Math.PI * i / Spokes;
                // With _step at 0, spoke 0 gets alpha 40 and spoke 11 gets 40 + 215*11/12 = 237.
                // Because the brightest spoke sits just behind _step, it moves forward on every
                // tick.
                int alpha = 40 + 215 * ((i - _step + Spokes) % Spokes) / Spokes;
                using (var pen = new Pen(Color.FromArgb(alpha, ForeColor), Math.Max(2, radius / 6)) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                {
                    // Each spoke runs from half the radius out to the full radius.
                    e.Graphics.DrawLine(pen,
                        center.X + (float)(Math.Cos(angle) * radius / 2), center.Y + (float)(Math.Sin(angle) * radius / 2),
                        center.X + (float)(Math.Cos(angle) * radius), center.Y + (float)(Math.Sin(angle) * radius));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
