/*
 * Builds the list of field-bus status rows for the key "i900". For each of three index:subindex
 * keys, it looks up the object in the connected drive's object list and makes a row from the
 * object's name and value text. The nested i900SystemBusBuilder is a lazily created singleton
 * whose constructor registers its static Build with DriveService; the static Builder property
 * fetches a registered builder back from DriveService. Build reuses one static collection,
 * clearing and refilling it on each call. The first row, or a fallback row when none is found,
 * also carries the list of keys that resolve in the object list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Gets or sets the Systembus and EtherCAT DataModel Details
    /// </summary>
    public class SystembusEtherCATDataModel : SmartKeyPadBaseModel
    {
        #region  i900 System Bus Builder
        /// <summary>
        /// Holds i900SytemBusBuilder
        /// </summary>
        public class i900SystemBusBuilder
        {
            #region Private Variables

            /// <summary>
            /// A shared helper used to call the instance method getFieldBusModel; it also becomes
            /// the only row when no lookup yields one. It is created once, on the first Build.
            /// </summary>
            private static SystembusEtherCATDataModel systembusEthercatModel = null;

            /// <summary>
            /// Holds the SystemBusEtherCATModelCollection
            /// </summary>
            private static ObservableCollection<SmartKeyPadBaseModel> systemBusEtherCATModelCollection = null;

            /// <summary>
            /// Read from the connected drive when the nested type is first initialised, and read
            /// again at the start of every Build, so each build uses the current drive's list.
            /// </summary>
            private static IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

            /// <summary>
            /// Set once by Instance. Creating it is what registers Build with DriveService.
            /// </summary>
            private static i900SystemBusBuilder instance = null;

            #endregion

            #region Private Constants

            /// <summary>
            /// Holds the ParameterListi900 
            /// </summary>
            private static readonly string[] parameterListi900 = new string[]
            {
                "2372:9",
                "2378:0",
                "2379:0"
            };

            #endregion

            #region Constructors

            /// <summary>
            /// The constructor is private, so registration happens only through Instance, and only
            /// when the single instance is created.
            /// </summary>
            private i900SystemBusBuilder()
            {
                DriveService.DriveServiceInstance.RegisterModelBuilders<SystembusEtherCATDataModel>("i900", Build);
            }
            #endregion

            #region Properties

            /// <summary>
            /// The first access to Instance is the step that registers Build under "i900".
            /// </summary>
            public static i900SystemBusBuilder Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new i900SystemBusBuilder();
                    }

                    return instance;
                }
            }
            #endregion

            #region Methods

            /// <summary>
            /// Returns the same collection object on every call, so a caller holding an earlier
            /// result sees it cleared and refilled.
            /// </summary>
            private static ObservableCollection<SmartKeyPadBaseModel> Build()
            {
                // The helper and the collection are created together on the first call, so the
                // collection is non-null after this block.
                if (systembusEthercatModel == null)
                {
                    systembusEthercatModel = new SystembusEtherCATDataModel();
                    systemBusEtherCATModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
                }

                try
                {
                    // Clearing first drops the rows of the previous build. Rows are then added in
                    // the fixed key order "2372:9", "2378:0", "2379:0".
                    systemBusEtherCATModelCollection.Clear();

                    indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

                    SystembusEtherCATDataModel systemBus = new SystembusEtherCATDataModel();

                    // A null result means the key was not found, or that it gave no title and no
                    // info text; such keys add no row.
                    systemBus = systembusEthercatModel.getFieldBusModel("2372:9", indexObjectList);

                    if (systemBus != null)
                    {
                        systemBusEtherCATModelCollection.Add(systemBus);
                    }

                    systemBus = systembusEthercatModel.getFieldBusModel("2378:0", indexObjectList);

                    if (systemBus != null)
                    {
                        systemBusEtherCATModelCollection.Add(systemBus);
                    }

                    systemBus = systembusEthercatModel.getFieldBusModel("2379:0", indexObjectList);

                    if (systemBus != null)
                    {
                        systemBusEtherCATModelCollection.Add(systemBus);
                    }
                }
                catch (System.Exception)
                {

                }

                // If a lookup throws, any rows added before it stay, and this step still runs. The
                // key list goes on the first row only; for example, if only "2378:0" and "2379:0"
                // resolve, the "2378:0" row is first and its OnlineParameters gets those two keys.
                if (systemBusEtherCATModelCollection != null && systemBusEtherCATModelCollection.Count > 0)
                {
                    (systemBusEtherCATModelCollection[0] as SystembusEtherCATDataModel).SetOnlineParameters(parameterListi900, indexObjectList);
                }
                else
                {
                    // When no row was built, the shared helper becomes the single row, so the
                    // returned collection is never empty. Its title is null and its info is empty
                    // unless they were set elsewhere.
                    systembusEthercatModel.SetOnlineParameters(parameterListi900, indexObjectList);
                    systemBusEtherCATModelCollection.Add(systembusEthercatModel);
                }

                return systemBusEtherCATModelCollection;
            }


            #endregion
        }
        #endregion

        #region Private Variables

        /// <summary>
        /// Holds the FieldBusLED value
        /// </summary>
        private LED fieldBusLED = LED.LED_HIDE;

        /// <summary>
        /// Holds the FieldBusInfo value
        /// </summary>
        private string fieldBusInfo = string.Empty;

        /// <summary>
        /// Holds the OnlineParameters 
        /// </summary>
        private List<string> onlineParameters = new List<string>();

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor is private, so instances come only from the nested builder and from
        /// getFieldBusModel.
        /// </summary>
        private SystembusEtherCATDataModel()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the FieldBusTitle
        /// </summary>
        public string FieldBusTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the FieldBusInfo
        /// </summary>
        public string FieldBusInfo
        {
            get
            {
                return this.fieldBusInfo;
            }

            set
            {
                this.fieldBusInfo = value;
                // IsFieldBusInfo is derived here, so it is true only when the text has a non-space
                // character; for example, "  " gives false and "x" gives true.
                this.IsFieldBusInfo = !string.IsNullOrWhiteSpace(this.fieldBusInfo);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a IsFieldBusInfo 
        /// </summary>
        public bool IsFieldBusInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the FieldBusLED
        /// </summary>
        public LED FieldBusLED
        {
            get
            {
                return this.fieldBusLED;
            }

            set
            {
                this.fieldBusLED = value;
            }
        }

        /// <summary>
        /// Gets or sets the OnlineParameters
        /// </summary>
        public List<string> OnlineParameters
        {
            get
            {
                return this.onlineParameters;
            }

            set
            {
                this.onlineParameters = value;
            }
        }

        /// <summary>
        /// Gets the Model Builder
        /// </summary>
        public static IBuilder<SystembusEtherCATDataModel> Builder
        {
            get
            {
                // Returns whatever builder DriveService holds for this type, such as the one
                // registered by the nested builder's constructor.
                return DriveService.DriveServiceInstance.GetBuild<SystembusEtherCATDataModel>();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Get Field bus details.
        /// </summary>        
        /// <returns>Gets FieldBusModel</returns>
        private SystembusEtherCATDataModel getFieldBusModel(string parameterIndexSubIndex, Model.Parser.IndexObjectList indexObjectList)
        {
            // Starts from a blank row. If the key is not found, every field keeps its default, and
            // the check below discards the row.
            SystembusEtherCATDataModel systemBusEtherCATModel = new SystembusEtherCATDataModel();

            LxdObject fieldBusObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndexSubIndex, indexObjectList);

            if (fieldBusObject != null)
            {
                systemBusEtherCATModel.FieldBusLED = LED.LED_HIDE;
                systemBusEtherCATModel.FieldBusTitle = fieldBusObject.GetName(true);
                if (!SmartKeyPad.Utility.ApplicationUtility.IsSimulationInProgress)
                {
                    // Outside simulation, null is passed for the value-string argument; during
                    // simulation, the object's default value as text is passed instead.
                    systemBusEtherCATModel.FieldBusInfo = fieldBusObject.GetValueString(null);
                }
                else
                {
                    systemBusEtherCATModel.FieldBusInfo = fieldBusObject.GetValueString(fieldBusObject.defaultValue.attrValue.ToString());
                }
            }

            // FieldBusLED is LED_HIDE for every row built here, so a row is dropped exactly when
            // both its title and its info text are empty, whether or not the object was found.
            if (string.IsNullOrEmpty(systemBusEtherCATModel.FieldBusTitle)
                && systemBusEtherCATModel.FieldBusLED == LED.LED_HIDE
                && string.IsNullOrEmpty(systemBusEtherCATModel.FieldBusInfo))
            {
                systemBusEtherCATModel = null;
            }

            return systemBusEtherCATModel;
        }

        /// <summary>
        /// Sets the Online Parameters.
        /// </summary>
        /// <param name="parameterList">Parameters to set</param>
        /// <param name="indexObjectList">IndexObjectList is the Object List</param>
        private void SetOnlineParameters(string[] parameterList, Model.Parser.IndexObjectList indexObjectList)
        {
            // Keeps, in the order given, only the keys that resolve in the supplied list; for
            // example, with "2372:9" missing, the list becomes "2378:0", "2379:0".
            try
            {
                // Clearing first means repeated calls on the shared helper replace the list rather
                // than append to it.
                this.OnlineParameters.Clear();
                foreach (var newParameter in parameterList)
                {
                    if (DriveService.DriveServiceInstance.GetIndexObjectSubObject(newParameter, indexObjectList) != null)
                    {
                        this.OnlineParameters.Add(newParameter);
                    }
                }
            }
            catch (System.Exception exception)
            {
                // A lookup that throws stops the loop. Keys added before it stay, and the error is
                // only logged.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "SetOnlineParameters");
            }
        }
        #endregion
    }
}
