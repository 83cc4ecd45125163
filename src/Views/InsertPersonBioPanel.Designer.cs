namespace FTM.Media.Views
{
	partial class InsertPersonBioPanel
	{
		System.Windows.Forms.Panel panel1;

		void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertPersonBioPanel));
			panel1 = new System.Windows.Forms.Panel();
			SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// InsertPersonBioPanel
			// 
			Controls.Add(panel1);
			Name = "InsertPersonBioPanel";
			ResumeLayout(false);
		}
	}
}
