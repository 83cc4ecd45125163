/*
 * A read-only indexed list of media, with lookup by id, clearing and copying.
 */
using System.Collections.Generic;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views
{
    public interface IMediaCollection
    {
        IMedia this[int i] { get; }
        int Count { get; }
        bool HasImages { get; }
        bool Contains(int id);
        void Clear();
        IList<IMedia> ToList();
    }
}
