// How an image fills the viewer.
namespace FTM.Shared.Controls.WPFControls.ImageViewer2.Enums
{
    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }
}
