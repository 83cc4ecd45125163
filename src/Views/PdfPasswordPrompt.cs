/*
 * Modal password dialog; each read of Password builds a new SecureString from the masked text box.
 */
using System.Security;
using System.Windows.Forms;
using FTM.Shared.Helpers;

namespace FTM.Media.Views
{
	public partial class PdfPasswordPrompt : Form
	{
		public PdfPasswordPrompt()
		{
			InitializeComponent();
		}

		public SecureString Password => SecureStringHelper.StringToSecureString(_tbPassword.Text);
	}
}
