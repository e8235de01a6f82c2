using System.Collections.Generic;
using System.Collections.ObjectModel;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// One row of the fieldbus diagnosis view: a parameter's name and value, with a status lamp on
    /// the row of the bus state. The first row also carries the parameters the page polls.
    /// </summary>
    public class FieldBusModel : SmartKeyPadBaseModel
    {
        #region Private Variables

        private string fieldBusInfo = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Instances come only from the nested builders.
        /// </summary>
        private FieldBusModel()
        {
        }

        #endregion

        #region Properties

        public string FieldBusTitle { get; set; }

        public string FieldBusInfo
        {
            get
            {
                return fieldBusInfo;
            }
            set
            {
                fieldBusInfo = value;
                IsFieldBusInfo = !string.IsNullOrWhiteSpace(fieldBusInfo);
            }
        }

        public bool IsFieldBusInfo { get; set; }

        public LED FieldBusLED { get; set; } = LED.LED_HIDE;

        /// <summary>
        /// The parameters of this family's fieldbus rows that the drive's description holds.
        /// </summary>
        public List<string> FieldbusOnlineParameter { get; set; } = new List<string>();

        public static IBuilder<FieldBusModel> Builder
        {
            get
            {
                return DriveService.DriveServiceInstance.GetBuild<FieldBusModel>();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The rows of the parameters the description holds, in the order given; the state
        /// parameter's row shows the bus state as a lamp: green when online (1), red on a bus error
        /// (2), white otherwise. When the description holds none of them, one empty row carries
        /// the (empty) online parameter list.
        /// </summary>
        private static ObservableCollection<SmartKeyPadBaseModel> build(string[] parameterList, string stateParameter)
        {
            var collection = new ObservableCollection<SmartKeyPadBaseModel>();
            var onlineParameters = new List<string>();
            try
            {
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                foreach (string parameter in parameterList)
                {
                    LxdObject lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameter, indexObjectList);
                    if (lxdObject == null)
                    {
                        continue;
                    }
                    onlineParameters.Add(parameter);
                    var model = new FieldBusModel
                    {
                        FieldBusTitle = lxdObject.GetName(true),
                        FieldBusInfo = Utility.ApplicationUtility.IsSimulationInProgress
                            ? lxdObject.GetValueString(lxdObject.defaultValue.attrValue.ToString())
                            : lxdObject.GetValueString(null)
                    };
                    if (parameter == stateParameter)
                    {
                        string state = Utility.ApplicationUtility.IsSimulationInProgress ? lxdObject.defaultValue.attrValue.ToString() : lxdObject.actualValue?.ToString();
                        model.FieldBusLED = state == "1" ? LED.LED_GREEN : state == "2" ? LED.LED_RED : LED.LED_WHITE;
                    }
                    collection.Add(model);
                }
            }
            catch (System.Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            if (collection.Count == 0)
            {
                collection.Add(new FieldBusModel());
            }
            (collection[0] as FieldBusModel).FieldbusOnlineParameter = onlineParameters;
            return collection;
        }

        #endregion

        #region i500 Fieldbus Builder

        /// <summary>
        /// Registers the i500 fieldbus rows with the drive service: bus type, state, node address
        /// and baud rate (2380:1..4).
        /// </summary>
        public class i500FieldbusBuilder
        {
            private static readonly string[] parameterListi500 = { "2380:1", "2380:2", "2380:3", "2380:4" };

            private static i500FieldbusBuilder instance = null;

            private i500FieldbusBuilder()
            {
                DriveService.DriveServiceInstance.RegisterModelBuilders<FieldBusModel>("i500", () => build(parameterListi500, "2380:2"));
            }

            public static i500FieldbusBuilder Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new i500FieldbusBuilder();
                    }
                    return instance;
                }
            }
        }

        #endregion

        #region i900 Fieldbus Builder

        /// <summary>
        /// Registers the i900 fieldbus rows with the drive service: bus type, state and node
        /// address (2390:1..3).
        /// </summary>
        public class i900FieldbusBuilder
        {
            private static readonly string[] parameterListi900 = { "2390:1", "2390:2", "2390:3" };

            private static i900FieldbusBuilder instance = null;

            private i900FieldbusBuilder()
            {
                DriveService.DriveServiceInstance.RegisterModelBuilders<FieldBusModel>("i900", () => build(parameterListi900, "2390:2"));
            }

            public static i900FieldbusBuilder Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new i900FieldbusBuilder();
                    }
                    return instance;
                }
            }
        }

        #endregion
    }
}
