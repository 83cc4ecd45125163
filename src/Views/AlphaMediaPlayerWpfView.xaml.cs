using System.Windows.Controls;

namespace FTM.Media.Views
{
    /// <summary>
    /// Interaction logic for AlphaMediaPlayerWpfView.xaml
    /// </summary>
    public partial class AlphaMediaPlayerWpfView : UserControl
    {
        public AlphaMediaPlayerWpfView()
        {
            InitializeComponent();
        }
    }
}
