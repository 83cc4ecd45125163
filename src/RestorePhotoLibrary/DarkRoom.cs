// Stands in for the photo-restore (darkroom) library's panel and view model; they name the program's IMedia.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using FTM.Shared;
using FTM.Shared.AlbumWalk;
using TaldaTor.Shared.Interfaces;

namespace RestorePhotoLibrary.ViewModel
{
    /// <summary>
    /// Calls the darkroom makes on its host: apply an edited bitmap, cancel, show help, and reach
    /// or restore the original picture.
    /// </summary>
    public interface IDarkRoomParent
    {
        void ApplyChanges(IMedia media, BitmapSource newBitmap);
        void Cancel();
        void ShowHelp();
        void RevertToOriginal(IMedia media);
        bool HasOriginalBitmap(IMedia media);
        BitmapSource GetOriginalBitmap(IMedia media);
    }

    /// <summary>
    /// Operations a host performs on the darkroom: open a media item, choose a tool, save and
    /// close.
    /// </summary>
    public interface IDarkRoom
    {
        void Open(IMedia media);
        void SwitchTo(DarkRoomTool tool);
        void Save();
        void Close();
    }

    /// <summary>
    /// Keeps the open media and the chosen tool. Save passes a bitmap to the parent, Close forgets
    /// the media, and Dispose simply closes.
    /// </summary>
    public class DarkRoomViewModel : IDarkRoom, IDisposable
    {
        private readonly IDarkRoomParent _parent;

        public DarkRoomViewModel(IDarkRoomParent parent)
        {
            _parent = parent;
        }

        public IMedia Media { get; private set; }
        public DarkRoomTool Tool { get; private set; }

        public void Open(IMedia media)
        {
            Media = media;
        }

        public void SwitchTo(DarkRoomTool tool)
        {
            Tool = tool;
        }

        // The stand-in changes nothing: the media's current picture is its file's (for an album walk, the picture inside it).
        public void Save()
        {
            // Saving with no media open does nothing.
            if (Media == null)
            {
                return;
            }

            // For an album walk, the tap file is opened to reach its image path and is disposed
            // once the bitmap is built. For other files tap is null, which a using block accepts.
            using (var tap = Media.Filename.IsTap() ? new AlbumWalkTapFile(Media.Filename) : null)
            {
                var picture = new Uri(tap?.ImageFilePath ?? Media.Filename);
                // OnLoad together with IgnoreImageCache reads the whole file now, so the bitmap
                // keeps no hold on the file and no older cached copy is used.
                _parent.ApplyChanges(Media, BitmapFrame.Create(picture, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad));
            }
        }

        public void Close()
        {
            Media = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}

namespace RestorePhotoLibrary
{
    using RestorePhotoLibrary.ViewModel;

    /// <summary>
    /// Panel with a Close button docked at the top and a title bound to the Tool property of its
    /// DataContext.
    /// </summary>
    public class DarkroomPanelControl : UserControl
    {
        public DarkroomPanelControl(IDarkRoomParent parent)
        {
            var close = new Button { Content = "Close", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(4) };
            // Clears the view model's media when DataContext is an IDarkRoom, then tells the
            // parent to cancel. The parent is told even without a DataContext.
            close.Click += (s, e) =>
            {
                (DataContext as IDarkRoom)?.Close();
                parent.Cancel();
            };
            var title = new TextBlock { Margin = new Thickness(4) };
            title.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Tool"));
            var panel = new DockPanel();
            DockPanel.SetDock(close, Dock.Top);
            panel.Children.Add(close);
            panel.Children.Add(title);
            Content = panel;
        }

        public void HideFlawFixToolbar()
        {
        }

        public void ResetPreviewMode()
        {
        }
    }
}
