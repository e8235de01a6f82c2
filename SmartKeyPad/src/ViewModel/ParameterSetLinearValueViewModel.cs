/*
 * Builds the slider state for editing one numeric drive parameter on a modal page. Assigning
 * ParameterSetLinearValueModel (the constructor does so) copies the model's labels and flags into
 * notifying properties. For FLOAT_32 parameters it copies only the texts and sets IsFloat. For
 * other types it converts the model's limits to raw units through the connected drive's
 * description and maps that range onto a slider that starts at zero, scaling it down by
 * FactorForSlider when the span reaches int.MaxValue. The current value text is then converted
 * into the same offset, scaled units and capped at the slider maximum, and BackCommand closes the
 * page.
 */
using Acr.UserDialogs;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using System;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class ParameterSetLinearValueViewModel: SmartKeyPadBaseModel
    {
        private INavigation navigation;
        private ParameterSetLinearValueModel parameterSetLinearValueModel;
        private Boolean isSliderEnabled = true;
        private Boolean isEnabledForEditing = true;
        private Boolean isUnitVisible = true;
        private Boolean isAcceptButtonVisible = true;
        private Boolean isFloat;
        private string sliderMaxValText;
        private string sliderMinValText;
        private Double sliderValue;
        private Double sliderMinVal;
        private Boolean isSliderVisible;
        private string sliderValueText;
        private string unit;
        /// <summary>
        /// Starts at 1; only the non-float branch of the model setter replaces it with a computed
        /// span.
        /// </summary>
        private Double sliderMaxVal = 1;
        private string labelHex;
        private string title;
        private bool isMinMaxValVisible;
        /// <summary>
        /// The setter drives the whole view model: the backing field is stored first, and every
        /// step below reads from the new model.
        /// </summary>
        public ParameterSetLinearValueModel ParameterSetLinearValueModel
        {
            get
            {
                return parameterSetLinearValueModel;
            }
            set
            {
                parameterSetLinearValueModel = value;
                Title = parameterSetLinearValueModel.Title;
                LabelHex = parameterSetLinearValueModel.LabelHex;
                Unit = parameterSetLinearValueModel.Unit;
                IsSliderVisible = parameterSetLinearValueModel.IsSliderVisible;
                IsEnabledForEditing = parameterSetLinearValueModel.IsEnabledForEditing;
                IsUnitVisible = parameterSetLinearValueModel.IsUnitVisible;
                IsAcceptButtonVisible = parameterSetLinearValueModel.IsAcceptButtonVisible;
                // FLOAT_32 parameters get no computed slider range, so RawMin, RawMax,
                // FactorForSlider and SliderValue keep whatever they held before.
                if(parameterSetLinearValueModel.CurrentLxdObj.dataType.ArrValue == GCIParameterDataType.FLOAT_32)
                {
                    // Assigns the backing field directly, so no change notification for
                    // IsMinMaxValVisible is raised here.
                    this.isMinMaxValVisible = parameterSetLinearValueModel.IsMinMaxValVisible;
                    SliderValueText = parameterSetLinearValueModel.SliderValueText;
                    SliderMinValText = parameterSetLinearValueModel.SliderMinValText;
                    SliderMaxValText = parameterSetLinearValueModel.SliderMaxValText;
                    IsFloat = true;
                    
                }
                else
                {                    
                    // The connected drive's description turns the model's display-unit limits into
                    // raw units, and the returned text is parsed with the invariant culture; this
                    // dereferences the connected drive, so one must be present.
                    RawMax = Convert.ToDecimal(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetRawFromDisplay(parameterSetLinearValueModel.CurrentLxdObj, parameterSetLinearValueModel.SliderMaxRaw.ToString()), CultureInfo.InvariantCulture);
                    RawMin = Convert.ToDecimal(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetRawFromDisplay(parameterSetLinearValueModel.CurrentLxdObj, parameterSetLinearValueModel.SliderMinRaw.ToString()), CultureInfo.InvariantCulture);
                    // With decimals shown, the span stays a decimal so fractional raw limits
                    // survive; otherwise it is truncated to a long.
                    if(parameterSetLinearValueModel.DigitsAfterComma > 0)
                    {
                        // The slider runs from 0 to the raw span, so a raw value is shown as its
                        // distance above RawMin.
                        decimal sliderMaxValue = RawMax - RawMin;
                        int maxIntValue = int.MaxValue;
                        // True when the span is at least int.MaxValue; the factor is the
                        // rounded-up ratio and the span is divided by it, e.g. a span of
                        // 3,000,000,000 gives ratio 1.397, factor 2 and a maximum of
                        // 1,500,000,000.
                        if(sliderMaxValue == (sliderMaxValue>maxIntValue?sliderMaxValue:maxIntValue))
                        {
                            decimal quotion = sliderMaxValue / Convert.ToDecimal(maxIntValue, CultureInfo.InvariantCulture);
                            Math.Ceiling(quotion);
                            FactorForSlider = Math.Ceiling(sliderMaxValue / Convert.ToDecimal(maxIntValue, CultureInfo.InvariantCulture));
                            sliderMaxValue = Math.Round(sliderMaxValue / FactorForSlider, MidpointRounding.ToEven);
                        }
                        SliderMaxVal = Convert.ToDouble(sliderMaxValue);
                    }
                    else
                    {
                        long sliderMaxValue = (long)(RawMax-RawMin);
                        var intDefaultValue = int.MaxValue;
                        if (sliderMaxValue > intDefaultValue)
                        {
                            // Here the factor is the exact, non-integer ratio, so the scaled span
                            // lands at about int.MaxValue: a span of 4,294,967,294 gives factor 2
                            // and maximum 2,147,483,647.
                            FactorForSlider = (decimal)((double)sliderMaxValue / intDefaultValue);
                            sliderMaxValue = (int)(sliderMaxValue / FactorForSlider);
                        }
                        SliderMaxVal = Convert.ToDouble(sliderMaxValue, CultureInfo.InvariantCulture);
                    }
                    // SliderMinVal is taken from the model as is, not derived from RawMin.
                    SliderMinVal = parameterSetLinearValueModel.SliderMinVal ;
                    this.isMinMaxValVisible = parameterSetLinearValueModel.IsMinMaxValVisible;
                    SliderValueText = parameterSetLinearValueModel.SliderValueText;
                    if (parameterSetLinearValueModel.DigitsAfterComma > 0)
                    {
                        // The text is parsed with the current culture, turned into raw units by
                        // multiplying by the display factor's denominator and dividing by its
                        // numerator, rounded half to even, then shifted by RawMin. Example: "12.5"
                        // with a factor of 1/10 gives 125, and with RawMin 100 the slider offset
                        // is 25.
                        decimal sliderValue = Math.Round(Convert.ToDecimal(SliderValueText, CultureInfo.CurrentCulture) * parameterSetLinearValueModel.CurrentLxdObj.displayFactor.AttrDenominator / parameterSetLinearValueModel.CurrentLxdObj.displayFactor.AttrNumerator, MidpointRounding.ToEven) - RawMin;
                        // FactorForSlider stays 0 unless the span was too large, so 0 means the
                        // value needs no scaling.
                        if (FactorForSlider != 0)
                        {
                            sliderValue = Math.Round(sliderValue / FactorForSlider, MidpointRounding.ToEven);
                        }
                        var doubleValue = Convert.ToDouble(sliderValue, CultureInfo.InvariantCulture);
                        // Values at or above the slider maximum are pinned to it; no lower bound
                        // is applied, so a value below RawMin yields a negative position.
                        if (doubleValue >= SliderMaxVal)
                        {
                            SliderValue = SliderMaxVal;
                        }
                        else
                        {
                            SliderValue = doubleValue;
                        }
                    }
                    else
                    {
                        decimal sliderValue = RawMin;
                        // Without decimals the text is taken as a raw value directly, with no
                        // display factor, and offset by RawMin: text "50" with RawMin -100 gives
                        // 150.
                        decimal currentValue = Convert.ToDecimal(SliderValueText, CultureInfo.CurrentCulture) - sliderValue;
                        if (FactorForSlider != 0)
                        {
                            // Math.Round without a mode also rounds half to even.
                            currentValue = Math.Round(currentValue / FactorForSlider);
                        }
                        var doubleValue = Convert.ToDouble(currentValue, CultureInfo.InvariantCulture); 
                        if (doubleValue >= SliderMaxVal)
                        {
                            SliderValue = SliderMaxVal;
                        }
                        else
                        {
                            SliderValue = doubleValue;
                        }
                    }
                    // The limit texts are set last, after the slider range and position.
                    SliderMinValText = parameterSetLinearValueModel.SliderMinValText;
                    SliderMaxValText = parameterSetLinearValueModel.SliderMaxValText;
                }
            }
        }
        public string SliderMaxValText { get => sliderMaxValText;
            set{
                ChangeAndNotify(ref sliderMaxValText, value, nameof(SliderMaxValText));
                sliderMaxValText = value;
            }}
        public string SliderMinValText { get => sliderMinValText;
            set{
                ChangeAndNotify(ref sliderMinValText, value, nameof(SliderMinValText));
                sliderMinValText = value;
            }}
        /// <summary>
        /// Unlike the other properties, this one notifies on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public Double SliderValue {
            get => sliderValue;
            set {
                sliderValue = value;
                NotifyPropertyChanged(nameof(SliderValue));
            }
        }
        public Double SliderMinVal { get => sliderMinVal;
            set {
                ChangeAndNotify(ref sliderMinVal, value, nameof(SliderMinVal));
                sliderMinVal = value;
            }}
        public Boolean IsSliderVisible { get => isSliderVisible;
            set{
                ChangeAndNotify(ref isSliderVisible, value, nameof(IsSliderVisible));
                isSliderVisible = value;
            }}
        public Boolean IsSliderEnabled { get => isSliderEnabled;
            set {
                ChangeAndNotify(ref isSliderEnabled, value, nameof(IsSliderEnabled));
                isSliderEnabled = value;
            }
        }
        public Boolean IsEnabledForEditing { get => isEnabledForEditing;
            set {
                ChangeAndNotify(ref isEnabledForEditing, value, nameof(IsEnabledForEditing));
                isEnabledForEditing = value;
            }
        }
        public Boolean IsUnitVisible { get => isUnitVisible;
            set {
                ChangeAndNotify(ref isUnitVisible, value, nameof(IsUnitVisible));
                isUnitVisible = value;
            }
        }
        public Boolean IsAcceptButtonVisible { get => isAcceptButtonVisible;
            set {
                ChangeAndNotify(ref isAcceptButtonVisible, value, nameof(IsAcceptButtonVisible));
                isAcceptButtonVisible = value;
            }
        }
        public Boolean IsFloat { get => isFloat;
            set {
                ChangeAndNotify(ref isFloat, value, nameof(IsFloat));
                isFloat = value;
            }
        }
        public string SliderValueText { get => sliderValueText;
            set {
                ChangeAndNotify(ref sliderValueText, value, nameof(SliderValueText));
                sliderValueText = value;
            }
        }
        public string Unit { get => unit;
            set {
                ChangeAndNotify(ref unit, value, nameof(Unit));
                unit = value;
            }
        }
        public Double SliderMaxVal { get => sliderMaxVal;
            set {
                ChangeAndNotify(ref sliderMaxVal, value, nameof(SliderMaxVal));
                sliderMaxVal = value;
            }
        }

        public string LabelHex { get => labelHex;
            set {
                ChangeAndNotify(ref labelHex, value, nameof(LabelHex));
                labelHex = value;
            }
        }
        public string Title { get => title;
            set {
                ChangeAndNotify(ref title, value, nameof(Title));
                title = value;
            }
        }
        /// <summary>
        /// The raw limits and the scale factor are plain properties with no change notification;
        /// they only feed the computation in the model setter.
        /// </summary>
        public decimal RawMax { get; set; }
        public decimal RawMin { get; set; }
        /// <summary>
        /// 0 means no scaling; the model setter assigns it only when the raw span reaches
        /// int.MaxValue.
        /// </summary>
        public decimal FactorForSlider { get; set; }
        public bool IsMinMaxValVisible {
            get { return isMinMaxValVisible; }
            set {
                ChangeAndNotify(ref isMinMaxValVisible, value, nameof(IsMinMaxValVisible));
            }
        }

        //Command
        public ICommand BackCommand { get; }

        public ParameterSetLinearValueViewModel(INavigation navigation, ParameterSetLinearValueModel dataModel)
        {
            // Any exception while populating from the model is logged with its message and
            // swallowed, leaving the properties assigned so far in place.
            try
            {
                this.navigation = navigation;
                BackCommand = new Command(OnBack);

                // BackCommand is created before this, so the page can still be closed if
                // populating from the model fails.
                ParameterSetLinearValueModel = dataModel; 

            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Replacing the model reruns the whole setter, recomputing the labels, range and position
        /// from the new values.
        /// </summary>
        private void onUpdateParameterSelectionPage(DriveService sender,ParameterSetLinearValueModel value)
        {
            ParameterSetLinearValueModel = value;
        }

        private void OnBack()
        {
            // The returned task is not awaited, so the command returns before the page is removed.
            navigation.PopModalAsync();
        }

    }
}
