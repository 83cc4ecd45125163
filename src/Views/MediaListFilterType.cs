namespace FTM.Media.Views
{
    /// <summary>
    /// Indicates the type of list that should be displayed.
    /// All - indicates all media
    /// MediaCategory - indicates media with the specified category
    /// MasterSource - indicates media with the specified master source
    /// LinkedPerson - indicates media that are linked to the specified person
    /// ImmediateFamily - indicates media that belong (linked or not) to the specified person's
    /// immediate family (self, parents, spouse, children)
    /// </summary>
    public enum MediaListFilterType
    {
        All = 0,
        MediaCategory = 1,
        MasterSource = 2,
        LinkedPerson = 3,
        ImmediateFamily = 4
    }
}
