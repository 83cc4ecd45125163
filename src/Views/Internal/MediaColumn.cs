/*
 * Sets up a grid image column whose cells are MediaCell instances holding MediaItem values,
 * centred with six pixels of padding.
 */
using System.Windows.Forms;

namespace FTM.Media.Views.Internal
{
    public class MediaColumn : DataGridViewImageColumn
    {
        private const int MediaPadding = 6;

        public MediaColumn()
        {
            CellTemplate = new MediaCell();
            DefaultCellStyle.Padding = new Padding(MediaPadding);
            DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // Replaces the image column's default placeholder image, so cells without a value draw
            // nothing.
            DefaultCellStyle.NullValue = null;
            ValueType = typeof(MediaItem);
        }
    }
}
