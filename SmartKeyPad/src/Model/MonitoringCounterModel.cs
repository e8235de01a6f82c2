/*
 * Builds the monitoring-counter page model from drive parameters, with one builder per drive
 * family ("i500" and "i900"). Each builder registers its Build function with DriveService when its
 * Instance is first read. After that, each Build call reuses one cached MonitoringCounterModel. It
 * re-reads the drive's IndexObjectList, records the parameter indexes it uses, and fills the model
 * through three private helpers. setOperationTimeDetails turns a time value into whole days,
 * setCycleCounterDetails shows the raw value, and setOutputEnergyDetails scales the value and adds
 * its unit. The i500 builder writes flat string fields through out arguments. The i900 builder
 * fills four collections of MonitorCounterDataModel rows instead. Either way, Build returns a
 * one-item collection holding the model, or an empty one after an exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using SmartKeyPad.Service;
using SmartKeyPad.Utility;
using SmartKeyPad.Util;
using SmartKeyPad.Model.Parser;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// The constructor is private, so only the nested builders create instances. Each builder keeps
    /// its own single cached instance.
    /// </summary>
    public class MonitoringCounterModel : SmartKeyPadBaseModel
    {
        //Current Time
        private ObservableCollection<MonitorCounterDataModel> currentTimeCollection;
        /// <summary>
        /// These collections are used by the i900 builder, which clears and refills them on each
        /// Build. The i500 builder leaves them empty.
        /// </summary>
        private ObservableCollection<MonitorCounterDataModel> operationTimeCollection;
        private ObservableCollection<MonitorCounterDataModel> cycleCounterCollection;
        private ObservableCollection<MonitorCounterDataModel> safetyCollection;
        //Parameters fetched while the Monitor counter page is launched.
        List<string> onlineParameter = new List<string>();

        /// <summary>
        /// The title fields stay empty strings until a helper finds the matching parameter and
        /// writes its name.
        /// </summary>
        private string operationTimePowerUnitTitle = string.Empty;
        private string operationTimeControlUnitTitle = string.Empty;
        private string operationTimeTitle = string.Empty;
        private string operationTimeFanTitle = string.Empty;
        private string mainSwitchingCyclesTitle = string.Empty;
        private string relaySwitchingCyclesTitle = string.Empty;
        private string shortCircuitCounterTitle = string.Empty;
        private string earthFaultCounterTitle = string.Empty;
        private string clampActiveTitle = string.Empty;
        private string motorValueTitle = string.Empty;
        private string generatorValueTitle = string.Empty;

        /// <summary>
        /// The value fields are written either through the properties or directly as out arguments
        /// by the i500 builder.
        /// </summary>
        private string operationTimePowerUnit = string.Empty;
        private string operationTimeControlUnit = string.Empty;
        private string operationTime = string.Empty;
        private string operationTimeFan = string.Empty;
        private string mainSwitchingCycles = string.Empty;
        private string relaySwitchingCycles = string.Empty;
        private string shortCircuitCounter = string.Empty;
        private string earthFaultCounter = string.Empty;
        private string clampActive = string.Empty;
        private string motorValue = string.Empty;
        private string generatorValue = string.Empty;

        /// <summary>
        /// The values go through their setters and become the localised "unknown" text. The titles
        /// are not touched and stay empty. All four collections are created here, so Build can call
        /// Clear on them without a null check.
        /// </summary>
        private MonitoringCounterModel()
        {
            OperationTimePowerUnit = LocalisedString.TXT_UNKNOWN;
            OperationTimeControlUnit = LocalisedString.TXT_UNKNOWN;
            OperationTime = LocalisedString.TXT_UNKNOWN;
            OperationTimeFan = LocalisedString.TXT_UNKNOWN;
            MainSwitchingCycles = LocalisedString.TXT_UNKNOWN;
            RelaySwitchingCycles = LocalisedString.TXT_UNKNOWN;
            ShortCircuitCounter = LocalisedString.TXT_UNKNOWN;
            EarthFaultCounter = LocalisedString.TXT_UNKNOWN;
            ClampActive = LocalisedString.TXT_UNKNOWN;
            MotorValue = LocalisedString.TXT_UNKNOWN;
            GeneratorValue = LocalisedString.TXT_UNKNOWN;

            currentTimeCollection = new ObservableCollection<MonitorCounterDataModel>();
            operationTimeCollection = new ObservableCollection<MonitorCounterDataModel>();
            cycleCounterCollection = new ObservableCollection<MonitorCounterDataModel>();
            safetyCollection = new ObservableCollection<MonitorCounterDataModel>();
        }

        /// <summary>
        /// Holds paramerters
        /// </summary>
        public List<string> OnlineParameter
        {
            // SetOnlineParameters changes this same list in place with Clear and Add, so no
            // ChangeAndNotify runs for those changes; only replacing the whole list goes through
            // it.
            get { return onlineParameter; }
            set { ChangeAndNotify(ref onlineParameter, value); }
        }

        /// <summary>
        /// Operationtime power unit
        /// </summary>
        public string OperationTimePowerUnit
        {
            get { return operationTimePowerUnit; }
            // This setter and the other string setters below only assign the field; they do not
            // call ChangeAndNotify.
            set { operationTimePowerUnit = value; }
        }

        /// <summary>
        /// Operationtime control unit
        /// </summary>
        public string OperationTimeControlUnit
        {
            get { return operationTimeControlUnit; }
            set { operationTimeControlUnit = value; }
        }

        /// <summary>
        /// Operationtime
        /// </summary>
        public string OperationTime
        {
            get { return operationTime; }
            set { operationTime = value; }
        }

        /// <summary>
        /// Operationtime fan
        /// </summary>
        public string OperationTimeFan
        {
            get { return operationTimeFan; }
            set { operationTimeFan = value; }
        }

        /// <summary>
        /// Main switching cyles
        /// </summary>
        public string MainSwitchingCycles
        {
            get { return mainSwitchingCycles; }
            set { mainSwitchingCycles = value; }
        }

        /// <summary>
        /// Relay switching cycles
        /// </summary>
        public string RelaySwitchingCycles
        {
            get { return relaySwitchingCycles; }
            set { relaySwitchingCycles = value; }
        }

        /// <summary>
        /// Short circuit counter
        /// </summary>
        public string ShortCircuitCounter
        {
            get { return shortCircuitCounter; }
            set { shortCircuitCounter = value; }
        }

        /// <summary>
        /// Earth fault counter
        /// </summary>
        public string EarthFaultCounter
        {
            get { return earthFaultCounter; }
            set { earthFaultCounter = value; }
        }

        /// <summary>
        /// Clamp active
        /// </summary>
        public string ClampActive
        {
            get { return clampActive; }
            set { clampActive = value; }
        }

        /// <summary>
        /// Motor value
        /// </summary>
        public string MotorValue
        {
            get { return motorValue; }
            set { motorValue = value; }
        }

        /// <summary>
        /// Generator value
        /// </summary>
        public string GeneratorValue
        {
            get { return generatorValue; }
            set { generatorValue = value; }
        }

        public string OperationTimePowerUnitTitle
        {
            get { return operationTimePowerUnitTitle; }
            set { operationTimePowerUnitTitle = value; }
        }

        public string OperationTimeControlUnitTitle
        {
            get { return operationTimeControlUnitTitle; }
            set { operationTimeControlUnitTitle = value; }
        }

        public string OperationTimeTitle
        {
            get { return operationTimeTitle; }
            set { operationTimeTitle = value; }
        }

        public string OperationTimeFanTitle
        {
            get { return operationTimeFanTitle; }
            set { operationTimeFanTitle = value; }
        }

        public string MainSwitchingCyclesTitle
        {
            get { return mainSwitchingCyclesTitle; }
            set { mainSwitchingCyclesTitle = value; }
        }

        public string RelaySwitchingCyclesTitle
        {
            get { return relaySwitchingCyclesTitle; }
            set { relaySwitchingCyclesTitle = value; }
        }

        public string ShortCircuitCounterTitle
        {
            get { return shortCircuitCounterTitle; }
            set { shortCircuitCounterTitle = value; }
        }

        public string EarthFaultCounterTitle
        {
            get { return earthFaultCounterTitle; }
            set { earthFaultCounterTitle = value; }
        }

        public string ClampActiveTitle
        {
            get { return clampActiveTitle; }
            set { clampActiveTitle = value; }
        }

        public string MotorValueTitle
        {
            get { return motorValueTitle; }
            set { motorValueTitle = value; }
        }

        public string GeneratorValueTitle
        {
            get { return generatorValueTitle; }
            set { generatorValueTitle = value; }
        }

        public ObservableCollection<MonitorCounterDataModel> CurrentTimeCollection
        {
            get { return currentTimeCollection; }
            set { currentTimeCollection = value; }
        }

        public ObservableCollection<MonitorCounterDataModel> OperationTimeCollection
        {
            get { return operationTimeCollection; }
            set { operationTimeCollection = value; }
        }

        public ObservableCollection<MonitorCounterDataModel> CycleCounterCollection
        {
            get { return cycleCounterCollection; }
            set { cycleCounterCollection = value; }
        }

        public ObservableCollection<MonitorCounterDataModel> SafetyCollection
        {
            get { return safetyCollection; }
            set { safetyCollection = value; }
        }


        /// <summary>
        /// Fetches the builder that DriveService holds for this model type; which family's Build
        /// runs depends on DriveService.
        /// </summary>
        public static IBuilder<MonitoringCounterModel> Builder
        {
            get { return DriveService.DriveServiceInstance.GetBuild<MonitoringCounterModel>(); }
        }

        /// <summary>
        /// Set the OperationTime details such as value and title.
        /// </summary>
        private void setOperationTimeDetails(out string value, out string title, string parameterIndex,IndexObjectList indexObjectList)
        {
            // Outputs start as "unknown" and empty. If the index is not found, the caller gets
            // exactly those.
            LxdObject lxdObject = null;
            value = LocalisedString.TXT_UNKNOWN;
            title = string.Empty;
            // The index is a string such as "2D81:1", looked up in the list the caller passed in.
            lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndex, indexObjectList);

            if (lxdObject != null)
            {
                // A read error wins over both the live and the default value. The title is still
                // set below even in this case.
                if (lxdObject.HasErrorWhileReading)
                {
                    value = LocalisedString.TXT_READ_ERROR;
                }
                else if (!ApplicationUtility.IsSimulationInProgress)
                {
                    // Outside simulation the live value is used. If it is null, the value stays
                    // "unknown"; the default value is not tried.
                    if (lxdObject.actualValue != null)
                    {
                        // The helper takes the value's text and the parameter's unit string. It
                        // returns null if the unit is empty, and then the caller's field gets
                        // null, not "unknown".
                        value = converSecondsToDays(lxdObject.actualValue.ToString(), lxdObject.GetUnit());
                    }
                }
                else if (lxdObject.defaultValue != null)
                {
                    // During simulation the parameter's default attribute value stands in for the
                    // live reading.
                    value = converSecondsToDays(lxdObject.defaultValue.attrValue.ToString(), lxdObject.GetUnit());
                }
                title = lxdObject.GetName(true);
            }
        }

        private void setCycleCounterDetails(out string value, out string title, string parameterIndex, IndexObjectList indexObjectList)
        {
            // Same branch order as setOperationTimeDetails: found or not, read error, live value,
            // then default value in simulation. The only difference is that the value's text is
            // used as-is.
            var lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndex, indexObjectList);
            value = LocalisedString.TXT_UNKNOWN;
            title = string.Empty;

            if (lxdObject != null)
            {
                if (lxdObject.HasErrorWhileReading)
                {
                    value = LocalisedString.TXT_READ_ERROR;
                }
                else if (!ApplicationUtility.IsSimulationInProgress)
                {
                    if (lxdObject.actualValue != null)
                    {
                        value = lxdObject.actualValue.ToString();
                    }
                }
                else if (lxdObject.defaultValue != null)
                {
                    value = lxdObject.defaultValue.attrValue.ToString();
                }
                // The title is taken whenever the parameter exists, whichever branch set the
                // value.
                title = lxdObject.GetName(true);
            }
        }

        /// <summary>
        ///  Set the Output Energy details.
        /// </summary>
        private void setOutputEnergyDetails(out string value, out string title, string parameterIndex, IndexObjectList indexObjectList)
        {
            // The cast needs the lookup to return an IndexSubObject (or null); any other type
            // throws InvalidCastException, which reaches the caller's catch block.
            var lxdObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndex, indexObjectList);
            value = LocalisedString.TXT_UNKNOWN;
            title = string.Empty;

            if (lxdObject != null)
            {
                // There is no read-error branch here. The value comes from the live value, or from
                // the default value during simulation.
                if (!ApplicationUtility.IsSimulationInProgress)
                {
                    if (lxdObject.actualValue != null)
                    {
                        // The raw value is converted to double, then multiplied in float precision
                        // by the display factor. For example, a raw 1234 with factor 0.1 gives
                        // about 123.4.
                        float actualValueAsFloat = (float)Convert.ToDouble(lxdObject.actualValue) * (float)lxdObject.GetFactorForDisplay();
                        // The scaled number is turned into text by the drive description according
                        // to the parameter's type.
                        var displayStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, actualValueAsFloat);
                        // The unit follows after one space, for example "123.4 kWh" when the unit
                        // string is "kWh".
                        value = string.Format("{0} {1}", displayStr, lxdObject.GetUnit());
                    }
                }
                else if (lxdObject.defaultValue != null)
                {
                    float actualValueAsFloat = (float)Convert.ToDouble(lxdObject.defaultValue.attrValue) * (float)lxdObject.GetFactorForDisplay();
                    var displayStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(lxdObject, actualValueAsFloat);
                    value = string.Format("{0} {1}", displayStr, lxdObject.GetUnit());
                }

                title = lxdObject.GetName(true);
            }
        }

        /// <summary>
        /// Convert seconds to days
        /// </summary>
        private string converSecondsToDays(string value, string unitString)
        {
            // Returns null unless a value is given and the unit string is not empty.
            string str = null;
           
            if (value != null && !string.IsNullOrEmpty(unitString))
            {
                // Convert.ToInt64 throws FormatException on text that is not an integer, such as
                // "12.5". The exception is not caught here.
                long actualTime = Convert.ToInt64(value);
                long days = 0;

                // 86,400 seconds per day. Any unit other than the three below, "s" included, is
                // counted as seconds.
                long unitsPerDay = 24 * 60 * 60;

                // Unit strings must match exactly (Equals is case-sensitive): "ms" gives
                // 86,400,000 per day and "µs" gives 86,400,000,000.
                if (unitString.Equals("ms"))
                {
                    unitsPerDay *= 1000;
                }
                else if (unitString.Equals("µs"))
                {
                    unitsPerDay *= 1000000;
                }
                else if (unitString.Equals("ns"))
                {
                    // For "ns", 86,400 × 10^9 = 8.64 × 10^13, which still fits in a long.
                    unitsPerDay *= 1000000000;
                }

                // Integer division truncates before the absolute value is taken. For example,
                // 200,000 s / 86,400 = 2, and -200,000 s also gives 2.
                days = Math.Abs(actualTime / unitsPerDay);

                // The localised days text is joined directly to the number, with no separator
                // added here.
                str = days.ToString() + LocalisedString.TXT_DAYS;
            }
            // The result is only whole days; any remainder is dropped.
            return str;
        }

        /// <summary>
        /// Set Online Parameters
        /// </summary>
        public void SetOnlineParameters(String[] parameterList)
        {
            try
            {
                // The existing list is cleared and refilled, so repeated Build calls do not add to
                // it.
                OnlineParameter.Clear();

                foreach (string param in parameterList)
                {
                    OnlineParameter.Add(param);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and the rest of the list is skipped. A null parameterList
                // would throw in foreach and end up here.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// The builder for the "i500" family. It fills the model's flat string fields and leaves
        /// the four row collections empty.
        /// </summary>
        public class i500MonitorCounterBuilder
        {
            /// <summary>
            /// The collection returned by Build. It is created together with the model and reused
            /// on every call.
            /// </summary>
            private static ObservableCollection<SmartKeyPadBaseModel> MonitroingCounterModelCollection = null;
            private static i500MonitorCounterBuilder instance = null;
            /// <summary>
            /// The one cached model for this family. It is created on the first Build and reused
            /// afterwards.
            /// </summary>
            private static MonitoringCounterModel monitoringCounterModel = null;
            /// <summary>
            /// Eleven indexes. Build reads exactly this set, though in a different order.
            /// </summary>
            private static readonly string[] parameterIndexList = new[]
            {
                "2DA3:2",
                "2DA3:1",
                "2D81:8", 
                "2D81:7",
                "2D81:6",
                "2D81:5",
                "2D81:4",
                "2D81:9",
                "2D81:2",
                "2D81:1",
                "2D81:3",
            };
            
            /// <summary>
            /// The static initialiser reads the connected drive's list when the type is first used.
            /// Build reads it again on each call, so later drive changes are picked up.
            /// </summary>
            private static IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
            private i500MonitorCounterBuilder()
            {
                // Registering in the constructor ties registration to the first read of Instance.
                // Build cannot be reached through DriveService before that.
                DriveService.DriveServiceInstance.RegisterModelBuilders<MonitoringCounterModel>("i500", Build);
            }

            /// <summary>
            /// A lazy singleton with no locking. Reading Instance is what registers Build with
            /// DriveService.
            /// </summary>
            public static i500MonitorCounterBuilder Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new i500MonitorCounterBuilder();
                    }
                    return instance;
                }
            }
            
            private static ObservableCollection<SmartKeyPadBaseModel> Build()
            {
                // only one entry for this model
                if (monitoringCounterModel == null)
                {
                    // The first Build creates both the model and the collection, so Clear below
                    // never runs on null.
                    monitoringCounterModel = new MonitoringCounterModel();
                    MonitroingCounterModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
                }

                try
                {
                    // Clearing first keeps the returned collection at zero or one item.
                    MonitroingCounterModelCollection.Clear();

                    indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

                    // Runs before the null check, so the parameter list is recorded even when the
                    // drive has no index list.
                    monitoringCounterModel.SetOnlineParameters(parameterIndexList);

                    // With no index list, nothing is filled and the model is not added; Build
                    // returns an empty collection.
                    if (indexObjectList != null)
                    {
                        //Settings for Operation time
                        monitoringCounterModel.setOperationTimeDetails(out monitoringCounterModel.operationTime,
                            out monitoringCounterModel.operationTimeTitle, "2D81:1",indexObjectList);

                        // Each call overwrites a private value field and its title field directly
                        // through out arguments. This skips the property setters, which is
                        // possible because nested classes can reach private members.
                        monitoringCounterModel.setOperationTimeDetails(
                            out monitoringCounterModel.operationTimePowerUnit,
                            out monitoringCounterModel.operationTimePowerUnitTitle, "2D81:2",indexObjectList);

                        monitoringCounterModel.setOperationTimeDetails(
                            out monitoringCounterModel.operationTimeControlUnit,
                            out monitoringCounterModel.operationTimeControlUnitTitle, "2D81:3",indexObjectList);

                        monitoringCounterModel.setOperationTimeDetails(
                            out monitoringCounterModel.operationTimeFan,
                            out monitoringCounterModel.operationTimeFanTitle, "2D81:9",indexObjectList);

                        //Settings for Cycle counter
                        monitoringCounterModel.setCycleCounterDetails(out monitoringCounterModel.mainSwitchingCycles,
                            out monitoringCounterModel.mainSwitchingCyclesTitle, "2D81:4",indexObjectList);

                        monitoringCounterModel.setCycleCounterDetails(
                            out monitoringCounterModel.relaySwitchingCycles,
                            out monitoringCounterModel.relaySwitchingCyclesTitle, "2D81:5",indexObjectList);

                        monitoringCounterModel.setCycleCounterDetails(out monitoringCounterModel.shortCircuitCounter,
                            out monitoringCounterModel.shortCircuitCounterTitle, "2D81:6",indexObjectList);

                        monitoringCounterModel.setCycleCounterDetails(out monitoringCounterModel.earthFaultCounter,
                            out monitoringCounterModel.earthFaultCounterTitle, "2D81:7",indexObjectList);

                        monitoringCounterModel.setCycleCounterDetails(out monitoringCounterModel.clampActive,
                            out monitoringCounterModel.clampActiveTitle, "2D81:8",indexObjectList);

                        //Setting for Energy output
                        monitoringCounterModel.setOutputEnergyDetails(out monitoringCounterModel.motorValue,
                            out monitoringCounterModel.motorValueTitle, "2DA3:1",indexObjectList);

                        monitoringCounterModel.setOutputEnergyDetails(out monitoringCounterModel.generatorValue,
                            out monitoringCounterModel.generatorValueTitle, "2DA3:2",indexObjectList);

						// The model is added only after every helper has run. An exception in any
						// of them leaves the collection empty for this call.
						MonitroingCounterModelCollection.Add(monitoringCounterModel);
                    }
                }
                catch (Exception ex)
                {
                    // The exception message is logged and Build still returns the collection.
                    // Fields written before the failure keep their new values.
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }

                return MonitroingCounterModelCollection;
            }
        }

        /// <summary>
        /// The builder for the "i900" family. Instead of flat fields, it fills four collections of
        /// title/info rows in a fixed order.
        /// </summary>
        public class i900MonitorCounterBuilder
        {
            private static ObservableCollection<SmartKeyPadBaseModel> MonitroingCounterModelCollection = null;
            private static i900MonitorCounterBuilder instance = null;
            private static MonitoringCounterModel monitoringCounterModel = null;
            /// <summary>
            /// Same type-initialisation read as in the i500 builder. Build refreshes it on every
            /// call.
            /// </summary>
            private static IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

            /// <summary>
            /// Ten indexes, covering every parameter Build may read. "2580:1" is read only when the
            /// mode check passes.
            /// </summary>
            private static readonly string[] parameterIndexList = new[]
            {
                "245B:2",
                "245B:1",
                "2580:1",
                "2D81:2",
                "2D81:1",
                "2D81:9",
                "2D81:4",
                "2D81:6",
                "2D81:7",
                "2131:1",
            };   

            /// <summary>
            /// Registers this family's Build under "i900" when Instance is first read.
            /// </summary>
            private i900MonitorCounterBuilder()
            {
                DriveService.DriveServiceInstance.RegisterModelBuilders<MonitoringCounterModel>("i900", Build);
            }

            public static i900MonitorCounterBuilder Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new i900MonitorCounterBuilder();
                    }
                    return instance;
                }
            }

            private static ObservableCollection<SmartKeyPadBaseModel> Build()
            {

                // only one entry for this model
                if (monitoringCounterModel == null)
                {
                    // Lazy creation of the single model and its returned collection, as in the
                    // i500 builder.
                    monitoringCounterModel = new MonitoringCounterModel();
                    MonitroingCounterModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
                }

                try
                {
                    MonitroingCounterModelCollection.Clear();

                    indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

                    // The four row collections belong to the reused model, so they are cleared
                    // before refilling. Without this, each Build would add the rows again.
                    monitoringCounterModel.CurrentTimeCollection.Clear();
                    monitoringCounterModel.CycleCounterCollection.Clear();
                    monitoringCounterModel.OperationTimeCollection.Clear();
                    monitoringCounterModel.SafetyCollection.Clear();

                    // Like the i500 builder, this records the index list before the null check.
                    monitoringCounterModel.SetOnlineParameters(parameterIndexList);

                    // If the list is null, the collections stay empty but the model is still added
                    // below.
                    if (indexObjectList != null)
                    {
                        //Settings for Current time
                        string value = string.Empty;
                        // These hold the outputs of each helper call. Every call overwrites both.
                        string title = string.Empty;
                        string mode = string.Empty;

                        //Date Time
                        MonitorCounterDataModel monitorCounterDataModelDate = new MonitorCounterDataModel();
                        // Current-time rows. The date entry is added only if "245B:2" exists.
                        LxdObject lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("245B:2", indexObjectList);
                        if (lxdObject != null)
                        {
                            string format = string.Empty;
                            // Cultures whose name starts with "de" get "dd.MM.yyyy hh:mm:ss tt";
                            // all others get "dd-MMM-yyyy hh:mm:ss tt". In .NET, "hh" is the
                            // 12-hour clock and "tt" is the AM/PM marker.
                            if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                            {
                                string dateFormat = "dd/MM/yyyy".Replace("/", ".");
                                format = dateFormat + " " + "hh:mm:ss tt";
                            }
                            else
                            {
                                format = "dd-MMM-yyyy" + " " + "hh:mm:ss tt";
                            }
                            // A missing live value is passed as null through the ?. operator. What
                            // is shown then depends on GetDateTimeString.
                            monitorCounterDataModelDate.MonitoringCounterInfo = lxdObject.GetDateTimeString(lxdObject.actualValue?.ToString(), lxdObject.parameterType.DisplayAttribute, format);
                            monitorCounterDataModelDate.MonitoringCounterTitle = lxdObject.GetName(true);
                            monitoringCounterModel.CurrentTimeCollection.Add(monitorCounterDataModelDate);
                        }

                        MonitorCounterDataModel monitorCounterDataModelTimeSource = new MonitorCounterDataModel();
                        // The same lxdObject variable is reused for each lookup, and each new
                        // lookup replaces the previous result.
                        lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("245B:1", indexObjectList);
                        if (lxdObject != null)
                        {
                            // The raw value is turned into its selection text for display. The raw
                            // text is kept separately below for the mode check.
                            monitorCounterDataModelTimeSource.MonitoringCounterInfo = lxdObject.GetSelectedText(lxdObject.actualValue?.ToString(), true);
                            monitorCounterDataModelTimeSource.MonitoringCounterTitle = lxdObject.GetName(true);
                            monitoringCounterModel.CurrentTimeCollection.Add(monitorCounterDataModelTimeSource);

                            //series number
                            mode = lxdObject.actualValue?.ToString();
                        }

                        // Only a raw mode of exactly "1" adds a third current-time row for
                        // "2580:1". A missing "245B:1" leaves mode empty, and a null live value
                        // leaves it null; both skip the row.
                        if (mode != null && mode.Equals("1"))
                        {
                            MonitorCounterDataModel monitorCounterDataModelSerialNum = new MonitorCounterDataModel();
                            lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2580:1", indexObjectList);
                            if (lxdObject != null)
                            {
                                monitorCounterDataModelSerialNum.MonitoringCounterInfo = lxdObject.GetSelectedText(lxdObject.actualValue?.ToString(), true);
                                monitorCounterDataModelSerialNum.MonitoringCounterTitle = lxdObject.GetName(true);
                                monitoringCounterModel.CurrentTimeCollection.Add(monitorCounterDataModelSerialNum);
                            }
                        }

                        //Settings for Operation time

                        //OPERATIONAL_TIME_POWER_UNIT
                        MonitorCounterDataModel monitorCounterDataModel = new MonitorCounterDataModel();
                        // Operation-time rows are added in order "2D81:2", "2D81:1", "2D81:9".
                        // Each row is added even if its parameter is missing, and then shows
                        // "unknown" with an empty title.
                        monitoringCounterModel.setOperationTimeDetails(out value,
                        out title, "2D81:2", indexObjectList);
                        monitorCounterDataModel.MonitoringCounterInfo = value;
                        monitorCounterDataModel.MonitoringCounterTitle = title;
                        monitoringCounterModel.OperationTimeCollection.Add(monitorCounterDataModel);

                        //OPERATIONAL_TIME
                        monitorCounterDataModel = new MonitorCounterDataModel();
                        // Each row uses a new MonitorCounterDataModel so that rows do not share
                        // state. Reusing one instance would make several collection entries point
                        // to the same object.
                        monitoringCounterModel.setOperationTimeDetails(out value,
                          out title, "2D81:1", indexObjectList);
                        monitorCounterDataModel.MonitoringCounterInfo = value;
                        monitorCounterDataModel.MonitoringCounterTitle = title;
                        monitoringCounterModel.OperationTimeCollection.Add(monitorCounterDataModel);

                        //OPERATIONAL_TIME_FAN
                        monitorCounterDataModel = new MonitorCounterDataModel();
                        monitoringCounterModel.setOperationTimeDetails(out value,
                           out title, "2D81:9", indexObjectList);
                        monitorCounterDataModel.MonitoringCounterInfo = value;
                        monitorCounterDataModel.MonitoringCounterTitle = title;
                        monitoringCounterModel.OperationTimeCollection.Add(monitorCounterDataModel);

                        //Settings for Cycle counter

                        //MAIN_SWITCHING_CYCLES
                        monitorCounterDataModel = new MonitorCounterDataModel();
                        // Cycle-counter rows for "2D81:4", "2D81:6" and "2D81:7". Each uses the
                        // raw value text, not days.
                        monitoringCounterModel.setCycleCounterDetails(out value,
                           out title, "2D81:4", indexObjectList);
                        monitorCounterDataModel.MonitoringCounterInfo = value;
                        monitorCounterDataModel.MonitoringCounterTitle = title;
                        monitoringCounterModel.CycleCounterCollection.Add(monitorCounterDataModel);

                        //SHORT_CIRCUIT_COUNTER
                        monitorCounterDataModel = new MonitorCounterDataModel();
                        monitoringCounterModel.setCycleCounterDetails(out value,
                           out title, "2D81:6", indexObjectList);
                        monitorCounterDataModel.MonitoringCounterInfo = value;
                        monitorCounterDataModel.MonitoringCounterTitle = title;
                        monitoringCounterModel.CycleCounterCollection.Add(monitorCounterDataModel);

                        //EARTH_FAULT_COUNTER
                        monitorCounterDataModel = new MonitorCounterDataModel();
                        monitoringCounterModel.setCycleCounterDetails(out value,
                           out title, "2D81:7", indexObjectList);
                        monitorCounterDataModel.MonitoringCounterInfo = value;
                        monitorCounterDataModel.MonitoringCounterTitle = title;
                        monitoringCounterModel.CycleCounterCollection.Add(monitorCounterDataModel);

                        //Settings for Safety 
                        lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2131:1", indexObjectList);
                        // Unlike the rows above, the safety row is added only when "2131:1"
                        // exists. The helper then looks the parameter up again.
                        if (lxdObject != null)
                        {
                            //STO_COUNT_TIME_INFO Clamp Active
                            monitorCounterDataModel = new MonitorCounterDataModel();
                            // This goes through setOperationTimeDetails, so the value is shown as
                            // whole days using the parameter's unit.
                            monitoringCounterModel.setOperationTimeDetails(out value,
                                                    out title, "2131:1", indexObjectList);
                            monitorCounterDataModel.MonitoringCounterInfo = value;
                            monitorCounterDataModel.MonitoringCounterTitle = title;
                            monitoringCounterModel.SafetyCollection.Add(monitorCounterDataModel);
                        }
                    }

                    // This is outside the null check, so a successful Build always returns the
                    // model, even with empty collections.
                    MonitroingCounterModelCollection.Add(monitoringCounterModel);
                }
                catch (Exception)
                {

                }

                // The catch block above neither logs nor rethrows. After an exception, the
                // collection is empty and the rows added before the failure stay in the model's
                // collections.
                return MonitroingCounterModelCollection;
            }
        }
    }
}
