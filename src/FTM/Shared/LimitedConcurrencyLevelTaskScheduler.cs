/*
 * Runs queued tasks on thread-pool threads while capping how many run at once. QueueTask appends
 * each task to a shared linked list and starts a new Drain loop only while fewer loops than the
 * cap are active. Each loop keeps taking tasks until the list is empty, oldest first or newest
 * first when lifo is set. One lock guards both the list and the running count, so the count always
 * matches the loops that are still draining.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.Shared
{
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        private readonly int _maxDegreeOfParallelism;
        private readonly bool _lifo;
        private int _running;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism, bool lifo)
        {
            if (maxDegreeOfParallelism < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            }
            _maxDegreeOfParallelism = maxDegreeOfParallelism;
            _lifo = lifo;
        }

        public override int MaximumConcurrencyLevel => _maxDegreeOfParallelism;

        protected override void QueueTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);
                // At the cap, an active Drain loop will reach this task later, so no new work item
                // is queued and at most the cap of loops run.
                if (_running >= _maxDegreeOfParallelism)
                {
                    return;
                }
                _running++;
            }
            ThreadPool.UnsafeQueueUserWorkItem(_ => Drain(), null);
        }

        private void Drain()
        {
            while (true)
            {
                Task next;
                lock (_tasks)
                {
                    if (_tasks.Count == 0)
                    {
                        // The count drops under the same lock as the empty check, so a task queued
                        // right afterwards sees a free slot and starts a new loop.
                        _running--;
                        return;
                    }
                    next = _lifo ? _tasks.Last.Value : _tasks.First.Value;
                    _tasks.Remove(next);
                }
                TryExecuteTask(next);
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // A task that is still listed is removed first, so no Drain loop can pick it up as
            // well; if it has already been taken, inlining is refused.
            if (taskWasPreviouslyQueued && !TryDequeue(task))
            {
                return false;
            }
            return TryExecuteTask(task);
        }

        protected override bool TryDequeue(Task task)
        {
            lock (_tasks)
            {
                return _tasks.Remove(task);
            }
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (_tasks)
            {
                return _tasks.ToArray();
            }
        }
    }
}
