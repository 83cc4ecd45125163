// The family-tree file: one JSON document holding every record the media module reads.
namespace FTM.Data
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using TaldaTor.Shared.Interfaces;

    /// <summary>
    /// Root object serialized with Json.NET. Every collection starts empty, so a new document, or
    /// one read from JSON that leaves a property out, has no null lists.
    /// </summary>
    public class TreeDocument
    {
        public string MediaDirectory { get; set; }
        public List<string> Categories { get; set; } = new List<string>();
        /// <summary>
        /// Watermark names keyed by id. The keys have the same long type as
        /// MediaRecord.WatermarkId.
        /// </summary>
        public Dictionary<long, string> Watermarks { get; set; } = new Dictionary<long, string>();
        public List<PersonRecord> People { get; set; } = new List<PersonRecord>();
        public List<RelationshipRecord> Relationships { get; set; } = new List<RelationshipRecord>();
        public List<PlaceRecord> Places { get; set; } = new List<PlaceRecord>();
        public List<MasterSourceRecord> MasterSources { get; set; } = new List<MasterSourceRecord>();
        public List<CitationRecord> Citations { get; set; } = new List<CitationRecord>();
        public List<MediaRecord> Media { get; set; } = new List<MediaRecord>();
        public List<LinkRecord> Links { get; set; } = new List<LinkRecord>();
    }

    /// <summary>
    /// NoteList.Add assigns note ids as the largest id in the same list plus one, so ids are unique
    /// only within the owning record's list.
    /// </summary>
    public class NoteRecord
    {
        public int ID { get; set; }
        public string Text { get; set; }
    }

    public class PersonRecord
    {
        public int ID { get; set; }
        public Sex Sex { get; set; }
        /// <summary>
        /// Media id of the person's photo. TreePerson stores 0 when there is no photo and clears
        /// Crop whenever this id changes.
        /// </summary>
        public int PhotoID { get; set; }
        public CropRecord Crop { get; set; }
        public List<FactRecord> Facts { get; set; } = new List<FactRecord>();
        /// <summary>
        /// Ids of citation records. CitationList skips entries that resolve to no citation.
        /// </summary>
        public List<int> CitationIDs { get; set; } = new List<int>();
        public List<NoteRecord> Notes { get; set; } = new List<NoteRecord>();
    }

    // The crop of the person's photo: the rectangle, the size of the image it was drawn on, and the hash of that file.
    public class CropRecord
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double ImageWidth { get; set; }
        public double ImageHeight { get; set; }
        /// <summary>
        /// CroppedMedia compares this with the media's current FileHash to tell whether the image
        /// changed after the crop was drawn.
        /// </summary>
        public string FileHash { get; set; }
    }

    /// <summary>
    /// A couple and their children. Primary and Secondary hold person ids, and Children lists the
    /// ids TreePerson searches to find a person's parents.
    /// </summary>
    public class RelationshipRecord
    {
        public int ID { get; set; }
        public int Primary { get; set; }
        public int Secondary { get; set; }
        public string Nature { get; set; }
        public List<int> Children { get; set; } = new List<int>();
        public List<FactRecord> Facts { get; set; } = new List<FactRecord>();
        public List<int> CitationIDs { get; set; } = new List<int>();
        public List<NoteRecord> Notes { get; set; } = new List<NoteRecord>();
    }

    public class FactRecord
    {
        public int ID { get; set; }
        public FactTypeID Type { get; set; }
        public string Date { get; set; }
        public int PlaceID { get; set; }
        public string Text { get; set; }
        public bool IsPrivate { get; set; }
        public List<int> CitationIDs { get; set; } = new List<int>();
        public List<NoteRecord> Notes { get; set; } = new List<NoteRecord>();
    }

    public class PlaceRecord
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    public class MasterSourceRecord
    {
        public int ID { get; set; }
        public string Title { get; set; }
    }

    public class CitationRecord
    {
        public int ID { get; set; }
        public int MasterSourceID { get; set; }
        public string Location { get; set; }
        public string PID { get; set; }
        public List<NoteRecord> Notes { get; set; } = new List<NoteRecord>();
    }

    public class MediaRecord
    {
        public int ID { get; set; }
        public int PID { get; set; }
        public string Filename { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Date { get; set; }
        public string Type { get; set; }
        public bool IsPrivate { get; set; }
        public long? WatermarkId { get; set; }
        /// <summary>
        /// Upper-case hexadecimal SHA-256 of the file, as written by MediaHashService; null when
        /// the file was missing at hashing time.
        /// </summary>
        public string FileHash { get; set; }
        public DateTime FileModifiedTime { get; set; }
        /// <summary>
        /// Manual position, used first when media lists are sorted; items that share a value fall
        /// back to text and then id.
        /// </summary>
        public int Order { get; set; }
        public List<string> Categories { get; set; } = new List<string>();
        public List<NoteRecord> Notes { get; set; } = new List<NoteRecord>();
    }

    /// <summary>
    /// Tells which kind of record a link's OwnerID refers to.
    /// </summary>
    public enum LinkKind
    {
        Person,
        Relationship,
        Fact,
        Citation,
        MasterSource,
        Place
    }

    /// <summary>
    /// One media-to-owner link. A media item can appear in several rows, one per owner.
    /// </summary>
    public class LinkRecord
    {
        public int MediaID { get; set; }
        /// <summary>
        /// Person has value 0, the enum default. Include makes Json.NET write the kind even under a
        /// setting that omits default values, so Person links still carry it in the file.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public LinkKind Kind { get; set; }
        public int OwnerID { get; set; }
    }
}
