namespace FTM.Media.Views.CropMediaDialog.Enums
{
    /// <summary>
    /// ViewState indicates the current state of the mediaCropDialog.
    /// </summary>
    internal enum ViewState
    {
        Edit,
        ShowCache,
        MediaNotFound,
    }
}
