/*
 * Prints the first selected media item. Images are scaled to the page, and .txt and .rtf files are
 * read as text and spread over as many pages as needed. Other file types are opened through the
 * MediaOpenMedia command instead, and a missing file shows an error. Run picks the item and the
 * printer; PrintDefault loads the content into printMedia or printText and starts the job;
 * document_PrintPage reads those fields once per page. The bitmap is disposed and cleared in a
 * finally block, so these fields hold data only during one print job.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.SmartClient.Library;
using FTM.Shared;

namespace FTM.Media.Controllers
{
	public class PrintMediaController : WorkItemController
	{
		private Bitmap printMedia;
		private IMedia mediaItem;
		private string printText;
		private bool isImage;
		private PrinterSettings printerSettings;

		public override void Run()
		{
			// The work item's own SelectedMedia wins whenever it is non-null, even if it is empty;
			// an empty local list ends the run without checking the root work item.
			var tempList = (WorkItem.State["SelectedMedia"] ?? WorkItem.RootWorkItem.State["SelectedMedia"]) as IList<IMedia>;
			if (tempList == null || tempList.Count <= 0)
				return;
			if (File.Exists(tempList[0].Filename))
			{
				mediaItem = tempList[0];

				isImage = ImageUtils.IsImage(mediaItem.Filename);
				string ext = Path.GetExtension(mediaItem.Filename);
				// Path.GetExtension keeps the leading dot, so EndsWith matches ".txt" and ".rtf"
				// in any letter case. A file with no extension gets an empty string and falls
				// through to opening.
				bool isText = ext.EndsWith("txt", StringComparison.OrdinalIgnoreCase) || ext.EndsWith("rtf", StringComparison.OrdinalIgnoreCase);

				if (isImage || isText)
				{
					using (var dlg = new PrintDialog())
					{
						dlg.AllowPrintToFile = true;
						dlg.UseEXDialog = true;
						if (dlg.ShowDialog() == DialogResult.OK)
						{
							// The chosen settings are kept in a field so PrintDefault can apply
							// them to the new PrintDocument.
							printerSettings = dlg.PrinterSettings;
							PrintDefault();
						}
					}
				}
				else
				{
					WorkItem.Commands["MediaOpenMedia"].Execute();
					return;
				}
			}
			else
			{
				MessageBox.Show(Shared.GlobalStrings.UnableToPrintMediaItem, 
					Shared.GlobalStrings.PrintError, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void PrintDefault()
		{
			PrintDocument document = null;
			try
			{
                if (isImage)
				{
				    printMedia = Shared.Controls.ImageProcessing.ImageUtils.GdiImageFromFile(mediaItem.Filename);
				}
				else
				{
                    // The whole file is read up front, and PrintText then trims it page by page.
                    using (StreamReader reader = new StreamReader(File.OpenRead(mediaItem.Filename)))
					    printText = reader.ReadToEnd();
				}

				document = new PrintDocument();
				document.DocumentName = Path.GetFileName(mediaItem.Filename);
				if (printerSettings != null)
					document.PrinterSettings = printerSettings;
				document.PrintPage += document_PrintPage;
				document.Print();
			}
			catch (Exception e)
			{
				MessageBox.Show(string.Format(Shared.GlobalStrings.FailedToPrintDocument, e.Message), 
					Shared.GlobalStrings.PrintError, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Disposing here releases the bitmap on failure too. Nulling it stops a later run
				// from reusing a disposed image.
				if (printMedia != null)
				{
					printMedia.Dispose();
					printMedia = null;
				}

				if (document != null)
					document.Dispose();
			}
		}

		private void PrintImage(System.Drawing.Printing.PrintPageEventArgs args)
		{
            if (printMedia != null )
			{
				// Scale, aspec-preserving, then center the image
				Rectangle marginConstrainedBounds = args.PageBounds;
				// Page bounds are in hundredths of an inch, so inflating by -20 trims 0.2 inch
				// from every side: an 850 by 1100 page becomes 810 by 1060.
				marginConstrainedBounds.Inflate(-20, -20);
                Rectangle scaledBounds = Shared.Controls.ImageProcessing.ImageUtils.GetScaledRectangle(printMedia, marginConstrainedBounds);
                args.Graphics.DrawImage(printMedia, scaledBounds);
            }
		}

		private void PrintText(System.Drawing.Printing.PrintPageEventArgs args)
		{
			if (!String.IsNullOrEmpty(printText))
			{
				Font printFont = FTMApplicationContext.Instance.MainForm.Font;

				// Mono's printer graphics draw text in points, not in the hundredths of an inch of the page: scale the text to the page.
				if (Type.GetType("Mono.Runtime") != null)
					args.Graphics.Transform = new System.Drawing.Drawing2D.Matrix(0.72f, 0, 0, 0.72f, 0, 0);

				int charactersOnPage = 0;
				int linesPerPage = 0;

				// Measure the number of characters and lines we can print
				args.Graphics.MeasureString(printText, printFont, args.MarginBounds.Size,
					StringFormat.GenericTypographic, out charactersOnPage, out linesPerPage);
				args.Graphics.DrawString(printText, printFont, Brushes.Black, args.MarginBounds,
					StringFormat.GenericTypographic);

				// MeasureString reported how many characters fit in the margin bounds, and those
				// are dropped after drawing. For example, 5000 characters with 2000 fitting per
				// page leave 3000, then 1000, then 0. HasMorePages is therefore true twice, and
				// the job ends on page three.
				printText = printText.Substring(charactersOnPage);

				args.HasMorePages = printText.Length > 0;
			}
		}

		/// <summary>
		/// PrintDocument calls this handler once per page; isImage, set in Run, picks the drawing
		/// path for the whole job.
		/// </summary>
		private void document_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs args)
		{
			if (isImage)
				PrintImage(args);
			else
				PrintText(args);
		}
	}
}
