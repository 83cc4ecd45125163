namespace FTM.Media.Views
{
	partial class InsertNotePanel
	{
		System.ComponentModel.IContainer components = null;
		System.Windows.Forms.Panel panel1;

		void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertNotePanel));
			panel1 = new System.Windows.Forms.Panel();
			SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(panel1, "panel1");
			panel1.BackColor = global::System.Drawing.SystemColors.Window;
			panel1.Name = "panel1";
			// 
			// InsertNotePanel
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			Controls.Add(panel1);
			Name = "InsertNotePanel";
			ResumeLayout(false);
		}
	}
}
