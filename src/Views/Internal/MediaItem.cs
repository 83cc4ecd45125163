using MyFamily.Shared.Interfaces;

namespace FTM.Media.Views.Internal
{
    // The MediaItem class is used by the datagridviews to store information
    // about the item. It stores the media object and the size
    internal class MediaItem
    {
        internal IMedia Media { get; private set; }
        internal MediaSize MediaSize { get; private set; }
        internal int MediaBadgeValue { get; private set; }

        internal MediaItem(IMedia media, MediaSize size)
        {
            Media = media;
            MediaSize = size;
        }

        internal MediaItem(IMedia media, MediaSize size, int mediaBadgeValue)
        {
            Media = media;
            MediaSize = size;
            MediaBadgeValue = mediaBadgeValue;
        }
    }
}
