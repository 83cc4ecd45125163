// Images of the program's user interface: plain placeholders, a new bitmap on each read as resources give.
using System.Drawing;

namespace FTM.Shared
{
    /// <summary>
    /// Each property calls Get, so every read allocates a new Bitmap that the caller owns; two
    /// reads never return the same object.
    /// </summary>
    public static class GlobalResources
    {
        /// <summary>
        /// Draws a placeholder of size by size pixels: a whitesmoke square with a grey border, 16
        /// pixels unless a size is given.
        /// </summary>
        private static Bitmap Get(string name, int size = 16)
        {
            var bmp = new Bitmap(size, size);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);
                // Width and height are size-1 so that the border's right and bottom edges land on
                // the last pixel inside the bitmap.
                g.FillRectangle(Brushes.WhiteSmoke, 0, 0, size - 1, size - 1);
                g.DrawRectangle(Pens.Gray, 0, 0, size - 1, size - 1);
                // Only media_missing gets anything beyond the box; for every other name the name
                // is ignored and the images come out identical.
                if (name == nameof(media_missing))
                {
                    using (var pen = new Pen(Color.Firebrick, 3))
                    {
                        // Two 3-pixel lines from a quarter to three quarters of the side form an
                        // X; at 64 pixels they run from 16 to 48.
                        g.DrawLine(pen, size / 4, size / 4, size * 3 / 4, size * 3 / 4);
                        g.DrawLine(pen, size * 3 / 4, size / 4, size / 4, size * 3 / 4);
                    }
                }
            }
            return bmp;
        }

        /// <summary>
        /// This is the only 64-pixel image; all the others use the 16-pixel default.
        /// </summary>
        public static Bitmap media_missing => Get(nameof(media_missing), 64);
        public static Bitmap Add_Watermark => Get(nameof(Add_Watermark));
        public static Bitmap Close_X_small => Get(nameof(Close_X_small));
        public static Bitmap EditFactPencilIcon => Get(nameof(EditFactPencilIcon));
        public static Bitmap ImageActualSize => Get(nameof(ImageActualSize));
        public static Bitmap ImageFitToScreen => Get(nameof(ImageFitToScreen));
        public static Bitmap ImageRotateLeft => Get(nameof(ImageRotateLeft));
        public static Bitmap ImageRotateRight => Get(nameof(ImageRotateRight));
        public static Bitmap Slide_Launch => Get(nameof(Slide_Launch));
        public static Bitmap Slide_MoveBackward => Get(nameof(Slide_MoveBackward));
        public static Bitmap Slide_MoveForward => Get(nameof(Slide_MoveForward));
        public static Bitmap Slide_MoveToFirst => Get(nameof(Slide_MoveToFirst));
        public static Bitmap Slide_MoveToLast => Get(nameof(Slide_MoveToLast));
        public static Bitmap _switch => Get(nameof(_switch));
        public static Bitmap arrow_left => Get(nameof(arrow_left));
        public static Bitmap arrow_right => Get(nameof(arrow_right));
        public static Bitmap artifact_add_new => Get(nameof(artifact_add_new));
        public static Bitmap downloadImage => Get(nameof(downloadImage));
        public static Bitmap index_sm => Get(nameof(index_sm));
        public static Bitmap link_chain => Get(nameof(link_chain));
        public static Bitmap lock_mini => Get(nameof(lock_mini));
        public static Bitmap media_small => Get(nameof(media_small));
        public static Bitmap media_usage => Get(nameof(media_usage));
        public static Bitmap open_media_file => Get(nameof(open_media_file));
        public static Bitmap person_fact_female_small => Get(nameof(person_fact_female_small));
        public static Bitmap person_fact_male_small => Get(nameof(person_fact_male_small));
        public static Bitmap person_female_small => Get(nameof(person_female_small));
        public static Bitmap person_male_small => Get(nameof(person_male_small));
        public static Bitmap place_small => Get(nameof(place_small));
        public static Bitmap relation => Get(nameof(relation));
        public static Bitmap rpane_facts => Get(nameof(rpane_facts));
        public static Bitmap source_small => Get(nameof(source_small));
        public static Bitmap timeline => Get(nameof(timeline));
        public static Bitmap unlink => Get(nameof(unlink));
        public static Bitmap view_media => Get(nameof(view_media));
    }
}
