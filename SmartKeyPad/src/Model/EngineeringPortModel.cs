/*
 * Builds the collection of models that describe engineering-port parameters, each model holding
 * one parameter's name and value text. The nested builder registers its Build method with
 * DriveService under the key "i900" when its Instance is first created. Build clears and refills
 * one shared static collection from four fixed "index:subindex" keys, stores on the first model
 * which of those keys exist, and falls back to a single blank model when none produce one. A
 * connected drive with a loaded description must exist before the builder type is first used,
 * because a static field reads it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.ViewModel;
using SmartKeyPad.UI;

namespace SmartKeyPad.Model
{
    #region Class EngineeringPortModel
    public class EngineeringPortModel : SmartKeyPadBaseModel
    {
        #region Private Members
        LED fieldBusLED = LED.LED_HIDE;
        string fieldBusInfo = string.Empty;
        List<string> onlineParameters = new List<string>();
        #endregion

        #region private Constructor
        private EngineeringPortModel()
        {
            ;
        }
        #endregion

        #region Public Propeties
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
                // Setting the info text keeps IsFieldBusInfo in step: blank or whitespace-only
                // text sets it false, and any other text sets it true.
                IsFieldBusInfo = !string.IsNullOrWhiteSpace(fieldBusInfo);
            }
        }
        public bool IsFieldBusInfo { get; set; }
        public LED FieldBusLED
        {
            get
            {
                return fieldBusLED;
            }
            set
            {
                fieldBusLED = value;
            }
        }
        public List<string> OnlineParameters
        {
            get
            {
                return onlineParameters;
            }
            set
            {
                onlineParameters = value;
            }
        }
        public static IBuilder<EngineeringPortModel> Builder
        {
            get
            {
                return DriveService.DriveServiceInstance.GetBuild<EngineeringPortModel>();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Get the Field Bus Models
        /// </summary>
        /// <returns>The field bus model.</returns>
        /// <param name="parameterIndexSubIndex">Parameter index sub index.</param>
        /// <param name="indexObjectList">Index object list.</param>
        EngineeringPortModel getFieldBusModel(string parameterIndexSubIndex, IndexObjectList indexObjectList)
        {
            // Creates a new model for one parameter key, titled with the object's name and filled
            // with the text from GetValueString. During simulation the default value is passed to
            // GetValueString; otherwise null is passed. Returns null when the key is unknown or
            // yields neither a title nor text, so that Build can skip it.
            EngineeringPortModel engineeringPortModel = new EngineeringPortModel();
            LxdObject lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterIndexSubIndex, indexObjectList);
            if (lxdObject != null)
            {
                engineeringPortModel.FieldBusLED = LED.LED_HIDE;

                engineeringPortModel.FieldBusTitle = lxdObject.GetName(true);

                if (!Utility.ApplicationUtility.IsSimulationInProgress)
                {
                    engineeringPortModel.FieldBusInfo = lxdObject.GetValueString(null);
                }
                else
                {
                    // In simulation a missing default value makes this line throw; Build catches
                    // the exception and adds no further models.
                    engineeringPortModel.FieldBusInfo = lxdObject.GetValueString(lxdObject.defaultValue.attrValue.ToString());
                }
            }
            // The LED is always LED_HIDE at this point, so only an empty title together with empty
            // info text causes the model to be dropped.
            if (string.IsNullOrEmpty(engineeringPortModel.FieldBusTitle) && engineeringPortModel.FieldBusLED == LED.LED_HIDE
                && string.IsNullOrEmpty(engineeringPortModel.FieldBusInfo))
            {
                engineeringPortModel = null;
            }
            return engineeringPortModel;
        }

		/// <summary>
		/// Rebuilds OnlineParameters from the keys in parameterList that resolve to an object in
		/// indexObjectList, keeping their order. Any exception is logged and leaves the list partly
		/// filled.
		/// </summary>
		void SetOnlineParameters(string[] parameterList, IndexObjectList indexObjectList)
		{
            try{
                OnlineParameters.Clear();
                foreach (var param in parameterList)
                {
                    var tempLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(param, indexObjectList);
                    if(tempLxdObject!=null){
                        OnlineParameters.Add(param);
                    }   
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
		}
		#endregion

        #region Class i900EngineeringPortModelBuilder
        public class i900EngineeringPortModelBuilder
        {
            private i900EngineeringPortModelBuilder()
            {
                DriveService.DriveServiceInstance.RegisterModelBuilders<EngineeringPortModel>("i900", Build);
            }
            static EngineeringPortModel engineeringPortEthercatModel = null;
			static ObservableCollection<SmartKeyPadBaseModel> engineeringPortModelCollection = null;
            /// <summary>
            /// This is read when the type is first initialized, so a missing connected drive at
            /// that moment fails type initialization. Build re-reads it on every call, so a later
            /// description replaces it.
            /// </summary>
            static IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
            /// <summary>
            /// These keys must stay in step with the four keys that Build queries, since the first
            /// model's OnlineParameters is built from this array.
            /// </summary>
            readonly static string[] parameterListi900 = 
            {
                "2452:1",
                "2452:2",
       			"2452:3",
                "2452:5"
		    };

            static i900EngineeringPortModelBuilder instance = null;
            public static i900EngineeringPortModelBuilder Instance
            {
                get {
                    if(instance == null)
                    { 
                    instance = new i900EngineeringPortModelBuilder();
                    }
                    return instance;
                }
            }
            static ObservableCollection<SmartKeyPadBaseModel> Build()
			{
				// The shared model and collection are created once and then reused, so every call
				// returns the same collection instance, cleared and refilled.
				if (engineeringPortEthercatModel == null)
				{
					engineeringPortEthercatModel = new EngineeringPortModel();
					engineeringPortModelCollection = new ObservableCollection<SmartKeyPadBaseModel>();
				}
				try
				{
					engineeringPortModelCollection.Clear();
					indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

					EngineeringPortModel tempModel = null;
					tempModel = engineeringPortEthercatModel.getFieldBusModel("2452:1", indexObjectList);
					if (tempModel != null)
					{
						engineeringPortModelCollection.Add(tempModel);
					}
					tempModel = engineeringPortEthercatModel.getFieldBusModel("2452:2", indexObjectList);
					if (tempModel != null)
					{
						engineeringPortModelCollection.Add(tempModel);
					}
					tempModel = engineeringPortEthercatModel.getFieldBusModel("2452:3", indexObjectList);
					if (tempModel != null)
					{
						engineeringPortModelCollection.Add(tempModel);
					}
					tempModel = engineeringPortEthercatModel.getFieldBusModel("2452:5", indexObjectList);
					if (tempModel != null)
					{
						engineeringPortModelCollection.Add(tempModel);
					}

				}
				catch (Exception)
				{
				}

				// Online parameters are attached only to the first model. When no model was
				// produced, the shared model with an empty title receives them and becomes the
				// only entry.
				if (engineeringPortModelCollection != null && engineeringPortModelCollection.Count > 0)
				{
					(engineeringPortModelCollection[0] as EngineeringPortModel).SetOnlineParameters(parameterListi900, indexObjectList);
				}
				else
				{
					engineeringPortEthercatModel.SetOnlineParameters(parameterListi900, indexObjectList);
					engineeringPortModelCollection.Add(engineeringPortEthercatModel);
				}
				return engineeringPortModelCollection;
			}
            
        }
        #endregion
    }
    #endregion
}
