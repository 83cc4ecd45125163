/*
 * One media item linked to an owner and, optionally, a fact; the collection is a plain list that
 * adds only a presized constructor.
 */
using System.Collections.Generic;

namespace FTM.Shared
{
    public class MediaLink
    {
        public dynamic Owner { get; set; }
        public IFact Fact { get; set; }
        public IMedia Media { get; set; }
    }

    public class MediaLinkCollection : List<MediaLink>
    {
        public MediaLinkCollection(int capacity)
            : base(capacity)
        {
        }
    }
}
