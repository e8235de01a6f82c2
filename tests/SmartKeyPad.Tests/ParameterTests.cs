/*
 * Tests the parameter pages against simulated drives: listing groups and favourites, searching,
 * editing several kinds of value, saving, PIN login and reset, checking both the screen and the
 * values the drive stores. The helpers act the way a user would. OpenParameterList clears modal
 * pages and opens the list from the burger menu. Open taps a group, Edit taps a row on the native
 * Android list and returns the page that opens, Type and Click act on its controls, and Back pops
 * it. UI objects are touched only inside app.OnMain, and results are polled with app.WaitUntil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using DriveSimulator;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// Jobs: parameter list, editing, saving, login and reset (drive stand-ins on 127.0.0.10 - 127.0.0.16).
    /// </summary>
    [Collection("app")]
    public class ParameterTests
    {
        /// <summary>
        /// Shared across the collection, so pages and settings left by one test carry into the
        /// next; this is why OpenParameterList pops every modal page first.
        /// </summary>
        private readonly AppFixture app;

        public ParameterTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Read again on each use from the master page's binding context.
        /// </summary>
        private static BurgerMenuViewModel BurgerMenu => (BurgerMenuViewModel)App.BurgerMenuMasterPage.Master.BindingContext;

        [Fact]
        public void ListShowsGroupsSubGroupsFavouritesDriveValuesSearchResultsAndDisplayCodes()
        {
            // The stored 125 appears as 12.5 Hz, one tenth of the number, in the favourites below.
            AppFixture.Write(app.StartDrive("127.0.0.10", "i500demo"), 0x2915, 0, 125);
            ParameterListGroupViewModel list = OpenParameterList("127.0.0.10");
            Assert.Equal(new[] { LocalisedString.TXT_GROUP_FAVOURITES, "Grundeinstellung", "Motor", "Ein- und Ausgänge", "Netzwerk", "Diagnose", "Zugriffsschutz", "Motorregelung" }, app.OnMain(() => list.ParameterGroupList.Select(g => g.LabelGroupName).ToArray()));

            ParameterGroupViewModel favourites = Open(LocalisedString.TXT_GROUP_FAVOURITES);
            Assert.Equal(new[] { "2915:0", "2916:0", "2917:0", "2918:0", "2911:1", "2001:0" }, app.OnMain(() => favourites.ParameterGroupList.Select(p => p.Address).ToArray()));
            Assert.Equal("12.5 Hz", Shown(favourites, "2915:0"));
            Assert.Equal("My drive", Shown(favourites, "2001:0").Trim());
            Back();
            Open("Motorregelung");
            // This group opens a sub-group list rather than parameters, so the check reads the
            // list's items instead of a ParameterGroupViewModel.
            app.WaitUntil(() => app.CurrentPage().FindByName<ListView>("listViewParameter").ItemsSource?.Cast<GroupListItemModel>().Select(g => g.LabelGroupName).SequenceEqual(new[] { "Optionen", "Strom" }) == true);
            Back();

            app.OnMain(() => list.UpdateSearchCommand.Execute(null));
            // The title hides once the search bar is up, so the search text is set only after
            // that.
            app.WaitUntil(() => !list.IsTitleVisible);
            app.OnMain(() =>
            {
                list.SearchText = "frequency";
                list.SearchCommand.Execute(null);
            });
            // ResultCount starts with the number of hits, here 12; every hit must contain the word
            // in its name or sub-name, ignoring case.
            app.WaitUntil(() => list.ResultCount.StartsWith("12/"));
            Assert.All(app.OnMain(() => list.ParameterGroupModelList.ToList()), p => Assert.Contains("frequency", (p.LabelParameterName + p.LabelParameterSubName).ToLower()));
            app.OnMain(() => list.CloseCommand.Execute(null));

            // Display codes replace the index labels, and Index is restored at the end so later
            // tests start from the index form.
            SetParameterDisplay(ParameterDisplay.DisplayCode);
            ParameterGroupViewModel basic = Open("Grundeinstellung");
            Assert.Equal(new[] { "P190.00", "P210.00", "P211.00" }, app.OnMain(() => basic.ParameterGroupList.Take(3).Select(p => p.LabelAddress).ToArray()));
            Back();
            SetParameterDisplay(ParameterDisplay.Index);
        }

        [Fact]
        public void LinearValueWithinTheLimitsIsWrittenAndShownOutsideThemRefused()
        {
            Drive drive = app.StartDrive("127.0.0.11", "i500demo");
            OpenParameterList("127.0.0.11");
            ParameterGroupViewModel basic = Open("Grundeinstellung");

            Page page = Edit(basic, "2915:0");
            Type(page, "valueTextBox", "12.5");
            Assert.Equal("12.5 Hz", Shown(basic, "2915:0", "12.5 Hz"));
            Assert.Equal(125, AppFixture.Read(drive, 0x2915, 0));

            page = Edit(basic, "2915:0");
            Type(page, "valueTextBox", "700");
            // A value above the limit keeps the edit page open, turns the entry red and leaves the
            // drive at 125.
            Assert.Same(page, app.OnMain(() => app.CurrentPage()));
            Assert.Equal(Color.Red, app.OnMain(() => page.FindByName<Entry>("valueTextBox").TextColor));
            Assert.Equal(125, AppFixture.Read(drive, 0x2915, 0));
            Back();
        }

        [Fact]
        public void TextAddressBitFieldAndListChoiceAreWrittenAndShownAMalformedAddressRefused()
        {
            Drive drive = app.StartDrive("127.0.0.12", "i500demo");
            OpenParameterList("127.0.0.12");
            ParameterGroupViewModel network = Open("Netzwerk");

            var text = (ParameterSetTextViewModel)Edit(network, "2381:4").BindingContext;
            app.OnMain(() =>
            {
                text.InputText = "drive-07";
                text.AcceptCommand.Execute(null);
            });
            Assert.Equal("drive-07", Shown(network, "2381:4", "drive-07").Trim());
            Assert.Equal("drive-07", ReadText(drive, 0x2381, 4));

            Page page = Edit(network, "2381:3");
            // 300 does not fit in one part and abc is not a number, so both keep the page open.
            Type(page, "valueTextBox4", "300");
            Assert.Same(page, app.OnMain(() => app.CurrentPage()));
            Type(page, "valueTextBox4", "abc");
            Assert.Same(page, app.OnMain(() => app.CurrentPage()));
            Type(page, "valueTextBox4", "254");
            Assert.Equal("192.168.0.254", Shown(network, "2381:3", "192.168.0.254"));
            // The drive holds the four parts as one number with the first part in the lowest byte,
            // so the edited last part, 254, becomes the top byte 0xFE.
            Assert.Equal(0xFE00A8C0L, AppFixture.Read(drive, 0x2381, 3));
            Back();

            ParameterGroupViewModel basic = Open("Grundeinstellung");
            var choice = (ParameterAllowedValueListViewModel)Edit(basic, "2860:1").BindingContext;
            // Position 1 is the choice shown as "Analog input 1 [2]"; the 2 in brackets is the
            // value the drive stores.
            app.OnMain(() => choice.SelectedParameterValue = choice.ParameterAllowedValueList[1]);
            Click("buttonParamAllowValListAccept");
            Assert.Equal("Analog input 1 [2]", Shown(basic, "2860:1", "Analog input 1 [2]"));
            Assert.Equal(2, AppFixture.Read(drive, 0x2860, 1));
            Back();

            Open("Motorregelung");
            ParameterGroupViewModel options = Open("Optionen");
            var bits = (ParameterBitFieldListViewModel)Edit(options, "2C11:0").BindingContext;
            app.OnMain(() =>
            {
                bits.ParameterBitFieldList[0].ImageCheckbox = false;
                bits.ParameterBitFieldList[1].ImageCheckbox = true;
                bits.CommandButtonAcceptClicked.Execute(null);
            });
            Assert.Equal("Slip compensation;Voltage boost", Shown(options, "2C11:0", "Slip compensation;Voltage boost"));
            // 6 is binary 110: bit 0 cleared and bit 1 set by the test, bit 2 left as the drive
            // had it; the text names the two set bits, separated by a semicolon.
            Assert.Equal(6, AppFixture.Read(drive, 0x2C11, 0));
        }

        [Fact]
        public void SaveFollowsTheDriveToDoneOnBothFamiliesAndShowsTheDrivesRefusal()
        {
            // StartDrive's isI900 flag is set, so this save runs on the family opposite to the one
            // below.
            app.StartDrive("127.0.0.16", "i900demo", true);
            ParameterListGroupViewModel list = OpenParameterList("127.0.0.16");
            Type(Edit(Open("Grundeinstellung"), "6042:0"), "valueTextBox", "1200");
            Back();
            string[] shown = Save(list);
            Assert.Contains("1/2 " + LocalisedString.TXT_PARAMETER_SET_BEING_SAVED, shown);
            Assert.Equal("2/2 " + LocalisedString.TXT_SAVED_SUCCESSFULLY, shown.Last());

            Drive drive = app.StartDrive("127.0.0.13", "i500demo");
            list = OpenParameterList("127.0.0.13");
            Type(Edit(Open("Grundeinstellung"), "2915:0"), "valueTextBox", "5");
            Back();
            // Someone sets a PIN at the drive: saving is refused with "no access".
            AppFixture.Write(drive, 0x203D, 0, 1234);
            // The PIN is written after the value was edited, so only the save meets it; 0x2022:3
            // is checked for the value the refused save leaves there.
            Assert.Equal("2/2 " + LocalisedString.TXT_FAILED_NO_ACCESS, Save(list).Last());
            Assert.Equal(4, AppFixture.Read(drive, 0x2022, 3));
        }

        [Fact]
        public void ProtectedParametersBecomeEditableWithTheRightPinAWrongOneCountsAFailedTry()
        {
            AppFixture.Write(app.StartDrive("127.0.0.14", "i500demo"), 0x203D, 0, 1234);
            OpenParameterList("127.0.0.14");
            ParameterGroupViewModel basic = Open("Grundeinstellung");
            Assert.All(app.OnMain(() => basic.ParameterGroupList.ToList()), p => Assert.Equal(ParameterEditType.Protected, p.EditType));

            Login(basic, "1111");
            // A wrong PIN counts one failed try and leaves the row protected.
            Assert.Equal(1, app.OnMain(() => AppPreferencesData.LoginLogoutAttemptCount));
            Assert.Equal("ic_protected.png", app.OnMain(() => basic.ParameterGroupList[1].ImageName));

            Login(basic, "1234");
            app.WaitUntil(() => basic.ParameterGroupList.All(p => p.EditType == ParameterEditType.Editable && p.ImageName == "ic_select_edit.png"));
            // A right PIN makes every row editable without adding to the count of tries.
            Assert.Equal(1, app.OnMain(() => AppPreferencesData.LoginLogoutAttemptCount));
        }

        [Fact]
        public void ResetRemovesThePinLoadsFactorySettingsSavesClearsTheLogbookAndFollowsEachStep()
        {
            Drive drive = app.StartDrive("127.0.0.15", "i500demo");
            AppFixture.Write(drive, 0x2915, 0, 125);
            AppFixture.Write(drive, 0x203D, 0, 1234);
            OpenParameterList("127.0.0.15");
            app.OnMain(() => BurgerMenu.BurgerMenuImageTapCommand.Execute("imgReset"));
            app.WaitUntil(() => app.CurrentPage() is ResetDevicePage);
            var reset = app.OnMain(() => (ResetDeviceViewModel)app.CurrentPage().BindingContext);
            app.OnMain(() => reset.OptionIconClicked.Execute("ImageDeleteLogBook"));
            Click("buttonResetDevice");
            app.WaitUntil(() => app.CurrentPage() is ProgressPopUpPage);
            var progress = app.OnMain(() => (ProgressPopUpViewModel)app.CurrentPage().BindingContext);
            // The pop-up's view model is kept so its final status can still be read after the app
            // returns to the list.
            app.WaitUntil(() => app.CurrentPage() is ParameterListPage);

            Assert.Equal("5/5", app.OnMain(() => progress.ProgressStatus));
            // All five entries read back as 0, including 0x2915:0, which was 125 before, and
            // 0x2822:1 reads 1.
            Assert.Equal(new long[] { 0, 0, 0, 0, 0, 1 }, new[] { AppFixture.Read(drive, 0x2915, 0), AppFixture.Read(drive, 0x2040, 0), AppFixture.Read(drive, 0x2022, 1), AppFixture.Read(drive, 0x2022, 3), AppFixture.Read(drive, 0x2006, 1), AppFixture.Read(drive, 0x2822, 1) });
        }

        /// <summary>
        /// Connects to the drive and opens the parameter list from the menu.
        /// </summary>
        private ParameterListGroupViewModel OpenParameterList(string address)
        {
            // ToList copies the stack first, because each pop changes ModalStack.
            app.OnMain(() => Application.Current.MainPage.Navigation.ModalStack.ToList().ForEach(page => Application.Current.MainPage.Navigation.PopModalAsync(false)));
            app.ConnectTo(address);
            app.OnMain(() => BurgerMenu.SelectedBurgerMenu = BurgerMenu.BurgerMenuList.First(item => item.Title == LocalisedString.TXT_TITLE_PARAMETER_LIST));
            app.WaitUntil(() => app.CurrentPage() is ParameterListPage);
            var list = app.OnMain(() => (ParameterListGroupViewModel)app.CurrentPage().BindingContext);
            app.WaitUntil(() => list.ParameterGroupList?.Count > 0);
            return list;
        }

        /// <summary>
        /// Taps the group on the current group list; returns the parameter page's view model, if one opens.
        /// </summary>
        private ParameterGroupViewModel Open(string group)
        {
            Page current = app.OnMain(() => app.CurrentPage());
            // A user looks at the list before tapping; tapped again while it is not ready for a tap.
            Thread.Sleep(300);
            // Retried until the page changes: FirstOrDefault gives null while the group is not yet
            // in ItemsSource, and selecting again repeats a tap the list ignored.
            app.WaitUntil(() =>
            {
                var list = current.FindByName<ListView>("listViewParameter");
                list.SelectedItem = list.ItemsSource?.Cast<GroupListItemModel>().FirstOrDefault(g => g.LabelGroupName == group);
                return app.CurrentPage() != current;
            });
            app.WaitUntil(() => app.CurrentPage() != current);
            // as gives null when the page that opens, such as a sub-group list, is not bound to a
            // ParameterGroupViewModel.
            return app.OnMain(() => app.CurrentPage().BindingContext as ParameterGroupViewModel);
        }

        /// <summary>
        /// The value the row shows once read from the drive (or once it shows the expected text).
        /// </summary>
        private string Shown(ParameterGroupViewModel group, string address, string expected = null)
        {
            string value = null;
            app.WaitUntil(() =>
            {
                // First throws if the address is missing; the row is read again on each poll
                // because its text changes once the drive answers.
                value = group.ParameterGroupList.First(p => p.Address == address).LabelParameterValue;
                return value != LocalisedString.TXT_READING && (expected == null || value.Trim() == expected);
            });
            return value.Trim();
        }

        /// <summary>
        /// Taps the row once its value shows, on the native list the list's Android renderer
        /// draws; returns the page that opens.
        /// </summary>
        private Page Edit(ParameterGroupViewModel group, string address)
        {
            Shown(group, address);
            Page current = app.OnMain(() => app.CurrentPage());
            // The renderer's view for CustomListView holds the native ListView as its first child,
            // so the click goes through Android's item click path.
            var list = app.OnMain(() => (global::Android.Widget.ListView)((global::Android.Views.ViewGroup)Platform.GetRenderer(current.FindByName<CustomListView>("listViewParameterGroup")).View).GetChildAt(0));
            // The position is the row's index in ParameterGroupList, so the native rows must be in
            // that order with nothing before them.
            app.OnMain(() => list.PerformItemClick(null, group.ParameterGroupList.ToList().FindIndex(p => p.Address == address), 0));
            app.WaitUntil(() => app.CurrentPage() != current);
            // The value page sets its slider on a timer tick after it appears.
            Thread.Sleep(300);
            return app.OnMain(() => app.CurrentPage());
        }

        private void Type(Page page, string entry, string text)
        {
            app.OnMain(() => page.FindByName<Entry>(entry).Text = text);
            // Accept is clicked on the given page rather than the page on top, so a refused value
            // leaves that page in place to be checked.
            Click("buttonAccept", page);
        }

        private void Click(string button, Page page = null)
        {
            app.OnMain(() => ((IButtonController)(page ?? app.CurrentPage()).FindByName<Button>(button)).SendClicked());
        }

        private void Back()
        {
            Page top = app.OnMain(() => app.CurrentPage());
            app.OnMain(() => Application.Current.MainPage.Navigation.PopModalAsync(false));
            app.WaitUntil(() => app.CurrentPage() != top);
        }

        private void Login(ParameterGroupViewModel group, string pin)
        {
            // Row 1 must be protected, so editing it opens the login page.
            Edit(group, group.ParameterGroupList[1].Address);
            Assert.IsType<LoginLogoutPage>(app.OnMain(() => app.CurrentPage()));
            var login = app.OnMain(() => (LoginLogoutViewModel)app.CurrentPage().BindingContext);
            app.OnMain(() =>
            {
                login.EntryTextValue = pin;
                login.CommandButtonLoginLogoutClicked.Execute(null);
            });
            // The login returns to the group page whether or not the PIN was right.
            app.WaitUntil(() => app.CurrentPage() is ParameterGroupPage);
        }

        /// <summary>
        /// Saves with the list's button; returns the steps and messages the progress pop-up showed.
        /// </summary>
        private string[] Save(ParameterListGroupViewModel list)
        {
            app.WaitUntil(() => app.CurrentPage() is ParameterListPage);
            app.OnMain(() => list.SaveCommand.Execute(null));
            app.WaitUntil(() => app.CurrentPage() is ProgressPopUpPage);
            var progress = app.OnMain(() => (ProgressPopUpViewModel)app.CurrentPage().BindingContext);
            var shown = new List<string>();
            // Subscribed only once the pop-up exists, so earlier changes go unrecorded; each
            // property change records the current status and message together.
            progress.PropertyChanged += (sender, e) => shown.Add(progress.ProgressStatus + " " + progress.InfoMessage);
            app.WaitUntil(() => app.CurrentPage() is ParameterListPage);
            // Distinct drops the repeated lines added when a property change leaves the pair
            // unchanged.
            return shown.Distinct().ToArray();
        }

        private void SetParameterDisplay(ParameterDisplay display)
        {
            app.OnMain(() => BurgerMenu.BurgerMenuImageTapCommand.Execute("imgSetting"));
            app.WaitUntil(() => app.CurrentPage() is SettingPage);
            var settings = app.OnMain(() => (SettingViewModel)app.CurrentPage().BindingContext);
            app.OnMain(() => settings.ItemClicked.Execute("1"));
            app.WaitUntil(() => app.CurrentPage() is SettingParameterDisplayPage);
            app.OnMain(() =>
            {
                var choice = (SettingParameterDisplayViewModel)app.CurrentPage().BindingContext;
                // The enum's numeric value picks the entry, so the list must keep
                // ParameterDisplay's order.
                choice.SelectedParameterValue = choice.SettingParameterDisplay[(int)display];
                choice.CommandAcceptButtonClicked.Execute(null);
            });
            app.WaitUntil(() => app.CurrentPage() is SettingPage);
            app.OnMain(() => settings.BackCommand.Execute(null));
            app.WaitUntil(() => app.CurrentPage() is ParameterListPage);
        }

        private static string ReadText(Drive drive, int index, int subIndex)
        {
            lock (drive)
            {
                // Latin-1 maps each stored byte to exactly one character.
                return Encoding.Latin1.GetString(drive.Read(index, subIndex));
            }
        }
    }
}
