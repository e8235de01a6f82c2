/*
 * Builds the I/O rows a keypad screen shows for the connected drive, with one builder registered
 * under "i500" and one under "i900", each registering with DriveService the first time its
 * Instance property is read. A builder's Build refreshes the shared index object list from the
 * connected drive's description, clears its single static collection and refills it with one
 * IOModel per channel. Each row is filled by a private helper that looks up objects by
 * "index:subindex" strings and reads the live actual value, or the default value while a
 * simulation runs. Helpers set a title, info text, LED state and, for analog channels, a progress
 * bar with limits and display strings. The first entry in the collection then receives the
 * parameter index list that SetOnlineParameters or SetOnlineParameteri900 stores in
 * OnlineParameter. Every call returns the same collection instance, so a consumer holding it sees
 * it cleared and refilled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.UI;
using SmartKeyPad.Utility;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Display model for one I/O channel row: title, info text, LED state and optional progress
    /// bar, plus the parameter list held in OnlineParameter. The constructor is private, so
    /// instances come only from the nested builders.
    /// </summary>
    public class IOModel : SmartKeyPadBaseModel
    {

        /// <summary>
        /// Builder for the "i500" key. Build makes at most fourteen rows: seven digital inputs, two
        /// analog inputs, three digital outputs and two analog outputs. Helpers that return null
        /// are skipped.
        /// </summary>
        public class i500IOModelBuilder
        {
            #region Constructor

            /// <summary>
            /// The registration binds Build to "i500". It runs only when Instance first creates the
            /// singleton, so this class registers nothing until Instance has been read.
            /// </summary>
            private i500IOModelBuilder()
            {
                DriveService.DriveServiceInstance.RegisterModelBuilders<IOModel>("i500", Build);
            }

            #endregion



            #region Properties

            /// <summary>
            /// Lazily creates the single builder. The first read is what performs the registration
            /// in the constructor.
            /// </summary>
            public static i500IOModelBuilder Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new i500IOModelBuilder();
                    }
                    return instance;
                }
            }

            #endregion

            #region Builder access

            /// <summary>
            /// Rebuilds and returns the shared collection. Each channel helper returns either a
            /// filled IOModel or null, and only non-null results are added, in the order of the
            /// calls below. An exception from any helper ends the sequence: rows already added
            /// stay, the message is logged, and the online parameter step below still runs.
            /// </summary>
            private static ObservableCollection<SmartKeyPadBaseModel> Build()
            {
                // Here IOModel is the static field, not the type. It marks that the collection
                // exists, so the collection is created once and reused on every later call.
                if (IOModel == null)
                {
                    IOModel = new IOModel();
                    IoModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
                }



                try
                {
                    // Clearing instead of replacing keeps existing bindings to the collection.
                    // Observers see a clear followed by one add per built row.
                    IoModelCollection.Clear();
                    // Re-read on every build, so lookups use the description of the drive
                    // connected now rather than the one captured when the static field was
                    // initialized.
                    indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

                    IOModel ioModel = null;

                    // The arguments are, in order: the sub-object whose state feeds the LED; the
                    // bit of 60FD:0 tested for this input; the key used both to select the title
                    // text and to search the function list; and the connector label. 65536 is 1 <<
                    // 16, and each following input doubles the mask, up to 4194304 = 1 << 22 for
                    // DI7.
                    ioModel = setDigitalInputData("2632:1", 65536L, "11", "(X3.DI1)"); //X3.DI1
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setDigitalInputData("2632:2", 131072L, "12", "(X3.DI2)"); //X3.DI2
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setDigitalInputData("2632:3", 262144L, "13", "(X3.DI3)"); //X3.DI3
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setDigitalInputData("2632:4", 524288L, "14", "(X3.DI4)"); //X3.DI4
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setDigitalInputData("2632:5", 1048576L, "15", "(X3.DI5)"); //X3.DI5
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setDigitalInputData("2632:6", 2097152L, "16", "(X3.DI6)"); //X3.DI6
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setDigitalInputData("2632:7", 4194304L, "17", "(X3.DI7)"); //X3.DI7
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    // Analog inputs read their values from 2DA4:1 and 2DA5:1, and take their
                    // titles from the 2860 function list using the keys "2" and "3".
                    ioModel = setAnalogInputData("2DA4:1", "2", "(X3.AI1)");
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setAnalogInputData("2DA5:1", "3", "(X3.AI2)");
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    // Digital outputs pass three objects: the value object whose selected text
                    // becomes the info, the record whose sub-indices 5 and 6 drive the LED, and
                    // the sub-object whose name supplies the title.
                    ioModel = setDigitalOutputData("2634:2", "4016", "4016:3", "(X3.DO1)");
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setDigitalOutputData("2634:3", "4017", "4017:3", "(X3.DO2)");
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setDigitalOutputData("2634:1", "4018", "4018:3", "(X9.NO)");
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    // Both analog outputs pass 2639:2 as the info object, so they show the same
                    // info text. The bar range comes from the selection held in 2639:1 for AO1 and
                    // in 263A:1 for AO2.
                    ioModel = setAnalogOutputData("2DAA:1", "2639:2", "2639:1", "(X3.AO1)");
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = setAnalogOutputData("2DAB:1", "2639:2", "263A:1", "(X3.AO2)");
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);
                }
                #region exception handling
                catch (Exception ex)
                {
                    // Only the exception message is logged, not the stack trace.
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
                #endregion


                // The online parameter list is attached to the first row only. If every helper
                // returned null, the collection stays empty and no list is stored anywhere.
                if (IoModelCollection.Count > 0)
                {
                    ((IOModel)IoModelCollection[0]).SetOnlineParameters(parameterIndexList);
                }

                return IoModelCollection;
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Builds one digital input row, or returns null when the input object is absent. The
            /// title is the text 2631:1 selects for titleValue, followed by the connector label.
            /// The info lists the 2631 function entries whose value equals titleValue. The LED
            /// follows bit ledCondition of 60FD:0 and the input's own value. The objects 2631,
            /// 2631:1 and 60FD:0 are dereferenced without checks, so the description must contain
            /// them; otherwise the exception ends Build's sequence.
            /// </summary>
            private static IOModel setDigitalInputData(string parameterIndex, long ledCondition, string titleValue, string appendString)
            {
                IOModel ioModel = new IOModel();

                string FUNCTION_LIST_INDEX = "2631";

                IndexObject functionListObject = DriveServiceInstance.GetIndexObject(FUNCTION_LIST_INDEX, indexObjectList);
                IndexSubObject functionListFirstSubObject = (IndexSubObject)DriveServiceInstance.GetIndexObjectSubObject("2631:1", indexObjectList);

                IndexObject decimalOutput = (IndexObject)DriveServiceInstance.GetIndexObjectSubObject("60FD:0", indexObjectList);

                LxdObject ioObject = DriveServiceInstance.GetIndexObjectSubObject(parameterIndex, indexObjectList);
                if (ioObject != null)
                {
                    // titleValue acts as the selection key here and, further down, as the value
                    // searched for among the 2631 sub-objects. The two uses must therefore stay in
                    // step.
                    ioModel.IoTitle = functionListFirstSubObject.GetSelectedText(titleValue, false) + " " + appendString;
                    uint outputValue;

                    // On a read error the LED keeps the constructor's white and the info becomes
                    // the read-error text. The function-list search is skipped.
                    if (ioObject.HasErrorWhileReading)
                    {
                        ioModel.IoInfo = LocalisedString.TXT_READ_ERROR;
                    }
                    else
                    {
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            outputValue = Convert.ToUInt32(decimalOutput.actualValue);
                            // Together with the bit test after the branches, the LED ends green
                            // when the mask bit is set or the object value is 1. Example:
                            // outputValue 0 with object value 1 makes the XOR true, so the LED is
                            // green. outputValue 65536 with mask 65536 is green through the later
                            // test whatever the object holds.
                            if (((outputValue & ledCondition) == ledCondition) ^ (Convert.ToUInt32(ioObject.actualValue) == 1))
                            {
                                ioModel.IoLED = LED.LED_GREEN;
                            }
                        }
                        else
                        {
                            // In simulation, defaults stand in for live values. A null default
                            // converts to 0 through Convert.ToUInt32, so the bit test then fails.
                            outputValue = Convert.ToUInt32(decimalOutput.defaultValue?.attrValue);
                            if (((outputValue & ledCondition) == ledCondition) ^ (Convert.ToUInt32(ioObject.defaultValue?.attrValue) == 1))
                            {
                                ioModel.IoLED = LED.LED_GREEN;
                            }
                        }

                        // This runs after either branch and can only switch the LED to green,
                        // never back to white.
                        if ((outputValue & ledCondition) == ledCondition)
                        {
                            ioModel.IoLED = LED.LED_GREEN;
                        }

                        // The record's sub-object count bounds the search to 2631:1 up to 2631:n.
                        ioModel.IoInfo = getStringForValue(functionListObject, functionListObject.SubIndexObjectRecord.subObjectRecordList.Count, titleValue);
                    }

                    // getStringForValue returns an empty string when sub-objects had values but
                    // none matched. That case falls back to the text 2631:1 selects for "0".
                    if (string.IsNullOrWhiteSpace(ioModel.IoInfo))
                    {
                        ioModel.IoInfo = functionListFirstSubObject.GetSelectedText("0", true);
                    }
                }
                else
                {
                    ioModel = null;
                }

                return ioModel;
            }

            /// <summary>
            /// Builds one analog input row with a progress bar, or returns null when the value
            /// object is absent. The bar spans a raw range of 0 to 1000, scaled by the object's
            /// display factor. The shown text is the drive description's formatting of the value.
            /// 2860 and 2860:1 are dereferenced without checks.
            /// </summary>
            private static IOModel setAnalogInputData(string parameterIndex, string titleValue, string appendString)
            {
                IOModel ioModel = new IOModel();
                string FUNCTION_LIST_INDEX = "2860";

                IndexObject functionListObject = DriveServiceInstance.GetIndexObject(FUNCTION_LIST_INDEX, indexObjectList);
                IndexSubObject functionListFirstSubObject = (IndexSubObject)DriveServiceInstance.GetIndexObjectSubObject("2860:1", indexObjectList);

                LxdObject ioObject = DriveServiceInstance.GetIndexObjectSubObject(parameterIndex, indexObjectList);

                if (ioObject != null)
                {

                    ioModel.IoTitle = functionListFirstSubObject.GetSelectedText(titleValue, false) + " " + appendString;
                    double lowerLimit = 0;
                    double upperLimit = 1000;
                    double currentValue = 0;
                    // Starts as the unknown text, so a row still has a bar label after a read
                    // error.
                    string content = LocalisedString.TXT_UNKNOWN;

                    if (ioObject.HasErrorWhileReading)
                    {
                        content = LocalisedString.TXT_READ_ERROR;
                    }
                    else
                    {
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            // The live value is the raw actual value times the display factor.
                            // Example: raw 250 with factor 0.1 gives 25.
                            currentValue = Convert.ToDouble(ioObject.actualValue) * ioObject.GetFactorForDisplay();

                            content = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(ioObject, (float)currentValue);
                        }
                        else
                        {
                            // In simulation, the factor is applied to the default only when the
                            // current culture name starts with "de". Otherwise the default goes to
                            // the bar unscaled.
                            if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                            {
                                currentValue = Convert.ToDouble(ioObject.defaultValue?.attrValue) * ioObject.GetFactorForDisplay();
                                content = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(ioObject, currentValue);
                            }
                            else
                            {
                                currentValue = Convert.ToDouble(ioObject.defaultValue?.attrValue);
                                content = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(ioObject, currentValue);
                            }
                        }

                        // A null formatting result is shown as the unknown text.
                        if (content == null)
                            content = LocalisedString.TXT_UNKNOWN;
                    }

                    // Limits are scaled by the same factor as the value. With factor 0.1 the bar
                    // spans 0 to 100.
                    lowerLimit = lowerLimit * ioObject.GetFactorForDisplay();
                    upperLimit = upperLimit * ioObject.GetFactorForDisplay();
                    // Fraction of the range, from 0 at the lower limit to 1 at the upper. Example:
                    // current 25 between 0 and 100 gives 0.25. Nothing clamps the result, so
                    // values outside the range give fractions below 0 or above 1.
                    ioModel.IoProgressbarValue = ((currentValue - lowerLimit) / (upperLimit - lowerLimit)) * 1 + 0;
                    ioModel.IoProgressbarValueString = string.Format("{0} {1}", content, ioObject.GetUnit());
                    ioModel.IsIOProgressbarVisible = true;
                    ioModel.IoProgressbarMinValue = lowerLimit;
                    ioModel.IoProgressbarMinValueString = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(ioObject, lowerLimit);
                    ioModel.IoProgressbarMaxValue = upperLimit;
                    ioModel.IoProgressbarMaxValueString = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(ioObject, upperLimit);
                    // Analog rows set LED_HIDE rather than an on or off state.
                    ioModel.IoLED = LED.LED_HIDE;

                    // splitText false is passed on to GetName for each matching 2860 sub-object.
                    ioModel.IoInfo = getStringForValue(functionListObject, functionListObject.SubIndexObjectRecord.subObjectRecordList.Count, titleValue, false);
                }
                else
                {
                    ioModel = null;
                }

                return ioModel;
            }

            /// <summary>
            /// Builds one digital output row. It returns null unless the status record exists with
            /// sub-objects and the value object and sub-indices 5 and 6 are all found.
            /// </summary>
            private static IOModel setDigitalOutputData(string parameterIndex, string parameterIndexForLED, string parameterIndexForText, string appendString)
            {
                IOModel ioModel = new IOModel();

                IndexSubObject subIndexTextSelect = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndexForText, indexObjectList);
                LxdObject setpointValue = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndex, indexObjectList);
                IndexObject setpointStatus = DriveService.DriveServiceInstance.GetIndexObject(parameterIndexForLED, indexObjectList);

                // The checks run left to right, so SubIndexObjectRecord and its list are read only
                // when the record exists.
                if (setpointStatus != null && setpointStatus.SubIndexObjectRecord != null && setpointStatus.SubIndexObjectRecord.subObjectRecordList.Count > 0)
                {

                    // Sub-indices are found by their number within the record, given as the
                    // strings "5" and "6".
                    IndexSubObject firstDigitalValue = DriveService.DriveServiceInstance.GetIndexSubObject("5", setpointStatus.SubIndexObjectRecord);
                    IndexSubObject secondDigitalValue = DriveService.DriveServiceInstance.GetIndexSubObject("6", setpointStatus.SubIndexObjectRecord);

                    if (setpointValue != null && firstDigitalValue != null && secondDigitalValue != null)
                    {
                        // The title is the name text before the first colon. Example: a name "Foo:
                        // bar" gives "Foo (X3.DO1)". The text object is not null-checked, so it
                        // must exist.
                        ioModel.IoTitle = string.Format("{0} {1}", subIndexTextSelect.Name.InnerValue.Split(':')[0], appendString);

                        if (setpointValue.HasErrorWhileReading)
                        {
                            ioModel.IoInfo = LocalisedString.TXT_READ_ERROR;
                        }
                        else
                        {
                            // The actual value wins in either mode. The default is used only when
                            // no actual value is present.
                            if (setpointValue.actualValue != null)
                            {
                                ioModel.IoInfo = setpointValue.GetSelectedText(setpointValue.actualValue.ToString());
                            }
                            else if (setpointValue.defaultValue.attrValue != null)
                            {
                                ioModel.IoInfo = setpointValue.GetSelectedText(setpointValue.defaultValue.attrValue.ToString());
                            }


                            // A null selected text is replaced by the unknown text.
                            if (ioModel.IoInfo == null)
                                ioModel.IoInfo = LocalisedString.TXT_UNKNOWN;
                        }

                        // Either sub-index equal to 1 turns the LED green. Both at 0 leave the
                        // constructor's white.
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            if (Convert.ToInt32(firstDigitalValue.actualValue) == 1)
                            {
                                ioModel.IoLED = LED.LED_GREEN;
                            }
                            if (Convert.ToInt32(secondDigitalValue.actualValue) == 1)
                            {
                                ioModel.IoLED = LED.LED_GREEN;
                            }
                        }
                        else
                        {
                            // Null defaults are skipped, so a simulation without defaults leaves
                            // the LED white.
                            if (firstDigitalValue.defaultValue != null && Convert.ToInt32(firstDigitalValue.defaultValue.attrValue) == 1)
                            {
                                ioModel.IoLED = LED.LED_GREEN;
                            }
                            if (secondDigitalValue.defaultValue != null && Convert.ToInt32(secondDigitalValue.defaultValue.attrValue) == 1)
                            {
                                ioModel.IoLED = LED.LED_GREEN;
                            }
                        }
                    }
                    else
                    {
                        ioModel = null;
                    }
                }
                else
                {
                    ioModel = null;
                }

                return ioModel;
            }

            /// <summary>
            /// Builds one analog output row, or returns null if any of the three objects is
            /// missing. The bar value is the setpoint scaled by its display factor. The bar limits
            /// depend on the selection stored in the text object, whose name also gives the title.
            /// The info is the selected text of the info object.
            /// </summary>
            private static IOModel setAnalogOutputData(string parameterIndex, string parameterIndexForInfo, string parameterIndexForText, string appendString)
            {
                IOModel ioModel = new IOModel();
                LxdObject setpointValue, outputValue;
                IndexSubObject subIndexTextSelect = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndexForText, indexObjectList);
                setpointValue = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndex, indexObjectList);
                outputValue = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndexForInfo, indexObjectList);

                if (setpointValue != null && outputValue != null && subIndexTextSelect != null)
                {

                    ioModel.IoTitle = string.Format("{0} {1}", subIndexTextSelect.Name.InnerValue.Split(':')[0], appendString);
                    double lowerLimit = 0.0;
                    double upperLimit = 0.0;
                    double currentValue = 0.0;
                    string content = LocalisedString.TXT_UNKNOWN;
                    object selectedValue = 0;
                    if (setpointValue.HasErrorWhileReading)
                    {
                        content = LocalisedString.TXT_READ_ERROR;
                    }
                    else
                    {
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            currentValue = Convert.ToDouble(setpointValue.actualValue) * setpointValue.GetFactorForDisplay();
                            content = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(setpointValue, (float)currentValue);
                        }
                        else
                        {
                            currentValue = Convert.ToDouble(setpointValue.defaultValue?.attrValue);
                            content = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(setpointValue, (float)currentValue);
                        }

                        // The selection that picks the bar limits is read live, or from its
                        // default in simulation.
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            selectedValue = subIndexTextSelect.actualValue;
                        }
                        else
                        {
                            selectedValue = subIndexTextSelect.defaultValue?.attrValue;
                        }

                        // A null selection leaves both limits at 0.
                        if (selectedValue != null)
                        {
                            // Raw limit pairs for each selection, scaled later by the display
                            // factor. Example: selection 3 gives 200 and 1000, which with factor
                            // 0.01 become 2 and 10.
                            switch (Convert.ToInt32(selectedValue))
                            {
                                case 0: //0-10 volt
                                    lowerLimit = 0;
                                    upperLimit = 1;
                                    break;
                                case 1: //0-20 mA
                                    lowerLimit = 0;
                                    upperLimit = 1000;
                                    break;
                                case 2: // 4-20mA
                                    lowerLimit = 0;
                                    upperLimit = 500;
                                    break;
                                case 3: // -2-10V
                                    lowerLimit = 200;
                                    upperLimit = 1000;
                                    break;
                                case 4: // -4-20mA
                                    lowerLimit = 400;
                                    upperLimit = 2000;
                                    break;
                                case 5: // -10-10V
                                    lowerLimit = 0;
                                    upperLimit = 2000;
                                    break;
                                // Any selection outside 0 to 5 keeps both limits at 0.
                                default:
                                    break;
                            }
                        }

                        if (content == null)
                            content = LocalisedString.TXT_UNKNOWN;
                    }


                    lowerLimit = lowerLimit * setpointValue.GetFactorForDisplay();
                    upperLimit = upperLimit * setpointValue.GetFactorForDisplay();
                    // When both limits are 0, as after a read error or an unmatched or null
                    // selection, the denominator is 0. Double division then yields NaN or an
                    // infinity rather than throwing.
                    ioModel.IoProgressbarValue = ((currentValue - lowerLimit) / (upperLimit - lowerLimit)) * 1 + 0;
                    ioModel.IoProgressbarValueString = string.Format("{0} {1}", content, setpointValue.GetUnit());
                    ioModel.IsIOProgressbarVisible = true;

                    ioModel.IoProgressbarMinValue = lowerLimit;
                    ioModel.IoProgressbarMinValueString = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(setpointValue, lowerLimit);
                    ioModel.IoProgressbarMaxValue = upperLimit;
                    ioModel.IoProgressbarMaxValueString = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(setpointValue, upperLimit);
                    ioModel.IoLED = LED.LED_HIDE;

                    // The info is set only from a present value. Otherwise the constructor's
                    // unknown text stays.
                    if (!ApplicationUtility.IsSimulationInProgress)
                    {
                        if (outputValue.actualValue != null)
                        {
                            ioModel.IoInfo = outputValue.GetSelectedText(outputValue.actualValue.ToString());
                        }
                    }
                    else if (outputValue.defaultValue != null)
                    {
                        ioModel.IoInfo = outputValue.GetSelectedText(outputValue.defaultValue.attrValue.ToString());
                    }
                }
                else
                {
                    ioModel = null;
                }

                return ioModel;
            }

            /// <summary>
            /// Walks sub-indices 1 to numberOfSubobjects of indexObject and joins with ", " the
            /// names of those whose value, actual or else default, equals valueToSearch as text.
            /// Example: searching "11" where two sub-objects hold 11 yields both names. The unknown
            /// text is returned only when no value was seen at all; values present but none
            /// matching give an empty string. Lookups use the static indexObjectList, so Build must
            /// refresh it first.
            /// </summary>
            private static string getStringForValue(IndexObject indexObject, int numberOfSubobjects, string valueToSearch, bool splitText = true)
            {
                StringBuilder outString = new StringBuilder();
                object defaultValueOfSubObject = null;
                bool isAttributeFound = false;
                for (int index = 1; index <= numberOfSubobjects; index++)
                {
                    // Builds the "index:subindex" key from AttrIndex and the loop counter.
                    string IndexParam = indexObject.AttrIndex.ToString() + ":" + index.ToString();
                    IndexSubObject subIndex = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(IndexParam, indexObjectList);

                    if (subIndex != null)
                    {
                        // A read error appends the read-error text itself. It can then sit beside
                        // matched names, and it also blocks the unknown fallback.
                        if (subIndex.HasErrorWhileReading)
                        {
                            outString.Append(LocalisedString.TXT_READ_ERROR);
                        }
                        else if (subIndex.actualValue != null)
                        {
                            defaultValueOfSubObject = subIndex.actualValue;
                        }
                        else if (subIndex.defaultValue.attrValue != null)
                        {
                            defaultValueOfSubObject = subIndex.defaultValue.attrValue;
                        }

                        if (defaultValueOfSubObject != null)
                        {
                            string defaultValue = defaultValueOfSubObject.ToString();
                            // Set once any value is seen, even a non-matching one. This flag is
                            // what separates the empty result from the unknown one.
                            isAttributeFound = true;
                            if (defaultValue.Equals(valueToSearch))
                            {

                                // Puts the separator only between names, never before the first.
                                if (outString.Length > 0)
                                {
                                    outString.Append(", ");
                                }

                                outString.Append(subIndex.GetName(splitText));
                            }
                        }
                    }
                }

                if (outString.Length == 0 && !isAttributeFound)
                {
                    outString.Append(LocalisedString.TXT_UNKNOWN);
                }

                return outString.ToString();
            }

            #endregion

            #region Instance Variable

            /// <summary>
            /// Non-null once Build has created IoModelCollection.
            /// </summary>
            private static IOModel IOModel = null;
            /// <summary>
            /// The one collection that Build clears, refills and returns on every call.
            /// </summary>
            private static ObservableCollection<SmartKeyPadBaseModel> IoModelCollection = null;
            private static i500IOModelBuilder instance = null;

            /// <summary>
            /// Twenty-nine indexes handed to SetOnlineParameters for the first row. That method
            /// then appends 2631:1 to 2631:50 and 2860:1 to 2860:3.
            /// </summary>
            private static readonly string[] parameterIndexList = new string[] {
            "2632:1","2632:2","2632:3","2632:4","2632:5", "60FD:0","2631:1",
            "2DA4:16", "2DA4:1", "2860:1", "4016:3", "4016:5", "2634:2", "4018:3", "2634:1", "4018:5", "4018:6",
            "4017:3", "4017:5", "4017:6", "2634:3",
            "2DAA:1", "2639:2", "2639:1", "2DAB:1", "263A:1",
             "2632:7", "2632:6","2DA5:1"
            };

            /// <summary>
            /// Evaluated when the class is first used, which needs a connected drive's description
            /// at that point. Build overwrites it on every call.
            /// </summary>
            private static IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
            #endregion
        }
        /// <summary>
        /// Builder for the "i900" key. It makes four digital input rows and one row each for the
        /// analog input, the digital output and the X106 row. Its helpers never return null, so all
        /// seven are added unless an exception ends Build early.
        /// </summary>
        public class i900IOModelBuilder
        {
            #region Constructor

            private i900IOModelBuilder()
            {
                DriveService.DriveServiceInstance.RegisterModelBuilders<IOModel>("i900", Build);
            }
            #endregion

            #region Properties

            public static i900IOModelBuilder Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new i900IOModelBuilder();
                    }
                    return instance;
                }
            }

            #endregion
            #region Builder access

            /// <summary>
            /// Same flow as the i500 Build, with two differences. Exceptions are swallowed without
            /// logging. When the collection ends up empty, the static IOModel is added as a
            /// placeholder, so the caller gets at least one row carrying the parameter list.
            /// </summary>
            private static ObservableCollection<SmartKeyPadBaseModel> Build()
            {
                if (IOModel == null)
                {
                    IOModel = new IOModel();
                    IoModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
                }

                try
                {
                    IoModelCollection.Clear();
                    indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    IOModel ioModel = null;

                    // appendString starts with a space because the helper concatenates it directly
                    // to the title. inputValue 1 to 4 selects which values getStringForValuei900
                    // matches.
                    ioModel = seti900DigitalInputData("2632:1", 65536L, " (X3.DI1)", 1); //X3.DI1
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = seti900DigitalInputData("2632:2", 131072L, " (X3.DI2)", 2); //X3.DI2
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = seti900DigitalInputData("2632:3", 262144L, " (X3.DI3)", 3); //X3.DI3
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = seti900DigitalInputData("2632:4", 524288L, " (X3.DI4)", 4); //X3.DI4
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    // The remaining helpers take no arguments; their indexes are fixed inside
                    // them.
                    ioModel = seti900AnalogInputData();
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = seti900DigitalOutputData();
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);

                    ioModel = seti900HoldingBreakData();
                    if (ioModel != null)
                        IoModelCollection.Add(ioModel);
                }
                #region exception handling
                catch (Exception)
                {
                }
                #endregion


                if (IoModelCollection.Count > 0)
                {
                    ((IOModel)IoModelCollection[0]).SetOnlineParameteri900(parameterIndexList);
                }
                else
                {
                    // The placeholder is the same instance on every build, so repeated empty
                    // builds re-add that one object after each Clear.
                    IOModel.SetOnlineParameteri900(parameterIndexList);
                    IoModelCollection.Add(IOModel);
                }

                return IoModelCollection;
            }

            #endregion
            #region Private Methods

            /// <summary>
            /// Builds one i900 digital input row. It is always returned, keeping a null title and
            /// white LED when lookups fail. The title is the input name after its first colon. The
            /// info comes from getStringForValuei900. The LED is green when all bits of
            /// ledCondition are set in 60FD:0.
            /// </summary>
            private static IOModel seti900DigitalInputData(string parameterIndex, long ledCondition, string appendString, int inputValue)
            {
                IOModel ioModel = new IOModel();

                //setting default values
                ioModel.IoLED = LED.LED_WHITE;
                ioModel.IoInfo = string.Empty;

                IndexSubObject inputXObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndex, indexObjectList);
                LxdObject outputValue = DriveService.DriveServiceInstance.GetIndexObjectSubObject("60FD:0", indexObjectList);

                if (inputXObject != null)
                {
                    // Keeps the text after the first colon, trimmed: "A: B" becomes "B". Names
                    // without a colon are used whole.
                    string inString = inputXObject.GetName();
                    if (inString.Contains(":"))
                    {
                        int firstIndexInString = inString.IndexOf(":") + 1;
                        inString = inString.Substring(firstIndexInString).Trim();
                    }
                    ioModel.IoTitle = inString + appendString;
                }

                // getStringForValuei900 returns an empty string, not null, when nothing matches,
                // so this assignment always takes place.
                string resultInfoString = getStringForValuei900(parameterIndexList, inputValue);
                if (resultInfoString != null)
                {
                    ioModel.IoInfo = resultInfoString;
                }

                string outputXString = null;
                // Reads the whole input bit word as text: the actual value live, the default in
                // simulation.
                if (!ApplicationUtility.IsSimulationInProgress)
                {
                    outputXString = (outputValue.actualValue?.ToString());
                }
                else
                {
                    outputXString = (outputValue.defaultValue?.attrValue);
                }

                if (outputXString != null)
                {
                    long output;
                    // Non-numeric text leaves output at 0, so the LED stays white.
                    long.TryParse(outputXString, out output);

                    // Example: output 196608 has bits 16 and 17 set, so the mask 131072 passes and
                    // the X3.DI2 row turns green.
                    if ((output & ledCondition) == ledCondition)
                    {
                        ioModel.IoLED = LED.LED_GREEN;
                    }
                }

                return ioModel;
            }

            /// <summary>
            /// Builds the single i900 analog input row. The title comes from 2636:1, the info from
            /// 5020:2 when it holds 2, and the bar from 2DA4:1 over a raw 0 to 1000 range scaled by
            /// the display factor. With 2DA4:1 absent, the row has no bar and keeps the
            /// constructor's white LED.
            /// </summary>
            private static IOModel seti900AnalogInputData()
            {
                IOModel ioModel = new IOModel();

                //setting default values
                ioModel.IoInfo = string.Empty;

                LxdObject xValue = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2636:1", indexObjectList);//X 3.AI1
                LxdObject fieldBus = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2DA4:1", indexObjectList);

                if (xValue != null)
                {
                    // Unlike the digital rows, this keeps the text before the first colon.
                    string inString = xValue.GetName(false);
                    if (inString.Contains(":"))
                    {
                        int lastindex = inString.IndexOf(":");
                        inString = inString.Substring(0, lastindex).Trim();
                    }
                    ioModel.IoTitle = inString + " (X3.AI1)";
                }

                string inputInfoText = string.Empty;
                LxdObject activeInputSensor = DriveService.DriveServiceInstance.GetIndexObjectSubObject("5020:2", indexObjectList);
                if (activeInputSensor != null)
                {
                    string sensorValueString = null;
                    if (!ApplicationUtility.IsSimulationInProgress)
                    {
                        if (activeInputSensor.actualValue != null)
                            sensorValueString = (activeInputSensor.actualValue.ToString());
                    }
                    else
                    {
                        if (activeInputSensor.defaultValue != null)
                            sensorValueString = (activeInputSensor.defaultValue.attrValue);

                    }

                    if (sensorValueString != null)
                    {
                        try
                        {
                            // int.Parse throws on non-numeric text. The catch drops that case and
                            // leaves the info empty.
                            int sensorValue = int.Parse(sensorValueString);
                            if (sensorValue == 2)
                            {
                                string inString = activeInputSensor.GetName();
                                if (inString.Contains(":"))
                                {
                                    // Adding 1 to IndexOf makes the kept prefix end with the
                                    // colon: "A: B" becomes "A:".
                                    int lastindex = inString.IndexOf(":") + 1;
                                    inString = inString.Substring(0, lastindex).Trim();
                                }
                                if (!inputInfoText.Equals(""))
                                {
                                    inputInfoText += ", ";
                                }
                                inputInfoText += inString;
                                ioModel.IoInfo = inputInfoText;
                            }
                        }
                        #region exception handling
                        catch (Exception)
                        {
                        }
                        #endregion
                    }
                }

                if (fieldBus != null)
                {
                    double lowerLimit = 0;
                    double upperLimit = 1000;
                    double currentValue = 0;
                    string content = string.Empty;
                    if (fieldBus.HasErrorWhileReading)
                    {
                        content = LocalisedString.TXT_READ_ERROR;
                    }
                    else
                    {
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            currentValue = Convert.ToDouble(fieldBus.actualValue) * fieldBus.GetFactorForDisplay();
                            content = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(fieldBus, (float)currentValue);
                        }
                        else
                        {
                            // As in the i500 analog input, the default is scaled only when the
                            // culture name starts with "de". A null content is not replaced here,
                            // so the bar text can be the unit alone.
                            if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                            {
                                currentValue = Convert.ToDouble(fieldBus.defaultValue.attrValue) * fieldBus.GetFactorForDisplay();
                                content = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(fieldBus, currentValue);
                            }
                            else
                            {
                                currentValue = Convert.ToDouble(fieldBus.defaultValue.attrValue);
                                content = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(fieldBus, currentValue);
                            }
                        }

                    }

                    // Limits get the same scaling as the value, keeping the bar fraction
                    // consistent with the i500 analog rows.
                    lowerLimit = lowerLimit * fieldBus.GetFactorForDisplay();
                    upperLimit = upperLimit * fieldBus.GetFactorForDisplay();
                    ioModel.IoProgressbarValue = ((currentValue - lowerLimit) / (upperLimit - lowerLimit)) * 1 + 0;
                    ioModel.IoProgressbarValueString = string.Format("{0} {1}", content, fieldBus.GetUnit());
                    ioModel.IsIOProgressbarVisible = true;

                    ioModel.IoProgressbarMinValue = lowerLimit;
                    ioModel.IoProgressbarMinValueString = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(fieldBus, lowerLimit);
                    ioModel.IoProgressbarMaxValue = upperLimit;
                    ioModel.IoProgressbarMaxValueString = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(fieldBus, upperLimit);
                    ioModel.IoLED = LED.LED_HIDE;
                }
                return ioModel;

            }

            /// <summary>
            /// Builds the i900 digital output row. The title comes from 2635:2 after its first
            /// colon, the info from the selected text of 5020:30, and the LED turns green when
            /// 4016:5 reads "1". Either of the last two objects may be absent; the null-conditional
            /// calls then leave that part at its default.
            /// </summary>
            private static IOModel seti900DigitalOutputData()
            {
                IOModel ioModel = new IOModel();

                //setting default values
                ioModel.IoLED = LED.LED_WHITE;
                ioModel.IoInfo = string.Empty;

                LxdObject ioTitleObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2635:2", indexObjectList);
                LxdObject ioOutputConfigObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("5020:30", indexObjectList);
                LxdObject ioOutputStateObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("4016:5", indexObjectList);

                ioModel.IoTitle = string.Empty;
                if (ioTitleObject != null)
                {
                    string inString = ioTitleObject.GetName();
                    if (inString.Contains(":"))
                    {
                        int firstIndexInString = inString.IndexOf(":") + 1;
                        inString = inString.Substring(firstIndexInString).Trim();
                    }

                    ioModel.IoTitle = inString;
                    ioModel.IoTitle += " (X3.DO1)";
                }

                if (ioOutputConfigObject != null || ioOutputStateObject != null)
                {
                    string outputValueString = string.Empty;
                    if (!ApplicationUtility.IsSimulationInProgress)
                    {
                        // The configuration value is converted through double and truncated to
                        // long before the text lookup, so a value of 3.7 selects the text for "3".
                        ioModel.IoInfo = ioOutputConfigObject?.GetSelectedText(((long)Convert.ToDouble(ioOutputConfigObject.actualValue)).ToString());
                        outputValueString = ioOutputStateObject?.actualValue?.ToString();
                    }
                    else
                    {
                        ioModel.IoInfo = ioOutputConfigObject?.GetSelectedText(((long)Convert.ToDouble(ioOutputConfigObject.actualValue)).ToString());
                        outputValueString = ioOutputStateObject?.defaultValue?.attrValue;
                    }

                    // Only the exact text "1" lights the LED; "01" or "1.0" does not.
                    if (!string.IsNullOrEmpty(outputValueString) && outputValueString.Equals("1"))
                    {
                        ioModel.IoLED = LED.LED_GREEN;
                    }
                }

                return ioModel;
            }

            /// <summary>
            /// Builds the X106 row. The title comes from 2820:1 before its first colon, and the LED
            /// turns green when bit 14 of 6041:0 is set. A row is always returned, with an empty
            /// title when 2820:1 is absent.
            /// </summary>
            private static IOModel seti900HoldingBreakData()
            {
                IOModel ioModel = new IOModel();

                //setting default values
                ioModel.IoLED = LED.LED_WHITE;
                ioModel.IoInfo = string.Empty;
                ioModel.IoTitle = string.Empty;

                LxdObject ioTitleObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2820:1", indexObjectList);
                LxdObject ioOutputStateObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("6041:0", indexObjectList);

                if (ioTitleObject != null)
                {
                    // GetName(false) with the prefix kept, the same cut as the analog input title.
                    string inString = ioTitleObject.GetName(false);
                    if (inString.Contains(":"))
                    {
                        int firstIndexInString = inString.IndexOf(":");
                        inString = inString.Substring(0, firstIndexInString).Trim();
                    }
                    ioModel.IoTitle = inString + " (X106)";
                }

                string ioOutputStateObjectValueString = null;
                if (!ApplicationUtility.IsSimulationInProgress)
                {
                    ioOutputStateObjectValueString = ioOutputStateObject?.actualValue?.ToString();
                }
                else
                {
                    ioOutputStateObjectValueString = ioOutputStateObject?.defaultValue?.attrValue;
                }
                if (ioOutputStateObjectValueString != null)
                {
                    long ioOutputStateObjectValue;
                    long.TryParse(ioOutputStateObjectValueString, out ioOutputStateObjectValue);
                    // 16384 is 1 << 14. Example: 16385 lights the LED and 16383 does not.
                    if ((ioOutputStateObjectValue & 16384L) == 16384L)
                    {
                        ioModel.IoLED = LED.LED_GREEN;
                    }
                }

                return ioModel;
            }

            /// <summary>
            /// Collects the names of configuration entries mapped to digital input inputValue (1 to
            /// 4) and joins them with ", ". Positions 0 to 7 of the static parameterIndexList must
            /// hold inputValue + 1. Positions 8 and 9 must fall in a band of three values. Names
            /// are cut to the text after the first colon. Entries with no value or non-numeric text
            /// are skipped. Returns an empty string when none match.
            /// </summary>
            private static string getStringForValuei900(string[] parameterList, int inputValue)
            {
                string outputValue = string.Empty, subOutput = string.Empty;

                bool isAttributeFound = false;
                // With the current list, positions 0 to 7 are 60FD:0, 5020:2, 5020:4 to 5020:8 and
                // 5020:10. Example: inputValue 3 matches entries holding 4.
                for (int index = 0; index < 8; index++)
                {
                    // The guard stops a shorter list from being indexed past its end.
                    if (parameterIndexList.Length > index)
                    {
                        string IndexParam = parameterIndexList[index];
                        LxdObject attrValue = DriveService.DriveServiceInstance.GetIndexObjectSubObject(IndexParam, indexObjectList);

                        if (attrValue != null)
                        {
                            string defaultValue = null;
                            if (!ApplicationUtility.IsSimulationInProgress)
                            {
                                defaultValue = attrValue.actualValue?.ToString();
                            }
                            else
                            {
                                defaultValue = attrValue.defaultValue?.attrValue;
                            }

                            if (!string.IsNullOrEmpty(defaultValue))
                            {
                                try
                                {
                                    int entryValue = int.Parse(defaultValue);
                                    if (entryValue == inputValue + 1)
                                    {
                                        string inString = attrValue.GetName(false);
                                        if (inString.Contains(":"))
                                        {
                                            int firstIndexInString = inString.IndexOf(":") + 1;
                                            inString = inString.Substring(firstIndexInString).Trim();
                                        }
                                        if (!subOutput.Equals(""))
                                            subOutput += ", ";
                                        subOutput += inString;
                                        isAttributeFound = true;
                                    }
                                }
                                #region exception handling
                                catch (Exception)
                                {

                                }
                                #endregion

                            }
                        }
                    }
                }

                // Band for the second loop: inputValue 1 gives 1 to 3, 2 gives 11 to 13, and 4
                // gives 31 to 33.
                int lowerLimit = 10 * (inputValue - 1) + 1;
                int upperLimit = lowerLimit + 2;

                // With the current list, positions 8 and 9 are 5020:11 and 500A:80.
                for (int index = 8; index < 10; index++)
                {
                    if (parameterIndexList.Length > index)
                    {
                        string IndexParam = parameterIndexList[index];
                        LxdObject attrValue = DriveService.DriveServiceInstance.GetIndexObjectSubObject(IndexParam, indexObjectList);
                        if (attrValue != null)
                        {
                            string defaultValue = null;
                            if (!ApplicationUtility.IsSimulationInProgress)
                            {
                                defaultValue = attrValue.actualValue?.ToString();
                            }
                            else
                            {
                                defaultValue = attrValue.defaultValue?.attrValue;
                            }

                            if (!string.IsNullOrEmpty(defaultValue))
                            {
                                try
                                {
                                    int currentValue = int.Parse(defaultValue);
                                    // Inclusive at both ends: for the band 11 to 13, the values
                                    // 11, 12 and 13 match and 14 does not.
                                    if ((lowerLimit < currentValue || lowerLimit == currentValue) && (currentValue == upperLimit || currentValue < upperLimit))
                                    {
                                        string inString = attrValue.GetName(false);
                                        if (inString.Contains(":"))
                                        {
                                            int firstIndexInString = inString.IndexOf(":") + 1;
                                            inString = inString.Substring(firstIndexInString).Trim();
                                        }
                                        if (!subOutput.Equals(""))
                                            subOutput += ", ";
                                        subOutput += inString;
                                        isAttributeFound = true;
                                    }
                                }
                                #region exception handling
                                catch (Exception)
                                {

                                }
                                #endregion
                            }
                        }
                    }
                }

                // isAttributeFound is set only alongside a non-empty subOutput, so the result
                // equals subOutput in both cases.
                if (isAttributeFound)
                {
                    outputValue = subOutput;
                }
                return outputValue;
            }

            #endregion

            #region Instance Variables

            /// <summary>
            /// Created on the first Build and reused as the placeholder row when nothing else is
            /// built.
            /// </summary>
            private static IOModel IOModel = null;
            private static ObservableCollection<SmartKeyPadBaseModel> IoModelCollection = null;

            private static i900IOModelBuilder instance = null;

            /// <summary>
            /// Fourteen indexes. Build hands them to the first row, and getStringForValuei900 reads
            /// positions 0 to 9 by position, so reordering or inserting entries changes which
            /// parameters that search checks.
            /// </summary>
            private static readonly string[] parameterIndexList = new string[] {
            "60FD:0", //Digital Input 1-7
            "5020:2", //Analog Input
            "5020:4","5020:5","5020:6","5020:7","5020:8", //Digital Input Active low and high
            "5020:10","5020:11", //Digital Input High
            "500A:80", //Analog Input Active
            "2DA4:1",//Fieldbus value for Analog Input
            "5020:30","4016:5", //Digital output
            "6041:0" //Holding Break
            };

            /// <summary>
            /// Same rule as in the i500 builder: evaluated at first use and refreshed by every
            /// Build.
            /// </summary>
            private static IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

            #endregion
        }

        #region Constructor

        /// <summary>
        /// Every row starts with a white LED and the unknown info text. Helpers overwrite only what
        /// they can read, so these defaults are what a row shows for parts that could not be
        /// filled.
        /// </summary>
        private IOModel()
        {
            IoLED = LED.LED_WHITE;
            IoInfo = LocalisedString.TXT_UNKNOWN;
        }

        #endregion

        #region Instance Variable

        /// <summary>
        /// Used by SetOnlineParameters to append the ranges 2631:1 to 2631:50 and 2860:1 to 2860:3.
        /// </summary>
        private const string FUNCTION_LIST_INDEX_DIGITAL_INPUT = "2631";
        private const string FUNCTION_LIST_INDEX_ANALOG_INPUT = "2860";

        /// <summary>
        /// The LED_HIDE initializer is overwritten by the constructor, so a new row starts white.
        /// </summary>
        private LED ioLED = LED.LED_HIDE;
        private List<string> onlineParameter = new List<string>();

        #endregion

        #region Properties

        /// <summary>
        /// Asks DriveService for the builder registered for IOModel on every read. Which builder is
        /// returned is decided there.
        /// </summary>
        public static Service.IBuilder<IOModel> Builder
        {
            get
            {
                return DriveService.DriveServiceInstance.GetBuild<IOModel>();
            }
        }

        /// <summary>
        /// The Clear and AddRange calls below change the existing list in place, so they do not
        /// pass through this setter or its ChangeAndNotify call.
        /// </summary>
        public List<string> OnlineParameter
        {
            set
            {
                ChangeAndNotify(ref onlineParameter, value, nameof(OnlineParameter));
            }
            get
            {
                return onlineParameter;
            }
        }

        public string IoTitle { get; set; }

        public string IoInfo { get; set; }

        public LED IoLED
        {
            get
            {
                return ioLED;
            }
            set
            {
                ioLED = value;
            }
        }

        public bool IsIOProgressbarVisible { get; set; }

        /// <summary>
        /// The builders store a fraction of the bar range here, not a value between
        /// IoProgressbarMinValue and IoProgressbarMaxValue.
        /// </summary>
        public double IoProgressbarValue { get; set; }

        public string IoProgressbarValueString { get; set; }

        public double IoProgressbarMinValue { get; set; }

        public double IoProgressbarMaxValue { get; set; }

        public string IoProgressbarMaxValueString { get; set; }

        public string IoProgressbarMinValueString { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces OnlineParameter with parameterList followed by 2631:1 to 2631:50 and 2860:1 to
        /// 2860:3. Entries already present, such as 2631:1 and 2860:1 from the i500 list, are added
        /// again, so duplicates remain. With the i500 list this gives 29 + 50 + 3 = 82 entries.
        /// </summary>
        public void SetOnlineParameters(String[] parameterList)
        {
            try
            {
                OnlineParameter.Clear();
                OnlineParameter.AddRange(parameterList);

                //Device input
                for (int i = 1; i <= 50; i++)
                {
                    string parameterIndex = FUNCTION_LIST_INDEX_DIGITAL_INPUT + ":" + i.ToString();
                    OnlineParameter.Add(parameterIndex);
                }

                //Device Analog Input
                for (int i = 1; i <= 3; i++)
                {
                    string parameterIndex = FUNCTION_LIST_INDEX_ANALOG_INPUT + ":" + i.ToString();
                    OnlineParameter.Add(parameterIndex);
                }

            }
            #region exception handling
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION,ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Replaces OnlineParameter with exactly parameterList. No function-list ranges are
        /// appended, and no exception is caught here.
        /// </summary>
        public void SetOnlineParameteri900(String[] parameterList)
        {
            OnlineParameter.Clear();
            OnlineParameter.AddRange(parameterList);
        }

        #endregion
    }
}
