/*
 * Adds continuations that read a task's Exception so a fault counts as observed. The generic form
 * yields the result on success and default(T) when the task faulted or was cancelled.
 */
using System.Threading.Tasks;

namespace TaldaTor.Shared
{
    public static class TaskExtensions
    {
        public static Task IgnoreExceptions(this Task task)
        {
            return task.ContinueWith(t => { _ = t.Exception; }, TaskContinuationOptions.ExecuteSynchronously);
        }

        public static Task<T> IgnoreExceptions<T>(this Task<T> task)
        {
            return task.ContinueWith(t =>
            {
                _ = t.Exception;
                return t.Status == TaskStatus.RanToCompletion ? t.Result : default(T);
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
