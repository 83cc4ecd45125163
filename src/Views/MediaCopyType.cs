/*
 * Chooses between copying media and linking to it; values are converted through
 * LocalizedMediaCopyConverter.
 */
using System.ComponentModel;
using FTM.Common;
using FTM.Shared.Controls;

namespace FTM.Media.Views
{
    [TypeConverter(typeof(LocalizedMediaCopyConverter))]
    public enum MediaCopyType
    {
        Copy,
        Link
    }
}
