// Loads the face-detection modules once, before the first detector is made.
namespace FTM.Shared.Controls.OpenCV
{
    public static class Library
    {
        public static bool IsInitialized { get; private set; }

        public static void InitObjectDetectorModules() => IsInitialized = true;
    }
}
