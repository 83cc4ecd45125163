// The program keeps the thumbnail size the media lists last used in the user's settings.
namespace FTM.Media
{
    using FTM.Media.Views;
    using FTM.Shared;
    using Microsoft.Practices.CompositeUI.EventBroker;

    public partial class ShellCommands
    {
        [EventSubscription("MediaSizeChanged", ThreadOption.UserInterface)]
        public void OnMediaSizeChanged(object sender, EventArgs<MediaSize> e)
        {
            Settings.Default.MediaSizeInTabPanel = (int)e.Data;
            Settings.Default.Save();
        }
    }
}
