/*
 * Choice sets for the media-copy warning, smart-story auto-fill and sync validation, numbered from
 * zero in the order listed.
 */
namespace FTM.Shared
{
    public enum CopyMediaFilesWarning
    {
        WarningEveryTime,
        AlwaysCopy,
        AlwaysLink,
        No,
        Never
    }

    public enum AutoPopulateSmartStories
    {
        Prompt,
        Always,
        Never,
        On
    }

    public enum SyncValidateState
    {
        Inactive,
        Active
    }
}
