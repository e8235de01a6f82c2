using System;
using System.Globalization;
using System.Threading.Tasks;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Parameter set linear value model
    /// </summary>
    public class ParameterSetLinearValueModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of
        /// the <see cref="ParameterSetLinearValueModel"/> class.
        /// </summary>
        public ParameterSetLinearValueModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of
        /// the <see cref="ParameterSetLinearValueModel"/> class.
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="hexText">Hex text</param>
        /// <param name="sliderValue">Slider value</param>
        /// <param name="sliderMinVal">Minimum slider value</param>
        /// <param name="sliderMaxVal">Maximum slider value</param>
        /// <param name="isSliderVisible">Is slider visible</param>
        /// <param name="digitsAfterComma">Digits after comma</param>
        public ParameterSetLinearValueModel(string title, string hexText, double sliderValue, double sliderMinVal, double sliderMaxVal, bool isSliderVisible, int digitsAfterComma)
        {
            // Negative slider values are dropped and SliderValue stays at its default of 0.
            if (0 <= sliderValue)
            {
                this.SliderValue = sliderValue;
            }

            // Null title, hex text or other reference arguments leave the property at its default
            // instead of overwriting it.
            if (null != title)
            {
                this.Title = title;
            }

            if (null != hexText)
            {
                this.LabelHex = hexText;
            }

            // Limits, visibility and digits are copied unchecked, so min greater than max is
            // accepted here.
            this.SliderMinVal = sliderMinVal;
            this.SliderMaxVal = sliderMaxVal;
            this.IsSliderVisible = isSliderVisible;
            this.DigitsAfterComma = digitsAfterComma;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value indicating the number of digits after comma.
        /// </summary>
        /// <value>The number of digits after comma.</value>
        public int DigitsAfterComma { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the unit.
        /// </summary>
        /// <value>The unit.</value>
        public string Unit { get; set; }

        /// <summary>
        /// Gets or sets the minimum value of the slider.
        /// </summary>
        /// <value>The minimum value of the slider.</value>
        public double SliderMinVal { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the minimum value of the slider text.
        /// </summary>
        /// <value>The minimum value of the slider text.</value>
        public string SliderMinValText { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the maximum value of the slider text.
        /// </summary>
        /// <value>The maximum value of the slider text.</value>
        public string SliderMaxValText { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the maximum value of the slider.
        /// </summary>
        /// <value>The maximum value of the slider.</value>
        public double SliderMaxVal { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the lable hex.
        /// </summary>
        /// <value>The lable hex.</value>
        public string LabelHex { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the slider value.
        /// </summary>
        /// <value>The slider value.</value>
        public double SliderValue { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the value of the sliders text.
        /// </summary>
        /// <value>The value of the sliders text.</value>
        public string SliderValueText { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the slider is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is slider visible; otherwise, <c>false</c>.</value>
        public bool IsSliderVisible { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether this instance is enabled for editing.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled for editing;
        /// otherwise, <c>false</c>.</value>
        public bool IsEnabledForEditing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the unit is visible.
        /// </summary>
        /// <value><c>true</c> if the unit is visible; otherwise, <c>false</c>.</value>
        public bool IsUnitVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the button accept is visible.
        /// </summary>
        /// <value><c>true</c> if the accept button is visible;
        /// otherwise <c>false</c>.</value>
        public bool IsAcceptButtonVisible { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the current lxd object.
        /// </summary>
        /// <value>The current lxd object.</value>
        public LxdObject CurrentLxdObj { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is minimum max val visible.
        /// </summary>
        public bool IsMinMaxValVisible { get; set; }

        /// <summary>
        /// Gets or sets the slider max raw.
        /// </summary>
        public decimal SliderMaxRaw { get; set; }

        /// <summary>
        /// Gets or sets the slider min raw.
        /// </summary>
        public decimal SliderMinRaw { get; set; }

        /// <summary>
        /// Gets or sets the float slider max raw.
        /// </summary>
        public double FloatSliderMaxRaw { get; set; }

        /// <summary>
        /// Gets or sets the float slider min raw.
        /// </summary>
        public double FloatSliderMinRaw { get; set; }

        /// <summary>
        /// Gets or sets the new value text
        /// </summary>
        public string NewValueText { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="address">Address</param>
        public void SetData(string address)
        {
            // Address is stored before the try block so SetParameterValue can still write to it if
            // loading the object fails.
            this.Address = address;

            try
            {
                IndexObjectList indexObjectList = DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                
                this.LabelHex = SettingsService.GetDisplayStringForAddress(address);           

                // The object is disposed when this block ends, but CurrentLxdObj keeps the
                // reference and is used later by SetParameterValue and getFactorForWrite.
                using (LxdObject lxdObject = DriveServiceInstance.GetIndexObjectSubObject(address, indexObjectList))
                {
                    if (null != lxdObject)
                    {
                        this.CurrentLxdObj = lxdObject;
                        // FLOAT_32 limits go to the double fields; every other type uses the
                        // decimal fields so that integer limits keep their exact values.
                        if (lxdObject.dataType.ArrValue == GCIParameterDataType.FLOAT_32)
                        {
                            if (lxdObject.limits != null)
                            {
                                // Limit attributes are parsed with the invariant culture, so a
                                // limit string with a comma as separator would not parse as a
                                // decimal value.
                                this.FloatSliderMaxRaw = Convert.ToDouble(
                                    lxdObject.limits.attrHighLimit,
                                    CultureInfo.InvariantCulture);
                                this.FloatSliderMinRaw = Convert.ToDouble(
                                    lxdObject.limits.attrLowLimit,
                                    CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                // With no explicit limits, the range of the data type itself is
                                // used.
                                var valueRange = new ValueRange(lxdObject.dataType.ArrValue);
                                this.FloatSliderMaxRaw = valueRange.GetMaxValue();
                                this.FloatSliderMinRaw = valueRange.GetMinValue();
                            }
                        }
                        else if (lxdObject.limits != null)
                        {
                            // Explicit limits are taken as they stand; the display factor is
                            // applied only to the type-range branch below.
                            this.SliderMaxRaw = Convert.ToDecimal(
                                lxdObject.limits.attrHighLimit,
                                CultureInfo.InvariantCulture);
                            this.SliderMinRaw = Convert.ToDecimal(
                                lxdObject.limits.attrLowLimit,
                                CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            var valueRange = new ValueRange(lxdObject.dataType.ArrValue);
                            this.SliderMaxRaw = Convert.ToDecimal(valueRange.GetMaxValue());
                            this.SliderMinRaw = Convert.ToDecimal(valueRange.GetMinValue());
                            // A zero numerator or denominator skips scaling rather than dividing
                            // by zero or collapsing the range. Example: a range of 0..65535 with
                            // factor 1/10 becomes 0..6553.5.
                            if (null != lxdObject.displayFactor &&
                                0 != lxdObject.displayFactor.AttrNumerator &&
                                0 != lxdObject.displayFactor.AttrDenominator)
                            {
                                this.SliderMaxRaw =
                                    (this.SliderMaxRaw * lxdObject.displayFactor.AttrNumerator) /
                                    lxdObject.displayFactor.AttrDenominator;
                                this.SliderMinRaw =
                                    (this.SliderMinRaw * lxdObject.displayFactor.AttrNumerator) /
                                    lxdObject.displayFactor.AttrDenominator;
                            }
                        }

                        // The digit count comes from the drive description and overrides the value
                        // passed to the constructor.
                        this.DigitsAfterComma = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(lxdObject);

                        if (this.DigitsAfterComma > 0)
                        {
                            var minVal = 0M;
                            var maxVal = 0M;
                            // This inner check repeats the outer one, so both are always true
                            // here.
                            if (this.DigitsAfterComma > 0)
                            {
                                // Truncation cuts toward zero without rounding, so a shown limit
                                // never lies outside the real range. Example: 6553.59 with 1 digit
                                // gives 6553.5, and -12.37 gives -12.3.
                                var pow = (long)Math.Pow(10, this.DigitsAfterComma);
                                minVal = Math.Truncate(this.SliderMinRaw * pow) / pow;
                                maxVal = Math.Truncate(this.SliderMaxRaw * pow) / pow;
                            }

                            this.SliderMinValText = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, minVal);
                            this.SliderMaxValText = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, maxVal);
                        }
                        else
                        {
                            // Negative digit counts are reset to 0, so later Math.Round calls get
                            // a valid digit count.
                            this.DigitsAfterComma = 0;
                            if (lxdObject.dataType.ArrValue == GCIParameterDataType.FLOAT_32)
                            {
                                // Float limits use the current-culture ToString, unlike the
                                // integer path, which formats through the drive description.
                                this.SliderMaxValText = this.FloatSliderMaxRaw.ToString();
                                this.SliderMinValText = this.FloatSliderMinRaw.ToString();
                            }
                            else
                            {
                                this.SliderMinValText = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, this.SliderMinRaw);
                                this.SliderMaxValText = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, this.SliderMaxRaw);

                                //removing comma from text if there are no factors
                                int commaindex = this.SliderMinValText.IndexOf('.');
                                commaindex = commaindex == -1 ? this.SliderMinValText.IndexOf(',') : commaindex;

                                if (commaindex != -1)
                                {
                                    this.SliderMinValText = this.SliderMinValText.Remove(commaindex);
                                }

                                commaindex = this.SliderMaxValText.IndexOf('.');
                                commaindex = commaindex == -1 ? this.SliderMaxValText.IndexOf(',') : commaindex;

                                if (commaindex != -1)
                                {
                                    this.SliderMaxValText = this.SliderMaxValText.Remove(commaindex);
                                }    
                            }
                        }

                        this.Title = lxdObject.GetName(false);
                        // The slider is normalised to 0..1 here; the real range is held in the Raw
                        // fields and the min/max texts.
                        this.SliderMaxVal = 1;
                        this.SliderMinVal = 0;
                        // Float parameters get no slider and are edited as text only.
                        this.IsSliderVisible = lxdObject.dataType.ArrValue != GCIParameterDataType.FLOAT_32;
                        this.IsMinMaxValVisible = true;
                        this.IsEnabledForEditing = true;
                        this.IsUnitVisible = true;
                        this.IsAcceptButtonVisible = true;

                        this.Unit = lxdObject.GetUnit();
                        this.setParameterValueFromLxdObject(lxdObject);

                        // This one address is always shown read-only: after the values are loaded,
                        // every editing and range control is hidden.
                        if (address.Equals("245B:2"))
                        {
                            this.IsSliderVisible = false;
                            this.IsMinMaxValVisible = false;
                            this.IsEnabledForEditing = false;
                            this.IsUnitVisible = false;
                            this.IsAcceptButtonVisible = false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is only logged, so the model can stay partly filled with whatever
                // was set before the exception.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "SetData");
            }
        }

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <returns>The flag indicating the operation success.</returns>
        public async Task<bool> SetParameterValue()
        {
            bool isParameterSet = false;
            // CurrentLxdObj and NewValueText must be set first; if they are null, this throws,
            // because this method catches nothing.
            if (this.CurrentLxdObj.dataType.ArrValue != GCIParameterDataType.FLOAT_32)
            {
                //// newValueText includes factor and digits after comma
                decimal newval;
                // A comma is read as a sign of current-culture input and anything else as
                // invariant input. Example: "1,5" under de-DE gives 1.5.
                if (this.NewValueText.Contains(","))
                {
                    // The value is rounded to the shown digits before the range check. Example:
                    // 2.345 with 2 digits becomes 2.34, because decimal Math.Round rounds half to
                    // even.
                    newval = Math.Round(Convert.ToDecimal(this.NewValueText, CultureInfo.CurrentCulture), this.DigitsAfterComma);
                }
                else
                {
                    newval = Math.Round(Convert.ToDecimal(this.NewValueText, CultureInfo.InvariantCulture), this.DigitsAfterComma);
                }

                // The limits are parsed back from their display texts with the current culture, so
                // the check uses the truncated limits that the user sees.
                if (newval <= Convert.ToDecimal(this.SliderMaxValText) && newval >= Convert.ToDecimal(this.SliderMinValText))
                {
                    //// To convert value for write the value should be divided by  the factor(here multiplied as its ratio)
                    newval *= this.getFactorForWrite();
                    return await DriveServiceInstance.WriteParameterValue(this.Address, newval);
                }

                // Out-of-range input returns false and nothing is written.
                isParameterSet = false;
            }
            else
            {
                double valueToWrite;
                if (this.NewValueText.Contains(","))
                {
                    valueToWrite = Convert.ToDouble(this.NewValueText, CultureInfo.CurrentCulture);
                }
                else
                {
                    valueToWrite = Convert.ToDouble(this.NewValueText, CultureInfo.InvariantCulture);
                }

                // Float input is checked against the limit texts made by double.ToString, which
                // are parsed back with the current culture.
                if (valueToWrite <= Convert.ToDouble(this.SliderMaxValText) && valueToWrite >= Convert.ToDouble(this.SliderMinValText))
                {
                    return await DriveServiceInstance.WriteParameterValue(this.Address, valueToWrite);
                }

                isParameterSet = false;
            }

            return isParameterSet;
        }

        /// <summary>
        /// Gets the factor for write.
        /// </summary>
        /// <returns>The factor value</returns>
        public decimal getFactorForWrite()
        {
            var factor = decimal.One;

            // With no display factor the value is written unscaled, using a factor of 1.
            if (this.CurrentLxdObj != null && null != this.CurrentLxdObj.displayFactor)
            {
                var denominator =
                    this.CurrentLxdObj.displayFactor.AttrDenominator;
                var numerator =
                    this.CurrentLxdObj.displayFactor.AttrNumerator;
                // The factor is the inverse of the display factor, denominator over numerator. A
                // zero numerator throws DivideByZeroException; SetData guards against this and
                // this method does not.
                factor = Convert.ToDecimal(denominator) / Convert.ToDecimal(numerator);
            }

            return factor;
        }

        /// <summary>
        /// Sets the parameter value from lxd object.
        /// </summary>
        /// <param name="lxdObject">LxdObject</param>
        private void setParameterValueFromLxdObject(LxdObject lxdObject)
        {
            // This stays 0 when there is no actual value and no simulation default.
            double actualValue = 0.0;

            try
            {
                if (lxdObject.actualValue != null)
                {
                    // The actual value is parsed with the current culture, then multiplied by the
                    // display factor when that factor is not 1.
                    if (!lxdObject.GetFactorForDisplay().Equals(1.0))
                    {
                        actualValue = Convert.ToDouble(
                            lxdObject.actualValue.ToString(),
                            CultureInfo.CurrentCulture) * lxdObject.GetFactorForDisplay();
                    }
                    else
                    {
                        actualValue = Convert.ToDouble(
                            lxdObject.actualValue.ToString(),
                            CultureInfo.CurrentCulture);
                    }
                }
                else if (ApplicationUtility.IsSimulationInProgress && lxdObject.defaultValue != null)
                {
                    string value = lxdObject.defaultValue.attrValue.ToString();
                    if (CultureInfo.CurrentCulture.Name.StartsWith("de-DE", StringComparison.CurrentCultureIgnoreCase))
                    {
                        value = value.Replace('.', ',');
                    }

                    actualValue = Convert.ToDouble(value);
                }

                // In simulation with no value at all, the text is cleared instead of showing 0.
                if (lxdObject.actualValue == null && ApplicationUtility.IsSimulationInProgress && lxdObject.defaultValue == null)
                {
                    this.SliderValueText = null;
                }
                else if (!lxdObject.GetFactorForDisplay().Equals(1.0))
                {
                    var digitsAfterComma = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(lxdObject);
                    if (digitsAfterComma > 0)
                    {
                        // The scaled value is truncated, not rounded, to the shown digits, the
                        // same way as the limits. Example: 12.349 with 2 digits gives 12.34.
                        var pow = (long)Math.Pow(10, digitsAfterComma);
                        actualValue = Math.Truncate((double)actualValue * pow) / pow;
                    }

                    this.SliderValueText = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, actualValue);
                    // The rounding here uses the model's DigitsAfterComma, which SetData set from
                    // the same drive description call.
                    this.SliderValue = Math.Round(actualValue, this.DigitsAfterComma);
                }
                else
                {
                    string unit = lxdObject.GetUnit();
                    if (lxdObject.dataType.ArrValue == GCIParameterDataType.FLOAT_32)
                    {
                        // Under de-DE the float text gets ',' as separator. The slider value is
                        // left alone because floats have no slider.
                        string actVal = actualValue.ToString();
                        if (CultureInfo.CurrentCulture.Name.StartsWith("de-DE", StringComparison.CurrentCultureIgnoreCase))
                        {
                            actVal = actVal.Replace('.', ',');
                        }

                        this.SliderValueText = actVal;
                    }
                    else if (lxdObject.dataType.ArrValue == GCIParameterDataType.UNSIGNED_64 &&
                        (unit.Equals("s") || unit.Equals("ms") || unit.Equals("µs") || unit.Equals("ns")))
                    {
                        this.SliderValueText = lxdObject.GetValueString(actualValue.ToString());
                        this.SliderValue = Math.Round(actualValue, this.DigitsAfterComma);
                    }
                    else
                    {
                        this.SliderValueText = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, actualValue);
                        this.SliderValue = Math.Round(actualValue, this.DigitsAfterComma);
                    }
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "setParameterValueFromLxdObject");
            }
        }

        #endregion
    }
}
