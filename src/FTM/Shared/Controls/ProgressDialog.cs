// Shows the progress of work running on another thread; the thread starts when the dialog is shown.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// A worker thread reports through SetRange, SetText and Increment, which are marshalled to the
    /// UI thread. The Canceled event tells the owner when the user closes the dialog while the
    /// thread is still running.
    /// </summary>
    public class ProgressDialog : Form
    {
        private readonly Label[] _labels;
        private readonly ProgressBar _bar;
        private readonly Button _cancel;
        private readonly Thread _thread;
        private readonly object _threadArgument;
        private readonly bool _startThread;

        /// <summary>
        /// Creates one label per line, and at least one even when lines is null or empty. Labels
        /// are stacked 22 pixels apart. Example: 3 lines give top = 14 + 66 = 80, so the bar is at
        /// y 80, the button at y 110, and the client area is 142 high. A maximum below 1 is raised
        /// to 1.
        /// </summary>
        public ProgressDialog(string title, bool canCancel, int maximum, bool startThread, object threadArgument, Thread thread, string[] lines)
        {
            _thread = thread;
            _threadArgument = threadArgument;
            _startThread = startThread;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            int count = Math.Max(1, lines?.Length ?? 0);
            _labels = new Label[count];
            for (int i = 0; i < count; i++)
            {
                _labels[i] = new Label { Location = new Point(12, 10 + i * 22), Size = new Size(396, 20), AutoEllipsis = true, Text = lines != null && i < lines.Length ? lines[i] : string.Empty };
                Controls.Add(_labels[i]);
            }
            int top = 14 + count * 22;
            _bar = new ProgressBar { Location = new Point(12, top), Size = new Size(396, 20), Maximum = Math.Max(1, maximum) };
            _cancel = new Button { Text = "Cancel", Location = new Point(333, top + 30) };
            // The button only closes the form; OnFormClosing then decides whether to refuse the
            // close or raise Canceled.
            _cancel.Click += (s, e) => Close();
            Controls.Add(_bar);
            Controls.Add(_cancel);
            ClientSize = new Size(420, top + 62);
            CanCancel = canCancel;
        }

        /// <summary>
        /// Raised at most once, from OnFormClosing on the UI thread. The dialog does not stop the
        /// thread; handlers must tell the worker to end.
        /// </summary>
        public event EventHandler Canceled;

        /// <summary>
        /// Mirrors the button's Enabled state, which Cancel clears, so CanCancel reads false once
        /// cancelling has begun.
        /// </summary>
        public bool CanCancel
        {
            get { return _cancel.Enabled; }
            set { _cancel.Enabled = value; }
        }

        public bool IsCancelling { get; private set; }

        /// <summary>
        /// The maximum is kept above the minimum, so SetRange(5, 5) gives a range of 5 to 6, and
        /// the value is reset to the minimum.
        /// </summary>
        public void SetRange(int minimum, int maximum)
        {
            OnUi(() =>
            {
                _bar.Minimum = minimum;
                _bar.Maximum = Math.Max(minimum + 1, maximum);
                _bar.Value = minimum;
            });
        }

        public void SetText(int line, string text)
        {
            // Out-of-range line numbers are clamped: -1 goes to the first label, and 7 with three
            // labels goes to the last.
            OnUi(() => _labels[Math.Min(Math.Max(line, 0), _labels.Length - 1)].Text = text);
        }

        public void Increment(int step)
        {
            // The value is capped at Maximum, so overshooting steps leave the bar full.
            OnUi(() => _bar.Value = Math.Min(_bar.Maximum, _bar.Value + step));
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            // Starting here means the window handle exists before the worker's first update needs
            // BeginInvoke. The Unstarted check means showing the dialog again does not start the
            // thread a second time.
            if (_startThread && _thread != null && _thread.ThreadState.HasFlag(ThreadState.Unstarted))
                _thread.Start(_threadArgument);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Intercepts only a user close while the thread is alive and the result is not OK; OK
            // marks a normal finish. When cancelling is not allowed, the close is refused.
            // Otherwise Canceled is raised and the close continues.
            if (e.CloseReason == CloseReason.UserClosing && DialogResult != DialogResult.OK && _thread != null && _thread.IsAlive)
            {
                if (!CanCancel)
                {
                    e.Cancel = true;
                    return;
                }
                Cancel();
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The IsCancelling flag makes Canceled fire only once, and disabling the button blocks
        /// further clicks while handlers run.
        /// </summary>
        private void Cancel()
        {
            if (IsCancelling)
                return;
            IsCancelling = true;
            _cancel.Enabled = false;
            Canceled?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Calls from the worker thread are posted with BeginInvoke, which does not wait, while
        /// UI-thread calls run at once. A disposed form ignores updates. InvalidOperationException,
        /// such as from a missing or closing handle, is swallowed, so updates that race a close are
        /// dropped.
        /// </summary>
        private void OnUi(Action action)
        {
            if (IsDisposed)
                return;
            try
            {
                if (InvokeRequired)
                    BeginInvoke(action);
                else
                    action();
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
