/*
 * Keeps a static cache of drive parameter values as strings, keyed by address, and moves those
 * values between the commissioning pages, the connected drive's object list and the drive itself.
 * The Read… methods load a fixed group of addresses on a background task, fill stringParameters
 * from each object's actual or default value and then invoke the caller's callback. The properties
 * translate cached raw codes to and from localized display texts. Edits go into stringParameters
 * and their addresses into a pending list, which WriteParametersToDrive sends in batches, or
 * copies straight into the object list during simulation, and then clears. Hidden state links some
 * members: the MotorControlMode getter sets the mode that the DemandsOfDynamics setter checks, and
 * CloseCommissioning and ClearList reset the cache and the pending list separately.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// All members are static, so one value cache and one pending-write list serve every page and
    /// every thread. They last until CloseCommissioning and ClearList reset them.
    /// </summary>
    public static class CommissioningServicei500
    {
        #region  CONSTANT VARIABLES

        /// <summary>
        /// Last mode text resolved by the MotorControlMode getter. It is returned again when the
        /// stored codes match no known mode. The DemandsOfDynamics setter only acts while it equals
        /// the pumps, fans and conveyors text, and CloseCommissioning resets it to empty.
        /// </summary>
        private static string currentMotorControlMode = String.Empty;
        /// <summary>
        /// Last level text worked out by the DemandsOfDynamics getter. MotorControlModeWritetoDrive
        /// reads it to decide whether to queue the Medium values, and the getter returns this
        /// previous value when its conversion throws.
        /// </summary>
        private static String demandOnDynamics = String.Empty;
        /// <summary>
        /// Addresses waiting to be written, kept in the order they were first queued and without
        /// duplicates. The values are not kept here but looked up in stringParameters at write
        /// time, so the last value cached before WriteParametersToDrive is the one sent.
        /// </summary>
        private static List<String> listOfParameterToWrite = new List<string>();

        /// <summary>
        /// Message name sent through MessagingCenter, with the drive service as sender and the
        /// address as argument, after each parameter is written to the drive or copied in
        /// simulation.
        /// </summary>
        private const string UPDATE_PARAMETER_VALUE = "UPDATE_PARAMETER_VALUE";
        /// <summary>
        /// Culture prefix that makes GetValueFromLXDObject switch a default value's decimal point
        /// to a comma before converting it to double.
        /// </summary>
        private const string GERMAN_BASE_LANGUAGE_CODE = "de-DE";
        /// <summary>
        /// Message of the exception that WriteMainsVoltageToDrive raises when the drive reports a
        /// failed write; it only reaches the log.
        /// </summary>
        private const string EXCEPTION_WRITING_TO_DRIVE = "Writing to drive unsuccessful";

        /// <summary>
        /// Parameter addresses are index:subindex strings. The same string keys stringParameters,
        /// the object list lookup and the write requests.
        /// </summary>
        private const string ADDRESS_MAINS_VOLTAGE = "2540:1";
        private const string ADDRESS_DRIVE_VARIANT = "2002:5";
        /// <summary>
        /// Zero-based character position in the drive variant string whose letter selects the mains
        /// voltage choices, so the variant must hold at least nine characters.
        /// </summary>
        private const int VARIANT_CHAR_VALIDATION = 8;
        private const char VARIANT_ASCII_E = 'E';
        private const char VARIANT_ASCII_F = 'F';
        private const char VARIANT_ASCII_G = 'G';
        /// <summary>
        /// Display texts for the mains voltage choices. ValueforMainsVoltage maps them, in this
        /// order, to the stored codes 1, 2, 5 and 6.
        /// </summary>
        private const string SELECTED_MAINS_VOLTAGE1 = "400 Veff";
        private const string SELECTED_MAINS_VOLTAGE2 = "480 Veff";
        private const string SELECTED_MAINS_VOLTAGE3 = "480 Veff-600 Vdev";
        private const string SELECTED_MAINS_VOLTAGE4 = "600 Veff";

        private const string ADDRESS_MOTOR_RATED_CURRENT = "6075:0";
        private const string ADDRESS_MOTOR_PARAMETER_RATED_SPPED = "2C01:4";
        private const string ADDRESS_MOTOR_PARAMETER_RATED_FREQUENCY = "2C01:5";
        private const string ADDRESS_MOTOR_PARAMETER_RATED_POWER = "2C01:6";
        private const string ADDRESS_MOTOR_PARAMETER_RATED_VOLTAGE = "2C01:7";
        private const string ADDRESS_MOTOR_PARAMETER_COSINE_PHI = "2C01:8";
        /// <summary>
        /// Suffixes appended to the raw rated speed and rated voltage values, which skip the unit
        /// lookup of GetValueFromLXDObject.
        /// </summary>
        private const string REVOLUTIONS_PER_MINUTE = " rpm";
        private const string VOLT = " V";

        private const string ADDRESS_MOTOR_CONTROL_MODE = "2C00:0";
        private const string ADDRESS_MOTOR_OSCILLATION_MOTOR_SELECTION = "2B00:0";
        private const string ADDRESS_DEMANDS_OF_DYNAMICS = "2B09:1";
        private const string ADDRESS_TIME_RAMP_PRESET = "6073:0";
        private const string ADDRESS_HEAVY_LOAD_STARTUP = "2B12:1";
        private const string ADDRESS_OSCILLATION_DAMPLING = "2B0A:1";
        /// <summary>
        /// Stored codes of the motor control mode parameter that MotorControlMode recognises. Any
        /// other code leaves that property returning its previous text.
        /// </summary>
        private const byte MOTOR_CONTROL_MODE_PUMPS_FANS_CONVEYORS = 6;
        private const byte MOTOR_CONTROL_MODE_HIGH_SPEED_ACCURACY = 4;

        private const string ADDRESS_START_METHOD = "2838:1";
        private const string ADDRESS_START_METHOD_AT_POWER_UP = "2838:2";
        private const string ADDRESS_STOP_METHOD = "2838:3";

        private const string ADDRESS_MINIMUM_FREQUENCY = "2915:0";
        private const string ADDRESS_MAXIMUM_FREQUENCY = "2916:0";
        private const string ADDRESS_ACCELERATION_TIME = "2917:0";
        private const string ADDRESS_DECELERATION_TIME = "2918:0";
        private const string ADDRESS_MOTEC_ACCELERATION_TIME = "291D:1";
        private const string ADDRESS_MOTEC_DECELERATION_TIME = "291D:2";

        private const string ADDRESS_DIGITAL_INPUT0 = "2631:1";
        private const string ADDRESS_DIGITAL_INPUT1 = "2631:2";
        private const string ADDRESS_DIGITAL_INPUT3 = "2631:4";
        private const string ADDRESS_DIGITAL_INPUT5 = "2631:6";
        private const string ADDRESS_DIGITAL_INPUT6 = "2631:7";
        private const string ADDRESS_DIGITAL_INPUT7 = "2631:8";
        private const string ADDRESS_DIGITAL_INPUT8 = "2631:9";
        private const string ADDRESS_DIGITAL_INPUT12 = "2631:13";
        private const string ADDRESS_DIGITAL_INPUT_TOP_IGBT = "2631:18";
        private const string ADDRESS_DIGITAL_INPUT_BOTTOM_IGBT = "2631:19";
        private const string ADDRESS_KEYPAD_CONTROL = "2824:0";
        private const string ADDRESS_DIGITAL_OUTPUT_FUNCTIONS1 = "2634:2";
        private const string ADDRESS_DIGITAL_OUTPUT_FUNCTIONS2 = "2634:1";

        private const string ADDRESS_FREQUENCY_SET_POINT_SOURCE = "2860:1";
        private const string ADDRESS_TYPE_ANALOG_INPUT = "2636:1";
        private const string ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN = "2636:2";
        private const string ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX = "2636:3";
        private const string ADDRESS_FREQUENCY_SET_POINT_PRESET_1 = "2911:1";
        private const string ADDRESS_FREQUENCY_SET_POINT_PRESET_2 = "2911:2";
        private const string ADDRESS_FREQUENCY_SET_POINT_PRESET_3 = "2911:3";

        #endregion

      
        /// <summary>
        /// Shared cache of parameter values as strings, filled by the read methods and by the
        /// property setters. A missing key reads as null, which most getters turn into the reading
        /// placeholder text.
        /// </summary>
        public static StringParametersConcurrentDictionary stringParameters = new StringParametersConcurrentDictionary();
        /// <summary>
        /// Wraps a ConcurrentDictionary so that the indexer returns null for an unknown address
        /// instead of throwing. It exposes only the operations this class uses, plus enumeration.
        /// </summary>
        public class StringParametersConcurrentDictionary : IEnumerable<KeyValuePair<string, string>>
        {
            private ConcurrentDictionary<String, String> stringParametersDict = new ConcurrentDictionary<string, string>();
            public string this[string addressKey]
            {
                set
                {
                    // Setting always succeeds: the key is added if it is absent, otherwise its
                    // value is replaced.
                    stringParametersDict[addressKey] = value;
                }
                get
                {
                    // Checking first gives null for a missing address instead of a
                    // KeyNotFoundException. A null value stored under a key also reads as null, so
                    // callers cannot tell the two cases apart through the indexer.
                    if (stringParametersDict.ContainsKey(addressKey))
                    {
                        return stringParametersDict[addressKey];
                    }
                    return null;
                }
            }

            public bool ContainsKey(string addressKey)
            {
                return stringParametersDict.ContainsKey(addressKey);
            }

            public bool Add(string addressKey, string parameterValue)
            {
                // Returns false and keeps the existing value when the address is already present,
                // unlike the indexer setter, which overwrites it.
                return stringParametersDict.TryAdd(addressKey, parameterValue);
            }

            public bool Remove(string addressKey)
            {
                string dummyValue = String.Empty;
                // The removed value is discarded; the result only tells whether the address was
                // present.
                return stringParametersDict.TryRemove(addressKey, out dummyValue);
            }
            public void Clear()
            {
                stringParametersDict.Clear();
            }

            public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
            {
                // A ConcurrentDictionary enumerator does not throw when entries change during
                // enumeration, and it may or may not show those changes.
                return stringParametersDict.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Adds or Updates sent paramAddress to the stringDictonary and parameterToWriteList for writing purpose
        /// </summary>
        /// <param name="dict">The dictonary which will be updated</param>
        /// <param name="paramAddress"> The address of the parameter that has to be added/updated in the dictonary</param>
        /// <param name="value">value for the address</param>
        public static void AddUpdateToStaticStringDictionary(StringParametersConcurrentDictionary dict, string paramAddress, string value)
        {
            try
            {
                // The add-or-replace pair has the same effect as a single indexer assignment. The
                // address is queued only once however often it is updated: storing two values for
                // 2540:1 leaves the second value cached and the address listed once.
                if (!dict.ContainsKey(paramAddress))
                {
                    dict.Add(paramAddress, value);
                }
                else
                {
                    dict[paramAddress] = value;
                }

                if (!listOfParameterToWrite.Contains(paramAddress))
                {
                    listOfParameterToWrite.Add(paramAddress);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged. The caller is not told whether the value or the queue
                // entry was stored.
                Console.WriteLine("Exception occurred while adding to dictionary OR List" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Adds the Address to the list for writing the parameter to the drive.
        /// </summary>
        /// <param name="paramAddress"></param>
        public static void UpdateList(String paramAddress)
        {
            // Used by setters that already stored their value through the indexer. It only queues
            // the address and leaves stringParameters untouched, so the value written later is
            // whatever is cached under the address at write time.
            if (!listOfParameterToWrite.Contains(paramAddress))
            {
                listOfParameterToWrite.Add(paramAddress);
            }
        }

        /// <summary>
        /// Nrmalizes the given value for display in the UI
        /// </summary>
        /// <param name="paramAddress">Address of the Parameter</param>
        /// <param name="paramValue">Read out value of that particular parameter</param>
        /// <returns>Normalized string value for the given paramValue</returns>
        private static String GetValueFromLXDObject(String paramAddress, String paramValue)
        {
            CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, paramValue, "GetValueFromLXDObject", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\Model\\CommissioningServicei500.cs", 161);
            // A null or empty input returns null before any lookup. A fresh drive read of null
            // therefore comes back as null, not as a placeholder text.
            if (string.IsNullOrEmpty(paramValue))
            {
                return null;
            }
            // The object description for the address supplies the display factor, the default
            // value, the number format and the unit used below.
            LxdObject actualObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(paramAddress, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
            double val = 0;
            double defaultVal = 0;
            String unit;
            /// Case 1: Returns with the default value for the Drive , if no actualValue is present.
            if (actualObject.actualValue == null)
            {
                if (actualObject.defaultValue != null)
                {
                    string doubleVal = actualObject.defaultValue.attrValue.ToString();

                    if (CultureInfo.CurrentCulture.Name.StartsWith(GERMAN_BASE_LANGUAGE_CODE, StringComparison.CurrentCultureIgnoreCase))
                    {
                        doubleVal = doubleVal.Replace('.', ',');
                    }

                    defaultVal = Convert.ToDouble(doubleVal);
                }

                // Only scaled objects are cut, not rounded, to the description's digits after the
                // comma. Example: a default of 12.3456 with 2 digits gives multiplyFactor 100,
                // Truncate(1234.56) is 1234, and val becomes 12.34. Unlike case 2, the default is
                // not multiplied by the display factor.
                if (!actualObject.GetFactorForDisplay().Equals(1d))
                {
                    int digitsAfterComma = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(actualObject);
                    if (digitsAfterComma > 0)
                    {
                        long multiplyFactor = (long)Math.Pow(10, digitsAfterComma);
                        defaultVal = Math.Truncate(defaultVal * multiplyFactor) / multiplyFactor;
                    }
                }
                val = defaultVal;
            }
            //Case 2: Returns with the actual value of the parameter, if an actualValue is present.
            else
            {
                val = Convert.ToDouble(paramValue) * actualObject.GetFactorForDisplay();
            }

            // The object type decides how the number is formatted. The unit is joined with one
            // space, so an empty unit leaves a trailing space, which GetAllowedValueText trims.
            string paramStr = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(actualObject, val);
            unit = actualObject.GetUnit();
            return paramStr + " " + unit;
        }

        /// <summary>
        /// Takes in the paramAddress , gets the value stored in the dictionary and writes it to the Drive
        /// </summary>
        public static void WriteParametersToDrive()
        {
            // Outside simulation the pending addresses go to the drive in blocks. Any exception is
            // logged, and the method still continues to the clearing step.
            if (!ApplicationUtility.IsSimulationInProgress)
            {
                try
                {
                    writeParamsInBlock(listOfParameterToWrite);

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Writing exception " + ex.StackTrace);
                }
            }
            else
            {               
                // In simulation nothing is sent to the drive. Each queued value is copied straight
                // into its object's actual value, and the same update message as a real write is
                // sent, so listeners behave alike in both modes.
                foreach (string address in listOfParameterToWrite)
                {
                    DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList).actualValue = stringParameters[address];                    
                    MessagingCenter.Send(DriveService.DriveServiceInstance, UPDATE_PARAMETER_VALUE, address);
                }
            }
            // The queue is emptied in both branches, also after a caught exception, so addresses
            // that failed to write are not tried again by the next call.
            listOfParameterToWrite.Clear();
        }

        /// <summary>
        /// Sends the queued values in passes of at most the service's maximum count.
        /// GetGCIParameterList builds the requests, and FillParamAndDataTypeArray copies each
        /// pass's slice of them into the parameter and data type arrays.
        /// </summary>
        private static void writeParamsInBlock(List<string> writeParameters)
        {
            if (writeParameters.Count > 0 && !ApplicationUtility.IsSimulationInProgress)
            {
                DriveCommunicationService driveCommunicationService = DriveCommunicationService.SharedInstance;
                // currentIndex is the start of the current pass's slice. It grows by the batch
                // size after every pass, so with a maximum of 10 the third pass starts at index
                // 20.
                int currentIndex = 0;
                int maximumParamCount = driveCommunicationService.GetMaxReadWriteParamCount();

                int loopCount = driveCommunicationService.GetReadWriteParamCount(writeParameters.Count, maximumParamCount);

                // Addresses that have no object in the description's list are left out of the
                // requests.
                List<GCIParameterBase> gciParameterBaseList = GetGCIParameterList(writeParameters);
                for (int loopIndex = 0; loopIndex < loopCount; loopIndex++)
                {
                    GCIParameterBase[] gciParamterBaseArray = null;
                    GCIParameterDataType[] gciParamterBaseDataTypeArray = null;
                    driveCommunicationService.FillParamAndDataTypeArray(maximumParamCount, loopIndex, currentIndex, gciParameterBaseList, ref gciParamterBaseArray, ref gciParamterBaseDataTypeArray);

                    // A pass whose arrays stay null writes nothing, but currentIndex still
                    // advances past its slice.
                    if (gciParamterBaseArray != null && gciParamterBaseDataTypeArray != null)
                    {
                        // Wait blocks this thread until the block write finishes, so the passes
                        // are sent strictly one after another.
                        driveCommunicationService.ReadWriteBlockParameter<List<String>>(GCIRequestType.WriteBlockParameter, gciParamterBaseArray, gciParamterBaseDataTypeArray).Wait();
                        // After each pass, every sent address has its cached value copied into the
                        // object list as the new actual value. A message is then sent so that
                        // screens can refresh that parameter.
                        for (int paramIndex = 0; paramIndex < gciParamterBaseArray.Length; paramIndex++)
                        {
                            DriveService.DriveServiceInstance.GetIndexObjectSubObject(gciParamterBaseArray[paramIndex].Address, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList).actualValue = stringParameters[gciParamterBaseArray[paramIndex].Address];                            
                            MessagingCenter.Send(DriveService.DriveServiceInstance, UPDATE_PARAMETER_VALUE, gciParamterBaseArray[paramIndex].Address);
                        }
                    }

                    currentIndex += maximumParamCount;

                }

            }
        }

        /// <summary>
        /// Builds the write requests in queue order. Each address is paired with its object's data
        /// type and the value currently cached in stringParameters, and a null cached value is
        /// passed on as null.
        /// </summary>
        private static List<GCIParameterBase> GetGCIParameterList(List<string> parameterList)
        {
            List<GCIParameterBase> gciParameterBaseList = new List<GCIParameterBase>();
            for (int i = 0; i < parameterList.Count; i++)
            {
                LxdObject obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterList[i], DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
                if (obj != null)
                {
                    gciParameterBaseList.Add(new GCIWriteParameter(parameterList[i], obj.dataType.ArrValue, stringParameters[parameterList[i]]));
                }
            }

            return gciParameterBaseList;
        }

        /// <summary>
        /// Reads the Value from the drive and store it in dictionary and invokes the given action which will update it in the UI
        /// </summary>
        /// <param name="parameterList">An string Array of paramAddress to be read from the drive</param>
        /// <param name="notifyCommissioningParameters">An Action to Reload the list view after reading it from the dictionary</param>
        private static void ReadBlockOfParameters(string[] parameterList, Action notifyCommissioningParameters)
        {
            // All lookups in this method share the connected drive's object list. The background
            // task below both reads into this list and takes its values from it.
            IndexObjectList objectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

            for (int i = 0; i < parameterList.Length; i++)
            {
                LxdObject obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterList[i], objectList);
                // If any address in the group has a 64-bit integer type or a string type, the
                // whole group is abandoned: nothing is read and the callback is never invoked, so
                // the waiting page is not notified.
                if (obj.dataType.ArrValue == GCIParameterDataType.INTEGER_64 || obj.dataType.ArrValue == GCIParameterDataType.UNSIGNED_64 || obj.dataType.ArrValue == GCIParameterDataType.OCTET_STRING || obj.dataType.ArrValue == GCIParameterDataType.VISIBLE_STRING)
                {
                    return;
                }
            }

            // The read and the cache update run on a thread-pool task. This method therefore
            // returns at once, and the callback runs on that background thread, not on the UI
            // thread.
            Task.Run(() =>
            {
                // In simulation, or when a GDC file is selected, the drive is not read, and the
                // values come from whatever the object list already holds.
                if (!ApplicationUtility.IsSimulationInProgress && !ApplicationUtility.IsGDCFileOptionSelected)
                {
                    DriveService.DriveServiceInstance.readBlockofParameter(objectList, parameterList).Wait();
                }
                try
                {
                    for (int i = 0; i < parameterList.Length; i++)
                    {
                        LxdObject obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterList[i], objectList);
                        // Each value is taken from the object's actual value, else the unknown
                        // text when there is no default value, else the default value. Every
                        // address goes through AddUpdateToStaticStringDictionary, so a read also
                        // queues all the group's addresses for the next WriteParametersToDrive.
                        if (obj.actualValue != null)
                        {
                            AddUpdateToStaticStringDictionary(stringParameters, parameterList[i], obj?.actualValue.ToString());
                        }
                        else if (obj.defaultValue == null)
                        {
                            AddUpdateToStaticStringDictionary(stringParameters, parameterList[i], LocalisedString.TXT_UNKNOWN);
                        }
                        else
                        {
                            AddUpdateToStaticStringDictionary(stringParameters, parameterList[i], obj?.defaultValue?.attrValue.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Here Is The exception" + ex.StackTrace + ex.Message);
                }
                finally
                {
                    // finally makes the callback run even when filling the cache threw, so the
                    // page reloads with whatever was cached up to that point.
                    notifyCommissioningParameters();
                }
            });
        }

        /// <summary>
        /// Acts as Read block of ParameterList for the Mains Voltage parameter
        /// </summary>
        /// <param name="notifyMainsVoltage">Action to Notify the UI for Reloading the ListView</param>
        public static void ReadMainsVoltage(Action notifyMainsVoltage)
        {
            // Reads the single mains voltage selector that ValueforMainsVoltage decodes. The
            // callback fires from the background task started in ReadBlockOfParameters.
            string[] mainsVoltageParameterList = { ADDRESS_MAINS_VOLTAGE };
            ReadBlockOfParameters(mainsVoltageParameterList, notifyMainsVoltage);
        }

        /// <summary>
        /// Acts as Read block of ParameterList for the MotorParameter list.
        /// </summary>
        /// <param name="notifyMotorParameter">Action to Notify the Ui for Reloading the ListView</param>
        public static void ReadMotorParameter(Action notifyMotorParameter)
        {
            // Loads the six addresses that MotorParameterListi500Collection displays. Once the
            // callback fires, the list shows values instead of the reading placeholder.
            string[] motorParameterList = { ADDRESS_MOTOR_RATED_CURRENT, ADDRESS_MOTOR_PARAMETER_RATED_SPPED, ADDRESS_MOTOR_PARAMETER_RATED_FREQUENCY, ADDRESS_MOTOR_PARAMETER_RATED_POWER, ADDRESS_MOTOR_PARAMETER_RATED_VOLTAGE, ADDRESS_MOTOR_PARAMETER_COSINE_PHI };
            ReadBlockOfParameters(motorParameterList, notifyMotorParameter);
        }

        /// <summary>
        /// Acts as Read block of ParameterList for the MotorControlMode List
        /// </summary>
        /// <param name="notifyMotorControlMode">Action to Notify the UI for Reloading the ListView</param>
        public static void ReadMotorControlMode(Action notifyMotorControlMode)
        {
            // Loads the mode, motor selection, dynamics, ramp and heavy load values that
            // MotorControlMode, DemandsOfDynamics and HeavyLoadStartUp decode. Those getters treat
            // missing entries as 0.
            string[] motorControlModeParameters = { ADDRESS_MOTOR_CONTROL_MODE, ADDRESS_MOTOR_OSCILLATION_MOTOR_SELECTION, ADDRESS_DEMANDS_OF_DYNAMICS, ADDRESS_TIME_RAMP_PRESET, ADDRESS_HEAVY_LOAD_STARTUP };
            ReadBlockOfParameters(motorControlModeParameters, notifyMotorControlMode);
        }

        /// <summary>
        /// Acts as Read block of ParameterList for the Start Stop parameters
        /// </summary>
        /// <param name="notifyStartStop">Action to Notify the UI for Reloading the ListView</param>
        public static void ReadStartStop(Action notifyStartStop)
        {
            // Loads the three codes that StartMethod, StartMethod_At_PowerUp and StopMethod
            // decode.
            string[] startStopParameters = { ADDRESS_START_METHOD, ADDRESS_START_METHOD_AT_POWER_UP, ADDRESS_STOP_METHOD };
            ReadBlockOfParameters(startStopParameters, notifyStartStop);
        }

        /// <summary>
        /// Acts as Read block of ParameterList for the Limits & Times parameters
        /// </summary>
        /// <param name="notifyLimitsTimes">Action to Notify the UI for Reloading the ListView</param>
        public static void ReadLimitsTimes(Action notifyLimitsTimes)
        {
            // Besides the four limits and times, the stop method is loaded here too, which
            // refreshes the value StopMethod shows.
            string[] limitsTimesParameters = { ADDRESS_MINIMUM_FREQUENCY, ADDRESS_MAXIMUM_FREQUENCY, ADDRESS_ACCELERATION_TIME, ADDRESS_DECELERATION_TIME, ADDRESS_STOP_METHOD };
            ReadBlockOfParameters(limitsTimesParameters, notifyLimitsTimes);
        }
        /// <summary>
        /// Acts as Read block of ParameterList for the Motec Limits & Times parameters
        /// </summary>
        /// <param name="notifyMotecLimitsTimes">Action to Notify the UI for Reloading the ListView</param>
        public static void ReadMotecLimitsTimes(Action notifyMotecLimitsTimes)
        {
            // Same group as ReadLimitsTimes, with the 291D:1 and 291D:2 times in place of 2917:0
            // and 2918:0.
            string[] limitsTimesParameters = { ADDRESS_MINIMUM_FREQUENCY, ADDRESS_MAXIMUM_FREQUENCY, ADDRESS_MOTEC_ACCELERATION_TIME, ADDRESS_MOTEC_DECELERATION_TIME, ADDRESS_STOP_METHOD };
            ReadBlockOfParameters(limitsTimesParameters, notifyMotecLimitsTimes);
        }

        /// <summary>
        /// Acts as Read block of ParameterList for the Control Source parameters
        /// </summary>
        /// <param name="notifyControlSource">Action to Notify the UI for Reloading the ListView</param>
        public static void ReadControlSource(Action notifyControlSource)
        {
            // Loads the eleven addresses in the same order that IdentifySetControlSource and the
            // control source tables use.
            string[] controlSourceParameters = { ADDRESS_DIGITAL_INPUT0, ADDRESS_DIGITAL_INPUT1, ADDRESS_DIGITAL_INPUT3, ADDRESS_DIGITAL_INPUT5, ADDRESS_DIGITAL_INPUT6, ADDRESS_DIGITAL_INPUT7, ADDRESS_DIGITAL_INPUT8, ADDRESS_DIGITAL_INPUT12, ADDRESS_DIGITAL_INPUT_TOP_IGBT, ADDRESS_DIGITAL_INPUT_BOTTOM_IGBT, ADDRESS_KEYPAD_CONTROL };
            ReadBlockOfParameters(controlSourceParameters, notifyControlSource);
        }

        /// <summary>
        /// Acts as Read block of ParameterList for the Set point Source List
        /// </summary>
        /// <param name="notifySetpointSource">Action to Notify the UI for Reloading the ListView</param>
        public static void ReadSetpointSource(Action notifySetpointSource)
        {
            // Besides the source, range, limits and presets, it also loads 2631:18 and 2631:19,
            // which ValueForAdditionalSetPointSource checks for 14 and 15.
            string[] setpointSourceParameters = { ADDRESS_FREQUENCY_SET_POINT_SOURCE, ADDRESS_TYPE_ANALOG_INPUT, ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN, ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX, ADDRESS_FREQUENCY_SET_POINT_PRESET_1, ADDRESS_FREQUENCY_SET_POINT_PRESET_2, ADDRESS_FREQUENCY_SET_POINT_PRESET_3, ADDRESS_DIGITAL_INPUT_TOP_IGBT, ADDRESS_DIGITAL_INPUT_BOTTOM_IGBT };
            ReadBlockOfParameters(setpointSourceParameters, notifySetpointSource);
        }

        /// <summary>
        /// Acts as Read block of ParameterList for the Analog Setpoint Source parameters
        /// </summary>
        /// <param name="notifyAnalogSetpointSource">Action to Notify the UI for Reloading the ListView</param>
        public static void ReadAnalogSetpointSouce(Action notifyAnalogSetpointSource)
        {
            // Loads only the range and the two limits shown by
            // AnalogInput1ParameterListi500Collection.
            string[] analogSetpoint = { ADDRESS_TYPE_ANALOG_INPUT, ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN, ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX };
            ReadBlockOfParameters(analogSetpoint, notifyAnalogSetpointSource);
        }

        /// <summary>
        /// Acts as Read block of ParameterList for the Additional Frequency setpoint
        /// </summary>
        /// <param name="notifyAdditionalFreqSetpointSouce">Action to Notify the UI for Reloading the ListView</param>
        public static void ReadAdditionalFreqSetpointSouce(Action notifyAdditionalFreqSetpointSouce)
        {
            // Loads the three presets shown by AdditionalSetpointParameterListi500Collection.
            string[] additionalFreq = { ADDRESS_FREQUENCY_SET_POINT_PRESET_1, ADDRESS_FREQUENCY_SET_POINT_PRESET_2, ADDRESS_FREQUENCY_SET_POINT_PRESET_3 };
            ReadBlockOfParameters(additionalFreq, notifyAdditionalFreqSetpointSouce);
        }

        #region MAIN VOLTAGE

        public static String ValueforMainsVoltage
        {
            set
            {
                // Texts other than the four choices leave the cache and the queue unchanged.
                // Example: "480 Veff" stores "2" under 2540:1 and queues the address.
                if (value == SELECTED_MAINS_VOLTAGE1)
                {
                    AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_MAINS_VOLTAGE, "1");
                }
                else if (value == SELECTED_MAINS_VOLTAGE2)
                {
                    AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_MAINS_VOLTAGE, "2");
                }
                else if (value == SELECTED_MAINS_VOLTAGE3)
                {
                    AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_MAINS_VOLTAGE, "5");
                }
                else if (value == SELECTED_MAINS_VOLTAGE4)
                {
                    AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_MAINS_VOLTAGE, "6");
                }

            }
            get
            {
                String mainsVoltageSelected = String.Empty;
                try
                {
                    // Convert.ToByte turns a missing (null) entry into 0, which matches no choice
                    // and yields an empty string. A non-numeric entry throws and is caught below,
                    // which also yields an empty string.
                    byte selectedMainsVoltageValue = Convert.ToByte(stringParameters[ADDRESS_MAINS_VOLTAGE]);
                    if (selectedMainsVoltageValue == 1)
                    {
                        mainsVoltageSelected = SELECTED_MAINS_VOLTAGE1;
                    }
                    else if (selectedMainsVoltageValue == 2)
                    {
                        mainsVoltageSelected = SELECTED_MAINS_VOLTAGE2;
                    }
                    else if (selectedMainsVoltageValue == 5)
                    {
                        mainsVoltageSelected = SELECTED_MAINS_VOLTAGE3;
                    }
                    else if (selectedMainsVoltageValue == 6)
                    {
                        mainsVoltageSelected = SELECTED_MAINS_VOLTAGE4;
                    }

                    return mainsVoltageSelected;
                }
                catch (Exception e)
                {
                    Console.WriteLine("In Value For MainsVoltage exception" + e?.ToString());
                }
                return mainsVoltageSelected;
            }

        }

        /// <summary>
        /// Returns a string array of different mains voltage values based on the device type 400/480 OR 480/600
        /// </summary>
        /// <returns>String Array of available Mains voltaes for the connected device</returns>
        public static String[] ListOfMainsVoltagei500()
        {
            String Selectedvariant = String.Empty;

            if (!stringParameters.ContainsKey(ADDRESS_DRIVE_VARIANT))
            {
                // The variant is read from the drive only the first time and then cached with Add,
                // which does not queue it for writing. A null read is cached too, so later calls
                // keep returning null without reading again.
                Selectedvariant = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_DRIVE_VARIANT);
                stringParameters.Add(ADDRESS_DRIVE_VARIANT, Selectedvariant);
            }
            else
            {
                Selectedvariant = stringParameters[ADDRESS_DRIVE_VARIANT];
            }
            // The letter at position 8 selects the pair: E or F gives the 400 and 480 choices, G
            // gives the 480/600 and 600 choices, and any other letter or a null variant returns
            // null. Example: a variant whose ninth character is 'G' yields { "480 Veff-600 Vdev",
            // "600 Veff" }.
            if (Selectedvariant != null && (Selectedvariant[VARIANT_CHAR_VALIDATION] == VARIANT_ASCII_E || Selectedvariant[VARIANT_CHAR_VALIDATION] == VARIANT_ASCII_F))
            {
                return new String[] { SELECTED_MAINS_VOLTAGE1, SELECTED_MAINS_VOLTAGE2 };
            }
            else if (Selectedvariant != null && (Selectedvariant[VARIANT_CHAR_VALIDATION] == VARIANT_ASCII_G))
            {
                return new String[] { SELECTED_MAINS_VOLTAGE3, SELECTED_MAINS_VOLTAGE4 };
            }
            return null;
        }

        #endregion


        /// <summary>
        /// Returns the list of available start methods
        /// </summary>
        /// <returns>const String list of start methods</returns>
        public static String[] ListOfStartMethods()
        {
            // Entries alternate between an option text and its info text, so the option texts sit
            // at even indices. The two lists below use the same layout.
            return new String[] { LocalisedString.TXT_NORMAL, LocalisedString.TXT_NORMAL_OPTION_INFO, LocalisedString.TXT_FLYING_RESTART, LocalisedString.TXT_FLYING_RESTART_OPTION_INFO };
        }

        /// <summary>
        /// Returns the list of available start power up methods
        /// </summary>
        /// <returns>const String list of power up methods</returns>
        public static String[] ListOfStarPowerupMethods()
        {
            // The off option comes first here, while the StartMethod_At_PowerUp property stores 0
            // for off and 1 for on.
            return new String[] { LocalisedString.TXT_OFF, LocalisedString.TXT_OFF_OPTION_INFO, LocalisedString.TXT_ON, LocalisedString.TXT_ON_OPTION_INFO };
        }

        /// <summary>
        /// Returns the list of available stop methods
        /// </summary>
        /// <returns>const String list of stop methods</returns>
        public static String[] ListOfStopMethods()
        {
            // The ramp stop comes first here, while the StopMethod property stores it as 1 and
            // coast stop as 0.
            return new String[] { LocalisedString.TXT_RAMP_STOP, LocalisedString.TXT_RAMP_STOP_OPTION_INFO, LocalisedString.TXT_COAST_STOP, LocalisedString.TXT_COAST_STOP_OPTION_INFO };
        }

        /// <summary>
        /// Returns true for exactly the letters that make ListOfMainsVoltagei500 return a list.
        /// Checking this first therefore guarantees a non-null array from that method as long as
        /// both see the same cached variant.
        /// </summary>
        public static bool IsMainsVoltageSelectionPossible()
        {
            String Selectedvariant = String.Empty;
            // With no variant object in the description, it returns false without touching the
            // cache or the drive.
            if (DriveService.DriveServiceInstance.GetIndexObjectSubObject(ADDRESS_DRIVE_VARIANT, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList) == null)
            {
                return false;
            }
            if (!stringParameters.ContainsKey(ADDRESS_DRIVE_VARIANT))
            {
                // Shares the cached variant with ListOfMainsVoltagei500; whichever of the two runs
                // first performs the drive read.
                Selectedvariant = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_DRIVE_VARIANT);
                stringParameters.Add(ADDRESS_DRIVE_VARIANT, Selectedvariant);
            }
            else
            {
                Selectedvariant = stringParameters[ADDRESS_DRIVE_VARIANT];
            }

            if (Selectedvariant == null)
            {
                return false;
            }
            if (Selectedvariant[VARIANT_CHAR_VALIDATION] != VARIANT_ASCII_E && Selectedvariant[VARIANT_CHAR_VALIDATION] != VARIANT_ASCII_F && Selectedvariant[VARIANT_CHAR_VALIDATION] != VARIANT_ASCII_G)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the mainsVoltageSelected in the UI to the Drive
        /// </summary>
        public async static void WriteMainsVoltageToDrive()
        {
            // As an async void method it returns to its caller at the first await, so callers
            // cannot wait for the write or see its outcome. The value written is the one cached
            // under 2540:1, and this direct write does not remove the address from the pending
            // queue.
            try
            {
                if (!(await DriveService.DriveServiceInstance.WriteParameterValue(ADDRESS_MAINS_VOLTAGE, stringParameters[ADDRESS_MAINS_VOLTAGE])))
                {
                    throw new Exception(EXCEPTION_WRITING_TO_DRIVE);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception : " + e.Message);
            }
        }

        /// <summary>
        /// Returns the label Name for the index of the given parameter
        /// </summary>
        /// <param name="address">Address of the parameter</param>
        /// <param name="index">Specifies it is a LabelName or a LabelSubName which has to be displayed</param>
        /// <returns></returns>
        private static string GetLabelName(String address, int index)
        {
            // Splits the object's name at colons. Two parts give name and sub-name, three parts
            // keep the last two joined as the sub-name, and any other count leaves the whole name
            // with an empty sub-name. Example: "A:B:C" gives name "A" and sub-name "B:C".
            string name = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList).GetName(false);
            string subName = string.Empty;
            if (name != null)
            {
                String[] tokens = name.Split(':');
                if (tokens.Length == 2)
                {
                    name = tokens[0];
                    subName = tokens[1];
                }
                else if (tokens.Length == 3)
                {
                    name = tokens[0];
                    subName = tokens[1] + ":" + tokens[2];
                }
            }
            // index 0 selects the name, 1 the sub-name, and any other value an empty string. The
            // name is null when the object has none.
            if (index == 0)
            {
                return name;
            }
            else if (index == 1)
            {
                return subName;
            }
            else
            {
                return string.Empty;
            }
        }

        #region MOTOR PARAMETER

        /// <summary>
        ///Returns the parameterList for the Motor Parameter Settings group
        /// </summary>
        /// <returns>An Observable collection of parameter details of Motor Parameter group</returns>
        public static ObservableCollection<ParameterGroupListItem> MotorParameterListi500Collection()
        {

            ObservableCollection<ParameterGroupListItem> MotorParameteri500Collection = new ObservableCollection<ParameterGroupListItem>();
            try
            {
                // Each item's value comes from the matching property getter, so entries not yet
                // loaded by ReadMotorParameter show the reading text. If any getter or label
                // lookup throws, the items added so far are returned and the rest are missing.
                MotorParameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_MOTOR_RATED_CURRENT, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_MOTOR_RATED_CURRENT), LabelParameterName = GetLabelName(ADDRESS_MOTOR_RATED_CURRENT, 0), LabelParameterSubName = GetLabelName(ADDRESS_MOTOR_RATED_CURRENT, 1), LabelParameterValue = ValueforMotorRatedCurrent, ParameterType = ParameterTypes.LinearValue });
                MotorParameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_MOTOR_PARAMETER_RATED_SPPED, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_MOTOR_PARAMETER_RATED_SPPED), LabelParameterName = GetLabelName(ADDRESS_MOTOR_PARAMETER_RATED_SPPED, 0), LabelParameterSubName = GetLabelName(ADDRESS_MOTOR_PARAMETER_RATED_SPPED, 1), LabelParameterValue = ValueforMotorParameterRatedSpeed, ParameterType = ParameterTypes.LinearValue });
                MotorParameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_MOTOR_PARAMETER_RATED_FREQUENCY, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_MOTOR_PARAMETER_RATED_FREQUENCY), LabelParameterName = GetLabelName(ADDRESS_MOTOR_PARAMETER_RATED_FREQUENCY, 0), LabelParameterSubName = GetLabelName(ADDRESS_MOTOR_PARAMETER_RATED_FREQUENCY, 1), LabelParameterValue = ValueforMotorParameterRatedFrequency, ParameterType = ParameterTypes.LinearValue });
                MotorParameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_MOTOR_PARAMETER_RATED_POWER, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_MOTOR_PARAMETER_RATED_POWER), LabelParameterName = GetLabelName(ADDRESS_MOTOR_PARAMETER_RATED_POWER, 0), LabelParameterSubName = GetLabelName(ADDRESS_MOTOR_PARAMETER_RATED_POWER, 1), LabelParameterValue = ValueforMotorParameterRatedPower, ParameterType = ParameterTypes.LinearValue });
                MotorParameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_MOTOR_PARAMETER_RATED_VOLTAGE, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_MOTOR_PARAMETER_RATED_VOLTAGE), LabelParameterName = GetLabelName(ADDRESS_MOTOR_PARAMETER_RATED_VOLTAGE, 0), LabelParameterSubName = GetLabelName(ADDRESS_MOTOR_PARAMETER_RATED_VOLTAGE, 1), LabelParameterValue = ValueforMotorParameterRatedVoltage, ParameterType = ParameterTypes.LinearValue });
                MotorParameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_MOTOR_PARAMETER_COSINE_PHI, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_MOTOR_PARAMETER_COSINE_PHI), LabelParameterName = GetLabelName(ADDRESS_MOTOR_PARAMETER_COSINE_PHI, 0), LabelParameterSubName = GetLabelName(ADDRESS_MOTOR_PARAMETER_COSINE_PHI, 1), LabelParameterValue = ValueforMotorParameterCosinePhi, ParameterType = ParameterTypes.LinearValue });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Here only" + ex.StackTrace);
            }

            return MotorParameteri500Collection;
        }

        public static String ValueforMotorRatedCurrent
        {
            get
            {
                String motorRatedCurrent = stringParameters[ADDRESS_MOTOR_RATED_CURRENT];
                // A missing entry shows the reading text. Otherwise the raw value is scaled and
                // given its unit through GetValueFromLXDObject.
                return motorRatedCurrent == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_MOTOR_RATED_CURRENT, motorRatedCurrent);
            }
            set
            {
                // Stores the value only; the address is not queued, so a write needs a separate
                // UpdateList or AddUpdateToStaticStringDictionary call. The other motor value
                // setters behave the same way.
                stringParameters[ADDRESS_MOTOR_RATED_CURRENT] = value;
            }
        }

        public static String ValueforMotorParameterRatedSpeed
        {
            get
            {
                String motorParameterRatedSpeed = stringParameters[ADDRESS_MOTOR_PARAMETER_RATED_SPPED];
                motorParameterRatedSpeed = motorParameterRatedSpeed == null ? LocalisedString.TXT_READING : motorParameterRatedSpeed;
                // A missing entry is replaced by the reading text, and that text is written back
                // into the cache, so the key exists afterwards.
                stringParameters[ADDRESS_MOTOR_PARAMETER_RATED_SPPED] = motorParameterRatedSpeed;
                // Unlike the scaled motor values, this one is shown raw with " rpm" appended:
                // "1450" becomes "1450 rpm". The unknown and reading texts get no suffix.
                if (motorParameterRatedSpeed != null && !motorParameterRatedSpeed.Equals(LocalisedString.TXT_UNKNOWN) && !motorParameterRatedSpeed.Equals(LocalisedString.TXT_READING))
                {
                    motorParameterRatedSpeed += REVOLUTIONS_PER_MINUTE;
                }

                return motorParameterRatedSpeed;

            }
            set
            {
                stringParameters[ADDRESS_MOTOR_PARAMETER_RATED_SPPED] = value;
            }

        }

        public static String ValueforMotorParameterRatedFrequency
        {
            get
            {
                String motorParameterRatedFrequency = stringParameters[ADDRESS_MOTOR_PARAMETER_RATED_FREQUENCY];
                // Scaled and given its unit like the rated current. A missing entry shows the
                // reading text and is not written back.
                return motorParameterRatedFrequency == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_MOTOR_PARAMETER_RATED_FREQUENCY, motorParameterRatedFrequency);
            }
            set
            {
                stringParameters[ADDRESS_MOTOR_PARAMETER_RATED_FREQUENCY] = value;
            }
        }

        public static string ValueforMotorParameterRatedPower
        {
            get
            {
                String motorParameterRatedPower = stringParameters[ADDRESS_MOTOR_PARAMETER_RATED_POWER];
                return motorParameterRatedPower == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_MOTOR_PARAMETER_RATED_POWER, motorParameterRatedPower);
            }
            set
            {
                stringParameters[ADDRESS_MOTOR_PARAMETER_RATED_POWER] = value;
            }
        }

        public static string ValueforMotorParameterRatedVoltage
        {
            get
            {
                String motorParameterRatedVoltage = stringParameters[ADDRESS_MOTOR_PARAMETER_RATED_VOLTAGE];
                // Shown raw with " V" appended, so "400" becomes "400 V". Unlike the rated speed,
                // a missing entry is not written back to the cache.
                motorParameterRatedVoltage = motorParameterRatedVoltage == null ? LocalisedString.TXT_READING : motorParameterRatedVoltage;
                if (motorParameterRatedVoltage != null && !motorParameterRatedVoltage.Equals(LocalisedString.TXT_UNKNOWN) && !motorParameterRatedVoltage.Equals(LocalisedString.TXT_READING))
                {
                    motorParameterRatedVoltage += VOLT;
                }
                return motorParameterRatedVoltage;

            }
            set
            {
                stringParameters[ADDRESS_MOTOR_PARAMETER_RATED_VOLTAGE] = value;
            }
        }

        public static string ValueforMotorParameterCosinePhi
        {
            get
            {
                String motorParameterCosinePhi = stringParameters[ADDRESS_MOTOR_PARAMETER_COSINE_PHI];
                // Scaled through the display factor like the rated current, which lets a
                // fractional factor turn a stored integer into a decimal display value.
                return motorParameterCosinePhi == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_MOTOR_PARAMETER_COSINE_PHI, motorParameterCosinePhi);
            }
            set
            {
                stringParameters[ADDRESS_MOTOR_PARAMETER_COSINE_PHI] = value;
            }
        }

        #endregion

        #region MOTOR CONTROL MODE

        public static String MotorControlMode
        {
            get
            {
                byte  motorControlModeValueStored;
                // A missing code reads as 0 through Convert.ToByte(null). Code 6 counts as pumps,
                // fans and conveyors only when the motor selection is also 0, and code 4 is high
                // speed accuracy.
                motorControlModeValueStored = Convert.ToByte(stringParameters[ADDRESS_MOTOR_CONTROL_MODE]);
                if ((MOTOR_CONTROL_MODE_PUMPS_FANS_CONVEYORS == motorControlModeValueStored))
                {
                    String lastAccessMotorSelection = String.Empty;
                    lastAccessMotorSelection = stringParameters[ADDRESS_MOTOR_OSCILLATION_MOTOR_SELECTION];

                    byte  motorOscillationMotorValue = Convert.ToByte(lastAccessMotorSelection);
                    if (0 == motorOscillationMotorValue)
                    {
                        // Remembering the text here is what enables the DemandsOfDynamics setter,
                        // which only acts while this field holds the pumps text.
                        currentMotorControlMode = LocalisedString.TXT_PUMPS_FANS_CONVEYORS;
                        return currentMotorControlMode;
                    }

                }
                else if ((MOTOR_CONTROL_MODE_HIGH_SPEED_ACCURACY == motorControlModeValueStored))
                {
                    currentMotorControlMode = LocalisedString.TXT_HIGH_SPEED_ACCURACY;
                    return currentMotorControlMode;
                }

                // Every other combination, including code 6 with a non-zero motor selection,
                // returns the text remembered from an earlier call, or an empty string after
                // CloseCommissioning.
                return currentMotorControlMode;
            }
            set
            {
                if (value == LocalisedString.TXT_PUMPS_FANS_CONVEYORS)
                {
                    // Stores mode 6 and motor selection 0 through the indexer, then queues both
                    // addresses explicitly because the indexer alone does not queue.
                    // currentMotorControlMode is not changed here; the next getter call updates
                    // it.
                    stringParameters[ADDRESS_MOTOR_CONTROL_MODE] = MOTOR_CONTROL_MODE_PUMPS_FANS_CONVEYORS + String.Empty;
                    stringParameters[ADDRESS_MOTOR_OSCILLATION_MOTOR_SELECTION] = "0";
                    UpdateList(ADDRESS_MOTOR_CONTROL_MODE);
                    UpdateList(ADDRESS_MOTOR_OSCILLATION_MOTOR_SELECTION);
                }
                else if (value == LocalisedString.TXT_HIGH_SPEED_ACCURACY)
                {
                    // High speed accuracy stores mode 4 and also queues 0 for the two 2910
                    // subindices, which are not among the addresses ReadMotorControlMode loads.
                    AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_MOTOR_CONTROL_MODE, MOTOR_CONTROL_MODE_HIGH_SPEED_ACCURACY + String.Empty);
                    AddUpdateToStaticStringDictionary(stringParameters, "2910:1", "0");
                    AddUpdateToStaticStringDictionary(stringParameters, "2910:2", "0");
                }

            }
        }

        public static void OscillationDamplingWriteToDrive()
        {
            // Evaluates the MotorControlMode getter, which also refreshes currentMotorControlMode.
            // Only in the pumps mode is 0 queued for 2B0A:1; in other modes nothing is queued.
            if (MotorControlMode.Equals(LocalisedString.TXT_PUMPS_FANS_CONVEYORS, StringComparison.CurrentCultureIgnoreCase))
            {
                AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_OSCILLATION_DAMPLING, "0");
            }
        }

        public static String DemandsOfDynamics
        {
            get
            {
                try
                {
                    String LastAccessDoD = String.Empty;

                    // Reads the raw cached dynamics and ramp values; missing entries become 0
                    // through Convert.ToDecimal(null).
                    LastAccessDoD = stringParameters[ADDRESS_DEMANDS_OF_DYNAMICS];

                    String LastAccessDynamicRate = String.Empty;
                    LastAccessDynamicRate = stringParameters[ADDRESS_TIME_RAMP_PRESET];


                    DriveService.DriveServiceInstance.GetIndexObjectSubObject(ADDRESS_DEMANDS_OF_DYNAMICS, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList).GetFactorForDisplay();
                    DriveService.DriveServiceInstance.GetIndexObjectSubObject(ADDRESS_TIME_RAMP_PRESET, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList).GetFactorForDisplay();
                    decimal calculatedDoD = Convert.ToDecimal(LastAccessDoD);
                    decimal calculatedDynamicRate = Convert.ToDecimal(LastAccessDynamicRate);

                    // Raw pairs map to levels: 0 and 1500 give Low, 3000 and 1500 give Medium, and
                    // 7000 and 2000 give High. Any other pair, including two missing entries (0
                    // and 0), is reported as Medium, and the result is kept in demandOnDynamics.
                    if ((0 == calculatedDoD) && (1500 == calculatedDynamicRate))
                    {
                        demandOnDynamics = LocalisedString.TXT_LOW;
                    }
                    else if ((3000 == calculatedDoD) && (1500 == calculatedDynamicRate))
                    {
                        demandOnDynamics = LocalisedString.TXT_MEDIUM;
                    }
                    else if ((7000 == calculatedDoD) && (2000 == calculatedDynamicRate))
                    {
                        demandOnDynamics = LocalisedString.TXT_HIGH;
                    }
                    else
                    {
                        demandOnDynamics = LocalisedString.TXT_MEDIUM;
                    }

                }
                catch (Exception ex)
                {
                    // On a conversion failure, such as a placeholder text in the cache, the
                    // previous level text is returned unchanged.
                    Console.WriteLine(ex.StackTrace);
                }
                return demandOnDynamics;

            }
            set
            {
                try
                {
                    // The setter does nothing unless the last MotorControlMode getter call
                    // resolved to the pumps mode, so that getter must run before this setter.
                    if (currentMotorControlMode == LocalisedString.TXT_PUMPS_FANS_CONVEYORS)
                    {
                        short DoDValue = 0;
                        ushort slipCompensationTimeRatePresetValue = 0;

                        // Levels are given in display units: Low is 0 and 150, Medium is 30 and
                        // 150, and High is 70 and 200. A text matching none of them leaves both at
                        // 0.
                        if (value == LocalisedString.TXT_LOW)
                        {
                            DoDValue = 0;
                            slipCompensationTimeRatePresetValue = 150;
                        }
                        else if (value == LocalisedString.TXT_MEDIUM)
                        {
                            DoDValue = 30;
                            slipCompensationTimeRatePresetValue = 150;
                        }
                        else if (value == LocalisedString.TXT_HIGH)
                        {
                            DoDValue = 70;
                            slipCompensationTimeRatePresetValue = 200;
                        }

                        LxdObject dodObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(ADDRESS_DEMANDS_OF_DYNAMICS, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
                        // Dividing by each object's display factor turns display units into raw
                        // values; with a factor of 0.01, Medium's 30 becomes 3000, the raw value
                        // the getter recognises. Convert rounds to the nearest integer and throws
                        // OverflowException when the result does not fit, which is logged below.
                        DoDValue = Convert.ToInt16(DoDValue / dodObject.GetFactorForDisplay());
                        LxdObject timeRatePresetObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(ADDRESS_TIME_RAMP_PRESET, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
                        slipCompensationTimeRatePresetValue = Convert.ToUInt16(slipCompensationTimeRatePresetValue / timeRatePresetObject.GetFactorForDisplay());

                        // Both values are stored through the indexer, so both addresses are queued
                        // explicitly afterwards.
                        stringParameters[ADDRESS_DEMANDS_OF_DYNAMICS] = DoDValue.ToString();
                        stringParameters[ADDRESS_TIME_RAMP_PRESET] = slipCompensationTimeRatePresetValue.ToString();

                        UpdateList(ADDRESS_DEMANDS_OF_DYNAMICS);
                        UpdateList(ADDRESS_TIME_RAMP_PRESET);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Set Of DoD" + ex.StackTrace);
                }
            }
        }

        public static void MotorControlModeWritetoDrive()
        {
            // Runs only when the last getter result was Medium, which includes the fallback for
            // unrecognised pairs. It queues the Medium raw values so that the drive receives the
            // pair the page displayed; Low and High are left to whatever the setter queued.
            if (demandOnDynamics == LocalisedString.TXT_MEDIUM)
            {
                LxdObject dodObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(ADDRESS_DEMANDS_OF_DYNAMICS, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
                LxdObject timeRatePresetObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(ADDRESS_TIME_RAMP_PRESET, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
                // Same scaling as the setter: 30 and 150 in display units are divided by the
                // objects' display factors before they are stored as text.
                String DoDValue = Convert.ToInt16(30d / dodObject.GetFactorForDisplay()).ToString();
                String slipCompensationTimeRatePresetValueArrValue = Convert.ToUInt16(150d / timeRatePresetObject.GetFactorForDisplay()).ToString();

                AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_DEMANDS_OF_DYNAMICS, DoDValue);
                AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_TIME_RAMP_PRESET, slipCompensationTimeRatePresetValueArrValue);
            }

        }

        // Heavy Load Startup
        public static bool HeavyLoadStartUp
        {
            get
            {
                try
                {
                    String valueHeaveyLoadStartup = stringParameters[ADDRESS_HEAVY_LOAD_STARTUP];
                    decimal heavyLoadStartUp = 0;
                    if (valueHeaveyLoadStartup != null)
                    {
                        // Placeholder texts, empty entries and missing entries all count as 0. Any
                        // other text must parse as a decimal in the current culture.
                        if (valueHeaveyLoadStartup.Equals(LocalisedString.TXT_UNKNOWN) || valueHeaveyLoadStartup.Equals(LocalisedString.TXT_READING) || valueHeaveyLoadStartup.Equals(String.Empty))
                        {
                            heavyLoadStartUp = 0;
                        }
                        else
                        {
                            heavyLoadStartUp = Convert.ToDecimal(valueHeaveyLoadStartup);
                        }
                    }
                    // The normalised number is written back and the address queued on every read,
                    // so merely displaying the value puts it into the next write. It also replaces
                    // a placeholder with "0", so the setter's Decimal.Parse can succeed.
                    AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_HEAVY_LOAD_STARTUP, heavyLoadStartUp + String.Empty);

                    // Any non-zero value means enabled, so "25" returns true.
                    if (heavyLoadStartUp == 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Our Exception " + ex?.ToString());
                }


                return false;
            }
            set
            {
                // Does nothing if the key is absent, so the getter or a read must have stored a
                // value first. Only a change of state writes: enabling from 0 stores "25",
                // disabling from any non-zero value stores "0", and an already enabled value such
                // as "40" is kept when set to true.
                if (stringParameters.ContainsKey(ADDRESS_HEAVY_LOAD_STARTUP))
                {
                    // The cast truncates, so "0.4" counts as 0, and enabling it stores "25".
                    int heavyLoadTimeValue = (int)Decimal.Parse(stringParameters[ADDRESS_HEAVY_LOAD_STARTUP]);
                    if (heavyLoadTimeValue.Equals(0) && value)
                    {
                        stringParameters[ADDRESS_HEAVY_LOAD_STARTUP] = "25";
                        UpdateList(ADDRESS_HEAVY_LOAD_STARTUP);
                    }
                    else if (heavyLoadTimeValue != 0 && !value)
                    {
                        stringParameters[ADDRESS_HEAVY_LOAD_STARTUP] = "0";
                        UpdateList(ADDRESS_HEAVY_LOAD_STARTUP);
                    }
                }
            }
        }

        #endregion


        #region START STOP parameter

        public static String StartMethod
        {
            get
            {
                String startMethodValue = null;
                if (stringParameters.ContainsKey(ADDRESS_START_METHOD))
                {
                    startMethodValue = stringParameters[ADDRESS_START_METHOD];
                }
                // Code 0 maps to normal start and code 2 to flying restart. A missing entry or any
                // other code returns null.
                if (startMethodValue != null)
                {
                    byte startMethod = Convert.ToByte(startMethodValue);
                    if (0 == startMethod)
                    {
                        return LocalisedString.TXT_NORMAL;
                    }
                    else if (2 == startMethod)
                    {
                        return LocalisedString.TXT_FLYING_RESTART;
                    }

                }
                return null;
            }

            set
            {
                if (value == LocalisedString.TXT_NORMAL)
                {
                    // Writes straight to the drive instead of queueing, blocking the calling
                    // thread until the write finishes. The cache is not updated, so the getter
                    // keeps showing the old code until the group is read again; texts other than
                    // the two options write nothing.
                    Task.Run(async () => { await DriveService.DriveServiceInstance.WriteParameterValue(ADDRESS_START_METHOD, "0"); }).Wait();
                }
                else if (value == LocalisedString.TXT_FLYING_RESTART)
                {
                    Task.Run(async () => { await DriveService.DriveServiceInstance.WriteParameterValue(ADDRESS_START_METHOD, "2"); }).Wait();
                }

            }
        }

        public static String StartMethod_At_PowerUp
        {
            get
            {
                String startMethodAtPowerUpValue = null;
                if (stringParameters.ContainsKey(ADDRESS_START_METHOD_AT_POWER_UP))
                {
                    startMethodAtPowerUpValue = stringParameters[ADDRESS_START_METHOD_AT_POWER_UP];
                }
                if (startMethodAtPowerUpValue != null)
                {
                    // Code 0 is off and code 1 is on. A missing entry or any other code returns
                    // null, as in StartMethod.
                    byte startMethodAtPowerUp = Convert.ToByte(startMethodAtPowerUpValue);
                    if (0 == startMethodAtPowerUp)
                    {
                        return LocalisedString.TXT_OFF;
                    }
                    else if (1 == startMethodAtPowerUp)
                    {
                        return LocalisedString.TXT_ON;
                    }

                }
                return null;
            }

            set
            {
                if (value == LocalisedString.TXT_OFF)
                {
                    // Same direct, blocking write as StartMethod: the cache is untouched, and
                    // unknown texts write nothing.
                    Task.Run(async () => { await DriveService.DriveServiceInstance.WriteParameterValue(ADDRESS_START_METHOD_AT_POWER_UP, "0"); }).Wait();
                }
                else if (value == LocalisedString.TXT_ON)
                {
                    Task.Run(async () => { await DriveService.DriveServiceInstance.WriteParameterValue(ADDRESS_START_METHOD_AT_POWER_UP, "1"); }).Wait();
                }

            }
        }

        public static String StopMethod
        {
            get
            {
                String stopMethodValue = null;
                if (stringParameters.ContainsKey(ADDRESS_STOP_METHOD))
                {
                    stopMethodValue = stringParameters[ADDRESS_STOP_METHOD];
                }
                if (stopMethodValue != null)
                {
                    // Code 0 is coast stop and code 1 is ramp stop. A missing entry or any other
                    // code returns null.
                    byte stopMethod = Convert.ToByte(stopMethodValue);
                    if (0 == stopMethod)
                    {
                        return LocalisedString.TXT_COAST_STOP;
                    }
                    else if (1 == stopMethod)
                    {
                        return LocalisedString.TXT_RAMP_STOP;
                    }

                }
                return null;
            }

            set
            {
                if (value == LocalisedString.TXT_COAST_STOP)
                {
                    // Same direct, blocking write as StartMethod, so the stop method never passes
                    // through the pending queue.
                    Task.Run(async () => { await DriveService.DriveServiceInstance.WriteParameterValue(ADDRESS_STOP_METHOD, "0"); }).Wait();
                }
                else if (value == LocalisedString.TXT_RAMP_STOP)
                {
                    Task.Run(async () => { await DriveService.DriveServiceInstance.WriteParameterValue(ADDRESS_STOP_METHOD, "1"); }).Wait();
                }

            }
        }


        #endregion

        #region LIMITS AND TIMES

        public static String ValueforMinimumFrequency
        {
            get
            {
                String minimumFrequency = null;
                if (!stringParameters.ContainsKey(ADDRESS_MINIMUM_FREQUENCY))
                {
                    // The cached value is used when present, otherwise a fresh drive read. A null
                    // read shows the reading text.
                    minimumFrequency = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_MINIMUM_FREQUENCY);
                }
                else
                {
                    minimumFrequency = stringParameters[ADDRESS_MINIMUM_FREQUENCY];
                }
                String minimumFreqValue = minimumFrequency == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_MINIMUM_FREQUENCY, minimumFrequency);

                // The cached entry is removed after formatting, so each get consumes it and the
                // next one goes back to the drive. A value stored by the setter is therefore shown
                // once and then dropped, and it is never queued for writing.
                if (stringParameters.ContainsKey(ADDRESS_MINIMUM_FREQUENCY))
                {
                    stringParameters.Remove(ADDRESS_MINIMUM_FREQUENCY);
                }
                return minimumFreqValue;
            }
            set
            {
                stringParameters[ADDRESS_MINIMUM_FREQUENCY] = value;
            }

        }

        public static String ValueforMaximumFrequency
        {
            get
            {
                String maximumFrequency = null;
                if (!stringParameters.ContainsKey(ADDRESS_MAXIMUM_FREQUENCY))
                {
                    // Same read-format-remove pattern as ValueforMinimumFrequency, applied to
                    // 2916:0.
                    maximumFrequency = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_MAXIMUM_FREQUENCY);
                }
                else
                {
                    maximumFrequency = stringParameters[ADDRESS_MAXIMUM_FREQUENCY];
                }
                String maximumFreqValue = maximumFrequency == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_MAXIMUM_FREQUENCY, maximumFrequency);

                if (stringParameters.ContainsKey(ADDRESS_MAXIMUM_FREQUENCY))
                {
                    stringParameters.Remove(ADDRESS_MAXIMUM_FREQUENCY);
                }

                return maximumFreqValue;
            }
            set
            {
                stringParameters[ADDRESS_MAXIMUM_FREQUENCY] = value;
            }

        }


        public static String ValueforMotecAccelerationTime
        {
            get
            {
                String accelerationTime = null;
                if (!stringParameters.ContainsKey(ADDRESS_MOTEC_ACCELERATION_TIME))
                {
                    // Same read-format-remove pattern, for the 291D:1 acceleration time.
                    accelerationTime = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_MOTEC_ACCELERATION_TIME);
                }
                else
                {
                    accelerationTime = stringParameters[ADDRESS_MOTEC_ACCELERATION_TIME];
                }
                String accelerationTimeValue = accelerationTime == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_MOTEC_ACCELERATION_TIME, accelerationTime);
                if (stringParameters.ContainsKey(ADDRESS_MOTEC_ACCELERATION_TIME))
                {
                    stringParameters.Remove(ADDRESS_MOTEC_ACCELERATION_TIME);
                }
                return accelerationTimeValue;
            }
            set
            {
                stringParameters[ADDRESS_MOTEC_ACCELERATION_TIME] = value;
            }

        }
        public static String ValueforAccelerationTime
        {
            get
            {
                String accelerationTime = null;
                if (!stringParameters.ContainsKey(ADDRESS_ACCELERATION_TIME))
                {
                    // Same read-format-remove pattern, for the 2917:0 acceleration time.
                    accelerationTime = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_ACCELERATION_TIME);
                }
                else
                {
                    accelerationTime = stringParameters[ADDRESS_ACCELERATION_TIME];
                }
                String accelerationTimeValue = accelerationTime == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_ACCELERATION_TIME, accelerationTime);
                if (stringParameters.ContainsKey(ADDRESS_ACCELERATION_TIME))
                {
                    stringParameters.Remove(ADDRESS_ACCELERATION_TIME);
                }
                return accelerationTimeValue;
            }
            set
            {
                stringParameters[ADDRESS_ACCELERATION_TIME] = value;
            }
        }
        public static String ValueforMotecDecelerationTime
        {
            get
            {
                String decelerationTime = null;
                if (!stringParameters.ContainsKey(ADDRESS_MOTEC_DECELERATION_TIME))
                {
                    // Same read-format-remove pattern, for the 291D:2 deceleration time.
                    decelerationTime = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_MOTEC_DECELERATION_TIME);
                }
                else
                {
                    decelerationTime = stringParameters[ADDRESS_MOTEC_DECELERATION_TIME];
                }
                String decelerationTimeValue = decelerationTime == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_MOTEC_DECELERATION_TIME, decelerationTime);
                if (stringParameters.ContainsKey(ADDRESS_MOTEC_DECELERATION_TIME))
                {
                    stringParameters.Remove(ADDRESS_MOTEC_DECELERATION_TIME);
                }
                return decelerationTimeValue;
            }
            set
            {
                stringParameters[ADDRESS_MOTEC_DECELERATION_TIME] = value;
            }

        }

        public static String ValueforDecelerationTime
        {
            get
            {
                String decelerationTime = null;
                if (!stringParameters.ContainsKey(ADDRESS_DECELERATION_TIME))
                {
                    // Same read-format-remove pattern, for the 2918:0 deceleration time.
                    decelerationTime = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_DECELERATION_TIME);
                }
                else
                {
                    decelerationTime = stringParameters[ADDRESS_DECELERATION_TIME];
                }
                String decelerationTimeValue = decelerationTime == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_DECELERATION_TIME, decelerationTime);
                if (stringParameters.ContainsKey(ADDRESS_DECELERATION_TIME))
                {
                    stringParameters.Remove(ADDRESS_DECELERATION_TIME);
                }
                return decelerationTimeValue;
            }
            set
            {
                stringParameters[ADDRESS_DECELERATION_TIME] = value;
            }
        }

        #endregion

        #region CONTROL SOURCE PARAMETERS

        /// <summary>
        /// Returns the availability Of Control Sources
        /// </summary>
        /// <returns>String list of Avaliable control sourcess</returns>
        static public String[] ListOfControlSourcei500()
        {
            // Returns the shared array instance itself, so any change a caller makes is seen by
            // every other caller. Its order (keypad, one signal, two wire, three wire) matches
            // columns 0 to 3 of the control source tables.
            return listOfControlSourcei500;
        }

        /// <summary>
        /// Returns the availability Of Set point Sources
        /// </summary>
        /// <returns>String list of Avaliable Set point sources</returns>
        static public String[] ListOfSetpointSourcei500()
        {
            // Returns the shared array instance. Its order matches IdentifySetPointSourceType:
            // keypad for code 1, analog input 1 for code 2.
            return listOfSetpointSourcei500;
        }

        /// <summary>
        /// Built once, when the class is initialised, and never reassigned.
        /// </summary>
        static private readonly String[] listOfControlSourcei500 = { LocalisedString.TXT_KEYPAD_CONTROL,
                    LocalisedString.TXT_ONE_SIGNAL_CONTROL,
                    LocalisedString.TXT_TWO_WIRE_CONTROL ,
                    LocalisedString.TXT_THREE_WIRE_CONTROL};
        static private readonly String[] listOfSetpointSourcei500 = { LocalisedString.TXT_KEYPAD,
                    LocalisedString.TXT_ANALOG_INPUT_1};

        /// <summary>
        /// Get the value of it corresponding to the given 11 - paramaters
        /// </summary>
        public static String IdentifySetControlSource
        {
            get
            {
                // The eleven addresses must stay in the same order as the tables in
                // IdentifyControlSourceType, because the values are compared by position. A
                // missing entry reads as 0, and a non-numeric one makes Convert.ToByte throw to
                // the caller.
                String[] controlSourcei500Parameters = { ADDRESS_DIGITAL_INPUT0, ADDRESS_DIGITAL_INPUT1, ADDRESS_DIGITAL_INPUT3, ADDRESS_DIGITAL_INPUT5, ADDRESS_DIGITAL_INPUT6, ADDRESS_DIGITAL_INPUT7, ADDRESS_DIGITAL_INPUT8, ADDRESS_DIGITAL_INPUT12, ADDRESS_DIGITAL_INPUT_TOP_IGBT, ADDRESS_DIGITAL_INPUT_BOTTOM_IGBT, ADDRESS_KEYPAD_CONTROL };
                byte[] paramVals = new byte[11];
                int index = 0;
                foreach (String address in controlSourcei500Parameters)
                {
                    String value = stringParameters[address];
                    paramVals[index] = Convert.ToByte(value);
                    index += 1;
                }
                return IdentifyControlSourceType(paramVals);
            }
            set
            {
                UpdateDictionaryControlSource(value);
            }
        }

        /// <summary>
        /// Updates the dictionary for the source - given from the UI
        /// </summary>
        /// <param name="value">Value of the source </param>
        private static void UpdateDictionaryControlSource(String value)
        {
            try
            {
                // This local table hides the static stringParameters field, which is why the
                // static cache is named with the class prefix below. Each address has one value
                // per control mode, in columns 0 to 3 for keypad, one signal, two wire and three
                // wire.
                Dictionary<String, List<byte>> stringParameters = new Dictionary<string, List<byte>> { {ADDRESS_DIGITAL_INPUT0, new List<byte>{ 1, 1, 1, 1 } },
            {ADDRESS_DIGITAL_INPUT1, new List<byte>{ 1, 11, 11, 11 } },
            {ADDRESS_DIGITAL_INPUT3,new List<byte>{ 0, 12, 0, 0 } },
            {ADDRESS_DIGITAL_INPUT5, new List<byte>{ 0, 0, 0, 12 } },
            {ADDRESS_DIGITAL_INPUT6, new List<byte>{ 0, 0, 0, 13 } },
            {ADDRESS_DIGITAL_INPUT7,new List<byte>{ 0, 0, 12, 0 } },
            {ADDRESS_DIGITAL_INPUT8,new List<byte>{ 0, 0, 13, 0 } },
            {ADDRESS_DIGITAL_INPUT12, new List<byte>{ 0, 13, 0, 0 } },
            {ADDRESS_DIGITAL_INPUT_TOP_IGBT,new List<byte>{ 0, 0, 0, 0 } },
            {ADDRESS_DIGITAL_INPUT_BOTTOM_IGBT, new List<byte>{ 0, 0, 0, 0 } },
            {ADDRESS_KEYPAD_CONTROL, new List<byte>{ 1, 0, 0, 0 } } };

                // 4 is past the last column, so a text matching no mode fails the bounds check
                // below, and nothing is stored or queued.
                byte UpdatedValue = 4;
                if (value == LocalisedString.TXT_KEYPAD_CONTROL)
                {
                    UpdatedValue = 0;
                }
                else if (value == LocalisedString.TXT_ONE_SIGNAL_CONTROL)
                {
                    UpdatedValue = 1;
                }
                else if (value == LocalisedString.TXT_TWO_WIRE_CONTROL)
                {
                    UpdatedValue = 2;
                }
                else if (value == LocalisedString.TXT_THREE_WIRE_CONTROL)
                {
                    UpdatedValue = 3;
                }
                if (UpdatedValue < stringParameters[ADDRESS_DIGITAL_INPUT0].Count)
                {
                    foreach (KeyValuePair<String, List<byte>> kv in stringParameters)
                    {
                        String address = kv.Key;
                        List<byte> Values = kv.Value;
                        // Writes the chosen column for every address and queues each one. Example:
                        // three-wire control (column 3) stores 1 at 2631:1, 11 at 2631:2, 12 at
                        // 2631:6 and 13 at 2631:7, and 0 at the other seven addresses.
                        AddUpdateToStaticStringDictionary(CommissioningServicei500.stringParameters, address, Values[UpdatedValue].ToString());
                        UpdateList(address);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Identifies the supported Type for the given paramValues.
        /// </summary>
        /// <param name="paramVals">Byte array of the 11 control source parameter values</param>
        /// <returns>The identified Type or String.Empty if Type not matching</returns>
        private static String IdentifyControlSourceType(byte[] paramVals)
        {
            String identifiedType = string.Empty;
            try
            {
                Boolean matched = true;
                // Same table as in UpdateDictionaryControlSource. A change to one must be made in
                // the other, or a mode written by the setter will not be recognised here.
                Dictionary<String, List<byte>> stringParameters = new Dictionary<string, List<byte>> { {ADDRESS_DIGITAL_INPUT0, new List<byte>{ 1, 1, 1, 1 } },
            {ADDRESS_DIGITAL_INPUT1, new List<byte>{ 1, 11, 11, 11 } },
            {ADDRESS_DIGITAL_INPUT3,new List<byte>{ 0, 12, 0, 0 } },
            {ADDRESS_DIGITAL_INPUT5, new List<byte>{ 0, 0, 0, 12 } },
            {ADDRESS_DIGITAL_INPUT6, new List<byte>{ 0, 0, 0, 13 } },
            {ADDRESS_DIGITAL_INPUT7,new List<byte>{ 0, 0, 12, 0 } },
            {ADDRESS_DIGITAL_INPUT8,new List<byte>{ 0, 0, 13, 0 } },
            {ADDRESS_DIGITAL_INPUT12, new List<byte>{ 0, 13, 0, 0 } },
            {ADDRESS_DIGITAL_INPUT_TOP_IGBT,new List<byte>{ 0, 0, 0, 0 } },
            {ADDRESS_DIGITAL_INPUT_BOTTOM_IGBT, new List<byte>{ 0, 0, 0, 0 } },
            {ADDRESS_KEYPAD_CONTROL, new List<byte>{ 1, 0, 0, 0 } }  };

                byte index = 0;
                byte finalIndex = 0;
                // Tests each column in turn. The inner loop walks the table entries in enumeration
                // order, pairs entry k with paramVals[k] and stops at the first mismatch; the
                // first column that matches all eleven values ends the search.
                for (; finalIndex < stringParameters[ADDRESS_DIGITAL_INPUT0].Count; finalIndex++)
                {
                    foreach (KeyValuePair<String, List<byte>> kv in stringParameters)
                    {
                        List<byte> Values = kv.Value;
                        if (paramVals[index] == Values[finalIndex])
                        {
                            index++;
                        }
                        else
                        {
                            matched = false;
                            break;
                        }
                    }
                    // index and matched are reset before the next column. If no column matches,
                    // finalIndex ends at 4 and the switch gives an empty string. Example: the
                    // values 1,1,0,0,0,0,0,0,0,0,1 match column 0, keypad control.
                    index = 0;
                    if (matched)
                    {
                        break;
                    }
                    matched = true;
                }

                switch (finalIndex)
                {
                    case 0:
                        identifiedType = LocalisedString.TXT_KEYPAD_CONTROL;
                        break;
                    case 1:
                        identifiedType = LocalisedString.TXT_ONE_SIGNAL_CONTROL;
                        break;
                    case 2:
                        identifiedType = LocalisedString.TXT_TWO_WIRE_CONTROL;
                        break;
                    case 3:
                        identifiedType = LocalisedString.TXT_THREE_WIRE_CONTROL;
                        break;
                    default:
                        identifiedType = string.Empty;
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(AppConstants.LOG_EXCEPTION + ex.Message);
            }
            return identifiedType;

        }

        public static String ValueforDigitalOutputFunctions1
        {
            get
            {
                String doValue = string.Empty;

                // Always reads from the drive, ignoring any cached value, and overwrites the cache
                // with the result or the reading text. The read does not queue a write.
                doValue = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_DIGITAL_OUTPUT_FUNCTIONS1);

                doValue = doValue == null ? LocalisedString.TXT_READING : doValue;
                if (!stringParameters.ContainsKey(ADDRESS_DIGITAL_OUTPUT_FUNCTIONS1))
                {
                    stringParameters.Add(ADDRESS_DIGITAL_OUTPUT_FUNCTIONS1, doValue);
                }
                else
                {
                    stringParameters[ADDRESS_DIGITAL_OUTPUT_FUNCTIONS1] = doValue;
                }

                return doValue;
            }
            set
            {
                // Stores and queues. The next get overwrites the cache with a fresh drive read, so
                // the value must be written before that get runs if it is to reach the drive.
                stringParameters[ADDRESS_DIGITAL_OUTPUT_FUNCTIONS1] = value;
                UpdateList(ADDRESS_DIGITAL_OUTPUT_FUNCTIONS1);
            }
        }

        public static String ValueforDigitalOutputFunctions2
        {
            get
            {
                // Same drive-first read as ValueforDigitalOutputFunctions1, for 2634:1.
                String doValue = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_DIGITAL_OUTPUT_FUNCTIONS2);
                doValue = doValue == null ? LocalisedString.TXT_READING : doValue;
                if (!stringParameters.ContainsKey(ADDRESS_DIGITAL_OUTPUT_FUNCTIONS2))
                {
                    stringParameters.Add(ADDRESS_DIGITAL_OUTPUT_FUNCTIONS2, doValue);
                }
                else
                {
                    stringParameters[ADDRESS_DIGITAL_OUTPUT_FUNCTIONS2] = doValue;
                }

                return doValue;
            }
            set
            {
                stringParameters[ADDRESS_DIGITAL_OUTPUT_FUNCTIONS2] = value;
                UpdateList(ADDRESS_DIGITAL_OUTPUT_FUNCTIONS2);
            }
        }

        #endregion


        #region SET POINT PARAMETERS
        /// <summary>
        /// Returns the allowed value text to be shown in the UI
        /// </summary>
        /// <param name="address">the Parameter address</param>
        /// <param name="val">Drive Read value for that particular address</param>
        /// <returns>The appropiate text corresponding to the val</returns>
        private static String GetAllowedValueText(string address, String val)
        {
            // The reading placeholder passes through unchanged. Any other text is trimmed, which
            // removes the trailing space GetValueFromLXDObject leaves when the unit is empty, and
            // is then replaced with the object's selection text for that value.
            if (val == LocalisedString.TXT_READING)
            {
                return val;
            }
            val = val.Trim();
            String allowedvalueText = String.Empty;
            allowedvalueText = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList).GetSelectedText(val, true);

            return allowedvalueText;
        }

        /// <summary>
        /// Returns the parameterList for the Analog Input 1 Settings group
        /// </summary>
        /// <returns>An Observable collection of parameter details of Analog Input 1 group</returns>
        public static ObservableCollection<ParameterGroupListItem> AnalogInput1ParameterListi500Collection()
        {
            ObservableCollection<ParameterGroupListItem> AnalogInput1Parameteri500Collection = new ObservableCollection<ParameterGroupListItem>();

            // Unlike the motor parameter list, item construction is not wrapped in a try, so a
            // failing getter or label lookup throws to the caller. The input range is shown as its
            // allowed-value text rather than as a number.
            AnalogInput1Parameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_TYPE_ANALOG_INPUT, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_TYPE_ANALOG_INPUT), LabelParameterName = GetLabelName(ADDRESS_TYPE_ANALOG_INPUT, 0), LabelParameterSubName = GetLabelName(ADDRESS_TYPE_ANALOG_INPUT, 1), LabelParameterValue = GetAllowedValueText(ADDRESS_TYPE_ANALOG_INPUT, ValueforInputRange), ParameterType = ParameterTypes.AllowedValueList });
            AnalogInput1Parameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN), LabelParameterName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN, 0), LabelParameterSubName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN, 1), LabelParameterValue = ValueforMinFrequencyValue, ParameterType = ParameterTypes.LinearValue });
            AnalogInput1Parameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX), LabelParameterName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX, 0), LabelParameterSubName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX, 1), LabelParameterValue = ValueforMaxFrequencyValue, ParameterType = ParameterTypes.LinearValue });

            return AnalogInput1Parameteri500Collection;
        }

        public static String ValueforInputRange
        {
            get
            {
                String inputRange = stringParameters[ADDRESS_TYPE_ANALOG_INPUT];
                // Same pattern as the motor values: a missing entry shows the reading text,
                // otherwise GetValueFromLXDObject scales it and adds the unit. The setter stores
                // without queueing.
                return inputRange == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_TYPE_ANALOG_INPUT, inputRange);
            }
            set
            {
                stringParameters[ADDRESS_TYPE_ANALOG_INPUT] = value;
            }
        }

        public static String ValueforMinFrequencyValue
        {
            get
            {
                String minfrequencyValue = stringParameters[ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN];
                // Formatted with the scale and unit of 2636:2; the setter below stores without
                // queueing the address.
                return minfrequencyValue == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN, minfrequencyValue);
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN] = value;
            }
        }

        public static String ValueforMaxFrequencyValue
        {
            get
            {
                String maxfrequencyValue = stringParameters[ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX];
                // Formatted with the scale and unit of 2636:3; the setter below stores without
                // queueing the address.
                return maxfrequencyValue == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX, maxfrequencyValue);
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX] = value;
            }
        }

        public static bool ValueForAdditionalSetPointSource
        {
            set
            {
                if (value) // i-e added/checked
                {
                    // Checking stores 14 and 15 at 2631:18 and 2631:19, and unchecking stores 0 in
                    // both. Both go through AddUpdateToStaticStringDictionary, so the two
                    // addresses are queued either way.
                    SetValuesOnAdditionalSetpointCheckbox("14", "15");
                }
                else
                {
                    SetValuesOnAdditionalSetpointCheckbox("0", "0");
                }
            }
            get
            {
                try
                {
                    byte oxF6value1 = Convert.ToByte(stringParameters[ADDRESS_DIGITAL_INPUT_TOP_IGBT]);
                    byte oxF6value2 = Convert.ToByte(stringParameters[ADDRESS_DIGITAL_INPUT_BOTTOM_IGBT]);
                    // Checked only for exactly 14 and 15. Missing entries read as 0 and a
                    // non-numeric entry is caught, and both cases give false.
                    if (oxF6value1 == 14 && oxF6value2 == 15)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception @ SetPointSource " + ex.Message);
                }
                return false;
            }
        }
        public static void SetValuesOnAdditionalSetpointCheckbox(string Value0X2631_18, string Value0X2631_19)
        {
            // The parameter names carry the addresses they fill: the first value goes to 2631:18
            // and the second to 2631:19.
            AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_DIGITAL_INPUT_TOP_IGBT, Value0X2631_18);
            AddUpdateToStaticStringDictionary(stringParameters, ADDRESS_DIGITAL_INPUT_BOTTOM_IGBT, Value0X2631_19);
        }
        /// <summary>
        /// Acts as the beforeWriteToDrive operation for the Set point Group Parameters
        /// </summary>
        public static void SetpointSourceWriteToDrive()
        {
            // If the pair is not exactly 14 and 15, both are reset to 0 and queued, so a partial
            // combination such as 14 and 0 is not sent along with the group's other writes.
            if (!ValueForAdditionalSetPointSource)
            {
                SetValuesOnAdditionalSetpointCheckbox("0", "0");
            }
        }

        /// <summary>
        /// Returns the parameterList for the Additional Set point Settings group
        /// </summary>
        /// <returns>An Observable collection of parameter details of Additional set point</returns>
        public static ObservableCollection<ParameterGroupListItem> AdditionalSetpointParameterListi500Collection()
        {
            ObservableCollection<ParameterGroupListItem> AdditionalSetpointParameteri500Collection = new ObservableCollection<ParameterGroupListItem>();
            // Same construction as the other lists; presets not yet loaded by
            // ReadAdditionalFreqSetpointSouce show the reading text.
            AdditionalSetpointParameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_FREQUENCY_SET_POINT_PRESET_1, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_FREQUENCY_SET_POINT_PRESET_1), LabelParameterName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_PRESET_1, 0), LabelParameterSubName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_PRESET_1, 1), LabelParameterValue = ValueforPreset1, ParameterType = ParameterTypes.LinearValue });
            AdditionalSetpointParameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_FREQUENCY_SET_POINT_PRESET_2, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_FREQUENCY_SET_POINT_PRESET_2), LabelParameterName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_PRESET_2, 0), LabelParameterSubName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_PRESET_2, 1), LabelParameterValue = ValueforPreset2, ParameterType = ParameterTypes.LinearValue });
            AdditionalSetpointParameteri500Collection.Add(new ParameterGroupListItem() { Address = ADDRESS_FREQUENCY_SET_POINT_PRESET_3, EditType = ParameterEditType.Editable, ImageName = "ic_select_edit.png", IsEditable = true, LabelAddress = SettingsService.GetDisplayStringForAddress(ADDRESS_FREQUENCY_SET_POINT_PRESET_3), LabelParameterName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_PRESET_3, 0), LabelParameterSubName = GetLabelName(ADDRESS_FREQUENCY_SET_POINT_PRESET_3, 1), LabelParameterValue = ValueforPreset3, ParameterType = ParameterTypes.LinearValue });
            return AdditionalSetpointParameteri500Collection;
        }

        public static String ValueforPreset1
        {
            get
            {
                String preset1 = stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_1];
                // Scaled and given its unit through GetValueFromLXDObject; the preset setters
                // store without queueing the address.
                return preset1 == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_PRESET_1, preset1);
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_1] = value;
            }
        }

        public static String ValueforPreset2
        {
            get
            {
                String preset2 = stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_2];
                return preset2 == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_PRESET_2, preset2);
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_2] = value;
            }
        }

        public static String ValueforPreset3
        {
            get
            {
                String preset3 = stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_3];
                return preset3 == null ? LocalisedString.TXT_READING : GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_PRESET_3, preset3);
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_3] = value;
            }
        }

        /// <summary>
        /// Return the identified Setpoint Sourcei500 from the frequency setpoint source parameter
        /// </summary>
        public static String IdentifySetPointSourceType
        {
            get
            {
                String identifiedType = String.Empty;
                // Code 1 is keypad and code 2 is analog input 1. A missing entry reads as 0 and,
                // like any other code, gives an empty string.
                byte oxF4value3 = Convert.ToByte(stringParameters[ADDRESS_FREQUENCY_SET_POINT_SOURCE]);
                if (oxF4value3 == 1)
                {
                    return LocalisedString.TXT_KEYPAD;
                }
                else if (oxF4value3 == 2)
                {
                    return LocalisedString.TXT_ANALOG_INPUT_1;
                }
                return identifiedType;
            }
            set
            {
                // An unknown text leaves the stored code unchanged, but the address is queued in
                // every case, so the cached code is written again.
                if (LocalisedString.TXT_KEYPAD == value)
                {
                    stringParameters[ADDRESS_FREQUENCY_SET_POINT_SOURCE] = "1";
                }
                else if (LocalisedString.TXT_ANALOG_INPUT_1 == value)
                {
                    stringParameters[ADDRESS_FREQUENCY_SET_POINT_SOURCE] = "2";
                }
                UpdateList(ADDRESS_FREQUENCY_SET_POINT_SOURCE);
            }
        }
        #endregion


        #region ANALOG INPUT PARAMETERS

        public static String AnalogInput_InputRange
        {

            get
            {
                String analogInputRange = string.Empty;
                if (!stringParameters.ContainsKey(ADDRESS_TYPE_ANALOG_INPUT))
                {
                    // On first use the raw drive read is cached with Add, without queueing. Later
                    // gets return the cached text, which may be a placeholder or a value written
                    // by the setter.
                    analogInputRange = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_TYPE_ANALOG_INPUT);
                    stringParameters.Add(ADDRESS_TYPE_ANALOG_INPUT, analogInputRange);
                }
                else
                {
                    analogInputRange = stringParameters[ADDRESS_TYPE_ANALOG_INPUT];
                }
                return analogInputRange;
            }
            set
            {
                // Stores and queues, with the same effect as AddUpdateToStaticStringDictionary.
                stringParameters[ADDRESS_TYPE_ANALOG_INPUT] = value;
                if (!listOfParameterToWrite.Contains(ADDRESS_TYPE_ANALOG_INPUT))
                {
                    listOfParameterToWrite.Add(ADDRESS_TYPE_ANALOG_INPUT);
                }
            }
        }

        public static String AnalogInputMinFrequencyVal
        {

            get
            {
                String minFrequency = string.Empty;
                if (!stringParameters.ContainsKey(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN))
                {
                    String minValue = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN);
                    // On first use the drive value is formatted with scale and unit before it is
                    // cached, so this key then holds display text rather than the raw number for
                    // every member that reads it afterwards. A null read makes
                    // GetValueFromLXDObject return null, and null is cached.
                    minFrequency = GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN, minValue);
                    stringParameters.Add(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN, minFrequency);
                }
                else
                {
                    minFrequency = stringParameters[ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN];
                }
                return minFrequency;
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN] = value;
                if (!listOfParameterToWrite.Contains(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN))
                {
                    listOfParameterToWrite.Add(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MIN);
                }
            }
        }

        public static String AnalogInputMaxFrequencyVal
        {

            get
            {
                String maxFrequency = string.Empty;
                if (!stringParameters.ContainsKey(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX))
                {
                    String maxValue = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX);
                    // Same first-use formatting and caching as AnalogInputMinFrequencyVal, for
                    // 2636:3.
                    maxFrequency = GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX, maxValue);
                    stringParameters.Add(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX, maxFrequency);
                }
                else
                {
                    maxFrequency = stringParameters[ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX];
                }
                return maxFrequency;
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX] = value;
                if (!listOfParameterToWrite.Contains(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX))
                {
                    listOfParameterToWrite.Add(ADDRESS_FREQUENCY_SET_POINT_ANALOG_INPUT_MAX);
                }

            }
        }

        /// <summary>
        ///Returns the stored value of the first frequency setpoint preset
        /// </summary>
        /// <returns>Value stored for that paramAddress</returns>
        public static String FrequencySetPointPreset1
        {

            get
            {
                String setpointPreset1 = string.Empty;
                if (!stringParameters.ContainsKey(ADDRESS_FREQUENCY_SET_POINT_PRESET_1))
                {
                    String preset1Value = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_FREQUENCY_SET_POINT_PRESET_1);
                    // Same first-use formatting and caching as AnalogInputMinFrequencyVal, for
                    // 2911:1.
                    setpointPreset1 = GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_PRESET_1, preset1Value);
                    stringParameters.Add(ADDRESS_FREQUENCY_SET_POINT_PRESET_1, setpointPreset1);
                }
                else
                {
                    setpointPreset1 = stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_1];
                }
                return setpointPreset1;
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_1] = value;
                if (!listOfParameterToWrite.Contains(ADDRESS_FREQUENCY_SET_POINT_PRESET_1))
                {
                    listOfParameterToWrite.Add(ADDRESS_FREQUENCY_SET_POINT_PRESET_1);
                }
            }
        }
        /// <summary>
        ///Returns the stored value of the second frequency setpoint preset
        /// </summary>
        /// <returns>Value stored for that paramAddress</returns>
        public static String FrequencySetPointPreset2
        {

            get
            {
                String setpointPreset2 = string.Empty;
                if (!stringParameters.ContainsKey(ADDRESS_FREQUENCY_SET_POINT_PRESET_2))
                {
                    String preset2Value = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_FREQUENCY_SET_POINT_PRESET_2);
                    // Same first-use formatting and caching as AnalogInputMinFrequencyVal, for
                    // 2911:2.
                    setpointPreset2 = GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_PRESET_2, preset2Value);
                    stringParameters.Add(ADDRESS_FREQUENCY_SET_POINT_PRESET_2, setpointPreset2);
                }
                else
                {
                    setpointPreset2 = stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_2];
                }
                return setpointPreset2;
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_2] = value;
                if (!listOfParameterToWrite.Contains(ADDRESS_FREQUENCY_SET_POINT_PRESET_2))
                {
                    listOfParameterToWrite.Add(ADDRESS_FREQUENCY_SET_POINT_PRESET_2);
                }
            }
        }
        /// <summary>
        ///Returns the stored value of the third frequency setpoint preset
        /// </summary>
        /// <returns>Value stored for that paramAddress</returns>
        public static String FrequencySetPointPreset3
        {

            get
            {
                String setpointPreset3 = string.Empty;
                if (!stringParameters.ContainsKey(ADDRESS_FREQUENCY_SET_POINT_PRESET_3))
                {
                    String preset3Value = DriveService.DriveServiceInstance.ReadModifiedValueOfParameter<string>(ADDRESS_FREQUENCY_SET_POINT_PRESET_3);
                    // Same first-use formatting and caching as AnalogInputMinFrequencyVal, for
                    // 2911:3.
                    setpointPreset3 = GetValueFromLXDObject(ADDRESS_FREQUENCY_SET_POINT_PRESET_3, preset3Value);
                    stringParameters.Add(ADDRESS_FREQUENCY_SET_POINT_PRESET_3, setpointPreset3);
                }
                else
                {
                    setpointPreset3 = stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_3];
                }
                return setpointPreset3;
            }
            set
            {
                stringParameters[ADDRESS_FREQUENCY_SET_POINT_PRESET_3] = value;
                if (!listOfParameterToWrite.Contains(ADDRESS_FREQUENCY_SET_POINT_PRESET_3))
                {
                    listOfParameterToWrite.Add(ADDRESS_FREQUENCY_SET_POINT_PRESET_3);
                }
            }
        }

        #endregion



        #region CLEAR DICTIONARY
        /// <summary>
        /// Closes the commisioning and clears the references for the Static CommisioningModelObj i500
        /// </summary>
        public static void CloseCommissioning()
        {
            // Empties the value cache and forgets the remembered mode and dynamics texts, so the
            // next getter calls fall back to their defaults. The pending-write queue is left as it
            // is; only ClearList or WriteParametersToDrive empties it.
            stringParameters?.Clear();

            demandOnDynamics = string.Empty;
            currentMotorControlMode = string.Empty;
        }

        public static void ClearList()
        {
            // Drops the queued addresses without writing them, while the cached values stay in
            // place.
            listOfParameterToWrite?.Clear();
        }
        #endregion
    }
}
