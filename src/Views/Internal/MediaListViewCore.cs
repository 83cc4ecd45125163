/*
 * Shows a bound MediaCollection as a grid of equal square cells filled row by row, so item index =
 * row × column count + column. BindDataCollection stores the collection and InitializeView sizes
 * the columns and rows from Width and CellSize; the grid then asks for each cell's value and
 * starts background thumbnail loads for visible rows. Mouse and key handling keep the grid's
 * selected cells and the collection's Selected list in step and raise MediaItemSelected.
 * IsInitializing is set while the layout is rebuilt and makes the mouse and resize handlers do
 * nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Media.Views.Helpers;
using FTM.Shared;
using FTM.Shared.Controls.ImageProcessing;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;
using FTM.Shared.Log;
using MyFamily.Shared.Interfaces;

namespace FTM.Media.Views.Internal
{
  [ToolboxItem(false)]
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The coupling is required.")]
  internal class MediaListViewCore : DataGridView
  {
    #region Constants

    /// <summary>
    /// Defaults in milliseconds: wait this long before showing a tooltip, then keep it visible this
    /// long.
    /// </summary>
    private const int ToolTipDelayTime = 500;
    private const int ToolTipDurationTime = 3000;

    #endregion Constants

    #region Properties

    internal bool ShowTooltips { get; set; }

    internal int ToolTipDelay { get; set; }

    internal int ToolTipDuration { get; set; }

    internal bool SelectFirstItem { get; set; }

    internal bool AllowAdd { get; set; }

    /// <summary>
    /// Pixel width of every column and height of every row; Width divided by it gives the column
    /// count.
    /// </summary>
    internal int CellSize { get; set; }

    /// <summary>
    /// Passed to every MediaItem the grid creates; ExtraLarge turns off the hover tooltip.
    /// </summary>
    internal MediaSize MediaSize { get; set; }

    protected bool IsInitializing { get; private set; }

    #endregion Properties

    #region Members

    private MediaCollection _mediaCollection;
    private Func<IMedia, int> _getMediaBadgeValueFunc;
    /// <summary>
    /// Media under the last mouse press, or null when the press missed a cell or hit an empty cell;
    /// a null here lets a drag select cells in OnMouseMove.
    /// </summary>
    private IMedia _lastSelected;
    private ToolTip _toolTip;
    private Label _toolTipLabel;
    private System.Windows.Forms.Timer _toolTipTimer;
    private string _toolTipMessage;
    /// <summary>
    /// True between a press and its release; OnMouseMove selects cells only while it is set.
    /// </summary>
    private bool _hasMouseDrag;

    #endregion Members

    #region Events

    internal event EventHandler<FTM.Shared.EventArgs<IMedia>> MediaItemSelected;
    internal event EventHandler<FTM.Shared.EventArgs<Keys>> KeysPressed;

    #endregion Events

    #region Constructors

    internal MediaListViewCore()
    {
      // Double buffering reduces flicker when cells are invalidated one by one as thumbnails
      // arrive.
      this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.DoubleBuffer, true);

      ToolTipDelay = ToolTipDelayTime;
      ToolTipDuration = ToolTipDurationTime;

      this._toolTip = new ToolTip();
      // The hidden label is only an anchor: the tooltip is shown relative to it, and it is moved
      // over the hovered cell.
      this._toolTipLabel = new Label { AutoSize = false, Visible = false };
      this._toolTipTimer = new System.Windows.Forms.Timer();
      this._toolTipTimer.Tick += this.toolTipTimer_Tick;
      Controls.Add(this._toolTipLabel);
    }

    #endregion Constructors

    internal void ScrollVertically(int offset)
    {
      // Offsets smaller than 6 in either direction are ignored; any larger offset becomes one
      // fixed wheel step, e.g. -40 gives a delta of -120.
      if (Math.Abs(offset) < 6)
        return;

      int delta = offset < 0 ? -120 : 120;
      OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, Cursor.Position.X, Cursor.Position.Y, delta));
    }

	  #region Methods

    internal void BindDataCollection(MediaCollection collection, Func<IMedia, int> getMediaBadgeValueFunc)
    {
      this._mediaCollection = collection;
      this._getMediaBadgeValueFunc = getMediaBadgeValueFunc;
      InitializeView();
    }

    /// <summary>
    /// Returns null for a point off the cells or for an empty padding cell in the last row.
    /// </summary>
    internal MediaItem GetItemAt(Point point)
    {
      MediaItem result = null;
      HitTestInfo hitTest = this.HitTest(point.X, point.Y);

      if (hitTest.Type == DataGridViewHitTestType.Cell)
      {
        result = Rows[hitTest.RowIndex].Cells[hitTest.ColumnIndex].Value as MediaItem;

        if (result.Media == null)
          return null;
      }
      return result;
    }

    #region DataGridView overrides

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Cancelling first keeps thumbnail tasks that have not begun from running after the
        // control is gone.
        if (this._thumbnailCancellationTokenSource != null)
        {
          this._thumbnailCancellationTokenSource.Cancel();
          this._thumbnailCancellationTokenSource = null;
        }

        if (this._toolTip != null)
        {
          this._toolTip.Dispose();
          this._toolTip = null;
        }
        if (this._toolTipLabel != null)
        {
          this._toolTipLabel.Dispose();
          this._toolTipLabel = null;
        }
        if (this._toolTipTimer != null)
        {
          this._toolTipTimer.Stop();
          this._toolTipTimer.Dispose();
          this._toolTipTimer = null;
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// All thumbnail loads share this scheduler, and the dictionary holds at most one load per
    /// cell, so a cell asked for again while its load is running starts no second one.
    /// </summary>
    private readonly TaskScheduler _thumbnailTaskScheduler = new LimitedConcurrencyLevelTaskScheduler(2, false);
    private CancellationTokenSource _thumbnailCancellationTokenSource = new CancellationTokenSource();
    private readonly ConcurrentDictionary<MediaCell, Task> _thumbnailTasks = new ConcurrentDictionary<MediaCell, Task>();

    /// <summary>
    /// Every cell gets a value, even positions past the end of the collection, which get a
    /// MediaItem with null media. Example: with 4 columns, row 2 column 1 is index 9; in a 10-item
    /// collection that is the last item.
    /// </summary>
    protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs args)
    {
      IMedia media;

      args.Value = new MediaItem(null, MediaSize);
      if (this._mediaCollection == null)
        return;

      int index = args.RowIndex * Columns.Count + args.ColumnIndex;
      if (index >= this._mediaCollection.Count)
        return;

      media = this._mediaCollection[index];
      int badgeValue = _getMediaBadgeValueFunc?.Invoke(media) ?? 0;
      args.Value = new MediaItem(media, MediaSize, badgeValue);

      // Thumbnails load only for rows on screen; other rows get one when they are scrolled into
      // view and asked for again.
      if (!Rows[args.RowIndex].Displayed)
        return;

      if (media == null || !media.IsValid || media.Thumbnail != null)
        return;

      var mediaCell = Rows[args.RowIndex].Cells[args.ColumnIndex] as MediaCell;

      if (mediaCell == null)
        return;

      // Runs off the UI thread. The token lets InitializeView and Dispose stop loads that have not
      // started yet.
      Task task = new Task(() =>
      {
        Image image = ImageUtils.RefreshThumbnail(media);
        // Assigned only if still null, so a thumbnail set by another path during the load is not
        // replaced.
        if (media.Thumbnail == null && image != null)
          media.Thumbnail = image;

        Task removed;
        _thumbnailTasks.TryRemove(mediaCell, out removed);

        // When the last running load finishes, a full collection is scheduled two seconds later,
        // and any new load cancels it.
        if (_thumbnailTasks.IsEmpty)
          StartGCAfter(TimeSpan.FromSeconds(2));

        // Marshals to the UI thread and redraws the cell with its new thumbnail.
        UpdateCellImage(mediaCell);
      }, _thumbnailCancellationTokenSource.Token);

      if (_thumbnailTasks.TryAdd(mediaCell, task))
      {
        CancelGCStart();
        task.Start(_thumbnailTaskScheduler);
      }
    }

    private CancellationTokenSource _startGarbageCollectorCTS = new CancellationTokenSource();

    /// <summary>
    /// Cancelling stops a pending delayed collection; a fresh source is needed because a cancelled
    /// one cannot be reused.
    /// </summary>
    private void CancelGCStart()
    {
      _startGarbageCollectorCTS.Cancel();
      _startGarbageCollectorCTS = new CancellationTokenSource();
    }

    private void StartGCAfter(TimeSpan delay)
    {
      CancellationToken gcToken = _startGarbageCollectorCTS.Token;
      // OnlyOnRanToCompletion makes a cancelled delay skip the collection. Called from a thumbnail
      // task, TaskScheduler.Current is the thumbnail scheduler, so the collection runs there. The
      // second Collect reclaims objects released by the finalizers the first pass queued.
      Task.Delay(delay, gcToken).ContinueWith(t =>
      {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
      }, gcToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);

    }

    private void UpdateCellImage(MediaCell mediaCell)
    {
      if (InvokeRequired)
      {
        // Invoke blocks the worker thread until the UI thread has run the call.
        Invoke(new Action(() => UpdateCellImage(mediaCell)));
        return;
      }

      //this cell is not set anymore -> return
      if (mediaCell.ColumnIndex < 0 || mediaCell.RowIndex < 0 || mediaCell.ColumnIndex >= Columns.Count || mediaCell.RowIndex >= Rows.Count)
        return;
      // Repaints the cell so the grid asks for its value again and draws the loaded thumbnail.
      InvalidateCell(mediaCell);
    }

    protected override void OnCellToolTipTextNeeded(DataGridViewCellToolTipTextNeededEventArgs args)
    {
      // The grid's own tooltip text is left empty; a separate ToolTip is shown on a timer instead.
      args.ToolTipText = string.Empty;
      this._toolTipMessage = string.Empty;

      if (this._mediaCollection != null)
      {
        int index = args.RowIndex * Columns.Count + args.ColumnIndex;
        if (ShowTooltips && index < this._mediaCollection.Count)
        {
          this._toolTip.Hide(this._toolTipLabel);
          if (MediaSize != MediaSize.ExtraLarge)
          {
            Rectangle displayRectangle = GetCellDisplayRectangle(args.ColumnIndex, args.RowIndex, false);
            Point location = displayRectangle.Location;
            // Places the anchor label two thirds of the way down the cell, e.g. a cell at Y 100
            // and 90 high gives Y 160.
            location.Y = location.Y + displayRectangle.Height - displayRectangle.Height / 3;
            this._toolTipLabel.Location = location;

            this._toolTipMessage = ToolTipHelper.GenerateToolTip(this._mediaCollection[index]);

            // The tooltip appears only after ToolTipDelay ms of hovering; leaving the cell stops
            // the timer first.
            this._toolTipTimer.Interval = ToolTipDelay;
            this._toolTipTimer.Start();
          }
        }
      }
      return;
    }

    protected override void OnMouseUp(MouseEventArgs args)
    {
      _hasMouseDrag = false;
      // Exceptions from the base handler are written to the console so the drag state is still
      // cleared.
      try
      {
        base.OnMouseUp(args);
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.ToString());
      }      
    }

    protected override void OnMouseDown(MouseEventArgs args)
    {
      // Taken before the base handler runs, because a plain click there reduces the selection to
      // the clicked cell; a right-click on a multi-selection restores it.
      var downSelection = SelectedCells.Cast<DataGridViewCell>().ToList();
      try
      {
        base.OnMouseDown(args);
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.ToString());
      }
      if (args.Button == MouseButtons.Right && downSelection.Count > 1)
        KeepSelection(downSelection);
      _lastSelected = null;
      _hasMouseDrag = true;
      if (!IsInitializing && MediaItemSelected != null)
      {
        MediaCell mediaCell = null;
        var hitTest = HitTest(args.X, args.Y);
        if (hitTest.Type == DataGridViewHitTestType.Cell)
        {
          // The cell may be an empty padding cell whose MediaItem has null media, leaving
          // _lastSelected null.
          mediaCell = Rows[hitTest.RowIndex].Cells[hitTest.ColumnIndex] as MediaCell;
          if (mediaCell != null && mediaCell.Value != null)
            this._lastSelected = ((MediaItem) mediaCell.Value).Media;
        }
        else
        {
          ClearSelection();
          _mediaCollection?.Selected?.Clear();
        }

        if (args.Button == MouseButtons.Right)
          this.Focus();

        if (this._mediaCollection == null)
          return;

        // A right-click on an existing multi-selection keeps that selection and raises no event,
        // e.g. for a context menu.
        var isMultiselectWithRightClick = this._mediaCollection.Selected?.Count > 1 && args.Button == MouseButtons.Right;
        if (!isMultiselectWithRightClick)
        {
          // Setting CurrentCell can change the selection, so the cells selected after the click
          // are saved and put back.
          var clickSelection = SelectedCells.Cast<DataGridViewCell>().ToList();
          CurrentCell = mediaCell;
          KeepSelection(clickSelection);

          // The event is raised when the selection differs from the collection's list, or with
          // null when the press did not land on media.
          if (this.IsSelectedItemsChanged() || _lastSelected == null)
          {
            if (this._mediaCollection.Selected != null)
            {
              this._mediaCollection.Selected.Clear();
              foreach (IMedia media in SelectedItems)
              {
                this._mediaCollection.Selected.Add(media);
              }
            }

            OnMediaItemSelected(this._lastSelected);
          }
        }
      }
    }

    private void KeepSelection(List<DataGridViewCell> cells)
    {
      // Deselects every selected cell not in the list, then selects all cells in the list.
      SelectedCells.Cast<DataGridViewCell>().Except(cells).ToList().ForEach(cell => cell.Selected = false);
      cells.ForEach(cell => cell.Selected = true);
    }

    /// <summary>
    /// Compares both ways as sets, so order and duplicates do not count; false when either list is
    /// null.
    /// </summary>
    private bool IsSelectedItemsChanged()
    {
      return SelectedItems != null && _mediaCollection?.Selected != null &&
             (SelectedItems.Except(_mediaCollection?.Selected).Any() || _mediaCollection.Selected.Except(SelectedItems).Any());
    }

    protected override void OnMouseMove(MouseEventArgs args)
    {
      try
      {
        base.OnMouseMove(args);
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.ToString());
      }

      // Drag selection runs only when the press did not land on media, such as a press in empty
      // space or on a padding cell.
      if (IsInitializing == true || _hasMouseDrag == false || _lastSelected != null)
        return;

      var hitTest = HitTest(args.X, args.Y);
      if (hitTest.Type != DataGridViewHitTestType.Cell)
        return;

      CurrentCell = Rows[hitTest.RowIndex].Cells[hitTest.ColumnIndex] as MediaCell;

      var mediaItem = CurrentCell?.Value as MediaItem;

      if (mediaItem == null)
        return;

      if (IsSelectedItemsChanged())
      {
        // Copies the grid's selected media into the collection's list before raising the event for
        // the hovered media.
        this._mediaCollection.Selected.Clear();
        foreach (IMedia media in SelectedItems)
        {
          this._mediaCollection.Selected.Add(media);
        }
      }

      OnMediaItemSelected(mediaItem.Media);
    }

    protected override void OnCellMouseLeave(DataGridViewCellEventArgs args)
    {
      this._toolTipTimer.Stop();
      this._toolTip.Hide(this._toolTipLabel);
      base.OnCellMouseLeave(args);
    }

    protected override bool ProcessCmdKey(ref Message message, Keys keys)
    {
      // Key handling below runs only for messages with this value; any other message goes straight
      // to the Return check and the base class.
      if (message.Msg == 256)
      {
        switch (keys)
        {
          case Keys.Control | Keys.A:
            this._mediaCollection?.SelectAllItems();
            SelectAll();
            break;

          case Keys.Control | Keys.M:
          case Keys.Shift | Keys.Control | Keys.M:
            // When adding is not allowed, the shortcut is swallowed: no KeysPressed event and no
            // base handling.
            if (!AllowAdd)
              return true;
            break;

          case Keys.Left:
          case Keys.Right:
            if (CurrentCell != null)
            {
              int rowIndex = CurrentCell.RowIndex;
              int columnIndex = CurrentCell.ColumnIndex;

              // Left and Right wrap between rows: from column 0 Left goes to the last column of
              // the row above, from the last column Right goes to column 0 of the row below.
              columnIndex += keys == Keys.Left ? -1 : 1;
              if (columnIndex < 0)
              {
                columnIndex = Columns.Count - 1;
                rowIndex--;
              }
              else if (columnIndex >= Columns.Count)
              {
                columnIndex = 0;
                rowIndex++;
              }

              // The target must exist: any row before the last, or, in the last row, a column
              // below the count of items there, or any column when that row is full. Example: 10
              // items in 4 columns give 2 items in row 2, so columns 0 and 1 are allowed and
              // column 2 is not.
              if ((0 <= rowIndex && rowIndex < Rows.Count - 1) ||
                  (rowIndex == Rows.Count - 1 && _mediaCollection.Count % Columns.Count > columnIndex) ||
                  (rowIndex == Rows.Count - 1 && _mediaCollection.Count % Columns.Count == 0))
              {
                ClearSelection();
                this[columnIndex, rowIndex].Selected = true;
                CurrentCell = this[columnIndex, rowIndex];
              }
            }
            // Returning true here skips both KeysPressed and the base navigation; at the first or
            // last item nothing moves.
            return true;

          case Keys.Down:
            if (CurrentCell != null)
            {
              int rowIndex = CurrentCell.RowIndex;
              int columnIndex = CurrentCell.ColumnIndex;

              rowIndex++;

              // Same bounds rule as Left and Right; Up is not handled here and falls to the
              // default case.
              if (rowIndex < Rows.Count - 1 || (rowIndex == Rows.Count - 1 && _mediaCollection.Count % Columns.Count != 0 && _mediaCollection.Count % Columns.Count > columnIndex) ||
                  (rowIndex == Rows.Count - 1 && _mediaCollection.Count % Columns.Count == 0))
              {
                ClearSelection();
                this[columnIndex, rowIndex].Selected = true;
                CurrentCell = this[columnIndex, rowIndex];
              }
            }
            return true;

          default:
            // Any other key's name is sent to the fast find, with top-row and keypad digits
            // reduced to the digit, e.g. D5 and NumPad5 both become "5".
            string letterOrDigit = keys.ToString();
            if (Keys.D0 <= keys && keys <= Keys.D9)
              letterOrDigit = (keys - Keys.D0).ToString();
            else if (Keys.NumPad0 <= keys && keys <= Keys.NumPad9)
              letterOrDigit = (keys - Keys.NumPad0).ToString();
            
            FastFindByKeyPress(letterOrDigit);
            break;
        }

        KeysPressed?.Invoke(this, new FTM.Shared.EventArgs<Keys>(keys));
      }

      // Enter is always consumed so the grid never moves down a row on it.
      if (Keys.Return == keys)
        return true;

      return base.ProcessCmdKey(ref message, keys);
    }


    private void FastFindByKeyPress(string keyPressed)
    {
      try
      {
        int index = _mediaCollection.FindFirstIndex(keyPressed);
        if(index < 0)
          return;

        // Turns the found index into a cell, e.g. index 9 with 4 columns is row 2, column 1.
        int row = index / ColumnCount;
        int col = index - ColumnCount * row;

        var mediaItem = this[col, row]?.Value as MediaItem;

        if (mediaItem?.Media == null)
          return;

        var selectedMedia = mediaItem.Media;

        ClearSelection();

        DataGridViewCell cel = this[col, row];
        cel.Selected = true;
        CurrentCell = cel;

        OnMediaItemSelected(selectedMedia);

      }
      catch(Exception ex)
      {
        // Any exception here, including one from an unbound collection, is only written to the
        // console.
        Console.WriteLine(ex.ToString());
      }
      return;
    }

    protected override void OnSizeChanged(EventArgs args)
    {
      // The column count depends on Width, so a resize rebuilds the layout, but not during a
      // rebuild or before a collection is bound.
      if (!IsInitializing && this._mediaCollection != null)
        InitializeView();

      base.OnSizeChanged(args);
    }

    #endregion DataGridView overrides

    #endregion Methods

    #region Private methods

    internal bool AllowMultiselect = true;

    public void InitializeView()
    {
      IsInitializing = true;

      try
      {
        this.SuspendLayout();

        // The cells may be rearranged, so queued thumbnail loads are cancelled and forgotten;
        // visible cells ask for them again.
        _thumbnailTasks.Clear();
        _thumbnailCancellationTokenSource.Cancel();
        _thumbnailCancellationTokenSource.Dispose();
        _thumbnailCancellationTokenSource = new CancellationTokenSource();

        // Integer division: a width of 500 with CellSize 120 gives 4 columns, and a width smaller
        // than one cell gives 0 and an empty grid.
        int columnCount = CellSize != 0
          ? this.Width / CellSize
          : 0;

        // no items to display --> empty
        if (this._mediaCollection == null ||
            this._mediaCollection.Count == 0 ||
            columnCount == 0)
        {
          Rows.Clear();
          Columns.Clear();
          Invalidate();
          this.ResumeLayout();
          return;
        }

        // --- columns ---
        // columns count changed ?
        if (columnCount > ColumnCount)
        {
          // add new ones
          int columnIndex = ColumnCount;
          while (ColumnCount < columnCount)
          {
            var column = new MediaColumn
            {
              AutoSizeMode = DataGridViewAutoSizeColumnMode.None,
              Resizable = DataGridViewTriState.False,
              ReadOnly = true,
              Width = CellSize
            };

            Columns.Add(column);
            columnIndex++;
          }
        }
        else if (columnCount < ColumnCount)
        {
          // remove unnecessary ones
          int colCount = ColumnCount - columnCount;
          for (int i = 0; i < colCount; i++)
          {
            Columns.RemoveAt(ColumnCount - 1);
          }
        }

        // Widths are reset only when the first column differs, as columns added above already use
        // CellSize.
        if (ColumnCount > 0 && CellSize != Columns[0].Width)
        {
          foreach (DataGridViewColumn column in this.Columns)
          {
            column.Width = CellSize;
          }
        }

        MediaCell firstDisplayedCell = null;

        // --- rows ---
        int rowCount = this._mediaCollection.Count / ColumnCount +
                       (this._mediaCollection.Count % ColumnCount > 0
                         ? 1
                         : 0);

        if (rowCount > RowCount)
        {
          int numberOfOldRows = RowCount;

          // One row is added with the right height, then copied from its index to add the rest,
          // e.g. 0 old rows and 3 needed gives 1 add plus 2 copies.
          var row = new DataGridViewRow();
          row.Height = CellSize;
          Rows.Add(row);

          if (rowCount - numberOfOldRows > 1)
          {
            Rows.AddCopies(numberOfOldRows, rowCount - numberOfOldRows - 1);
          }

          DataGridViewRow firstRow = this.Rows[0];
          if (firstRow.Cells.Count > 0)
          {
            firstRow.Cells[0].Selected = false;
          }
        }
        else if (rowCount < this.RowCount)
        {
          int rowsToRemove = this.RowCount - rowCount;
          for (int i = 0; i < rowsToRemove; i++)
          {
            this.Rows.RemoveAt(this.RowCount - 1);
          }
        }

        if (this.RowCount > 0 && CellSize != Rows[0].Height)
        {
          foreach (DataGridViewRow row in this.Rows)
          {
            row.Height = CellSize;
          }
        }

        ClearSelection();

        if (!MultiSelect && _mediaCollection.Selected.Count > 1)
        {
          // Without multiselect, only the first selected media is kept; the loop removes from the
          // end down to index 1.
          for (int i = _mediaCollection.Selected.Count - 1; i > 0; i--)
            _mediaCollection.Selected.RemoveAt(i);
        }

        // With SelectFirstItem set and nothing selected, the first media of the collection becomes
        // the selection.
        if (SelectFirstItem && _mediaCollection.Selected.Count <= 0 && _mediaCollection.Selected.Count == 0 )
        {
          IMedia firstMedia = _mediaCollection[0];
          if (firstMedia != null)
          {
            _mediaCollection.Selected.Add(firstMedia);
          }
        }

        // Maps each selected media to its cell by ID; the first one found becomes the cell
        // scrolled into view.
        foreach (var media in _mediaCollection.Selected)
        {
          if (_mediaCollection.Contains((int) media.ID))
          {
            var index = _mediaCollection.IndexOf((int) media.ID);
            var rowIndex = index / ColumnCount;
            var colIndex = index - ColumnCount * rowIndex;

            var mediaCell = rowIndex < Rows.Count ? Rows[rowIndex].Cells[colIndex] as MediaCell : null;

            if (mediaCell != null)
            {
              mediaCell.Selected = true;

              if (firstDisplayedCell == null)
                firstDisplayedCell = mediaCell;
            }
          }
        }

        try
        {
          // Setting the first displayed cell can throw; the error is logged so the rebuild still
          // finishes.
          if (firstDisplayedCell != null)
            FirstDisplayedCell = firstDisplayedCell;
        }
        catch (Exception ex)
        {
          SimpleLog.AddError(ex);
        }
        this.ResumeLayout();
      }
      catch (Exception ex)
      {
        SimpleLog.AddError(ex);
        // Errors are logged and rethrown; finally still clears IsInitializing so mouse and resize
        // handling resume.
        throw;
      }
      finally
      {
        IsInitializing = false;
      }
    }

    internal IList<IMedia> SelectedItems
    {
      get
      {
        // Built fresh on each read from the selected cells, skipping padding cells without media.
        IList<IMedia> result = new List<IMedia>(SelectedCells.Count);

        foreach (MediaCell cell in SelectedCells)
        {
          if (cell != null && cell.Value != null)
          {
            MediaItem item = cell.Value as MediaItem;
            if (item != null && item.Media != null)
              result.Add(item.Media);
          }
        }

        return result;
      }
    }

    /// <summary>
    /// Selects the first cell whose media equals the given one; it neither updates the collection's
    /// Selected list nor raises MediaItemSelected.
    /// </summary>
    internal void SelectItem(IMedia itemToSelect)
    {
      if (itemToSelect == null) return;

      MediaCell selectedCell = null;

      foreach(DataGridViewRow row in this.Rows)
      {
        foreach (MediaCell cell in row.Cells)
        {
          if ((cell?.Value as MediaItem)?.Media?.Equals(itemToSelect) == true)
          {
            selectedCell = cell;
            break;
          }
        }
        if (selectedCell != null)
          break;
      }

      if (selectedCell != null)
      {
        if (!this.AllowMultiselect)
          this.ClearSelection();
        selectedCell.Selected = true;
      }
    }

    void OnMediaItemSelected(IMedia media)
    {
      if(MediaItemSelected != null)
        MediaItemSelected(this, new FTM.Shared.EventArgs<IMedia>(media));
    }

    /// <summary>
    /// Fired once after the hover delay; the timer is stopped so the tooltip is shown only once per
    /// hover.
    /// </summary>
    void toolTipTimer_Tick(object sender, EventArgs args)
    {
      this._toolTipTimer.Stop();
      this._toolTip.Show(this._toolTipMessage, this._toolTipLabel, ToolTipDuration);
    }

    /// <summary>
    /// True when the grid's grandparent implements IOwnedMediaView.
    /// </summary>
    internal bool IsOwnedMediaView
    {
      get { return this.Parent != null && this.Parent.Parent is IOwnedMediaView; }
    }

    /// <summary>
    /// Repaints cells showing the media with this ID, so the grid asks for their values again; the
    /// inner break stops at the first match in each row.
    /// </summary>
    internal void UpdateCellWithMedia(int mediaID)
    {
      for (int i = 0; i < RowCount; i++)
      {
        for (int j = 0; j < ColumnCount; j++)
        {
          var cell = Rows[i].Cells[j];

          if ((cell.Value as MediaItem)?.Media?.ID == (MediaID)mediaID)
          {
            InvalidateCell(cell);
            break;
          }

        }
      }
    }

    #endregion Private methods
  }
}
