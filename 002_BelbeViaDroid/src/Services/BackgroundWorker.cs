using System;
using System.Threading.Tasks;
using BelbeVia.Infrastructure;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// Runs the given work on a thread-pool thread, so it goes on while the user leaves the page.
    /// The work calls StopWorker when it is done, which raises WorkerStopped.
    /// </summary>
    public class BackgroundWorker : IBackgroundWorker
    {
        public event EventHandler WorkerStopped;

        public Func<Task> BackgroundWork { get; private set; }

        public void StartWorker(Func<Task> backgroundWork)
        {
            BackgroundWork = backgroundWork;
            Task.Run(async () =>
            {
                try
                {
                    await backgroundWork();
                }
                catch (Exception ex)
                {
                    App.Logger?.Log(ex.Message);
                    StopWorker();
                }
            });
        }

        public void StopWorker()
        {
            BackgroundWork = null;
            WorkerStopped?.Invoke(this, EventArgs.Empty);
        }
    }
}
