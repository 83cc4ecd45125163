/*
 * Five error kinds, numbered from FileTooBig at 0 to Unknown at 4.
 */
namespace FTM.Media.Views.Slideshow
{
    public enum ErrorType
    {
        FileTooBig,
        LowDiskSpace,
        MissingCodecs,
        NoValidImages,
        Unknown
    }
}
