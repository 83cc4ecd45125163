/*
 * Empty marker interface; it declares nothing for implementers.
 */
namespace FTM.Media.Views
{
    public interface ISlideShow
    {
    }
}
