// Stand-in for the android.app types of Mono.Android that the app calls: activities with their
// lifecycle (run by ActivityThread), the application context, alert dialogs (shown through
// Acr.UserDialogs, as every dialog of the stand-in phone) and a DownloadManager that really
// downloads over HTTP into the destination file and then sends its completion broadcast.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        private Window window;

        internal enum LifecycleState
        {
            Initial,
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed
        }

        internal LifecycleState State { get; private set; }

        public Intent Intent { get; set; }

        public Window Window
        {
            get
            {
                return window ?? (window = new Window(this));
            }
        }

        public void Finish()
        {
            ActivityThread.Finish(this);
        }

        /// <summary>
        /// Always answers false here. On Android this is true after the user has refused the
        /// permission without choosing not to be asked again, so code that explains a request
        /// before asking never reaches that path under this stub.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            return false;
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// The back key: by default it closes the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// Each lifecycle hook has an empty base body, and nothing checks that an override calls
        /// it. Android throws SuperNotCalledException when an override of OnCreate, OnStart,
        /// OnResume, OnPause, OnStop or OnDestroy skips the base call; this stub lets such code
        /// through.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void Create()
        {
            OnCreate(null);
            State = LifecycleState.Created;
        }

        internal void Show()
        {
            if (State == LifecycleState.Created || State == LifecycleState.Stopped)
            {
                OnStart();
                State = LifecycleState.Started;
            }
            if (State == LifecycleState.Started || State == LifecycleState.Paused)
            {
                OnResume();
                State = LifecycleState.Resumed;
            }
        }

        internal void Pause()
        {
            if (State == LifecycleState.Resumed)
            {
                OnPause();
                State = LifecycleState.Paused;
            }
        }

        internal void Stop()
        {
            Pause();
            if (State == LifecycleState.Started || State == LifecycleState.Paused)
            {
                OnStop();
                State = LifecycleState.Stopped;
            }
        }

        internal void Destroy()
        {
            Stop();
            OnDestroy();
            State = LifecycleState.Destroyed;
        }

        internal void NewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }
    }

    public class Application : Java.Lang.Object
    {
        public static Context Context
        {
            get
            {
                return ApplicationContext.Instance;
            }
        }
    }

    /// <summary>
    /// The stand-in phone's app process: it starts the app's activities on the main thread and
    /// runs their lifecycle as Android does (the one on top is resumed, the ones below stopped; a
    /// single-task activity started again gets the intent through OnNewIntent; a no-history
    /// activity ends once another one covers it). An intent that names no activity of the app is
    /// for another app (the Wi-Fi settings, a browser): it is handed to OtherAppStarted.
    /// </summary>
    public static class ActivityThread
    {
        private static readonly List<Activity> activities = new List<Activity>();

        /// <summary>
        /// Raised on the main thread with each intent for another app.
        /// </summary>
        public static event Action<Intent> OtherAppStarted;

        /// <summary>
        /// The activity on top, or null once the app's last activity has ended.
        /// </summary>
        public static Activity CurrentActivity
        {
            get
            {
                lock (activities)
                {
                    return activities.LastOrDefault();
                }
            }
        }

        internal static void StartActivity(Intent intent)
        {
            Looper.MainLooper.Enqueue(() => Launch(intent), 0);
        }

        internal static void Finish(Activity activity)
        {
            Looper.MainLooper.Enqueue(() => Remove(activity), 0);
        }

        private static void Launch(Intent intent)
        {
            // Only an explicit component counts as the app's own activity. On Android an implicit
            // intent also resolves to the app's activities whose IntentFilterAttribute matches it;
            // here every intent without a Component goes to OtherAppStarted.
            if (intent.Component == null)
            {
                OtherAppStarted?.Invoke(intent);
                return;
            }
            Activity top = CurrentActivity;
            // Only SingleTask reuses an existing instance. On Android a SingleTop activity already
            // on top gets OnNewIntent, and a SingleInstance activity is reused; here both get a
            // new instance, as with Multiple.
            Activity target = Attributes(intent.Component)?.LaunchMode == LaunchMode.SingleTask ? activities.Find(activity => activity.GetType() == intent.Component) : null;
            top?.Pause();
            if (target != null)
            {
                foreach (Activity above in activities.Skip(activities.IndexOf(target) + 1).ToList())
                {
                    lock (activities)
                    {
                        activities.Remove(above);
                    }
                    above.Destroy();
                }
                target.NewIntent(intent);
            }
            else
            {
                target = (Activity)Activator.CreateInstance(intent.Component);
                target.Intent = intent;
                lock (activities)
                {
                    activities.Add(target);
                }
                target.Create();
            }
            target.Show();
            if (top != null && top != target && activities.Contains(top))
            {
                top.Stop();
                if (Attributes(top.GetType())?.NoHistory == true)
                {
                    Remove(top);
                }
            }
        }

        private static void Remove(Activity activity)
        {
            if (!activities.Contains(activity))
            {
                return;
            }
            bool onTop = activity == CurrentActivity;
            activity.Pause();
            lock (activities)
            {
                activities.Remove(activity);
            }
            if (onTop)
            {
                CurrentActivity?.Show();
            }
            activity.Destroy();
        }

        private static ActivityAttribute Attributes(Type type)
        {
            return (ActivityAttribute)Attribute.GetCustomAttribute(type, typeof(ActivityAttribute));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataMimeType { get; set; }
        public string DataPathPattern { get; set; }
    }

    public class Dialog : Java.Lang.Object
    {
        protected string title;

        public void SetTitle(string title)
        {
            this.title = title;
        }

        /// <summary>
        /// The argument is ignored, unlike Android, where it decides whether a touch outside the
        /// dialog cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        /// <summary>
        /// The base Show displays nothing in this stub. On Android, Dialog.Show puts the dialog on
        /// screen; here only AlertDialog's override shows anything.
        /// </summary>
        public virtual void Show()
        {
        }
    }

    /// <summary>
    /// Shown through Acr.UserDialogs with the positive button first; a button press runs its
    /// handler on the main thread.
    /// </summary>
    public class AlertDialog : Dialog
    {
        private readonly List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> buttons = new List<(string, int, EventHandler<DialogClickEventArgs>)>();
        private string message;

        public void SetMessage(string message)
        {
            this.message = message;
        }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons.Insert(0, (text, -1, handler));
        }

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons.Add((text, -2, handler));
        }

        public override void Show()
        {
            UserDialogs.Open(title, message, buttons.Select(button => button.Text).ToArray(), index =>
                new Handler(Looper.MainLooper).Post(() => buttons[index].Handler?.Invoke(this, new DialogClickEventArgs(buttons[index].Which))));
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context)
            {
            }

            public AlertDialog Create()
            {
                return new AlertDialog();
            }
        }
    }

    [Flags]
    public enum DownloadNetwork
    {
        Mobile = 1,
        Wifi = 2
    }

    public enum DownloadVisibility
    {
        Visible = 0
    }

    public enum DownloadStatus
    {
        Pending = 1,
        Running = 2,
        Paused = 4,
        Successful = 8,
        Failed = 16
    }

    public class DownloadManager : Java.Lang.Object
    {
        public const string ColumnStatus = "status";
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";

        internal static readonly DownloadManager Instance = new DownloadManager();

        private readonly Dictionary<long, (Java.IO.File File, DownloadStatus Status)> downloads = new Dictionary<long, (Java.IO.File, DownloadStatus)>();
        private long lastId;

        private DownloadManager()
        {
        }

        /// <summary>
        /// Starts the download in the background; when it ends, successful or not, the completion
        /// broadcast carries its id.
        /// </summary>
        public long Enqueue(Request request)
        {
            long id;
            lock (downloads)
            {
                id = ++lastId;
                downloads[id] = (request.Destination, DownloadStatus.Running);
            }
            Task.Run(async () =>
            {
                var status = DownloadStatus.Failed;
                try
                {
                    using (HttpResponseMessage response = await Java.Net.HttpURLConnection.Client.GetAsync(request.Uri.ToString(), HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            request.Destination.ParentFile.Mkdirs();
                            using (FileStream file = File.Create(request.Destination.AbsolutePath))
                            {
                                await response.Content.CopyToAsync(file);
                            }
                            status = DownloadStatus.Successful;
                        }
                    }
                }
                catch (HttpRequestException)
                {
                }
                lock (downloads)
                {
                    if (!downloads.ContainsKey(id))
                    {
                        request.Destination.Delete();
                        return;
                    }
                    downloads[id] = (request.Destination, status);
                }
                ApplicationContext.Instance.SendBroadcast(new Intent(ActionDownloadComplete).PutExtra(ExtraDownloadId, id));
            });
            return id;
        }

        /// <summary>
        /// Forgets the downloads and deletes their files; answers how many it knew.
        /// </summary>
        public int Remove(params long[] ids)
        {
            int removed = 0;
            lock (downloads)
            {
                foreach (long id in ids)
                {
                    if (downloads.TryGetValue(id, out var download))
                    {
                        downloads.Remove(id);
                        download.File.Delete();
                        removed++;
                    }
                }
            }
            return removed;
        }

        /// <summary>
        /// The cursor has only the _id and status columns. Android's cursor also holds columns such
        /// as the reason, local URI and byte counts. A query without SetFilterById has no ids here
        /// and so no rows; on Android it lists every download of the app.
        /// </summary>
        public ICursor InvokeQuery(Query query)
        {
            var cursor = new MatrixCursor("_id", ColumnStatus);
            lock (downloads)
            {
                foreach (long id in query.Ids)
                {
                    if (downloads.TryGetValue(id, out var download))
                    {
                        cursor.AddRow(id, (int)download.Status);
                    }
                }
            }
            return cursor;
        }

        public class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            internal Android.Net.Uri Uri { get; }

            internal Java.IO.File Destination { get; private set; }

            /// <summary>
            /// This setter, SetTitle, SetDescription and SetNotificationVisibility ignore their
            /// arguments. On Android they restrict the networks the download may use and set its
            /// notification; here every download runs at once with no notification.
            /// </summary>
            public Request SetAllowedNetworkTypes(DownloadNetwork flags)
            {
                return this;
            }

            public Request SetTitle(string title)
            {
                return this;
            }

            public Request SetDescription(string description)
            {
                return this;
            }

            public Request SetNotificationVisibility(DownloadVisibility visibility)
            {
                return this;
            }

            public Request SetDestinationInExternalFilesDir(Context context, string dirType, string subPath)
            {
                Destination = new Java.IO.File(context.GetExternalFilesDir(dirType), subPath);
                return this;
            }
        }

        public class Query : Java.Lang.Object
        {
            internal long[] Ids { get; private set; } = new long[0];

            public Query SetFilterById(params long[] ids)
            {
                Ids = ids;
                return this;
            }
        }
    }
}
