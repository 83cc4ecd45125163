/*
 * Names four caption choices; with no explicit values they are numbered 0 to 3.
 */
namespace FTM.Media.Views.Slideshow
{
    public enum CaptionType
    {
        None,
        Caption,
        Filename,
        CaptionOrFilename
    }
}
