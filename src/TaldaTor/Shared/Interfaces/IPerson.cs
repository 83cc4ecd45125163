// People, relationships and children of the family tree.
namespace TaldaTor.Shared.Interfaces
{
    using System.Collections.Generic;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// A person record. Name is itself a fact (IName extends IFact), Birth, Death and Marriage are
    /// reached directly, and links to other people go through IRelationship.
    /// </summary>
    public interface IPerson : IMediaContainer, IFactContainer, ICitationContainer, INoteContainer
    {
        PersonID ID { get; }
        IName Name { get; }
        Sex Sex { get; }
        IFact Birth { get; }
        IFact Death { get; }
        IFact Marriage { get; }
        IMedia Photo { get; set; }
        IPerson Spouse { get; }
        /// <summary>
        /// includeParents chooses whether relationships in which this person is a child are
        /// returned too.
        /// </summary>
        IEnumerable<IRelationship> GetRelationships(bool includeParents);
        IRelationship GetRelationship(RelationshipID id);
        IEnumerable<IRelationship> GetParents();
        /// <summary>
        /// Children of this person within one relationship. IRelationship.GetChildren lists them
        /// from the relationship's side instead.
        /// </summary>
        IEnumerable<IChild> GetChildren(IRelationship relationship);
        IRelationship GetPreferredParents();
        IRelationship GetPreferredRelationship();
        string GetAutoReferenceNumber();
        /// <summary>
        /// PersonFormatInfo and PersonNameComparer pass their format string here, so names sort and
        /// print in the same order.
        /// </summary>
        string ToString(string format);
        /// <summary>
        /// Typed equality with another person, kept apart from object.Equals.
        /// </summary>
        bool Equals(IPerson other);
    }

    /// <summary>
    /// Separate from IPerson, so a caller has to test or cast an IPerson to reach the cropped-photo
    /// members.
    /// </summary>
    public interface IPerson2
    {
        IFtmCroppedMedia GetCroppedMedia();
        void UpdateCroppedMedia(IMedia media, ICropShape shape);
        void RefreshPersonPhoto(BitmapSource image);
    }

    /// <summary>
    /// A name is a fact with extra parts. FamilyName is typed as object, and FullNameReversed gives
    /// the name in reversed order.
    /// </summary>
    public interface IName : IFact
    {
        object FamilyName { get; }
        string FullNameReversed { get; }
    }

    public interface ICropShape
    {
        /// <summary>
        /// A string hash, the same kind of value as IMedia.FileHash.
        /// </summary>
        string OriginalFileHash { get; }
    }

    public interface IFtmCroppedMedia
    {
        IMedia SourceMedia { get; }
        string Filename { get; }
        ICropShape CropShape { get; }
        bool IsImageSizeChanged { get; }
        bool HasThumbnailOnly { get; }
        bool IsOriginalImageChanged { get; }
    }

    /// <summary>
    /// Primary and Secondary may be null. RelationshipFormatInfo skips a missing person, and a null
    /// or empty Nature is written as "spouse".
    /// </summary>
    public interface IRelationship : IMediaContainer, IFactContainer, ICitationContainer, INoteContainer
    {
        RelationshipID ID { get; }
        IPerson Primary { get; }
        IPerson Secondary { get; }
        string Nature { get; }
        IList<IChild> GetChildren(bool includeAll);
        string GetAutoReferenceNumber();
    }

    public interface IChild
    {
        IPerson Person { get; }
    }

    /// <summary>
    /// A place's ID is a plain int, not one of the typed ID structs.
    /// </summary>
    public interface IPlace : IMediaContainer
    {
        int ID { get; }
        string Name { get; }
    }
}
