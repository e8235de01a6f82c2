/*
 * Chooses the commissioning sequencer for the connected drive and adapts its steps for offline
 * use. The constructor picks the MOTEC sequencer when the drive's product type contains "IOFW6"
 * and the standard one otherwise, and rethrows any failure. GetView asks the chosen sequencer for
 * a step and disables the online-only controls on positions 0, 3 and 8. It also relays the
 * sequencer's progress notification to its own subscribers. Because MOTEC reports its end step as
 * position 6, that position is treated as 8 while it is adjusted and then restored.
 */
using System;
using System.Threading.Tasks;
using SmartKeyPad.Model;
using SmartKeyPad.PresentationLayer.ViewModel;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    public class i500OfflineCommissioningSequencer : ICommissioningServiceProvider
    {
        private ICommissioningServiceProvider commissioningSequencer;
        public event EventHandler OnProgressFinished;
        bool isMotec;

        public byte TotalSteps
        {
            get
            {
                // Forwarded, so a MOTEC drive reports that sequencer's fixed 7.
                return commissioningSequencer.TotalSteps;
            }
        }
        
        public i500OfflineCommissioningSequencer()
        {
            try
            {
                // A missing connected drive or product type throws here; the exception is logged
                // and rethrown, so no instance is created.
                if (Service.DriveService.DriveServiceInstance.ConnectedDrive.ProductType.Contains("IOFW6"))
                {
                    commissioningSequencer = new i500MotecCommissioningSequencer();
                    isMotec = true;
                } else {
                    commissioningSequencer = new i500CommissioningSequencer();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Always {0} ", e.Message);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
        public async Task<bool> Close()
        {
            return await commissioningSequencer.Close();
        }
        public i500CommissioningSequencer.CurrentStepInfo GetView(byte position)
        {
            // Keeps a single subscription across calls. DisposeProgressDialog removes it on
            // notification.
            commissioningSequencer.OnProgressFinished -= DisposeProgressDialog;
            commissioningSequencer.OnProgressFinished += DisposeProgressDialog;
            // Stays null if the wrapped GetView throws; that exception is logged below and null is
            // returned.
            i500CommissioningSequencer.CurrentStepInfo viewInfo = null;

            try
            {
                viewInfo = commissioningSequencer.GetView(position);

                if (viewInfo != null)
                {
                    //if application type is MOTEC positions 6 and 8 are removed 
                    //so needs to be manipulated accordingly
                    if (isMotec && viewInfo.Position == 6)
                    {
                        // For example, a MOTEC step that comes back as 6 is the
                        // end-of-commissioning step, so it is renumbered 8 to reach case 8 below.
                        // On a non-MOTEC drive, position 6 is left alone.
                        viewInfo.Position = 8;
                    }

                    //if position type is STEP1 or STEP3 Or LOADSETTINGS by default it will be offline mode
                    //so reset all the UI Elements as per offline mode requirement
                    if (viewInfo.Position == 0 || viewInfo.Position == 8 || viewInfo.Position == 3)
                    {
                        // Each cast assumes the sequencer returns that view model type for the
                        // position. A null view model makes the property set throw, and a
                        // different type makes the cast throw; either exception is caught below
                        // and viewInfo is returned with whatever changes were already made.
                        switch (viewInfo.Position)
                        {
                            case 0:
                                Console.WriteLine("Load default settings instantiation");
                                var ViewModelntiationdata1 = (CommissioningLoadDefaultSettingsViewModel)viewInfo.viewModel;
                                ViewModelntiationdata1.IsLoadButtonEnabled = false;
                                ViewModelntiationdata1.OnlineLabelVisibility = true;
                                // The colour is set as a string name, alongside disabling the
                                // button.
                                ViewModelntiationdata1.LoadButtonColor = "Gray";
                                break;
                            case 8:
                                Console.WriteLine("End of commissioning instantiation");
                                var ViewModelntiationdata2 = (CommissioningEndViewModel)viewInfo.viewModel;
                                ViewModelntiationdata2.IsSaveButtonEnabled = false;
                                ViewModelntiationdata2.OnlineLabelVisibility = true;
                                ViewModelntiationdata2.SaveButtonColor = "Gray";
                                break;
                            case 3:
                                var ViewModelntiationdata3 = (CommissioningMotorControlModeViewModel)viewInfo.viewModel;
                                ViewModelntiationdata3.OpacityValue = 0.5;
                                ViewModelntiationdata3.OnlineLabelVisibility = true;
                                ViewModelntiationdata3.IsHighSpeedAccuracy = false;
                                break;
                        }
                    }

                    //after removing the page temporarily for the MOTEC ...we need to reset the view info pages
                    if (isMotec && viewInfo.Position == 8)
                    {
                        // Restores the MOTEC position so the caller receives the number it asked
                        // for.
                        viewInfo.Position = 6;
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return viewInfo;
        }

        private void DisposeProgressDialog(object sender, EventArgs e)
        {
            // GetView removes the handler before adding it, so at most one subscription exists.
            // This handler drops it after relaying, and the next GetView subscribes again.
            OnProgressFinished?.Invoke(this, EventArgs.Empty);
            commissioningSequencer.OnProgressFinished -= DisposeProgressDialog;
        }
    }
}
