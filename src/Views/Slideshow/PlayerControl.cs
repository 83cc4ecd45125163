/*
 * Hosts a Windows Media Player control and plays the finished movie found at the options' output
 * path.
 */
namespace FTM.Media.Views.Slideshow {
    using System.ComponentModel;
    using System.Windows.Forms;

    [ToolboxItem(false)]
    public partial class PlayerControl : UserControl {
        public PlayerControl() {
            this.InitializeComponent();
        }

        public void Play(MovieOptions options) {
            this.mediaPlayer.URL = options.Output;
            this.mediaPlayer.Ctlcontrols.play();
        }
    }
}
