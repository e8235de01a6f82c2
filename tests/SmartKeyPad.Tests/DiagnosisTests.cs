/*
 * Drives the app's diagnosis pages against simulated drives of both families and checks what the
 * pages show and what they write back. Each test connects with Connect, which starts a drive
 * through the shared AppFixture and keeps it in the drive field. It then selects a carousel tab
 * with Show, reads a modal page with Opened and returns with CloseModal. View models are read and
 * commanded inside app.OnMain, drive changes are made through AppFixture.Write or under a lock on
 * the drive, and results are polled with app.WaitUntil.
 */
using System;
using System.Linq;
using System.Threading;
using DriveSimulator;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SmartKeyPad.Model;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// Jobs: the diagnosis pages of a connected i500 and i900 (drive stand-ins on 127.0.0.20 - 127.0.0.27).
    /// </summary>
    [Collection("app")]
    public class DiagnosisTests
    {
        /// <summary>
        /// xUnit hands the same fixture to every class in the "app" collection and runs those
        /// classes one after another, so each test starts from whatever state the last one left in
        /// the app.
        /// </summary>
        private readonly AppFixture app;

        /// <summary>
        /// The drive the app was last connected to.
        /// </summary>
        private Drive drive;

        public DiagnosisTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Connects to the drive (started on first use) and returns the diagnosis page's view model.
        /// </summary>
        private DiagnosisViewModel Connect(string address, bool isI900)
        {
            // The isI900 flag picks both the demo configuration name and the family; the returned
            // drive replaces the one that Exported and the tests write to.
            drive = app.StartDrive(address, isI900 ? "i900demo" : "i500demo", isI900);
            app.ConnectTo(address);
            // The cast throws if the page on top after connecting is not bound to a
            // DiagnosisViewModel.
            return app.OnMain(() => (DiagnosisViewModel)app.CurrentPage().BindingContext);
        }

        /// <summary>
        /// Taps the tab of the carousel view whose view model is T and returns that view model.
        /// </summary>
        private T Show<T>(DiagnosisViewModel diagnosis) where T : CarouselViewModelBase
        {
            return app.OnMain(() =>
            {
                // First throws if the carousel holds no view model of type T; the tab command
                // takes the position in ViewModelDataSource, not the view model itself.
                T view = diagnosis.ViewModelDataSource.OfType<T>().First();
                diagnosis.TabIconCommand.Execute(diagnosis.ViewModelDataSource.IndexOf(view));
                return view;
            });
        }

        /// <summary>
        /// The view model of the modal page the app opened, once it is of type T.
        /// </summary>
        private T Opened<T>() where T : class
        {
            app.WaitUntil(() => app.CurrentPage().BindingContext is T);
            return app.OnMain(() => (T)app.CurrentPage().BindingContext);
        }

        private void CloseModal()
        {
            app.OnMain(() => Application.Current.MainPage.Navigation.PopModalAsync());
            // Waiting for the diagnosis page means the next Show or Opened works on it, not on the
            // closing modal page.
            app.WaitUntil(() => app.CurrentPage() is DiagnosisPage);
        }

        private bool Exported()
        {
            // Taken like every other drive access in these tests, since the app deletes the export
            // file while the test checks for it.
            lock (drive)
            {
                return drive.Files.ContainsKey(Drive.LOGBOOK_EXPORT_FILE);
            }
        }

        /// <summary>
        /// The texts of the labels in the element.
        /// </summary>
        private static string[] Labels(Element element)
        {
            // Depth-first: a Label gives its own text, any other element gives the texts of all
            // labels below it in tree order, and an element without children gives an empty array.
            return element is Label label ? new[] { label.Text } : ((IElementController)element).LogicalChildren.SelectMany(Labels).ToArray();
        }

        [Fact]
        public void SummaryShowsStateSpeedometersAndErrorTextWhileShown()
        {
            // Per family: the error index and sub-index the failure is written to, and the main
            // speedometer's unit, Hz when isI900 is false and rpm when it is true.
            foreach ((string address, bool isI900, int error, int errorSub, string unit) in new[] { ("127.0.0.20", false, 0x603F, 0, "Hz"), ("127.0.0.21", true, 0x2010, 5, "rpm") })
            {
                DiagnosisSummaryViewModel summary = Show<DiagnosisSummaryViewModel>(Connect(address, isI900));
                app.WaitUntil(() => summary.DeviceState == LocalisedString.TXT_OPERATION_ENABLED && summary.SpeedoMeterMainValue > 0);
                string current = app.OnMain(() => summary.SpeedoMeterSecondValueString);
                // A changed second value shows that the summary keeps polling while shown, not
                // only once when it opens.
                app.WaitUntil(() => summary.SpeedoMeterSecondValueString != current);
                Assert.Equal(unit, summary.SpeedoMeterMainUnit);
                // Shifts bind tighter than |, and both bind tighter than ?:, so the isI900 case
                // writes (3 << 16) | 33 = 196641, with high word 3 and low word 33, and the other
                // family writes 8784.
                AppFixture.Write(drive, error, errorSub, isI900 ? 3 << 16 | 33 : 8784);
                app.WaitUntil(() => summary.FailureReason == (isI900 ? "Motor temperature high" : "Continuous overcurrent [8784]") && summary.FailureReasonIcon == "ic_error.png");
                // Clears the error again, because the drive at each address is reused by later
                // tests.
                AppFixture.Write(drive, error, errorSub, 0);
            }
        }

        [Fact]
        public void TrendGraphCollectsThePolledValuesAndDrawsThem()
        {
            DiagnosisSummaryViewModel summary = Show<DiagnosisSummaryViewModel>(Connect("127.0.0.20", false));
            // Waits for both the command and a polled value, so the trend opens while data is
            // already arriving.
            app.WaitUntil(() => summary.SpeedoMeterViewTapCommand != null && summary.SpeedoMeterMainValue > 0);
            app.OnMain(() => summary.SpeedoMeterViewTapCommand.Execute("canvasSpeedometerMain"));

            TrendViewModel trend = Opened<TrendViewModel>();
            Assert.Equal("Output frequency", trend.PageTitle);
            // Three positive samples show that the trend keeps collecting after it opens.
            app.WaitUntil(() => trend.TrendListStack.Count(sample => sample.SpeedoMeterMainValue > 0) >= 3);
            SKCanvasView canvas = app.OnMain(() => app.CurrentPage().FindByName<TrendGraphUserControl>("trendGraphUserControl").FindByName<SKCanvasView>("canvasView"));
            // The graph counts as drawn once any pixel of the last snapshot has exactly the stroke
            // colour the view model names.
            app.WaitUntil(() => SKBitmap.FromImage(canvas.LastSnapshot).Pixels.Contains(SKColor.Parse(trend.GraphStrokeColorHex)));
            CloseModal();
        }

        [Fact]
        public void CauseOfAStopIsShownAndTheControllerEnabledFromIt()
        {
            foreach ((string address, bool isI900) in new[] { ("127.0.0.22", false), ("127.0.0.23", true) })
            {
                DiagnosisSummaryViewModel summary = Show<DiagnosisSummaryViewModel>(Connect(address, isI900));
                // Writing 0 here brings the summary to ready to switch on, and the cause page
                // reports the inverter as inhibited; the same entry reading 1 later proves the
                // enable command reached the drive.
                AppFixture.Write(drive, 0x2822, 1, 0);
                app.WaitUntil(() => summary.DeviceState == LocalisedString.TXT_READY_TO_SWITCH_ON && !string.IsNullOrEmpty(summary.ArrowRightIconOne));
                app.OnMain(() => summary.CommandReadyToSwitch.Execute(null));

                DiagnosisCauseViewModel cause = Opened<DiagnosisCauseViewModel>();
                app.WaitUntil(() => cause.IsVisibleStopCause && cause.CauseOfStop.Trim() == "Inverter inhibited");
                app.OnMain(() => cause.CommandEnableController.Execute(null));
                app.WaitUntil(() => AppFixture.Read(drive, 0x2822, 1) == 1);
                CloseModal();
            }
        }

        [Fact]
        public void ErrorHintOfASummaryOrLogbookErrorComesFromTheHintsPackage()
        {
            DiagnosisSummaryViewModel summary = Show<DiagnosisSummaryViewModel>(Connect("127.0.0.24", false));
            // Same value as in the first test, so the summary shows the same failure text; its
            // hint title carries the error number in hex.
            AppFixture.Write(drive, 0x603F, 0, 8784);
            app.WaitUntil(() => !string.IsNullOrEmpty(summary.ArrowRightIconTwo) && summary.FailureReason == "Continuous overcurrent [8784]");
            app.OnMain(() => summary.CommandFailureReason.Execute(null));
            DiagnosisLogbookCauseViewModel hint = Opened<DiagnosisLogbookCauseViewModel>();
            Assert.Equal(("Continuous overcurrent (0x2250)", "The motor current stayed above the limit."), (hint.PageTitle, hint.Cause));
            CloseModal();

            // A drive of the other family, whose logbook hint is also checked for remedies.
            LogBookViewModel logbook = Show<LogBookViewModel>(Connect("127.0.0.25", true));
            app.WaitUntil(() => logbook.LogBookCollection.Count == 3);
            app.OnMain(() => logbook.NavigateToLogBookCausePage(logbook.LogBookCollection.First(entry => entry.FailureReason == "Motor temperature high")));
            hint = Opened<DiagnosisLogbookCauseViewModel>();
            Assert.Equal(("Motor temperature high (0x21)", "The motor temperature sensor reports overheating.", "Reduce the load and check the motor cooling."), (hint.PageTitle, hint.Cause, hint.Remedies));
            CloseModal();
        }

        [Fact]
        public void LogbookListsTheEntriesRefusesAnExportWithAWrongChecksumAndResetsTheError()
        {
            LogBookViewModel logbook = Show<LogBookViewModel>(Connect("127.0.0.26", false));
            app.WaitUntil(() => logbook.IsLogbookVisible && logbook.LogBookCollection.Count == 3);
            // The drive logs a fourth message (error 25376 at 4:5:6:7) in slot 9.
            lock (drive)
            {
                // Holding one lock across the record and the entries that point at it keeps any
                // other code locking the drive from seeing part of the update.
                drive.Write(0x2006, 9, Convert.FromHexString("000020630200000000B6BEAB064B0100"));
                // Sub-indices 0 and 2 both receive the new slot number, 9, and sub-index 1
                // receives the new message count, 4.
                Array.ForEach(new[] { 0, 2 }, sub => drive.Write(0x2006, sub, new byte[] { 9 }));
                drive.Write(0x2006, 1, new byte[] { 4 });
            }
            app.WaitUntil(() => logbook.LogBookCollection.Count == 4);
            // Newest entry first: each expected string is the time stamp, then the failure reason.
            Assert.Equal(new[] { "4:5:6:7 Parameter error", "3:2:2:5 Mains phase failure", "2:2:0:0 Heatsink temperature high", "1:2:3:4 Continuous overcurrent" }, logbook.LogBookCollection.Select(entry => entry.FailureSource + " " + entry.FailureReason));
            // A fifth message in slot 10 whose type word has its high bit set (0x8002).
            lock (drive)
            {
                drive.Write(0x2006, 10, Convert.FromHexString("000020630280000000B6BEAB074B0100"));
                Array.ForEach(new[] { 0, 2 }, sub => drive.Write(0x2006, sub, new byte[] { 10 }));
                drive.Write(0x2006, 1, new byte[] { 5 });
            }
            app.WaitUntil(() => logbook.LogBookCollection.Count == 5);
            // Sets an error so that the reset has something to clear; the entry reading 0 proves
            // the reset was sent.
            AppFixture.Write(drive, 0x603F, 0, 8784);
            app.OnMain(() => logbook.CommandResetError.Execute(null));
            app.WaitUntil(() => AppFixture.Read(drive, 0x603F, 0) == 0);

            // Kept because Show switches tabs on this view model three more times below.
            DiagnosisViewModel diagnosis = Connect("127.0.0.27", true);
            logbook = Show<LogBookViewModel>(diagnosis);
            app.WaitUntil(() => logbook.IsLogbookVisible && logbook.LogBookCollection.Count == 3);
            Assert.Equal(new[] { "Motor temperature high", "DC bus undervoltage", "Device switched on" }, logbook.LogBookCollection.Select(entry => entry.FailureReason));
            Assert.Equal(new[] { "ic_error.png", "ic_error.png", "ic_info.png" }, logbook.LogBookCollection.Select(entry => entry.FailureIcon));

            // Once the app has deleted the export it read, the next one has a byte changed: shown
            // again, the page refuses it.
            app.WaitUntil(() => !Exported());
            // The next line indexes the export file, so this write must leave a new one in the
            // drive; XOR with 0xFF changes byte 48 whatever its value was.
            lock (drive)
            {
                drive.Write(0x2022, 36, new byte[] { 1 });
                drive.Files[Drive.LOGBOOK_EXPORT_FILE][48] ^= 0xFF;
            }
            // Leaving the logbook until LogbookTransact is inactive lets the return to it start a
            // new export read.
            Show<DiagnosisSummaryViewModel>(diagnosis);
            app.WaitUntil(() => LogBookModel.LogbookTransact == LogbookTransact.InActive);
            Show<LogBookViewModel>(diagnosis);
            app.WaitUntil(() => !Exported());
            // Gives the page a fixed 1.5 s after the read to switch to its verdict before that
            // verdict is read once.
            Thread.Sleep(1500);
            Assert.Equal((false, LocalisedString.TXT_LOGBOOK_UNAVAILABLE), app.OnMain(() => (logbook.IsLogbookVisible, logbook.InfoTextOnScreen)));
        }

        [Fact]
        public void FieldbusIOProcessControllerAndMonitoringViewsShowTheDrivesValues()
        {
            DiagnosisViewModel diagnosis = Connect("127.0.0.20", false);
            FieldBusViewModel fieldbus = Show<FieldBusViewModel>(diagnosis);
            // ?. keeps the check false while a collection is still null right after its tab is
            // shown.
            app.WaitUntil(() => fieldbus.FieldBusModelCollection?.Count == 4 && fieldbus.FieldBusModelCollection[1].FieldBusInfo == "Online [1]");
            Assert.Equal(("Bus state", LED.LED_GREEN), (fieldbus.FieldBusModelCollection[1].FieldBusTitle, fieldbus.FieldBusModelCollection[1].FieldBusLED));
            IOViewModel io = Show<IOViewModel>(diagnosis);
            app.WaitUntil(() => io.IoModelCollection?.Any(row => row.IoTitle == "Digital input 1 (X3.DI1)" && row.IoInfo == "Run") == true);
            ProcessControlViewModel process = Show<ProcessControlViewModel>(diagnosis);
            app.WaitUntil(() => !string.IsNullOrEmpty(process.ProcessControlIPOne) && process.ProcessControlSubModelCollection?.Count > 0);
            MonitoringCounterViewModel counters = Show<MonitoringCounterViewModel>(diagnosis);
            app.WaitUntil(() => counters.MainSwitchingCycles == "412" && counters.MotorValue.EndsWith("kWh"));

            // The other family has its own fieldbus and counter view models, with three fieldbus
            // rows instead of four.
            diagnosis = Connect("127.0.0.21", true);
            Fieldbusi900ViewModel fieldbusi900 = Show<Fieldbusi900ViewModel>(diagnosis);
            app.WaitUntil(() => fieldbusi900.FieldBusModelCollection?.Count == 3 && fieldbusi900.FieldBusModelCollection[1].FieldBusLED == LED.LED_GREEN);
            Assert.Equal("PROFINET [1]", fieldbusi900.FieldBusModelCollection[0].FieldBusInfo);
            MonitoringCounteri900ViewModel countersi900 = Show<MonitoringCounteri900ViewModel>(diagnosis);
            app.WaitUntil(() => countersi900.CycleCounterCollection?.Any(row => row.MonitoringCounterInfo == "215") == true);
        }

        [Fact]
        public void ApplicationCreditsOfTheI900OpenFromTheSummary()
        {
            DiagnosisSummaryViewModel summary = Show<DiagnosisSummaryViewModel>(Connect("127.0.0.21", true));
            app.WaitUntil(() => summary.IxtValue.EndsWith("%") && summary.IsApplicationCreditVisible && summary.ArrowRightIconThree != string.Empty);
            app.OnMain(() => summary.CommandApplicationCredits.Execute(null));
            // The credits open on the page type used for logbook causes, recognised by a label
            // holding the credit title.
            app.WaitUntil(() => app.CurrentPage() is DiagnosisLogbookCausePage page && Labels(page).Contains(LocalisedString.TXT_APPLICATION_CREDIT));
            string[] shown = app.OnMain(() => Labels(app.CurrentPage()));
            // Requires cause texts 2 and 3, followed directly by 30 and 40, within one label; null
            // label texts are skipped.
            Assert.Contains(shown, text => text != null && text.Contains(LocalisedString.TXT_CREDIT_CAUSE2 + "30") && text.Contains(LocalisedString.TXT_CREDIT_CAUSE3 + "40"));
            CloseModal();
        }
    }
}
