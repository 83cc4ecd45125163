/*
 * Bit flags naming which kinds of program settings changed; values are distinct powers of two, so
 * several can combine in one value.
 */
namespace FTM.UI.Common.ProgramSettingsInfoChanged
{
    [System.Flags]
    public enum SettingsChanged
    {
        Colors = 1,
        ReadOnlyChanged = 2,
        Units = 4,
        BackgroundColorTheme = 8,
        ItemsFavorites = 16,
        ItemsMedia = 32,
        ItemsSmartitem = 64
    }
}
