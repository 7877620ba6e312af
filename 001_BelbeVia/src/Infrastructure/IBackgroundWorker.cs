/*
 * Contract for async background work: StartWorker receives the work as a delegate, StopWorker ends
 * it, and the WorkerStopped event reports the stop.
 */
using System;
using System.Threading.Tasks;

namespace BelbeVia.Infrastructure
{
    public interface IBackgroundWorker
    {
        event EventHandler WorkerStopped;
        Func<Task> BackgroundWork { get; }
        void StartWorker(Func<Task> backgroundWork);
        void StopWorker();
    }
}
