using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.UIElements;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.SmartClient.Library;
using FTM.Media.Views;
using FTM.Shared;
using TaldaTor.Shared.Interfaces;

using System.Collections.Generic;


namespace FTM.Media.Views
{
  /// <summary>
  /// Controller used for retrieving media usage.
  /// </summary>
  public class MediaUsageViewController : WorkItemController
  {
    /// <summary>
    /// Gets or sets a collection of media.
    /// </summary>
    /// <value>A collection of media.</value>
    [State("SelectedMedia")]
    public IList<IMedia> MediaList { get; set; }

    /// <summary>
    /// Gets or sets whether displayed media can be unlinked.
    /// </summary>
    /// <value><c>true</c> if media can be unlinked. <c>false</c> if not.</value>
    [State("MediaAllowLinking")]
    public bool AllowUnlinking { get; set; }

    /// <summary>
    /// Gets or sets the media link collection passed into this item
    /// </summary>
    /// <value>Media link collection</value>
    [State("MediaLinksCollection")]
    public MediaLinkCollection MediaLinksCollection { get; set; }

    /// <summary>
    /// Creates an instance of the <see cref="MediaUsageViewController"/> class.
    /// </summary>
    public MediaUsageViewController()
    {

    }

    /// <summary>
    /// Override when you want your work item to execute it's method.
    /// </summary>
    public override void Run()
    {
      if (this.MediaList != null && this.MediaList.Count > 0)
      {
        // add media usage view, if needed
        if (this.usageDialog == null)
        {
          this.usageDialog = WorkItem.Items.AddNew<MediaUsageView>();
        }

        // Set flags
        this.usageDialog.AllowUnlinking = AllowUnlinking;
        
        // Select first item in list to display
        this.usageDialog.MediaItem = this.MediaList[0];

        // Pass in MediaLinkCollection that may have been supplied (WorkItemState may be popped after this method returns)
        this.usageDialog.MediaLinksCollection = this.MediaLinksCollection;

        // Preset state
        this.usageDialog.Size = Settings.Default.MediaUsageViewSize;

        // Display
        this.usageDialog.ShowDialog();
      }
    }

    #region Variables

    /// <summary>
    /// Contains a link to the media usage dialog
    /// </summary>
    private MediaUsageView usageDialog;

    #endregion // Variables
  }
}
