// Entries of a person's timeline: a fact, with the relative and relation it came through.
namespace TaldaTor.Shared.Data.FactServiceAgent
{
    using TaldaTor.Shared.Interfaces;

    /// <summary>
    /// Kind of entry on the timeline. Entries made with the two-argument constructor of
    /// TimelineEventItem carry a type and a fact only.
    /// </summary>
    public enum TimelineEventType
    {
        Fact,
        Group,
        Relative,
        History
    }

    public class TimelineEventItem
    {
        /// <summary>
        /// Leaves Person, Relationship and Relation null. Use it for an entry that came through no
        /// relative.
        /// </summary>
        public TimelineEventItem(TimelineEventType type, IFact fact)
            : this(type, fact, null, null, null)
        {
        }

        /// <summary>
        /// Stores each argument as given. Nothing checks for null, so any of the five may be null.
        /// </summary>
        public TimelineEventItem(TimelineEventType type, IFact fact, IPerson person, IRelationship relationship, string relation)
        {
            Type = type;
            Fact = fact;
            Person = person;
            Relationship = relationship;
            Relation = relation;
        }

        public TimelineEventType Type { get; }
        public IFact Fact { get; }
        public IPerson Person { get; }
        public IRelationship Relationship { get; }
        public string Relation { get; }
    }
}
