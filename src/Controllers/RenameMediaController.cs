/*
 * Renames the file behind the first selected media item through a rename dialog, and on success
 * publishes MediaChanged. The selection comes from the work item's state, falling back to the root
 * work item when the local list is null or empty. A missing file shows an error instead of the
 * dialog.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.SmartClient.Library;
using System.IO;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Data.BusinessRules;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;
using Microsoft.Practices.CompositeUI.Services;

namespace FTM.Media.Controllers
{
	public class RenameMediaController : WorkItemController
	{
		[EventPublication("MediaChanged")]
		public event EventHandler<EventArgs<Tuple<MediaEventArgs, bool>>> MediaChanged;

		[ServiceDependency]
		public IDataService DataService { get; set; }

		public override void Run()
		{
			var mediaList = WorkItem.State["SelectedMedia"] as IList<IMedia>;
			if (mediaList == null || mediaList.Count == 0)
				mediaList = WorkItem.RootWorkItem.State["SelectedMedia"] as IList<IMedia>;

			if (mediaList == null || mediaList.Count <= 0 || string.IsNullOrEmpty(mediaList[0].Filename))
				return;

			if (!File.Exists(mediaList[0].Filename))
			{
				MessageBox.Show(Shared.GlobalStrings.RenamingMissingMediaFile, 
					Shared.GlobalStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			using (var dlg = new RenameFileDialog(mediaList[0].Filename, false))
			{
				if (dlg.ShowDialog(Shared.FTMApplicationContext.Instance.MainForm) == DialogResult.OK)
				{
					var media = mediaList[0];
					var newFilename = dlg.FileName;
					// The rename runs inside a CommandRenameMedia scope created for this single
					// item, with no container.
					using (MediaCommandCreator.Create<CommandRenameMedia>(new List<IMedia> { media }, null))
					{
						// Rename reports failure by returning false, which shows an error naming
						// the old and new file names. On success the event carries the media args
						// paired with a false flag.
						if (FTM.Data.BusinessRules.Media.Rename(media, newFilename))
							MediaChanged.Raise(this, 
								new EventArgs<Tuple<MediaEventArgs, bool>>(        
									Tuple.Create(new MediaEventArgs(MediaEventArgs.MediaToList(media)), false)));
						else
							MessageBox.Show(string.Format(Shared.GlobalStrings.RenameMediaFileErrorFormat, 
								media.Filename, newFilename), 
								Shared.GlobalStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}
	}
}
