// Stand-in for the AndroidX libraries the app calls: AppCompat's radio button, ActivityCompat's
// permission request (the phone grants every permission, so the answer comes at once) and WorkManager,
// which runs a periodic worker once when it is enqueued and then again after each period.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Java.Util.Concurrent;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatRadioButton : Android.Widget.RadioButton
    {
        public AppCompatRadioButton(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // Every permission is answered Granted without asking, unlike Android, where the
            // user's choice decides the answer.
            Permission[] granted = permissions.Select(permission => Permission.Granted).ToArray();
            new Handler(Looper.MainLooper).Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, granted));
        }
    }
}

namespace AndroidX.Work
{
    public enum NetworkType
    {
        Connected = 1,
        Unmetered = 2
    }

    public enum ExistingPeriodicWorkPolicy
    {
        Replace = 0,
        Keep = 1
    }

    /// <summary>
    /// The phone is on Wi-Fi with battery and storage to spare, so every constraint is met.
    /// </summary>
    public class Constraints : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// The setters ignore their arguments and the built Constraints hold nothing, so work
            /// never waits, unlike WorkManager, which holds work until its constraints are met.
            /// </summary>
            public Builder SetRequiredNetworkType(NetworkType networkType)
            {
                return this;
            }

            public Builder SetRequiresBatteryNotLow(bool requiresBatteryNotLow)
            {
                return this;
            }

            public Builder SetRequiresStorageNotLow(bool requiresStorageNotLow)
            {
                return this;
            }

            public Constraints Build()
            {
                return new Constraints();
            }
        }
    }

    public class PeriodicWorkRequest : Java.Lang.Object
    {
        private PeriodicWorkRequest(Type workerClass, TimeSpan repeatInterval)
        {
            WorkerClass = workerClass;
            RepeatInterval = repeatInterval;
        }

        internal Type WorkerClass { get; }

        internal TimeSpan RepeatInterval { get; }

        public class Builder : Java.Lang.Object
        {
            private readonly Type workerClass;
            private readonly TimeSpan repeatInterval;

            public Builder(Type workerClass, long repeatInterval, TimeUnit repeatIntervalTimeUnit)
            {
                this.workerClass = workerClass;
                // Any interval is kept as given, unlike AndroidX, which raises a periodic interval
                // below 15 minutes to that minimum.
                this.repeatInterval = repeatIntervalTimeUnit.ToTimeSpan(repeatInterval);
            }

            public Builder AddTag(string tag)
            {
                return this;
            }

            public Builder SetConstraints(Constraints constraints)
            {
                return this;
            }

            public PeriodicWorkRequest Build()
            {
                return new PeriodicWorkRequest(workerClass, repeatInterval);
            }
        }
    }

    public class WorkerParameters : Java.Lang.Object
    {
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
            ApplicationContext = appContext;
        }

        public Context ApplicationContext { get; }

        public sealed class Result : Java.Lang.Object
        {
            private Result()
            {
            }

            public static Result InvokeSuccess()
            {
                return new Result();
            }

            public static Result InvokeFailure()
            {
                return new Result();
            }
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }

        public abstract Result DoWork();
    }

    public class WorkManager : Java.Lang.Object
    {
        private static readonly WorkManager instance = new WorkManager();

        private readonly Dictionary<string, Timer> periodicWork = new Dictionary<string, Timer>();

        public static WorkManager GetInstance(Context context)
        {
            return instance;
        }

        /// <summary>
        /// Runs the worker on a background thread now and after each period; with Keep, a name
        /// already enqueued keeps its work.
        /// </summary>
        public void EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy existingPeriodicWorkPolicy, PeriodicWorkRequest periodicWork)
        {
            lock (this.periodicWork)
            {
                if (this.periodicWork.TryGetValue(uniqueWorkName, out Timer running))
                {
                    if (existingPeriodicWorkPolicy == ExistingPeriodicWorkPolicy.Keep)
                    {
                        return;
                    }
                    running.Dispose();
                }
                this.periodicWork[uniqueWorkName] = new Timer(state => Run(periodicWork.WorkerClass), null, TimeSpan.Zero, periodicWork.RepeatInterval);
            }
        }

        /// <summary>
        /// The Result from DoWork is dropped and a thrown exception is only logged, unlike
        /// WorkManager, which records the outcome of each run.
        /// </summary>
        private static void Run(Type workerClass)
        {
            try
            {
                var worker = (Worker)Activator.CreateInstance(workerClass, Android.App.Application.Context, new WorkerParameters());
                worker.DoWork();
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("WorkManager: " + workerClass.Name + " failed: " + exception);
            }
        }
    }
}
