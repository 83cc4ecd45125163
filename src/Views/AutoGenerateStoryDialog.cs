/*
 * Asks whether a new story is filled in automatically or starts blank, returning Yes or No, and
 * can store the answer as a lasting setting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.Media.Views
{
    public partial class AutoGenerateStoryDialog : Form
    {
        public AutoGenerateStoryDialog()
        {
            InitializeComponent();
            pictureBox1.Image = SystemIcons.Question.ToBitmap();
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
        }

        /// <summary>
        /// If the always box is ticked, the choice is written to Auto_PopulateSmartStories as
        /// Always or Never. The Cancel button closes the dialog with Cancel and leaves the setting
        /// untouched.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (radioButtonAutoPopulate.Checked)
            {
                if (alwaysUseCheckBox.Checked)
                {
                    Settings.Default.Auto_PopulateSmartStories = AutoPopulateSmartStories.Always;
                }
                DialogResult = DialogResult.Yes;
            }
            else
            {
                if (alwaysUseCheckBox.Checked)
                {
                    Settings.Default.Auto_PopulateSmartStories = AutoPopulateSmartStories.Never;
                }
                DialogResult = DialogResult.No;
            }
            Close();
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }
    }
}
