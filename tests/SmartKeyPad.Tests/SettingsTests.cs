/*
 * Drives the settings page and the pages behind its rows through their view models. Each test
 * checks both what the page shows and what a restarted app would load, which it reads back through
 * the IDeserializer service. OpenSettings, Edit, SetUpdateMode and Close each wait for the
 * expected page before acting, so they can be chained, and Edit and SetUpdateMode leave the
 * settings page shown. The package-update tests point the server row at a local HTTP listener on a
 * free loopback port. That listener serves files a Python script writes into a folder named after
 * the package that is to appear newer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SmartKeyPad.Droid.UpdatePackage.UpdatePackageWorker;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.UpdatePackageModels;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// Jobs: settings, package updates from the server (by hand and in the background), about,
    /// service call and mail.
    /// </summary>
    [Collection("app")]
    public class SettingsTests
    {
        /// <summary>
        /// The shared fixture from the "app" collection. Tests in the collection run one at a time
        /// against the same app.
        /// </summary>
        private readonly AppFixture app;

        public SettingsTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void SettingsAreShownKeptForARestartRefusedWhenEmptyAndReset()
        {
            SettingViewModel settings = OpenSettings();
            // Remembers the row-0 checkbox so the tap below can be checked as a toggle, whatever
            // state earlier tests left.
            bool infoPageShown = app.OnMain(() => settings.Setting[0].ResetCheckBox);
            app.OnMain(() => settings.ItemClicked.Execute("0"));
            app.OnMain(() => settings.ItemClicked.Execute("1"));
            app.WaitUntil(() => app.CurrentPage() is SettingParameterDisplayPage);
            // The row index passed to Choose is the enum's integer value, so the enum order must
            // match the list order.
            Choose((int)ParameterDisplay.DisplayCode);
            app.OnMain(() => ((SettingParameterDisplayViewModel)app.CurrentPage().BindingContext).CommandAcceptButtonClicked.Execute(null));
            string[] entered = { "+49 511 1234", "service@example.org", "Jane Doe", "+49 511 5678", "http://127.0.0.1:8000" };
            // Rows 2 to 6 take the five entries in order: row 2 gets entered[0] and row 6, the
            // server address, gets entered[4].
            for (int row = 2; row <= 6; row++)
            {
                Edit(settings, row, entered[row - 2]);
            }
            SetUpdateMode(settings, UpdateOfPackage.Manually);

            // An empty entry is refused: the edit page stays open, and Back leaves without saving,
            // so row 2 keeps its earlier text.
            SettingsEditDetailsViewModel refused = Edit(settings, 2, "");
            Assert.IsType<SettingsEditDetails>(app.OnMain(() => app.CurrentPage()));
            app.OnMain(() => refused.BackCommand.Execute(null));

            string[] expected = new[] { LocalisedString.TXT_DISPLAY_CODE }.Concat(entered).Append(LocalisedString.TXT_MANUALLY).ToArray();
            // Rows 1 to 7 are compared, with row 0, the checkbox row, skipped.
            Assert.Equal(expected, app.OnMain(() => settings.Setting.Skip(1).Take(7).Select(row => row.LabelInfoText).ToArray()));
            Assert.Equal(!infoPageShown, app.OnMain(() => settings.Setting[0].ResetCheckBox));
            // Polled because the saved set can lag behind the page; the update mode was the last
            // change made.
            app.WaitUntil(() => Equals(Saved("UPDATE_OF_PACKAGES"), (int)UpdateOfPackage.Manually));
            // The stored flag equals the checkbox value from before the tap, the opposite of what
            // the box shows now. For example, true before the tap shows false but stores true.
            Assert.Equal(new object[] { infoPageShown, (int)ParameterDisplay.DisplayCode }, new[] { Saved("DONT_SHOW_INFO_PAGE"), Saved("PARAMETER_DISPLAY") });
            Assert.Equal(entered, new[] { "SERVICE_PHONE_NUM", "SERVICE_MAIL_ADD", "SERVICE_MAIL_SENDER_NAME", "SERVICE_MAIL_CALLBACK_NUMBER", "PACKAGE_SERVER_ADD" }.Select(Saved));

            app.OnMain(() => settings.ResetCommand.Execute(null));
            // Reset restores the default server address in the row at once.
            Assert.Equal("https://update.vendor.example", app.OnMain(() => settings.Setting[6].LabelInfoText));
            Assert.False(app.OnMain(() => settings.IsResetVisible));
            // The preference service sees the default too, not only the page.
            Assert.Equal("https://update.vendor.example", DependencyService.Get<BusinessLayer.ServiceLayer.IHandlePreference>().PackageServerAddress);
            // After the reset, the persisted address is the default and the sender name is no
            // longer stored.
            app.WaitUntil(() => Equals(Saved("PACKAGE_SERVER_ADD"), "https://update.vendor.example") && Saved("SERVICE_MAIL_SENDER_NAME") == null);
            Close(settings);
        }

        [Fact]
        public void UpdateNowIsRefusedWhenLockedInstallsTheNewerPackageThenIsUpToDateAndNeedsTheServer()
        {
            using (var server = new PackageServer(app, "i500demo"))
            {
                SettingViewModel settings = OpenSettings();
                // Row 6 holds the server address; the listener's Address replaces it.
                Edit(settings, 6, server.Address);
                app.WaitUntil(() => app.CurrentPage() is SettingPage);
                // Row 7 opens the package update page.
                app.OnMain(() => settings.ItemClicked.Execute("7"));
                app.WaitUntil(() => app.CurrentPage() is UpdateOfPackagesPage);
                var update = app.OnMain(() => (UpdateOfPackagesViewModel)app.CurrentPage().BindingContext);

                // The lock file in the served folder makes the update be refused with the locked
                // message.
                server.Locked = true;
                UpdateNow(update, LocalisedString.ERROR_TXT_PACKAGE_UPDATE_LOCKED);
                server.Locked = false;
                UpdateNow(update, LocalisedString.TXT_PACKAGES_UPDATED);
                // After the install, the offline drive list offers i500demo.ldp at document
                // version 1.1.
                app.WaitUntil(() => DocumentVersion(DriveService.DriveServiceInstance.OfflineDrivesDetails, "i500demo.ldp") == "1.1");
                UpdateNow(update, LocalisedString.TXT_PACKAGES_UP_TO_DATE);
                // Stopping the listener makes the next attempt report no connection. The using
                // block's Dispose then finds it stopped and does nothing.
                server.Dispose();
                UpdateNow(update, LocalisedString.ERROR_TXT_INTERNET_UNAVAILABLE_PAKAGE_UPDATE);

                app.OnMain(() => update.BackCommand.Execute(null));
                Close(settings);
            }

            // A whole-number version counts by its major: 2 is newer than an installed 1.1, and an
            // installed 2 is newer than 1.1.
            Func<float, PackageInfoClass> package = version => new PackageInfoClass { Identification = new PackageDictionaryIdentification { Id = "i500demo", Version = version } };
            Assert.False(new PackageDictionary { PackageInfo = new List<PackageInfoClass> { package(1.1f) } }.IsInPackageInfoList(package(2f)));
            Assert.True(new PackageDictionary { PackageInfo = new List<PackageInfoClass> { package(2f) } }.IsInPackageInfoList(package(1.1f)));
        }

        [Fact]
        public void PeriodicUpdateInstallsTheNewerPackageFromTheServerSet()
        {
            using (var server = new PackageServer(app, "i900demo"))
            {
                SettingViewModel settings = OpenSettings();
                Edit(settings, 6, server.Address);
                // Automatic mode, together with the server address, is what the worker below acts
                // on.
                SetUpdateMode(settings, UpdateOfPackage.AutomaticallyAnyConnection);
                Close(settings);

                // What the WorkManager runs at each period of the work MainActivity scheduled.
                Task.Run(() => new UpdatePackageWorker(Android.App.Application.Context, new AndroidX.Work.WorkerParameters()).DoWork());
                // Answering the update dialog also waits for it, so the worker has installed the
                // package before the version check.
                app.Answer(LocalisedString.TXT_PACKAGES_UPDATED, 0);
                // The offline list is built on the main thread and must offer i900demo.ldp at 1.1.
                Assert.Equal("1.1", DocumentVersion(app.OnMain(() => OfflineDriveDetails.GetOfflineDriveList()), "i900demo.ldp"));
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndAfterSevenTapsTheInstalledPackages()
        {
            SettingViewModel settings = OpenSettings();
            // Row 8 opens the About page.
            app.OnMain(() => settings.ItemClicked.Execute("8"));
            app.WaitUntil(() => app.CurrentPage() is AboutUsPage);
            var about = app.OnMain(() => (AboutViewModel)app.CurrentPage().BindingContext);

            Assert.Equal("V 1.0", about.VersionText);
            // Six taps are not enough to show the package list; the seventh tap below shows it.
            app.OnMain(() => Enumerable.Range(0, 6).ToList().ForEach(tap => about.TapCommand.Execute(null)));
            Assert.False(about.PackageListVisibility);
            app.OnMain(() => about.TapCommand.Execute(null));
            Assert.True(about.PackageListVisibility);
            // The pattern requires each error-hint and description entry in order, and ends with a
            // trailing newline.
            Assert.Matches(@"ERRORHINTS \n001 - i500demo\.en 1\n002 - i900demo\.en 1\n\nDEVICE DESCRIPTIONS\n001 - i500demo\n002 - i500m\n003 - i900demo\n$", about.ErrorHintsAndPackagesText);

            app.OnMain(() => about.BackCommand.Execute(null));
            Close(settings);
        }

        [Fact]
        public void ServiceCallAndMailFromTheMenuHeaderReachThePhone()
        {
            SettingViewModel settings = OpenSettings();
            // The dialled number is entered with a # in it, and the expected URI below holds only
            // the part before the #.
            Edit(settings, 2, "+49 511 #99");
            Edit(settings, 3, "help@example.org");
            Edit(settings, 4, "Jane Doe");
            Close(settings);

            var menu = app.OnMain(() => (BurgerMenuViewModel)App.BurgerMenuMasterPage.Master.BindingContext);
            app.OnMain(() => menu.BurgerMenuImageTapCommand.Execute("imgPhone"));
            app.OnMain(() => menu.BurgerMenuImageTapCommand.Execute("imgMail"));

            // The launched tel: URI has its spaces percent-encoded as %20.
            Assert.Equal("tel:+49%20511%20", Xamarin.Essentials.Launcher.OpenedUris.Last());
            // The newest file by write time is taken, because mails written by earlier tests stay
            // in the outbox.
            string mail = File.ReadAllText(new DirectoryInfo(Path.Combine(app.DataFolder, "outbox")).GetFiles("*.txt").OrderBy(file => file.LastWriteTimeUtc).Last().FullName);
            // The message starts with the address entered in row 3 and is sent as HTML.
            Assert.StartsWith("To: help@example.org\n", mail);
            Assert.Contains("\nContent-Type: text/html\n", mail);
            Assert.Contains("Jane Doe", mail);
        }

        private SettingViewModel OpenSettings()
        {
            // Pages a failed test left open.
            app.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.ToList().ForEach(page => Application.Current.MainPage.Navigation.PopModalAsync(false)));
            // The settings icon is reached from the connect page's menu header.
            app.ShowConnectPage();
            app.OnMain(() => ((BurgerMenuViewModel)App.BurgerMenuMasterPage.Master.BindingContext).BurgerMenuImageTapCommand.Execute("imgSetting"));
            app.WaitUntil(() => app.CurrentPage() is SettingPage);
            return app.OnMain(() => (SettingViewModel)app.CurrentPage().BindingContext);
        }

        /// <summary>
        /// Waits for the settings page first, because an edit or choice page may still be closing.
        /// </summary>
        private void Close(SettingViewModel settings)
        {
            app.WaitUntil(() => app.CurrentPage() is SettingPage);
            app.OnMain(() => settings.BackCommand.Execute(null));
            // Back from settings returns to drive discovery, which the next OpenSettings starts
            // from.
            app.WaitUntil(() => app.CurrentPage() is DriveDiscoveryPage);
        }

        /// <summary>
        /// Opens the row's edit page, types the text and accepts it.
        /// </summary>
        private SettingsEditDetailsViewModel Edit(SettingViewModel settings, int row, string text)
        {
            app.WaitUntil(() => app.CurrentPage() is SettingPage);
            // ItemClicked takes the row index as a string.
            app.OnMain(() => settings.ItemClicked.Execute(row.ToString()));
            app.WaitUntil(() => app.CurrentPage() is SettingsEditDetails);
            return app.OnMain(() =>
            {
                var edit = (SettingsEditDetailsViewModel)app.CurrentPage().BindingContext;
                // The edit tap comes before the text is set, as a user would do it, and the accept
                // follows in the same main-thread call.
                edit.EditImageTapCommand.Execute(null);
                edit.LabelText = text;
                edit.CommandAcceptButtonClicked.Execute(null);
                // The view model is returned so a caller can go on using the page when the accept
                // was refused.
                return edit;
            });
        }

        private void SetUpdateMode(SettingViewModel settings, UpdateOfPackage mode)
        {
            app.WaitUntil(() => app.CurrentPage() is SettingPage);
            // Row 7 is the update-mode page. Accepting it returns to settings, which the last wait
            // checks.
            app.OnMain(() => settings.ItemClicked.Execute("7"));
            app.WaitUntil(() => app.CurrentPage() is UpdateOfPackagesPage);
            Choose((int)mode);
            app.OnMain(() => ((UpdateOfPackagesViewModel)app.CurrentPage().BindingContext).CommandAcceptButtonClicked.Execute(null));
            app.WaitUntil(() => app.CurrentPage() is SettingPage);
        }

        /// <summary>
        /// Checks the radio button of a row of the list on the page shown.
        /// </summary>
        private void Choose(int row)
        {
            app.OnMain(() =>
            {
                // Takes the first ListView in the page content. TemplatedItems builds the cell for
                // the row, and the cast fails if the template is not a ViewCell.
                ListView list = ((ContentPage)app.CurrentPage()).Content.Descendants().OfType<ListView>().First();
                var cell = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[row];
                cell.View.Descendants().OfType<Xamarin.Forms.RadioButton>().First().IsChecked = true;
            });
        }

        private void UpdateNow(UpdateOfPackagesViewModel update, string message)
        {
            app.OnMain(() => update.CommandUpdateNowButtonClicked.Execute(null));
            // Answers the dialog carrying the expected message with button 0, so a different
            // outcome fails on its message.
            app.Answer(message, 0);
        }

        /// <summary>
        /// A setting as a restarted app loads it, or null.
        /// </summary>
        private static object Saved(string key)
        {
            // Blocks on the task's Result. The value comes back null when nothing is stored or the
            // key is absent.
            IDictionary<string, object> saved = DependencyService.Get<IDeserializer>().DeserializePropertiesAsync().Result;
            return saved != null && saved.TryGetValue(key, out object value) ? value : null;
        }

        private static string DocumentVersion(List<OfflineDriveDetails> offered, string package)
        {
            // Null when the list is null or offers no drive with that package name.
            return offered?.FirstOrDefault(drive => drive.PackageName == package)?.DescriptionInformation.DocumentVersion;
        }

        /// <summary>
        /// The package server stand-in's files (stubs/PackageServer/make_updates.py) served from a
        /// folder of their own on a free loopback port.
        /// </summary>
        private sealed class PackageServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly string folder;

            public PackageServer(AppFixture app, string newerPackage)
            {
                // A separate folder per package name keeps the files from one server out of
                // another test's server.
                folder = Path.Combine(app.DataFolder, "server-" + newerPackage);
                // Waits for the script to finish so the files exist before the first request.
                Process.Start("python3", new[] { Path.Combine(AppFixture.RepositoryFolder, "stubs", "PackageServer", "make_updates.py"), folder, newerPackage }).WaitForExit();
                // Port 0 lets the system choose a free port. The TcpListener is stopped again so
                // HttpListener can bind that port.
                var port = new TcpListener(IPAddress.Loopback, 0);
                port.Start();
                Address = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
                port.Stop();
                // HttpListener prefixes must end with a slash.
                listener.Prefixes.Add(Address + "/");
                listener.Start();
                // Serve runs on the thread pool until the listener stops.
                Task.Run(Serve);
            }

            public string Address { get; }

            public bool Locked
            {
                set
                {
                    // Setting true creates an empty lock file and setting false deletes it;
                    // File.Delete does nothing when the file is already gone.
                    string lockFile = Path.Combine(folder, "updates", "LanrovelEngineering", "admin.lock");
                    if (value)
                    {
                        File.WriteAllText(lockFile, "");
                    }
                    else
                    {
                        File.Delete(lockFile);
                    }
                }
            }

            private async Task Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // GetContextAsync throws once the listener is stopped. Only that case ends
                        // the loop; other failures while still listening are not caught here.
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                        return;
                    }
                    // The URL path is mapped into the served folder.
                    string path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                    if (File.Exists(path))
                    {
                        // A file is sent with its length set.
                        byte[] content = File.ReadAllBytes(path);
                        context.Response.ContentLength64 = content.Length;
                        context.Response.OutputStream.Write(content);
                    }
                    else if (!Directory.Exists(path))
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                // Stops only while listening, so the explicit Dispose and the using block's
                // Dispose can both run.
                if (listener.IsListening)
                {
                    listener.Stop();
                }
            }
        }
    }
}
