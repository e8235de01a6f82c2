using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.OS;
using DriveSimulator;
using SmartKeyPad.Droid;
using SmartKeyPad.UI;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// The app, started once per test run as the phone starts it: MainActivity launched on the
    /// Android stand-in with a fresh data folder, discovery broadcasting on 127.255.255.255.
    /// </summary>
    public class AppFixture
    {
        private static readonly Dictionary<string, (Drive Drive, Action Stop)> drives = new Dictionary<string, (Drive, Action)>();

        public AppFixture()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "skp-tests-" + Guid.NewGuid().ToString("N"));
            System.Environment.SetEnvironmentVariable("SMARTKEYPAD_DATA", DataFolder);
            var context = Android.App.Application.Context;
            context.StartActivity(new Android.Content.Intent(context, typeof(MainActivity)));
            WaitUntil(() => Application.Current?.MainPage != null);
            StartPageType = OnMain(() => CurrentPage().GetType());
            OnMain(() => Common.AppPreferencesData.DiscoveryBroadcastAddress = "127.255.255.255");
        }

        public string DataFolder { get; }

        /// <summary>
        /// The checkout this test run was built from.
        /// </summary>
        public static string RepositoryFolder
        {
            get
            {
                string folder = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "SmartKeyPad.sln")))
                {
                    folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
                }
                return folder;
            }
        }

        /// <summary>
        /// The page the app showed first.
        /// </summary>
        public Type StartPageType { get; }

        /// <summary>
        /// Runs work on the app's main thread and returns its result.
        /// </summary>
        public T OnMain<T>(Func<T> work)
        {
            var done = new TaskCompletionSource<T>();
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    done.SetResult(work());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void OnMain(Action work)
        {
            OnMain(() =>
            {
                work();
                return true;
            });
        }

        /// <summary>
        /// Waits until the condition, checked on the main thread, holds.
        /// </summary>
        public void WaitUntil(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!OnMainOrStart(condition))
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("condition not met in " + seconds + " s");
                }
                Thread.Sleep(100);
            }
        }

        private bool OnMainOrStart(Func<bool> condition)
        {
            try
            {
                return OnMain(condition);
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        /// <summary>
        /// The page the user looks at: the top modal page, or the detail of the burger menu, or the
        /// main page.
        /// </summary>
        public Page CurrentPage()
        {
            Page page = Application.Current.MainPage;
            if (page.Navigation.ModalStack.Count > 0)
            {
                page = page.Navigation.ModalStack.Last();
            }
            if (page is NavigationPage navigation)
            {
                page = navigation.CurrentPage;
            }
            if (page is MasterDetailPage master)
            {
                page = master.Detail;
            }
            if (page is NavigationPage detail)
            {
                page = detail.CurrentPage;
            }
            return page;
        }

        /// <summary>
        /// Passes the Get started page with its Start button, as a user does on a first run.
        /// </summary>
        public void PassGetStarted()
        {
            OnMain(() =>
            {
                if (CurrentPage() is GetStartedPage page)
                {
                    ((ViewModel.GetStartedViewModel)page.BindingContext).CommandButtonInfoPageStartClicked.Execute(null);
                }
            });
            WaitUntil(() => App.BurgerMenuMasterPage != null && CurrentPage() is DriveDiscoveryPage);
        }

        /// <summary>
        /// Answers the open dialog whose message contains the text with its button.
        /// </summary>
        public void Answer(string messagePart, int button, int seconds = 20)
        {
            ShownDialog dialog = null;
            WaitUntil(() => (dialog = UserDialogs.Shown.FirstOrDefault(d => d.Message != null && d.Message.Contains(messagePart))) != null, seconds);
            dialog.Answer(button);
        }

        /// <summary>
        /// A drive stand-in on its own loopback address, seeded from a shipped description.
        /// </summary>
        public Drive StartDrive(string address, string description, bool isI900 = false, string name = null, string productCode = null)
        {
            lock (drives)
            {
                if (!drives.TryGetValue(address, out var running))
                {
                    string file = Path.Combine(RepositoryFolder, "002_SmartKeyPadDroid", "Assets", "Descriptions", description, description + ".lxd");
                    IPAddress ip = IPAddress.Parse(address);
                    Drive drive = new Drive(isI900, file, ip, name, productCode);
                    var responder = new DiscoveryResponder(drive, ip);
                    var server = new GciServer(drive, ip);
                    // Started outside the test's context, which would otherwise wait for their loops.
                    SynchronizationContext context = SynchronizationContext.Current;
                    SynchronizationContext.SetSynchronizationContext(null);
                    responder.Start();
                    server.Start();
                    SynchronizationContext.SetSynchronizationContext(context);
                    running = (drive, () =>
                    {
                        responder.Stop();
                        server.Stop();
                    });
                    drives.Add(address, running);
                }
                return running.Drive;
            }
        }

        /// <summary>
        /// Takes the drive stand-in at the address off the network (a later StartDrive starts a fresh one).
        /// </summary>
        public void StopDrive(string address)
        {
            lock (drives)
            {
                if (drives.Remove(address, out var running))
                {
                    running.Stop();
                }
            }
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
