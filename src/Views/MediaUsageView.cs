using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using FTM.Shared;
using FTM.Shared.Controls.ImageProcessing;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;
using TaldaTor.Shared.CustomDataProviders;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;
using FTM.Media.Views;
using TaldaTor.Shared;


namespace FTM.Media.Views
{
  /// <summary>
  /// Displays a dialog where all links using an item of media can be viewed and/or unlinked.
  /// </summary>
  [SmartPart]
  [ToolboxItem(false)]
  public partial class MediaUsageView : Form, IMediaUsageView
  {
    #region Constructor

    /// <summary>
    /// Creates an instance of the <see cref="MediaUsageView"/> class.
    /// </summary>
    public MediaUsageView()
    {
      InitializeComponent();
      this.Disposed += new EventHandler(this.MediaUsageView_Disposed);
    }

    /// <summary>
    /// Performs extra tasks when control is disposed.
    /// </summary>
    private void MediaUsageView_Disposed(object sender, EventArgs e)
    {
    }

    #endregion // Constructor

    #region Presenter dependency injection

    /// <summary>
    /// Supplies the view with an instance that it can use to communicate with the presenter.
    /// </summary>
    /// <value>The presenter.</value>
    [CreateNew]
    public MediaUsageViewPresenter Presenter
    {
      set
      {
        this.viewPresenter = value;
        this.viewPresenter.View = this;
      }
    }

    #endregion // Presenter dependency injection

    #region IMediaUsageView Members

    /// <summary>
    /// Gets or sets the media item displayed by this control.
    /// </summary>
    /// <value>The media item.</value>
    public IMedia MediaItem
    {
      get { return this.viewPresenter.MediaItem; }
      set { this.viewPresenter.MediaItem = value; }
    }

    /// <summary>
    /// Gets or sets whether links to the <see cref="MediaItem"/> can be deleted.
    /// </summary>
    /// <value><c>true</c> if links to the <see cref="MediaItem"/> can be deleted. <c>false</c> otherwise.</value>
    public bool AllowUnlinking
    {
      get { return this.allowUnlinking; }
      set
      {
        this.allowUnlinking = value;
        this.btnUnlink.Visible = value;
        this.listViewLinks.CheckBoxes = value;
        this.checkBoxDelete.Visible = value;
      }
    }

    /// <summary>
    /// Gets or sets the media links constructed by the Controller
    /// </summary>
    /// <value>Array of media links</value>
    public MediaLinkCollection MediaLinksCollection { get; set; }

    #endregion // IMediaUsageView Members

