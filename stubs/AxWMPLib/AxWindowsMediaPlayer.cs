// Stands in for the media player ActiveX control: a plain control that shows the name of the file it plays.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        private string _url = string.Empty;
        private bool _playing;

        public AxWindowsMediaPlayer()
        {
            Ctlcontrols = new PlayerControls(this);
            BackColor = Color.Black;
            ForeColor = Color.White;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxHost.State OcxState { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PlayerControls Ctlcontrols { get; }

        public string URL
        {
            get => _url;
            set
            {
                // Setting URL here only records the name and clears the play mark, whereas the
                // real player starts playback on a new URL by default.
                _url = value ?? string.Empty;
                _playing = false;
                Invalidate();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = _url.Length == 0 ? string.Empty : (_playing ? "\u25B6 " : string.Empty) + Path.GetFileName(_url);
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        public class PlayerControls
        {
            private readonly AxWindowsMediaPlayer _owner;

            internal PlayerControls(AxWindowsMediaPlayer owner)
            {
                _owner = owner;
            }

            public void play()
            {
                // play only sets a flag and repaints; no media is decoded or played, unlike the
                // real control.
                _owner._playing = _owner._url.Length > 0;
                _owner.Invalidate();
            }
        }
    }
}
