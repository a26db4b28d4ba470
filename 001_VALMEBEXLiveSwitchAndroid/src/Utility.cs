/*
 * Runs work on Android's main thread from any thread, optionally blocking the caller until it
 * finishes and rethrowing its exception there.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.OS;

namespace VALMEBEX.LiveSwitch.Android
{
    public static class Utility
    {
        /// <summary>
        /// Runs the action on the main thread: at once when called there, else posted to the main looper and, when synchronous, waited for.
        /// </summary>
        public static void DispatchToMainThread(Action action, bool synchronous = false)
        {
            // Running inline here also keeps a synchronous call made on the main thread from
            // waiting on a post that this same thread could never run.
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                action();
                return;
            }
            var handler = new Handler(Looper.MainLooper);
            if (!synchronous)
            {
                handler.Post(action);
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                handler.Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception exception)
                    {
                        // Captured rather than thrown, so the exception reaches the waiting caller
                        // with its original stack instead of escaping into the main looper.
                        error = ExceptionDispatchInfo.Capture(exception);
                    }
                    finally
                    {
                        // Set in finally so that Wait returns even when the action throws.
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                error.Throw();
            }
        }
    }
}
