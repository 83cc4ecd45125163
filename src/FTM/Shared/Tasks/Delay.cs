/*
 * Each StartNew cancels the previous delay and starts a fresh one, so only the latest delay
 * completes normally; earlier ones end as canceled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace FTM.Shared.Tasks
{
    public class Delay
    {
        private readonly int _milliseconds;
        private CancellationTokenSource _cts;

        public Delay(int milliseconds)
        {
            _milliseconds = milliseconds;
        }

        public Task StartNew()
        {
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            return Task.Delay(_milliseconds, _cts.Token);
        }
    }
}
