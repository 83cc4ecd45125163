// The media item report in its plainest form: a print preview of one page for the media item.
namespace FTM.Media
{
    using System;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using FTM.Shared;
    using Microsoft.Practices.CompositeUI.EventBroker;
    using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;

    public partial class ShellCommands
    {
        /// <summary>
        /// Opens a print preview for the published media item. Pages are drawn on demand by the
        /// PrintPage handler, and the document and dialog are disposed after the preview closes.
        /// </summary>
        [EventSubscription("Publish_MediaItemReport", ThreadOption.UserInterface)]
        public void OnMediaItemReport(object sender, EventArgs<IMedia> e)
        {
            using (var document = new PrintDocument { DocumentName = e.Data.Caption })
            using (var preview = new PrintPreviewDialog { Document = document, Text = e.Data.Caption, Size = new Size(640, 760) })
            {
                document.PrintPage += (s, args) => DrawMediaItemReport(e.Data, args);
                preview.ShowDialog(FTMApplicationContext.Instance.MainForm);
            }
        }

        private static void DrawMediaItemReport(IMedia media, PrintPageEventArgs args)
        {
            // Lays out everything inside the margin bounds: the title, an optional picture in the
            // upper half, then the text.
            var bounds = args.MarginBounds;
            using (var font = new Font(FontFamily.GenericSansSerif, 11f))
            using (var title = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold))
            {
                args.Graphics.DrawString(media.Caption, title, Brushes.Black, bounds);
                // The next element starts 20 units below the title's measured, wrapped height. A
                // 25-unit-tall title at top 100 puts it at 145.
                var top = bounds.Top + (int)args.Graphics.MeasureString(media.Caption ?? string.Empty, title, bounds.Width).Height + 20;
                // Only an existing image file is drawn, scaled into a box as wide as the margins
                // and half their height. The text then moves down by that half plus 20, whatever
                // the scaled size.
                if (File.Exists(media.Filename) && media.Filename.IsImage())
                {
                    using (var picture = ImageUtils.GdiImageFromFile(media.Filename))
                    {
                        var box = ImageUtils.GetScaledRectangle(picture, new Rectangle(bounds.Left, top, bounds.Width, bounds.Height / 2));
                        args.Graphics.DrawImage(picture, box);
                        top += bounds.Height / 2 + 20;
                    }
                }

                // Joins date, description and file name with blank lines and drops empty ones.
                // They fill the rest of the margin box below top, and text beyond its bottom is
                // not drawn.
                var text = string.Join(Environment.NewLine + Environment.NewLine,
                    new[] { media.Date, media.Description, Path.GetFileName(media.Filename) }.Where(t => !string.IsNullOrEmpty(t)));
                args.Graphics.DrawString(text, font, Brushes.Black, new RectangleF(bounds.Left, top, bounds.Width, bounds.Bottom - top));
            }
        }
    }
}
