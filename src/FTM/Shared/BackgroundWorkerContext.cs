/*
 * Carries a work item and a suspend choice for a background task. Dispose does nothing, so a using
 * block only marks the task's extent.
 */
using System;
using Microsoft.Practices.CompositeUI;

namespace FTM.Shared
{
    public sealed class BackgroundWorkerContext : IDisposable
    {
        public enum SuspendType
        {
            Ignore,
            Suspend
        }

        public BackgroundWorkerContext(WorkItem workItem, SuspendType type)
        {
            WorkItem = workItem;
            Type = type;
        }

        public WorkItem WorkItem { get; }

        public SuspendType Type { get; }

        public void Dispose()
        {
        }
    }
}
