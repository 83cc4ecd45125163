/*
 * Shows a help topic with the main form as owner; an empty path or a missing file does nothing.
 */
using System.IO;
using System.Windows.Forms;

namespace FTM.Shared
{
    public static class HelpUtility
    {
        public static void ShowHelp(string file, HelpNavigator navigator, object topic)
        {
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
            {
                Help.ShowHelp(FTMApplicationContext.Instance.MainForm, file, navigator, topic);
            }
        }
    }
}
