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
using SmartKeyPad.PresentationLayer.View;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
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
            WaitUntil(() => App.BurgerMenuMasterPage != null && !(CurrentPage() is GetStartedPage));
        }

        /// <summary>
        /// Brings the app to the connect page showing its search options, as a user does: past the
        /// Get started page, the menu's Connect entry, and the page's refresh (or back, from the
        /// file list) when it lists drives or files; the refresh drops the connected drive. A
        /// simulated drive stays until the next search.
        /// </summary>
        public DriveDiscoveryViewModel ShowConnectPage()
        {
            if (OnMain(() => CurrentPage() is GetStartedPage))
            {
                PassGetStarted();
            }
            OnMain(() =>
            {
                if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    Application.Current.MainPage.Navigation.PopModalAsync();
                }
                var menu = (BurgerMenuViewModel)App.BurgerMenuMasterPage.Master.BindingContext;
                menu.SelectedBurgerMenu = menu.BurgerMenuList[0];
            });
            // A new page picks its state when it appears, after it is shown.
            WaitUntil(() => CurrentPage() is DriveDiscoveryPage shown && ((DriveDiscoveryViewModel)shown.BindingContext).ContainedView.Content != null);
            var page = OnMain(() => (DriveDiscoveryViewModel)CurrentPage().BindingContext);
            OnMain(() =>
            {
                if (!(page.ContainedView.Content is WifiConnectionView))
                {
                    (page.IsRefreshVisible ? page.RefreshCommand : page.BackCommand)?.Execute(null);
                }
            });
            WaitUntil(() => page.ContainedView.Content is WifiConnectionView && page.IsButtonConnectEnabled);
            return page;
        }

        /// <summary>
        /// Searches for the drive at the address with the connect page's "IP address" option: the
        /// address typed on its IPv4 page, then Next. Returns the page once it lists what it found.
        /// </summary>
        public DriveDiscoveryViewModel SearchAt(string address)
        {
            DriveDiscoveryViewModel page = ShowConnectPage();
            OnMain(() => ((WifiConnectionViewModel)page.ContainedView.Content.BindingContext).IPaddressEditCommand.Execute(null));
            WaitUntil(() => CurrentPage() is ParameterSetIPv4Page);
            OnMain(() =>
            {
                Page ipPage = CurrentPage();
                string[] octets = address.Split('.');
                for (int i = 0; i < 4; i++)
                {
                    ipPage.FindByName<Entry>("valueTextBox" + (i + 1)).Text = octets[i];
                }
                ((IButtonController)ipPage.FindByName<Button>("buttonAccept")).SendClicked();
            });
            WaitUntil(() => CurrentPage() is DriveDiscoveryPage);
            OnMain(() => page.CommandConnectButtonClicked.Execute(null));
            WaitUntil(() => page.ContainedView.Content is DriveListView || page.ConnectionPageHeader == LocalisedString.TXT_NO_DEVICES_FOUND);
            return page;
        }

        /// <summary>
        /// Connects the app to the drive stand-in at the address as a user does: SearchAt, then
        /// Connect on the drive found. Returns when the Diagnosis page shows.
        /// </summary>
        public void ConnectTo(string address)
        {
            DriveDiscoveryViewModel page = SearchAt(address);
            OnMain(() => page.CommandConnectButtonClicked.Execute(null));
            WaitUntil(() => CurrentPage() is DiagnosisPage && Service.DriveService.DriveServiceInstance.ConnectedDrive?.IpAddress == address, 30);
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
                    string file = Path.Combine(RepositoryFolder, "SmartKeyPad.Droid", "Assets", "Descriptions", description, description + ".lxd");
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
        /// The value the drive stand-in holds at index:sub, its actual values moved on to now.
        /// </summary>
        public static long Read(Drive drive, int index, int subIndex)
        {
            lock (drive)
            {
                drive.Update();
                return BitConverter.ToInt64(drive.Read(index, subIndex).Concat(new byte[8]).ToArray(), 0);
            }
        }

        public static void Write(Drive drive, int index, int subIndex, long value)
        {
            lock (drive)
            {
                drive.Write(index, subIndex, BitConverter.GetBytes(value));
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
