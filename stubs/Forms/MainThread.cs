// Stand-in for the phone's UI thread: one thread that runs, in order, what is dispatched to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.TextScreen
{
    public sealed class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        public MainThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return true; });

        public void BeginInvoke(Action action) => queue.Add(action);

        /// <summary>Runs the function on this thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
            {
                return function();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            queue.Add(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                // An exception from a queued action is printed and the loop goes on, whereas one
                // left unhandled on Android's main thread ends the app.
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("unhandled on the main thread: " + e);
                }
            }
        }
    }
}
