// Stand-in for Android.OS.Looper and Handler: the app's single main thread and its message queue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Lazy<Looper> mainLooper = new Lazy<Looper>(() => new Looper("main"), LazyThreadSafetyMode.ExecutionAndPublication);

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly ConcurrentQueue<System.Exception> uncaught = new ConcurrentQueue<System.Exception>();
        readonly object idleLock = new object();
        readonly System.Threading.Thread thread;
        int busy;

        Looper(string name)
        {
            thread = new System.Threading.Thread(Loop) { Name = name, IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Created on first use with its own background thread; Android's main looper runs on the
        /// process's first thread.
        /// </summary>
        public static Looper MainLooper => mainLooper.Value;

        /// <summary>
        /// Returns null on every other thread, as no other thread can prepare a looper here.
        /// </summary>
        public static Looper MyLooper() => mainLooper.IsValueCreated && mainLooper.Value.IsCurrentThread ? mainLooper.Value : null;

        internal bool IsCurrentThread => System.Threading.Thread.CurrentThread == thread;

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var message in queue.GetConsumingEnumerable())
            {
                try
                {
                    message();
                }
                catch (System.Exception e)
                {
                    // On a device this ends the process; here it is logged and kept for the host to collect.
                    Console.Error.WriteLine("FATAL EXCEPTION: main" + Environment.NewLine + e);
                    uncaught.Enqueue(e);
                }
                finally
                {
                    lock (idleLock)
                    {
                        busy--;
                        Monitor.PulseAll(idleLock);
                    }
                }
            }
        }

        internal void Enqueue(Action message)
        {
            lock (idleLock)
                busy++;
            queue.Add(message);
        }

        // Blocks until the queue is empty and no message is running; returns the exceptions messages threw meanwhile.
        internal List<System.Exception> WaitForIdle()
        {
            lock (idleLock)
            {
                while (busy > 0)
                    Monitor.Wait(idleLock);
            }
            var thrown = new List<System.Exception>();
            while (uncaught.TryDequeue(out var e))
                thrown.Add(e);
            return thrown;
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper) => this.looper = looper;

            public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    System.Exception error = null;
                    looper.Enqueue(() =>
                    {
                        try { d(state); }
                        catch (System.Exception e) { error = e; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                    if (error != null)
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper) => Looper = looper;

        public Looper Looper { get; }

        /// <summary>
        /// Always true here, since this looper never quits; Android returns false after quitting.
        /// </summary>
        public bool Post(Action action)
        {
            Looper.Enqueue(action);
            return true;
        }

        // Pending delayed messages are rooted here so their timers are not collected before they fire.
        static readonly ConcurrentDictionary<Timer, bool> pending = new ConcurrentDictionary<Timer, bool>();

        /// <summary>
        /// Each message waits on its own timer, so two messages due at once may run in either
        /// order; Android runs them in posting order.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                pending.TryRemove(timer, out var __);
                timer.Dispose();
                Looper.Enqueue(action);
            });
            pending[timer] = true;
            timer.Change(Math.Max(0, delayMillis), Timeout.Infinite);
            return true;
        }
    }
}
