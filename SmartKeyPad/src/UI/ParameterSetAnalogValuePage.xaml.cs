/*
 * Edits one numeric parameter through a text box, a slider and press-and-hold plus and minus
 * buttons, then writes the value on accept. The constructor builds the view model from the passed
 * model, sets the slider range and wires the events. OnAppearing attaches the text and slider
 * handlers and places the slider at the current value. handleTextChanged and slider2ValueChanged
 * keep text and slider in step by converting between display units and raw slider positions, and
 * each unhooks handlers around its own writes so a write does not bounce back. isEnterdValueValid
 * checks ranges and records, in isValueInvalid and currValidSliderValue, the state that the plus
 * and minus timer callbacks and the slider placement rely on.
 */
namespace SmartKeyPad.UI {
    using Acr.UserDialogs;
    using SmartKeyPad.Model;
    using SmartKeyPad.Model.Parser;
    using SmartKeyPad.Service;
    using SmartKeyPad.Util;
    using SmartKeyPad.Utility;
    using SmartKeyPad.ViewModel;
    using System;
    using System.Globalization;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Parameter Set analog value page.
    /// </summary>
    public partial class ParameterSetAnalogValuePage : ContentPage {
        /// <summary>
        /// View model to hold view properties
        /// </summary>
        private ParameterSetLinearValueViewModel viewModel;

        /// <summary>
        /// Boolean flag set of button plus is pressed
        /// </summary>
        private bool buttonPlusPressed;

        /// <summary>
        /// Boolean flag set of button minus is pressed
        /// </summary>
        private bool buttonMinusPressed;

        /// <summary>
        /// Flag that keeps the accept action from running twice at the same time.
        /// </summary>
        private bool isFirst;

        /// <summary>
        /// Valid slider value.
        /// </summary>
        private decimal currValidSliderValue;

        /// <summary>
        /// String to be set as value text when valid data is entered.
        /// </summary>
        private string tempString;

        /// <summary>
        /// Is Value of textbox is Invalid?
        /// </summary>
        private bool isValueInvalid;

        /// <summary>
        /// Is Value of button plus or minus clicked
        /// </summary>
        private bool isPlusOrMinusClicked;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SmartKeyPad.UI.ParameterSetAnalogValuePage" /> class.
        /// </summary>
        /// <param name="dataModel">Data model.</param>
        public ParameterSetAnalogValuePage(object dataModel)
        {
            this.InitializeComponent();
            // On iOS the page content is inset by the shared padding from ApplicationUtility.
            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = ApplicationUtility.PaddingMargin;
            }

            // initData runs before the view model exists; it only sets the accept button text and
            // the iOS focus scrolling, so it needs nothing from the model.
            this.initData();

            // A model of another type leaves viewModel null, and every later step dereferences it,
            // so callers must pass a ParameterSetLinearValueModel.
            var model = dataModel as ParameterSetLinearValueModel;
            if (model != null)
            {
                this.viewModel = new ParameterSetLinearValueViewModel(this.Navigation, model);
            }

            // With equal bounds there is no range to slide over, so the slider is disabled and its
            // Minimum and Maximum are left unchanged.
            if (this.viewModel.SliderMaxVal == this.viewModel.SliderMinVal)
            {
                this.viewModel.IsSliderEnabled = false;
            }
            else
            {
                // The Xamarin.Forms slider rejects a Minimum that is not below its Maximum, and it
                // starts at 0..1, so the order of the two assignments matters. For a range such as
                // -5..0.5 the Minimum goes first, since -5 is below the current Maximum of 1. For
                // a range such as 2..10, setting Minimum 2 first would pass the current Maximum,
                // so Maximum is raised to 10 before Minimum moves to 2.
                if (this.viewModel.SliderMaxVal < 1)
                {
                    this.SliderComponent.Minimum = this.viewModel.SliderMinVal;
                    this.SliderComponent.Maximum = this.viewModel.SliderMaxVal;
                }
                else
                {
                    this.SliderComponent.Maximum = this.viewModel.SliderMaxVal;
                    this.SliderComponent.Minimum = this.viewModel.SliderMinVal;
                }
            }

            // From here on, the XAML bindings read from this view model.
            this.BindingContext = this.viewModel;
            // Returns focus to an empty text box after a plus or minus press; see
            // ValueTextBox_Unfocused.
            this.valueTextBox.Unfocused += this.ValueTextBox_Unfocused;

            // Only non-float parameters get the disappearing cleanup, the press-and-hold buttons
            // and the slider tap; float parameters are edited through the text box alone.
            if (!this.viewModel.IsFloat)
            {
                // Removes the slider handler that OnAppearing adds, so repeated appearances do not
                // stack it.
                this.Disappearing += this.handleDisappearing;
                if (this.viewModel.IsSliderVisible == true)
                {
                    TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                    // Pressed starts a 100 ms repeating timer, and Released clears the flag that
                    // the timer callback returns, which ends the repetition.
                    this.buttonMinus.Pressed += this.buttonMinusClicked;
                    this.buttonPlus.Pressed += this.buttonPlusClicked;

                    this.buttonMinus.Released += this.buttonMinusReleased;
                    this.buttonPlus.Released += this.buttonPlusReleased;

                    // A tap on the slider takes focus from the text box, which hides the keyboard
                    // and lets the unfocus handlers run.
                    tapGesture.Tapped += this.sliderTapped;
                    this.SliderComponent.GestureRecognizers.Add(tapGesture);
                }
            }

            NavigationPage.SetHasNavigationBar(this, false);
            // Arms the accept button; buttonAcceptClicked clears this flag while it runs.
            this.isFirst = true;
        }


        /// <summary>
        /// Method  called when unfocus is called.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">FocusEventArgs</param>
        private void ValueTextBox_Unfocused(object sender, FocusEventArgs e)
        {
            // A plus or minus press can take focus from the text box. If the box was empty at that
            // moment, focus is put back so the user fills it in. The flag is cleared so that only
            // the first unfocus after a press is handled this way.
            if (this.isPlusOrMinusClicked)
            {
                this.isPlusOrMinusClicked = false;
                if (string.IsNullOrEmpty(this.valueTextBox.Text))
                {
                    this.valueTextBox.Focus();
                }
            }
        }

        /// <summary>
        /// Handles the disappearing.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void handleDisappearing(object sender, EventArgs e)
        {
            // Uses the same IsFloat and IsSliderVisible conditions as OnAppearing, so the handler
            // is removed exactly when it was added.
            if (!this.viewModel.IsFloat)
            {
                if (this.viewModel.IsSliderVisible == true)
                {
                    this.SliderComponent.ValueChanged -= this.slider2ValueChanged;
                }
            }
        }

