using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;

namespace Velviria.Libs.Core.Helpers
{
    // Runs an async method to its end on the calling thread: its continuations are queued to a
    // private context that this thread works through, so a UI thread does not deadlock on them.
    public static class AsyncHelpers
    {
        public static void RunSync(Func<Task> task) => RunSync(async () => { await task(); return true; });

        public static T RunSync<T>(Func<Task<T>> task)
        {
            var previous = SynchronizationContext.Current;
            var context = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(context);
            T result = default;
            try
            {
                context.Post(async _ =>
                {
                    try { result = await task(); }
                    catch (Exception e) { context.Error = e; }
                    finally { context.Complete(); }
                }, null);
                context.Run();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            if (context.Error != null) ExceptionDispatchInfo.Capture(context.Error).Throw();
            return result;
        }

        private sealed class QueueContext : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
            private bool done;
            public Exception Error;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                {
                    if (!done) { queue.Add((d, state)); return; }
                }
                ThreadPool.QueueUserWorkItem(_ => d(state));
            }

            public override void Send(SendOrPostCallback d, object state) => throw new NotSupportedException("Send is not supported while running synchronously.");

            public override SynchronizationContext CreateCopy() => this;

            public void Complete()
            {
                lock (queue) { done = true; queue.CompleteAdding(); }
            }

            public void Run()
            {
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                    callback(state);
            }
        }
    }
}
