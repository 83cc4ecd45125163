namespace FTM.Media.Views.Internal
{
    /// <summary>
    /// Provides functionality to display media 
    /// </summary>
    internal class MediaListViewControl : MediaListViewDragDrop
    {

        internal MediaListViewControl()
        {

        }
    }
}
