/*
 * Produces the data behind three gauges on a manual control screen, from either live drive
 * parameter values or a timer-driven simulation. A nested singleton builder registers its static
 * Build with DriveService under "i500", and the static Builder property asks DriveService for this
 * model type's builder. Build reuses one shared model and collection and records the parameter
 * indexes to poll. It then either computes titles, values, units, formats and ranges from the
 * drive description, or starts a 250 ms timer that ramps values. The timer stops once
 * ResetSimulateParameters clears Simulate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Holds title, value, value text, unit, format and range for a main, a second and a third
    /// gauge. It also holds simulation state, which only the nested builder and
    /// ResetSimulateParameters change.
    /// </summary>
    public class ManualControlMainModel : SmartKeyPadBaseModel
    {
        #region private data members
        /// <summary>
        /// True while the simulation timer should keep running. Build checks it so that a second
        /// timer is not started while one is active.
        /// </summary>
        private bool simulate = false;
        /// <summary>
        /// Per-gauge direction of the simulated ramp; all start at Up and ResetSimulateParameters
        /// puts them back there. Only the second gauge also passes through the WaitUp and WaitDown
        /// states.
        /// </summary>
        private SimulationDirection simulateDirectionMain = SimulationDirection.Up;
        private SimulationDirection simulateDirectionSecond = SimulationDirection.Up;
        private SimulationDirection simulateDirectionThird = SimulationDirection.Up;

        /// <summary>
        /// Parameter indexes reported through ManualControlOnlineParameter, refilled by
        /// SetOnlineParameters on every Build.
        /// </summary>
        List<string> onlineParameter = new List<string>();
        private bool isTimerOn = false;
        #endregion

        #region public data members

        /// <summary>
        /// Besides storing the flag, the setter copies it into isTimerOn. Setting it to false makes
        /// the simulation timer callback return false on its next tick, which ends
        /// Device.StartTimer.
        /// </summary>
        public bool Simulate
        {
            get
            {
                return simulate;
            }
            set
            {
                this.simulate = value;
                this.isTimerOn = this.simulate;
            }
        }

        /// <summary>
        /// Each gauge has a numeric value already scaled by its parameter's display factor, plus a
        /// text form of that value. The builder sets the minimum to 0 whenever it fills a gauge;
        /// only the maximum comes from a parameter.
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

        public float SpeedoMeterThirdValueMin { get; set; }

        public float SpeedoMeterThirdValueMax { get; set; }

        public float SpeedoMeterSecondValueMin { get; set; }

        public float SpeedoMeterSecondValueMax { get; set; }

        public float SpeedoMeterMainValueMin { get; set; }

        public float SpeedoMeterMainValueMax { get; set; }

        /// <summary>
        /// Format strings have the shape "{0:F2}". The digit count comes from the drive
        /// description's digits-after-comma for the gauge's parameter, so with 2 digits 12.345
        /// would be formatted as 12.35.
        /// </summary>
        public string SpeedoMeterMainFormat { get; set; }
        public string SpeedoMeterSecondFormat { get; set; }
        public string SpeedoMeterThirdFormat { get; set; }

        #endregion

        #region public static methods and properties

        /// <summary>
        /// Returns whatever builder DriveService holds for this model type. The i500 builder below
        /// only registers itself when its Instance property is first read.
        /// </summary>
        public static IBuilder<ManualControlMainModel> Builder
        {
            get
            {
                return DriveService.DriveServiceInstance.GetBuild<ManualControlMainModel>();
            }
        }

        #endregion
        /// <summary>
        /// Private, so instances come only from the nested builder, which keeps a single shared
        /// model.
        /// </summary>
        private ManualControlMainModel() { }

        /// <summary>
        /// Lazily created singleton. Constructing it registers Build with DriveService under the
        /// key "i500", so Instance must be read before DriveService can build this model for that
        /// key.
        /// </summary>
        public class i500ManualControlMainBuilder
        {
            public static i500ManualControlMainBuilder Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new i500ManualControlMainBuilder();
                    }
                    return instance;
                }
            }

            private i500ManualControlMainBuilder()
            {
                // Hands DriveService a BuildSignature delegate over the static Build, so later
                // builds for "i500" call straight into Build without going through this instance.
                DriveService.DriveServiceInstance.RegisterModelBuilders<ManualControlMainModel>("i500",
                    new DriveService.BuildSignature<ManualControlMainModel>(Build));
                return;
            }

            /// <summary>
            /// Static state shared by every Build call: the one model, the collection handed back
            /// to callers, and the index list. The indexObjectList initializer reads the connected
            /// drive's description when the class is first touched, and Build re-reads it on each
            /// call.
            /// </summary>
            static ObservableCollection<SmartKeyPadBaseModel> ManualControlMainModelCollection = null;
            static ManualControlMainModel manualControlMainModel = null;
            static IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
            static i500ManualControlMainBuilder instance = null;
			/// <summary>
			/// Passed to SetOnlineParameters on every Build and copied in this order, with repeated
			/// entries kept as they are.
			/// </summary>
			static readonly string[] parameterIndexList = { "282B:4", "2B0F:0", "2D88:0", "2DA2:1", "6041:0", "282A:1", "282A:2", "282A:3", "603F:0","6041:0", "282B:1","282B:2","282B:4","6076:0","2948:1", "2B0E:0" , "2D40:4", "2D4F:0", "2916:0", "6075:0", "2C01:6", "6077:0" };
			
            /// <summary>
            /// The first call creates the model and collection; every later call returns that same
            /// collection object, cleared and then holding zero or one item. When the drive
            /// description has no index list, the collection stays empty.
            /// </summary>
            static ObservableCollection<SmartKeyPadBaseModel> Build()
            {
                if (manualControlMainModel == null)
                {
                    manualControlMainModel = new ManualControlMainModel();
                    ManualControlMainModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
                }
                try
                {
                    // Clearing first means a failure anywhere before Add returns an empty
                    // collection rather than a stale model.
                    ManualControlMainModelCollection.Clear();
                    indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    manualControlMainModel.SetOnlineParameters(parameterIndexList);
                    if (indexObjectList != null)
                    {
                        // Outside simulation the gauges are read from live values. During
                        // simulation the timer is started only if Simulate is still false, and
                        // while the timer runs the model is added as the last tick left it.
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            setSpeedometerData();
                        }
                        else if (!manualControlMainModel.Simulate)
                        {
                            SimulateSpeedometerData();
                        }
                        ManualControlMainModelCollection.Add(manualControlMainModel);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged under "Build" and the collection is still returned,
                    // empty if the failure came before Add.
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "Build");
                }
                return ManualControlMainModelCollection;
            }

            /// <summary>
            /// Fills all three gauges from the parameters' current actualValues. Each gauge draws
            /// on up to four parameters: title and numeric value, value text, unit, and maximum.
            /// The defaults below apply unless the "282B:4" selection equals 2.
            /// </summary>
            private static void setSpeedometerData()
            {
                //vorgegebene speed 
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                IndexSubObject indexSubObject = null;
                IndexObject indexObject = null;
                LxdObject lxdObject = null;

                string speedoMeterMainDisplayParameterIndex = "2B0F:0";
                string speedoMeterMainMinMaxParameterIndex = "2916:0";
                string speedoMeterMainUnitParameterIndex = "2B0F:0";
                string speedoMeterMainValueParameterIndex = "2B0F:0";


                string speedoMeterTwoDisplayParameterIndex = "2D88:0";
                string speedoMeterTwoMinMaxParameterIndex = "6075:0";
                string speedoMeterTwoUnitParameterIndex = "2D88:0";
                string speedoMeterTwoValueParameterIndex = "2D88:0";

                string speedoMeterThreeDisplayParameterIndex = "2DA2:1";
                string speedoMeterThreeMinMaxParameterIndex = "2C01:6";
                string speedoMeterThreeUnitParameterIndex = "2C01:6";
                string speedoMeterThreeValueParameterIndex = "2C01:6";
                // Stays 0 when "282B:4" is missing or has no value, which keeps the default
                // parameter layout.
                int selectedType = 0;
                if (indexObjectList != null)
                {

                    lxdObject = DriveServiceInstance.GetIndexObjectSubObject("282B:4", indexObjectList);
                    if (lxdObject != null && lxdObject.actualValue != null)
                    {
                        // The value goes through its string form, so non-numeric text throws here.
                        // That ends the whole update, and Build logs it.
                        selectedType = System.Convert.ToInt32(lxdObject.actualValue.ToString());
                        switch (selectedType)
                        {
                            case 0: break;
                            case 1: break;
                            // With selection 2, the main gauge shows the product of "6076:0" and
                            // "6077:0", taking its title, unit and maximum from "6076:0". The
                            // second gauge takes over the "2B0F:0"/"2916:0" set the main gauge
                            // uses otherwise. Values 0, 1 and any other number keep the defaults.
                            case 2:
                                speedoMeterMainDisplayParameterIndex = "6076:0";
                                speedoMeterMainMinMaxParameterIndex = "6076:0";
                                speedoMeterMainUnitParameterIndex = "6076:0";

                                speedoMeterMainValueParameterIndex = "6077:0";
                                speedoMeterTwoDisplayParameterIndex = "2B0F:0";
                                speedoMeterTwoMinMaxParameterIndex = "2916:0";
                                speedoMeterTwoUnitParameterIndex = "2B0F:0";
                                speedoMeterTwoValueParameterIndex = "2B0F:0";
                                break;

                        }
                    }

                    indexObject = null;
                    // The main and second gauges cast their parameters to IndexObject, and the
                    // third uses IndexSubObject.
                    indexObject = (IndexObject)DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainDisplayParameterIndex, indexObjectList);
                    if (indexObject != null)
                    {
                        // The title is set even without a value. If actualValue is null,
                        // SpeedoMeterMainValue keeps whatever an earlier Build left in the shared
                        // model.
                        manualControlMainModel.SpeedoMeterMainTitle = indexObject.GetName(false);
                        if (indexObject.actualValue != null)
                        {

                            // The product path only updates the value when "6077:0" also has a
                            // value; otherwise the main value stays as it was.
                            if (selectedType == 2)
                            {
                                IndexObject indexObject16 = (IndexObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("6077:0", indexObjectList);
                                if (indexObject16 != null && indexObject16.actualValue != null)
                                {
                                    manualControlMainModel.SpeedoMeterMainTitle = string.Format("{0} * {1}", indexObject.GetName(false), indexObject16.GetName(false));
                                    var newLxdObj6076 = new LxdObject();
                                    // Combines both display factors by multiplying numerators and
                                    // denominators: factors 1/10 and 1/100 give 1/1000.
                                    var newDisplayVal6076 = new DisplayFactor { AttrNumerator = indexObject.displayFactor.AttrNumerator * indexObject16.displayFactor.AttrNumerator, AttrDenominator = indexObject.displayFactor.AttrDenominator * indexObject16.displayFactor.AttrDenominator };
                                    newLxdObj6076.displayFactor = newDisplayVal6076;
                                    // The raw product is divided by 100: actual values 200 and 50
                                    // give 200 * 50 / 100 = 100.
                                    newLxdObj6076.actualValue = (float)(System.Convert.ToDouble(indexObject.actualValue) * System.Convert.ToDouble(indexObject16.actualValue) / 100.0);
                                    manualControlMainModel.SpeedoMeterMainValue = (float)(System.Convert.ToDouble(newLxdObj6076.actualValue) * newLxdObj6076.GetFactorForDisplay());
                                    manualControlMainModel.SpeedoMeterMainValue = (float)(System.Convert.ToDouble(DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(newLxdObj6076, manualControlMainModel.SpeedoMeterMainValue)));
                                }

                            }
                            else
                            {
                                // Single-parameter path: raw actualValue times the display factor,
                                // followed by the same round trip through the display string.
                                manualControlMainModel.SpeedoMeterMainValue = (float)System.Convert.ToDouble(indexObject.actualValue) * (float)indexObject.GetFactorForDisplay();
                                manualControlMainModel.SpeedoMeterMainValue = (float)(System.Convert.ToDouble(DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(indexObject, manualControlMainModel.SpeedoMeterMainValue)));
                            }
                        }

                        // The text comes from the value parameter, which is "6077:0" under
                        // selection 2. If that parameter is absent, the float's own ToString is
                        // used.
                        LxdObject displayValueObject = DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainValueParameterIndex, indexObjectList);
                        if (displayValueObject != null)
                        {
                            manualControlMainModel.SpeedoMeterMainValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(displayValueObject, manualControlMainModel.SpeedoMeterMainValue);
                        }
                        else
                        {
                            manualControlMainModel.SpeedoMeterMainValueStr = manualControlMainModel.SpeedoMeterMainValue.ToString();
                        }

                        manualControlMainModel.SpeedoMeterMainFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(indexObject) + "}";

                        displayValueObject = null;
                        displayValueObject = DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainUnitParameterIndex, indexObjectList);
                        if (displayValueObject != null)
                        {
                            manualControlMainModel.SpeedoMeterMainUnit = displayValueObject.GetUnit();
                        }

                        //min/max information
                        manualControlMainModel.SpeedoMeterMainValueMin = 0;
                        indexObject = null;

                        // The maximum is the min/max parameter's actualValue times its display
                        // factor: raw 3000 with factor 0.1 gives 300. Without a value, the
                        // previous maximum stays.
                        indexObject = (IndexObject)DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainMinMaxParameterIndex, indexObjectList);
                        if (indexObject != null && indexObject.actualValue != null)
                        {
                            manualControlMainModel.SpeedoMeterMainValueMax = (float)System.Convert.ToDouble(indexObject.actualValue) * (float)indexObject.GetFactorForDisplay();

                        }
                    }

                    indexObject = null;
                    // The second gauge follows the main gauge's steps, but has no product case.
                    indexObject = (IndexObject)DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoDisplayParameterIndex, indexObjectList);
                    if (indexObject != null)
                    {
                        manualControlMainModel.SpeedoMeterSecondTitle = indexObject.GetName(false);
                        if (indexObject.actualValue != null)
                        {
                            manualControlMainModel.SpeedoMeterSecondValue = (float)System.Convert.ToDouble(indexObject.actualValue) * (float)indexObject.GetFactorForDisplay();
                            manualControlMainModel.SpeedoMeterSecondValue = (float)(System.Convert.ToDouble(DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(indexObject, manualControlMainModel.SpeedoMeterSecondValue)));
                        }

                        LxdObject displayValueObject = DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoValueParameterIndex, indexObjectList);
                        if (displayValueObject != null)
                        {
                            manualControlMainModel.SpeedoMeterSecondValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(displayValueObject, manualControlMainModel.SpeedoMeterSecondValue);
                        }
                        else
                        {
                            manualControlMainModel.SpeedoMeterSecondValueStr = manualControlMainModel.SpeedoMeterSecondValue.ToString();
                        }

                        manualControlMainModel.SpeedoMeterSecondFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(indexObject) + "}";

                        displayValueObject = null;
                        displayValueObject = DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoUnitParameterIndex, indexObjectList);
                        if (displayValueObject != null)
                        {
                            manualControlMainModel.SpeedoMeterSecondUnit = displayValueObject.GetUnit();
                        }


                        //min/max information
                        manualControlMainModel.SpeedoMeterSecondValueMin = 0;
                        indexObject = null;
                        // Under selection 2 this reads "2916:0", the parameter that otherwise sets
                        // the main gauge's maximum.
                        indexObject = (IndexObject)DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoMinMaxParameterIndex, indexObjectList);
                        if (indexObject != null && indexObject.actualValue != null)
                        {
                            manualControlMainModel.SpeedoMeterSecondValueMax = (float)System.Convert.ToDouble(indexObject.actualValue) * (float)indexObject.GetFactorForDisplay();
                        }
                    }

                    indexSubObject = null;
                    // The third gauge's parameters are fixed whatever the selection, and it is the
                    // only gauge read as an IndexSubObject.
                    indexSubObject = (IndexSubObject)DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeDisplayParameterIndex, indexObjectList);
                    if (indexSubObject != null)
                    {
                        manualControlMainModel.SpeedoMeterThirdTitle = indexSubObject.GetName(false);
                        if (indexSubObject.actualValue != null)
                        {
                            manualControlMainModel.SpeedoMeterThirdValue = (float)System.Convert.ToDouble(indexSubObject.actualValue) * (float)indexSubObject.GetFactorForDisplay();
                            manualControlMainModel.SpeedoMeterThirdValue = (float)(System.Convert.ToDouble(DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(indexSubObject, manualControlMainModel.SpeedoMeterThirdValue)));
                        }

                        LxdObject displayValueObject = DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeValueParameterIndex, indexObjectList); 
                        if (displayValueObject != null)
                        {
                            manualControlMainModel.SpeedoMeterThirdValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(indexSubObject, manualControlMainModel.SpeedoMeterThirdValue);
                        }
                        else
                        {
                            manualControlMainModel.SpeedoMeterThirdValueStr = manualControlMainModel.SpeedoMeterThirdValue.ToString();
                        }

                        manualControlMainModel.SpeedoMeterThirdFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(indexSubObject) + "}";

                        displayValueObject = null;
                        displayValueObject = DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeUnitParameterIndex, indexObjectList); 
                        if (displayValueObject != null)
                        {
                            manualControlMainModel.SpeedoMeterThirdUnit = displayValueObject.GetUnit();
                        }


                        //min/max information
                        manualControlMainModel.SpeedoMeterThirdValueMin = 0;
                        indexSubObject = null;
                        // Same maximum rule as the other gauges: actualValue times display factor,
                        // left unchanged when missing.
                        indexSubObject = (IndexSubObject)DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeMinMaxParameterIndex, indexObjectList);
                        if (indexSubObject != null && indexSubObject.actualValue != null)
                        {
                            manualControlMainModel.SpeedoMeterThirdValueMax = (float)System.Convert.ToDouble(indexSubObject.actualValue) * (float)indexSubObject.GetFactorForDisplay();
                        }
                    }
                }
            }

            /// <summary>
            /// Sets Simulate and starts a Xamarin.Forms timer that fires every 250 ms. Each tick
            /// steps the three gauges and writes each stepped value back into the parameter's
            /// actualValue, so the next tick continues from there. The "282B:4" selection is not
            /// consulted; the default parameter layout is always used.
            /// </summary>
            private static void SimulateSpeedometerData()
            {
                //simulate speed 
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                IndexSubObject indexSubObject = null;
                IndexObject indexObject = null;
                LxdObject lxdObject = null;

                string speedoMeterMainDisplayParameterIndex = "2B0F:0";
                string speedoMeterMainMinMaxParameterIndex = "2916:0";
                string speedoMeterMainUnitParameterIndex = "2B0F:0";


                string speedoMeterTwoDisplayParameterIndex = "2D88:0";
                string speedoMeterTwoMinMaxParameterIndex = "6075:0";
                string speedoMeterTwoUnitParameterIndex = "2D88:0";

                string speedoMeterThreeDisplayParameterIndex = "2DA2:1";
                string speedoMeterThreeMinMaxParameterIndex = "2C01:6";
                string speedoMeterThreeUnitParameterIndex = "2C01:6";


                // Must be true before the timer starts, so that the first callback's return keeps
                // the timer alive and Build does not start another one.
                manualControlMainModel.Simulate = true;

                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoDisplayParameterIndex, indexObjectList);
                    if (lxdObject != null)
                    {
                        manualControlMainModel.SpeedoMeterSecondTitle = lxdObject.GetName(false);

                        int intValue = 0;
                        // Falls back to the default value when no actual value exists. When both
                        // are missing, the gauge is left untouched for this tick.
                        object valueToPropergate = lxdObject.actualValue;
                        if (valueToPropergate == null && lxdObject.defaultValue != null)
                        {
                            valueToPropergate = lxdObject.defaultValue.attrValue;
                        }

                        if (valueToPropergate != null)
                        {
                            // Convert.ToInt16 rounds the double to a whole number, so any fraction
                            // in the stored value is lost on the first tick.
                            intValue = Convert.ToInt16(Convert.ToDouble(valueToPropergate));

                            // From 0 the second gauge goes 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, then 4,
                            // 4, down to 0 and back up. The Wait states hold each value for one
                            // extra tick, so every step lasts 500 ms.
                            switch (manualControlMainModel.simulateDirectionSecond)
                            {
                                case SimulationDirection.Up:
                                    if (intValue < 5)
                                    {
                                        intValue++;
                                        manualControlMainModel.simulateDirectionSecond = SimulationDirection.WaitUp;
                                    }
                                    else
                                    {
                                        intValue--;
                                        manualControlMainModel.simulateDirectionSecond = SimulationDirection.WaitDown;
                                    }
                                    break;
                                case SimulationDirection.WaitUp:
                                    manualControlMainModel.simulateDirectionSecond = SimulationDirection.Up;
                                    break;
                                case SimulationDirection.Down:
                                    if (intValue > 0)
                                    {
                                        intValue--;
                                        manualControlMainModel.simulateDirectionSecond = SimulationDirection.WaitDown;
                                    }
                                    else
                                    {
                                        intValue++;
                                        manualControlMainModel.simulateDirectionSecond = SimulationDirection.WaitUp;
                                    }
                                    break;
                                case SimulationDirection.WaitDown:
                                    manualControlMainModel.simulateDirectionSecond = SimulationDirection.Down;
                                    break;
                            }

                            // The value is scaled by the display factor, then round-tripped
                            // through the display string only if a drive description is present.
                            // That is checked on each tick because the callback runs long after
                            // Build returned.
                            manualControlMainModel.SpeedoMeterSecondValue = (float)(intValue * lxdObject.GetFactorForDisplay());
                            if (DriveServiceInstance.ConnectedDrive != null && DriveServiceInstance.ConnectedDrive.DriveDescription != null)
                            {
                                manualControlMainModel.SpeedoMeterSecondValue = (float)(System.Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, manualControlMainModel.SpeedoMeterSecondValue)));
                                manualControlMainModel.SpeedoMeterSecondValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, System.Convert.ToDouble(manualControlMainModel.SpeedoMeterSecondValue));
                                manualControlMainModel.SpeedoMeterSecondFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(lxdObject) + "}";
                            }
                            // Stored so the next tick starts from this step. The index object is
                            // shared with the drive description, so its actualValue now holds the
                            // simulated value.
                            lxdObject.actualValue = intValue;

                            LxdObject displayValueObject = DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoUnitParameterIndex, indexObjectList);
                            if (displayValueObject != null)
                            {
                                manualControlMainModel.SpeedoMeterSecondUnit = displayValueObject.GetUnit();
                            }

                            manualControlMainModel.SpeedoMeterSecondValueMin = 0;
                            indexObject = null;
                            indexObject = (IndexObject)DriveServiceInstance.GetIndexObjectSubObject(speedoMeterTwoMinMaxParameterIndex, indexObjectList);
                            // In simulation the maximum comes from the min/max parameter's default
                            // value rather than its actual value.
                            if (indexObject != null && indexObject.defaultValue != null)
                            {
                                // For German culture the dot becomes a comma before parsing with
                                // the current culture: "1500.5" becomes "1500,5", which parses as
                                // 1500.5. Other cultures parse with the invariant culture.
                                if (CultureInfo.CurrentCulture.Name.ToString().StartsWith("de-DE", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    string tempSpeedoMeterValueStr = indexObject.defaultValue.attrValue.ToString().Replace(".", ",");
                                    manualControlMainModel.SpeedoMeterSecondValueMax = (float)System.Convert.ToDouble(tempSpeedoMeterValueStr);
                                }
                                else
                                {
                                    manualControlMainModel.SpeedoMeterSecondValueMax = (float)System.Convert.ToDouble(indexObject.defaultValue.attrValue, CultureInfo.InvariantCulture);
                                }

                            }
                        }
                    }

                    lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainDisplayParameterIndex, indexObjectList);

                    if (lxdObject != null)
                    {
                        manualControlMainModel.SpeedoMeterMainTitle = lxdObject.GetName(false);

                        int intValue = 0;
                        object valueToPropergate = lxdObject.actualValue;
                        if (valueToPropergate == null && lxdObject.defaultValue != null)
                        {
                            valueToPropergate = lxdObject.defaultValue.attrValue;
                        }

                        if (valueToPropergate != null)
                        {


                            intValue = Convert.ToInt16(Convert.ToDouble(valueToPropergate));

                            // Ramps in steps of 45 between 0 and 450: 0, 45, …, 450, then 405 down
                            // to 0, then back up. A full sweep up takes 10 ticks, 2.5 s.
                            switch (manualControlMainModel.simulateDirectionMain)
                            {
                                case SimulationDirection.Up:
                                    if (intValue < 450)
                                    {
                                        intValue += 45;
                                    }
                                    else
                                    {
                                        intValue -= 45;
                                        manualControlMainModel.simulateDirectionMain = SimulationDirection.Down;
                                    }
                                    break;
                                case SimulationDirection.Down:
                                    if (intValue > 0)
                                    {
                                        intValue -= 45;
                                    }
                                    else
                                    {
                                        intValue += 45;
                                        manualControlMainModel.simulateDirectionMain = SimulationDirection.Up;
                                    }
                                    break;
                            }

                            manualControlMainModel.SpeedoMeterMainValue = (float)(intValue * lxdObject.GetFactorForDisplay());
                            if (DriveServiceInstance.ConnectedDrive != null && DriveServiceInstance.ConnectedDrive.DriveDescription != null)
                            {
                                manualControlMainModel.SpeedoMeterMainValue = (float)(System.Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, manualControlMainModel.SpeedoMeterMainValue)));
                                manualControlMainModel.SpeedoMeterMainValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, System.Convert.ToDouble(manualControlMainModel.SpeedoMeterMainValue));
                                manualControlMainModel.SpeedoMeterMainFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(lxdObject) + "}";
                            }
                            lxdObject.actualValue = intValue;

                            LxdObject displayValueObject = DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainUnitParameterIndex, indexObjectList); //Parameter displayParameterIndex = 2B0F:0 (Vorgegebene Geschwindigkeit)
                            if (displayValueObject != null)
                            {
                                manualControlMainModel.SpeedoMeterMainUnit = displayValueObject.GetUnit();
                            }

                            //min/max information
                            manualControlMainModel.SpeedoMeterMainValueMin = 0;
                            indexObject = null;
                            indexObject = (IndexObject)DriveServiceInstance.GetIndexObjectSubObject(speedoMeterMainMinMaxParameterIndex, indexObjectList);
                            if (indexObject != null && indexObject.defaultValue != null)
                            {
                                if (CultureInfo.CurrentCulture.Name.ToString().StartsWith("de-DE", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    string tempSpeedoMeterValueStr = indexObject.defaultValue.attrValue.ToString().Replace(".", ",");
                                    manualControlMainModel.SpeedoMeterMainValueMax = (float)System.Convert.ToDouble(tempSpeedoMeterValueStr);
                                }
                                else
                                {
                                    manualControlMainModel.SpeedoMeterMainValueMax = (float)System.Convert.ToDouble(indexObject.defaultValue.attrValue, CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    }

                    lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeDisplayParameterIndex, indexObjectList);
                    if (lxdObject != null)
                    {
                        manualControlMainModel.SpeedoMeterThirdTitle = lxdObject.GetName(false);
                        int intValue = 0;
                        object valueToPropergate = lxdObject.actualValue;
                        if (valueToPropergate == null && lxdObject.defaultValue != null)
                        {
                            valueToPropergate = lxdObject.defaultValue.attrValue;
                        }

                        if (valueToPropergate != null)
                        {
                            intValue = Convert.ToInt16(Convert.ToDouble(valueToPropergate));
                            // Ramps in steps of 10 between 0 and 100, reversing at the ends the
                            // same way as the main gauge.
                            switch (manualControlMainModel.simulateDirectionThird)
                            {
                                case SimulationDirection.Up:
                                    if (intValue < 100)
                                    {
                                        intValue += 10;
                                    }
                                    else
                                    {
                                        intValue -= 10;
                                        manualControlMainModel.simulateDirectionThird = SimulationDirection.Down;
                                    }
                                    break;
                                case SimulationDirection.Down:
                                    if (intValue > 0)
                                    {
                                        intValue -= 10;
                                    }
                                    else
                                    {
                                        intValue += 10;
                                        manualControlMainModel.simulateDirectionThird = SimulationDirection.Up;
                                    }
                                    break;
                            }

                            manualControlMainModel.SpeedoMeterThirdValue = (float)(intValue * lxdObject.GetFactorForDisplay());
                            if (DriveServiceInstance.ConnectedDrive != null && DriveServiceInstance.ConnectedDrive.DriveDescription != null)
                            {
                                manualControlMainModel.SpeedoMeterThirdValue = (float)(System.Convert.ToDouble(DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, manualControlMainModel.SpeedoMeterThirdValue)));
                                manualControlMainModel.SpeedoMeterThirdFormat = "{0:F" + DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(lxdObject) + "}";
                            }

                            // Written back like the other gauges, so the ramp continues from this
                            // value on the next tick.
                            lxdObject.actualValue = intValue;
                            // Like the other two gauges, this line is inside a ConnectedDrive
                            // null check.
                            if (DriveServiceInstance.ConnectedDrive != null && DriveServiceInstance.ConnectedDrive.DriveDescription != null)
                            {
                                manualControlMainModel.SpeedoMeterThirdValueStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, manualControlMainModel.SpeedoMeterThirdValue);
                            }

                            LxdObject displayValueObject = DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeUnitParameterIndex, indexObjectList);
                            if (displayValueObject != null)
                            {
                                manualControlMainModel.SpeedoMeterThirdUnit = displayValueObject.GetUnit();
                            }

                            manualControlMainModel.SpeedoMeterThirdValueMin = 0;

                            indexSubObject = null;
                            indexSubObject = (IndexSubObject)DriveServiceInstance.GetIndexObjectSubObject(speedoMeterThreeMinMaxParameterIndex, indexObjectList); 
                            if (indexSubObject != null && indexSubObject.defaultValue != null)
                            {
                                if (CultureInfo.CurrentCulture.Name.ToString().StartsWith("de-DE", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    string tempSpeedoMeterValueStr = indexSubObject.defaultValue.attrValue.ToString().Replace(".", ",");
                                    manualControlMainModel.SpeedoMeterThirdValueMax = (float)System.Convert.ToDouble(tempSpeedoMeterValueStr);
                                }
                                else
                                {
                                    manualControlMainModel.SpeedoMeterThirdValueMax = (float)System.Convert.ToDouble(indexSubObject.defaultValue.attrValue, CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    }

                    // On every tick the updated model is handed to DriveService's
                    // SetDiagnosisModelInSimulation.
                    DriveServiceInstance.SetDiagnosisModelInSimulation(manualControlMainModel);
                    // Device.StartTimer repeats while the callback returns true, so clearing
                    // Simulate stops the ramp at the next tick.
                    return manualControlMainModel.Simulate;
                });
            }
        }

        /// <summary>
        /// The getter returns the live list. The setter replaces it through ChangeAndNotify, while
        /// SetOnlineParameters refills the existing list in place without calling ChangeAndNotify.
        /// </summary>
        public List<string> ManualControlOnlineParameter
        {
            get
            {
                return onlineParameter;
            }
            set
            {
                ChangeAndNotify(ref this.onlineParameter, value);
            }
        }
        public void SetOnlineParameters(string[] parameterList)
        {
            try
            {
                // The list is cleared before copying. A null parameterList throws in the foreach,
                // which is logged, and the list is left empty.
                onlineParameter.Clear();
                foreach (string parameterIndex in parameterList)
                {
                    onlineParameter.Add(parameterIndex);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "SetOnlineParameters");
            }
        }

        /// <summary>
        /// Stops the simulation timer at its next tick and resets all ramps to Up. The parameter
        /// values the timer wrote stay in place, so a new simulation resumes from them.
        /// </summary>
        public void ResetSimulateParameters()
        {
            this.Simulate = false;

            this.simulateDirectionMain = SimulationDirection.Up;
            this.simulateDirectionSecond = SimulationDirection.Up;
            this.simulateDirectionThird = SimulationDirection.Up;
        }
    }
}
