/*
 * Empty marker interface; implementing it adds no members.
 */
namespace FTM.Media.Views
{
    public interface IOwnedMediaView
    {
    }
}
