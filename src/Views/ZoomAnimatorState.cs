/*
 * States a zoom animation can report, from Began through Completed, including Reset.
 */
namespace FTM.Media.Views
{
    public enum ZoomAnimatorState
    {
        Began,
        Paused,
        Resumed,
        Stopped,
        Reset,
        Completed
    }
}
