/*
 * Builds the one view-model behind a diagnosis summary page for a connected drive. It fills three
 * gauges, the device state, failure and safety icons, control and setpoint texts, and two
 * utilisation readings, all from the drive description's index objects. Two nested singleton
 * builders are registered with DriveService under "i500" and "i900". Each keeps one static model
 * and one collection, and on every Build it empties the collection, refills the model through the
 * private helpers and returns the collection holding it. Most readers take an object's actualValue
 * in live mode and its defaultValue.attrValue while a simulation is in progress. For i500 in
 * simulation, a 250 ms Xamarin.Forms timer moves the gauge values up and down and runs until the
 * model's Simulate flag turns false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    #region DiagnosisSummeryModel

    /// <summary>
    /// Plain property holder: only the DiagnosisOnlineParameter setter goes through
    /// ChangeAndNotify, and every other property is an auto-property or a plain field write that
    /// raises nothing by itself. Instances come only from the nested builders, which call the
    /// private helpers below and then read the properties back.
    /// </summary>
    public class DiagnosisSummeryModel : SmartKeyPadBaseModel
    {
        #region Member Variables
        private const string ARROW_SIGN = "  >";
        /// <summary>
        /// Fallback text returned or shown whenever an entry is missing or has no value. It is set
        /// to TXT_UNKNOWN in the constructor and not reassigned anywhere in this class.
        /// </summary>
        private string errorInfo;
        /// <summary>
        /// Backing flag for Simulate. While it is true, the i500 simulation timer keeps firing and
        /// Build does not start a second timer.
        /// </summary>
        private bool simulate;
        /// <summary>
        /// Per-gauge direction state that survives between timer ticks. The main and third gauges
        /// use only Up and Down. The second gauge also uses WaitUp and WaitDown to hold a value for
        /// one extra tick.
        /// </summary>
        private SimulationDirection simulateDirectionMain = SimulationDirection.Up;
        private SimulationDirection simulateDirectionSecond = SimulationDirection.Up;
        private SimulationDirection simulateDirectionThird = SimulationDirection.Up;
        /// <summary>
        /// Mirrors simulate; the Simulate setter writes both together.
        /// </summary>
        private bool isTimerOn = false;
        /// <summary>
        /// List of parameter addresses filled by SetOnlineParameters. The same instance is cleared
        /// and refilled on each Build, so anyone holding it through DiagnosisOnlineParameter sees
        /// the new contents.
        /// </summary>
        private List<string> onlineParameter;
        /// <summary>
        /// LED colour for the device state. It starts hidden and is written straight to the field
        /// by setMessageDeviceStatus, bypassing the property.
        /// </summary>
        private LED deviceStateLED = LED.LED_HIDE;
        #endregion Member Variables

        #region Private Implementation
        /// <summary>
        /// Private so that only the nested builders create the model. errorInfo has to be set here
        /// because every helper falls back to it, and the list has to exist before
        /// SetOnlineParameters calls Clear on it.
        /// </summary>
        private DiagnosisSummeryModel()
        {
            errorInfo = LocalisedString.TXT_UNKNOWN;
            onlineParameter = new List<string>();
        }
        #endregion Private Implementation

        #region Public Implementation
        #region Public Static Properties 

        /// <summary>
        /// This readonly Instance will be used by All other classes to get
        /// an instance of DiagnosisSummeryModel
        /// </summary>
        public static IBuilder<DiagnosisSummeryModel> Builder => DriveService.DriveServiceInstance.GetBuild<DiagnosisSummeryModel>();

        #endregion Public Static Properties

        #region Public Properties

        /// <summary>
        /// Assigning a new list goes through the base class's ChangeAndNotify with this property's
        /// name. SetOnlineParameters instead changes the existing list in place and never passes
        /// through this setter.
        /// </summary>
        public List<string> DiagnosisOnlineParameter
        {
            get
            {
                return onlineParameter;
            }
            set
            {
                ChangeAndNotify<List<String>>(ref this.onlineParameter, value, "DiagnosisOnlineParameter");
            }
        }
        /// <summary>
        /// Localised text for the state decoded from the 6041 status word by
        /// setMessageDeviceStatus. It is left unchanged when the word has no readable value.
        /// </summary>
        public string DeviceState { get; set; }

        /// <summary>
        /// The setter writes the field with no notification, and setMessageDeviceStatus writes the
        /// field directly as well.
        /// </summary>
        public LED DeviceStateLED
        {
            get
            {
                return this.deviceStateLED;
            }
            set
            {
                this.deviceStateLED = value;
            }
        }

        /// <summary>
        /// Setting this also sets isTimerOn to the same value. The simulation timer callback
        /// returns this flag after each tick, so setting it to false ends the timer at its next
        /// tick rather than at once.
        /// </summary>
        public bool Simulate
        {
            get
            {
                return simulate;
            }
            set
            {
                simulate = value;
                isTimerOn = simulate;
            }
        }

        /// <summary>
        /// For i500 this is the raw 603F value as text; for i900 it is an Err_&lt;a&gt;.&lt;b&gt;
        /// code built from 2010:5. It is not cleared when the source entry is missing, so an
        /// earlier code can remain.
        /// </summary>
        public string FailureCode { get; set; }

        public string FailureReason { get; set; }

        /// <summary>
        /// Set to ic_error.png or ic_warning4.png from the status-word elements, and emptied when
        /// neither element is set.
        /// </summary>
        public string FailureReasonIcon { get; set; }

        public string SafetyStatus { get; set; }

        public string SafetyStatusIcon { get; set; }

        /// <summary>
        /// Set only by the i900 builder, from comparing the 2013:2 value with the 2012:2 value.
        /// </summary>
        public string CreditsStatusIcon { get; set; }

        /// <summary>
        /// Each of the three arrow icons is set to ic_select2.png or emptied. One follows the 282A
        /// messages, Two follows the status-word error or warning element, and Three follows the
        /// i900 credits comparison.
        /// </summary>
        public string ArrowRightIconThree { get; set; }

        public string ArrowRightIconTwo { get; set; }

        public string ArrowRightIconOne { get; set; }

        /// <summary>
        /// Holds TXT_CONTROL for i500 and TXT_APPLICATION for i900; SetPointOrStateTitle likewise
        /// holds TXT_SETPOINT or TXT_STATE.
        /// </summary>
        public string ControlOrApplicationTitle { get; set; }

        public string ControlOrApplicationInfo { get; set; }

        public string SetPointOrStateTitle { get; set; }

        public string SetPointOrStateInfo { get; set; }

        public string IxtValueIcon { get; set; }

        public string IxtValue { get; set; }

        public string I2xtValue { get; set; }

        public string I2xtValueIcon { get; set; }

        /// <summary>
        /// Gauge number after scaling by the display factor and a round trip through the drive
        /// description's GetDisplayValueFromType text. The matching ...ValueStr property holds
        /// formatted text for the same reading.
        /// </summary>
        public float SpeedoMeterMainValue { get; set; }

        public string SpeedoMeterMainValueStr { get; set; }

        public string SpeedoMeterMainUnit { get; set; }

        public string SpeedoMeterMainTitle { get; set; }

        public float SpeedoMeterSecondValue { get; set; }

        public string SpeedoMeterSecondValueStr { get; set; }

        public string SpeedoMeterSecondUnit { get; set; }

        public float SpeedoMeterThirdValue { get; set; }

        public string SpeedoMeterSecondTitle { get; set; }

        public string SpeedoMeterThirdValueStr { get; set; }

        public string SpeedoMeterThirdUnit { get; set; }

        public string SpeedoMeterThirdTitle { get; set; }

        /// <summary>
        /// Taken from the low limit of the 2D4F object; the Ixt minimum and maximum come from the
        /// limits of sub-object 2D40:4 in the same way.
        /// </summary>
        public float I2xtValueMin
        {
            get;
            set;
        }

        public float I2xtValueMax
        {
            get;
            set;
        }

        public string IxtValueTitle
        {
            get;
            set;
        }

        public string I2xtValueTitle
        {
            get;
            set;
        }

        public float IxtValueMin
        {
            get;
            set;
        }

        public float IxtValueMax
        {
            get;
            set;
        }

        public float SpeedoMeterThirdValueMin
        {
            get;
            set;
        }
        public float SpeedoMeterThirdValueMax
        {
            get;
            set;
        }
        public float SpeedoMeterSecondValueMin
        {
            get;
            set;
        }

        public float SpeedoMeterSecondValueMax
        {
            get;
            set;
        }

        /// <summary>
        /// Every builder sets each gauge minimum to 0; only the maximum comes from a drive
        /// parameter.
        /// </summary>
        public float SpeedoMeterMainValueMin
        {
            get;
            set;
        }

        /// <summary>
        /// In live mode this is the raw value of the gauge's maximum parameter times its display
        /// factor. In simulation it is that parameter's default value text, parsed with the culture
        /// handling described in SimulateSpeedometerData.
        /// </summary>
        public float SpeedoMeterMainValueMax
        {
            get;
            set;
        }

        /// <summary>
        /// A composite format string such as {0:F2}, where the digit count comes from
        /// GetDigitsAfterComma of the displayed object.
        /// </summary>
        public string SpeedoMeterMainFormat { get; set; }

        public string SpeedoMeterSecondFormat { get; set; }

        public string SpeedoMeterThirdFormat { get; set; }

        #endregion Public Properties

        #region Public Functions

        /// <summary>
        /// Decodes the 6041 status word into DeviceState and the LED colour, then sets
        /// ArrowRightIconOne from the three 282A message entries. Both builders call it first when
        /// filling the non-gauge parts.
        /// </summary>
        private void setMessageDeviceStatus(IndexObjectList indexObjectList)
        {
            IndexObject indexObject = null;
            IndexSubObject subIndexObject = null;
            object indexsubObjectValue = null;
            // If 6041 is missing the whole method does nothing. DeviceState, the LED and
            // ArrowRightIconOne then all keep their previous values.
            indexObject = DriveService.DriveServiceInstance.GetIndexObject("6041", indexObjectList);

            if (indexObject != null)
            {
                // Live data comes from actualValue and simulation from the default value's
                // attrValue. The same split repeats in almost every reader in this class.
                if (ApplicationUtility.IsSimulationInProgress == false)
                {
                    if (indexObject.actualValue != null)
                    {
                        indexsubObjectValue = indexObject.actualValue;
                    }
                }
                else
                {
                    if (indexObject.defaultValue != null)
                    {
                        indexsubObjectValue = indexObject.defaultValue.attrValue;
                    }
                }

                if (indexsubObjectValue != null)
                {
                    // Converting through double lets text or floating values such as "39.0" still
                    // give a whole number.
                    long statusWord = (long)Convert.ToDouble(indexsubObjectValue);

                    // The tests run in order and the first match wins. Four of them mask with
                    // 0b_0110_1111 and three with 0b_0100_1111. Example: 0x0237 & 0x6F = 0x27,
                    // which fails the first test and matches the second, giving a green LED and
                    // TXT_OPERATION_ENABLED.
                    if ((statusWord & 0b_0110_1111) == 0b_0010_0011)
                    {
                        deviceStateLED = LED.LED_GREEN;
                        DeviceState = LocalisedString.TXT_SWITCHED_ON;
                    }
                    else if ((statusWord & 0b_0110_1111) == 0b_0010_0111)
                    {
                        deviceStateLED = LED.LED_GREEN;
                        DeviceState = LocalisedString.TXT_OPERATION_ENABLED;
                    }
                    else if ((statusWord & 0b_0110_1111) == 0b_0010_0001)
                    {
                        deviceStateLED = LED.LED_YELLOW;
                        DeviceState = LocalisedString.TXT_READY_TO_SWITCH_ON;
                    }
                    else if ((statusWord & 0b_0100_1111) == 0b_0000_0000)
                    {
                        deviceStateLED = LED.LED_YELLOW;
                        DeviceState = LocalisedString.TXT_NOT_READY_TO_SWITCH_ON;
                    }
                    else if ((statusWord & 0b_0100_1111) == 0b_0100_0000)
                    {
                        deviceStateLED = LED.LED_YELLOW;
                        DeviceState = LocalisedString.TXT_SWITCH_ON_DISABLED;
                    }
                    else if ((statusWord & 0b_0110_1111) == 0b_0000_0111)
                    {
                        deviceStateLED = LED.LED_YELLOW;
                        DeviceState = LocalisedString.TXT_QUICK_STOP_ACTIVE;
                    }
                    else if ((statusWord & 0b_0100_1111) == 0b_0000_1000)
                    {
                        deviceStateLED = LED.LED_RED;
                        DeviceState = LocalisedString.TXT_FULL_ACTIVE;
                    }
                    else
                    {
                        deviceStateLED = LED.LED_HIDE;
                        DeviceState = LocalisedString.TXT_UNKNOWN;
                    }
                }
                else
                {
                    // With no readable value only the LED is hidden; DeviceState keeps whatever
                    // text it had before.
                    deviceStateLED = LED.LED_HIDE;
                }

                // The three message entries 282A:1 to 282A:3 are read the same way. Each stays 0
                // when its entry, value or default is missing.
                subIndexObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("282A:1", indexObjectList);
                long message1 = 0;
                if (subIndexObject != null)
                {
                    if (ApplicationUtility.IsSimulationInProgress == false)
                    {
                        if (subIndexObject.actualValue != null)
                        {
                            message1 = (long)Convert.ToDouble(subIndexObject.actualValue);
                        }
                    }
                    else
                    {
                        if (subIndexObject.defaultValue != null)
                        {
                            message1 = (long)Convert.ToDouble(subIndexObject.defaultValue.attrValue);
                        }
                    }
                }

                subIndexObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("282A:2", indexObjectList);
                long message2 = 0;
                if (subIndexObject != null)
                {
                    if (ApplicationUtility.IsSimulationInProgress == false)
                    {
                        if (subIndexObject.actualValue != null)
                        {
                            message2 = (long)Convert.ToDouble(subIndexObject.actualValue);
                        }
                    }
                    else
                    {
                        if (subIndexObject.defaultValue != null)
                        {
                            message2 = (long)Convert.ToDouble(subIndexObject.defaultValue.attrValue);
                        }
                    }
                }

                subIndexObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("282A:3", indexObjectList);
                long message3 = 0;
                if (subIndexObject != null)
                {
                    if (ApplicationUtility.IsSimulationInProgress == false)
                    {
                        if (subIndexObject.actualValue != null)
                        {
                            message3 = (long)Convert.ToDouble(subIndexObject.actualValue);
                        }
                    }
                    else
                    {
                        if (subIndexObject.defaultValue != null)
                        {
                            message3 = (long)Convert.ToDouble(subIndexObject.defaultValue.attrValue);
                        }
                    }
                }

                // One non-zero message is enough to show the arrow icon; all three at 0 clears it.
                if (message1 != 0 || message2 != 0 || message3 != 0)
                {
                    ArrowRightIconOne = "ic_select2.png";
                }
                else
                {
                    ArrowRightIconOne = String.Empty;
                }
            }
        }

        /// <summary>
        /// Sets the failure icon, the second arrow and the safety line from single entries of the
        /// status word. GetActiveBitValues turns the 6041 value into an int array, and the code
        /// compares elements 3, 7 and 15 with 1 or 0 by position.
        /// </summary>
        private void setFailureandSafetyStatus(IndexObjectList indexObjectList)
        {
            IndexObject indexObject = null;

            indexObject = DriveService.DriveServiceInstance.GetIndexObject("6041", indexObjectList);
            int[] statusWordValues = null;
            if (indexObject != null)
            {
                if (ApplicationUtility.IsSimulationInProgress == false)
                {
                    if (indexObject.actualValue != null)
                    {
                        // This path uses Convert.ToUInt64 rather than the double route used
                        // elsewhere. The value must therefore convert straight to an unsigned
                        // whole number; a text value such as "39.0" would not.
                        statusWordValues = DriveService.DriveServiceInstance.GetActiveBitValues(Convert.ToUInt64(indexObject.actualValue));
                    }
                }
                else
                {
                    if (indexObject.defaultValue != null)
                    {
                        statusWordValues = DriveService.DriveServiceInstance.GetActiveBitValues(Convert.ToUInt64(indexObject.defaultValue.attrValue));
                    }
                }

                if (statusWordValues != null)
                {

                    // Element 3 takes priority over element 7: with both at 1 the error icon is
                    // shown. An array with fewer than eight elements leaves both icons and the
                    // arrow as they were.
                    if (statusWordValues.Length > 7)
                    {
                        if (statusWordValues[3] == 1)
                        {
                            ArrowRightIconTwo = "ic_select2.png";
                            FailureReasonIcon = "ic_error.png";
                        }
                        else if (statusWordValues[7] == 1)
                        {
                            ArrowRightIconTwo = "ic_select2.png";
                            FailureReasonIcon = "ic_warning4.png";
                        }
                        else
                        {
                            FailureReasonIcon = String.Empty;
                            ArrowRightIconTwo = String.Empty;
                        }
                    }

                    // Element 15 at 0 shows TXT_SAVE_TORQUE_OFF with a warning icon, and any other
                    // value clears the line. Fewer than sixteen elements leave the safety line
                    // unchanged.
                    if (statusWordValues.Length > 15)
                    {
                        if (statusWordValues[15] == 0)
                        {
                            SafetyStatus = LocalisedString.TXT_SAVE_TORQUE_OFF;
                            SafetyStatusIcon = "ic_warning4.png";
                        }
                        else
                        {
                            SafetyStatus = String.Empty;
                            SafetyStatusIcon = String.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the selection text for a sub-object's value. The value goes through double and
        /// long first, so 3.0 becomes "3" before GetSelectedText looks it up. A missing sub-object
        /// or value returns errorInfo.
        /// </summary>
        private string setDataFromSelectText(string address, IndexObjectList indexObjectList)
        {
            IndexSubObject indexSubObject = null;
            indexSubObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, indexObjectList);

            var dataForArgument = errorInfo;

            if (indexSubObject != null)
            {
                if (ApplicationUtility.IsSimulationInProgress == false)
                {
                    if (indexSubObject.actualValue != null)
                    {
                        dataForArgument = indexSubObject.GetSelectedText(((long)Convert.ToDouble(indexSubObject.actualValue)).ToString());
                    }
                }
                else
                {
                    if (indexSubObject.defaultValue != null)
                    {
                        dataForArgument = indexSubObject.GetSelectedText(((long)Convert.ToDouble(indexSubObject.defaultValue.attrValue)).ToString());
                    }
                }
            }
            return dataForArgument;
        }

        /// <summary>
        /// Builds the setpoint line from three kinds of input: the control text from 282B:2, the
        /// selector in 282B:4, and either a speed computed from 6076 and 2948 or a formatted 2B0E
        /// or 2B0F:0 value. It returns "&lt;control&gt;  &lt;value unit&gt;" in live mode and only
        /// the control text in simulation.
        /// </summary>
        private string SetSetpointData(IndexObjectList indexObjectList)
        {
            IndexSubObject indexSubObject = null;
            LxdObject lxdObject = null;
            string controlorapplicationvalue = string.Empty;
            // Starts at -1, so with no value in 282B:4 the cast (long)-1 is not 2 and the other
            // branch runs. A failed TryParse sets it to 0, which takes that branch as well.
            var setpointvalue = (double)-1;
            string setpointValueInUser = string.Empty;
            string unitOfSetpoint = string.Empty;
            string setpointStr = string.Empty;
            // Text for the control or application selection; it stays empty when 282B:2 or its
            // value is missing.
            indexSubObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("282B:2", indexObjectList);
            if (indexSubObject != null)
            {
                if (ApplicationUtility.IsSimulationInProgress == false)
                {
                    if (indexSubObject.actualValue != null)
                    {
                        controlorapplicationvalue = Convert.ToString(indexSubObject.actualValue);
                        controlorapplicationvalue = indexSubObject.GetSelectedText(controlorapplicationvalue);

                    }
                }
                else
                {
                    if (indexSubObject.defaultValue != null)
                    {
                        controlorapplicationvalue = Convert.ToString(indexSubObject.defaultValue.attrValue);
                        controlorapplicationvalue = indexSubObject.GetSelectedText(controlorapplicationvalue);
                    }
                }
            }
            // If 282B:4 itself is missing, the method returns errorInfo without building any text.
            indexSubObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("282B:4", indexObjectList);
            setpointStr = errorInfo;
            if (indexSubObject != null)
            {
                if (ApplicationUtility.IsSimulationInProgress == false)
                {
                    if (indexSubObject.actualValue != null)
                    {
                        double.TryParse(indexSubObject.actualValue.ToString(), out setpointvalue);
                    }
                }
                else
                {
                    if (indexSubObject.defaultValue != null)
                    {
                        double.TryParse(indexSubObject.defaultValue.attrValue.ToString(), out setpointvalue);
                    }
                }



                IndexObject indexObject = null;
                // For selector 2 the setpoint is the display-scaled 6076 value times a factor from
                // 2948. Example: 6076 scales to 1500, and 2948 holds 100 with a display factor of
                // 0.01, so the factor is 1 and the text is "1500" plus 6076's unit. A missing 6076
                // or 2948 leaves its term at 0, so the product is 0.
                if ((long)setpointvalue == 2)
                {
                    double speed = 0;
                    double factor = 0;
                    indexObject = DriveService.DriveServiceInstance.GetIndexObject("6076", indexObjectList);
                    if (indexObject != null)
                    {
                        if (ApplicationUtility.IsSimulationInProgress == false)
                        {
                            speed = Convert.ToDouble(indexObject.actualValue) * indexObject.GetFactorForDisplay();
                            unitOfSetpoint = indexObject.GetUnit();
                        }
                        else
                        {
                            speed = Convert.ToDouble(indexObject.defaultValue.attrValue) * indexObject.GetFactorForDisplay();
                            unitOfSetpoint = indexObject.GetUnit();
                        }
                    }

                    indexObject = DriveService.DriveServiceInstance.GetIndexObject("2948", indexObjectList);
                    if (indexObject != null)
                    {
                        if (ApplicationUtility.IsSimulationInProgress == false)
                        {
                            // The display factor comes from sub-index 1 of 2948, while the raw
                            // value is the object's own, truncated to a whole number before
                            // scaling.
                            var iun = DriveService.DriveServiceInstance.GetIndexSubObject("1", indexObject.SubIndexObjectRecord);
                            factor = (long)Convert.ToDouble(indexObject.actualValue) * iun.GetFactorForDisplay();
                        }
                        else
                        {
                            var iun = DriveService.DriveServiceInstance.GetIndexSubObject("1", indexObject.SubIndexObjectRecord);
                            factor = (long)Convert.ToDouble(indexObject.defaultValue.attrValue) * iun.GetFactorForDisplay();
                        }
                    }

                    setpointvalue = speed * factor;
                    setpointValueInUser = string.Format("{0} {1}", setpointvalue.ToString(), unitOfSetpoint);
                }
                else
                {
                    // Other selector values are formatted with the drive description's type
                    // formatting: live mode uses 2B0E and simulation uses 2B0F:0. The value part
                    // stays empty when the object or the drive description is missing.
                    if (ApplicationUtility.IsSimulationInProgress == false)
                    {
                        indexObject = DriveService.DriveServiceInstance.GetIndexObject("2B0E", indexObjectList);
                        if (indexObject != null && DriveService.DriveServiceInstance.ConnectedDrive != null && DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription != null)
                        {
                            var setpointval = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(indexObject, (float)Convert.ToDouble(indexObject.actualValue) * indexObject.GetFactorForDisplay());
                            setpointValueInUser = string.Format("{0} {1}", setpointval, indexObject.GetUnit());
                        }
                    }
                    else
                    {
                        lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2B0F:0", indexObjectList);
                        if (lxdObject != null && DriveService.DriveServiceInstance.ConnectedDrive != null && DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription != null)
                        {
                            var setpointval = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, (float)Convert.ToDouble(lxdObject.actualValue) * lxdObject.GetFactorForDisplay());
                            setpointValueInUser = string.Format("{0} {1}", setpointval, lxdObject.GetUnit());
                        }
                    }

                }
                // In simulation only the control text is returned; SimulateSpeedometerData appends
                // the main gauge value and unit itself on each tick.
                if (!ApplicationUtility.IsSimulationInProgress)
                {
                    setpointStr = string.Format("{0}  {1}",
                    controlorapplicationvalue, setpointValueInUser);
                }
                else
                {
                    setpointStr = controlorapplicationvalue;
                }

            }

            return setpointStr;
        }

        /// <summary>
        /// Fills the two utilisation readings: Ixt from sub-object 2D40:4 and I2xt from object
        /// 2D4F. For each one, the limits give min and max, GetName(false) gives the title and
        /// GetValueString gives the text. A missing entry leaves the text at errorInfo and keeps
        /// the old min, max and title.
        /// </summary>
        private void setDeviceAndMotorUtilisation(IndexObjectList indexObjectList)
        {
            IndexObject indexObject = null;
            IndexSubObject indexSubObject = null;

            indexSubObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("2D40:4", indexObjectList);
            IxtValue = errorInfo;
            if (indexSubObject != null)
            {
                IxtValueMin = (float)Convert.ToDouble(indexSubObject.limits.attrLowLimit);
                IxtValueMax = (float)Convert.ToDouble(indexSubObject.limits.attrHighLimit);
                IxtValueTitle = indexSubObject.GetName(false);
                if (ApplicationUtility.IsSimulationInProgress == false)
                {
                    if (indexSubObject.actualValue != null)
                    {
                        IxtValue = indexSubObject.GetValueString();
                    }
                }
                else
                {
                    if (indexSubObject.defaultValue != null)
                    {
                        // In simulation the default value's text is passed to GetValueString, so
                        // it is formatted like a live value.
                        IxtValue = indexSubObject.GetValueString(indexSubObject.defaultValue.attrValue.ToString());
                    }
                }
            }
            indexObject = DriveService.DriveServiceInstance.GetIndexObject("2D4F", indexObjectList);

            I2xtValue = errorInfo;
            if (indexObject != null)
            {
                I2xtValueMin = (float)Convert.ToDouble(indexObject.limits.attrLowLimit);
                I2xtValueMax = (float)Convert.ToDouble(indexObject.limits.attrHighLimit);
                I2xtValueTitle = indexObject.GetName(false);

                if (ApplicationUtility.IsSimulationInProgress == false)
                {
                    if (indexObject.actualValue != null)
                    {
                        I2xtValue = indexObject.GetValueString();
                    }
                }
                else
                {
                    if (indexObject.defaultValue != null)
                    {
                        I2xtValue = indexObject.GetValueString(indexObject.defaultValue.attrValue.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Copies the addresses into the existing list in order and keeps duplicates, since the
        /// i500 list names 6041:0 and 282B:4 twice. A null array throws inside the try, and the
        /// exception is only logged, leaving the list empty.
        /// </summary>
        public void SetOnlineParameters(string[] parameterList)
        {
            try
            {
                onlineParameter.Clear();
                foreach (var param in parameterList)
                {
                    onlineParameter.Add(param);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Stops the i500 simulation. Setting Simulate to false ends the timer at its next tick and
        /// lets the next Build start a fresh one, and every gauge restarts in the Up direction.
        /// </summary>
        public void ResetSimulateParameters()
        {
            this.Simulate = false;
            simulateDirectionMain = SimulationDirection.Up;
            simulateDirectionSecond = SimulationDirection.Up;
            simulateDirectionThird = SimulationDirection.Up;
        }

        #endregion Public Functions

        #endregion Public Implementation

        #region DiagnosisSummeryModel Builder for i500

        /// <summary>
        /// Builder for drives registered as "i500". Instance has to be read once so that the
        /// constructor registers Build with DriveService. After that, all state lives in static
        /// fields shared by every call.
        /// </summary>
        public class i500DiagnosisSummaryBuilder
        {
            /// <summary>
            /// Copied unchanged, in this order, into DiagnosisOnlineParameter on every Build.
            /// </summary>
            private static readonly String[] parameterIndexList = new String[] { "282B:4", "2B0F:0", "2D88:0", "2DA2:1", "6041:0", "282A:1", "282A:2", "282A:3", "603F:0", "6041:0", "282B:1", "282B:2", "282B:4", "6076:0", "2948:1", "2B0E:0", "2D40:4", "2D4F:0", "2916:0", "6075:0", "2C01:6", "6077:0" };

            #region Private Static Variables
            /// <summary>
            /// The collection and the model are created together on the first Build, or on the
            /// first Build after ResetDiagnosisSummaryModelInstance, and reused afterwards. Each
            /// Build empties the collection and adds the same model back.
            /// </summary>
            private static ObservableCollection<SmartKeyPadBaseModel> DiagnosisSummeryModelCollection = null;
            private static DiagnosisSummeryModel diagnosisSummaryModel = null;
            /// <summary>
            /// Set on every Build and read by SetOtherDiagnosisParameters. The two speedometer
            /// methods read the list again themselves.
            /// </summary>
            private static IndexObjectList indexObjectList = null;
            private static i500DiagnosisSummaryBuilder instance = null;
            #endregion Private Static Variables

            #region Constructor
            /// <summary>
            /// register of itself
            /// </summary>
            private i500DiagnosisSummaryBuilder()
            {
                // Registration happens once, when Instance first creates the object; later reads
                // of Instance return the same object without registering again.
                DriveService.DriveServiceInstance.RegisterModelBuilders<DiagnosisSummeryModel>("i500", Build);
            }
            #endregion Constructor           
            #region Public Static Properties
            /// <summary>
            /// Singleton instance which registers this builder when first created.
            /// </summary>
            public static i500DiagnosisSummaryBuilder Instance
            {
                get
                {
                    if (instance == null)
                        instance = new i500DiagnosisSummaryBuilder();

                    return instance;
                }
            }
            #endregion Public Static Properties
            /// <summary>
            /// Drops the shared model so that the next Build creates a new model and a new
            /// collection. The simulation direction fields and the Simulate flag are not touched
            /// here.
            /// </summary>
            public static void ResetDiagnosisSummaryModelInstance()
            {
                if (diagnosisSummaryModel != null)
                {
                    diagnosisSummaryModel = null;
                }
            }

            #region Static Functions

            /// <summary>
            /// Builds the view-model which will be used by the diagnosis summary page according to the connected drive model.
            /// </summary>
            /// <returns></returns>
            private static ObservableCollection<SmartKeyPadBaseModel> Build()
            {
                // The first call, or the first after a reset, creates both the model and the
                // collection. Later calls refill the same model in place.
                if (diagnosisSummaryModel == null)
                {
                    diagnosisSummaryModel = new DiagnosisSummeryModel();
                    DiagnosisSummeryModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
                }
                try
                {
                    // The collection is cleared before anything that can throw. An exception, for
                    // example with no connected drive, is logged and the collection is returned
                    // empty rather than holding an old model.
                    DiagnosisSummeryModelCollection.Clear();
                    indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    diagnosisSummaryModel.SetOnlineParameters(parameterIndexList);

                    if (indexObjectList != null)
                    {
                        // Live mode refreshes the gauges and texts on every Build. In simulation
                        // they are set up only when no timer is running; while a timer runs, Build
                        // just returns the model that the timer keeps updating.
                        if (ApplicationUtility.IsSimulationInProgress == false)
                        {
                            setSpeedometerData();
                            SetOtherDiagnosisParameters();
                        }
                        else
                        {
                            if (diagnosisSummaryModel.Simulate == false)
                            {
                                // SimulateSpeedometerData sets Simulate to true before starting
                                // its timer, so later Builds skip this branch until
                                // ResetSimulateParameters clears the flag.
                                SimulateSpeedometerData();
                                SetOtherDiagnosisParameters();
                            }
                        }
                        // The model is added only when the drive description has an index list.
                        // Without one, the caller receives an empty collection.
                        DiagnosisSummeryModelCollection.Add(diagnosisSummaryModel);
                    }
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
                return DiagnosisSummeryModelCollection;
            }

            /// <summary>
            /// Fills the three gauges from live values. Each gauge has an address for its value and
            /// title, one for its formatted text, one for its unit, and one whose value times its
            /// display factor becomes the maximum; the minimum is always 0. The addresses default
            /// to 2B0F:0, 2D88:0 and 2DA2:1 and are switched when 282B:4 reports 2.
            /// </summary>
            private static void setSpeedometerData()
            {
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                IndexSubObject subIndexObject = null;
                IndexObject indexObject = null;
                LxdObject Lxdobject = null;
                string speedoMeterMainDisplayParameterIndex = "2B0F:0";
                string speedoMeterMainMinMaxparameterIndex = "2916:0";
                string speedoMeterMainUnitparameterIndex = "2B0F:0";
                string speedoMeterMainValueStrParameterIndex = "2B0F:0";
                string speedoMeterTwoDisplayParameterIndex = "2D88:0";
                string speedoMeterTwoMinMaxparameterIndex = "6075:0";
                string speedoMeterTwoUnitparameterIndex = "2D88:0";
                string speedoMeterTwoValueStrParameterIndex = "2D88:0";
                string speedoMeterThreeDisplayParameterIndex = "2DA2:1";
                string speedoMeterThreeMinMaxparameterIndex = "2C01:6";
                string speedoMeterThreeUnitparameterIndex = "2C01:6";
                if (indexObjectList != null)
                {
                    Lxdobject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("282B:4", indexObjectList);
                    int setpointStatus = 0;
                    if (Lxdobject != null && Lxdobject.actualValue != null)
                    {
                        // Convert.ToInt32 is applied to the text form, so the value has to be
                        // whole-number text. Any value other than 2 keeps the default addresses.
                        setpointStatus = Convert.ToInt32(Lxdobject.actualValue.ToString());
                        switch (setpointStatus)
                        {
                            case 0:
                            case 1:
                                break;
                            // Selector 2 moves 6076 onto the main gauge, with 6077 as its text
                            // source, and moves 2B0F:0 onto the second gauge.
                            case 2:
                                speedoMeterMainDisplayParameterIndex = "6076:0";
                                speedoMeterMainMinMaxparameterIndex = "6076:0";
                                speedoMeterMainUnitparameterIndex = "6076:0";
                                speedoMeterMainValueStrParameterIndex = "6077:0";
                                speedoMeterTwoDisplayParameterIndex = "2B0F:0";
                                speedoMeterTwoMinMaxparameterIndex = "2916:0";
                                speedoMeterTwoUnitparameterIndex = "2B0F:0";
                                speedoMeterTwoValueStrParameterIndex = "2B0F:0";
                                break;
                        }
                    }

                    indexObject = null;
                    // Explicit cast: if the entry at this address is another kind of object, the
                    // cast throws. Build then logs the exception and returns the collection
                    // without the model.
                    indexObject = (IndexObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainDisplayParameterIndex, indexObjectList);
                    if (indexObject != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterMainTitle = indexObject.GetName(false);
                        if (indexObject.actualValue != null)
                        {
                            // For selector 2 the shown value combines 6076 and 6077. A temporary
                            // object multiplies their display-factor numerators and denominators
                            // and holds raw6076 × raw6077 / 100; for example, raw values 3000 and
                            // 50 give 1500 before the combined factor is applied. If 6077 or its
                            // value is missing, the main value keeps what it had before.
                            if (setpointStatus == 2)
                            {
                                var objectFtg = (IndexObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("6077:0", indexObjectList);
                                if (objectFtg != null)
                                {
                                    if (objectFtg.actualValue != null)
                                    {
                                        diagnosisSummaryModel.SpeedoMeterMainTitle = string.Format("{0} * {1}", indexObject.GetName(false), objectFtg.GetName(false));
                                        LxdObject lxdObj = new LxdObject
                                        {
                                            displayFactor = new DisplayFactor
                                            {
                                                AttrNumerator = indexObject.displayFactor.AttrNumerator * objectFtg.displayFactor.AttrNumerator,
                                                AttrDenominator = indexObject.displayFactor.AttrDenominator * objectFtg.displayFactor.AttrDenominator
                                            },
                                            actualValue = (float)(Convert.ToDouble(indexObject.actualValue) * Convert.ToDouble(objectFtg.actualValue) / 100.0)
                                        };
                                        diagnosisSummaryModel.SpeedoMeterMainValue = (float)(Convert.ToDouble(lxdObj.actualValue) * lxdObj.GetFactorForDisplay());
                                        // The float is passed through GetDisplayValueFromType and
                                        // parsed back, so the stored number is the value of the
                                        // formatted text rather than the raw product.
                                        diagnosisSummaryModel.SpeedoMeterMainValue = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObj,
                                            diagnosisSummaryModel.SpeedoMeterMainValue));
                                    }
                                }
                            }
                            else
                            {
                                diagnosisSummaryModel.SpeedoMeterMainValue = (float)Convert.ToDouble(indexObject.actualValue) * (float)indexObject.GetFactorForDisplay();
                                diagnosisSummaryModel.SpeedoMeterMainValue = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(indexObject,
                                    diagnosisSummaryModel.SpeedoMeterMainValue));
                            }
                        }
                        // The formatted text uses the text-source object's type, which under
                        // selector 2 is 6077 rather than the displayed object. Without that
                        // object, the float's own ToString is used.
                        LxdObject obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainValueStrParameterIndex, indexObjectList);
                        if (obj != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterMainValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(obj,
                                diagnosisSummaryModel.SpeedoMeterMainValue);
                        }
                        else
                        {
                            diagnosisSummaryModel.SpeedoMeterMainValueStr = diagnosisSummaryModel.SpeedoMeterMainValue.ToString();
                        }

                        // Example: GetDigitsAfterComma returning 1 gives the format string {0:F1}.
                        diagnosisSummaryModel.SpeedoMeterMainFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(indexObject) + "}";
                        obj = null;
                        obj = (LxdObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainUnitparameterIndex, indexObjectList);
                        if (obj != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterMainUnit = obj.GetUnit();
                        }

                        // Under selector 2 the maximum is read from 6076 itself, so the gauge
                        // maximum equals the current display-scaled 6076 value.
                        diagnosisSummaryModel.SpeedoMeterMainValueMin = 0;
                        indexObject = null;
                        indexObject = (IndexObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainMinMaxparameterIndex, indexObjectList);
                        if (indexObject != null && indexObject.actualValue != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterMainValueMax = (float)Convert.ToDouble(indexObject.actualValue) * (float)indexObject.GetFactorForDisplay();
                        }
                    }

                    indexObject = null;
                    // The second gauge follows the same steps without the 6077 combination. Its
                    // maximum comes from 6075:0, or from 2916:0 under selector 2.
                    indexObject = (IndexObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoDisplayParameterIndex, indexObjectList);
                    if (indexObject != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterSecondTitle = indexObject.GetName(false);
                        if (indexObject.actualValue != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterSecondValue = (float)Convert.ToDouble(indexObject.actualValue) * (float)indexObject.GetFactorForDisplay();
                            diagnosisSummaryModel.SpeedoMeterSecondValue = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(indexObject,
                                diagnosisSummaryModel.SpeedoMeterSecondValue));
                        }
                        LxdObject obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoValueStrParameterIndex, indexObjectList);
                        if (obj != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterSecondValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(obj,
                                diagnosisSummaryModel.SpeedoMeterSecondValue);
                        }
                        else
                        {
                            diagnosisSummaryModel.SpeedoMeterSecondValueStr = diagnosisSummaryModel.SpeedoMeterSecondValue.ToString();
                        }

                        diagnosisSummaryModel.SpeedoMeterSecondFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(indexObject) + "}";
                        obj = null;
                        obj = (LxdObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoUnitparameterIndex, indexObjectList);
                        if (obj != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterSecondUnit = obj.GetUnit();
                        }

                        diagnosisSummaryModel.SpeedoMeterSecondValueMin = 0;
                        indexObject = null;
                        indexObject = (IndexObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoMinMaxparameterIndex, indexObjectList);
                        if (indexObject != null && indexObject.actualValue != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterSecondValueMax = (float)Convert.ToDouble(indexObject.actualValue) * (float)indexObject.GetFactorForDisplay();
                        }
                    }
                    subIndexObject = null;
                    subIndexObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeDisplayParameterIndex, indexObjectList);
                    if (subIndexObject != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterThirdTitle = subIndexObject.GetName(false);
                        if (subIndexObject.actualValue != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterThirdValue = (float)Convert.ToDouble(subIndexObject.actualValue) * (float)subIndexObject.GetFactorForDisplay();
                            diagnosisSummaryModel.SpeedoMeterThirdValue = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(subIndexObject,
                                diagnosisSummaryModel.SpeedoMeterThirdValue));
                        }
                        // Here the text is formatted with the display object, but only when the
                        // 2C01:6 entry exists; without it, the float's ToString is used.
                        LxdObject obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeMinMaxparameterIndex, indexObjectList);
                        if (obj != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterThirdValueStr = DriveService.DriveServiceInstance?.ConnectedDrive?.DriveDescription?.GetDisplayValueFromType(subIndexObject,
                     diagnosisSummaryModel.SpeedoMeterThirdValue);
                        }
                        else
                        {
                            diagnosisSummaryModel.SpeedoMeterThirdValueStr = diagnosisSummaryModel.SpeedoMeterThirdValue.ToString();
                        }

                        diagnosisSummaryModel.SpeedoMeterThirdFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(subIndexObject) + "}";
                        obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeUnitparameterIndex, indexObjectList);
                        if (obj != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterThirdUnit = obj.GetUnit();
                        }

                        diagnosisSummaryModel.SpeedoMeterThirdValueMin = 0;
                        subIndexObject = null;
                        subIndexObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeMinMaxparameterIndex, indexObjectList);
                        if (subIndexObject != null && subIndexObject.actualValue != null)
                        {
                            diagnosisSummaryModel.SpeedoMeterThirdValueMax = (float)Convert.ToDouble(subIndexObject.actualValue) * (float)subIndexObject.GetFactorForDisplay();
                        }
                    }
                }
            }
            /// <summary>
            /// Fills everything except the gauges, in this order: device state and messages,
            /// failure code and reason from 603F, failure and safety icons, the control text from
            /// 282B:1, the setpoint text, and then utilisation. It depends on the static
            /// indexObjectList that Build set just before.
            /// </summary>
            private static void SetOtherDiagnosisParameters()
            {
                IndexObject indexObject = null;
                diagnosisSummaryModel.setMessageDeviceStatus(indexObjectList);

                indexObject = DriveService.DriveServiceInstance.GetIndexObject("603F", indexObjectList);
                // FailureReason is cleared first, so a code of 0 shows no reason. FailureCode is
                // overwritten only when 603F has a value.
                diagnosisSummaryModel.FailureReason = string.Empty;
                if (indexObject != null)
                {
                    if (ApplicationUtility.IsSimulationInProgress == false)
                    {
                        if (indexObject.actualValue != null)
                        {
                            diagnosisSummaryModel.FailureCode = Convert.ToString(indexObject.actualValue);
                            // A non-zero code is looked up as selection text, and if no text is
                            // found the raw value is shown instead. Example: code 8 with no
                            // matching text shows "8".
                            if (Convert.ToInt32(diagnosisSummaryModel.FailureCode) != 0)
                            {
                                diagnosisSummaryModel.FailureReason = indexObject.GetSelectedText(diagnosisSummaryModel.FailureCode);
                                if (string.IsNullOrEmpty(diagnosisSummaryModel.FailureReason))
                                {
                                    diagnosisSummaryModel.FailureReason = Convert.ToString(indexObject.actualValue);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (indexObject.defaultValue != null)
                        {
                            diagnosisSummaryModel.FailureCode = Convert.ToString(indexObject.defaultValue.attrValue);
                            if (Convert.ToInt32(diagnosisSummaryModel.FailureCode) != 0)
                            {
                                diagnosisSummaryModel.FailureReason = indexObject.GetSelectedText(diagnosisSummaryModel.FailureCode);
                                if (string.IsNullOrEmpty(diagnosisSummaryModel.FailureReason))
                                {
                                    diagnosisSummaryModel.FailureReason = Convert.ToString(indexObject.actualValue);
                                }
                            }
                        }
                    }
                }

                // Called after the failure code so that the icon and arrow reflect the status word
                // independently of whether a reason text was found.
                diagnosisSummaryModel.setFailureandSafetyStatus(indexObjectList);

                // The titles are the localised Control and Setpoint labels; the i900 builder uses
                // Application and State instead.
                diagnosisSummaryModel.ControlOrApplicationTitle = LocalisedString.TXT_CONTROL;
                diagnosisSummaryModel.ControlOrApplicationInfo = diagnosisSummaryModel.setDataFromSelectText("282B:1", indexObjectList);
                diagnosisSummaryModel.SetPointOrStateTitle = LocalisedString.TXT_SETPOINT;
                diagnosisSummaryModel.SetPointOrStateInfo = diagnosisSummaryModel.SetSetpointData(indexObjectList);

                diagnosisSummaryModel.setDeviceAndMotorUtilisation(indexObjectList);
                diagnosisSummaryModel.I2xtValueIcon = "ic_motor2.png";
            }

            /// <summary>
            /// Starts the i500 demo. It sets Simulate and then, every 250 ms, moves each gauge's
            /// raw value one step and stores it back into the index object. It also refreshes the
            /// title, value, text, format, unit and maximum, rebuilds the setpoint line and hands
            /// the model to DriveService. The timer keeps running while the callback returns true,
            /// that is, until Simulate is set to false.
            /// </summary>
            private static void SimulateSpeedometerData()
            {
                // Read once and captured by the timer callback, so every tick works on the list
                // that was current when the simulation started.
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                IndexSubObject subIndexObject = null;
                IndexObject indexObject = null;
                LxdObject Lxdobject = null;
                string speedoMeterMainDisplayParameterIndex = "2B0F:0";
                string speedoMeterMainMinMaxparameterIndex = "2916:0";
                string speedoMeterMainUnitparameterIndex = "2B0F:0";
                string speedoMeterTwoDisplayParameterIndex = "2D88:0";
                string speedoMeterTwoMinMaxparameterIndex = "6075:0";
                string speedoMeterTwoUnitparameterIndex = "2D88:0";
                string speedoMeterThreeDisplayParameterIndex = "2DA2:1";
                string speedoMeterThreeMinMaxparameterIndex = "2C01:6";
                string speedoMeterThreeUnitparameterIndex = "2C01:6";
                // Set before the timer starts, so a Build during the run does not start another
                // timer and the first tick's return value is true.
                diagnosisSummaryModel.Simulate = true;

                // Device.StartTimer calls this callback on each 250 ms interval and stops once it
                // returns false.
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    Lxdobject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoDisplayParameterIndex, indexObjectList);
                    if (Lxdobject != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterSecondTitle = Lxdobject.GetName(false);
                        int value = 0;
                        object obj = Lxdobject.actualValue;
                        // For this gauge only, the default value is null-checked before being used
                        // as the starting point when no actual value has been stored yet.
                        if (obj == null && Lxdobject.defaultValue != null)
                        {
                            obj = Lxdobject.defaultValue.attrValue;
                        }
                        if (obj != null)
                        {
                            // Convert.ToInt16 rounds the double to the nearest whole number, with
                            // halves going to the even neighbour, so 2.5 gives 2.
                            value = Convert.ToInt16(Convert.ToDouble(obj));
                            // The second gauge moves one step every two ticks. Up adds 1 and
                            // switches to WaitUp, and WaitUp switches back to Up without a change.
                            // Traced from 0, the values run 1, 1, 2, 2 … 5, 5; then Up at 5 gives
                            // 4 and WaitDown, and the value falls the same way until Down at 0
                            // turns it back up.
                            if (diagnosisSummaryModel.simulateDirectionSecond == SimulationDirection.Up)
                            {
                                if (value < 5)
                                {
                                    value = value + 1;
                                    diagnosisSummaryModel.simulateDirectionSecond = SimulationDirection.WaitUp;
                                }
                                else
                                {
                                    value = value - 1;
                                    diagnosisSummaryModel.simulateDirectionSecond = SimulationDirection.WaitDown;
                                }
                            }
                            else if (diagnosisSummaryModel.simulateDirectionSecond == SimulationDirection.WaitUp)
                            {
                                diagnosisSummaryModel.simulateDirectionSecond = SimulationDirection.Up;
                            }
                            else if (diagnosisSummaryModel.simulateDirectionSecond == SimulationDirection.Down)
                            {
                                if (value > 0)
                                {
                                    value = value - 1;
                                    diagnosisSummaryModel.simulateDirectionSecond = SimulationDirection.WaitDown;
                                }
                                else
                                {
                                    value = value + 1;
                                    diagnosisSummaryModel.simulateDirectionSecond = SimulationDirection.WaitUp;
                                }
                            }
                            else if (diagnosisSummaryModel.simulateDirectionSecond == SimulationDirection.WaitDown)
                            {
                                diagnosisSummaryModel.simulateDirectionSecond = SimulationDirection.Down;
                            }

                            diagnosisSummaryModel.SpeedoMeterSecondValue = (float)(value * Lxdobject.GetFactorForDisplay());
                            if (DriveService.DriveServiceInstance.ConnectedDrive != null && DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription != null)
                            {
                                diagnosisSummaryModel.SpeedoMeterSecondValue = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(Lxdobject,
                                    diagnosisSummaryModel.SpeedoMeterSecondValue));
                                // The text is formatted from the value already round-tripped
                                // above, so the text and the number agree.
                                diagnosisSummaryModel.SpeedoMeterSecondValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(Lxdobject,
                               Convert.ToDouble(diagnosisSummaryModel.SpeedoMeterSecondValue));
                                diagnosisSummaryModel.SpeedoMeterSecondFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(Lxdobject) + "}";
                            }

                            // Storing the raw step back into actualValue is what carries the
                            // simulation from one tick to the next. It also changes the shared
                            // index object for any other reader.
                            Lxdobject.actualValue = value;
                            LxdObject obj1 = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoUnitparameterIndex, indexObjectList);
                            if (obj1 != null)
                            {
                                diagnosisSummaryModel.SpeedoMeterSecondUnit = obj1.GetUnit();
                            }

                            diagnosisSummaryModel.SpeedoMeterSecondValueMin = 0;
                            indexObject = null;
                            indexObject = (IndexObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoMinMaxparameterIndex, indexObjectList);
                            if (indexObject != null && indexObject.defaultValue != null)
                            {
                                // Maxima come from default value text. For a culture name starting
                                // with de-DE, the point is replaced by a comma and the text is
                                // parsed with the current culture, so "1.5" becomes "1,5" and
                                // reads as 1.5; other cultures parse the text with the invariant
                                // culture.
                                if (CultureInfo.CurrentCulture.Name.StartsWith("de-DE", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    string strMax = indexObject.defaultValue.attrValue.ToString().Replace(".", ",");
                                    diagnosisSummaryModel.SpeedoMeterSecondValueMax = (float)Convert.ToDouble(strMax);
                                }
                                else
                                {
                                    diagnosisSummaryModel.SpeedoMeterSecondValueMax = (float)Convert.ToDouble(indexObject.defaultValue.attrValue, CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    }


                    // The main gauge reads and writes back 2B0F:0, the same address that
                    // SetSetpointData formats in simulation.
                    Lxdobject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainDisplayParameterIndex, indexObjectList);
                    if (Lxdobject != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterMainTitle = Lxdobject.GetName(false);
                        int value = 0;
                        object obj = Lxdobject.actualValue;
                        if (obj == null)
                        {
                            obj = Lxdobject.defaultValue.attrValue;
                        }
                        if (obj != null)
                        {
                            value = Convert.ToInt16(Convert.ToDouble(obj));
                            // The main gauge steps by 45 on every tick with no pause. From 0 it
                            // climbs 45, 90 … 450; Up at 450 gives 405 and turns Down, and Down at
                            // 0 gives 45 and turns Up. A start off the 45 grid, such as 10, runs
                            // 55 … 460, 415 … 10, then -35 and back to 10.
                            if (diagnosisSummaryModel.simulateDirectionMain == SimulationDirection.Up)
                            {
                                if (value < 450)
                                {
                                    value = value + 45;
                                }
                                else
                                {
                                    value = value - 45;
                                    diagnosisSummaryModel.simulateDirectionMain = SimulationDirection.Down;
                                }
                            }
                            else if (diagnosisSummaryModel.simulateDirectionMain == SimulationDirection.Down)
                            {
                                if (value > 0)
                                {
                                    value = value - 45;
                                }
                                else
                                {
                                    value = value + 45;
                                    diagnosisSummaryModel.simulateDirectionMain = SimulationDirection.Up;
                                }
                            }
                            // The step is scaled by the display factor and then round-tripped
                            // through the type formatting, as in the live path.
                            diagnosisSummaryModel.SpeedoMeterMainValue = (float)(value * Lxdobject.GetFactorForDisplay());
                            if (DriveService.DriveServiceInstance.ConnectedDrive != null && DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription != null)
                            {
                                diagnosisSummaryModel.SpeedoMeterMainValue = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(Lxdobject,
                                    diagnosisSummaryModel.SpeedoMeterMainValue));
                                diagnosisSummaryModel.SpeedoMeterMainValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(Lxdobject,
                               Convert.ToDouble(diagnosisSummaryModel.SpeedoMeterMainValue));
                                diagnosisSummaryModel.SpeedoMeterMainFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(Lxdobject) + "}";
                            }
                            Lxdobject.actualValue = value;
                            LxdObject obj1 = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainUnitparameterIndex, indexObjectList);
                            if (obj1 != null)
                            {
                                diagnosisSummaryModel.SpeedoMeterMainUnit = obj1.GetUnit();
                            }

                            diagnosisSummaryModel.SpeedoMeterMainValueMin = 0;
                            indexObject = null;
                            indexObject = (IndexObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainMinMaxparameterIndex, indexObjectList);
                            if (indexObject != null && indexObject.defaultValue != null)
                            {
                                if (CultureInfo.CurrentCulture.Name.StartsWith("de-DE", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    string strMax = indexObject.defaultValue.attrValue.ToString().Replace(".", ",");
                                    diagnosisSummaryModel.SpeedoMeterMainValueMax = (float)Convert.ToDouble(strMax);
                                }
                                else
                                {
                                    diagnosisSummaryModel.SpeedoMeterMainValueMax = (float)Convert.ToDouble(indexObject.defaultValue.attrValue, CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    }
                    // The third gauge reads and writes 2DA2:1 and takes its unit and maximum from
                    // 2C01:6.
                    Lxdobject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeDisplayParameterIndex, indexObjectList);
                    if (Lxdobject != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterThirdTitle = Lxdobject.GetName(false);
                        int value = 0;
                        object obj = Lxdobject.actualValue;
                        if (obj == null)
                        {
                            obj = Lxdobject.defaultValue.attrValue;
                        }
                        if (obj != null)
                        {
                            value = Convert.ToInt16(Convert.ToDouble(obj));
                            // Same pattern as the main gauge, with steps of 10 between 0 and 100.
                            // Example: 100 in Up gives 90 and turns Down.
                            if (diagnosisSummaryModel.simulateDirectionThird == SimulationDirection.Up)
                            {
                                if (value < 100)
                                {
                                    value = value + 10;
                                }
                                else
                                {
                                    value = value - 10;
                                    diagnosisSummaryModel.simulateDirectionThird = SimulationDirection.Down;
                                }
                            }
                            else if (diagnosisSummaryModel.simulateDirectionThird == SimulationDirection.Down)
                            {
                                if (value > 0)
                                {
                                    value = value - 10;
                                }
                                else
                                {
                                    value = value + 10;
                                    diagnosisSummaryModel.simulateDirectionThird = SimulationDirection.Up;
                                }
                            }
                            diagnosisSummaryModel.SpeedoMeterThirdValue = (float)(value * Lxdobject.GetFactorForDisplay());
                            if (DriveService.DriveServiceInstance.ConnectedDrive != null && DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription != null)
                            {
                                diagnosisSummaryModel.SpeedoMeterThirdValue = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(Lxdobject,
                                    diagnosisSummaryModel.SpeedoMeterThirdValue));
                                diagnosisSummaryModel.SpeedoMeterThirdFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(Lxdobject) + "}";
                            }
                            Lxdobject.actualValue = value;
                            // Unlike the other two gauges, this text is formatted after the new
                            // raw value has been stored.
                            diagnosisSummaryModel.SpeedoMeterThirdValueStr = DriveService.DriveServiceInstance.ConnectedDrive?.DriveDescription.GetDisplayValueFromType(Lxdobject,
                               diagnosisSummaryModel.SpeedoMeterThirdValue);
                            LxdObject obj1 = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeUnitparameterIndex, indexObjectList);
                            if (obj1 != null)
                            {
                                diagnosisSummaryModel.SpeedoMeterThirdUnit = obj1.GetUnit();
                            }

                            diagnosisSummaryModel.SpeedoMeterThirdValueMin = 0;
                            subIndexObject = null;
                            subIndexObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeMinMaxparameterIndex, indexObjectList);
                            if (subIndexObject != null && subIndexObject.defaultValue != null)
                            {
                                if (CultureInfo.CurrentCulture.Name.StartsWith("de-DE", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    string strMax = subIndexObject.defaultValue.attrValue.ToString().Replace(".", ",");
                                    diagnosisSummaryModel.SpeedoMeterThirdValueMax = (float)Convert.ToDouble(strMax);
                                }
                                else
                                {
                                    diagnosisSummaryModel.SpeedoMeterThirdValueMax = (float)Convert.ToDouble(subIndexObject.defaultValue.attrValue, CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    }


                    // In simulation SetSetpointData returns only the control text, so the line
                    // reads: that text, two spaces, the main gauge value and its unit.
                    diagnosisSummaryModel.SetPointOrStateInfo = diagnosisSummaryModel.SetSetpointData(indexObjectList) +"  " +
                        diagnosisSummaryModel.SpeedoMeterMainValue.ToString() + " " + diagnosisSummaryModel.SpeedoMeterMainUnit;

                    // DriveService receives the updated model after every tick, which is how
                    // changes made inside the timer leave this class.
                    DriveService.DriveServiceInstance.SetDiagnosisModelInSimulation(diagnosisSummaryModel);

                    // Returning the flag decides whether Device.StartTimer schedules another tick.
                    return diagnosisSummaryModel.Simulate;
                });
            }

            #endregion Static Functions

        }
        #endregion DiagnosisSummeryModel Builder for i500


        #region DiagnosisSummeryModel Builder

        /// <summary>
        /// Builder registered under "i900". It has no simulation timer, and its gauges always read
        /// actualValue; only the non-gauge helpers switch to default values during a simulation.
        /// </summary>
        public class i900DiagnosisSummaryBuilder
        {
            private static readonly String[] parameterIndexList = new String[] { "2DD1:5", "6075:0", "606C:0", "2C01:4", "2DD5:0", "6076:0", "6077:0", "6041:0", "282A:1", "282A:2", "282A:3", "2010:5", "2012:2", "2013:2", "2013:1", "5810:1", "2D4F:0", "2D40:4", "2DA2:1" };
            #region Private Static Variables
            private static DiagnosisSummeryModel diagnosisSummaryModel = null;
            private static ObservableCollection<SmartKeyPadBaseModel> DiagnosisSummeryModelCollection = null;
            /// <summary>
            /// This initialiser runs when the type's static fields are first set up, which needs a
            /// connected drive with a description at that moment. Build reads the list again on
            /// every call.
            /// </summary>
            private static IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

            private static i900DiagnosisSummaryBuilder instance = null;
            #endregion Private Static Variables

            #region Constructor
            /// <summary>
            /// register of itself
            /// </summary>
            private i900DiagnosisSummaryBuilder()
            {
                DriveService.DriveServiceInstance.RegisterModelBuilders<DiagnosisSummeryModel>("i900", Build);
            }
            #endregion Constructor

            #region Public Static Properties
            /// <summary>
            /// Singleton instance which registers this builder when first created.
            /// </summary>
            public static i900DiagnosisSummaryBuilder Instance
            {
                get
                {
                    if (instance == null)
                        instance = new i900DiagnosisSummaryBuilder();

                    return instance;
                }
            }

            #endregion Public Static Properties

            #region Static Functions
            /// <summary>
            /// Builds the view-model which will be used by the diagnosis summary page according to the connected drive model.
            /// </summary>
            /// <returns></returns>
            private static ObservableCollection<SmartKeyPadBaseModel> Build()
            {
                // Same create-once pattern as the i500 builder: the first call creates the model
                // and the collection, and later calls refill them.
                if (diagnosisSummaryModel == null)
                {
                    diagnosisSummaryModel = new DiagnosisSummeryModel();
                    DiagnosisSummeryModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
                }

                try
                {
                    // As in the i500 builder, clearing first means an exception returns an empty
                    // collection.
                    DiagnosisSummeryModelCollection.Clear();
                    diagnosisSummaryModel.SetOnlineParameters(parameterIndexList);
    
                    // Unlike i500, the online parameters are set before the index list is read,
                    // and the gauges are filled the same way whether or not a simulation is
                    // running.
                    indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    if (indexObjectList != null)
                    {
                        setSpeedometerData();
                        SetOtherDiagnosisParameter();
                        DiagnosisSummeryModelCollection.Add(diagnosisSummaryModel);
                    }
                   
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
                return DiagnosisSummeryModelCollection;
            }

            /// <summary>
            /// Fills the three gauges from live values only. The main gauge uses 606C:0 with its
            /// maximum from 2C01:4, the second uses 2DD1:5 with its maximum from 6075:0, and the
            /// third shows 6076:0 scaled by 6077:0. Every minimum is 0.
            /// </summary>
            private static void setSpeedometerData()
            {
                IndexObject indexObject = null;
                LxdObject lxdObject = null;
                string speedoMeterMainDisplayParameterIndex = "606C:0";
                string speedoMeterMainMinMaxparameterIndex = "2C01:4";
                string speedoMeterMainUnitparameterIndex = "606C:0";
                string speedoMeterMainValueStrParameterIndex = "606C:0";
                string speedoMeterTwoDisplayParameterIndex = "2DD1:5";
                string speedoMeterTwoMinMaxparameterIndex = "6075:0";
                string speedoMeterTwoUnitparameterIndex = "2DD1:5";
                string speedoMeterTwoValueStrParameterIndex = "2DD1:5";

                string speedoMeterThreeDisplayParameterIndex = "6076:0";
                string speedoMeterThreeFactorParameterIndex = "6077:0";

                // If 606C:0 is missing, the main gauge keeps all of its previous values.
                indexObject = (IndexObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainDisplayParameterIndex, indexObjectList);
                if (indexObject != null)
                {
                    diagnosisSummaryModel.SpeedoMeterMainTitle = indexObject.GetName(false);
                    if (indexObject.actualValue != null)
                    {
                        // The raw value is scaled by the display factor and then round-tripped
                        // through GetDisplayValueFromType, as in the i500 path.
                        diagnosisSummaryModel.SpeedoMeterMainValue = (float)Convert.ToDouble(indexObject.actualValue) * (float)indexObject.GetFactorForDisplay();
                        diagnosisSummaryModel.SpeedoMeterMainValue = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(indexObject,
                            diagnosisSummaryModel.SpeedoMeterMainValue));
                    }
                    LxdObject lx = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainValueStrParameterIndex, indexObjectList);
                    if (lx != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterMainValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lx,
                            diagnosisSummaryModel.SpeedoMeterMainValue);

                    }
                    else
                    {
                        diagnosisSummaryModel.SpeedoMeterMainValueStr = diagnosisSummaryModel.SpeedoMeterMainValue.ToString();
                    }
                    diagnosisSummaryModel.SpeedoMeterMainFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(indexObject) + "}";
                   
                    lx = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainUnitparameterIndex, indexObjectList);                    if (lx != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterMainUnit = lx.GetUnit();
                    }

                    diagnosisSummaryModel.SpeedoMeterMainValueMin = 0;
                    lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainMinMaxparameterIndex, indexObjectList);
                    if (lxdObject != null && lxdObject.actualValue != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterMainValueMax = (float)Convert.ToDouble(lxdObject.actualValue) * (float)lxdObject.GetFactorForDisplay();
                    }
                }

                // The second gauge takes its value, text and unit from 2DD1:5.
                lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoDisplayParameterIndex, indexObjectList);
                if (lxdObject != null)
                {
                    diagnosisSummaryModel.SpeedoMeterSecondTitle = lxdObject.GetName(false);
                    if (lxdObject.actualValue != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterSecondValue = (float)Convert.ToDouble(lxdObject.actualValue) * (float)lxdObject.GetFactorForDisplay();
                        diagnosisSummaryModel.SpeedoMeterSecondValue = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject,
                            diagnosisSummaryModel.SpeedoMeterSecondValue));
                    }
                    LxdObject obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoValueStrParameterIndex, indexObjectList);
                    if (obj != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterSecondValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(obj,
                            diagnosisSummaryModel.SpeedoMeterSecondValue);
                    }
                    else
                    {
                        diagnosisSummaryModel.SpeedoMeterSecondValueStr = diagnosisSummaryModel.SpeedoMeterSecondValue.ToString();
                    }
                    diagnosisSummaryModel.SpeedoMeterSecondFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(indexObject) + "}";

                    obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoUnitparameterIndex, indexObjectList);
                    if (obj != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterSecondUnit = obj.GetUnit();
                    }

                    diagnosisSummaryModel.SpeedoMeterSecondValueMin = 0;
                    lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoMinMaxparameterIndex, indexObjectList);
                    if (lxdObject != null && lxdObject.actualValue != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterSecondValueMax = (float)Convert.ToDouble(lxdObject.actualValue) * (float)lxdObject.GetFactorForDisplay();
                    }
                }

                // The third gauge's title becomes "<6076 name> * <6077 name>" when 6077 exists,
                // and otherwise just the 6076 name.
                lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeDisplayParameterIndex, indexObjectList);
                var secondSpeedoMeterFactorValue = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeFactorParameterIndex, indexObjectList);
                if (lxdObject != null)
                {
                    diagnosisSummaryModel.SpeedoMeterThirdTitle = lxdObject.GetName(false);

                    if (secondSpeedoMeterFactorValue != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterThirdTitle = string.Format("{0} * {1}",
                            lxdObject.GetName(false), secondSpeedoMeterFactorValue.GetName(false));
                    }
                    float speedfactor = 0;
                    string speedoFactorUpdated = string.Empty;
                    if (lxdObject.actualValue != null)
                    {
                        var d = lxdObject.actualValue.ToString();
                        if (d != null)
                        {
                            float val = (float)Convert.ToDouble(d) * (float)lxdObject.GetFactorForDisplay();

                            val = (float)Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, val));
                            string valStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, val);
                        }

                        // The raw 6076 and 6077 values are multiplied. When 6077's unit is "%",
                        // the product is divided by 100 and rounded to a whole number; for
                        // example, 3000 and 50 % give 150000 and then 1500. The result is scaled
                        // by 6077's display factor, then by 6076's, and then formatted.
                        if (secondSpeedoMeterFactorValue != null && secondSpeedoMeterFactorValue.actualValue != null)
                        {
                            var s = secondSpeedoMeterFactorValue.actualValue.ToString();
                            if (s != null)
                            {
                                speedfactor = ((float)Convert.ToDouble(d) * (float)Convert.ToDouble(s));
                                if (secondSpeedoMeterFactorValue.GetUnit().Equals("%"))
                                {
                                    speedfactor = Convert.ToInt64(speedfactor / 100);
                                }
                                var oldLxd = secondSpeedoMeterFactorValue.GetFactorForDisplay();
                                var newSpeedValue = speedfactor * (float)oldLxd;
                                speedoFactorUpdated = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.
                                    GetDisplayValueFromType(lxdObject, newSpeedValue * lxdObject.GetFactorForDisplay());

                            }
                        }

                        // The number is parsed back from the formatted text with the current
                        // culture. Without a 6077 value the text becomes empty and the number
                        // keeps its previous value.
                        if (!string.IsNullOrEmpty(speedoFactorUpdated))
                        {
                            diagnosisSummaryModel.SpeedoMeterThirdValue = (float)Convert.ToDouble(speedoFactorUpdated);
                        }
                        diagnosisSummaryModel.SpeedoMeterThirdValueStr = speedoFactorUpdated;
                    }
                    // The format digits come from 6076, the object whose type was used to format
                    // the value.
                    diagnosisSummaryModel.SpeedoMeterThirdFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(lxdObject) + "}";
                   
                    if (lxdObject != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterThirdUnit = lxdObject.GetUnit();
                    }

                    diagnosisSummaryModel.SpeedoMeterThirdValueMin = 0;

                    // The maximum is the current display-scaled 6076 value, not the combined
                    // product.
                    if (lxdObject.actualValue != null)
                    {
                        diagnosisSummaryModel.SpeedoMeterThirdValueMax = (float)(Convert.ToDouble(lxdObject.actualValue) * lxdObject.GetFactorForDisplay());
                    }
                }
            }
            /// <summary>
            /// Fills the non-gauge parts for i900. These are the device state, an error code and
            /// text from 2010:5 and the drive's error list, the failure and safety icons, a credits
            /// warning from comparing 2013:2 with 2012:2, the application text from 2013:1, the
            /// state text from 5810:1, and utilisation.
            /// </summary>
            private static void SetOtherDiagnosisParameter()
            {
                // Both entries are read once here because they serve two purposes: filling the
                // error text placeholders and the credits comparison.
                LxdObject obj1 = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2012:2", indexObjectList);
                LxdObject obj2 = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2013:2", indexObjectList);
                LxdObject indexObject = null;
                diagnosisSummaryModel.setMessageDeviceStatus(indexObjectList);

                indexObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2010:5", indexObjectList);
                if (indexObject != null)
                {

                    string errorNumber = string.Empty;
                    if (ApplicationUtility.IsSimulationInProgress == false)
                    {
                        errorNumber = indexObject.actualValue?.ToString();
                    }
                    else
                    {
                        errorNumber = indexObject.defaultValue?.attrValue?.ToString();
                    }

                    // Int64.Parse requires the error value's text to be a whole number; a null
                    // value skips the whole error block and leaves FailureCode and FailureReason
                    // unchanged.
                    if (errorNumber != null)
                    {
                        string faultCode = string.Empty;
                        string code1 = string.Empty;
                        string code2 = string.Empty;
                        // The number is split into two 16-bit halves through BitConverter, whose
                        // byte order follows the platform. On little-endian hardware the higher
                        // half comes first in the code. Example: 65538 (0x00010002) gives
                        // "Err_1.2".
                        byte[] b2i = System.BitConverter.GetBytes(Int64.Parse(errorNumber));
                        byte[] arrMaj = new byte[2] { b2i[0], b2i[1] };
                        byte[] arrMin = new byte[2] { b2i[2], b2i[3] };

                        faultCode = "Err_" + BitConverter.ToUInt16(arrMin, 0).ToString() + "." + System.BitConverter.ToUInt16(arrMaj, 0).ToString();
                        diagnosisSummaryModel.FailureCode = faultCode;

                        // The code itself stands as the reason until a matching error-list entry
                        // supplies text.
                        diagnosisSummaryModel.FailureReason = faultCode;

                        if (faultCode != null)

                        {
                            // The lookup is by the built code string, so the error list's RID
                            // values must use the same Err_<a>.<b> form.
                            Errors errors = DriveService.DriveServiceInstance.GetErrorObjectFromRID(faultCode, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.ErrorList);

                            if (errors != null && errors.text != null)
                            {

                                string text = errors.text;
                                // Only the text after the first colon is kept, skipping the colon
                                // and the one character after it, so "Label: message" becomes
                                // "message".
                                if (text.Contains(":"))
                                {
                                    int val = text.IndexOf(":");
                                    text = text.Substring(val + 2);
                                }

                                code2 = string.Empty;

                                // For this one RID the text holds two % placeholders, filled with
                                // the 2013:2 value and then the 2012:2 value. Example: "A %1 B %2
                                // C" becomes "A " + code2 + " B " + code1. The first placeholder
                                // is overwritten with ".." so that IndexOf finds the second, and
                                // nothing from the second % onward is copied.
                                if (errors.RID == "Err_10245.4865")
                                {
                                    if (ApplicationUtility.IsSimulationInProgress == false)
                                    {
                                        code1 = obj1?.actualValue.ToString();
                                        code2 = obj2?.actualValue.ToString();
                                    }
                                    else
                                    {
                                        code1 = obj1?.defaultValue?.attrValue;
                                        code2 = obj2?.defaultValue?.attrValue;
                                    }

                                    int percentpos = text.IndexOf("%");
                                    StringBuilder firstPart = new StringBuilder(text);
                                    firstPart[percentpos] = '.';
                                    firstPart[percentpos + 1] = '.';
                                    text = firstPart.ToString();
                                    StringBuilder secondPart = new StringBuilder(text.Substring(0, percentpos));
                                    secondPart.Append(code2);
                                    int percentpos2 = text.IndexOf("%");
                                    secondPart.Append(text.Substring(percentpos + 2, percentpos2 - percentpos - 2));
                                    secondPart.Append(code1);
                                    text = secondPart.ToString();
                                }
                                diagnosisSummaryModel.FailureReason = text;
                            }
                        }
                    }
                }

                diagnosisSummaryModel.setFailureandSafetyStatus(indexObjectList);

                // The credits icons change only when both entries exist and have values; otherwise
                // they keep their earlier state. Example: 2012:2 = 5 and 2013:2 = 7 shows the
                // warning, while 7 and 7 clears it.
                if (obj1 != null && obj2 != null)
                {
                    object value1 = null;
                    object value2 = null;
                    if (ApplicationUtility.IsSimulationInProgress == false)
                    {
                        value1 = obj1.actualValue;
                        value2 = obj2.actualValue;
                    }
                    else
                    {
                        value1 = obj1.defaultValue?.attrValue;
                        value2 = obj2.defaultValue?.attrValue;
                    }

                    if (value1 != null && value2 != null)
                    {
                        // long.Parse requires whole-number text in both values.
                        long val1 = long.Parse(value1.ToString());
                        long val2 = long.Parse(value2.ToString());
                        if (val2 > val1)
                        {
                            diagnosisSummaryModel.ArrowRightIconThree = "ic_select2.png";
                            diagnosisSummaryModel.CreditsStatusIcon = "ic_warning4.png";
                        }
                        else
                        {
                            diagnosisSummaryModel.ArrowRightIconThree = String.Empty;
                            diagnosisSummaryModel.CreditsStatusIcon = String.Empty;
                        }

                    }
                }



                // The Application and State titles replace the i500 Control and Setpoint ones.
                // Both texts come from setDataFromSelectText, so a missing entry shows errorInfo.
                diagnosisSummaryModel.ControlOrApplicationTitle = LocalisedString.TXT_APPLICATION;
                diagnosisSummaryModel.ControlOrApplicationInfo = diagnosisSummaryModel.setDataFromSelectText("2013:1", indexObjectList);
                diagnosisSummaryModel.SetPointOrStateTitle = LocalisedString.TXT_STATE;
                diagnosisSummaryModel.SetPointOrStateInfo = diagnosisSummaryModel.setDataFromSelectText("5810:1", indexObjectList);

                diagnosisSummaryModel.setDeviceAndMotorUtilisation(indexObjectList);
                // Uses ic_motor3.png where the i500 builder uses ic_motor2.png.
                diagnosisSummaryModel.I2xtValueIcon = "ic_motor3.png";
            }

            #endregion Static Functions
        }
        #endregion DiagnosisSummeryModel Builder

    }
    #endregion DiagnosisSummeryModel
}
