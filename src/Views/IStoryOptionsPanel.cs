/*
 * Panel contract with a single initialization call.
 */
namespace FTM.Media.Views
{
    public interface IStoryOptionsPanel
    {
        void InitView();
    }
}
