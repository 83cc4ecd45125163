namespace FTM.Media.Views
{
    public interface IStoryDialog
    {
        void InitView();

        // Update the ttile with the name of the person the story is about.
        void UpdatePersonName( string name);

    }
}
