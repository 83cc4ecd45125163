/*
 * WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace FTM.Media.Views
{
    public partial class VolumePanelView : UserControl
    {
        public VolumePanelView()
        {
            InitializeComponent();
        }
    }
}
