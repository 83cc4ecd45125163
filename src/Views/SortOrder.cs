/*
 * Three sort modes with explicit values; Auto is the default zero value.
 */
namespace FTM.Media.Views
{
    public enum SortOrder
    {
        Auto = 0,
        Current = 1,
        Unsorted = 2,
    }
}
