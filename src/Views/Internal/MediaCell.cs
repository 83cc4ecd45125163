/*
 * Grid cell that paints a media item with the list view's item drawers instead of as a plain
 * image. A MediaItem value passes through formatting untouched. Painting then clears the cell to
 * the window colour and, when the item has media, hands the drawing to a default or a selected
 * drawer configured from the cell and its grid.
 */
namespace FTM.Media.Views.Internal {
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using FTM.Media.Views.Drawing;
    using FTM.Shared;

    public class MediaCell : DataGridViewImageCell {
        public MediaCell() {
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueConverter, TypeConverter formattedConverter, DataGridViewDataErrorContexts context) {
            // Returning the MediaItem itself keeps the base image cell's formatting from trying to
            // convert it to an image.
            if (value != null && value is MediaItem) {
                return value as MediaItem;
            }

            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueConverter, formattedConverter, context);
        }

        protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex) {
            return GetValue(rowIndex) is MediaItem ? Rectangle.Empty : base.GetContentBounds(graphics, cellStyle, rowIndex);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle borderStyle, DataGridViewPaintParts paintParts) {
            //// Paint background
            graphics.DrawRectangle(SystemPens.Window, cellBounds);
            // The whole cell is cleared to the window colour first, so cells without media still
            // show blank.
            graphics.FillRectangle(SystemBrushes.Window, cellBounds);

            // Values that are not a MediaItem, or that carry no media, stop after the background.
            if (!(value is MediaItem) || (value as MediaItem).Media == null) {
                return;
            }

            var mediaItem = value as MediaItem;

            ItemDrawer drawer = new DefaultItemDrawer();

            // Selected rows use SelectedItemDrawer; all other rows keep the default drawer.
            if ((elementState & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected) {
                drawer = new SelectedItemDrawer();
            }

            // This cast requires the cell to sit in a MediaListViewCore grid; in any other grid it
            // throws InvalidCastException.
            drawer.AllowOwnedIcon = ((MediaListViewCore)(this.DataGridView)).IsOwnedMediaView;
            drawer.Bounds = cellBounds;
            drawer.Font = this.DataGridView.Font;
            drawer.Media = mediaItem.Media;
            drawer.MediaSize = (int)mediaItem.MediaSize;
            drawer.BadgeValue = mediaItem.MediaBadgeValue;
            drawer.OverrideImage = null;
            drawer.DrawItem(graphics);
        }
    }
}
