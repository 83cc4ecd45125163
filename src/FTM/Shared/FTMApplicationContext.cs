/*
 * One shared ApplicationContext; HelpUtility uses its MainForm as the owner of help windows.
 */
using System.Windows.Forms;

namespace FTM.Shared
{
    public class FTMApplicationContext : ApplicationContext
    {
        public static FTMApplicationContext Instance { get; } = new FTMApplicationContext();
    }
}
