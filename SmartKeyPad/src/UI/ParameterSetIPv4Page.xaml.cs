/*
 * Edits the four octets of an IPv4 address through four entry boxes that share one slider and a
 * pair of plus/minus buttons. OnAppearing loads the model's four values into the view model.
 * Focusing a box records its ClassId, highlights it and moves the slider to its value. From then
 * on the slider, the buttons' repeating timers and typed text keep the focused box and the slider
 * in step, detaching the other side's handler while they write so the two do not echo changes back
 * and forth. Accept checks that every box holds a number from 0 to 255, then either saves the
 * address as a dotted string in app preferences or writes it to the connected drive, and closes
 * the modal page.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;
using SmartKeyPad.Common;
using SmartKeyPad.Utility;
using SmartKeyPad.Model;
using Acr.UserDialogs;
using System.Threading.Tasks;
using SmartKeyPad.UI;
using SmartKeyPad.Service;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterSetIPv4Page : ContentPage
    {
        /// <summary>
        /// Built from the object passed to the constructor; stays null when that object is not a
        /// ParameterSetIPv4Model, and the handlers below assume it is set.
        /// </summary>
        ParameterSetIPv4ViewModel viewModel;

        #region Private variables
        /// <summary>
        /// Step applied to the slider on every timer tick while plus or minus is held.
        /// </summary>
        private const double IncrementDecrementValue = 1;
        /// <summary>
        /// True between Pressed and Released of the plus button; the repeat timer callback returns
        /// it, so the timer stops on the first tick after release.
        /// </summary>
        private bool buttonPlusPressed;
        private bool buttonMinusPressed;
        /// <summary>
        /// Re-entry guard for ButtonAcceptClicked: false while an accept is running so a second tap
        /// returns at once, and set back to true when the handler finishes.
        /// </summary>
        private bool isFirst;
        /// <summary>
        /// Last text written to or typed into an entry box; HandleTextChanged parses it.
        /// </summary>
        private string tempString;
        /// <summary>
        /// ClassId of the last focused entry, matched against IP_VAL1 to IP_VAL4 to choose which
        /// box the slider drives; while it is null, SetValueText matches no case and writes
        /// nothing.
        /// </summary>
        private string ipAddressValueId;
        private const string IP_VAL1 = "1";
        private const string IP_VAL2 = "2";
        private const string IP_VAL3 = "3";
        private const string IP_VAL4 = "4";
        #endregion

        public ParameterSetIPv4Page(object dataModel)
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                // Apply padding on iOS
                this.Padding = ApplicationUtility.PaddingMargin;
            }
            InitData();

            // Any other object type leaves viewModel, and so the binding context, null.
            if (dataModel is ParameterSetIPv4Model modelIPv)
                viewModel = new ParameterSetIPv4ViewModel(Navigation, modelIPv);

            BindingContext = viewModel;
            Disappearing += HandleDisappearing;
            var tapCommand = new TapGestureRecognizer();

            // Pressed and Released pairs give hold-to-repeat: Pressed sets a flag and starts a 100
            // ms timer, and Released clears the flag so the timer ends.
            buttonMinus.Pressed += ButtonMinusClicked;
            buttonPlus.Pressed += ButtonPlusClicked;

            buttonMinus.Released += ButtonMinusReleased;
            buttonPlus.Released += ButtonPlusReleased;
            tapCommand.Tapped += SliderTapped;
            SliderComponent.GestureRecognizers.Add(tapCommand);
            NavigationPage.SetHasNavigationBar(this, false);
            // Lets the first Accept tap through.
            isFirst = true;
        }
        #region Private methods
        private void InitData()
        {
            buttonAccept.Text = LocalisedString.TXT_ACCEPT;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The slider stays hidden until a box is focused. IpAddressValues must hold at least
            // four entries, one per octet, copied into the bound text properties.
            if (viewModel.ParameterSetIPv4Model != null)
            {
                viewModel.IsSliderVisible = false;
                viewModel.IPAddressValueText1 = viewModel.ParameterSetIPv4Model.IpAddressValues[0];
                viewModel.IPAddressValueText2 = viewModel.ParameterSetIPv4Model.IpAddressValues[1];
                viewModel.IPAddressValueText3 = viewModel.ParameterSetIPv4Model.IpAddressValues[2];
                viewModel.IPAddressValueText4 = viewModel.ParameterSetIPv4Model.IpAddressValues[3];
            }
        }

        private void HandleDisappearing(object sender, EventArgs e)
        {
            // Detached so slider changes after the page leaves no longer write into the boxes.
            SliderComponent.ValueChanged -= SliderValueChanged;
        }

        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender as ParameterAnalogValueEntry is var entry)
            {
                // The handler detaches itself from the entry while it works, because restoring the
                // old text below would raise TextChanged again and re-enter it; it re-attaches at
                // the end.
                entry.TextChanged -= HandleTextChanged;
                var haveSpecialChar = false;
                if (e.NewTextValue != null)
                {
                    tempString = e.NewTextValue;
                    // A minus sign, dot or comma is never allowed, so an octet stays a
                    // non-negative whole number; such an edit is undone by restoring the previous
                    // text.
                    if (e.NewTextValue.Contains("-") || e.NewTextValue.Contains(".") || e.NewTextValue.Contains(","))
                    {
                        haveSpecialChar = true;
                    }
                    if (!haveSpecialChar)
                    {
                        // Out-of-range or unparsable text stays in the box but turns red;
                        // IsEnteredValueValid may also pin the slider at 255 or reset it to 0.
                        if (!IsEnteredValueValid(entry.Text))
                        {
                            entry.TextColor = Color.Red;
                        }
                        else
                        {
                            tempString = entry.Text;
                            Double.TryParse(tempString, out var newSliderVal);
                            entry.TextColor = Color.Black;
                            // The slider moves only when the typed value differs from the view
                            // model's, and with SliderValueChanged detached so SetValueText does
                            // not rewrite the box being typed in. Typing "12" and then "120" moves
                            // it to 12 and then to 120.
                            if (!string.IsNullOrEmpty(entry.Text) && !newSliderVal.Equals(viewModel.SliderValue))
                            {
                                SliderComponent.ValueChanged -= SliderValueChanged;
                                SliderComponent.Value = newSliderVal;
                                SliderComponent.ValueChanged += SliderValueChanged;
                            }
                        }
                    }
                    else
                    {
                        (sender as ParameterAnalogValueEntry).Text = e.OldTextValue;
                    }
                }
                entry.TextChanged += HandleTextChanged;
            }
        }
        /// <summary>
        /// Returns true only for a non-blank number within 0..255. Text that fails to parse does
        /// not pass. Above 255 the slider is pinned at 255, and blank text resets it to
        /// 0. Both moves are made with SliderValueChanged detached so they do not rewrite any box.
        /// </summary>
        private bool IsEnteredValueValid(string enteredValue)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(enteredValue))
                {
                    var isParsed = Double.TryParse(enteredValue, out var inputValue);
                    if (isParsed && inputValue >= 0 && inputValue <= 255)
                    {
                        return true;
                    }
                    else
                    {
                        // if more than 255
                        if (inputValue > 255)
                        {
                            // For example "300" parses but fails the range test, so the slider is
                            // pinned to 255 and false is returned. "-4" fails too but leaves the
                            // slider where it is, and unparsable text leaves inputValue at 0, so
                            // it also returns false with no slider move.
                            SliderComponent.ValueChanged -= SliderValueChanged;
                            SliderComponent.Value = 255;
                            SliderComponent.ValueChanged += SliderValueChanged;
                        }
                    }
                }
                else
                {
                    SliderComponent.ValueChanged -= SliderValueChanged;
                    SliderComponent.Value = 0;
                    SliderComponent.ValueChanged += SliderValueChanged;
                }

                return false;
            }
            catch (Exception exception)
            {
                // Any exception in the block is logged and treated as invalid input.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "IsEnteredValueValid");
                return false;
            }
        }

        private void ButtonPlusClicked(object sender, EventArgs ea)
        {
            buttonPlusPressed = true;
            ButtonPlusStartTimer();
        }

        private void ButtonPlusStartTimer()
        {
            // Device.StartTimer calls the callback every 100 ms for as long as it returns true;
            // the first call comes 100 ms after the press.
            Device.StartTimer(TimeSpan.FromMilliseconds(100), ButtonPlusOnTimerCallback);
        }

        private void ButtonPlusReleased(object sender, EventArgs e)
        {
            buttonPlusPressed = false;
        }

        /// <summary>
        /// Each tick steps the slider up by one and writes the rounded value into the focused box.
        /// The 255 bound is checked on the view model's SliderValue: at 254 one tick gives 255, and
        /// the next computes 256 and changes nothing while the button is still held. Returning the
        /// pressed flag ends the repeat after release, and the step runs before that check, so even
        /// a quick tap makes one step.
        /// </summary>
        private bool ButtonPlusOnTimerCallback()
        {
            double incrementedValue = viewModel.SliderValue + IncrementDecrementValue;
            if (incrementedValue <= 255)
            {
                // All four boxes are detached because SetValueText may write into any of them,
                // depending on which one is focused.
                SliderComponent.ValueChanged -= SliderValueChanged;
                valueTextBox1.TextChanged -= HandleTextChanged;
                valueTextBox2.TextChanged -= HandleTextChanged;
                valueTextBox3.TextChanged -= HandleTextChanged;
                valueTextBox4.TextChanged -= HandleTextChanged;

                SliderComponent.Value += IncrementDecrementValue;
                SetValueText();

                valueTextBox1.TextChanged += HandleTextChanged;
                valueTextBox2.TextChanged += HandleTextChanged;
                valueTextBox3.TextChanged += HandleTextChanged;
                valueTextBox4.TextChanged += HandleTextChanged;
                SliderComponent.ValueChanged += SliderValueChanged;
            }
            return buttonPlusPressed;
        }

        private void ButtonMinusClicked(object sender, EventArgs ea)
        {
            buttonMinusPressed = true;
            ButtonMinusStartTimer();
        }

        private void ButtonMinusStartTimer()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(100), ButtonMinusOnTimerCallback);
        }

        private void ButtonMinusReleased(object sender, EventArgs e)
        {
            buttonMinusPressed = false;
        }

        /// <summary>
        /// Mirrors the plus callback with a floor of 0: at 1 a tick gives 0, and at 0 the next tick
        /// computes -1, so the view model's SliderValue is set to 0 instead.
        /// </summary>
        private bool ButtonMinusOnTimerCallback()
        {
            double decrementValue = viewModel.SliderValue - IncrementDecrementValue;
            if (decrementValue >= 0)
            {
                SliderComponent.ValueChanged -= SliderValueChanged;
                valueTextBox1.TextChanged -= HandleTextChanged;
                valueTextBox2.TextChanged -= HandleTextChanged;
                valueTextBox3.TextChanged -= HandleTextChanged;
                valueTextBox4.TextChanged -= HandleTextChanged;

                SliderComponent.Value -= IncrementDecrementValue;
                SetValueText();

                valueTextBox1.TextChanged += HandleTextChanged;
                valueTextBox2.TextChanged += HandleTextChanged;
                valueTextBox3.TextChanged += HandleTextChanged;
                valueTextBox4.TextChanged += HandleTextChanged;
                SliderComponent.ValueChanged += SliderValueChanged;
            }
            else
            {
                viewModel.SliderValue = 0;
            }
            return buttonMinusPressed;
        }

        private void SetValueText()
        {
            // Rounds the slider to a whole number, so 127.6 becomes "128". The value goes into the
            // focused box and tempString is kept in step. The text colour follows
            // IsEnteredValueValid, which returns true for a value from 0 to 255 and then leaves
            // the slider alone.
            var ipAddressValue = Math.Round(SliderComponent.Value, 0).ToString();
            switch (ipAddressValueId)
            {
                case IP_VAL1:
                    tempString = valueTextBox1.Text = ipAddressValue;
                    valueTextBox1.TextColor = IsEnteredValueValid(valueTextBox1.Text) ? Color.Black : Color.Red;
                    break;

                case IP_VAL2:
                    tempString = valueTextBox2.Text = ipAddressValue;
                    valueTextBox2.TextColor = IsEnteredValueValid(valueTextBox2.Text) ? Color.Black : Color.Red;
                    break;

                case IP_VAL3:
                    tempString = valueTextBox3.Text = ipAddressValue;
                    valueTextBox3.TextColor = IsEnteredValueValid(valueTextBox3.Text) ? Color.Black : Color.Red;
                    break;

                case IP_VAL4:
                    tempString = valueTextBox4.Text = ipAddressValue;
                    valueTextBox4.TextColor = IsEnteredValueValid(valueTextBox4.Text) ? Color.Black : Color.Red;
                    break;
            }
        }

        private void HandleFocused(object sender, FocusEventArgs e)
        {
            // Makes the focused box the slider's target. It shows the slider, stores the box's
            // ClassId, gives only that box a white background and reloads its text from the
            // matching view-model property. It then moves the slider to that value with
            // SliderValueChanged detached.
            if (sender as ParameterAnalogValueEntry is var entry)
            {
                viewModel.IsSliderVisible = true;
                ipAddressValueId = entry.ClassId;
                var inputValue = 0.0;
                var valueText = string.Empty;
                switch (ipAddressValueId)
                {
                    case IP_VAL1:
                        SetIPAddressValueColor(Color.White, Color.Transparent, Color.Transparent, Color.Transparent);
                        valueText = valueTextBox1.Text = viewModel.IPAddressValueText1;
                        // Text holding a dot, minus sign or comma is not parsed, and inputValue
                        // stays 0. Text that Double.Parse rejects is cleared, so "12a" empties the
                        // box and inputValue stays 0.
                        if (!string.IsNullOrEmpty(valueTextBox1.Text) && !entry.Text.Contains(".") && !entry.Text.Contains("-") && !entry.Text.Contains(","))
                        {
                            try
                            {
                                inputValue = Double.Parse(viewModel.IPAddressValueText1);
                            }
                            catch (FormatException)
                            {
                                valueTextBox1.Text = string.Empty;
                            }
                        }

                        break;

                    case IP_VAL2:
                        SetIPAddressValueColor(Color.Transparent, Color.White, Color.Transparent, Color.Transparent);
                        valueText = valueTextBox2.Text = viewModel.IPAddressValueText2;
                        if (!string.IsNullOrEmpty(valueTextBox2.Text) && !entry.Text.Contains(".") && !entry.Text.Contains("-") && !entry.Text.Contains(","))
                        {
                            try
                            {
                                inputValue = Double.Parse(viewModel.IPAddressValueText2);
                            }
                            catch (FormatException)
                            {
                                valueTextBox2.Text = string.Empty;
                            }
                        }
                        break;

                    case IP_VAL3:
                        SetIPAddressValueColor(Color.Transparent, Color.Transparent, Color.White, Color.Transparent);
                        valueText = valueTextBox3.Text = viewModel.IPAddressValueText3;
                        if (!string.IsNullOrEmpty(valueTextBox3.Text) && !entry.Text.Contains(".") && !entry.Text.Contains("-") && !entry.Text.Contains(","))
                        {
                            try
                            {
                                inputValue = Double.Parse(viewModel.IPAddressValueText3);
                            }
                            catch (FormatException)
                            {
                                valueTextBox3.Text = string.Empty;
                            }
                        }
                        break;

                    case IP_VAL4:
                        SetIPAddressValueColor(Color.Transparent, Color.Transparent, Color.Transparent, Color.White);
                        valueText = valueTextBox4.Text = viewModel.IPAddressValueText4;
                        if (!string.IsNullOrEmpty(valueTextBox4.Text) && !entry.Text.Contains(".") && !entry.Text.Contains("-") && !entry.Text.Contains(","))
                        {
                            try
                            {
                                inputValue = Double.Parse(viewModel.IPAddressValueText4);
                            }
                            catch (FormatException)
                            {
                                valueTextBox4.Text = string.Empty;
                            }
                        }
                        break;
                }

                // A value above 255 leaves the slider where it was, while unparsed or blank text
                // (inputValue 0) sends it to 0.
                if (inputValue >= 0 && inputValue <= 255)
                {
                    SliderComponent.ValueChanged -= SliderValueChanged;
                    SliderComponent.Value = inputValue;
                    SliderComponent.ValueChanged += SliderValueChanged;
                }
            }
        }

        /// <summary>
        /// Left empty: leaving a box keeps ipAddressValueId, so the slider and buttons still drive
        /// the last focused box.
        /// </summary>
        private void HandleUnfocused(object sender, FocusEventArgs e)
        {
        }

        /// <summary>
        /// Focus highlight: in each call from HandleFocused exactly one argument is white and the
        /// rest are transparent.
        /// </summary>
        private void SetIPAddressValueColor(Color ipVal1, Color ipVal2, Color ipVal3, Color ipVal4)
        {
            valueTextBox1.BackgroundColor = ipVal1;
            valueTextBox2.BackgroundColor = ipVal2;
            valueTextBox3.BackgroundColor = ipVal3;
            valueTextBox4.BackgroundColor = ipVal4;
        }

        private void SliderValueChanged(object sender, EventArgs ea)
        {
            // Only valueTextBox1's TextChanged is detached here; when another box is focused, its
            // HandleTextChanged still runs on the text SetValueText writes into it.
            valueTextBox1.TextChanged -= HandleTextChanged;
            // Boxes are written only when the page has a model to edit.
            if (viewModel.ParameterSetIPv4Model != null)
            {
                SetValueText();
            }
            valueTextBox1.TextChanged += HandleTextChanged;
        }

        private void SliderTapped(object sender, EventArgs e)
        {
        }

        private async void ButtonAcceptClicked(object sender, EventArgs ea)
        {
            if (!isFirst)
            {
                return;
            }
            isFirst = false;

            // Each of the four checks may also move the slider: blank text resets it to 0, and a
            // value over 255 pins it to 255. If any check fails, focus goes to the first invalid
            // box in order 1 to 4, so with boxes 2 and 4 invalid, box 2 is focused.
            var valueTextBox1IPAddress = IsEnteredValueValid(valueTextBox1.Text);
            var valueTextBox2IPAddress = IsEnteredValueValid(valueTextBox2.Text);
            var valueTextBox3IPAddress = IsEnteredValueValid(valueTextBox3.Text);
            var valueTextBox4IPAddress = IsEnteredValueValid(valueTextBox4.Text);

            if (valueTextBox1IPAddress && valueTextBox2IPAddress && valueTextBox3IPAddress && valueTextBox4IPAddress)
            {
                if (viewModel.ParameterSetIPv4Model.IsManualIPEditPage)
                {
                    // StoreManualIPLocally is async void and not awaited, but it writes the
                    // preference before its first await. Subscribers to the "Update IPAddressText"
                    // message therefore read the new address.
                    StoreManualIPLocally();
                    MessagingCenter.Send(this, "Update IPAddressText");
                }
                else
                {
                    await SetValueToDrive();
                }
                // When that option is selected, the existing GDC file is updated after either save
                // path.
                if (ApplicationUtility.IsGDCFileOptionSelected)
                {
                    TransferService.TransferServiceSharedInstance.SaveParametersinExistingGDCFile();
                }
            }
            else if (!valueTextBox1IPAddress)
            {
                valueTextBox1.Focus();
            }
            else if (!valueTextBox2IPAddress)
            {
                valueTextBox2.Focus();
            }
            else if (!valueTextBox3IPAddress)
            {
                valueTextBox3.Focus();
            }
            else if (!valueTextBox4IPAddress)
            {
                valueTextBox4.Focus();
            }
            // Reopens the guard whether or not the values were valid.
            isFirst = true;
        }

        private async void StoreManualIPLocally()
        {
            var parameterModel = viewModel.ParameterSetIPv4Model;
            parameterModel.IpAddressValues[0] = double.Parse(valueTextBox1.Text).ToString();
            parameterModel.IpAddressValues[1] = double.Parse(valueTextBox2.Text).ToString();
            parameterModel.IpAddressValues[2] = double.Parse(valueTextBox3.Text).ToString();
            parameterModel.IpAddressValues[3] = double.Parse(valueTextBox4.Text).ToString();

            var stringBuilder = new StringBuilder();
            stringBuilder
                .Append(parameterModel.IpAddressValues[0].ToString())
                .Append(
                '.')
                .Append(parameterModel.IpAddressValues[1].ToString())
                .Append('.')
                .Append(parameterModel.IpAddressValues[2].ToString())
                .Append('.')
                .Append(parameterModel.IpAddressValues[3].ToString());
            AppPreferencesData.ManualIPAddress = stringBuilder.ToString();
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Normalises the boxes into the model the same way. With no connected drive the page just
        /// closes, and the values stay only in the model. With a drive, SetIPv4Value writes them
        /// and IsParameterChanged is set whatever the result. On success the page closes; on
        /// failure an alert is shown on the main thread and the page stays open for another try.
        /// </summary>
        private async Task SetValueToDrive()
        {
            viewModel.ParameterSetIPv4Model.IpAddressValues[0] = double.Parse(valueTextBox1.Text).ToString();
            viewModel.ParameterSetIPv4Model.IpAddressValues[1] = double.Parse(valueTextBox2.Text).ToString();
            viewModel.ParameterSetIPv4Model.IpAddressValues[2] = double.Parse(valueTextBox3.Text).ToString();
            viewModel.ParameterSetIPv4Model.IpAddressValues[3] = double.Parse(valueTextBox4.Text).ToString();
            if (DriveService.DriveServiceInstance.ConnectedDrive == null)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                if (DriveService.DriveServiceInstance.ConnectedDrive != null)
                {

                    bool dataStatusOfIPv4 = await viewModel.ParameterSetIPv4Model.SetIPv4Value();
                    ApplicationUtility.IsParameterChanged = true;
                    if (dataStatusOfIPv4)
                        await Navigation.PopModalAsync();
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await UserDialogs.Instance.AlertAsync(LocalisedString.TXT_PARAMETER_SET_VALUE_FAILUAR, null, LocalisedString.TXT_OK_CAMEL_CASE);
                        });
                    }
                }
            }
        }
        #endregion
    };
}
