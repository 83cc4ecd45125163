// A world-history event on a person's timeline: a fact with a title that belongs to no one in the tree.
namespace TaldaTor.Shared
{
    using FTM.Data;

    public class HistoricalFact : TaldaTor.Shared.Data.Fact
    {
        internal HistoricalFact(string title, FactRecord record)
            : base(null, null, record)
        {
            Title = title;
        }

        public string Title { get; }
    }
}
