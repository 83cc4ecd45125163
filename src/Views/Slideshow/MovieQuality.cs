/*
 * Two quality levels; Low is 0, so it is the default value.
 */
namespace FTM.Media.Views.Slideshow
{
    public enum MovieQuality
    {
        Low,
        High
    }
}
