// Stand-in for the media SDK core's futures, threading and parsing helpers: promises read back as tasks, work run on background threads.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace VALMEBEX.LiveSwitch
{
    public class Future<T>
    {
        protected readonly TaskCompletionSource<T> Completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        public Task<T> AsTask()
        {
            return Completion.Task;
        }
    }

    public class Promise<T> : Future<T>
    {
        public void Resolve(T result)
        {
            Completion.TrySetResult(result);
        }

        public void Reject(Exception exception)
        {
            Completion.TrySetException(exception);
        }
    }

    public static class ManagedThread
    {
        /// <summary>
        /// Runs the action on a background thread of its own.
        /// </summary>
        public static void Dispatch(Action action)
        {
            new Thread(() => action()) { IsBackground = true }.Start();
        }

        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }

    /// <summary>
    /// An object to lock on.
    /// </summary>
    public class ManagedCondition
    {
    }

    public static class ParseAssistant
    {
        public static int ParseIntegerValue(string value)
        {
            return int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
