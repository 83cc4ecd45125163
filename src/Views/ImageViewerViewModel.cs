/*
 * Declares an image-viewer view model that adds nothing to its base.
 */
using FTM.Shared.ViewModels;

namespace FTM.Media.Views
{
    public class ImageViewerViewModel : ViewModelBase
    {
        public ImageViewerViewModel()
        {
        }
    }
}
