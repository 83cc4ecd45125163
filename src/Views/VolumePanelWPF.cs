/*
 * Hosts the WPF volume panel view in a tool strip, bound to an IVolumable model, and keeps the
 * view's IsEnabled in step with Enabled.
 */
using FTM.Shared.Controls.WPFUtils;
using FTM.Shared.EventArgs;

namespace FTM.Media.Views
{
	internal class VolumePanelWpf : WpfToolStripHostWrapper<VolumePanelView, IVolumable>
	{
		public override bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				base.Enabled = value;
				View.IsEnabled = value;
			}
		}

		public VolumePanelWpf()
		{
		}

		public VolumePanelWpf(IVolumable viewModel)
			: base(viewModel)
		{
		}
	}
}
