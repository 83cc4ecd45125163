/*
 * Carries whether the watched image file currently exists, and is raised when the file disappears
 * or reappears.
 */
namespace FTM.Media.Views.CropMediaDialog.EventsArgs
{
    public class FileSourceArgs : System.EventArgs
    {
        #region Properties
        public bool IsFileExist { get; private set; }
        #endregion

        #region Constructors
        public FileSourceArgs(bool isFileExist)
        {
            IsFileExist = isFileExist;
        }
        #endregion
    }
}
