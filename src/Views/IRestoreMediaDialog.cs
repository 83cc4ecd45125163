/*
 * Dialog contract for a collection of missing media items, letting callers update or remove one
 * item and check for cancellation.
 */
namespace FTM.Media.Views
{
    public interface IRestoreMediaDialog
    {
        MissingMediaItemCollection ItemCollection { get; set; }

        bool SearchCancelled { get; }

        void UpdateItemStatus(MissingMediaItem mediaItem);

        void RemoveItem(MissingMediaItem mediaItem);
    }
}
