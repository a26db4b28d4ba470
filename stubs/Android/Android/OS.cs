// Stand-in for android.os: the platform version, the main thread's looper and its handler, the monotonic clock, and the bundle an activity is created with.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBean = 16,
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                get { return BuildVersionCodes.Q; }
            }
        }
    }

    /// <summary>
    /// The main looper is one background thread running what is posted to it, in order.
    /// </summary>
    public class Looper
    {
        private static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper("main"));

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;

        private Looper(string name)
        {
            thread = new Thread(() =>
            {
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true, Name = name };
            thread.Start();
        }

        public static Looper MainLooper
        {
            get { return main.Value; }
        }

        public static Looper MyLooper()
        {
            return main.IsValueCreated && Thread.CurrentThread == main.Value.thread ? main.Value : null;
        }

        internal void Post(Action action)
        {
            queue.Add(action);
        }
    }

    public class Handler
    {
        private readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action)
        {
            looper.Post(action);
            return true;
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public static class SystemClock
    {
        /// <summary>
        /// Milliseconds of the monotonic clock.
        /// </summary>
        public static long ElapsedRealtime()
        {
            return Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);
        }
    }
}
