/*
 * Direction for moving to a neighbouring item, with None meaning no move.
 */
namespace FTM.Media.Views
{
    public enum SkipDirection
    {
        None,
        Next,
        Previous,
    }
}
