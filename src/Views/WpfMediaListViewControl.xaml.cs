/*
 * Code-behind for a media list view whose DataContext is expected to be the view-model collection;
 * it selects and scrolls to an item by index and switches a wait cursor on and off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace FTM.Media.Views
{
    /// <summary>
    /// Interaction logic for WpfMediaListViewControl.xaml
    /// </summary>
    public partial class WpfMediaListViewControl : UserControl
    {
        Cursor _previousCursor;

        public WpfMediaListViewControl()
        {
            this.InitializeComponent();
        }

        #region Public Members
        /// <summary>
        /// Selection is set for any index, including -1. Scrolling happens only for an index inside
        /// the collection, and fetching that item may build and cache its view model.
        /// </summary>
        public void SelectItem(int index)
        {
            listView.SelectedIndex = index;
            if (index >= 0 && index < (this.DataContext as MediaLinkDataVMCollection).Count)
            {
                MediaLinkDataViewModel item = (this.DataContext as MediaLinkDataVMCollection)[index];
                listView.ScrollIntoView(item);
            }
        }
        /// <summary>
        /// Calls must alternate true then false: a second true call overwrites the saved cursor
        /// with the wait cursor.
        /// </summary>
        public void Wait(bool bWait)
        {
            if (bWait)
            {
                _previousCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                Mouse.OverrideCursor = _previousCursor;
                _previousCursor = null;
            }
        }
        #endregion
    }
}
