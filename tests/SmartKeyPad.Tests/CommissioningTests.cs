/*
 * Runs the commissioning wizard, motor calibration and manual control end to end against drives
 * that the shared fixture starts. Each test connects the app, works the pages through their view
 * models and then reads the drive's objects to check what the app wrote. Commands and properties
 * are looked up by name through reflection in Get and Run, and every touch of the UI goes through
 * app.OnMain so it runs on the main thread. The wizard helpers chain together: OpenWizard opens
 * the container, Next presses Next and waits for the header title, and Step waits for the shown
 * step's own view model. The wizard tests call LeaveWizard in finally, so a failed test does not
 * leave the next one facing the wizard and its close warning.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using DriveSimulator;
using SmartKeyPad.Model;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// Jobs: basic commissioning, motor calibration, manual control of an i500 (drive stand-ins on
    /// 127.0.0.40 - 127.0.0.42, the IOFW6 drive on 127.0.0.70). Several of the app's view models are internal; their public
    /// members are reached by name.
    /// </summary>
    [Collection("app")]
    public class CommissioningTests
    {
        /// <summary>
        /// The shared fixture, which xUnit passes to the constructor. Classes in the same "app"
        /// collection never run in parallel, so only one test drives the app at a time.
        /// </summary>
        private readonly AppFixture app;

        public CommissioningTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Read again on each use. Callers only touch it inside app.OnMain.
        /// </summary>
        private static BurgerMenuViewModel BurgerMenu => (BurgerMenuViewModel)App.BurgerMenuMasterPage.Master.BindingContext;

        /// <summary>
        /// Looks up public instance properties only. A misspelt name makes GetProperty return null,
        /// so the call fails with a NullReferenceException rather than returning null.
        /// </summary>
        private static object Get(object viewModel, string property)
        {
            return viewModel.GetType().GetProperty(property).GetValue(viewModel);
        }

        /// <summary>
        /// The command is fetched and executed inside one main-thread call. The wizard's own
        /// commands are passed the wizard itself as their parameter.
        /// </summary>
        private void Run(object viewModel, string command, object parameter = null)
        {
            app.OnMain(() => ((ICommand)Get(viewModel, command)).Execute(parameter));
        }

        private void Open(string title)
        {
            // First throws when no menu entry carries the title, so a wrong title fails the test
            // at once instead of timing out later.
            app.OnMain(() => BurgerMenu.SelectedBurgerMenu = BurgerMenu.BurgerMenuList.First(item => item.Title == title));
        }

        /// <summary>
        /// Opens the wizard on a freshly connected drive and returns its container view model.
        /// </summary>
        private object OpenWizard(string address)
        {
            app.ConnectTo(address);
            // The drive must already be connected, because the menu entry opens the wizard on the
            // current connection.
            Open(LocalisedString.TXT_TITLE_BASICCOMMISSIONING);
            app.WaitUntil(() => app.CurrentPage() is BasicCommissioningContainerPage);
            // The container's binding context is what the helpers below poll for header, buttons
            // and contained view.
            return app.OnMain(() => app.CurrentPage().BindingContext);
        }

        /// <summary>
        /// The view model of the step the wizard shows, once it is bound and has read the drive
        /// (the loading overlay is gone).
        /// </summary>
        private object Step(object wizard)
        {
            object step = null;
            // The assignment inside the predicate keeps the last polled value for the return.
            // Until the step sets its own context, the content inherits the container's, which is
            // why a context equal to the wizard is rejected. The progress dialog check makes sure
            // the step has finished reading the drive.
            app.WaitUntil(() => (step = ((ContentView)Get(wizard, "ContainedView")).Content?.BindingContext) != null && step != wizard
                && !UserDialogs.Shown.Any(dialog => dialog.Title == LocalisedString.TXT_PROGRESS_BAR));
            return step;
        }

        /// <summary>
        /// Next, then the step the wizard shows once it is titled so (and Next is enabled).
        /// </summary>
        private object Next(object wizard, string title, bool waitForNext = true)
        {
            // Values the step picked are written to the drive as Next leaves it, which is why the
            // drive reads below follow Next calls.
            Run(wizard, "NextCommand", wizard);
            // waitForNext is false for steps whose Next stays disabled until the test makes a
            // pick. The wait limit is raised to 30 because moving between steps involves drive
            // traffic.
            app.WaitUntil(() => (string)Get(wizard, "HeaderLabelTXT") == title && (!waitForNext || (bool)Get(wizard, "IsNextButtonEnabled")), 30);
            return Step(wizard);
        }

        private static object Item(object viewModel, string list, string label)
        {
            // The list items are cast to TemplateBaseClass and matched on their label text. First
            // throws when no item matches.
            return ((System.Collections.IEnumerable)Get(viewModel, list)).Cast<TemplateBaseClass>().First(item => (string)Get(item, "ItemLabelText") == label);
        }

        /// <summary>
        /// Leaves a wizard still shown for the Diagnosis page, closing it when the app asks.
        /// </summary>
        private void LeaveWizard()
        {
            // A test that ended on the Diagnosis page, or never reached the wizard, leaves nothing
            // to close.
            if (!app.OnMain(() => app.CurrentPage() is BasicCommissioningContainerPage))
            {
                return;
            }
            Open(LocalisedString.TXT_TITLE_DIAGNOSIS);
            // Answer 0 confirms closing, while the test below uses 1 to cancel.
            app.Answer(LocalisedString.TXT_CLOSE_COMMISSIONING_WIZARD_WARNING, 0);
            app.WaitUntil(() => app.CurrentPage() is DiagnosisPage);
        }

        [Fact]
        public void BasicCommissioningWritesEveryStepToTheDriveAndSavesAtTheEnd()
        {
            Drive drive = app.StartDrive("127.0.0.40", "i500demo");
            // Direct drive writes hold the lock on the drive object, the same object
            // AppFixture.Read and Write work on.
            lock (drive)
            {
                // Seeds 1 so that the default-loading action is seen to reset it: the assert after
                // the info page expects 0.
                drive.Write(0x2B00, 0, new byte[] { 1 });
            }
            object wizard = OpenWizard("127.0.0.40");
            try
            {
                object step = Step(wizard);
                Run(step, "CommandButtonInfoPageStartClicked");
                // Waits for the success text before reading the drive, because loading the
                // defaults runs asynchronously.
                app.WaitUntil(() => (string)Get(step, "RecommendationLabelTXT") == LocalisedString.TXT_LOAD_DEFAULT_SETTING_SUCCESSFUL);
                Assert.Equal(0, AppFixture.Read(drive, 0x2B00, 0));

                step = Next(wizard, LocalisedString.TXT_MAINS_VOLTAGE);
                // The list is filled after the step appears. Waiting for both entries keeps Item
                // from failing on an empty list.
                app.WaitUntil(() => ((System.Collections.IList)Get(step, "MainsVoltageList")).Count == 2);
                Run(step, "ItemSelectedCommand", Item(step, "MainsVoltageList", "480 Veff"));
                // Leaving mid-way asks first; Cancel keeps the wizard.
                Open(LocalisedString.TXT_TITLE_DIAGNOSIS);
                // Button 1 cancels, so the wizard page must come back.
                app.Answer(LocalisedString.TXT_CLOSE_COMMISSIONING_WIZARD_WARNING, 1);
                app.WaitUntil(() => app.CurrentPage() is BasicCommissioningContainerPage);

                Next(wizard, LocalisedString.TXT_MOTOR_PARAMETERS);
                // The voltage pick, "480 Veff", reaches the drive as value 2 once Next has left
                // the mains step.
                Assert.Equal(2, AppFixture.Read(drive, 0x2540, 1));
                // Next stays disabled on the control-mode step until a characteristic and a level
                // are picked.
                step = Next(wizard, LocalisedString.TXT_MOTOR_CONTROL_MODE, false);
                Run(step, "SelectCommand", "LINEARselected");
                Run(step, "ItemSelectedCommand", Item(step, "MotorControlModeSelectionData", LocalisedString.TXT_HIGH));
                step = Next(wizard, LocalisedString.TXT_STARTING_STOPPING);
                // After leaving the motor parameters step, sub-index 1 of 0x2B09 reads 7000.
                Assert.Equal(7000, AppFixture.Read(drive, 0x2B09, 1));
                // A refresh of the shown selections while the picks wait to be written keeps them.
                Run(step, "ItemSelectedCommand", Item(step, "StartMethodData", LocalisedString.TXT_FLYING_RESTART));
                Get(step, "StartMethodCurrentSelection");
                Run(step, "ItemSelectedCommand", Item(step, "StopMethodData", LocalisedString.TXT_COAST_STOP));
                Get(step, "StopMethodCurrentSelection");
                step = Next(wizard, LocalisedString.TXT_LIMITS_AND_TIMES);
                // Both picks from the starting/stopping step arrived despite the property reads in
                // between: sub-index 1 reads 2 and sub-index 3 reads 0.
                Assert.Equal(2, AppFixture.Read(drive, 0x2838, 1));
                Assert.Equal(0, AppFixture.Read(drive, 0x2838, 3));
                // This drive hides the deceleration time, while the IOFW6 test expects it to be
                // shown.
                Assert.False((bool)Get(step, "DecelerationTimeVisibility"));
                Run(step, "EditImageCommand", "MaximumFrequencyButton");
                app.WaitUntil(() => app.CurrentPage() is ParameterSetAnalogValuePage);
                app.OnMain(() =>
                {
                    // The value is typed into the entry and accepted through the button's
                    // controller, as a tap would do.
                    app.CurrentPage().FindByName<Entry>("valueTextBox").Text = "60";
                    ((IButtonController)app.CurrentPage().FindByName<Button>("buttonAccept")).SendClicked();
                });
                app.WaitUntil(() => (string)Get(step, "MaxfreqValue") == "60.0 Hz" && app.CurrentPage() is BasicCommissioningContainerPage);
                // The entered 60 is shown as "60.0 Hz" but read back from the drive as 600, ten
                // times the value shown.
                Assert.Equal(600, AppFixture.Read(drive, 0x2916, 0));
                step = Next(wizard, LocalisedString.TXT_CONTROL_SOURCE, false);
                // A view refresh reads the list again; each control source is offered once.
                Get(step, "ControlSourceSelectionData");
                // The labels are read after the extra property read, so any duplicates it added
                // would show up here.
                var sources = ((System.Collections.IEnumerable)Get(step, "ControlSourceSelectionData")).Cast<TemplateBaseClass>().Select(item => (string)Get(item, "ItemLabelText")).ToList();
                Assert.Equal(sources.Distinct().Count(), sources.Count);
                Run(step, "ItemSelectedCommand", Item(step, "ControlSourceSelectionData", LocalisedString.TXT_TWO_WIRE_CONTROL));
                // Digital output 1 offers its seven functions; the one picked reaches the drive.
                Run(step, "EditImageCommand", "DigitalInput1Button");
                app.WaitUntil(() => app.CurrentPage() is ParameterAllowedValueListPage);
                var outputs = app.OnMain(() => (ParameterAllowedValueListViewModel)app.CurrentPage().BindingContext);
                // The offered values are compared in order, so position 5 below is "58".
                Assert.Equal(new[] { "50", "51", "52", "53", "56", "58", "115" }, app.OnMain(() => outputs.ParameterAllowedValueList.Select(v => v.ParameterValue).ToArray()));
                app.OnMain(() =>
                {
                    outputs.SelectedParameterValue = outputs.ParameterAllowedValueList[5];
                    ((IButtonController)app.CurrentPage().FindByName<Button>("buttonParamAllowValListAccept")).SendClicked();
                });
                // Selecting index 5 ("58") must land as 58 at sub-index 2 of 0x2634. The wait
                // covers both the page returning and the write.
                app.WaitUntil(() => app.CurrentPage() is BasicCommissioningContainerPage && AppFixture.Read(drive, 0x2634, 2) == 58);
                step = Next(wizard, LocalisedString.TXT_SETPOINT_SOURCE, false);
                // Sub-index 8 of 0x2631 reads 12 once the control source step is left.
                Assert.Equal(12, AppFixture.Read(drive, 0x2631, 8));
                Run(step, "ItemSelectedCommand", Item(step, "SetpointSourceSelectionData", LocalisedString.TXT_ANALOG_INPUT_1));
                // Next turns on only after a setpoint source is picked, and Next() presses without
                // waiting, so the test waits here first.
                app.WaitUntil(() => (bool)Get(wizard, "IsNextButtonEnabled"));
                step = Next(wizard, LocalisedString.TXT_END_OF_COMMISSIONING);
                // Leaving the setpoint step writes 2 to sub-index 1 of 0x2860.
                Assert.Equal(2, AppFixture.Read(drive, 0x2860, 1));

                // A save the drive refuses (access protection) does not hold back the next one.
                AppFixture.Write(drive, 0x203D, 0, 1234);
                // With 1234 at 0x203D the drive refuses the save, and the step reports the failure
                // text.
                Run(step, "SaveCommand");
                app.WaitUntil(() => (string)Get(step, "EndOfCommissioningInfoText") == LocalisedString.TXT_PARAMETERS_SAVE_FAILURE);
                // Clearing the value back to 0 lets the following save through.
                AppFixture.Write(drive, 0x203D, 0, 0);
                // Going back one step and forward again creates a fresh end step, so the second
                // save starts from a clean page.
                Run(wizard, "BackCommand", wizard);
                app.WaitUntil(() => (string)Get(wizard, "HeaderLabelTXT") == LocalisedString.TXT_SETPOINT_SOURCE, 30);
                step = Step(wizard);
                // The pick is repeated because the step is shown anew and Next waits for a
                // selection.
                Run(step, "ItemSelectedCommand", Item(step, "SetpointSourceSelectionData", LocalisedString.TXT_ANALOG_INPUT_1));
                app.WaitUntil(() => (bool)Get(wizard, "IsNextButtonEnabled"));
                step = Next(wizard, LocalisedString.TXT_END_OF_COMMISSIONING);
                Run(step, "SaveCommand");
                app.WaitUntil(() => (string)Get(step, "EndOfCommissioningInfoText") == LocalisedString.TXT_PARAMETERS_SAVE_SUCCESSFUL);
                // The drive saved the set: loading the saved set brings the wizard's voltage back.
                lock (drive)
                {
                    // The first write overwrites the voltage value with 1. The second write asks
                    // the drive to load its saved set.
                    drive.Write(0x2540, 1, new byte[] { 1 });
                    drive.Write(0x2022, 4, new byte[] { 1 });
                }
                // Reading 2 again shows that the saved set contains the voltage the wizard wrote.
                Assert.Equal(2, AppFixture.Read(drive, 0x2540, 1));
                // Next on the last step ends the wizard, so LeaveWizard finds the Diagnosis page
                // and does nothing.
                Run(wizard, "NextCommand", wizard);
                app.WaitUntil(() => app.CurrentPage() is DiagnosisPage);
            }
            finally
            {
                LeaveWizard();
            }
        }

        [Fact]
        public void BasicCommissioningOfAnIofw6DriveTakesItsRampTimesAndEndsAfterTheLimits()
        {
            // An i500m drive; its wizard has no info-page action, so the test presses Next
            // straight away.
            Drive drive = app.StartDrive("127.0.0.70", "i500m");
            object wizard = OpenWizard("127.0.0.70");
            try
            {
                object step = Next(wizard, LocalisedString.TXT_MAINS_VOLTAGE);
                app.WaitUntil(() => ((System.Collections.IList)Get(step, "MainsVoltageList")).Count == 2);
                Run(step, "ItemSelectedCommand", Item(step, "MainsVoltageList", "480 Veff"));
                Next(wizard, LocalisedString.TXT_MOTOR_PARAMETERS);
                Assert.Equal(2, AppFixture.Read(drive, 0x2540, 1));
                step = Next(wizard, LocalisedString.TXT_MOTOR_CONTROL_MODE, false);
                Run(step, "SelectCommand", "LINEARselected");
                Run(step, "ItemSelectedCommand", Item(step, "MotorControlModeSelectionData", LocalisedString.TXT_HIGH));
                Next(wizard, LocalisedString.TXT_STARTING_STOPPING);
                step = Next(wizard, LocalisedString.TXT_LIMITS_AND_TIMES);
                // Unlike the i500demo test, the deceleration time is offered here.
                Assert.True((bool)Get(step, "DecelerationTimeVisibility"));
                Run(step, "EditImageCommand", "DecelerationTime1Button");
                app.WaitUntil(() => app.CurrentPage() is ParameterSetAnalogValuePage);
                app.OnMain(() =>
                {
                    app.CurrentPage().FindByName<Entry>("valueTextBox").Text = "7.5";
                    ((IButtonController)app.CurrentPage().FindByName<Button>("buttonAccept")).SendClicked();
                });
                app.WaitUntil(() => (string)Get(step, "DeceTimeValue") == "7.5 s" && app.CurrentPage() is BasicCommissioningContainerPage);
                // "7.5" is shown as "7.5 s" and read back as 75 at sub-index 2 of 0x291D, again
                // ten times the entry.
                Assert.Equal(75, AppFixture.Read(drive, 0x291D, 2));

                // No control and setpoint source steps: the limits lead to the end.
                step = Next(wizard, LocalisedString.TXT_END_OF_COMMISSIONING);
                Run(step, "SaveCommand");
                // The save must succeed here without any access-protection setup.
                app.WaitUntil(() => (string)Get(step, "EndOfCommissioningInfoText") == LocalisedString.TXT_PARAMETERS_SAVE_SUCCESSFUL);
                Run(wizard, "NextCommand", wizard);
                app.WaitUntil(() => app.CurrentPage() is DiagnosisPage);
            }
            finally
            {
                LeaveWizard();
            }
        }

        [Fact]
        public void MotorCalibrationWaitsForAnInhibitedDriveRunsToDoneAndStopsMidWay()
        {
            Drive drive = app.StartDrive("127.0.0.41", "i500demo");
            object wizard = OpenWizard("127.0.0.41");
            try
            {
                Next(wizard, LocalisedString.TXT_MAINS_VOLTAGE);
                Next(wizard, LocalisedString.TXT_MOTOR_PARAMETERS);
                // The first run reaches the control-mode step through Next. The second run starts
                // there already, because the first run ends with Back.
                for (int run = 0; run < 2; run++)
                {
                    object step = run == 0 ? Next(wizard, LocalisedString.TXT_MOTOR_CONTROL_MODE, false) : Step(wizard);
                    // Picking SLVC adds the calibration step after control mode.
                    Run(step, "SelectCommand", "SLVCselected");
                    step = Next(wizard, "Motor Calibration", false);
                    // Sub-index 0 of 0x2C00 reads 4 once the SLVC choice is written.
                    Assert.Equal(4, AppFixture.Read(drive, 0x2C00, 0));

                    // The drive runs, so the page holds the start back and tells why.
                    System.Threading.Thread.Sleep(1500);
                    Assert.False((bool)Get(step, "IsStartEnabled"));
                    Assert.Equal(LocalisedString.TXT_MOTOR_IS_ENERGIZED, Get(step, "CalibrationStatusText"));
                    // Inhibits the drive from the menu header, which should free the start button.
                    app.OnMain(() => BurgerMenu.BurgerMenuImageTapCommand.Execute("imgInhibitController"));
                    app.WaitUntil(() => (bool)Get(step, "IsStartEnabled"));
                    Run(step, "CommandButtonStartClicked");
                    if (run == 0)
                    {
                        // A full run has a longer wait limit. Afterwards sub-index 2 of 0x2823
                        // reads 0 and sub-index 1 of 0x2822 reads 1.
                        app.WaitUntil(() => (string)Get(step, "CalibrationStatusText") == LocalisedString.TXT_CALIBRATION_SUCCESSFUL, 30);
                        Assert.Equal(0, AppFixture.Read(drive, 0x2823, 2));
                        Assert.Equal(1, AppFixture.Read(drive, 0x2822, 1));
                        Run(wizard, "BackCommand", wizard);
                        app.WaitUntil(() => (string)Get(wizard, "HeaderLabelTXT") == LocalisedString.TXT_MOTOR_CONTROL_MODE);
                    }
                    else
                    {
                        // Waits until sub-index 2 of 0x2823 reads 8, so the stop lands while
                        // calibration is under way.
                        app.WaitUntil(() => AppFixture.Read(drive, 0x2823, 2) == 8);
                        Run(step, "CommandButtonStopClicked");
                        app.WaitUntil(() => (string)Get(step, "CalibrationStatusText") == LocalisedString.TXT_CALIBRATION_FAILURE, 30);
                        // After the stop, the page shows failure and sub-index 2 of 0x2823 reads
                        // 15.
                        Assert.Equal(15, AppFixture.Read(drive, 0x2823, 2));
                    }
                }
            }
            finally
            {
                LeaveWizard();
            }
        }

        [Fact]
        public void ManualControlTakesAnInhibitedDriveRunsItAtTheSetpointAndStops()
        {
            Drive drive = app.StartDrive("127.0.0.42", "i500demo");
            app.ConnectTo("127.0.0.42");
            Open(LocalisedString.TXT_MANUAL_CONTROL);
            app.WaitUntil(() => app.CurrentPage() is ManualControlPage);
            // The start page's view model is kept so ShowManualControl can be called again after
            // coming back.
            var start = app.OnMain(() => (ManualControlViewModel)app.CurrentPage().BindingContext);

            // The drive runs from its terminals: control is refused with the reason.
            app.OnMain(() => start.ShowManualControl());
            app.WaitUntil(() => app.CurrentPage() is ManualControlNotReadyTakeControl);
            object refused = app.OnMain(() => app.CurrentPage().BindingContext);
            // The refusal page reports that the drive is not inhibited and that full control is
            // not available.
            Assert.True((bool)Get(refused, "NotInhibited"));
            Assert.False((bool)Get(refused, "FullControl"));
            Run(refused, "CommandInhibitController");
            // The inhibit command from the refusal page must clear sub-index 1 of 0x2822.
            app.WaitUntil(() => AppFixture.Read(drive, 0x2822, 1) == 0);
            Run(refused, "BackCommand");
            app.WaitUntil(() => app.CurrentPage() is ManualControlPage);
            // The page gives up control as it appears again; the user taps START after that.
            System.Threading.Thread.Sleep(1000);
            app.OnMain(() => start.ShowManualControl());
            app.WaitUntil(() => app.CurrentPage() is ManualControlMain);
            var main = app.OnMain(() => (ManualControlMainViewModel)app.CurrentPage().BindingContext);
            // When control is taken, sub-index 3 of 0x2602 reads 2.
            Assert.Equal(2, AppFixture.Read(drive, 0x2602, 3));
            Run(main, "StartCommand");
            // After START the speedometer rises above 19.5, and sub-index 5 of 0x2602 reads 1.
            app.WaitUntil(() => main.SpeedoMeterMainValue > 19.5f);
            Assert.Equal(1, AppFixture.Read(drive, 0x2602, 5));
            // Setting the slider to 300 and ending the drag raises the speed above 29.5, so 300 on
            // the slider shows as about 30.
            app.OnMain(() => main.ProgressBarValue = 300);
            Run(main, "DragCompletedCommand");
            app.WaitUntil(() => main.SpeedoMeterMainValue > 29.5f);
            Run(main, "ReverseCommand");
            app.WaitUntil(() => main.SpeedoMeterMainValue < -29.5f);
            // After Reverse, the speed drops below -29.5 and the drive holds -300 at sub-index 6.
            Assert.Equal(-300, AppFixture.Read(drive, 0x2602, 6));
            // Captured before the stop. The value at sub-index 10 must have grown by the time the
            // drive stands still.
            long watchdog = AppFixture.Read(drive, 0x2602, 10);
            Run(main, "StopCommand");
            app.WaitUntil(() => main.SpeedoMeterMainValue == 0);
            // After the stop, sub-index 5 is back to 0, the opposite of its value after START.
            Assert.Equal(0, AppFixture.Read(drive, 0x2602, 5));
            Assert.True(AppFixture.Read(drive, 0x2602, 10) > watchdog);
            Run(main, "BackCommand");
            app.WaitUntil(() => app.CurrentPage() is ManualControlPage);
        }
    }
}
