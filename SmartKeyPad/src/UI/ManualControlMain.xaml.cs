/*
 * Drives a manual setpoint screen where a text entry and a slider edit the same value and an
 * accept button writes it to a drive parameter. Focusing the entry runs SetNewValue, which picks
 * the parameter, display factor and allowed decimals from the view model's Val282B_4. It also
 * saves the current text as the value to restore, and hooks handleTextChanged. While editing,
 * handleTextChanged validates each keystroke against the slider's range, colours invalid text red
 * and moves the slider. buttonAcceptClicked writes the value and sets isNewValueSet, so that
 * handleUnfocused keeps the new text instead of restoring the saved one.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Utility;
using SkiaSharp.Views.Forms;
using SkiaSharp;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualControlMain : ContentPage
    {
        /// <summary>
        /// Created in the constructor; it is both the binding context and the source of Val282B_4
        /// and IsNegative.
        /// </summary>
        private ManualControlMainViewModel viewModel;
        private string originalSetpointText;
        private string resetValueText;
        private string parameter;
        private double minValue;
        private double maxValue;
        private string tempString;
        /// <summary>
        /// Ratio between the slider's raw units and the value shown in the entry (10 or 100);
        /// assigned only in SetNewValue.
        /// </summary>
        private double displayfactor;
        private bool _isFirstTimeExecution = true;
        private bool setToOld;
        private bool isSliderMoved;
        private bool invalidString;
        /// <summary>
        /// Cleared on focus and set on a successful accept; handleUnfocused reads it to decide
        /// whether to restore the saved text and slider position.
        /// </summary>
        private bool isNewValueSet;
        private int digitsAfterComma;
        private int validDigitsAfterComma;
        private int currentDigitsAfterComma;
        private double sliderValueToSet;
        private String orignalSetpointText;
        private double originalSetpointValue;

        public ManualControlMain()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = ApplicationUtility.PaddingMargin;
            }

            // The view model receives the page's Navigation, and its unfocusEvent is wired here so
            // it can end editing.
            viewModel = new ManualControlMainViewModel(Navigation);
            this.BindingContext = viewModel;
            viewModel.unfocusEvent += ViewModel_unfocusEvent;
            NavigationPage.SetHasNavigationBar(this, false);
            valueTextBox.Unfocus();
        }

        /// <summary>
        /// Lets the view model drop focus from the entry, which runs handleUnfocused and restores
        /// the text saved when editing began unless a new value was set.
        /// </summary>
        private void ViewModel_unfocusEvent()
        {
            valueTextBox.Unfocus();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // In landscape the speedometer panel is held at a fixed 350 width; in portrait it
            // takes the full page width.
            if (width > height)
            {
                StackLayoutSpeedometers.WidthRequest = 350;
            }
            else
            {
                StackLayoutSpeedometers.WidthRequest = width;
            }
            // Only the first size allocation sets the idle black background; later rotations leave
            // the entry colour alone.
            if (_isFirstTimeExecution)
            {
                valueTextBox.BackgroundColor = Color.Black;
                _isFirstTimeExecution = false;
            }
        }

        private void handleFocused(object sender, FocusEventArgs e)
        {
            // Each edit session starts as not accepted, so leaving the entry without pressing
            // accept reverts it.
            isNewValueSet = false;
            valueTextBox.BackgroundColor = Color.White;
            StackLayoutTrend.IsVisible = false;
            // Text left red from an invalid entry keeps its red colour, and SetNewValue then skips
            // re-reading it.
            if (valueTextBox.TextColor != Color.Red)
            {
                valueTextBox.TextColor = Color.Black;
                SetNewValue();
            }
            else
            {
                SetNewValue();
            }
        }

        private void handleUnfocused(object sender, FocusEventArgs e)
        {
            // Unhooked first so that restoring the text below does not run the keystroke
            // validation.
            this.valueTextBox.TextChanged -= this.handleTextChanged;
            if (!isNewValueSet)
            {
                valueTextBox.Text = originalSetpointText;
                // The slider is put back in raw units, e.g. a saved 12.5 with factor 10 gives 125.
                SetpointSlider.Value = Math.Abs(originalSetpointValue * displayfactor);
            }
            valueTextBox.BackgroundColor = Color.Black;
            valueTextBox.TextColor = Color.White;
            StackLayoutTrend.IsVisible = true;
        }

        private void SetNewValue()
        {
            // Red or empty text is not taken as the new original, so the last valid text and value
            // stay saved.
            if (valueTextBox.TextColor != Color.Red && valueTextBox.Text != string.Empty)
            {
                // Any other Val282B_4 value leaves parameter, displayfactor and
                // validDigitsAfterComma as they were.
                if (viewModel.Val282B_4 == 0)
                {
                    parameter = "2602:6";
                    displayfactor = 10.0;
                    validDigitsAfterComma = 1;
                }
                else if (viewModel.Val282B_4 == 1)
                {
                    parameter = "2602:7";
                    displayfactor = 100.0;
                    validDigitsAfterComma = 2;
                }
                else if (viewModel.Val282B_4 == 2)
                {
                    parameter = "2602:8";
                    displayfactor = 10.0;
                    validDigitsAfterComma = 1;
                }

                // Converts the slider's raw range into display units, e.g. a maximum of 5000 with
                // factor 100 gives 50.0.
                minValue = SetpointSlider.Minimum / displayfactor;
                maxValue = SetpointSlider.Maximum / displayfactor;
                switch (valueTextBox.Text)
                {
                    // Only non-null text is parsed; null text leaves the saved values untouched.
                    case var value when value != null:
                        tempString = value;

                        // German cultures use a comma as decimal separator, so the text is
                        // rewritten to the separator the current culture's Double.TryParse
                        // expects.
                        if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                        {
                            tempString = tempString.Replace('.', ',');
                        }
                        else
                        {
                            tempString = tempString.Replace(',', '.');
                        }

                        // A failed parse leaves tempValue at 0, so the saved value becomes 0.
                        Double.TryParse(tempString, out double tempValue);
                        // The entry may show a leading minus in negative mode; only the magnitude
                        // is kept, and the sign is reapplied on accept.
                        double setpointValue = Math.Abs(tempValue);
                        originalSetpointValue = Convert.ToDouble(setpointValue);
                        originalSetpointText = value;
                        sliderValueToSet = originalSetpointValue;
                        invalidString = false;

                        break;
                }

            }

            // Hooked at the end of every focus, even when the text was not re-read;
            // handleUnfocused removes it again.
            this.valueTextBox.TextChanged += this.handleTextChanged;
        }

        private async void buttonAcceptClicked(object sender, EventArgs ea)
        {
            double val;
            // Empty text puts focus back in the entry, clears it and moves the slider to 0 without
            // writing anything.
            if (tempString == string.Empty || tempString == null)
            {
                valueTextBox.Focus();
                valueTextBox.Text = string.Empty;
                SetpointSlider.Value = 0;
            }
            else if (invalidString)
            {
                // The text colour is set both before and after the text is replaced, so the
                // restored text shows red.
                valueTextBox.TextColor = Color.Red;
                valueTextBox.Focus();
                valueTextBox.Text = resetValueText;
                // The cursor goes after the last character so typing continues at the end.
                valueTextBox.CursorPosition = resetValueText.Length;
                valueTextBox.TextColor = Color.Red;
                if (double.TryParse(tempString, out double setpoint))
                {
                    // A value at or above the upper limit puts the slider at its maximum; anything
                    // else, including unparsable text, puts it at its minimum.
                    if (setpoint >= maxValue)
                    {
                        SetpointSlider.Value = SetpointSlider.Maximum;
                    }
                    else
                    {
                        SetpointSlider.Value = SetpointSlider.Minimum;
                    }
                }
                else
                {
                    SetpointSlider.Value = SetpointSlider.Minimum;
                }
            }
            else if (invalidString == false && tempString != null)
            {
                if (viewModel.IsNegative)
                {
                    // Converts back to raw units and applies the sign, e.g. 12.5 with factor 100
                    // becomes -1250.
                    val = Math.Abs(sliderValueToSet * displayfactor) * -1;
                    // The write runs on a background task and is not awaited, so the entry and
                    // slider update without waiting for it.
                    Task.Run(async () => { await DriveService.DriveServiceInstance.WriteParameterValue(parameter, val); });
                    // The entry shows the display-unit value with the sign, e.g. -12.5, not the
                    // raw value sent to the drive.
                    double valueTextBoxValueToSet = Math.Abs(sliderValueToSet) * -1;
                    if (!tempString.Contains(",") || !tempString.Contains("."))
                    {
                        // Parameter 2602:7 uses factor 100 and two decimals; the others use one
                        // decimal.
                        if (parameter == "2602:7")
                        {
                            valueTextBox.Text = valueTextBoxValueToSet.ToString("F2", System.Globalization.CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            valueTextBox.Text = valueTextBoxValueToSet.ToString("F1", System.Globalization.CultureInfo.CurrentCulture);
                        }
                    }
                    else
                    {
                        valueTextBox.Text = Convert.ToString(valueTextBoxValueToSet);
                    }
                }
                else
                {
                    // Positive mode sends the display value times the factor, e.g. 12.5 with
                    // factor 10 gives 125.
                    val = sliderValueToSet * displayfactor;
                    Task.Run(async () => { await DriveService.DriveServiceInstance.WriteParameterValue(parameter, val); });
                    if (!tempString.Contains(",") || !tempString.Contains("."))
                    {
                        if (parameter == "2602:7")
                        {
                            valueTextBox.Text = sliderValueToSet.ToString("F2", System.Globalization.CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            valueTextBox.Text = sliderValueToSet.ToString("F1", System.Globalization.CultureInfo.CurrentCulture);
                        }
                    }
                    else
                    {
                        valueTextBox.Text = Convert.ToString(sliderValueToSet);
                    }
                }
                // The slider takes the raw magnitude, matching the position handleTextChanged
                // gives it.
                SetpointSlider.Value = Math.Abs(val);
                // Marks the edit as accepted so handleUnfocused keeps the new text instead of
                // restoring the saved one.
                isNewValueSet = true;
            }
        }

        private void handleTextChanged(object sender, TextChangedEventArgs e)
        {
            // Unhooked for the whole handler so that setting valueTextBox.Text below does not call
            // it again; it is hooked again at the end.
            this.valueTextBox.TextChanged -= this.handleTextChanged;
            setToOld = false;
            if (e.NewTextValue == string.Empty)
            {
                // Empty text is treated as invalid, so accept takes the empty-text branch.
                invalidString = true;
                tempString = string.Empty;
                sliderValueToSet = SetpointSlider.Minimum;
            }
            else if (e.NewTextValue != null)
            {
                tempString = e.NewTextValue;
                digitsAfterComma = 0;
                if (tempString.Contains(","))
                {
                    // Counts characters after the separator, e.g. "12,34" has length 5 and
                    // separator index 2, giving 5 - 2 - 1 = 2 digits.
                    digitsAfterComma = tempString.Length - tempString.IndexOf(",") - 1;
                }
                else if (tempString.Contains("."))
                {
                    digitsAfterComma = tempString.Length - tempString.IndexOf(".") - 1;
                }
                // Too many decimals undoes the keystroke by restoring the previous text, and the
                // rest of the validation is skipped.
                if (digitsAfterComma != 0 && digitsAfterComma > validDigitsAfterComma)
                {
                    valueTextBox.Text = e.OldTextValue;
                    setToOld = true;
                }
                if (!setToOld)
                {
                    // This first parse uses the text as typed in the current culture; only text
                    // that parses goes on to separator rewriting and the range check.
                    if (!Double.TryParse(tempString, out double tempValue))
                    {
                        valueTextBox.TextColor = Color.Red;
                        // Kept so that accept can put this text back in the entry and leave it
                        // red.
                        resetValueText = e.NewTextValue;
                        invalidString = true;
                        sliderValueToSet = SetpointSlider.Minimum;
                    }
                    else
                    {
                        if (viewModel.IsNegative)
                        {
                            if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                            {
                                tempString = tempString.Replace('.', ',');
                            }
                            else
                            {
                                tempString = tempString.Replace(',', '.');
                            }

                            Double.TryParse(tempString, out double tryValue);

                            double temporaryValue = Math.Abs(tryValue);
                            // The range check uses the magnitude, so "-12.5" and "12.5" are tested
                            // the same against minValue and maxValue.
                            if (temporaryValue >= minValue && temporaryValue <= maxValue)
                            {
                                valueTextBox.TextColor = Color.Black;
                                sliderValueToSet = temporaryValue;
                                invalidString = false;
                            }
                            else
                            {
                                valueTextBox.TextColor = Color.Red;
                                resetValueText = e.NewTextValue;
                                // Out-of-range values still move the slider, but invalidString
                                // blocks accept from writing them.
                                sliderValueToSet = temporaryValue;
                                invalidString = true;
                            }
                            // A minus is prefixed whenever a non-zero value lacks one, e.g. "5"
                            // becomes "-5"; zero is left unsigned.
                            if (tempString.StartsWith("-") == false && temporaryValue != 0.0)
                            {
                                valueTextBox.Text = "-" + tempString;
                            }
                            else
                            {
                                valueTextBox.Text = tempString;
                            }
                        }
                        else
                        {
                            if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                            {
                                tempString = tempString.Replace('.', ',');
                            }
                            else
                            {
                                tempString = tempString.Replace(',', '.');
                            }

                            Double.TryParse(tempString, out double tryValue);

                            // Without negative mode the signed value is checked, so negative input
                            // is outside the range whenever minValue is not below zero.
                            double temporaryValue = tryValue;
                            if (temporaryValue >= minValue && temporaryValue <= maxValue)
                            {
                                valueTextBox.TextColor = Color.Black;
                                sliderValueToSet = temporaryValue;
                                invalidString = false;
                            }
                            else
                            {
                                valueTextBox.TextColor = Color.Red;
                                resetValueText = e.NewTextValue;
                                sliderValueToSet = temporaryValue;
                                invalidString = true;
                            }
                        }

                    }
                }
            }
            // Runs on every path, so the slider follows each keystroke in raw units, e.g. 12.5
            // with factor 10 gives 125.
            SetpointSlider.Value = Math.Abs(sliderValueToSet * displayfactor);
            this.valueTextBox.TextChanged += this.handleTextChanged;
        }



    }
}
