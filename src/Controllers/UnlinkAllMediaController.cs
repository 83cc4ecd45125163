/*
 * Removes the first link's media from every link in LinkCollection, then deletes that media when
 * DeleteMedia is set.
 */
using System.Linq;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Media;

namespace FTM.Media.Controllers
{
	public class UnlinkAllMediaController : UnlinkMediaController
	{
		[State("MediaDeleteItems")]
		public bool DeleteMedia { get; set; }

		public override void Run()
		{
			if (LinkCollection != null && LinkCollection.Count > 0)
			{
				var mediaList = MediaToList(LinkCollection[0].Media);
				// A container is passed only when there is exactly one link; with several links
				// the outer command gets null.
				IMediaContainer containerToPassToBusinessRules = LinkCollection.Count > 1 ? null : LinkCollection.First().Owner;
				using (var command = MediaCommandCreator.Create<CommandUnlinkMedia>(mediaList, containerToPassToBusinessRules))
				{
					foreach (var link in LinkCollection)
					{
                        // A link tied to a fact is unlinked from that fact, otherwise from its
                        // owner.
                        if (link.Fact != null)
							UnlinkItems(link.Fact, mediaList);
						else
							UnlinkItems(link.Owner, mediaList);
					}
				}
				

				// Deletion runs only after the unlink command scope has closed, inside its own
				// CommandDeleteMedia scope.
				if (DeleteMedia)
				{
					using (MediaCommandCreator.Create<CommandDeleteMedia>(mediaList, null))
						DeleteItems(DataService, mediaList);
				}
			}
		}
	}
}
