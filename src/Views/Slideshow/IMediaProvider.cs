/*
 * Contract for a slideshow's media source: it exposes a data service, container, title and
 * category, takes a service and category in Initialize, and gives media lists through UpdateMedia.
 */
namespace FTM.Media.Views.Slideshow
{
    using TaldaTor.Shared.Interfaces;

    public interface IMediaProvider
    {
        IDataService DataService { get; }
        IMediaContainer MediaContainer { get; }
        string SlideshowTitle { get; }
        bool EnableOtherMedia { get; }
        string CurrentCategory { get; }
        void Initialize(IDataService service, object category);
        ImageMediaList UpdateMedia(MovieOptions options, string category);
        IMedia RefreshMedia(IMedia media, int order);
        string AddMessage();
    }
}
