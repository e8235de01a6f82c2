using System;
using System.Linq;
using Acr.UserDialogs;
using DriveSimulator;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.PresentationLayer.View;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// Jobs: find drives, connect, and stay connected (drive stand-ins on 127.0.0.2 - 127.0.0.7).
    /// </summary>
    [Collection("app")]
    public class ConnectTests
    {
        private readonly AppFixture app;

        public ConnectTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// App.BurgerMenuMasterPage stays null until the Get started page is passed, so use this
        /// only after ShowConnectPage, SearchAt or ConnectTo.
        /// </summary>
        private static BurgerMenuViewModel BurgerMenu => (BurgerMenuViewModel)App.BurgerMenuMasterPage.Master.BindingContext;

        private string[] Menu()
        {
            // The titles are copied into an array on the main thread, so the comparison sees a
            // fixed snapshot of the menu.
            return app.OnMain(() => BurgerMenu.BurgerMenuList.Select(item => item.Title).ToArray());
        }

        /// <summary>
        /// Picks a search option, such as "Automatic" or "Simulation", and presses Connect in one
        /// main-thread step. It returns without waiting, so callers wait for the outcome
        /// themselves.
        /// </summary>
        private DriveDiscoveryViewModel Search(string option)
        {
            DriveDiscoveryViewModel page = app.ShowConnectPage();
            app.OnMain(() =>
            {
                ((WifiConnectionViewModel)page.ContainedView.Content.BindingContext).SelectCommand.Execute(option);
                page.CommandConnectButtonClicked.Execute(null);
            });
            return page;
        }

        /// <summary>
        /// The cast holds only while the page shows its DriveListView.
        /// </summary>
        private static DriveListViewModel List(DriveDiscoveryViewModel page)
        {
            return (DriveListViewModel)page.ContainedView.Content.BindingContext;
        }

        /// <summary>
        /// Returns only the first byte of the stored value, which is enough for the 0 and 1 values
        /// checked here. Unlike AppFixture.Read it does not call Update. It locks the drive, as the
        /// fixture's Read and Write do.
        /// </summary>
        private static byte Value(Drive drive, int index, int subIndex)
        {
            lock (drive)
            {
                return drive.Read(index, subIndex)[0];
            }
        }

        [Fact]
        public void AutomaticSearchListsTheDrivesWithNameTypeAndAddressButNoUnknownDevice()
        {
            app.StartDrive("127.0.0.2", "i500demo");
            app.StartDrive("127.0.0.3", "i900demo", true);
            app.StartDrive("127.0.0.4", "i900demo", true, "Stranger", "951#000101#Neutral");

            DriveDiscoveryViewModel page = Search("Automatic");
            // Automatic search waits for broadcast answers, so this wait gets 40 s.
            app.WaitUntil(() => page.ContainedView.Content is DriveListView, 40);

            // Name, product and address are joined as "Name | ProductName | IpAddress", so one
            // Contains checks all three together.
            string[] listed = app.OnMain(() => List(page).DiscoveredDriveList.Select(d => d.Name + " | " + d.ProductName + " | " + d.IpAddress).ToArray());
            Assert.Contains("My drive | i500 demo inverter | 127.0.0.2", listed);
            Assert.Contains("My servo | i900 demo servo inverter | 127.0.0.3", listed);
            Assert.DoesNotContain(listed, d => d.EndsWith("127.0.0.4"));
            // The service still keeps the unknown device, named TXT_UNKNOWN_DEVICE, although the
            // page's list leaves it out.
            DriveModel unknown = app.OnMain(() => DriveService.DriveServiceInstance.DiscoveredDriveList.Single(d => d.IpAddress == "127.0.0.4"));
            Assert.Equal(LocalisedString.TXT_UNKNOWN_DEVICE, unknown.Name);
            // Setting the unknown device as the selection is expected not to stick.
            app.OnMain(() => List(page).SelectedDrive = unknown);
            Assert.NotEqual("127.0.0.4", app.OnMain(() => List(page).SelectedDrive.IpAddress));
        }

        [Fact]
        public void AutomaticSearchWithNoDriveAnsweringShowsNoDriveFound()
        {
            app.OnMain(() => AppPreferencesData.DiscoveryBroadcastAddress = "127.0.0.255");
            try
            {
                DriveDiscoveryViewModel page = Search("Automatic");
                app.WaitUntil(() => page.ConnectionPageHeader == LocalisedString.TXT_NO_DEVICES_FOUND, 40);
                // Once no drive is found, the page stays on its search options.
                Assert.IsType<WifiConnectionView>(app.OnMain(() => page.ContainedView.Content));
            }
            finally
            {
                app.OnMain(() => AppPreferencesData.DiscoveryBroadcastAddress = "127.255.255.255");
            }
        }

        [Fact]
        public void IPAddressOptionRefusesANonAddressAndFindsTheDriveAtTheAddress()
        {
            app.StartDrive("127.0.0.2", "i500demo");
            DriveDiscoveryViewModel page = app.ShowConnectPage();
            app.OnMain(() => ((WifiConnectionViewModel)page.ContainedView.Content.BindingContext).IPaddressEditCommand.Execute(null));
            app.WaitUntil(() => app.CurrentPage() is ParameterSetIPv4Page);
            string before = app.OnMain(() => AppPreferencesData.ManualIPAddress);

            app.OnMain(() =>
            {
                Page ipPage = app.CurrentPage();
                // 300 lies outside an octet's range of 0 to 255. The other boxes keep their
                // values.
                ipPage.FindByName<Entry>("valueTextBox1").Text = "300";
                ((IButtonController)ipPage.FindByName<Button>("buttonAccept")).SendClicked();
            });

            // Checked at once: the refused address keeps the IPv4 page open and leaves
            // ManualIPAddress as it was.
            Assert.IsType<ParameterSetIPv4Page>(app.OnMain(() => app.CurrentPage()));
            Assert.Equal(before, app.OnMain(() => AppPreferencesData.ManualIPAddress));

            page = app.SearchAt("127.0.0.2");
            Assert.Equal(new[] { "My drive 127.0.0.2" }, app.OnMain(() => List(page).DiscoveredDriveList.Select(d => d.Name + " " + d.IpAddress).ToArray()));
        }

        [Fact]
        public void ConnectingToAListedDriveRebuildsTheMenuForItAndOpensDiagnosis()
        {
            app.StartDrive("127.0.0.2", "i500demo");
            app.StartDrive("127.0.0.3", "i900demo", true);

            DriveDiscoveryViewModel page = app.SearchAt("127.0.0.2");
            // Pressing Connect a second time, once drives are listed, connects to the selected
            // drive, as AppFixture.ConnectTo does.
            app.OnMain(() => page.CommandConnectButtonClicked.Execute(null));
            app.WaitUntil(() => app.CurrentPage() is DiagnosisPage, 30);
            Assert.Equal(new[] { LocalisedString.TXT_TITLE_CONNECT, LocalisedString.TXT_TITLE_DIAGNOSIS, LocalisedString.TXT_TITLE_BASICCOMMISSIONING, LocalisedString.TXT_TITLE_PARAMETER_LIST, LocalisedString.TXT_TITLE_TRANSFER, LocalisedString.TXT_MANUAL_CONTROL }, Menu());

            page = app.SearchAt("127.0.0.3");
            app.OnMain(() => page.CommandConnectButtonClicked.Execute(null));
            app.WaitUntil(() => app.CurrentPage() is DiagnosisPage, 30);
            Assert.Equal(new[] { LocalisedString.TXT_TITLE_CONNECT, LocalisedString.TXT_TITLE_DIAGNOSIS, LocalisedString.TXT_TITLE_PARAMETER_LIST, LocalisedString.TXT_TITLE_TRANSFER }, Menu());
        }

        [Fact]
        public void OpticalTrackingOfAListedDriveWritesItsFlashCommand()
        {
            Drive drive = app.StartDrive("127.0.0.5", "i500demo");
            DriveDiscoveryViewModel page = app.SearchAt("127.0.0.5");

            app.OnMain(() => page.CommandOpticalTracking.Execute(null));

            // Waits until the drive's value at 0x2021:1 reads 1.
            app.WaitUntil(() => Value(drive, 0x2021, 1) == 1);
        }

        [Fact]
        public void SimulationConnectsToTheDemoDriveWithoutADrive()
        {
            Search("Simulation");

            app.WaitUntil(() => app.CurrentPage() is DiagnosisPage && ApplicationUtility.IsSimulationInProgress);
            // The simulated drive carries the name TXT_OFFLINE_DEVICES.
            Assert.Equal(LocalisedString.TXT_OFFLINE_DEVICES, app.OnMain(() => DriveService.DriveServiceInstance.ConnectedDrive.Name));
            Assert.Contains(LocalisedString.TXT_TITLE_BASICCOMMISSIONING, Menu());
        }

        [Fact]
        public void MenuHeaderInhibitsAndEnablesTheController()
        {
            Drive drive = app.StartDrive("127.0.0.2", "i500demo");
            app.ConnectTo("127.0.0.2");

            // The image name is passed as the command parameter. The drive's value at 0x2822:1 is
            // expected to drop to 0, then rise to 1 after the enable image.
            app.OnMain(() => BurgerMenu.BurgerMenuImageTapCommand.Execute("imgInhibitController"));
            app.WaitUntil(() => Value(drive, 0x2822, 1) == 0);
            app.OnMain(() => BurgerMenu.BurgerMenuImageTapCommand.Execute("imgEnableController"));
            app.WaitUntil(() => Value(drive, 0x2822, 1) == 1);
        }

        [Fact]
        public void LosingTheDriveOrItsTechnologyApplicationReturnsToTheConnectPageWithItsMessage()
        {
            app.StartDrive("127.0.0.6", "i500demo");
            Drive i900 = app.StartDrive("127.0.0.7", "i900demo", true);

            ExpectBackOnConnectPage("127.0.0.6", () => app.StopDrive("127.0.0.6"), LocalisedString.TXT_DRIVE_DISCONNECTED);
            ExpectBackOnConnectPage("127.0.0.7", () =>
            {
                lock (i900)
                {
                    i900.Write(0x2013, 1, new byte[] { 2, 0 });
                }
            }, LocalisedString.TXT_TA_CHANGE_WARNING);
        }

        /// <summary>
        /// Connected to the drive and back on the connect page listing it (polled to stay
        /// connected), the loss brings the message and then the connect page with its search options.
        /// </summary>
        private void ExpectBackOnConnectPage(string address, Action loss, string message)
        {
            app.ConnectTo(address);
            // Menu entry 0 is Connect. While connected, the connect page lists drives rather than
            // search options, and this is awaited before the loss.
            app.OnMain(() => BurgerMenu.SelectedBurgerMenu = BurgerMenu.BurgerMenuList[0]);
            app.WaitUntil(() => app.CurrentPage() is DriveDiscoveryPage page && ((DriveDiscoveryViewModel)page.BindingContext).ContainedView.Content is DriveListView);

            loss();

            // The dialog is matched by its title, not by its message.
            app.WaitUntil(() => UserDialogs.Shown.Any(d => d.Title == message));
            app.WaitUntil(() => app.CurrentPage() is DriveDiscoveryPage page && ((DriveDiscoveryViewModel)page.BindingContext).ContainedView.Content is WifiConnectionView, 40);
            // After the loss the menu shrinks to Connect and Transfer.
            Assert.Equal(new[] { LocalisedString.TXT_TITLE_CONNECT, LocalisedString.TXT_TITLE_TRANSFER }, Menu());
        }
    }
}