    /// <summary>
    /// Overrides the OnLoad method.
    /// </summary>
    /// <param name="args">Event Data</param>
    protected override void OnLoad(EventArgs args)
    {
      // Always use WPF controls
      this.listViewLinks.Visible = false;
      this._wpfListViewControl = new WpfMediaListViewControl();
      _wpfListViewControl.InitializeComponent();
      _elementHost1.Child = _wpfListViewControl;

      // Link help file to this control
      this.helpProvider.HelpNamespace = Utils.GetHelpFilePath();
      
      // Fill list before adding any event handlers
      if (this.MediaItem != null)
      {
        // Display image and caption
        this.imgMedia.Image = ImageUtils.GetMediaImage(MediaItem);
        this.lblCaption.Text = this.MediaItem != null ? MediaItem.ToString() : string.Empty;

        // Show wait cursor
        _wpfListViewControl.Wait(true);

        // Update list
        this.viewPresenter.CreateLinksList("R").ContinueWith(delegate(System.Threading.Tasks.Task<IMediaLinksSortedByOwnerList> t)
        {
          // dialog may have been disposed if user cancelled it (e.g. by pressing ESC)
          if (this.IsDisposed)
          {
            // Dispose of the newly loaded list, as it will not be used
            using (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? t.Result as IDisposable : null) {}
            return;
          }

          // Dispose of old list, if it already existed
          using(_mediaList as IDisposable) {}

          // Save handle to new list
          _mediaList = t.Result;

          var resourceDictionary = new Dictionary<string, System.Windows.Media.ImageSource>
          {
            {"person_male", GetBitmapImage(GlobalResources.person_male_small)},
            {"person_female", GetBitmapImage(GlobalResources.person_female_small)},
            {"person_fact_male", GetBitmapImage(GlobalResources.person_fact_male_small)},
            {"person_fact_female", GetBitmapImage(GlobalResources.person_fact_female_small)},
            {"relationship", GetBitmapImage(GlobalResources.relation)},
            {"place", GetBitmapImage(GlobalResources.place_small)},
            {"place_fact", GetBitmapImage(GlobalResources.place_small)},
            {"source", GetBitmapImage(GlobalResources.source_small)},
            {"master_source", GetBitmapImage(GlobalResources.source_small)},
          };

          _viewModelCollection = new MediaLinkDataVMCollection(_mediaList, viewPresenter, resourceDictionary);
          _viewModelCollection.CheckedChanged += LinkCollection_CheckedChanged;
          this._wpfListViewControl.DataContext = _viewModelCollection;

          // Remove wait cursor
          _wpfListViewControl.Wait(false);

          // Attempt to select media link used when control originally displayed
          if (MediaItem != null && MediaLinksCollection != null && MediaLinksCollection.Count > 0 && MediaLinksCollection[0].Media == MediaItem)
          {
            // First get correct ID value
            object owner = MediaLinksCollection[0].Owner;
            if (owner != null)
            {
              int ownerID = 0;
              Type ownerType = null;
              if (typeof(IPerson).IsAssignableFrom(owner.GetType()))
              {
                ownerID = (int) ((IPerson) owner).ID;
                ownerType = typeof(IPerson);
              }
              else if (typeof (IRelationship).IsAssignableFrom(owner.GetType()))
              {
                ownerID = (int) ((IRelationship) owner).ID;
                ownerType = typeof(IRelationship);
              }
              else if (typeof(ICitation).IsAssignableFrom(owner.GetType()))
              {
                ownerID = (int) ((ICitation) owner).ID;
                ownerType = typeof (ICitation);
              }
              else if (typeof(IMasterSource).IsAssignableFrom(owner.GetType()))
              {
                ownerID = (int) ((IMasterSource) owner).ID;
                ownerType = typeof (IMasterSource);
              }

              // Get the linked fact, if any
              var factID = 0;
              if (MediaLinksCollection[0].Fact != null)
              {
                factID = (int) MediaLinksCollection[0].Fact.ID;
              }

              // Select the matching item, if the owner type is known
              if (ownerType != null)
              {
                int index = _mediaList.FindIndex(ownerID, ownerType, factID);
                if (index >= 0)
                {
                  _wpfListViewControl.SelectItem(index);
                }
              }
            }

          }
        }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
      }

      // Perform base Load method
      base.OnLoad(args);
    }

    /// <summary>
    /// Overrides the ProcessCmdKey method.
    /// </summary>
    /// <param name="message">Message</param>
    /// <param name="keys">Key Data</param>
    protected override bool ProcessCmdKey(ref Message message, Keys keys)
    {
      if (keys == Keys.F1)
      {
        // Show Help File
        this.btnHelp_Click(null, null);

        return true;
      }

      return base.ProcessCmdKey(ref message, keys);
    }

    /// <summary>
    /// Overrides the Dispose method.
    /// </summary>
    /// <param name="disposing">True to dispose of managed resources.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this._viewModelCollection != null)
        {
          // unregister disposable event handlers
          this._viewModelCollection.CheckedChanged -= this.LinkCollection_CheckedChanged;

          // dispose of disposable event handler targets
          this._viewModelCollection.Dispose();
          this._viewModelCollection = null;
        }

        if (this._mediaList != null)
        {
          // Dispose of IDisposable item, no longer needed
          ((IDisposable) this._mediaList).Dispose();
          this._mediaList = null;
        }

        if (this.viewPresenter != null)
        {
          this.viewPresenter.Dispose();
          this.viewPresenter = null;
        }

        if (this.components != null)
        {
          // Dispose components
          this.components.Dispose();
          this.components = null;
        }
      }

      // Perform base Dispose method
      base.Dispose(disposing);
    }

    /// <summary>
    /// Overrides the OnSizeChanged method.
    /// </summary>
    /// <param name="args">Event Data</param>
    protected override void OnSizeChanged(EventArgs args)
    {
      // Save window size
      FTM.Shared.Settings.Default.MediaUsageViewSize = this.Size;

      // Call base method
      base.OnSizeChanged(args);
    }

