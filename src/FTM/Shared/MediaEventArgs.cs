/*
 * Event argument types for media: a container with its media list, an ordering filter,
 * command-state flags, a generic payload wrapper, and a Raise helper for EventHandler<T>.
 * Construction always leaves Media non-null, since a null list is replaced by an empty one. The
 * setter can still assign null, which HasMedia allows for.
 */
using System.Collections.Generic;

namespace FTM.Shared
{
    public class MediaEventArgs : System.EventArgs
    {
        public MediaEventArgs()
            : this(null, new List<IMedia>())
        {
        }

        public MediaEventArgs(IList<IMedia> media)
            : this(null, media)
        {
        }

        public MediaEventArgs(IMediaContainer container, IList<IMedia> media)
        {
            Container = container;
            Media = media ?? new List<IMedia>();
        }

        public IMediaContainer Container { get; set; }

        public IList<IMedia> Media { get; set; }

        public bool HasMedia => Media != null && Media.Count > 0;

        /// <summary>
        /// Wraps one media item in a new list; null gives an empty list rather than a list holding
        /// null.
        /// </summary>
        public static List<IMedia> MediaToList(IMedia media) => media == null ? new List<IMedia>() : new List<IMedia> { media };
    }

    public class MediaOrderEventArgs : MediaEventArgs
    {
        public MediaOrderEventArgs(IMediaContainer container, IList<IMedia> media)
            : base(container, media)
        {
        }

        public int Filter { get; set; }
    }

    public class MediaCommandStateEventArgs : System.EventArgs
    {
        public bool IsReadOnly { get; set; }
        public bool HasMedia { get; set; }
        public bool HasSelected { get; set; }
        public bool HasMultipleSelected { get; set; }
        public bool HasImages { get; set; }
        public bool HasMissingMedia { get; set; }
    }

    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }

    public static class EventExtensions
    {
        public static void Raise<T>(this System.EventHandler<T> handler, object sender, T e)
        {
            // The null-conditional call lets an event with no subscribers be raised without a
            // check.
            handler?.Invoke(sender, e);
        }
    }
}
