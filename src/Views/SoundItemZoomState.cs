/*
 * Zoom phases of a sound item: two in-progress states and two settled ones.
 */
namespace FTM.Media.Views
{
    public enum SoundItemZoomState
    {
        Zooming,
        Zoomed,
        UnZooming,
        UnZoomed
    }
}