    /// <summary>
    /// Adds an item to the list view control.
    /// </summary>
    /// <param name="link">Linked Data</param>
    private void AddLink(MediaLink link)
    {
      ListViewItem item = new ListViewItem(new[] { string.Empty, string.Empty });
      item.ImageIndex = -1;

      // Determine type of object
      if (link.Owner is IPerson)
      {
        // Person
        IPerson person = link.Owner as IPerson;
        IFact fact = link.Fact;

        // Set first item
        item.SubItems[colLink.Index].Text = person.Name.ToString("R");

        // Determine if fact is available
        if (fact != null)
        {
          // Set second item
          item.SubItems[colFact.Index].Text = $"{fact.Type.ToString()}: {fact.ToString()}";

          // Determine picture
          if (person.Sex == Sex.Male)
          {
            item.ImageIndex = this.imageListLinks.Images.IndexOfKey("person_fact_male");
          }
          else
          {
            item.ImageIndex = this.imageListLinks.Images.IndexOfKey("person_fact_female");
          }
        }
        else
        {
          // Determine picture
          if (person.Sex == Sex.Male)
          {
            item.ImageIndex = this.imageListLinks.Images.IndexOfKey("person_male");
          }
          else
          {
            item.ImageIndex = this.imageListLinks.Images.IndexOfKey("person_female");
          }
        }
      }
      else if (link.Owner is IRelationship)
      {
        // Relationship
        IRelationship relation = link.Owner as IRelationship;
        IFact fact = link.Fact;

        // Set first item
        item.SubItems[colLink.Index].Text = relation.ToString();

        // Determine if fact is available
        if (fact != null)
        {
          // Set second item
          item.SubItems[colFact.Index].Text = $"{fact.Type.ToString()}: {fact.ToString()}";
        }

        // Determine image
        item.ImageIndex = this.imageListLinks.Images.IndexOfKey("relationship");
      }
      else if (link.Owner is IPlace)
      {
        // Place
        IPlace place = link.Owner as IPlace;
        IFact fact = link.Fact;

        // set first item
        item.SubItems[colLink.Index].Text = place.Name.ToString();

        // Determine if fact is available
        if (fact != null)
        {
          // Set second item
          item.SubItems[colFact.Index].Text = $"{fact.Type.ToString()}: {fact.ToString()}";

          // Determine picture
          item.ImageIndex = this.imageListLinks.Images.IndexOfKey("place_fact");
        }
        else
        {
          // Determine picture
          item.ImageIndex = this.imageListLinks.Images.IndexOfKey("place");
        }
      }
      else if (link.Owner is ICitation)
      {
        var plainTextInfo = (RtfFormatInfo) ((FormatInfo) CitationFormatInfo.Default).Clone();
        plainTextInfo.Options &= ~RtfFormatInfo.FormatOptions.AddRtfPrefixAndSuffix;

        // Source
        ICitation cite = link.Owner as ICitation;

        // set first item
        item.SubItems[colLink.Index].Text = cite.ToString(plainTextInfo);

        // Determine picture
        item.ImageIndex = this.imageListLinks.Images.IndexOfKey("source");
      }
      else if (link.Owner is IMasterSource)
      {
        // Source
        IMasterSource master = link.Owner as IMasterSource;

        // set first item
        item.SubItems[colLink.Index].Text = master.ToString();

        // Determine picture
        item.ImageIndex = this.imageListLinks.Images.IndexOfKey("master_source");
      }

      // Save Link
      item.Tag = link;

      // Add item
      this.listViewLinks.Items.Add(item);
    }

    /// <summary>
    /// Paint the media image inside the fixed panel.
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="args">Event Data</param>
    private void imgMedia_Paint(object sender, PaintEventArgs args)
    {
      using (SolidBrush brush = new SolidBrush(FTM.Shared.Settings.Default.ControlLightColor))
      {
        // Background
        args.Graphics.FillRectangle(brush, this.imgMedia.ClientRectangle);

        // see if media is available
        if (this.imgMedia.Image != null)
        {
          // Draw aligned image
          Rectangle rect = ImageUtils.GetScaledRectangle(this.imgMedia.Image, this.imgMedia.ClientRectangle);
          args.Graphics.DrawImage(this.imgMedia.Image, rect);
        }
      }
    }

