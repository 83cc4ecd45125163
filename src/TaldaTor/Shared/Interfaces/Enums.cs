// Enumerations of the family-tree data model.
namespace TaldaTor.Shared.Interfaces
{
    using System;

    public enum Sex
    {
        Unknown,
        Male,
        Female
    }

    public enum NoteType
    {
        PersonNote,
        Media
    }

    public enum NoteOwner
    {
        Person,
        MediaGalleryViewer
    }

    public enum CategoryType
    {
        Default,
        Media
    }

    public enum MediaFileFilter
    {
        All,
        IncludeAll,
        NoFilter,
        Pictures,
        PicturesAndTags,
        ImagesAndPdfs
    }

    /// <summary>
    /// ChronologicalFactComparer ranks Birth, Death and Burial. RelationshipFormatInfo and
    /// RelationshipDateComparer look up facts by these IDs through IFactList.GetPreferred.
    /// </summary>
    public enum FactTypeID
    {
        Unknown,
        Name,
        Birth,
        Death,
        Marriage,
        Age,
        Burial,
        Residence,
        Occupation,
        AutoReferenceNumber,
        ReferenceNumber,
        AncestralFileNumber,
        UniqueID,
        RelationshipIdentifier
    }

    /// <summary>
    /// Each member is a separate bit, so values combine with | and None means no flags.
    /// </summary>
    [Flags]
    public enum FactTypeInfo
    {
        None = 0,
        HasDate = 1,
        HasPlace = 2,
        Date = 4,
        Location = 8
    }
}
