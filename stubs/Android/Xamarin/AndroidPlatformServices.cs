// Stand-in for the platform services that Forms.Init of Xamarin.Forms.Platform.Android gives to
// Xamarin.Forms: the main thread is the stand-in's Looper (BeginInvokeOnMainThread, StartTimer and
// the animation ticker run there), the screen is a 360 x 640 phone at density 3 in portrait, and
// Application.Properties and the app's isolated storage are files in the app's files folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        /// <summary>
        /// Always Light, unlike Xamarin.Forms on Android, which follows the phone's dark-mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            new Handler(Looper.MainLooper).Post(action);
        }

        /// <summary>
        /// Runs the callback on the main thread after each interval until it answers false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var handler = new Handler(Looper.MainLooper);
            long delay = (long)interval.TotalMilliseconds;
            Action tick = null;
            tick = () =>
            {
                if (callback())
                {
                    handler.PostDelayed(tick, delay);
                }
            };
            handler.PostDelayed(tick, delay);
        }

        public Ticker CreateTicker()
        {
            return new MainThreadTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// The text sizes of an Android phone, in units of the scaled screen.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                default:
                    return 14;
            }
        }

        /// <summary>
        /// Android has no named platform colours for Xamarin.Forms.
        /// </summary>
        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await Java.Net.HttpURLConnection.Client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new AndroidIsolatedStorageFile();
        }

        /// <summary>
        /// Another app (a browser, the dialer) opens the address.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            global::Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView).SetData(global::Android.Net.Uri.Parse(uri.ToString())).AddFlags(ActivityFlags.NewTask));
        }

        public void QuitApplication()
        {
            ActivityThread.CurrentActivity?.Finish();
        }

        /// <summary>
        /// Nothing is drawn on the stand-in phone, so native views take no room.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Xamarin.Forms on Android instead measures the native view through its renderer.
            return new SizeRequest(Size.Zero);
        }
    }

    /// <summary>
    /// Signals the animations every 16 ms on the main thread while enabled.
    /// </summary>
    internal sealed class MainThreadTicker : Ticker
    {
        private readonly Handler handler = new Handler(Looper.MainLooper);
        private int generation;

        protected override void EnableTimer()
        {
            int current = ++generation;
            Action tick = null;
            tick = () =>
            {
                if (current == generation)
                {
                    SendSignals();
                    handler.PostDelayed(tick, 16);
                }
            };
            // Ticks come every 16 ms of the handler's clock, not on display frames as with the
            // Android animator that Xamarin.Forms uses.
            handler.PostDelayed(tick, 16);
        }

        protected override void DisableTimer()
        {
            generation++;
        }
    }

    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        /// <summary>
        /// These sizes are fixed, unlike Xamarin.Forms, which reads them from the display and
        /// updates them, with CurrentOrientation, when the phone turns.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// The Device.Styles text styles, sized as on an Android phone.
    /// </summary>
    internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Medium);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Default);
            return resources;
        }

        private static Style LabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }

    /// <summary>
    /// The app's isolated storage: the folder files/.config/.isolated-storage of the data folder.
    /// </summary>
    internal sealed class AndroidIsolatedStorageFile : IIsolatedStorageFile
    {
        internal static string Root => Path.Combine(global::Android.App.Application.Context.FilesDir.AbsolutePath, ".config", ".isolated-storage");

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Path.Combine(Root, path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Path.Combine(Root, path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Path.Combine(Root, path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Path.Combine(Root, path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return OpenFileAsync(path, mode, access, FileShare.Read);
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Root);
            return Task.FromResult<Stream>(new FileStream(Path.Combine(Root, path), mode, access, share));
        }
    }

    /// <summary>
    /// Keeps Application.Properties in the file PropertyStore.forms of the isolated storage, written
    /// with DataContractSerializer (so values of the primitive types round-trip).
    /// </summary>
    internal sealed class AndroidDeserializer : IDeserializer
    {
        private const string PropertyStoreFile = "PropertyStore.forms";
        private static readonly object fileLock = new object();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            string path = Path.Combine(AndroidIsolatedStorageFile.Root, PropertyStoreFile);
            lock (fileLock)
            {
                if (!File.Exists(path))
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
                try
                {
                    using (XmlReader reader = XmlReader.Create(path))
                    {
                        var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                        return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(reader));
                    }
                }
                catch (SerializationException)
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(AndroidIsolatedStorageFile.Root);
            string path = Path.Combine(AndroidIsolatedStorageFile.Root, PropertyStoreFile);
            lock (fileLock)
            {
                using (XmlWriter writer = XmlWriter.Create(path + ".tmp", new XmlWriterSettings { Indent = true }))
                {
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(writer, new Dictionary<string, object>(properties));
                }
                File.Move(path + ".tmp", path, true);
            }
            return Task.CompletedTask;
        }
    }
}