    /// <summary>
    /// Automatic resize's the second column to the correct size.
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="args">Event Data</param>
    private void listViewLinks_SizeChanged(object sender, EventArgs args)
    {
      this.colFact.Width = Math.Max(100, this.listViewLinks.Width -
        this.colLink.Width - SystemInformation.VerticalScrollBarWidth - 4);
    }

    /// <summary>
    /// Enables the Confirm Delete checkbox and the Unlink Selected button only when valid.
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="args">Event Data</param>
    private void listViewLinks_ItemChecked(object sender, ItemCheckedEventArgs args)
    {
      // Update button enabled state
      this.btnUnlink.Enabled = this.allowUnlinking && this.listViewLinks.CheckedIndices.Count > 0;

      // Enable checkbox as required
      this.checkBoxDelete.Enabled = this.allowUnlinking && this.listViewLinks.CheckedIndices.Count ==
        this.listViewLinks.Items.Count;
    }

    /// <summary>
    /// Displays the Help File for this dialog
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="args">Event Data</param>
    private void btnHelp_Click(object sender, EventArgs args)
    {
      // Show help file information
      HelpUtility.ShowHelp(this.helpProvider.HelpNamespace, this.helpProvider.GetHelpNavigator(this),
        this.helpProvider.GetHelpKeyword(this));
    }

    /// <summary>
    /// Unlinks the selected items from list.
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="args">Event Data</param>
    private void btnUnlink_Click(object sender, EventArgs args)
    {
      // Get all checked items
      var checkedItems = _viewModelCollection.GetCheckedItems();

      if (checkedItems != null && checkedItems.Count > 0)
      {
        // build list to delete
        var deleteList = new List<MediaLinkData>(checkedItems.Count);
        for (int i = 0; i < checkedItems.Count; ++i)
        {

          var x = _mediaList.GetDataByIndex(checkedItems[i]);
          if (x.HasValue)
          {
            deleteList.Add(x.Value);
          }
        }

        // see if this item should be deleted
        bool delete = this.checkBoxDelete.Enabled && this.checkBoxDelete.Checked;

        // Attempt unlinking...
        this.viewPresenter.DeleteLinks(deleteList, delete);

        // Close dialog
        this.Close();
      }
    }

    /// <summary>
    /// Prevents resizing the linked object column less than the minimum size.
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Column Width Changed Event Data</param>
    private void listViewLinks_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
    {
      // Keep first column at minimum width
      if (this.listViewLinks.Columns[e.ColumnIndex].Width < 100)
      {
        this.listViewLinks.Columns[e.ColumnIndex].Width = 100;
      }
    }

    private BitmapImage GetBitmapImage(System.Drawing.Bitmap drawingBitmap)
    {
      // Convert to Wpf BitmapImage
      MemoryStream memoryStream = new MemoryStream();
      drawingBitmap.Save(memoryStream, ImageFormat.Png);
      memoryStream.Position = 0;
      BitmapImage bitmapImage = new BitmapImage();
      bitmapImage.BeginInit();
      bitmapImage.StreamSource = memoryStream;
      bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
      bitmapImage.EndInit();
      return bitmapImage;
    }

    private void LinkCollection_CheckedChanged(object sender, int checkedCount)
    {
      // Update button enabled state
      this.btnUnlink.Enabled = this.allowUnlinking && checkedCount > 0;

      // Enable checkbox as required
      this.checkBoxDelete.Enabled = this.allowUnlinking && checkedCount == this._mediaList.Count;
    }

    #region Variables

    /// <summary>
    /// Presenter used by this view.
    /// </summary>
    private MediaUsageViewPresenter viewPresenter;

    /// <summary>
    /// Whether links can be removed.
    /// </summary>
    private bool allowUnlinking;

    /// <summary>
    /// List of links to the displayed media.
    /// </summary>
    private IMediaLinksSortedByOwnerList _mediaList;

    /// <summary>
    /// View models shown in the WPF list.
    /// </summary>
    private MediaLinkDataVMCollection _viewModelCollection;

    /// <summary>
    /// WPF list control hosted in this dialog.
    /// </summary>
    private WpfMediaListViewControl _wpfListViewControl;

    #endregion // Variables
  }
}
