// Stand-in for the android.os types of Mono.Android that the app and the phone stand-in call: the
// main thread with its message queue (Looper, Handler), Bundle, the platform version and the
// storage folders of Environment, which live under the data folder (see AppFolders).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Content;
using Android.Runtime;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        R = 30,
        S = 31,
        SV2 = 32
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                get
                {
                    return BuildVersionCodes.SV2;
                }
            }
        }
    }

    public static class Environment
    {
        public const string MediaMounted = "mounted";

        public static string ExternalStorageState
        {
            get
            {
                return MediaMounted;
            }
        }

        public static string DirectoryDownloads
        {
            get
            {
                return "Download";
            }
        }

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                return AppFolders.Folder(AppFolders.External);
            }
        }
    }

    /// <summary>
    /// The main thread: one thread that runs the queued work in order of due time, with the
    /// SynchronizationContext of the main thread, so awaits in UI code come back to it. An
    /// exception the work does not catch goes to AndroidEnvironment.UnhandledExceptionRaiser and,
    /// unless a handler marks it handled, ends the app as on a phone.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        private static Looper mainLooper;

        private readonly List<(long Due, long Sequence, Action Work)> queue = new List<(long, long, Action)>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly System.Threading.Thread thread;
        private long sequence;

        private Looper()
        {
            thread = new System.Threading.Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>
        /// Raised on the main thread whenever no queued work is due.
        /// </summary>
        internal event Action Idle;

        public static Looper MainLooper
        {
            get
            {
                lock (typeof(Looper))
                {
                    return mainLooper ?? (mainLooper = new Looper());
                }
            }
        }

        public bool IsCurrentThread
        {
            get
            {
                return System.Threading.Thread.CurrentThread == thread;
            }
        }

        internal void Enqueue(Action work, long delayMillis)
        {
            lock (queue)
            {
                var item = (clock.ElapsedMilliseconds + Math.Max(0, delayMillis), sequence++, work);
                int index = queue.FindIndex(queued => queued.Due > item.Item1);
                queue.Insert(index < 0 ? queue.Count : index, item);
                Monitor.Pulse(queue);
            }
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext(this));
            while (true)
            {
                Action work;
                lock (queue)
                {
                    while (queue.Count == 0 || queue[0].Due > clock.ElapsedMilliseconds)
                    {
                        Monitor.Wait(queue, queue.Count == 0 ? Timeout.Infinite : (int)Math.Min(queue[0].Due - clock.ElapsedMilliseconds, int.MaxValue));
                    }
                    work = queue[0].Work;
                    queue.RemoveAt(0);
                }
                Run(work);
                bool due;
                lock (queue)
                {
                    due = queue.Count > 0 && queue[0].Due <= clock.ElapsedMilliseconds;
                }
                if (!due && Idle != null)
                {
                    Run(Idle);
                }
            }
        }

        private static void Run(Action work)
        {
            try
            {
                work();
            }
            catch (Exception exception)
            {
                if (!AndroidEnvironment.Raise(exception))
                {
                    throw;
                }
            }
        }

        private sealed class MainThreadSynchronizationContext : SynchronizationContext
        {
            private readonly Looper looper;

            public MainThreadSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                looper.Enqueue(() => d(state), 0);
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    looper.Enqueue(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    }, 0);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    /// <summary>
    /// Queues work on a looper's thread.
    /// </summary>
    public class Handler : Java.Lang.Object
    {
        private readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action)
        {
            looper.Enqueue(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Enqueue(action, delayMillis);
            return true;
        }
    }
}
