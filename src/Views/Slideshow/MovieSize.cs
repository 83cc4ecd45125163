/*
 * Two sizes; Small is 0, so it is the default value.
 */
namespace FTM.Media.Views.Slideshow
{
    public enum MovieSize
    {
        Small,
        Large
    }
}
