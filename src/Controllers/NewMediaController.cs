/*
 * Adds media files from one of three sources: a TV selection, a file list already in state, or
 * files the user picks in a select dialog. Picasa albums in the list are unzipped into a fresh
 * temp directory and replaced by their extracted files. Everything is then copied or linked
 * through CopyFiles and handed to the base class's add methods. The MediaAddCancelled flag is
 * reset to false at the start and set to true when nothing was chosen or nothing ended up
 * selected. Any exception is swallowed, and deleting the temp directory is always attempted
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FTM.Data.BusinessRules;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using FTM.Data.DF;
using FTM.Media.Constants;
using FTM.Shared;
using FTM.Shared.Constants;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.UIElements;
using ICSharpCode.SharpZipLib.Zip;

namespace FTM.Media.Controllers
{
	public class NewMediaController : AddMediaController
	{
        /// <summary>
        /// Bound to the MediaAllowLinking state; the file path passes its inverse as CopyFiles's
        /// second argument, while the TV path always passes false.
        /// </summary>
        [State("MediaAllowLinking")]
        public bool AllowLinking { get; set; }

		public override void Run()
		{
		    string picasaDir = null;

		    try
		    {
                picasaDir = FileUtils.GetNextTempDir(true);

			    WorkItem.State["MediaAddCancelled"] = false;

			    var tvMedia = WorkItem.State["SelectedMediaFromTV"] as IList<(string, string, string, string, string)>;
			    var mediaFiles = WorkItem.State["SelectedMediaFiles"] as IList<string>;
			    if (mediaFiles == null && tvMedia == null)
			    {
				    var selectMediaHelper = new SelectMediaHelper();
				    // Only a stored true turns ImagesOnly on; a missing or non-bool state value
				    // counts as false.
				    selectMediaHelper.ImagesOnly = (WorkItem.State["MediaImagesOnly"] as bool?) == true;
				    mediaFiles = selectMediaHelper.SelectFiles();
			    }

			    // When a TV selection exists it wins: no dialog is shown, albums are not expanded,
			    // and AllowLinking is ignored.
			    if (tvMedia != null)
				    AddDownloadItemsFromTV(tvMedia, mediaFiles);
			    else
			    {
				    if (mediaFiles != null && mediaFiles.Count > 0)
				    {
					    // Don't let any media be selected by these file copies
					    var currSelectedMedia = SelectedMedia;
					    SelectedMedia = null;

					    #region Process Picasa Albums
					    // Each album at index i is removed and its extracted files are appended to
					    // the end. i is decremented so the item that slid into slot i is not
					    // skipped, and the appended files are visited later by this same loop.
					    for (var i = 0; i < mediaFiles.Count; i++)
					    {
						    var mediaFile = mediaFiles[i];
						    if (ImageUtils.IsAlbum(mediaFile))
						    {
							    try
							    {
								    var mediaDir = Path.GetDirectoryName(mediaFile);

								    // A path with no directory part is left in the list
								    // unexpanded, so it is copied as an ordinary file.
								    if (string.IsNullOrEmpty(mediaDir))
									    continue;

								    var fz = new FastZip();
								    // Only zip entries whose names match this regular expression
								    // are extracted.
								    const string filter = @"\.tap$";

								    // A new GUID directory for each album keeps same-named entries
								    // from different albums apart; Overwrite.Always only applies
								    // within one album.
								    var albumDir = Path.Combine(picasaDir, Guid.NewGuid().ToString("N"));
								    Directory.CreateDirectory(albumDir);

								    using (var inputStream = File.OpenRead(mediaFile))
									    fz.ExtractZip(inputStream, albumDir, FastZip.Overwrite.Always, null, filter,
										    null, false, true, false);

							        var extracted = Directory.GetFiles(albumDir);
							        // Removal happens only after extraction and listing succeed,
							        // so an album that fails stays in the list and is copied
							        // as-is.
							        mediaFiles.RemoveAt(i);
							        i--;
                                    mediaFiles.AddRange(extracted);
							    }
							    catch (Exception)
							    {
								    //Ignore these
							    }
						    }
					    }
					    #endregion

					    try
					    {
						    var copyResults = CopyFiles(mediaFiles, !AllowLinking);

						    // A null tuple or null Item1 adds nothing, which leaves SelectedMedia
						    // null, so the finally block restores the old selection and marks the
						    // add cancelled.
						    if (copyResults?.Item1 != null)
						    {
							    WorkItem.RootWorkItem.State["SelectedCategories"] = categoryList;
							    AddItems(copyResults.Item1);
						    }
					    }
					    finally
					    {
						    // Reselect the previously selected media if nothing has been added
						    if (SelectedMedia == null)
						    {
							    SelectedMedia = currSelectedMedia;
							    WorkItem.State["MediaAddCancelled"] = true;
						    }
					    }
				    }
				    else
					    WorkItem.State["MediaAddCancelled"] = true;
			    }

		    }
		    catch (Exception)
		    {
		        // Don't do anything here. We just don't want to blow up with an exception
		    }

		    // If GetNextTempDir failed, picasaDir is null and Delete throws; that is swallowed
		    // here like any other failure.
		    try
		    {
                Directory.Delete(picasaDir, true);
            }
		    catch (Exception)
		    {
                // Don't do anything here. We just don't want to blow up with an exception
            }
        }


	    /// <summary>
	    /// TV downloads skip album expansion and always pass false to CopyFiles; only Item2 of the
	    /// result is added, through AddDownloadedItems.
	    /// </summary>
	    private void AddDownloadItemsFromTV(IList<(string, string, string, string, string)> tvList, IList<string> fileList)
		{
			var copyResults = CopyFiles(fileList, false);

			if (copyResults?.Item2 != null)
			{
				WorkItem.RootWorkItem.State["SelectedCategories"] = categoryList;
				AddDownloadedItems(copyResults.Item2);
			}
		}
	}
}
