/*
 * Supplies commissioning step views for the MOTEC variant by wrapping an
 * i500CommissioningSequencer and replacing two of its steps. Position 5 builds a limits-and-times
 * page here, position 6 returns the wrapped sequencer's step 8 relabelled as 6, and every other
 * position passes through unchanged. For the local page, a view model is created, an asynchronous
 * read of four drive parameters is started, and a getter is registered for each bound property
 * name. Tapping an edit button opens the parameter editor and subscribes to one MessagingCenter
 * notification, which refreshes the edited value and then unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using SmartKeyPad.Model;
using SmartKeyPad.PresentationLayer.View;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using SmartKeyPad.Utility;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// I500 MOTEC commissioning sequencer.
    /// </summary>
    public class i500MotecCommissioningSequencer : ICommissioningServiceProvider
    {
        /// <summary>
        /// The i500 commissioning sequencer instance is premarily used to instantiate and
        /// contains the number of commissioning steps for I500 commissioning story.
        /// </summary>
        private i500CommissioningSequencer i500CommissioningSequencerInstance;

        /// <summary>
        /// The total steps.
        /// </summary>
        private byte totalSteps = 7;

        /// <summary>
        /// The limits and times view model.
        /// This is used to instantiate the object values of the Limits&Times VM.
        /// </summary>
        CommissioningLimitsAndTimesViewModel limitsAndTimesViewModel;
        /// <summary>
        /// The new commissioning step.
        /// A property instance of the CurrentStepInfo same used in i500 commissioning Sequencer
        /// but encapsulated only to be used for MOTEC commissioning workflow.
        /// </summary>
        i500CommissioningSequencer.CurrentStepInfo NewCommissioningStep;

        /// <summary>
        /// Occurs on on progress finished.
        /// </summary>
        public event EventHandler OnProgressFinished;

        /// <summary>
        /// Dispose Progress Dialog 
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Handler.</param>
        private void DisposeProgressDialog(object sender, EventArgs e)
        {
            // Relays the wrapped sequencer's completion to this class's subscribers, then removes
            // one subscription. GetView adds a subscription on every pass-through call, so several
            // calls with no notification in between leave several subscriptions behind.
            OnProgressFinished?.Invoke(this, EventArgs.Empty);
            i500CommissioningSequencerInstance.OnProgressFinished -= DisposeProgressDialog;
        }

        /// <summary>
        /// i500 MOTEC commissioning sequencer constructor
        /// </summary>
        public i500MotecCommissioningSequencer()
        {
            // If the wrapped constructor throws, the error is only logged and the field stays
            // null. Close and every GetView position except 5 then throw NullReferenceException.
            try
            {
                i500CommissioningSequencerInstance = new i500CommissioningSequencer();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception occurred at i500Commissioning Sequencer() ctor :=>  {0}", e.Message);
            }
        }

        /// <summary>
        /// Gets the total steps.
        /// </summary>
        /// <value>The total steps.</value>
        public byte TotalSteps
        {
            get
            {
                // Returns the fixed 7 stored in totalSteps; the value is not read from the wrapped
                // sequencer.
                return totalSteps;
            }

        }

        /// <summary>
        /// Close this instance.
        /// </summary>
        public async Task<bool> Close()
        {
            // Closing is delegated entirely; the locally built limits-and-times view model gets no
            // cleanup here.
            return await i500CommissioningSequencerInstance.Close();
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <returns>The view.</returns>
        /// <param name="position">Position.</param>
        public i500CommissioningSequencer.CurrentStepInfo GetView(byte position)
        {
            byte castPosition = (byte)position;
            // For example, position 5 is built locally, position 6 becomes wrapped step 8, and
            // position 2 is wrapped step 2 as is.
            switch (castPosition)
            {
                case 5:
                    {
                        var currentView = new CommissioningLimitsAndTimes();

                        // NextCommand is null, so this step supplies no next-step command of its
                        // own.
                        NewCommissioningStep = new i500CommissioningSequencer.CurrentStepInfo()
                        {
                            NextCommand = null,
                            contentView = currentView,
                            currentStepTitle = LocalisedString.TXT_LIMITS_AND_TIMES,
                            currentStep = i500CommissioningSequencer.IsTransitionEnable.MIDDLE
                        };
                        // Carries the MOTEC step number 5 in the returned info.
                        NewCommissioningStep.Position = castPosition;

                        // Returns null if building the view model throws, in which case the step
                        // has no view model.
                        var limitsAndTimes = InstantiateLimitsandTimesDelegate();

                        NewCommissioningStep.viewModel = limitsAndTimes;


                        CommissioningServicei500.ClearList();

                        return NewCommissioningStep;
                    }

                case 6:
                    {
                        // Subscribing before the request means a completion raised while the
                        // wrapped GetView is running is still relayed.
                        i500CommissioningSequencerInstance.OnProgressFinished += DisposeProgressDialog;
                        castPosition = 8; //Pass on the position to the i500 Sequencer to display End Of Commissioning
                        var endContentView = i500CommissioningSequencerInstance.GetView(castPosition);
                        // Relabelling keeps the caller's own position, so a request for MOTEC step
                        // 6 comes back numbered 6 even though it is the wrapped sequencer's
                        // end-of-commissioning step.
                        endContentView.Position = 6;  //Override the position with the MOTEC step
                        return endContentView;
                    }


                default:
                    i500CommissioningSequencerInstance.OnProgressFinished += DisposeProgressDialog;
                    // The returned info keeps whatever Position the wrapped sequencer set.
                    return i500CommissioningSequencerInstance.GetView(castPosition);
            }
        }

        /// <summary>
        /// Instantiates all the properties of ViewModel from this method
        /// </summary>
        SmartKeyPad.Model.SmartKeyPadBaseModel InstantiateLimitsandTimesDelegate()
        {
            // A new dictionary is created on every call, so every ContainsKey guard below passes
            // and each of the ten keys is added once.
            Dictionary<string, PropertyHandler<object>> dictlimitsAndTimesViewModelToDisplayValues = new Dictionary<string, PropertyHandler<object>>();
            Console.WriteLine("InstantiateLimitsandTimesDelegate called.");

            try
            {
                // Every call replaces the field, so OnUpdateSingleMotorParameter and the read
                // callback update only the most recently built page.
                limitsAndTimesViewModel = new CommissioningLimitsAndTimesViewModel();
                // The command parameter is the tapped button's name. A name that is not recognised
                // yields null, and no editor opens.
                limitsAndTimesViewModel.EditImageCommand = new Command<string>(async (p) =>
                {
                    SmartKeyPad.Model.ParameterGroupListItem parameterGroupListItem = getParameterGroupListItemObj(p);

                    if (parameterGroupListItem != null)
                    {
                        // OnUpdateSingleMotorParameter removes this subscription after its first
                        // message, so the subscription is renewed on each tap before the editor
                        // opens.
                        MessagingCenter.Subscribe<ParameterSetAnalogValuePage, string>(this, "Commissioning Parameters notify", OnUpdateSingleMotorParameter);
                        ParameterGroupViewModel parameterGroupViewModel = new ParameterGroupViewModel();
                        // Depends on NewCommissioningStep, which GetView case 5 assigns before
                        // this method runs. A later case-5 call replaces it, and the editor then
                        // opens on the newer view's navigation.
                        await parameterGroupViewModel.ShowSelectedItemPage(NewCommissioningStep.contentView.Navigation, parameterGroupListItem);
                    }

                });

                // When the read finishes, the callback copies the four values into the view model
                // and raises this class's OnProgressFinished directly, not through the wrapped
                // sequencer.
                CommissioningServicei500.ReadMotecLimitsTimes(() =>
                {
                    limitsAndTimesViewModel.MinfreqValue = CommissioningServicei500.ValueforMinimumFrequency;
                    limitsAndTimesViewModel.MaxfreqValue = CommissioningServicei500.ValueforMaximumFrequency;
                    limitsAndTimesViewModel.AccTimeValue = CommissioningServicei500.ValueforMotecAccelerationTime;
                    // With ramp stop, the first image is chosen and the deceleration time is shown
                    // and filled. Any other stop method picks the second image and hides the
                    // deceleration time, leaving DeceTimeValue unchanged.
                    if (CommissioningServicei500.StopMethod.Equals(LocalisedString.TXT_RAMP_STOP))
                    {
                        limitsAndTimesViewModel.LimitsTimesImage = "ic_limit_and_time.png";
                    }
                    else
                    {
                        limitsAndTimesViewModel.LimitsTimesImage = "ic_limit_and_time_2.png";
                    }
                    if (CommissioningServicei500.StopMethod.Equals(LocalisedString.TXT_RAMP_STOP))
                    {
                        limitsAndTimesViewModel.DecelerationTimeVisibility = true;
                        limitsAndTimesViewModel.DeceTimeValue = CommissioningServicei500.ValueforMotecDecelerationTime;
                    }
                    else
                    {
                        limitsAndTimesViewModel.DecelerationTimeVisibility = false;
                    }
                    // Raised only after every property has been set, so listeners see the complete
                    // page.
                    OnProgressFinished?.Invoke(this, EventArgs.Empty);
                });

                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("MinfreqValue"))
                {
                    // The lambda reads CommissioningServicei500 when it is called, not when it is
                    // registered, so each handler returns the value current at that moment.
                    PropertyHandler<object> LabelminfreqValue = new PropertyHandler<object>(() =>
                    {
                        return CommissioningServicei500.ValueforMinimumFrequency;
                    });

                    dictlimitsAndTimesViewModelToDisplayValues.Add("MinfreqValue", LabelminfreqValue);
                }
                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("MaxfreqValue"))
                {
                    PropertyHandler<object> LabelmaxfreqValue = new PropertyHandler<object>(() =>
                    {
                        return CommissioningServicei500.ValueforMaximumFrequency;
                    });
                    dictlimitsAndTimesViewModelToDisplayValues.Add("MaxfreqValue", LabelmaxfreqValue);
                }
                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("AccTimeValue"))
                {
                    PropertyHandler<object> LabelAccTimeValue = new PropertyHandler<object>(() =>
                    {
                        return CommissioningServicei500.ValueforMotecAccelerationTime;
                    });
                    dictlimitsAndTimesViewModelToDisplayValues.Add("AccTimeValue", LabelAccTimeValue);
                }
                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("DeceTimeValue"))
                {
                    PropertyHandler<object> LabelDeceTimeValue = new PropertyHandler<object>(() =>
                    {
                        return CommissioningServicei500.ValueforMotecDecelerationTime;
                    });

                    dictlimitsAndTimesViewModelToDisplayValues.Add("DeceTimeValue", LabelDeceTimeValue);
                }
                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("LimitsTimesImage"))
                {
                    PropertyHandler<object> ImageLimitsAndTimes = new PropertyHandler<object>(() =>
                    {
                        string stopMethod = CommissioningServicei500.StopMethod;
                        // A null stop method yields a null image name here. The visibility handler
                        // below uses string.Equals instead, which treats null as not ramp stop and
                        // returns false.
                        if (stopMethod == null)
                        {
                            return null;
                        }
                        if (stopMethod.Equals(LocalisedString.TXT_RAMP_STOP))
                        {
                            return "ic_limit_and_time.png";
                        }
                        return "ic_limit_and_time_2.png";
                    });
                    dictlimitsAndTimesViewModelToDisplayValues.Add("LimitsTimesImage", ImageLimitsAndTimes);
                }
                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("DecelerationTimeVisibility"))
                {
                    PropertyHandler<object> BindDecelerationTime = new PropertyHandler<object>(() =>
                    {
                        if (string.Equals(CommissioningServicei500.StopMethod, LocalisedString.TXT_RAMP_STOP))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });

                    dictlimitsAndTimesViewModelToDisplayValues.Add("DecelerationTimeVisibility", BindDecelerationTime);
                }

                //General
                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("Minfreqdata"))
                {
                    // These entries pair a parameter address with its display label from
                    // SettingsService. The same four addresses appear in
                    // getParameterGroupListItemObj and OnUpdateSingleMotorParameter, so all three
                    // places must stay in step.
                    PropertyHandler<object> LabelMinfreqdata = new PropertyHandler<object>(() =>
                    {
                        return
                        new i500CommissioningSequencer.LimitsAndTimesData
                        {
                            labelAddress = Service.SettingsService.GetDisplayStringForAddress("2915:0"),
                            address = "2915:0"
                        };

                    });
                    dictlimitsAndTimesViewModelToDisplayValues.Add("Minfreqdata", LabelMinfreqdata);

                }
                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("Maxfreqdata"))
                {
                    PropertyHandler<object> LabelMaxfreqdata = new PropertyHandler<object>(() =>
                    {
                        return
                        new i500CommissioningSequencer.LimitsAndTimesData
                        {
                            labelAddress = Service.SettingsService.GetDisplayStringForAddress("2916:0"),
                            address = "2916:0"
                        };

                    });
                    dictlimitsAndTimesViewModelToDisplayValues.Add("Maxfreqdata", LabelMaxfreqdata);

                }
                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("AccTimedata"))
                {
                    PropertyHandler<object> LabelAccTimedata = new PropertyHandler<object>(() =>
                    {
                        return
                        new i500CommissioningSequencer.LimitsAndTimesData
                        {
                            labelAddress = Service.SettingsService.GetDisplayStringForAddress("291D:1"),
                            address = "291D:1"
                        };

                    });
                    dictlimitsAndTimesViewModelToDisplayValues.Add("AccTimedata", LabelAccTimedata);

                }
                if (!dictlimitsAndTimesViewModelToDisplayValues.ContainsKey("DeceTimedata"))
                {
                    PropertyHandler<object> LabelDeceTimedata = new PropertyHandler<object>(() =>
                    {
                        return
                        new i500CommissioningSequencer.LimitsAndTimesData
                        {
                            labelAddress = Service.SettingsService.GetDisplayStringForAddress("291D:2"),
                            address = "291D:2"
                        };

                    });
                    dictlimitsAndTimesViewModelToDisplayValues.Add("DeceTimedata", LabelDeceTimedata);

                }
                // Hands all ten handlers, keyed by property name, to the view model.
                limitsAndTimesViewModel.SetDictionaryLimitsAndTimes<object>(dictlimitsAndTimesViewModelToDisplayValues);
                Console.WriteLine("\n\n\n ---------------Successful LIMITS&TIMES Delegate Instantiation------------\n\n\n");
                return limitsAndTimesViewModel;
            }
            catch (Exception e)
            {
                // Any exception, including one raised while starting the read, returns null, so
                // the step carries no view model.
                Console.WriteLine("Exception @ Instantiation in Delegate " + e.Message);
                return null;
            }
        }
        /// <Summary>
        /// To Create Object for Parameter Group List Item Return it to GetObject
        /// </Summary>
        SmartKeyPad.Model.ParameterGroupListItem getParameterGroupListItemObj(string buttonNameTapped)
        {
            SmartKeyPad.Model.ParameterGroupListItem returnedParameterGroupListItem = null;
            // Only these four button names are recognised; any other name returns null.
            switch (buttonNameTapped)
            {
                case "MinimumFrequencyButton":
                    // The short form such as "2915:0" is used for lookup and for matching
                    // notifications, while the padded form "0x2915:000" is the displayed address.
                    returnedParameterGroupListItem = SetValuesOfParameters("2915:0", "0x2915:000", "Minimum frequency");
                    break;
                case "MaximumFrequencyButton":
                    returnedParameterGroupListItem = SetValuesOfParameters("2916:0", "0x2916:000", "Maximum frequency");
                    break;
                case "AccelerationTime1Button":
                    returnedParameterGroupListItem = SetValuesOfParameters("291D:1", "0x291D:001", "AccelerationTime1");
                    break;
                case "DecelerationTime1Button":
                    returnedParameterGroupListItem = SetValuesOfParameters("291D:2", "0x291D:002", "DecelerationTime1");
                    break;
            }
            return returnedParameterGroupListItem;
        }
        /// <Summary>
        /// Set Values of Corresponding Parameters as per required i.e RelVOLt , MinFreqency etc
        /// </Summary>
        SmartKeyPad.Model.ParameterGroupListItem SetValuesOfParameters(string address, string labelAddress, string labelParameterName)
        {
            // Every item is an editable linear value with the edit icon. Only the address, the
            // label address and the parameter name differ between buttons.
            var parameterGroupListItem = new SmartKeyPad.Model.ParameterGroupListItem
            {
                Address = address,
                EditType = ParameterEditType.Editable,
                ImageName = "ic_select_edit.png",
                IsEditable = true,
                LabelAddress = labelAddress,
                LabelParameterName = labelParameterName,
                LabelParameterSubName = " ",
                LabelParameterValue = getLabelParamValue(),
                ParameterType = SmartKeyPad.Model.Parser.ParameterTypes.LinearValue
            };
            return parameterGroupListItem;
        }
        /// <Summary>
        /// Get the initial value shown for that Parameter 
        /// </Summary>
        string getLabelParamValue()
        {
            // Every parameter starts with the fixed text "100.0", whatever its address.
            return "100.0";
        }

        /// <Summary>
        /// Whenever a Value of Particular Parameter is changed on a Device when System is Online
        /// Then Automatically this Event will be triggered and it will call i500 ReadValue() of that Parameter
        /// and Will Update It in UI
        /// </Summary>
        void OnUpdateSingleMotorParameter(ParameterSetAnalogValuePage s, string val)
        {
            // The message carries the short address. For example, "291D:2" refreshes the
            // deceleration time from CommissioningServicei500. An unknown address changes nothing
            // but still unsubscribes below.
            if (val == "2915:0")
            {
                limitsAndTimesViewModel.MinfreqValue = CommissioningServicei500.ValueforMinimumFrequency;
            }
            else if (val == "2916:0")
            {
                limitsAndTimesViewModel.MaxfreqValue = CommissioningServicei500.ValueforMaximumFrequency;
            }
            else if (val == "291D:1")
            {
                limitsAndTimesViewModel.AccTimeValue = CommissioningServicei500.ValueforMotecAccelerationTime;
            }
            else if (val == "291D:2")
            {
                limitsAndTimesViewModel.DeceTimeValue = CommissioningServicei500.ValueforMotecDecelerationTime;
            }
            // Unsubscribing after any message means later notifications are ignored until the next
            // edit tap subscribes again.
            MessagingCenter.Unsubscribe<ParameterSetAnalogValuePage, string>(this, "Commissioning Parameters notify");
        }
    }
}
