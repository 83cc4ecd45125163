// A tool strip item hosting a WPF view bound to a view model.
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace FTM.Shared.Controls.WPFUtils
{
    /// <summary>
    /// The hosted control is an ElementHost, 120 by 24, holding a new TView.
    /// </summary>
    public class WpfToolStripHostWrapper<TView, TViewModel> : ToolStripControlHost
        where TView : System.Windows.FrameworkElement, new()
    {
        private TViewModel _viewModel;

        public WpfToolStripHostWrapper() : base(new ElementHost { Child = new TView(), Width = 120, Height = 24 })
        {
            // Reads the view back from the host, so View is the very instance the tool strip
            // shows.
            View = (TView)((ElementHost)Control).Child;
        }

        public WpfToolStripHostWrapper(TViewModel viewModel) : this()
        {
            ViewModel = viewModel;
        }

        public TView View { get; }

        public TViewModel ViewModel
        {
            get { return _viewModel; }
            // Assigning the view model also makes it the view's DataContext, so the bindings in
            // TView resolve against it.
            set { _viewModel = value; View.DataContext = value; }
        }

        public new virtual bool Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; }
        }
    }
}
