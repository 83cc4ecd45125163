/*
 * Common contract for MPEG-4 movie and track information: a playing duration.
 */
namespace MPEG4
{
    using System;

    public interface IMPEG4Info
    {
        TimeSpan Duration { get; }
    }
}