        /// <summary>
        /// Called when control is loaded.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            string strParamValue;
            // The slider and range setup below applies only to non-float parameters; float
            // parameters only get the text validator.
            if (!this.viewModel.IsFloat)
            {
                LxdObject lxdObject = this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj;
                // An untouched page has the slider at 0 and a text box that has never held text.
                // The box is then shown as 0, except during a simulation for a parameter without a
                // default value, where it stays empty.
                if (this.SliderComponent.Value == 0 && this.valueTextBox.Text == null)
                {
                    if (!ApplicationUtility.IsSimulationInProgress || lxdObject.defaultValue != null) {
                        this.valueTextBox.Text = this.SliderComponent.Value.ToString();
                    }
                }

                // Attached on every appearance because handleDisappearing removes it on every
                // disappearance.
                if (this.viewModel.IsSliderVisible == true)
                {
                    this.SliderComponent.ValueChanged += this.slider2ValueChanged;
                }

                // Read-only parameters never get the text validator, so their text is left as
                // bound.
                if (this.viewModel.IsEnabledForEditing)
                {
                    this.valueTextBox.TextChanged += this.handleTextChanged;
                }

                // Time related parameters are not set to the slider here.
                string unit = lxdObject.GetUnit();
                // This condition lets through every data type except UNSIGNED_64, and lets
                // UNSIGNED_64 through only when its unit is none of s, ms, µs or ns; FLOAT_32 is
                // excluded by the next check.
                if ((lxdObject.dataType.ArrValue != GCIParameterDataType.UNSIGNED_64) || (!unit.Equals("s") && !unit.Equals("ms") && !unit.Equals("µs") && !unit.Equals("ns")))
                {
                    if (lxdObject.dataType.ArrValue != GCIParameterDataType.FLOAT_32)
                    {
                        strParamValue = this.viewModel.SliderValueText;
                        // Seeds NewValueText with the current text, so pressing accept without any
                        // edit sends the value that is shown.
                        this.viewModel.ParameterSetLinearValueModel.NewValueText = this.viewModel.SliderValueText;
                        if (!string.IsNullOrEmpty(strParamValue))
                        {
                            // The slider is first moved to its maximum, and the real position is
                            // set on the next timer tick, so that position is a separate change
                            // that slider2ValueChanged, attached above, handles.
                            this.SliderComponent.Value = this.viewModel.SliderMaxVal;
                            Device.StartTimer(
                                TimeSpan.FromMilliseconds(1), () =>
                                {
                                    // slider2ValueChanged rewrites the text from the slider
                                    // position, and the next line puts the original string back
                                    // into the view model, so the display keeps the stored value
                                    // rather than one rounded through the slider. Returning false
                                    // makes the timer run only once.
                                    this.setValueToSlider(Convert.ToDecimal(strParamValue));
                                    this.viewModel.SliderValueText = strParamValue;
                                    return false;
                                });
                        }
                    }
                }

                // Marks a stored value that is already outside the range. For example, with a
                // maximum of "100" and a value of "150", the text turns red and
                // currValidSliderValue becomes 100, which the plus and minus callbacks then step
                // from.
                string currentValueText = this.viewModel.SliderValueText;
                if (this.viewModel.SliderMaxValText != null && this.viewModel.SliderMinValText != null && !string.IsNullOrEmpty(currentValueText))
                {
                    if (Convert.ToDecimal(currentValueText) > Convert.ToDecimal(this.viewModel.SliderMaxValText))
                    {
                        this.valueTextBox.TextColor = Color.Red;
                        this.isValueInvalid = true;
                        this.currValidSliderValue = Convert.ToDecimal(this.viewModel.SliderMaxValText);
                    }

                    // Below the minimum, the nearest valid value recorded is the minimum instead.
                    if (Convert.ToDecimal(currentValueText) < Convert.ToDecimal(this.viewModel.SliderMinValText))
                    {
                        this.valueTextBox.TextColor = Color.Red;
                        this.isValueInvalid = true;
                        this.currValidSliderValue = Convert.ToDecimal(this.viewModel.SliderMinValText);
                    }
                }
            }
            else
            {
                // Float parameters have no slider to sync, so only the text validator is attached.
                if (this.viewModel.IsEnabledForEditing)
                {
                    this.valueTextBox.TextChanged += this.handleTextChanged;
                }
            }
        }

        /// <summary>
        /// Initializing Content
        /// </summary>
        private void initData()
        {
            // The accept label is taken from the localised strings.
            this.buttonAccept.Text = LocalisedString.TXT_ACCEPT;

            // On iOS, focusing the box in landscape (height smaller than width) scrolls the
            // content slightly so the keyboard does not cover it. Unfocusing scrolls back to the
            // top.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                this.valueTextBox.Focused += (s, e) =>
                {
                    if (this.Height < this.Width)
                    {
                        this.scrollView.ScrollToAsync(0, 10, true);
                    }
                };    // BC-5737 : To scroll the screen to top to show the keyboard
                      // in landscape mode for iPhone.
                this.valueTextBox.Unfocused += (s, e) =>
                {
                    this.scrollView.ScrollToAsync(0, 0, true);
                };
            }
        }

        /// <summary>
        /// Buttons the accept clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="ea">Event info.</param>
        private async void buttonAcceptClicked(object sender, EventArgs ea)
        {
            // The handler is async void, so a second tap while the first one is awaiting
            // SetParameterValue would run in parallel. The flag makes that second tap return at
            // once. It is set again at the end whatever the outcome.
            if (this.isFirst == false)
            {
                return;
            }

            this.isFirst = false;
            // The value sent is NewValueText, which the text, slider and button handlers keep up
            // to date, not the raw text box content.
            string strValueText = this.viewModel.ParameterSetLinearValueModel.NewValueText;

            bool isParamSet = false;

            // Red text marks a value that the handlers have already rejected, so it is not sent.
            if (!string.IsNullOrEmpty(strValueText) && this.valueTextBox.TextColor != Color.Red)
            {
                // Validated again here, which also refreshes isValueInvalid and
                // currValidSliderValue.
                if (this.isEnterdValueValid(strValueText))
                {
                    isParamSet = await this.SetParameterValue();
                }

                if (isParamSet)
                {
                    // Subscribers are told the address of the parameter only when the write
                    // succeeded.
                    MessagingCenter.Send(this, "Commissioning Parameters notify", this.viewModel.ParameterSetLinearValueModel.Address);
                }

                // Save in GDC file
                if (ApplicationUtility.IsGDCFileOptionSelected)
                {
                    // This save runs whenever a non-empty, non-red value was present, whether or
                    // not the write succeeded.
                    TransferService.TransferServiceSharedInstance.SaveParametersinExistingGDCFile();
                }

                if (ApplicationUtility.IsGDCFileOptionSelected)
                {
                    TransferService.TransferServiceSharedInstance.SaveParametersinExistingGDCFile();
                }
            }

            // This covers an empty value, red text, a failed range check and a failed write: the
            // box is refocused and marked red so the user can correct it.
            if (!isParamSet)
            {
                this.valueTextBox.Focus();
                this.valueTextBox.TextColor = Color.Red;
            }

            this.isFirst = true;
        }

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <returns>The parameter value.</returns>
        public async Task<bool> SetParameterValue()
        {
            // The result is true only when a connected drive accepted the value, and
            // buttonAcceptClicked uses it to decide whether to notify subscribers.
            bool isValueChange = false;
            try
            {
                // Without a connected drive the model's write is not called and the value counts
                // as accepted.
                bool isOk = (DriveService.DriveServiceInstance.ConnectedDrive == null) ? true : await this.viewModel.ParameterSetLinearValueModel.SetParameterValue();
                if (isOk)
                {
                    if (DriveService.DriveServiceInstance.ConnectedDrive == null)
                    {
                        await this.Navigation.PopModalAsync();
                    }
  
                    // With a connected drive, the change is recorded globally in
                    // ApplicationUtility.IsParameterChanged and the result is set to true.
                    if (DriveService.DriveServiceInstance.ConnectedDrive != null)
                    {
                        ApplicationUtility.IsParameterChanged = true;
                        isValueChange = true;
                    }

                    // Closes this modal page after an accepted value.
                    await this.Navigation.PopModalAsync();
                }
                else
                {
                    // The failure alert is queued on the main thread; the method does not wait for
                    // the user to dismiss it.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await UserDialogs.Instance.AlertAsync(LocalisedString.TXT_PARAMETER_SET_VALUE_FAILUAR, null, LocalisedString.TXT_OK_CAMEL_CASE);
                        isValueChange = true;
                    });
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, and the result keeps whatever it held when the
                // exception was thrown.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return isValueChange;
        }

        /// <summary>
        /// Handles the text changed.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The text changed arguments.</param>
        private void handleTextChanged(object sender, TextChangedEventArgs e)
        {
            // The handler rewrites valueTextBox.Text itself, which would raise TextChanged again.
            // It is detached here and reattached before every return.
            this.valueTextBox.TextChanged -= this.handleTextChanged;
            int theCount = 0;
            bool areTooManyDigitsAfterComma = false;
            // Clearing the box of a non-float parameter makes NewValueText empty, so accept
            // refuses it. The slider falls back to its minimum, and its handler is unhooked while
            // it moves so the box is not refilled.
            if (e.NewTextValue == string.Empty && this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj.dataType.ArrValue != GCIParameterDataType.FLOAT_32) // BC - 5493
            {
                this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                decimal currValidSliderVal = Convert.ToDecimal(this.viewModel.SliderMinValText);
                this.currValidSliderValue = currValidSliderVal;

                this.SliderComponent.ValueChanged -= this.slider2ValueChanged;
                this.setValueToSlider(this.currValidSliderValue);
                this.SliderComponent.ValueChanged += this.slider2ValueChanged;
            }
            else if (e.NewTextValue != null)
            {
                // tempString starts as the new text; the float branch edits it, and the integer
                // branch overwrites it once the text is valid.
                this.tempString = e.NewTextValue;
                if (this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj.dataType.ArrValue != GCIParameterDataType.FLOAT_32)
                {
                    // Counts minus signs to reject a second sign or a sign placed after the first
                    // character.
                    foreach (char newChar in e.NewTextValue)
                    {
                        if (newChar == '-')
                        {
                            theCount++;
                        }
                    }

                    // For example, "--5" has two signs and "5-" has a sign at index 1, and both
                    // restore the previous text through SliderValueText.
                    if (theCount > 1 || e.NewTextValue.LastIndexOf('-') > 0) //// Backspace after '-' generates an unneeded '-'. 
                    {
                        this.viewModel.SliderValueText = e.OldTextValue;
                    }

                    // When the current box text matches the pattern from
                    // GetValidCharsForCurrentCulture, the previous text is restored as well.
                    if (System.Text.RegularExpressions.Regex.IsMatch(this.valueTextBox.Text, CommonUtility.GetValidCharsForCurrentCulture()))
                    {
                        this.viewModel.SliderValueText = e.OldTextValue;
                    }

                    // A parameter without decimal places rejects any decimal separator of the
                    // current culture. In German cultures it also rejects a dot, which is accepted
                    // there as an alternative separator.
                    if(this.viewModel.ParameterSetLinearValueModel != null && this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma == 0)
                    {
                        if(e.NewTextValue.Contains(CommonUtility.GetDecimalCharForCurrentCulture().ToString()) || 
                            (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase) && e.NewTextValue.Contains('.'.ToString())))
                        {

                            this.valueTextBox.Text = e.OldTextValue;
                        }
                    }
                    else
                    {
                        // Splitting on the culture separator counts the fraction digits. For
                        // example, with two digits allowed and '.' as separator, "3.145" splits
                        // into "3" and "145"; three fraction digits are too many, so the text
                        // reverts.
                        string[] numberArray = e.NewTextValue.Split(CommonUtility.GetDecimalCharForCurrentCulture());
                        if(numberArray == null || numberArray.Length < 2)
                        {
                            // In a German culture, when the comma did not split the text, a dot is
                            // tried, so "3.14" is checked the same way as "3,14".
                            if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                            {
                                numberArray = e.NewTextValue.Split('.');
                            }
                        }

                        // Three or more parts mean more than one separator, as in "3.1.4".
                        if (numberArray.Length > 2)
                        {
                            areTooManyDigitsAfterComma = true;
                        }

                        if(numberArray.Length == 2 && numberArray[1].Length > this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma)
                        {
                            areTooManyDigitsAfterComma = true;
                        }

                        if (areTooManyDigitsAfterComma)
                        {
                            this.valueTextBox.Text = e.OldTextValue;
                        }
                    }

                    // Checks the box text, which may already have been reverted above. An
                    // out-of-range or unparseable value turns red and moves the slider to the
                    // bound recorded by isEnterdValueValid, with the slider handler unhooked so
                    // the red text stays.
                    if (!areTooManyDigitsAfterComma)
                    {
                        if (!this.isEnterdValueValid(this.valueTextBox.Text))
                        {
                            this.valueTextBox.TextColor = Color.Red;
                            this.isValueInvalid = true;
                            this.SliderComponent.ValueChanged -= this.slider2ValueChanged;
                            this.setValueToSlider(this.currValidSliderValue);
                            this.SliderComponent.ValueChanged += this.slider2ValueChanged;
                        }
                        else
                        {
                            this.isValueInvalid = false;
                            this.tempString = this.valueTextBox.Text;
                            // Parses in the current culture after the German dot-to-comma step,
                            // giving the display value to compare with the slider.
                            decimal d = Convert.ToDecimal(this.ConvertGermanTextWithDotToDouble(this.tempString, this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj));
                            this.valueTextBox.TextColor = Color.Black;

                            // Only a valid value reaches NewValueText, so accept always sends the
                            // last valid entry.
                            this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                            // The slider is moved only when the value differs from the view
                            // model's SliderValue, which avoids a move the slider does not need.
                            if (!string.IsNullOrEmpty(this.valueTextBox.Text) && !d.Equals(this.viewModel.SliderValue) && !this.viewModel.IsFloat && this.viewModel.IsSliderVisible == true)
                            {
                                this.SliderComponent.ValueChanged -= this.slider2ValueChanged;
                                this.setValueToSlider(d);
                                this.SliderComponent.ValueChanged += this.slider2ValueChanged;
                            }
                        }
                    }
                }
                else
                {
                    // FLOAT_32 branch. tempVar keeps the text exactly as typed, and tempString is
                    // the copy reduced to something float.TryParse can read.
                    string tempVar = e.NewTextValue;
                    bool negativeFlag = false;
                    if (e.NewTextValue.Contains(".") || e.NewTextValue.Contains(","))
                    {
                        // Text containing the character that CommonUtility reports as unaccepted
                        // for the culture is reverted. The handler returns early after reattaching
                        // itself.
                        if (e.NewTextValue.Contains(CommonUtility.GetUnacceptedDecimalCharForCurrentCulture().ToString()))
                        {
                            this.valueTextBox.Text = e.OldTextValue;
                            this.valueTextBox.TextChanged += this.handleTextChanged;
                            return;
                        }
                    }

                    // More than one culture decimal separator reverts the text in the same way.
                    if(e.NewTextValue.Split(CommonUtility.GetDecimalCharForCurrentCulture()).Length > 2)
                    {
                        this.valueTextBox.Text = e.OldTextValue;
                        this.valueTextBox.TextChanged += this.handleTextChanged;
                        return;
                    }

                    // A leading '-' or '?' is set aside and turned back into '-' after the suffix
                    // is removed, so a leading '?' ends up parsed as a minus sign.
                    if(tempVar.StartsWith("-") || tempVar.StartsWith("?"))
                    {
                        this.tempString = tempVar.Substring(1);
                        negativeFlag = true;
                    }

                    // Remove the (d|f) suffix from default value.
                    if (tempVar.EndsWith("d", StringComparison.OrdinalIgnoreCase) || tempVar.EndsWith("f", StringComparison.OrdinalIgnoreCase))
                    {
                        // tempString has already lost any leading sign, so only the suffix is cut.
                        // With '.' as separator, "-2.5f" becomes "2.5f", then "2.5", then "-2.5"
                        // below.
                        this.tempString = this.tempString.Substring(0, this.tempString.Length - 1);
                    }

                    if (negativeFlag)
                    {
                        this.tempString = "-" + this.tempString;
                    }

                    // An unparseable value only turns red; the text and NewValueText keep their
                    // previous content.
                    if (!float.TryParse(this.tempString, NumberStyles.Float, CultureInfo.CurrentCulture, out float num))
                    {
                        this.valueTextBox.TextColor = Color.Red;
                    }
                    else
                    {
                        // The parsed float is checked through its current-culture string. The box
                        // gets the typed text back, suffix included, while the handler is still
                        // detached.
                        if(!this.isEnterdValueValid(num.ToString()))
                        {
                            this.valueTextBox.TextColor = Color.Red;
                            this.valueTextBox.Text = tempVar;
                        }
                        else
                        {
                            this.valueTextBox.TextColor = Color.Black;
                            this.valueTextBox.Text = tempVar;
                            // NewValueText keeps the typed text, suffix included, and is set only
                            // when the value is in range.
                            this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                        }
                    }
                }
            }

            // Reattached for the next edit; every path except the early returns above ends here.
            this.valueTextBox.TextChanged += this.handleTextChanged;
        }

        /// <summary>
        /// Set the text value to the slider
        /// </summary>
        /// <param name="valToSet">Value set as input in text box.</param>
        private void setValueToSlider(decimal valToSet)
        {
            // Converts a display value into a slider position, the inverse of slider2ValueChanged.
            // The value is scaled to raw units by Denominator/Numerator, rounded to even, and
            // offset by RawMin. For example, with 12.5, numerator 1 and denominator 10, the raw
            // value is 125; with RawMin 100 it becomes 25.
            if (this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma > 0)
            {
                decimal valueToSet = Math.Round((Convert.ToDecimal(valToSet) * this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj.displayFactor.AttrDenominator) / (this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj.displayFactor.AttrNumerator), MidpointRounding.ToEven) - this.viewModel.RawMin;
                    // A nonzero FactorForSlider makes each slider step cover several raw units.
                    // Continuing the example, a factor of 5 turns 25 into position 5.
                    if (this.viewModel.FactorForSlider != 0)
                    {
                        valueToSet = Math.Round(valueToSet / this.viewModel.FactorForSlider, MidpointRounding.ToEven);
                    }

                    double incrementedVal = Convert.ToDouble(valueToSet);

                    // BC - 5604 : If the value after conversion is higher,
                    // it is directly set as Slider's max value.
                    if (incrementedVal >= this.viewModel.SliderMaxVal)
                    {
                        this.SliderComponent.Value = this.viewModel.SliderMaxVal;
                    }
                    else
                    {
                        this.SliderComponent.Value = incrementedVal;
                    }
            }
            else
            {
                // Without decimal places the display and raw values are the same. For example,
                // with RawMin -10 and factor 2, the value 4 gives 14, and 14 divided by 2 gives
                // position 7.
                decimal minValue = this.viewModel.RawMin;
                decimal currVal = Convert.ToDecimal(valToSet) - minValue;
                if (this.viewModel.FactorForSlider != 0)
                {
                    currVal = Math.Round(currVal / this.viewModel.FactorForSlider);
                }

                double valueToSet = Convert.ToDouble(currVal);

                // BC - 5604 : If the value after conversion is higher,
                // it is directly set as Slider's max value.
                if (valueToSet > this.viewModel.SliderMaxVal)
                {
                    // A position above the slider range is pinned to the maximum, as in the
                    // decimal branch.
                    this.SliderComponent.Value = this.viewModel.SliderMaxVal;
                }
                else
                {
                    this.SliderComponent.Value = valueToSet;
                }
            }
        }

        /// <summary>
        /// Validates whether the entered value is with max value of Logical address
        /// </summary>
        /// <returns><c>true</c> Entered value is valid entry; otherwise, <c>false</c>.</returns>
        /// <param name="enteredValue">Entered value.</param>
        private bool isEnterdValueValid(string enteredValue)
        {
            // Returns whether the text lies within SliderMinValText..SliderMaxValText for the
            // parameter's data type. As side effects it sets isValueInvalid, and for integer types
            // it records in currValidSliderValue the bound that was crossed. handleTextChanged and
            // the plus and minus callbacks rely on both.
            try
            {
                // Empty or whitespace text is never valid.
                if (!string.IsNullOrWhiteSpace(enteredValue))
                {
                    switch (this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj.dataType.ArrValue)
                    {
                        case GCIParameterDataType.INTEGER_8:
                        case GCIParameterDataType.INTEGER_16:
                        case GCIParameterDataType.INTEGER_32:
                        case GCIParameterDataType.UNSIGNED_8:
                        case GCIParameterDataType.UNSIGNED_16:
                        case GCIParameterDataType.UNSIGNED_32:
                        case GCIParameterDataType.UNSIGNED_64:
                            
                            // Integer types that have decimal places are compared as decimals. For
                            // example, with a range of 0.00..10.00, "12.5" fails and records 10.00
                            // as the nearest valid value.
                            if(this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma > 0)
                            {
                                decimal currentValue = Convert.ToDecimal(this.ConvertGermanTextWithDotToDouble(enteredValue, this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj));
                                decimal maxValue = Convert.ToDecimal(this.viewModel.SliderMaxValText);
                                decimal minValue = Convert.ToDecimal(this.viewModel.SliderMinValText);

                                if (currentValue <= maxValue &&
                                currentValue >= minValue)
                                {
                                    this.isValueInvalid = false;
                                    return true;
                                }
                                else
                                {
                                    this.isValueInvalid = true;
                                    if (currentValue < minValue)
                                    {
                                        this.currValidSliderValue = minValue;
                                    }
                                    else if (currentValue > maxValue)
                                    {
                                        this.currValidSliderValue = maxValue;
                                    }

                                    return false;
                                }
                            }
                            else
                            {
                                // Without decimal places the value and both bounds are converted
                                // to long; a bound text that is not a whole number ends in the
                                // FormatException handler below.
                                long currentValue = Convert.ToInt64(this.ConvertGermanTextWithDotToDouble(enteredValue, this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj));
                                long maxValue = Convert.ToInt64(this.viewModel.SliderMaxValText);
                                long minValue = Convert.ToInt64(this.viewModel.SliderMinValText);

                                if (currentValue <= maxValue &&
                                currentValue >= minValue)
                                {
                                    this.isValueInvalid = false;
                                    return true;
                                }
                                else
                                {
                                    this.isValueInvalid = true;
                                    if (currentValue < minValue)
                                    {
                                        this.currValidSliderValue = minValue;
                                    }
                                    else if (currentValue > maxValue)
                                    {
                                        this.currValidSliderValue = maxValue;
                                    }

                                    return false;
                                }
                            }
                            

                        // FLOAT_32 values are compared as doubles, and currValidSliderValue is not
                        // updated for them.
                        case GCIParameterDataType.FLOAT_32:
                            double currentValfloat = Convert.ToDouble(this.ConvertGermanTextWithDotToDouble(enteredValue, this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj));
                            double maxValfloat = Convert.ToDouble(this.viewModel.SliderMaxValText);
                            double minValfloat = Convert.ToDouble(this.viewModel.SliderMinValText);

                            if (currentValfloat <= maxValfloat &&
                            currentValfloat >= minValfloat)
                            {
                                this.isValueInvalid = false;
                                return true;
                            }
                            else
                            {
                                this.isValueInvalid = true;
                                return false;
                            }

                        // Any other data type is reported as invalid.
                        default:
                            break;
                    }
                }

                return false;
            }
            catch (OverflowException ex)
            {
                // A number too large for long or decimal counts as out of range on its sign's
                // side. For example, "-99999999999999999999" records the minimum, and the same
                // digits without a sign record the maximum.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                if (enteredValue != null && enteredValue.StartsWith("-"))
                {
                    decimal minValue = Convert.ToDecimal(this.viewModel.SliderMinValText);
                    this.currValidSliderValue = minValue;
                    return false;
                }
                else
                {
                    decimal maxValue = Convert.ToDecimal(this.viewModel.SliderMaxValText);
                    this.currValidSliderValue = maxValue;
                    return false;
                }
            }
            catch (FormatException ex)
            {
                // Unparseable text such as "-" or "1a" records the minimum as the nearest valid
                // value.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                decimal minValue = Convert.ToDecimal(this.viewModel.SliderMinValText);
                this.currValidSliderValue = minValue;
                return false;
            }
            catch (Exception ex)
            {
                // Any other failure also falls back to the minimum.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                decimal minValue = Convert.ToDecimal(this.viewModel.SliderMinValText);
                this.currValidSliderValue = minValue;
                return false;
            }
        }

        /// <summary>
        /// Handles the pressed event of the plus button.
        /// </summary>
        /// <param name="sender">Represents the object raising the event.</param>
        /// <param name="ea">Represents the event arguments.</param>
        private void buttonPlusClicked(object sender, EventArgs ea)
        {
            // Marks the press for ValueTextBox_Unfocused and keeps the repeating timer alive until
            // Released clears buttonPlusPressed.
            this.isPlusOrMinusClicked = true;
            this.buttonPlusPressed = true;
            this.buttonPlusStartTimer();
        }

        /// <summary>
        /// Start a new timer on press of the plus button.
        /// </summary>
        private void buttonPlusStartTimer()
        {
            // One step is applied every 100 ms while the button is held.
            TimeSpan interval = new TimeSpan(00, 00, 00, 00, 100);
            Device.StartTimer(interval, this.buttonPlusOnTimerCallback);
        }

        /// <summary>
        /// Handles the release event of the plus button.
        /// </summary>
        /// <param name="sender">Sender of the release of the plus button.</param>
        /// <param name="e">E.</param>
        private void buttonPlusReleased(object sender, EventArgs e)
        {
            // The timer stops after its next tick, when the callback returns this false flag.
            this.buttonPlusPressed = false;
        }

        /// <summary>
        /// Action when the timer on press of the plus button expires.
        /// </summary>
        /// <returns><c>true</c> while the plus button is pressed.</returns>
        private bool buttonPlusOnTimerCallback()
        {
            // Applies one step upward per tick; the resulting text change runs handleTextChanged,
            // which validates it and moves the slider. FLOAT_32 and other types fall through
            // unchanged, and the timer simply keeps ticking.
            int digitsAfterComma = this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma;
            GCIParameterDataType type = this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj.dataType.ArrValue;
            switch (type)
            {
                case GCIParameterDataType.INTEGER_8:
                case GCIParameterDataType.INTEGER_16:
                case GCIParameterDataType.INTEGER_32:
                case GCIParameterDataType.UNSIGNED_8:
                case GCIParameterDataType.UNSIGNED_16:
                case GCIParameterDataType.UNSIGNED_32:
                case GCIParameterDataType.UNSIGNED_64:
                    if(this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma > 0)
                    {
                        // The maximum is scaled to whole steps. For example, "1,26" with two
                        // digits gives 126.
                        decimal maxVal = Convert.ToDecimal(this.viewModel.SliderMaxValText);
                        maxVal *= (decimal)Math.Pow(10, digitsAfterComma);
                        try
                        {
                            string strText = this.valueTextBox.Text;

                            if (!string.IsNullOrEmpty(strText))
                            {
                                if (!this.isValueInvalid)
                                {
                                    // The text is read with a dot separator in the invariant
                                    // culture. For example, "1,25" becomes 1.25 and is scaled to
                                    // 125; ++ gives 126, and 126/100 is written back as 1.26 in
                                    // the current culture's format.
                                    strText = strText.Replace(',', '.');
                                    decimal currVal = Convert.ToDecimal(strText, CultureInfo.InvariantCulture) * (decimal)Math.Pow(10, digitsAfterComma);
                                    ++currVal;

                                    // Equivalent to currVal <= maxVal: at the maximum the text
                                    // stays unchanged.
                                    if (currVal == Math.Min(currVal, maxVal))
                                    {
                                        currVal = currVal / (decimal)Math.Pow(10, digitsAfterComma);
                                        this.valueTextBox.Text = currVal.ToString();
                                        this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                    }
                                }
                                else
                                {
                                    // An invalid value is stepped only when it lay below the
                                    // minimum. The text then jumps to the minimum plus one step;
                                    // for example, a minimum of 0.50 with two digits gives 0.51.
                                    // An invalid value above the maximum is left for the minus
                                    // button.
                                    decimal currMaxVal = Convert.ToDecimal(this.viewModel.SliderMaxValText);
                                    decimal currMinVal = Convert.ToDecimal(this.viewModel.SliderMinValText);
                                    if (this.currValidSliderValue == currMinVal)
                                    {
                                        decimal value = currMinVal + (decimal)(1 / Math.Pow(10, digitsAfterComma));
                                        if (value <= currMaxVal && value >= currMinVal)
                                        {
                                            this.valueTextBox.Text = value.ToString();
                                            this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                            this.isValueInvalid = false;
                                        }
                                        else if (Convert.ToDecimal(strText) < currMinVal)
                                        {
                                            this.valueTextBox.Text = this.viewModel.SliderMinValText;
                                            this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                            this.isValueInvalid = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With nothing to step from, the box is focused so the user types
                                // a value.
                                this.valueTextBox.Focus();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // Whole-number parameters step by exactly one.
                        long maxVal = Convert.ToInt64(this.viewModel.SliderMaxValText);

                        string strText = this.valueTextBox.Text;

                        if (!string.IsNullOrEmpty(strText))
                        {
                            if (!this.isValueInvalid)
                            {
                                // For example, "7" becomes 8, which is written only while it does
                                // not exceed the maximum.
                                long val = Convert.ToInt64(strText);
                                ++val;
                                if (val <= maxVal)
                                {
                                    this.valueTextBox.Text = val.ToString();
                                    this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                }
                            }
                            else
                            {
                                // As in the decimal branch, only a value that lay below the
                                // minimum is repaired here: it becomes the minimum plus one, or
                                // the minimum when that sum is out of range.
                                decimal currMaxVal = Convert.ToInt64(this.viewModel.SliderMaxValText);
                                decimal currMinVal = Convert.ToInt64(this.viewModel.SliderMinValText);
                                if (this.currValidSliderValue == Convert.ToDecimal(this.viewModel.SliderMinValText))
                                {
                                    long val = Convert.ToInt64(this.viewModel.SliderMinValText) + 1;
                                    if (val <= currMaxVal && val >= currMinVal)
                                    {
                                        this.valueTextBox.Text = val.ToString();
                                        this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                        this.isValueInvalid = false;
                                    }
                                    else if (Convert.ToInt64(strText) < currMinVal)
                                    {
                                        this.valueTextBox.Text = this.viewModel.SliderMinValText;
                                        this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                        this.isValueInvalid = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.valueTextBox.Focus();
                        }
                    }
                    
                    break;
                default:
                    break;
            }

            // The timer repeats while this returns true, that is, until the button is released.
            return this.buttonPlusPressed;
        }

        /// <summary>
        /// Handles the pressed event of the minus button.
        /// </summary>
        /// <param name="sender">Represents the object raising the event.</param>
        /// <param name="ea">Represents the event arguments.</param>
        private void buttonMinusClicked(object sender, EventArgs ea)
        {
            // Mirrors the plus button: it marks the press and starts the repeating decrement
            // timer.
            this.isPlusOrMinusClicked = true;
            this.buttonMinusPressed = true;
            this.buttonMinusStartTimer();
        }

        /// <summary>
        /// Start a new timer on press of the minus button
        /// </summary>
        private void buttonMinusStartTimer()
        {
            // One step down every 100 ms while the button is held.
            TimeSpan interval = new TimeSpan(00, 00, 00, 00, 100);
            Device.StartTimer(interval, this.buttonMinusOnTimerCallback);
        }

        /// <summary>
        /// Handles the release event of the minus button.
        /// </summary>
        /// <param name="sender">Sender of the release of the minus button.</param>
        /// <param name="e">E.</param>
        private void buttonMinusReleased(object sender, EventArgs e)
        {
            // The timer stops after its next tick, when the callback returns this false flag.
            this.buttonMinusPressed = false;
        }

        /// <summary>
        /// Action when the timer on press of the minus button expires.
        /// </summary>
        /// <returns><c>true</c> while the minus button is pressed.</returns>
        private bool buttonMinusOnTimerCallback()
        {
            // Applies one step downward per tick, the mirror image of buttonPlusOnTimerCallback,
            // with the minimum as the limit.
            int digitsAfterComma = this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma;
            GCIParameterDataType type = this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj.dataType.ArrValue;
            switch (type)
            {
                case GCIParameterDataType.INTEGER_8:
                case GCIParameterDataType.INTEGER_16:
                case GCIParameterDataType.INTEGER_32:
                case GCIParameterDataType.UNSIGNED_8:
                case GCIParameterDataType.UNSIGNED_16:
                case GCIParameterDataType.UNSIGNED_32:
                case GCIParameterDataType.UNSIGNED_64:
                    if(this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma > 0)
                    {
                        // The minimum is scaled to whole steps, so the comparison below works on
                        // integers of the last decimal place.
                        decimal minVal = Convert.ToDecimal(this.viewModel.SliderMinValText);
                        minVal *= (decimal)Math.Pow(10, digitsAfterComma);

                        string strText = this.valueTextBox.Text;
                        if (!string.IsNullOrEmpty(strText))
                        {
                            if (!this.isValueInvalid)
                            {
                                strText = strText.Replace(',', '.');
                                // For example, with one digit, "2,0" becomes 2.0, then 20, and --
                                // gives 19, which is written as 1.9 if it is not below the scaled
                                // minimum.
                                decimal currVal = Convert.ToDecimal(strText, CultureInfo.InvariantCulture) * (decimal)Math.Pow(10, digitsAfterComma);
                                --currVal;

                                if (currVal == Math.Max(currVal, minVal))
                                {
                                    currVal = currVal / (decimal)Math.Pow(10, digitsAfterComma);
                                    this.valueTextBox.Text = currVal.ToString();
                                    this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                }
                            }
                            else
                            {
                                decimal currMaxVal = Convert.ToDecimal(this.viewModel.SliderMaxValText);
                                decimal currMinVal = Convert.ToDecimal(this.viewModel.SliderMinValText);
                                // Only a value that lay above the maximum is repaired: it becomes
                                // the maximum minus one step, or the maximum itself when that step
                                // leaves the range.
                                if (this.currValidSliderValue == currMaxVal)
                                {
                                    decimal value = currMaxVal - (decimal)(1 / Math.Pow(10, digitsAfterComma));
                                    if (value <= currMaxVal && value >= currMinVal)
                                    {
                                        this.valueTextBox.Text = value.ToString();
                                        this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                        this.isValueInvalid = false;
                                    }
                                    else if (Convert.ToDecimal(strText) > currMaxVal)
                                    {
                                        this.valueTextBox.Text = this.viewModel.SliderMaxValText;
                                        this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                        this.isValueInvalid = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.valueTextBox.Focus();
                        }
                    }
                    else
                    {
                        // Whole-number parameters step down by exactly one.
                        long minVal = Convert.ToInt64(this.viewModel.SliderMinValText);

                        string strText = this.valueTextBox.Text;
                        if (!string.IsNullOrEmpty(strText))
                        {
                            if (!this.isValueInvalid)
                            {
                                long val = Convert.ToInt64(this.valueTextBox.Text);
                                --val;
                                // For example, "7" becomes 6, which is written only while it is
                                // not below the minimum.
                                if (val >= minVal)
                                {
                                    this.valueTextBox.Text = val.ToString();
                                    this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                }
                            }
                            else
                            {
                                decimal currMaxVal = Convert.ToDecimal(this.viewModel.SliderMaxValText);
                                decimal currMinVal = Convert.ToDecimal(this.viewModel.SliderMinValText);
                                // A value that lay above the maximum becomes the maximum minus
                                // one, or the maximum itself when that is out of range.
                                if (this.currValidSliderValue == currMaxVal)
                                {
                                    decimal val = currMaxVal - decimal.One;
                                    if (val <= currMaxVal && val >= currMinVal)
                                    {
                                        this.valueTextBox.Text = val.ToString();
                                        this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                        this.isValueInvalid = false;
                                    }
                                    else if (Convert.ToDecimal(strText) > currMaxVal)
                                    {
                                        this.valueTextBox.Text = this.viewModel.SliderMaxValText;
                                        this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                                        this.isValueInvalid = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.valueTextBox.Focus();
                        }
                    }

                    
                    break;
                default:
                    break;
            }

            // The timer repeats while this returns true, that is, until the button is released.
            return this.buttonMinusPressed;
        }

        /// <summary>
        /// Set the Text value and visibility of Text Block dynamically
        /// </summary>
        private void setValueText()
        {
        }

        /// <summary>
        /// Handles the Focus event of ValueTextBox.
        /// </summary>
        /// <param name="sender">Represent the object raising the event.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void handleFocused(object sender, FocusEventArgs e)
        {
            // The box is highlighted while it has focus.
            this.valueTextBox.BackgroundColor = Color.White;
        }

        /// <summary>
        /// Handles Unfocus event on ValueTextBox.
        /// </summary>
        /// <param name="sender">Represent the object raising the event.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void handleUnfocused(object sender, FocusEventArgs e)
        {
            // The highlight is removed when focus leaves the box.
            this.valueTextBox.BackgroundColor = Color.Transparent;
        }

        /// <summary>
        /// Handles Value change event of Slider.
        /// </summary>
        /// <param name="sender">Represent the object raising the event.</param>
        /// <param name="ea">Represents the event argument.</param>
        private void slider2ValueChanged(object sender, EventArgs ea)
        {
            // Writing the box here must not run handleTextChanged, which would move the slider
            // back, so that handler is detached and then reattached at the end of the model
            // branch.
            this.valueTextBox.TextChanged -= this.handleTextChanged;
            // The divisor is ten to the power of one third of the digit count of RawMax. For
            // example, RawMax 65535 has 5 digits, 5/3 is 1, and the divisor is 10.
            int digitCount = this.viewModel.RawMax.ToString().Length / 3;
            int divisor = (int)Math.Pow(10, digitCount);
            Slider slider = sender as Slider;
            if (this.viewModel.ParameterSetLinearValueModel != null)
            {
                if (this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma > 0)
                {
                    decimal rawVal;
                    rawVal = default(decimal);
                    // At the slider's maximum, the raw value is taken straight from RawMax, so the
                    // top end maps exactly even when the factor rounding does not land on it.
                    if (slider.Value == this.viewModel.SliderMaxVal)
                    {
                        rawVal = Convert.ToDecimal(this.viewModel.RawMax);
                    }
                    else
                    {
                        // The position is scaled back to raw units through FactorForSlider and
                        // offset by RawMin, the inverse of setValueToSlider. For example, position
                        // 5 with factor 5 and RawMin 100 gives 125.
                        decimal steptToValue = Convert.ToDecimal(this.getStepValueForScroll(slider.Value, divisor));
                        if (this.viewModel.FactorForSlider != 0)
                        {
                            steptToValue = steptToValue * this.viewModel.FactorForSlider;
                        }
                        
                        rawVal = this.viewModel.RawMin + steptToValue;
                    }

                    if (this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj.displayFactor != null)
                    {
                        DisplayFactor factor = this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj.displayFactor;
                        // The display factor turns raw units into display units. Continuing the
                        // example, numerator 1 and denominator 10 turn 125 into 12.5.
                        rawVal = (rawVal * factor.AttrNumerator) / factor.AttrDenominator;
                    }

                    // Extra decimals are truncated, not rounded. With two digits, 12.5 becomes
                    // 1250/100 = 12.5, and 12.567 would become 12.56.
                    long digits = (long)Math.Pow(10, this.viewModel.ParameterSetLinearValueModel.DigitsAfterComma);
                    rawVal = (Math.Truncate(rawVal * digits) / digits);
                    // Without a connected drive the value is shown in the current culture. With a
                    // drive, the display text is produced by the drive description, so its format
                    // can differ from the one typed by the user.
                    string displayVal = DriveService.DriveServiceInstance.ConnectedDrive != null
                        ? DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(this.viewModel.ParameterSetLinearValueModel.CurrentLxdObj, rawVal)
                        : rawVal.ToString();
                    this.valueTextBox.Text = displayVal;
                    // The derived text is validated, which also refreshes isValueInvalid for the
                    // plus and minus buttons.
                    this.valueTextBox.TextColor = !this.isEnterdValueValid(this.valueTextBox.Text) ? Color.Red : Color.Black;
                    this.viewModel.ParameterSetLinearValueModel.NewValueText = displayVal;
                }
                else
                {
                    // Whole-number path: the position, times FactorForSlider, plus RawMin gives
                    // the value.
                    int digitDecimalCount = this.viewModel.RawMax.ToString().Length / 3;
                    int divisorDecimal = (int)Math.Pow(10, digitDecimalCount);

                    long d = 0;
                    if (slider.Value == this.viewModel.SliderMaxVal)
                    {
                        // Unlike the decimal branch, the maximum position here goes through the
                        // same factor and offset as any other position.
                        d = Convert.ToInt64(slider.Value);
                    }
                    else
                    {
                        d = Convert.ToInt64(this.getStepValueForScroll(slider.Value, divisorDecimal));
                    }

                    if (this.viewModel.FactorForSlider != 0)
                    {
                        d = Convert.ToInt64(d * this.viewModel.FactorForSlider);
                    }

                    // For example, position 7 with factor 2 and RawMin -10 gives 14 - 10 = 4.
                    d = Convert.ToInt64((this.viewModel.RawMin + d));

                    // The value is shown as a plain whole number, and NewValueText below takes the
                    // same text.
                    this.valueTextBox.Text = d.ToString();

                    this.valueTextBox.TextColor = !this.isEnterdValueValid(this.valueTextBox.Text) ? Color.Red : Color.Black;
                    this.viewModel.ParameterSetLinearValueModel.NewValueText = this.valueTextBox.Text;
                }

                this.valueTextBox.TextChanged += this.handleTextChanged;
            }
        }

        /// <summary>
        /// Gets the step value for scroll.
        /// </summary>
        /// <returns>The step value for scroll.</returns>
        /// <param name="oldValue">Old value.</param>
        /// <param name="divisor">Divisor.</param>
        private double getStepValueForScroll(double oldValue, int divisor)
        {
            // The position is converted to single precision, divided and multiplied back; as the
            // division keeps the fraction, the result differs from the input only by float
            // rounding. If an exception occurs, the input is returned unchanged.
            double tempValue = oldValue;
            try
            {
                tempValue = ((float)oldValue / divisor) * divisor;
            }
            catch (Exception)
            {
            }

            return tempValue;
        }

        /// <summary>
        /// Handles the tapped event of SliderComponent.
        /// </summary>
        /// <param name="sender">Represents the object raising the event..</param>
        /// <param name="e">Represents the event arguments</param>
        private void sliderTapped(object sender, EventArgs e)
        {
            // Dropping focus from the text box on a slider tap hides the keyboard and runs the
            // unfocus handlers.
            this.valueTextBox.Unfocus();
        }

        /// <summary>
        /// Converts the German text with dot to double.
        /// </summary>
        /// <returns>The German text with dot to double.</returns>
        /// <param name="inputValue">Input value.</param>
        /// <param name="lxdObject">Lxd object.</param>
        private object ConvertGermanTextWithDotToDouble(string inputValue, LxdObject lxdObject)
        {
            string convertedValue = inputValue;

            // In a culture named de-DE, dots become commas, so "12.5" is read as twelve and a half
            // there, the same as "12,5".
            if (CultureInfo.CurrentCulture.Name.StartsWith("de-DE", StringComparison.CurrentCultureIgnoreCase))
            {
                if (convertedValue.Contains('.'.ToString()))
                {
                    convertedValue = convertedValue.Replace('.', ',');
                }
            }

            object result;
            // FLOAT_32 values come back as a boxed double and all other types as a boxed decimal.
            // Text that cannot be parsed throws FormatException, which isEnterdValueValid catches.
            if (lxdObject.dataType.ArrValue == GCIParameterDataType.FLOAT_32)
            {
                result = double.Parse(convertedValue, NumberStyles.Float, CultureInfo.CurrentCulture);
            }
            else
            {
                result = decimal.Parse(convertedValue, NumberStyles.Float, CultureInfo.CurrentCulture);
            }

            return result;
        }
    }
}
