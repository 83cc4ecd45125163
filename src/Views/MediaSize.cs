/*
 * Thumbnail sizes with explicit values 0 to 4, so stored numbers always map to the same names.
 */
namespace FTM.Media.Views
{
    public enum MediaSize
    {
        Icon = 0,
        Small = 1,
        Medium = 2,
        Large = 3,
        ExtraLarge = 4
    }
}
