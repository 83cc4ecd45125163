// The crop of a person's photo: the rectangle, the size of the image it was drawn on, and the hash of that file.
namespace TaldaTor.Shared
{
    using System.Windows;
    using TaldaTor.Shared.Interfaces;

    public class CropRect : ICropShape
    {
        public CropRect(Rect rect, Size imageSize, string originalFileHash)
        {
            Rect = rect;
            ImageSize = imageSize;
            OriginalFileHash = originalFileHash;
        }

        public Rect Rect { get; }
        public Size ImageSize { get; }
        public string OriginalFileHash { get; }

        public static implicit operator Rect(CropRect crop) => crop.Rect;
    }
}
