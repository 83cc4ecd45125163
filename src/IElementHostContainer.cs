using System.Windows;

namespace FTM.Media
{
    public interface IElementHostContainer
    {
        /// <summary>
        /// Show an ElementHost child, overlaying any media thumbnail nav bar, etc
        /// </summary>
        void ShowElementHost(UIElement child);

        /// <summary>
        /// Hide the ElementHost overlay
        /// </summary>
        void HideElementHost();
    }

    public interface IMediaViewerHost : IElementHostContainer
    {
        /// <summary>
        /// Determines how the media viewer should respond when attempting to apply tags to a media. 
        /// Since media objects can be shared across media tabs, a single media might
        /// need to be edited from different owning objects at the same time.
        /// If we cannot get the ownership lock we give the exisiting media tag controller the
        /// option of responding with some approch other than being closed.
        /// </summary>
        MediaViewerHostResponse ApproveChanges(TaldaTor.Shared.Interfaces.IMedia media, FTM.Shared.Commands.FTMCommand mediaChangesCommand);
    }

    /// <summary>
    /// Indicates possible events that a media viewer host may invoke to respond to the
    /// current media viewer in response to the media viewer hosts ApproveChanges invokation.
    /// </summary>
    public enum MediaViewerHostResponse
    {
        /// <summary>
        /// Decline the current media changes
        /// </summary>
        Decline,
        /// <summary>
        /// Approved the changes a close the current media viewer
        /// </summary>
        Approve,
        /// <summary>
        /// Take ownership of the current operation.  Ie. Given that media X is changed in 
        /// tab A, now it is also attempted to changed in tab B.
        /// </summary>
        TakeOwnership,
    }
}
