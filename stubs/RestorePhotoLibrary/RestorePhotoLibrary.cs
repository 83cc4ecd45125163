// Stands in for the photo-restore (darkroom) library: its window and tool types.
using System;

namespace RestorePhotoLibrary.ViewModel
{
    public enum DarkRoomTool
    {
        Crop,
        FadedPhotoFlaw,
        FadedPhotoRepair
    }

    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized
    }

    public class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs((double Left, double Top) oldLocation, (double Left, double Top) newLocation)
        {
            OldLocation = oldLocation;
            NewLocation = newLocation;
        }

        public (double Left, double Top) OldLocation { get; }
        public (double Left, double Top) NewLocation { get; }
    }

    public interface IParentWindow
    {
        event EventHandler Shown;
        event EventHandler Closed;
        event EventHandler<LocationChangedEventArgs> LocationChanged;
        event EventHandler Unloaded;
        IntPtr Handle { get; }
        double Left { get; }
        double Top { get; }
        WindowState WindowState { get; }
    }
}
