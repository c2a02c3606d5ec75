// The stand-in phone's main thread, as Android's UI thread: one thread working through a queue,
// with its own SynchronizationContext, so that the app's awaits started on it continue on it.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace StandInPhone
{
    internal sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue =
            new BlockingCollection<(SendOrPostCallback, object)>();

        private readonly Thread thread;

        public MainThread()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    // As on a phone, what a queued callback throws (an async void handler's
                    // exception among them) ends the app.
                    callback(state);
                }
            })
            { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        /// <summary>
        /// Runs the callback on the main thread and waits for it, passing on what it throws.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }

            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            Post(_ =>
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                finally
                {
                    done.Set();
                }
            }, null);
            done.Wait();
            error?.Throw();
        }

        public override SynchronizationContext CreateCopy() => this;

        public T Run<T>(Func<T> function)
        {
            var result = default(T);
            Send(_ => result = function(), null);
            return result;
        }

        public void Run(Action action) => Send(_ => action(), null);
    }
}
