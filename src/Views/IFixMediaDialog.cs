/*
 * Lets a controller run the dialog's FixScrewedUpMedia action and close it, optionally with a
 * message.
 */
namespace FTM.Media.Views
{
    public interface IFixMediaDialog
    {
        void FixScrewedUpMedia();
        void CloseDialog(string message = "");
    }
}
