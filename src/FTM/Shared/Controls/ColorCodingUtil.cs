/*
 * Converts a System.Drawing color to a WPF color by copying its alpha, red, green and blue.
 */
namespace FTM.Shared.Controls
{
    public static class ColorCodingUtil
    {
        public static System.Windows.Media.Color ToMediaColor(System.Drawing.Color color) => System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
    }
}
