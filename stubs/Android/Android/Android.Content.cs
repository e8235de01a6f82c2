// Stand-in for the android.content types of Mono.Android that the app calls. A Context answers with
// the app's folders under the data folder (AppFolders), starts activities through ActivityThread,
// delivers broadcasts on the main thread to the receivers registered for their action, and finds
// every permission granted, as on a phone where the user allowed them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Net.Wifi;
using Android.OS;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";
        public const string DownloadService = "download";

        private static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();

        public Java.IO.File FilesDir
        {
            get
            {
                return AppFolders.Folder(AppFolders.Files);
            }
        }

        public Java.IO.File CacheDir
        {
            get
            {
                return AppFolders.Folder(AppFolders.Cache);
            }
        }

        public AssetManager Assets
        {
            get
            {
                return new AssetManager(AppFolders.Assets);
            }
        }

        public Resources Resources
        {
            get
            {
                return new Resources();
            }
        }

        public ContentResolver ContentResolver
        {
            get
            {
                return new ContentResolver();
            }
        }

        public PackageManager PackageManager
        {
            get
            {
                return new PackageManager();
            }
        }

        public string PackageName
        {
            get
            {
                return AppFolders.Package;
            }
        }

        /// <summary>
        /// The folder, made if missing; a type is appended to the app's folder as a child path.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            return AppFolders.Folder(new Java.IO.File(new Java.IO.File(AppFolders.ExternalFiles), type ?? string.Empty).AbsolutePath);
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case WifiService:
                    return new WifiManager();
                case ConnectivityService:
                    return new Android.Net.ConnectivityManager();
                case DownloadService:
                    return DownloadManager.Instance;
                default:
                    return null;
            }
        }

        public Permission CheckSelfPermission(string permission)
        {
            return Permission.Granted;
        }

        public void StartActivity(Intent intent)
        {
            ActivityThread.StartActivity(intent);
        }

        /// <summary>
        /// Always answers null. On Android this returns the current sticky broadcast matching the
        /// filter, which callers read at once, for example for battery or network state.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
            {
                receivers.Add((this, receiver, filter));
            }
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(registered => registered.Receiver == receiver) == 0)
                {
                    throw new ArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        /// <summary>
        /// Each receiver registered for the action gets the intent on the main thread.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> matching;
            lock (receivers)
            {
                matching = receivers.Where(registered => registered.Filter.Matches(intent)).ToList();
            }
            foreach (var registered in matching)
            {
                Looper.MainLooper.Enqueue(() => registered.Receiver.OnReceive(registered.Context, intent), 0);
            }
        }
    }

    /// <summary>
    /// The application's own context (Android.App.Application.Context).
    /// </summary>
    internal sealed class ApplicationContext : Context
    {
        internal static readonly ApplicationContext Instance = new ApplicationContext();
    }

    /// <summary>
    /// Where the app's data lives on this machine: $SMARTKEYPAD_DATA (default
    /// ~/.local/share/SmartKeyPad) holds files/, cache/ and external/ (the phone's shared storage,
    /// with the app's own folder at external/Android/data/PACKAGE/files); the assets are the
    /// Assets folder beside the program, and the package name and version come from the
    /// AndroidManifest.xml beside it.
    /// </summary>
    internal static class AppFolders
    {
        private static XElement manifest;

        internal static string Root
        {
            get
            {
                string data = System.Environment.GetEnvironmentVariable("SMARTKEYPAD_DATA");
                return Path.GetFullPath(string.IsNullOrEmpty(data)
                    ? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SmartKeyPad")
                    : data);
            }
        }

        internal static string Files => Path.Combine(Root, "files");

        internal static string Cache => Path.Combine(Root, "cache");

        internal static string External => Path.Combine(Root, "external");

        internal static string ExternalFiles => Path.Combine(External, "Android", "data", Package, "files");

        internal static string Assets => Path.Combine(AppContext.BaseDirectory, "Assets");

        internal static string Package => Manifest("package") ?? "app";

        internal static string VersionName => Manifest("{http://schemas.android.com/apk/res/android}versionName") ?? "1.0";

        internal static long VersionCode => long.Parse(Manifest("{http://schemas.android.com/apk/res/android}versionCode") ?? "1");

        internal static Java.IO.File Folder(string path)
        {
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        private static string Manifest(string attribute)
        {
            if (manifest == null)
            {
                string path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                manifest = File.Exists(path) ? XElement.Load(path) : new XElement("manifest");
            }
            return manifest.Attribute(attribute)?.Value;
        }
    }

    /// <summary>
    /// Opens content by its address: the path of a content:// or file:// address names the file.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            return File.OpenRead(uri.Path);
        }

        /// <summary>
        /// The projection, selection, arguments and sort order are ignored. The cursor always has
        /// _display_name and _size, with one row when the file exists and none otherwise, whereas
        /// Android passes them all to the content provider.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var cursor = new MatrixCursor("_display_name", "_size");
            if (File.Exists(uri.Path))
            {
                cursor.AddRow(Path.GetFileName(uri.Path), new FileInfo(uri.Path).Length);
            }
            return cursor;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        /// <summary>
        /// The activity class the intent names, if any.
        /// </summary>
        public Type Component { get; }

        internal ActivityFlags Flags { get; private set; }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value as string : null;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly string action;

        public IntentFilter(string action)
        {
            this.action = action;
        }

        /// <summary>
        /// The only test is equality of the action. An Android IntentFilter can hold several
        /// actions and also checks categories and data, so an intent that Android would reject for
        /// those reasons still reaches the receiver here.
        /// </summary>
        internal bool Matches(Intent intent)
        {
            return intent.Action == action;
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
