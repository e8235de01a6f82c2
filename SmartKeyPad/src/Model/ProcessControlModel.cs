using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using SmartKeyPad.Common;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Process Control sub model
    /// </summary>
    public class ProcessControlSubModel
    {
        #region Data Members

        /// <summary>
        /// Process control info LED
        /// </summary>
        private LED processControlInfoLED = LED.LED_HIDE;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value indicating Process control info
        /// </summary>
        public string ProcessControlInfo { get; set; }

        /// <summary>
        /// Gets or sets the value indicatinng process control info LED
        /// </summary>
        public LED ProcessControlInfoLED
        {
            get
            {
                return this.processControlInfoLED;
            }

            set
            {
                this.processControlInfoLED = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Implements methods and properties of ProcessControlModel
    /// </summary>
    public class ProcessControlModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessControlModel"/> class.
        /// </summary>
        private ProcessControlModel()
        {
            // These placeholder texts are shown until Build replaces them.
            // getProcessControlDetails keeps them when an object is missing, or when there is no
            // actual value outside simulation.
            this.ProcessControlIPOne = "0.00 PID unit";
            this.ProcessControlIPTwo = "0.00 PID unit";
            this.ProcessControlIPThree = "0.0 Hz";
            this.ProcessControlCircuitDiagramSrc = "ic_process_controller_signal_flow_off.png";
            this.ProcessControlOP = "0.0 Hz";
            this.ProcessControlMotorSrc = "ic_motor2.png";
        }

        #region Properties

        /// <summary>
        /// Gets the builder for the process control model
        /// </summary>
        public static IBuilder<ProcessControlModel> Builder
        {
            get { return DriveServiceInstance.GetBuild<ProcessControlModel>(); }
        }

        /// <summary>
        /// Gets or sets the value indicating the Process Control IP One
        /// </summary>
        public string ProcessControlIPOne { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the Process Control IP Two
        /// </summary>
        public string ProcessControlIPTwo { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the Process Control IP Three
        /// </summary>
        public string ProcessControlIPThree { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the Process Control Circuit Diagram Src
        /// </summary>
        public string ProcessControlCircuitDiagramSrc { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the Process Control OP
        /// </summary>
        public string ProcessControlOP { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the Process Control Motor Src
        /// </summary>
        public string ProcessControlMotorSrc { get; set; }

        /// <summary>
        /// Lists containing online parameters
        /// </summary>
        private List<string> onlineParameter = new List<string>();

        /// <summary>
        /// Gets or sets the list of online parameters
        /// </summary>
        public List<string> ProcessControllerOnlineParameter
        {
            get
            {
                return this.onlineParameter;
            }

            set
            {
                // Assigning through the setter raises a change notification; SetOnlineParameters
                // edits the list in place and does not.
                this.ChangeAndNotify(ref this.onlineParameter, value);
            }
        }

        /// <summary>
        /// Gets or sets the value indicating the process control sub model collection.
        /// </summary>
        /// <value>The process control sub model collection.</value>
        public ObservableCollection<ProcessControlSubModel> ProcessControlSubModelCollection { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the online parameters.
        /// </summary>
        /// <param name="parameterList">Parameter list</param>
        public void SetOnlineParameters(string[] parameterList)
        {
            try
            {
                // The list is cleared before filling, so repeated builds do not add duplicates. A
                // null array throws inside the try, is logged, and leaves the list empty.
                this.onlineParameter.Clear();

                foreach (var parameter in parameterList)
                {
                    this.onlineParameter.Add(parameter);
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "SetOnlineParameters");
            }
        }
        #endregion

        /// <summary>
        /// I500 process control builder.
        /// </summary>
        public class i500ProcessControlBuilder
        {
            #region Data members

            /// <summary>
            /// Process control model
            /// </summary>
            private static ProcessControlModel processControlModel = null;

            /// <summary>
            /// Process control model collection
            /// </summary>
            private static ObservableCollection<SmartKeyPadBaseModel> processControlModelCollection = null;

            /// <summary>
            /// ParameterIndexList
            /// </summary>
            private static readonly string[] parameterIndexList = { "401F:1", "401F:2", "401F:3", "401F:5", "401F:6" };

            /// <summary>
            /// Index Object List
            /// </summary>
            private static IndexObjectList indexObjectList = DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

            /// <summary>
            /// The static Singleton instance of this class
            /// </summary>
            private static i500ProcessControlBuilder instance = null;

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="i500ProcessControlBuilder"/> class.
            /// </summary>
            private i500ProcessControlBuilder()
            {
                // The builder registers itself for the "i500" key when its single instance is
                // first created.
                DriveServiceInstance.RegisterModelBuilders<ProcessControlModel>("i500", Build);
            }
            #endregion

            #region Properties

            /// <summary>
            /// Gets the static built-once only instance of this class which
            /// is to be referenced outside of this class
            /// </summary>
            public static i500ProcessControlBuilder Instance
            {
                get
                {
                    // Lazy creation is not locked, so two threads touching Instance for the first
                    // time could each register a builder.
                    if (null == instance)
                    {
                        instance = new i500ProcessControlBuilder();
                    }

                    return instance;
                }
            }
            #endregion

            #region Methods

            /// <summary>
            /// Gets the process control details.
            /// </summary>
            /// <returns>The process control details</returns>
            /// <param name="indexObject">Index object</param>
            /// <param name="defaultValue">Default value</param>
            private static string getProcessControlDetails(string indexObject, string defaultValue)
            {
                string value = defaultValue;

                var ipobj = (IndexSubObject)DriveServiceInstance.GetIndexObjectSubObject(
                  indexObject,
                  indexObjectList);
                if (ipobj != null)
                {
                    // A read error shows a fixed localised text instead of a value.
                    if (ipobj.HasErrorWhileReading)
                    {
                        value = LocalisedString.TXT_READ_ERROR;
                    }
                    else if (!ApplicationUtility.IsSimulationInProgress)
                    {
                        if (ipobj.actualValue != null)
                        {
                            // Real values are scaled by the display factor in float precision
                            // before formatting.
                            var actValue = (float)Convert.ToDouble(ipobj.actualValue) * (float)ipobj.GetFactorForDisplay();
                            value = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(ipobj, actValue);
                            value += " " + ipobj.GetUnit();
                        }
                    }
                    else if (ipobj.defaultValue != null)
                    {
                        // In simulation the default value is scaled only for cultures whose name
                        // starts with "de"; for other cultures it is shown unscaled.
                        if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                        {
                            value = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(ipobj, Convert.ToDouble(ipobj.defaultValue.attrValue) * ipobj.GetFactorForDisplay());
                        }
                        else
                        {
                            value = DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(ipobj, Convert.ToDouble(ipobj.defaultValue.attrValue));
                        }

                        value += " " + ipobj.GetUnit();
                    }
                }

                return value;
            }

            /// <summary>
            /// Builds process control values
            /// </summary>
            /// <returns>Process control model
            /// collection values</returns>
            private static ObservableCollection<SmartKeyPadBaseModel> Build()
            {
                // The model and the collection are created only once and reused by every later
                // Build call.
                if (null == processControlModel)
                {
                    processControlModel = new ProcessControlModel();
                    processControlModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
                }

                try
                {
                    // The collection is cleared and always gets the same model added back after
                    // the try block, even when building fails partway.
                    processControlModelCollection.Clear();
                    // The index list is fetched again on each build, because the static field was
                    // captured when the class was first loaded.
                    indexObjectList = DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    processControlModel.SetOnlineParameters(parameterIndexList);
                    if (null != indexObjectList)
                    {
                        processControlModel.ProcessControlIPOne =
                                getProcessControlDetails("401F:1", processControlModel.ProcessControlIPOne);
                        processControlModel.ProcessControlIPTwo =
                                getProcessControlDetails(
                            "401F:2",
                            processControlModel.ProcessControlIPTwo);

                        processControlModel.ProcessControlIPThree =
                                getProcessControlDetails(
                                "401F:5",
                                processControlModel.ProcessControlIPThree);

                        processControlModel.ProcessControlOP =
                                getProcessControlDetails(
                            "401F:6",
                            processControlModel.ProcessControlOP);

                        var indexSubObject = (IndexSubObject)DriveServiceInstance.GetIndexObjectSubObject(
                              "401F:3",
                              indexObjectList);
                        if (null != indexSubObject)
                        {
                            var bitList = indexSubObject.GetBitTextList();
                            // This array is replaced right away; for later use it needs
                            // GetActiveBitValues to return at least 6 entries, and bitText to hold
                            // 6 or more items as well.
                            var bitArray = new int[bitList.bitText.Count];
                            if (!ApplicationUtility.IsSimulationInProgress)
                            {
                                bitArray = DriveServiceInstance.GetActiveBitValues(
                                        Convert.ToUInt64(indexSubObject.actualValue));
                            }
                            else
                            {
                                // In simulation this assumes defaultValue is present; if it is
                                // null, the exception is logged and the remaining LEDs are
                                // skipped.
                                bitArray = DriveServiceInstance.GetActiveBitValues(
                                        Convert.ToUInt64(indexSubObject.defaultValue.attrValue));
                            }

                            processControlModel.ProcessControlSubModelCollection = new ObservableCollection<ProcessControlSubModel>();

                            // Only the first six status bits become LED rows: a set bit shows
                            // green and a clear bit shows white.
                            for (int i = 0; i < 6; i++)
                            {
                                var ledValue = bitArray[i] == 1 ? LED.LED_GREEN : LED.LED_WHITE;
                                processControlModel.ProcessControlSubModelCollection.Add(new ProcessControlSubModel { ProcessControlInfo = bitList.bitText[i].InnerValue, ProcessControlInfoLED = ledValue });
                            }

                            // When bit 0 is set, the diagram image is the "off" one, and otherwise
                            // the "on" one.
                            if (bitArray[0] == 1)
                            {
                                processControlModel.ProcessControlCircuitDiagramSrc = "ic_process_controller_signal_flow_off.png";
                            }
                            else
                            {
                                processControlModel.ProcessControlCircuitDiagramSrc = "ic_process_controller_signal_flow_on.png";
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "Build");
                }

                processControlModelCollection.Add(processControlModel);

                return processControlModelCollection;
            }
            #endregion
        }
    }

    /// <summary>
    /// Implements methods and properties relating to Setting
    /// </summary>
    public class Setting : SmartKeyPadBaseModel
    {
        #region Data members

        /// <summary>
        /// The constants for isInfoCell
        /// </summary>
        private bool isInfoCell;

        /// <summary>
        /// The constants for isAboutUsCell
        /// </summary>
        private bool isAboutUsCell = true;

        /// <summary>
        /// The constants for isCheckBox
        /// </summary>
        private bool isCheckBox = true;

        /// <summary>
        /// The constants for labelText
        /// </summary>
        private string labelText;

        /// <summary>
        /// The constant for labelInfoText
        /// </summary>
        private string labelInfoText;

        /// <summary>
        /// The constant for detailImage
        /// </summary>
        private string detailImage;

        /// <summary>
        /// The constant for reset Checkbox
        /// </summary>
        private bool resetCheckBox;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Setting Model
        /// </summary>
        public Setting()
        {
        }

        /// <summary>
        /// Initializes a new instance of Setting Model
        /// </summary>
        /// <param name="setting">Setting Model object</param>
        public Setting(Setting setting)
        {
            // The copy takes only the three text fields. Their setters then set the cell-type
            // flags again.
            if (setting != null)
            {
                this.LabelText = setting.LabelText;
                this.LabelInfoText = setting.LabelInfoText;
                this.DetailImage = setting.DetailImage;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value indicating the is info cell
        /// </summary>
        public bool IsInfoCell
        {
            get { return this.isInfoCell; }
            set { this.isInfoCell = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating the if about us cell
        /// </summary>
        public bool IsAboutUsCell 
        {
            get { return this.isAboutUsCell; }
            set { this.isAboutUsCell = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating the is check box
        /// </summary>
        public bool IsCheckBox 
        {
            get { return this.isCheckBox; }
            set { this.isCheckBox = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating the label text
        /// </summary>
        public string LabelText
        {
            get
            {
                return this.labelText;
            }

            set
            {
                // ChangeAndNotify receives the field by ref, so the direct assignment that follows
                // repeats a store that may already have happened.
                this.ChangeAndNotify(ref this.labelText, value);
                this.labelText = value;
                // Setting the label marks the row as an about-style cell; a later LabelInfoText
                // assignment overrides this.
                this.IsAboutUsCell = true;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating the  label info text
        /// </summary>
        public string LabelInfoText
        {
            get
            {
                return this.labelInfoText;
            }

            set
            {
                // Any info text makes the row an info cell. In an object initializer, put
                // LabelText before LabelInfoText, or the cell type is wrong.
                this.ChangeAndNotify(ref this.labelInfoText, value);
                this.labelInfoText = value;
                this.IsInfoCell = true;
                this.IsAboutUsCell = false;
            }
        }

        /// <summary>
        /// Gets or sets the value indication the detail image
        /// </summary>
        public string DetailImage
        {
            get
            {
                return this.detailImage;
            }

            set
            {
                this.ChangeAndNotify(ref this.detailImage, value);
                // A detail image turns off the checkbox. Setting rows without an image keep the
                // default of true.
                this.IsCheckBox = false;
            }
        }

        /// <summary>
        /// Gets or sets the value indication the Reset Checkbox
        /// </summary>
        public bool ResetCheckBox
        {
            get
            {
                return this.resetCheckBox;
            }

            set
            {
                // The preference is stored as the inverse of the checkbox: when checked, the info
                // page is shown again.
                this.ChangeAndNotify(ref this.resetCheckBox, value);
                if (!this.ResetCheckBox)
                {
                    AppPreferencesData.DontShowInfoPage = true;
                }
                else
                {
                    AppPreferencesData.DontShowInfoPage = false;
                }

                // A message is sent on every assignment, including the first one in an object
                // initializer.
                Xamarin.Forms.MessagingCenter.Send(this, "CheckBoxChanged");
            }
        }
        #endregion
    }

    /// <summary>
    /// Setting Model class
    /// </summary>
    public class SettingModel
    {
        #region Data Members

        /// <summary>
        /// Data member to store setting values
        /// </summary>
        private ObservableCollection<Setting> setting;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SettingModel class.
        /// </summary>
        public SettingModel()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the SettingModel
        /// </summary>
        public ObservableCollection<Setting> Setting
        {
            get
            {
                return this.setting;
            }

            set
            {
                this.setting = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the setting model
        /// </summary>
        /// <returns>The setting values</returns>
        public ObservableCollection<Setting> SetData()
        {
            try
            {
                var list = AppConstants.SettingsLabelList;

                // Putting in a local List<string> for parameter display, update of packages
                var infoTextList = new List<string>();

                // The stored enum value indexes the label array directly, so a value outside the
                // array range throws and is caught below.
                var index = (int)AppPreferencesData.ParameterDisplay;
                infoTextList.Add(AppConstants.SettingsParameterDisplayList[index]);
                infoTextList.Add(AppPreferencesData.ServicePhoneNumber);
                infoTextList.Add(AppPreferencesData.ServiceMailAddress);
                infoTextList.Add(AppPreferencesData.ServiceMailSenderName);
                infoTextList.Add(AppPreferencesData.ServiceMailCallbackNumber);
                infoTextList.Add(AppPreferencesData.PackageServerAddress);
                index = (int)AppPreferencesData.UpdateOfPackages;
                infoTextList.Add(AppConstants.SettingsUpdateOfPackagesList[index]);

                // The row layout is fixed: the checkbox comes first, then seven label and info
                // rows, with the About row last.
                if (this.Setting == null)
                {
                    this.Setting = new ObservableCollection<Setting>();
                    this.Setting.Add(new Setting { LabelText = LocalisedString.TXT_EXPLANATION_ON_APP_START, ResetCheckBox = AppPreferencesData.DontShowInfoPage ? false : true });
                    this.Setting.Add(new Setting { LabelText = list[0], LabelInfoText = infoTextList[0] });
                    this.Setting.Add(new Setting { LabelText = list[1], LabelInfoText = infoTextList[1] });
                    this.Setting.Add(new Setting { LabelText = list[2], LabelInfoText = infoTextList[2] });
                    this.Setting.Add(new Setting { LabelText = list[3], LabelInfoText = infoTextList[3] });
                    this.Setting.Add(new Setting { LabelText = list[4], LabelInfoText = infoTextList[4] });
                    this.Setting.Add(new Setting { LabelText = list[5], LabelInfoText = infoTextList[5] });
                    this.Setting.Add(new Setting { LabelText = list[6], LabelInfoText = infoTextList[6] });
                    this.Setting.Add(new Setting { LabelText = LocalisedString.TXT_ABOUT, DetailImage = "ic_select.png" });
                }
                else
                {
                    // On refresh only the checkbox and the middle rows are updated. The loop
                    // limits keep the About row as it is.
                    this.Setting[0].ResetCheckBox = AppPreferencesData.DontShowInfoPage ? false : true;

                    for (int i = 1; i < this.Setting.Count - 1; i++)
                    {
                        this.Setting[i].LabelText = list[i - 1];
                        this.Setting[i].LabelInfoText = infoTextList[i - 1];
                    }
                }

                return this.Setting;
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "SetData");

                return this.Setting;
            }
        }
        #endregion
    }
}
