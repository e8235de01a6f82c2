using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.BusinessLayer.ServiceLayer.Strategies;
using SmartKeyPad.Common;
using SmartKeyPad.Communication;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using static SmartKeyPad.Model.DiagnosisSummeryModel;

namespace SmartKeyPad.Service
{
    public class DriveService
    {
        
        #region Private Declarations

        /// <summary>
        /// A single instance is created when the class is first used, and every caller shares its
        /// state through DriveServiceInstance.
        /// </summary>
        private static DriveService driveServiceInstance = new DriveService();
        private bool isResetConnectedDrive = true;
        bool isDriveDiscoveryInProgress;
        PollingType currentPollingType;
        int incrementValue=0;
        CommunicationService communicationService;
        ESDCPService esdcpService;
        DriveModel connectedDrive;
        bool isPollingStared = false;
        bool shouldPollForDiagnosisData = false;
        CancellationTokenSource cancellationToken;
        bool isParameterReadingInProgress = false;
        ParameterGroupModel dsParameterGroupModel;
        /// <summary>
        /// Index 2040 subindex 0 is read as access protection and doubles as the i500 keep-alive
        /// parameter.
        /// </summary>
        const string KEEPALIVE_PARAMETER_INDEX = "2040:0";
        IBuilderReference modelBuilderObj;
        private i500IdentificationStrategy i500Identification = new i500IdentificationStrategy();
        private i900IdentificationStrategy i900Identification = new i900IdentificationStrategy();
        Task taskRecognizeDrives;
        CancellationTokenSource cancelDriveRecognitionThread;
        CancellationToken token;
        private object syncObject = new object();
        Dictionary<Type, BuildSignature<SmartKeyPadBaseModel>> i500ModelBuilders = new Dictionary<Type, BuildSignature<SmartKeyPadBaseModel>>();
        Dictionary<Type, BuildSignature<SmartKeyPadBaseModel>> i900ModelBuilders = new Dictionary<Type, BuildSignature<SmartKeyPadBaseModel>>();
        private CancellationTokenSource tokenSource;
        private bool keepalivepollingstatus;
        private byte keepaliveiteration;
        /// <summary>
        /// The keep-alive poll runs on every second timer tick.
        /// </summary>
        private const byte KEEPALIVEINTERVAL = 2;
        private string lastSearchSelection;

        ObservableCollection<IOModel> ioModelCollection;
        ObservableCollection<FieldBusModel> fieldBusModelCollection;
        ObservableCollection<MonitoringCounterModel> monitoringCounterModelCollection;
        ObservableCollection<ProcessControlModel> processControlModelCollection;
        ObservableCollection<DiagnosisSummeryModel> diagnosisSummaryModelCollection;
        ObservableCollection<LogBookModel> logBookModelCollection;
        ObservableCollection<ManualControlMainModel> manualControlMainModelCollection;
        public List<DriveModel> DiscoveredDriveList;
        /// <summary>
        /// Addresses that already answered a discovery broadcast; a second answer from the same
        /// address is ignored.
        /// </summary>
        public List<string> ResponseIPAddresses = new List<string>();
        /// <summary>
        /// Addresses waiting for identification by the single recognition task.
        /// </summary>
        public Queue<string> IPAddressesInQueue = new Queue<string>();
        public List<OfflineDriveDetails> OfflineDrivesDetails;
        public List<OfflineDriveDetails> SimulatedDrivesDetails;
        public List<string> OnlineParameter = new List<string>();
        public bool isConnectButtonClicked = false;
        DriveModel currentDriveinfo;
        private Acr.UserDialogs.IProgressDialog progress;

        ObservableCollection<SystembusEtherCATDataModel> systembusEtherCATCollection;
        ObservableCollection<EngineeringPortModel> engineeringPortCollection;
        FieldBusDataModeli900 fieldBusDataModeli900;
        bool TAChanged = false;
        bool stopPollingThreadOnly = false;
        private List<DriveModel> detectedDrives = new List<DriveModel>();
        #endregion Private Declarations

        #region Constructor

        private DriveService()
        {
            initialize();
        }

        #endregion Constructor

        #region Public Properties


        #region OnAppResumes
        /// <summary>
        /// Reconnects to the drive saved when the app went to sleep. The loading dialog is closed
        /// from the background task once the attempt ends.
        /// </summary>
        private void OnAppResumes(object obj)
        {
            if (currentDriveinfo != null && !ApplicationUtility.IsSimulationInProgress)
            {
                progress = Acr.UserDialogs.UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, Acr.UserDialogs.MaskType.Clear);
                progress.Show();
                Task.Run(async () =>
                {
                    await DriveService.DriveServiceInstance.ReconnectToDrive(currentDriveinfo);
                    progress?.Dispose();
                });
            }
        }
        #endregion

        #region OnAppSleep
        /// <summary>
        /// Remembers the drive and disconnects without keeping ConnectedDrive, so OnAppResumes can
        /// reconnect. Simulated sessions are left alone.
        /// </summary>
        private void OnAppSleep(object obj)
        {
            try
            {
                if (ConnectedDrive != null && !ApplicationUtility.IsSimulationInProgress)
                {
                    currentDriveinfo = ConnectedDrive;
                    DisconnectFromDrive(true);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "OnAppSleep");
            }
        }
        #endregion

        public bool IsWithoutCommuParamExist { get; set; }

        public DriveModel ConnectedDrive
        {
            get { return connectedDrive; }
            // The setter stores a new DriveModel built from value, so later changes to the
            // caller's object are not seen here. Code inside this class that writes connectedDrive
            // directly skips this.
            set
            {
                if (value == null)
                {
                    connectedDrive = null;
                }
                else
                {
                    connectedDrive = new DriveModel(value);
                }
            }
        }

        public static DriveService DriveServiceInstance
        {
            get
            {
                return driveServiceInstance;
            }
        }

        public bool IsManualIPSearch
        {
            get;
            set;
        }

        public bool ShouldRefreshDriveList { get; set; }

        public string LastSearchSelection
        {
            get { return lastSearchSelection; }
            set
            {
                lastSearchSelection = value;
            }
        }

        public CancellationTokenSource TokenSource
        {
            get { return tokenSource; }
            private set
            {
                tokenSource = value;
            }
        }
        
        #endregion Public Properties

        #region Drive Discovery

        #region Methods

        /// <summary>
        /// Starts the service to discover the drives, using ESDCP protocol.
        /// </summary>
        public async void StartDriveDiscovery()
        {
            try
            {
                // Results of the previous search are dropped before a new one starts.
                detectedDrives.Clear();
                if (DriveService.DriveServiceInstance.DiscoveredDriveList != null && DriveService.DriveServiceInstance.DiscoveredDriveList.Count > 0)
                {
                    DriveService.DriveServiceInstance.DiscoveredDriveList.Clear();
                }

                // A manual address search replaces the broadcast. The flag is cleared so the next
                // search broadcasts unless it is set again.
                if (DriveServiceInstance.IsManualIPSearch)
                {
                    string manualIpAddress = AppPreferencesData.ManualIPAddress;
                    TokenSource = new CancellationTokenSource();
                    token = tokenSource.Token;
                    Task.Run(() => startManualDriveDiscovery(manualIpAddress), token);
                    DriveService.DriveServiceInstance.IsManualIPSearch = false;
                    return;
                }

                if (esdcpService != null)
                {
                    // The handlers are added on every start and removed in stopDriveDiscovery. The
                    // removal works with new delegate instances because delegates compare by
                    // target and method.
                    communicationService.OnNotifyDriveFound +=
                       new CommunicationService.NotifyDriveFound(communicationService_OnNotifyDriveFound);

                    communicationService.OnNotifyDriveListenCompleted +=
                        new CommunicationService.NotifyDriveListenCompleted(communicationService_OnNotifyDriveListenCompleted);

                    // A recognition source that was cancelled is replaced so recognition can run
                    // again.
                    if (cancelDriveRecognitionThread != null && cancelDriveRecognitionThread.IsCancellationRequested == true)
                    {
                        cancelDriveRecognitionThread = new CancellationTokenSource();
                    }

                    // The broadcast uses ports 3678 and 3677 with the ESDCP broadcast message. If
                    // it cannot start, an empty result is sent at once so the UI does not wait.
                    if (communicationService.StartDriveDiscovery(AppConstants.UDP_SERVER_PORT, AppConstants.UDP_CLIENT_PORT, esdcpService.BroadCastMessage))
                    {
                        isDriveDiscoveryInProgress = true;
                    }
                    else
                    {
                        MessagingCenter.Send<DriveService, List<DriveModel>>(this, "DEVICE_DETECTION_COMPLETED", new List<DriveModel>());
                    }

                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "StartDriveDiscovery");
            }

        }

        /// <summary>
        /// Stop the service to discover the drives
        /// </summary>
        public void StopDriveDiscovery()
        {
            // The discovery timer is flagged as stopped before discovery ends; stopDriveDiscovery
            // then unhooks the handlers and reports the drives found.
            communicationService.StopDriveDiscoveryTimer = true;
            communicationService.StopDriveDiscovery();
            stopDriveDiscovery();
        }
        #region ReadAccessProtectionFromConnectedDrive
        public WriteProtectionState ReadAccessProtectionFromConnectedDrive()
        {
            WriteProtectionState writeProtectionState = WriteProtectionState.AllWritable;
            // Only i500 drives are read. Other drives, or a failed read, report AllWritable.
            if (ConnectedDrive.DeviceType == DeviceType.i500)
            {
                try
                {
                    // The value read from 2040:0 is treated as the number of a
                    // WriteProtectionState member.
                    writeProtectionState = (WriteProtectionState)Convert.ToInt32(this.ReadValueOfParameter<object>("2040:0"));
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ReadAccessProtectionFromConnectedDrive");
                }
            }
            return writeProtectionState;
        }
        #endregion

        /// <summary>
        /// Disconnects from the drive.
        /// </summary>
        public void DisconnectDrive(bool resetConnectedDrive = true)
        {
            // While polling is active, disconnecting is left to the poll timer's cancellation
            // handler, and resetConnectedDrive is stored for it. Without polling, the connection
            // is closed here at once.
            if (cancellationToken != null)
            {
                isResetConnectedDrive = resetConnectedDrive;
                isPollingStared = false;
                cancellationToken.Cancel();
            }
            else
            {
                CommunicationService.CommunicationServiceInstance.DisconnectFromDrive();
                TAChanged = false;
                if (resetConnectedDrive)
                {
                    this.ConnectedDrive = null;
                }

            }

        }

        /// <summary>
        /// Disconnects from the drive.
        /// </summary>
        public void DisconnectFromDrive(bool resetConnectedDrive = true)
        {
            // Same two paths as DisconnectDrive. The poll timer performs the actual disconnect
            // when its source exists; otherwise it happens here.
            if (cancellationToken != null)
            {
                isResetConnectedDrive = resetConnectedDrive;
                isPollingStared = false;
                cancellationToken.Cancel();
            }
            else
            {
                CommunicationService.CommunicationServiceInstance.DisconnectFromDrive();
                TAChanged = false;
                if (resetConnectedDrive)
                {
                    this.ConnectedDrive = null;
                }

            }

        }

        /// <summary>
        /// Connects the drive in simulation mode.
        /// </summary>
        public void ConnectToSimulatedDrive()
        {
            try
            {
                // Simulation flags are set first, because the offline package lookup only searches
                // while IsSimulationInProgress is true.
                ApplicationUtility.IsSimulationInProgress = true;
                ApplicationUtility.IsGDCFileOptionSelected = false;
                DriveModel drive = new DriveModel();
                drive.Name = LocalisedString.TXT_OFFLINE_DEVICES;
                drive.ProductType = AppConstants.SIMULATED_DRIVE_TYPE; //will be read form the package selected
                drive.OfflineDriveDetails = getOfflineDriveDetailsForConnectedDrive(driveServiceInstance.SimulatedDrivesDetails, AppConstants.SIMULATED_DRIVE_TYPE, "04.01.04.00");
                drive.ErrorHintProductStr = AppConstants.ERROR_HINT_PRODUCT_STR_i5xx;
                if (drive.OfflineDriveDetails != null)
                {
                    drive.ProductName = drive.OfflineDriveDetails.Identity.productName.text;
                }

                // Assigned to the field directly, bypassing the ConnectedDrive setter.
                connectedDrive = drive;
                resetDiagnosisObjects();
                fillDriveDescriptionData(ConnectType.Simulated);
                // Simulation always uses the i500 controller, device manager and builder.
                DependencyService.Register<IController, i500Controller>();
                DependencyService.Register<IDeviceManager, i500DeviceManager>();
                modelBuilderObj = new i500Builder();
                AddSimulatedFavoritesSubmenu();

                BurgerMenuUpdateNotifier notifier = new BurgerMenuUpdateNotifier();
                notifier.isConnected = true;
                notifier.deviceType = DeviceType.i500;
                MessagingCenter.Send<DriveService, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", notifier);



            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ConnectToSimulatedDrive");
            }

        }

        /// <summary>
        /// Connects the drive.
        /// </summary>
        /// <param name="drive">Drive.</param>
        public async Task ConnectToDrive(DriveModel drive)
        {
            try
            {
                isConnectButtonClicked = true;
                ApplicationUtility.IsSimulationInProgress = false;
                ApplicationUtility.IsGDCFileOptionSelected = false;
                ApplicationUtility.IsParameterChanged = false;
                // Setting null first and then drive means ConnectedDrive ends up holding a new
                // DriveModel built from drive, not the caller's instance.
                ConnectedDrive = null;
                ConnectedDrive = drive;
                resetDiagnosisObjects();
                // false keeps the drive just assigned. If polling was active, the token stays set
                // until the timer's next tick, so MakeConnection is skipped here and is run by the
                // timer handler instead, because isConnectButtonClicked is true.
                DisconnectFromDrive(false);
                if (cancellationToken == null)
                {
                    await MakeConnection();
                    isConnectButtonClicked = false;
                }
                MessagingCenter.Send<DriveService>(this, "EVENT_NOTIFIER_SUBSCRIBE_REFRESH_DRIVE_DISCOVERY_PAGE");

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ConnectToDrive");
            }
        }

        public async Task ReconnectToDrive(DriveModel drive)
        {
            try
            {
                isConnectButtonClicked = true;
                ApplicationUtility.IsSimulationInProgress = false;
                ApplicationUtility.IsParameterChanged = false;
                ConnectedDrive = null;
                ConnectedDrive = drive;
                resetDiagnosisObjects();
                // No disconnect happens here. The caller is expected to have dropped the
                // connection already, as OnAppSleep does, otherwise the token is still set and no
                // connection is made.
                if (cancellationToken == null)
                {
                    await MakeConnection();
                    isConnectButtonClicked = false;
                }

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ReconnectToDrive");
            }
        }
        public async Task MakeConnection()
        {
            try
            {
                try
                {
                    // A failed TCP connect is only logged. The description is still loaded and the
                    // parameter reads below still run.
                    await CommunicationService.CommunicationServiceInstance.ConnectToDrive(connectedDrive.IpAddress, AppConstants.TCP_CLIENT_PORT);
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog("CONNECTDRIVE: ", ex.Message, "MakeConnection");
                }
                fillDriveDescriptionData(ConnectType.Connected);
                List<string> driveInfo = new List<string>();
                driveInfo.Add(connectedDrive.Name);
                driveInfo.Add(connectedDrive.ProductName);

                if (ConnectedDrive.DeviceType == DeviceType.i500)
                {
                    DependencyService.Register<IController, i500Controller>();
                    DependencyService.Register<IDeviceManager, i500DeviceManager>();
                    // These reads return whatever actualValue the description holds at this
                    // moment, because the drive read inside ReadValueOfParameter is started but
                    // not awaited.
                    driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:4"));
                    driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:11"));
                    driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:12"));
                    modelBuilderObj = new i500Builder();
                    // Access protection is read only for i500 drives; see
                    // ReadAccessProtectionFromConnectedDrive.
                    connectedDrive.WriteProtectionState = ReadAccessProtectionFromConnectedDrive();
                    await configureDiagnosisPagesOnDriveConnection();
                    addFavoritesSubmenu(true);
                    BurgerMenuUpdateNotifier notifier = new BurgerMenuUpdateNotifier();
                    notifier.isConnected = true;
                    notifier.deviceType = DeviceType.i500;
                    MessagingCenter.Send<DriveService, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", notifier);
                }
                else if (ConnectedDrive.DeviceType == DeviceType.i900)
                {
                    DependencyService.Register<IController, i900Controller>();
                    DependencyService.Register<IDeviceManager, i900DeviceManager>();
                    driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:1"));
                    driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:4"));
                    modelBuilderObj = new i900Builder();
                    await configureDiagnosisPagesOnDriveConnectioni900();
                    addFavoritesSubmenui900(true);
                    BurgerMenuUpdateNotifier notifier = new BurgerMenuUpdateNotifier();
                    notifier.isConnected = true;
                    notifier.deviceType = DeviceType.i900;
                    MessagingCenter.Send<DriveService, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", notifier);
                }
                // driveInfo is built but not returned or passed on from this method.
                driveInfo.Add("<br><br>" + connectedDrive.UpdatePackageMessage.ToString());
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog("CONNECTDRIVE: ", ex.Message, "MakeConnection");
            }
        }
        /// <summary>
        /// Connects to drive VIA GDC file.
        /// </summary>
        /// <param name="drive">Drive.</param>
        /// <param name="fileModel">File model.</param>
        public void ConnectToDriveViaGDCFile(DriveModel drive, GDCFileModel fileModel)
        {
            try
            {
                // The live connection is dropped only when coming from a live drive, not from
                // another file, a simulation or first launch.
                if (!ApplicationUtility.IsGDCFileOptionSelected && !ApplicationUtility.IsSimulationInProgress && !ApplicationUtility.IsLaunchedFirstTime)
                {
                    DisconnectFromDrive(false);
                }
                ApplicationUtility.IsSimulationInProgress = false;
                ApplicationUtility.IsGDCFileOptionSelected = true;
                ApplicationUtility.IsParameterChanged = false;
                ConnectedDrive = null;
                ConnectedDrive = drive;
                resetDiagnosisObjects();
                // This package id loads the description through the simulated path instead of the
                // GDC-file package path.
                if (fileModel.FileHeader.PdbId.Equals("PDB10022017090231"))
                {
                    //reading simulation file for demo only
                    fillDriveDescriptionData(ConnectType.Simulated);
                }
                else
                {
                    fillDriveDescriptionData(ConnectType.GDCFile);
                }

                //assigning the Simulation xml values for selected GIC file parameters
                foreach (IndexObject indexSubObject in DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList.indexObjectList)
                {
                    if (indexSubObject.SubIndexObjectRecord != null)
                    {
                        LxdObject subObject = GetIndexObjectSubObject(indexSubObject.AttrIndex + ":" + 0, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
                        GDCFileParameter filePara;

                        fileModel.FileParameterDictionary.TryGetValue(indexSubObject.AttrIndex + ":" + 0, out filePara);
                        string value = string.Empty;
                        value = filePara?.EntryValue;
                        if (value != null)
                        {
                            if (!value.Equals(string.Empty))
                            {
                                subObject.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObject, value);
                            }
                        }
                        else
                        {
                            if (subObject.attributes != null)
                            {
                                if (subObject.dataType != null)
                                {
                                    if (subObject.attributes.attrAccessRead && subObject.attributes.attrAccessWrite)
                                    {
                                        GCIParameterDataType dataType = subObject.dataType.ArrValue;
                                        //checking for VISIBLE_STRING to avoid assigining any default values from xml
                                        if (!dataType.Equals(GCIParameterDataType.VISIBLE_STRING))
                                        {
                                            if (subObject.defaultValue != null)
                                            {
                                                subObject.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObject, subObject.defaultValue.attrValue);

                                            }
                                        }
                                    }
                                }
                            }
                        }

                        foreach (IndexSubObject subObjectRecord in indexSubObject.SubIndexObjectRecord.subObjectRecordList)
                        {
                            LxdObject subObjectOne = subObjectRecord;
                            GDCFileParameter filePara1;

                            fileModel.FileParameterDictionary.TryGetValue(indexSubObject.AttrIndex + ":" + subObjectRecord.attrSubIndex, out filePara1);
                            string value1 = string.Empty;
                            value1 = filePara1?.EntryValue;
                            if (value1 != null)
                            {
                                if (!value1.Equals(string.Empty))
                                {
                                    subObjectOne.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObjectOne, value1);
                                }
                            }
                            else
                            {
                                if (subObjectOne.attributes != null)
                                {
                                    if (subObjectOne.dataType != null)
                                    {
                                        if (subObjectOne.attributes.attrAccessRead && subObjectOne.attributes.attrAccessWrite)
                                        {
                                            GCIParameterDataType dataType = subObjectOne.dataType.ArrValue;
                                            //checking for VISIBLE_STRING to avoid assigining any default values from xml
                                            if (!dataType.Equals(GCIParameterDataType.VISIBLE_STRING))
                                            {
                                                // Record entries can carry their default in two
                                                // places; DefaultValue is tried before
                                                // defaultValue.attrValue.
                                                if (subObjectRecord.DefaultValue != null)
                                                {
                                                    subObjectOne.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObjectRecord, subObjectRecord.DefaultValue);
                                                }
                                                else if (subObjectRecord.defaultValue != null)
                                                {
                                                    subObjectOne.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObjectRecord, subObjectRecord.defaultValue.attrValue);

                                                }
                                            }
                                        }
                                    }
                                }


                            }
                        }
                    }
                    else
                    {
                        // An index with neither record nor array is a plain parameter and is keyed
                        // as subindex 0.
                        if (indexSubObject.SubIndexObjectRecord == null && indexSubObject.SubIndexObjectArray == null)
                        {
                            LxdObject subObject = indexSubObject;
                            GDCFileParameter filePara;

                            fileModel.FileParameterDictionary.TryGetValue(indexSubObject.AttrIndex + ":" + 0, out filePara);
                            string value = string.Empty;
                            value = filePara?.EntryValue;
                            if (value != null)
                            {
                                if (!value.Equals(string.Empty))
                                {
                                    subObject.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObject, value);
                                }
                            }
                            else
                            {
                                if (subObject.attributes != null)
                                {
                                    if (subObject.dataType != null)
                                    {
                                        if (subObject.attributes.attrAccessRead && subObject.attributes.attrAccessWrite)
                                        {
                                            GCIParameterDataType dataType = subObject.dataType.ArrValue;
                                            //checking for VISIBLE_STRING to avoid assigining any default values from xml
                                            if (!dataType.Equals(GCIParameterDataType.VISIBLE_STRING))
                                            {
                                                if (subObject.defaultValue != null)
                                                {
                                                    subObject.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObject, subObject.defaultValue.attrValue);

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (indexSubObject.SubIndexObjectRecord == null && indexSubObject.SubIndexObjectArray != null)
                        {
                            LxdObject subObject = indexSubObject;
                            GDCFileParameter filePara;
                            fileModel.FileParameterDictionary.TryGetValue(indexSubObject.AttrIndex + ":" + 0, out filePara);
                            string value = string.Empty;
                            value = filePara?.EntryValue;
                            if (value != null)
                            {
                                if (!value.Equals(string.Empty))
                                {
                                    subObject.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObject, value);
                                }
                            }
                            else
                            {
                                if (subObject.attributes != null)
                                {
                                    if (subObject.dataType != null)
                                    {
                                        if (subObject.attributes.attrAccessRead && subObject.attributes.attrAccessWrite)
                                        {
                                            GCIParameterDataType dataType = subObject.dataType.ArrValue;
                                            //checking for VISIBLE_STRING to avoid assigining any default values from xml
                                            if (!dataType.Equals(GCIParameterDataType.VISIBLE_STRING))
                                            {
                                                if (subObject.defaultValue != null)
                                                {
                                                    subObject.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObject, subObject.defaultValue.attrValue);

                                                }
                                            }
                                        }
                                    }


                                }
                            }

                            foreach (IndexSubObject subObjectArray in indexSubObject.SubIndexObjectArray.subObjectRecordArray)
                            {
                                // Elements of index 261C always take the description default, even
                                // when the file holds a value.
                                if (indexSubObject.AttrIndex.Equals("261C"))
                                {
                                    LxdObject subObjectArrayChildOne = GetIndexObjectSubObject(indexSubObject.AttrIndex + ":" + subObjectArray.attrSubIndex, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
                                    subObjectArrayChildOne.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObjectArray, subObjectArray.DefaultValue);
                                }
                                else
                                {
                                    LxdObject subObjectArrayChild = GetIndexObjectSubObject(indexSubObject.AttrIndex + ":" + subObjectArray.attrSubIndex, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
                                    GDCFileParameter filePara1;

                                    fileModel.FileParameterDictionary.TryGetValue(indexSubObject.AttrIndex + ":" + subObjectArray.attrSubIndex, out filePara1);
                                    string value1 = string.Empty;
                                    value1 = filePara1?.EntryValue;
                                    if (value1 != null)
                                    {
                                        if (!value1.Equals(string.Empty))
                                        {
                                            subObjectArrayChild.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObjectArrayChild, value1);
                                        }

                                    }
                                    else
                                    {
                                        if (subObjectArrayChild.attributes != null)
                                        {
                                            if (subObjectArrayChild.dataType != null)
                                            {
                                                if (subObjectArrayChild.attributes.attrAccessRead && subObjectArrayChild.attributes.attrAccessWrite)
                                                {
                                                    GCIParameterDataType dataType = subObjectArrayChild.dataType.ArrValue;
                                                    //checking for VISIBLE_STRING to avoid assigining any default values from xml
                                                    if (!dataType.Equals(GCIParameterDataType.VISIBLE_STRING))
                                                    {
                                                        if (subObjectArray.DefaultValue != null)
                                                        {
                                                            subObjectArrayChild.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObjectArray, subObjectArray.DefaultValue);
                                                        }
                                                        else if (subObjectArray.defaultValue != null)
                                                        {
                                                            subObjectArrayChild.actualValue = ConnectedDrive.DriveDescription.GetValueFromCorrectFormat(subObjectArray, subObjectArray.defaultValue.attrValue);

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

                if (ConnectedDrive.DeviceType == DeviceType.i500)
                {
                    DependencyService.Register<IController, i500Controller>();
                    DependencyService.Register<IDeviceManager, i500DeviceManager>();
                    modelBuilderObj = new i500Builder();
                    addFavoritesSubmenu(false);
                    BurgerMenuUpdateNotifier notifier = new BurgerMenuUpdateNotifier();
                    notifier.isConnected = true;
                    notifier.deviceType = DeviceType.i500;
                    MessagingCenter.Send<DriveService, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", notifier);
                }
                else if (ConnectedDrive.DeviceType == DeviceType.i900)
                {
                    DependencyService.Register<IController, i900Controller>();
                    DependencyService.Register<IDeviceManager, i900DeviceManager>();
                    modelBuilderObj = new i900Builder();
                    addFavoritesSubmenui900(false);
                    BurgerMenuUpdateNotifier notifier = new BurgerMenuUpdateNotifier();
                    notifier.isConnected = true;
                    notifier.deviceType = DeviceType.i900;
                    MessagingCenter.Send<DriveService, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", notifier);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ConnectToDriveViaGDCFile");
            }
        }

        public IndexObject GetIndexObject(string index, IndexObjectList indexObjectList)
        {
            IndexObject indexObject = null;
            try
            {
                if (indexObjectList.indexObjectList != null && indexObjectList.indexObjectList.Count > 0)
                {
                    indexObject = indexObjectList.indexObjectList.Find(obj => obj.AttrIndex.Equals(index));
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetIndexObject");
            }

            return indexObject;

        }

        public IndexSubObject GetIndexSubObject(string subIndex, object indexSubObjectList)
        {
            IndexSubObject subIndexObject = null;
            try
            {
                if (indexSubObjectList is IndexSubObjectArray)
                {
                    IndexSubObjectArray subObjectArray = (IndexSubObjectArray)indexSubObjectList;
                    if (!subIndex.Equals(string.Empty))
                    {
                        if (subObjectArray != null && subObjectArray.subObjectRecordArray.Count > 0)
                        {
                            subIndexObject = subObjectArray.subObjectRecordArray.Find(obj => obj.attrSubIndex.Equals(subIndex));
                        }
                    }
                }
                else if (indexSubObjectList is IndexSubObjectRecord)
                {
                    IndexSubObjectRecord subObjectRecord = (IndexSubObjectRecord)indexSubObjectList;
                    if (!subIndex.Equals(string.Empty))
                    {
                        if (subObjectRecord != null && subObjectRecord.subObjectRecordList.Count > 0)
                        {
                            subIndexObject = subObjectRecord.subObjectRecordList.Find(obj => obj.attrSubIndex.Equals(subIndex));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetIndexSubObject");
            }

            return subIndexObject;

        }

        public LxdObject GetIndexObjectSubObject(string strIndex, IndexObjectList indexObjectList)
        {
            LxdObject lxdObject = null;
            try
            {
                // The address must hold a colon. Only the parts before and after the first colon
                // are used, so "2000:4" means index "2000" and subindex "4".
                if (!string.IsNullOrEmpty(strIndex) && strIndex.Contains(":"))
                {
                    string index = strIndex.Split(':')[0];
                    string subIndex = strIndex.Split(':')[1];

                    // Subindex 0 is the object itself. When the object has neither type nor
                    // parameter type, a record entry with subindex 0 is used, or the record's
                    // subindex-zero name is turned into an UNSIGNED_8 linear value.
                    if (subIndex.Equals("0"))
                    {
                        lxdObject = GetIndexObject(index, indexObjectList);

                        if (lxdObject != null && lxdObject.parameterType == null && lxdObject.dataType == null)
                        {
                            IndexObject indexObject = (IndexObject)lxdObject as IndexObject;
                            if (indexObject != null)
                            {
                                if (indexObject.SubIndexObjectRecord != null)
                                {
                                    if (indexObject.SubIndexObjectRecord.subObjectRecordList != null)
                                    {
                                        if (indexObject.SubIndexObjectRecord.subObjectRecordList.Count > 0)
                                        {
                                            LxdObject lxdObjectZero = GetIndexSubObject(subIndex, indexObject.SubIndexObjectRecord);
                                            if (lxdObjectZero != null)
                                            {
                                                lxdObject = lxdObjectZero;
                                            }
                                            else
                                            {
                                                if (indexObject.SubIndexObjectRecord.subObjectZeroName != null)
                                                {
                                                    lxdObjectZero = indexObject.SubIndexObjectRecord.subObjectZeroName;
                                                    lxdObjectZero.InnerValue = CommonUtility.GetLocalisedStringForRID(indexObject.SubIndexObjectRecord.subObjectZeroName.AttrRid, indexObject.SubIndexObjectRecord.subObjectZeroName.InnerValue);

                                                    ParameterType paramType = new ParameterType();
                                                    paramType.AttrValue = ParameterTypes.LinearValue;
                                                    lxdObjectZero.parameterType = paramType;

                                                    DataType datatype = new DataType();
                                                    datatype.ArrValue = GCIParameterDataType.UNSIGNED_8;
                                                    lxdObjectZero.dataType = datatype;
                                                    lxdObject = lxdObjectZero;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Any result still without a data type gets UNSIGNED_8 with byte length 0,
                        // so callers can always read dataType.ArrValue.
                        if (lxdObject != null && lxdObject.dataType == null)
                        {
                            lxdObject.dataType = new DataType { ArrValue = GCIParameterDataType.UNSIGNED_8, attrByteLength = 0 };
                        }


                    }
                    else
                    {
                        //handling GetIndexSubObject
                        IndexObject indexObject1 = GetIndexObject(index, indexObjectList);
                        if (indexObject1 != null && indexObject1.SubIndexObjectRecord != null && indexObject1.SubIndexObjectRecord.subObjectRecordList != null && indexObject1.SubIndexObjectRecord.subObjectRecordList.Count > 0)
                        {
                            lxdObject = GetIndexSubObject(subIndex, indexObject1.SubIndexObjectRecord);
                            if (lxdObject != null && lxdObject.dataType == null)
                            {
                                lxdObject.dataType = new DataType { ArrValue = GCIParameterDataType.UNSIGNED_8, attrByteLength = 0 };
                            }
                        }
                        else if (indexObject1 != null && indexObject1.SubIndexObjectArray != null && indexObject1.SubIndexObjectArray.subObjectRecordArray != null && indexObject1.SubIndexObjectArray.subObjectRecordArray.Count > 0)
                        {
                            // Array elements carry little metadata of their own. Type, scaling,
                            // limits, unit, access and text lists are copied from the parent
                            // index, and the parent's default is used only when the element has
                            // none.
                            lxdObject = GetIndexSubObject(subIndex, indexObject1.SubIndexObjectArray);
                            if (indexObject1.parameterType != null)
                            {
                                lxdObject.parameterType = indexObject1.parameterType;
                            }

                            if (indexObject1.dataType != null)
                            {
                                lxdObject.dataType = indexObject1.dataType;
                            }

                            if (indexObject1.displayFactor != null)
                            {
                                lxdObject.displayFactor = indexObject1.displayFactor;
                            }

                            if (indexObject1.limits != null)
                            {
                                lxdObject.limits = indexObject1.limits;
                            }

                            if (indexObject1.defaultValue != null && lxdObject.defaultValue == null)
                            {
                                lxdObject.defaultValue = indexObject1.defaultValue;
                            }

                            if (indexObject1.unit != null)
                            {
                                lxdObject.unit = indexObject1.unit;
                            }

                            if (indexObject1.attributes != null)
                            {
                                lxdObject.attributes = indexObject1.attributes;
                            }

                            if (indexObject1.GetSelectTextList() != null && indexObject1.GetSelectTextList().selectText.Count != 0)
                            {
                                lxdObject.selectList = indexObject1.GetSelectTextList();
                            }
                            if (indexObject1.GetBitTextList() != null && indexObject1.GetBitTextList().bitText.Count != 0)
                            {
                                lxdObject.bitTextList = indexObject1.GetBitTextList();
                            }

                            int inx;

                            // Array subindexes are 1-based: subindex 3 takes the name resource of
                            // element 2. The check allows any subindex up to the element count.
                            if (int.TryParse(subIndex, out inx) && indexObject1.SubIndexObjectArray.subObjectRecordArray.Count >= inx)
                            {
                                lxdObject.InnerValue = CommonUtility.GetLocalisedStringForRID(indexObject1.SubIndexObjectArray.subObjectRecordArray.ElementAt(Convert.ToInt32(subIndex) - 1).AttrRid, lxdObject.InnerValue);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetIndexObjectSubObject");
            }

            return lxdObject;

        }

        public Errors GetErrorObject(string errorNumber, ErrorList errorList)
        {
            Errors error = null;
            try
            {
                if (errorList != null && errorList.errors != null && errorList.errors.Count > 0)
                {
                    if (!string.IsNullOrEmpty(errorNumber))
                    {
                        error = errorList.errors.Find(obj => obj.number.Equals(errorNumber));
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetErrorObject");
            }

            return error;
        }
        public Errors GetErrorObjectFromRID(string errorRID, ErrorList errorList)
        {
            Errors error = null;
            try
            {
                if (errorList != null && errorList.errors != null && errorList.errors.Count > 0)
                {
                    if (!string.IsNullOrEmpty(errorRID))
                    {
                        error = errorList.errors.Find(obj => obj.RID.Equals(errorRID));
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetErrorObjectFromRID");
            }

            return error;
        }
        /// <summary>
        /// Reads the value of parameter.
        /// </summary>
        /// <returns>The value of parameter.</returns>
        /// <param name="parameterIndexSubIndex">Parameter index sub index.</param>
        public T ReadValueOfParameter<T>(string parameterIndexSubIndex)
        {
            object underlyingType = default(T);

            try
            {
                // readSingleParameter is async void and is not awaited, so the value returned is
                // the cached actualValue and not the result of this read.
                readSingleParameter(parameterIndexSubIndex);
                if (connectedDrive?.DriveDescription?.IndexObjectList != null)
                {
                    LxdObject lxdObject = GetIndexObjectSubObject(parameterIndexSubIndex, connectedDrive.DriveDescription.IndexObjectList);
                    if (lxdObject != null)
                    {
                        underlyingType = lxdObject.actualValue;

                    }
                }

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ReadValueOfParameter");
            }
            // The cast uses the stored object as is. When nothing was found, the result is
            // default(T).
            return (T)underlyingType;
        }
        /// <summary>
        /// Reads the complete dictionary drive (Internally executes ReadValueOfParameter Function to get the actual value)
        /// </summary>
        /// <returns>The value of parameter as a String.</returns>
        /// <param name="parameterIndexSubIndex">Parameter index sub index.</param>
        public string ReadModifiedValueOfParameter<T>(string parameterIndexSubIndex)
        {
            object actualValue = default(T);

            try
            {
                // In simulation or GDC-file mode nothing is read from the drive; only the loaded
                // description values are used.
                if (!ApplicationUtility.IsSimulationInProgress && !ApplicationUtility.IsGDCFileOptionSelected)
                {
                    readSingleParameter(parameterIndexSubIndex);
                }
                if (connectedDrive?.DriveDescription?.IndexObjectList != null)
                {
                    LxdObject lxdObject = GetIndexObjectSubObject(parameterIndexSubIndex, connectedDrive.DriveDescription.IndexObjectList);
                    if (lxdObject != null)
                    {
                        if (!ApplicationUtility.IsSimulationInProgress && !ApplicationUtility.IsGDCFileOptionSelected)
                        {
                            if (lxdObject.actualValue != null)
                            {
                                actualValue = lxdObject.actualValue;
                            }
                        }
                        else if (ApplicationUtility.IsSimulationInProgress || ApplicationUtility.IsGDCFileOptionSelected)
                        {
                            // Offline fallback order: the loaded value first, then the description
                            // default, then the localised "unknown" text.
                            if (lxdObject.actualValue != null)
                            {
                                actualValue = lxdObject.actualValue;
                            }
                            else
                            {
                                if (lxdObject.defaultValue == null)
                                {
                                    actualValue = LocalisedString.TXT_UNKNOWN;
                                }
                                else
                                {
                                    actualValue = lxdObject.defaultValue.attrValue;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ReadModifiedValueOfParameter");
            }
            // The value comes back as text whatever T is; T only decides the starting default.
            if (actualValue == null)
            {
                return null;
            }
            else
            {
                return actualValue.ToString();
            }
        }

        /// <summary>
        /// Gets the drive information from the connected Drive.(Use ReadValueOfParameter function with correct index and sub index to get the drive information.
        /// </summary>
        /// <returns>The drive info.</returns>
        public List<string> GetDriveInfo(DriveModel drive)
        {
            List<string> driveInfo = new List<string>();
            driveInfo.Add(drive.Name);
            driveInfo.Add(drive.ProductName);
            if (drive.DeviceType == DeviceType.i500)
            {
                // The order of entries is fixed: name, product, then the parameter values. The
                // receiving screen presumably relies on the positions.
                driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:1"));
                string snrInfo = DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:2");
                string version = DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:5");
                string powerSupplyInformation = "";
                // Only version strings of at least 10 characters are inspected. Character 6 is a
                // class marker (c or C suppresses the supply text) and character 9 selects the
                // supply: '0' gives EU/50Hz, '1' gives US/60Hz, anything else adds nothing.
                if (version != null && version.Length >= 10)
                {

                    char deviceClaass = version[6];
                    char pwrSupplyInfo = version[9];
                    if (deviceClaass != 'c' && deviceClaass != 'C')
                    {
                        if (pwrSupplyInfo == '0')
                        {
                            powerSupplyInformation = "EU/50Hz";
                        }
                        else if (pwrSupplyInfo == '1')
                        {
                            powerSupplyInformation = "US/60Hz";
                        }

                    }

                }

                if (!string.IsNullOrEmpty(powerSupplyInformation))
                {
                    // The supply text is appended to the serial-number entry after a line break
                    // rather than added as its own list item, so the list keeps the same length.
                    driveInfo.Add(snrInfo + "<br>" + powerSupplyInformation);
                }
                else
                {
                    driveInfo.Add(snrInfo);
                }
                driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:4"));
                driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:11"));
                driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:12"));
                driveInfo.Add("<br><br>" + drive.UpdatePackageMessage.ToString());
            }
            else if (drive.DeviceType == DeviceType.i900)
            {
                driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:1"));
                driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:2"));
                driveInfo.Add(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2000:4"));
                driveInfo.Add("<br><br>" + drive.UpdatePackageMessage.ToString());
            }


            return driveInfo;
        }

        /// <summary>
        /// Gets the Simulation drive information from the connected Drive.(Use ReadValueOfParameter function with correct index and sub index to get the drive information.
        /// </summary>
        /// <returns>The drive info.</returns>
        public List<string> GetGDCFileDriveInfo(DriveModel drive)
        {
            List<string> driveInfo = new List<string>();
            driveInfo.Add(drive.Name);
            driveInfo.Add(drive.ProductName);
            if (drive.DeviceType == DeviceType.i500)
            {
                // Values come straight from the loaded description; nothing is read from a drive.
                if (connectedDrive?.DriveDescription?.IndexObjectList != null)
                {
                    driveInfo.Add(GetIndexObjectSubObject("2000:1", connectedDrive.DriveDescription.IndexObjectList)?.actualValue?.ToString());
                    string snrInfo = GetIndexObjectSubObject("2000:2", connectedDrive.DriveDescription.IndexObjectList)?.actualValue?.ToString();
                    string version = GetIndexObjectSubObject("2000:5", connectedDrive.DriveDescription.IndexObjectList)?.actualValue?.ToString();
                    string powerSupplyInformation = "";

                    // Same position rules as GetDriveInfo, with a null check because offline
                    // values may be missing.
                    if (version != null && version.Length >= 10)
                    {
                        char deviceClaass = version[6];
                        char pwrSupplyInfo = version[9];
                        if (deviceClaass != 'c' && deviceClaass != 'C')
                        {
                            if (pwrSupplyInfo == '0')
                            {
                                powerSupplyInformation = "EU/50Hz";
                            }
                            else if (pwrSupplyInfo == '1')
                            {
                                powerSupplyInformation = "US/60Hz";
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(powerSupplyInformation))
                    {
                        driveInfo.Add(snrInfo + "<br>" + powerSupplyInformation);
                    }
                    else
                    {
                        driveInfo.Add(snrInfo);
                    }
                    driveInfo.Add(GetIndexObjectSubObject("2000:4", connectedDrive.DriveDescription.IndexObjectList)?.actualValue?.ToString());
                    driveInfo.Add(GetIndexObjectSubObject("2000:11", connectedDrive.DriveDescription.IndexObjectList)?.actualValue?.ToString());
                    driveInfo.Add(GetIndexObjectSubObject("2000:12", connectedDrive.DriveDescription.IndexObjectList)?.actualValue?.ToString());
                }
            }
            else if (drive.DeviceType == DeviceType.i900)
            {
                driveInfo.Add(GetIndexObjectSubObject("2000:1", connectedDrive.DriveDescription.IndexObjectList)?.actualValue?.ToString());
                driveInfo.Add(GetIndexObjectSubObject("2000:2", connectedDrive.DriveDescription.IndexObjectList)?.actualValue?.ToString());
                driveInfo.Add(GetIndexObjectSubObject("2000:4", connectedDrive.DriveDescription.IndexObjectList)?.actualValue?.ToString());
            }


            return driveInfo;
        }

        /// <summary>
        /// Writes the value of parameter.
        /// </summary>
        /// <param name="address">Address.</param>
        /// <param name="value">Value.</param>
        public async Task<bool> WriteParameterValue(string address, object value)
        {
            bool isError = false;
            try
            {
           
                // Only an address in "index:subindex" form is written. Any other form returns
                // false without touching the drive.
                if (address.Split(':').Length == 2)
                {

                    DataType dataType = null;
                    LxdObject thelxdObjectOne = GetIndexObjectSubObject(address, connectedDrive.DriveDescription.IndexObjectList);
                    if (thelxdObjectOne != null)
                    {
                        dataType = thelxdObjectOne.dataType;
                    }
                    if (dataType != null)
                    {
                        // Offline modes only update the in-memory value and report success.
                        if (ApplicationUtility.IsSimulationInProgress || ApplicationUtility.IsGDCFileOptionSelected)
                        {
                          
                            thelxdObjectOne.actualValue = value;
                            MessagingCenter.Send<DriveService, string>(this, "UPDATE_PARAMETER_VALUE", address);
                            isError = true;
                        }
                        else
                        {
                            string[] addresses = address.Split(':');
                            // The write counts as succeeded when this call returns false. The
                            // method's result is the reverse: true means the write went through.
                            if (!await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, addresses[0], addresses[1], value.ToString(), GCIParameterDataType.NONE, "", false))
                            {
                                // For indexes 203D, 203E and 203F the cached value is not updated
                                // after a successful write, but listeners are still notified.
                                if (!addresses[0].Equals("203D") && !addresses[0].Equals("203E") && !addresses[0].Equals("203F"))
                                {
                                    thelxdObjectOne.actualValue = value;
                                }
                                MessagingCenter.Send<DriveService, string>(this, "UPDATE_PARAMETER_VALUE", address);
                                isError = true;
                            }
                            else
                            {
                                isError = false;
                            }
                        }
                    }

                }
                // Despite its name, isError is true when the value was written.
                return isError;
              
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "WriteParameterValue");
                return false;
            }
        }

        /// <summary>
        /// Gets the active bit values from the decimal value.
        /// </summary>
        /// <returns>The active bit values.</returns>
        /// <param name="value">Value.</param>
        public int[] GetActiveBitValues(ulong value)
        {
            // BitConverter yields the bytes little-endian, so element 0 of the result is the least
            // significant bit, and the array always holds 64 entries. For value 5 the array starts
            // 1, 0, 1 and the rest are 0.
            return new BitArray(BitConverter.GetBytes(value))
            .Cast<bool>()
            .Select(bit => bit ? 1 : 0)
            .ToArray();
        }

        public async Task GetDiagnosisCauseData()
        {
            try
            {
                if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
                {
                    await readBlockofParameter(connectedDrive.DriveDescription.IndexObjectList, DiagnosisCauseModel.parameterIndexList);
                    DiagnosisCauseModel causeModel = new DiagnosisCauseModel();
                    causeModel.SetData();
                    MessagingCenter.Send<DriveService, DiagnosisCauseModel>(this, "DIAGNOSIS_CAUSE_DATA_RECEIVED", causeModel);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetDiagnosisCauseData");
            }
        }

        /// <summary>
        /// Gets the parameter group list.(Through Event Handler directly the corresponding view will be updated with the data)
        /// </summary>
        /// <param name="selectedIndex">Selected index.</param>
        public void GetParameterGroupList(string selectedIndex)
        {
            try
            {
                if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
                {
                    ParameterGroupListModel paraGroupListModel = new ParameterGroupListModel();
                    paraGroupListModel.SetData(selectedIndex);
                    // "-1" asks for the top-level group list; any other index asks for that
                    // group's sub list.
                    if (selectedIndex.Equals("-1"))
                    {
                        MessagingCenter.Send<DriveService, ParameterGroupListModel>(this, "UPDATE_PARAMETER_LIST_PAGE", paraGroupListModel);
                    }
                    else
                    {
                        MessagingCenter.Send<DriveService, ParameterGroupListModel>(this, "UPDATE_PARAMETER_SUB_LIST_PAGE", paraGroupListModel);
                    }

                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetParameterGroupList");
            }
        }

        public bool ShouldPollForDiagnosisData
        {
            get
            {
                return shouldPollForDiagnosisData;
            }

            set
            {
                shouldPollForDiagnosisData = value;
                // Turning diagnosis polling off while the timer runs switches it to keep-alive
                // polling instead of stopping it, so the connection keeps being read.
                if (shouldPollForDiagnosisData == false && isPollingStared == true)
                {
                    DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.KeepAlive);
                }
            }
        }

        public bool IsDriveDiscoveryInProgress
        {
            get
            {
                return isDriveDiscoveryInProgress;
            }
        }

        /// <summary>
        /// Sets the parameter list values.(Through Event Handler directly the corresponding view will be updated with the data)
        /// </summary>
        /// <param name="parameterGroupModel">Parameter group model.</param>
        /// <param name="subMenuIndex">Sub menu index.</param>
        /// <param name="subSubMenuIndex">Sub sub menu index.</param>
        /// <param name="isGetAllObjects">If set to <c>true</c> is get all objects.</param>
        public void SetParameterListValues(ParameterGroupModel parameterGroupModel, string subMenuIndex, string subSubMenuIndex, bool isGetAllObjects)
        {
            try
            {
                if (parameterGroupModel == null)
                    parameterGroupModel = new ParameterGroupModel();

                // When the current submenu has no sub-submenus, "-1" is passed in place of the
                // sub-submenu index.
                if (subMenuIndex != string.Empty)
                {
                    if (ParameterGroupListModel.CurrentSubmenu?.subMenus != null && ParameterGroupListModel.CurrentSubmenu?.subMenus.Count > 0)
                    {
                        parameterGroupModel.SetData(subMenuIndex, subSubMenuIndex, isGetAllObjects);
                    }
                    else
                    {
                        parameterGroupModel.SetData(subMenuIndex, "-1", isGetAllObjects);
                    }
                }
                else
                {
                    parameterGroupModel.SetData(subMenuIndex, subSubMenuIndex, isGetAllObjects);
                }
                MessagingCenter.Send<DriveService, ParameterGroupModel>(this, "UPDATE_PARAMETER_GROUP_PAGE", parameterGroupModel);
                // The model is kept so the ParameterList polling type can refresh its addresses on
                // each tick.
                dsParameterGroupModel = parameterGroupModel;
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "SetParameterListValues");
            }
        }

        /// <summary>
        /// Sets the index of the selected parameter.
        /// </summary>
        /// <param name="parameterIndex">Parameter index.</param>
        /// <param name="paraType">Para type.</param>
        /// <param name="dataModel">Data model.</param>
        public void SetSelectedParameterIndex(string parameterIndex, ParameterTypes paraType, out object dataModel)
        {
            dataModel = null;

            try
            {
                // Parameter types not listed here leave dataModel null.
                switch (paraType)
                {
                    case ParameterTypes.AllowedValueList:
                        ParameterAllowedValueListModel parameterAllowedValueListModel = new ParameterAllowedValueListModel();
                        parameterAllowedValueListModel.SetData(parameterIndex);
                        dataModel = parameterAllowedValueListModel;
                        break;
                    case ParameterTypes.BitField:
                        ParameterBitFieldListModel parameterBitFieldListModel = new ParameterBitFieldListModel();
                        parameterBitFieldListModel.SetData(parameterIndex);
                        dataModel = parameterBitFieldListModel;
                        break;
                    case ParameterTypes.LinearValue:
                        ParameterSetLinearValueModel parameterSetLinearValueModel = new ParameterSetLinearValueModel();
                        parameterSetLinearValueModel.SetData(parameterIndex);
                        dataModel = parameterSetLinearValueModel;
                        break;
                    case ParameterTypes.IPv4Address:
                        ParameterSetIPv4Model parameterSetIPv4Model = new ParameterSetIPv4Model();
                        parameterSetIPv4Model.SetData(parameterIndex);
                        dataModel = parameterSetIPv4Model;
                        break;
                    case ParameterTypes.String:
                        ParameterSetTextModel parameterSetTextModel = new ParameterSetTextModel();
                        parameterSetTextModel.SetData(parameterIndex);
                        dataModel = parameterSetTextModel;
                        break;
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "SetSelectedParameterIndex");
            }
        }

        /// <summary>
        /// Starts the polling.(Client need to set proper polling type to poll the data for corresponding diagnosis page)
        /// </summary>
        public void StartPollingForType(PollingType type)
        {
            try
            {

                // Keep-alive counters are reset only on a real change of polling type: entering
                // keep-alive turns throttling on, leaving it turns throttling off.
                if (currentPollingType != type)
                {
                    if (type == PollingType.KeepAlive)
                    {
                        keepalivepollingstatus = true;
                        keepaliveiteration = 0;
                    }
                    else
                    {

                        if (currentPollingType == PollingType.KeepAlive)
                        {
                            keepalivepollingstatus = false;
                            keepaliveiteration = 0;
                        }

                    }
                }
                currentPollingType = type;
                startPolling();
                // Only one timer is started per connection. Later calls just change the type, and
                // offline modes never start one.
                if (isPollingStared == false && !ApplicationUtility.IsSimulationInProgress && !ApplicationUtility.IsGDCFileOptionSelected)
                {
                    isPollingStared = true;
                    shouldPollForDiagnosisData = true;
                    pollOnlineValues();
                }


            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "StartPollingForType");
            }
        }

        /// <summary>
        /// Resets the error.
        /// </summary>
        public async Task<bool> ResetError()
        {
            
            try
            {
                // Writing 1 to 2822:3 requests the error reset; the result is true when the write
                // succeeded.
                return await WriteParameterValue("2822:3", 1);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ResetError");
            }
            return false;
        }
        /// <summary>
        /// Enables the controller.
        /// </summary>
        public async Task<bool> EnableController()
        {
            try
            {
                // Writing 1 to 2822:1 enables the controller; the result is true when the write
                // succeeded.
                return await WriteParameterValue("2822:1", 1);
               
                
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "EnableController");
            }
            return false;
        }
        #endregion Methods
        #endregion Drive Discovery

        #region Drive Connectivity
        #region Methods
        /// <summary>
        /// Initialize.
        /// </summary>
        private void initialize()
        {
            this.communicationService = CommunicationService.CommunicationServiceInstance;
            this.esdcpService = ESDCPService.ESDCPServiceInstance;
        }

        private async void startManualDriveDiscovery(String manualIpAddress)
        {
            List<DriveModel> listManualIPDrives = new List<DriveModel>();
            communicationService.DisconnectFromDrive();
            LoadDriveListForAndroid(ConnectType.Connected);
            if (!string.IsNullOrEmpty(manualIpAddress))
            {
                isDriveDiscoveryInProgress = true;
                // Identification of a typed-in address gets 3 seconds. After a timeout, a
                // cancelled search returns silently; otherwise an empty list is reported.
                int timeout = 3000; // Wait 3 seconds
                Task<DriveModel> task = this.getDriveInfo(manualIpAddress);

                if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
                {
                    DriveModel DriveModel = await task;
                    if (DriveModel != null)
                        listManualIPDrives.Add(DriveModel);
                }
                else
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                }
            }

            DriveService.DriveServiceInstance.DiscoveredDriveList = listManualIPDrives;
            MessagingCenter.Send<DriveService, List<DriveModel>>(this, "DEVICE_DETECTION_COMPLETED", listManualIPDrives);
            this.isDriveDiscoveryInProgress = false;
        }

        public void LoadDriveListForAndroid(ConnectType connectType)
        {
            // Only Android loads the offline package lists here, and only when they are not loaded
            // yet.
            if (Device.RuntimePlatform == "Android")
            {
                switch (connectType)
                {
                    case ConnectType.Connected:
                        if (DriveService.DriveServiceInstance.OfflineDrivesDetails == null || DriveService.DriveServiceInstance.OfflineDrivesDetails.Count == 0)
                        {
                            List<OfflineDriveDetails> OfflineDrivesDetails = OfflineDriveDetails.GetOfflineDriveList();
                            DriveService.DriveServiceInstance.OfflineDrivesDetails = OfflineDrivesDetails;
                        }
                        break;
                    case ConnectType.Simulated:
                        if (DriveService.DriveServiceInstance.SimulatedDrivesDetails == null || DriveService.DriveServiceInstance.SimulatedDrivesDetails.Count == 0)
                        {
                            List<OfflineDriveDetails> SimulatedDrivesDetails = OfflineDriveDetails.GetSimulatedDriveList();
                            DriveService.DriveServiceInstance.SimulatedDrivesDetails = SimulatedDrivesDetails;
                        }
                        break;
                    case ConnectType.GDCFile:
                        if (DriveService.DriveServiceInstance.OfflineDrivesDetails == null || DriveService.DriveServiceInstance.OfflineDrivesDetails.Count == 0)
                        {
                            List<OfflineDriveDetails> OfflineDrivesDetails = OfflineDriveDetails.GetOfflineDriveList();
                            DriveService.DriveServiceInstance.OfflineDrivesDetails = OfflineDrivesDetails;
                        }
                        break;

                }
            }
        }

        private void stopDriveDiscovery()
        {
            communicationService.OnNotifyDriveFound -=
            new CommunicationService.NotifyDriveFound(communicationService_OnNotifyDriveFound);

            communicationService.OnNotifyDriveListenCompleted -=
                new CommunicationService.NotifyDriveListenCompleted(communicationService_OnNotifyDriveListenCompleted);

            // A running recognition task is cancelled; it ends at its next cancellation check.
            if (taskRecognizeDrives != null && taskRecognizeDrives.Status != TaskStatus.RanToCompletion)
            {
                cancelDriveRecognitionThread?.Cancel();
            }

            communicationService.MaxRetryCount = 3;
            // The drives found so far are always reported, even when recognition was cut short.
            MessagingCenter.Send<DriveService, List<DriveModel>>(this, "DEVICE_DETECTION_COMPLETED", detectedDrives);
        }

        private void startDriveRecognition(ESDCPIdentity identity)
        {

            if (cancelDriveRecognitionThread == null)
            {
                cancelDriveRecognitionThread = new CancellationTokenSource();
            }

            LoadDriveListForAndroid(ConnectType.Connected);
            // The first answer ends the in-progress state, while identification of the answering
            // drives continues in the background.
            isDriveDiscoveryInProgress = false;

            if (identity != null)
            {
                string ipAddress = identity.GetIPAddress();
                // Each address is identified once per search, however many times it answers.
                if (!this.ResponseIPAddresses.Contains(ipAddress))
                {
                   
                    this.ResponseIPAddresses.Add(ipAddress);
                    CommonUtility.PrintLog("DRIVEDISCOVERY", "Adding IP: " + ipAddress, "startDriveRecognition");
                    IPAddressesInQueue.Enqueue(ipAddress);
                    DriveModel drive = detectedDrives.Find(driveObj => driveObj.IpAddress.Equals(ipAddress));

                    if (drive == null)
                    {
                        try
                        {
                            // One task drains the queue. Addresses that arrive while it runs are
                            // enqueued and picked up by the same loop; a new task is started only
                            // when none is running.
                            if (taskRecognizeDrives == null || taskRecognizeDrives.Status == TaskStatus.RanToCompletion)
                            {
                                taskRecognizeDrives = Task.Run(async () =>
                                {
                                    try
                                    {
                                        
                                            if (cancelDriveRecognitionThread.IsCancellationRequested)
                                            {
                                            
                                                cancelDriveRecognitionThread.Token.ThrowIfCancellationRequested();
                                            }
                                    
                                        while (IPAddressesInQueue.Count > 0)
                                        {
                                            if (cancelDriveRecognitionThread.IsCancellationRequested)
                                            {                                    
                                                cancelDriveRecognitionThread.Token.ThrowIfCancellationRequested();
                                            }
                                            CommonUtility.PrintLog("DRIVEDISCOVERY", "IPAddressesInQueue Count: " + IPAddressesInQueue.Count, "startDriveRecognition");
                                            string currentIPAddress = IPAddressesInQueue.Dequeue();
                                            DriveModel DriveModel = null;
                                            CommonUtility.PrintLog("DRIVEDISCOVERY", "Getting Drive Info: " + currentIPAddress, "startDriveRecognition");
                                            DriveModel = await getDriveInfo(currentIPAddress);

                                            if (cancelDriveRecognitionThread.IsCancellationRequested)
                                            {
                                                throw new TaskCanceledException(taskRecognizeDrives);
                                            }

                                            // A drive is kept only if its address is still in the
                                            // response list when identification ends.
                                            if (DriveModel != null && ResponseIPAddresses.Contains(currentIPAddress))
                                            {
                                                detectedDrives.Add(DriveModel);
                                            }

                                            // Identification opens a connection, so it is closed
                                            // after each drive while ConnectedDrive is kept.
                                            DisconnectDrive(false);
                                        }
                                        taskRecognizeDrives = null;
                                    }

                                    catch (OperationCanceledException ex)
                                    {
                                        // After cancellation both fields are cleared, so the next
                                        // answer creates a new source and task.
                                        taskRecognizeDrives = null;
                                        cancelDriveRecognitionThread = null;
                                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "startDriveRecognition");
                                    }
                                }, cancelDriveRecognitionThread.Token);

                            }
                        }
                        catch (OperationCanceledException ex)
                        {
                            taskRecognizeDrives = null;
                            cancelDriveRecognitionThread = null;
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "startDriveRecognition");
                        }
                        catch (Exception ex)
                        {
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "startDriveRecognition");
                        }
                    }

                }
            }


        }


        private void communicationService_OnNotifyDriveFound(byte[] response)
        {

            try
            {
                if (response != null && esdcpService != null)
                {
                    ESDCPIdentity identity = esdcpService.ParseESDCPResponse(response);
                    startDriveRecognition(identity);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "communicationService_OnNotifyDriveFound");
            }

        }

        private void communicationService_OnNotifyDriveListenCompleted()
        {
            Task.Run(() =>
            {
                stopDriveDiscovery();
            });
        }

        private void communicationService_OnNotifyGCIResponse(byte[] response)
        {
            if (response != null && esdcpService != null)
            {
                esdcpService.ParseESDCPResponse(response);
            }

        }

        /// <summary>
        /// Gets the drive info.
        /// </summary>
        /// <returns>The drive info.</returns>
        private async Task<DriveModel> getDriveInfo(String ipAddress)
        {
            DriveModel driveDetails = null;
            driveDetails = await i500Identification.getDriveInfoI500(ipAddress, OfflineDrivesDetails);
            // i500 identification is tried first; i900 is tried when it gives no drive or no
            // product type.
            if(driveDetails == null || String.IsNullOrEmpty(driveDetails?.ProductType))
            {
                driveDetails = await i900Identification.getDriveInfoI900(ipAddress, OfflineDrivesDetails);
            }
            return driveDetails;
        }

        private void fillDriveDescriptionData(ConnectType type)
        {
            string documentDirectory = DependencyService.Get<IFileHandlerService>().GetRootFolderPath();
            string PackagesPathName = Path.Combine("LanrovelEngineeringPackages", "LanrovelPackages");

            string packageFilePath = null;
            switch (type)
            {
                case ConnectType.Connected:
                    packageFilePath = Path.Combine(PackagesPathName, connectedDrive.OfflineDriveDetails.PackageName);

                    break;
                case ConnectType.Simulated:

                    // On Android the simulated package is read from the cache folder as temp.LDP
                    // instead of the package folder.
                    if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        packageFilePath = Path.Combine(PackagesPathName, connectedDrive.OfflineDriveDetails.PackageName);
                    }
                    else if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                    {
                        packageFilePath = Path.Combine(DependencyService.Get<IFileHandlerService>().GetCacheFolderPath(), "temp.LDP");
                    }

                    break;
                case ConnectType.GDCFile:
                    packageFilePath = Path.Combine(PackagesPathName, connectedDrive.OfflineDriveDetails.PackageName);

                    break;

            }


            string destinationPath = Path.Combine(PackagesPathName, "Temp");
            // Each package is unpacked into the same Temp folder. The description is replaced only
            // if unpacking succeeds; otherwise the previous description stays.
            if (DependencyService.Get<IFileHandlerService>().UnzipLDPtoLXD(packageFilePath, destinationPath, true))
            {
                DriveDescription driveDrescription = new DriveDescription();
                string descriptionFilePath = Path.Combine(documentDirectory, destinationPath, connectedDrive.OfflineDriveDetails.DescriptionFileName);
                CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "Description file used : " + connectedDrive.OfflineDriveDetails.DescriptionFileName, "fillDriveDescriptionData");
                // Localised strings are always taken from the de-DE culture folder.
                string localizedFilePath = Path.Combine(documentDirectory, destinationPath, "Cultures", "de-DE", connectedDrive.OfflineDriveDetails.LocalisedDescriptionFileName);

                driveDrescription.LoadIndexObjectList(descriptionFilePath);
                driveDrescription.LoadErrorList(descriptionFilePath);
                driveDrescription.LoadMenuList(descriptionFilePath);
                driveDrescription.LoadIdentityList(descriptionFilePath);
                driveDrescription.LoadDescriptionInformation(descriptionFilePath);
                driveDrescription.LoadParameterAddressMappingList(descriptionFilePath);

                if (!string.IsNullOrEmpty(localizedFilePath))
                {
                    driveDrescription.LoadLocaleString(localizedFilePath);
                }
                this.connectedDrive.DriveDescription = driveDrescription;
                LxdObject objCommunicationParam = DriveServiceInstance.GetIndexObjectSubObject("2024:1", driveDrescription.IndexObjectList);
                // The flag is true when the description defines 2024:1.
                IsWithoutCommuParamExist = objCommunicationParam != null;
            }

        }

        private OfflineDriveDetails getOfflineDriveDetailsForConnectedDrive(List<OfflineDriveDetails> OfflineDrivesDetails, string productType, string driveVersion)
        {
            long onlineVersion;
            OfflineDriveDetails offlineDriveDetails = null;
            try
            {
                onlineVersion = long.Parse(driveVersion.Replace(".", string.Empty));
                if (OfflineDrivesDetails != null && OfflineDrivesDetails.Count > 0)
                {
                    // A package is only looked up while simulation is flagged; otherwise the
                    // method returns null even when the list is filled.
                    if (ApplicationUtility.IsSimulationInProgress)
                    {
                        // The first package wins when its encoded type matches case-insensitively
                        // and its dotted version has the same number. A package whose version does
                        // not parse as a number throws, and the catch below then returns null.
                        offlineDriveDetails = OfflineDrivesDetails.Find(obj => obj.Identity.lanrovelSoftwareIdentification.encodedType.Equals(productType, StringComparison.OrdinalIgnoreCase) && long.Parse(obj.Identity.lanrovelSoftwareIdentification.version.Replace(".", string.Empty)) == onlineVersion);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, driveVersion + " " + ex.Message, "getOfflineDriveDetailsForConnectedDrive");
            }
            return offlineDriveDetails;

        }

        private async void readSingleParameter(string parameterIndexSubIndex)
        {
            if (connectedDrive != null)
            {
                string[] indexSubIndex = new string[] { "", "" };
                // A bare index without a colon is read as subindex 0.
                if (parameterIndexSubIndex.Contains(":"))
                {
                    indexSubIndex = parameterIndexSubIndex.Split(':');
                }
                else
                {
                    indexSubIndex[0] = parameterIndexSubIndex;
                    indexSubIndex[1] = "0";
                }

                LxdObject lxdObject = null;
                if (connectedDrive.DriveDescription != null)
                {
                    lxdObject = GetIndexObjectSubObject(parameterIndexSubIndex, connectedDrive.DriveDescription.IndexObjectList);
                }

                if (lxdObject != null)
                {
                    try
                    {
                        lxdObject.actualValue = await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<object>(GCIRequestType.ReadParameter, indexSubIndex[0], indexSubIndex[1], "", GCIParameterDataType.NONE, "", false);
                        
                    }
                    catch (Exception e)
                    {
                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "readSingleParameter");
                        // Clears the reading flag so the poll loop is not blocked by a failed
                        // single read.
                        isParameterReadingInProgress = false;
                    }
                }
            }
        }

        public async Task readBlockofParameter(IndexObjectList objectList, string[] parameterList)
        {
            DriveCommunicationService driveCommService = DriveCommunicationService.SharedInstance;
            int pointer = 0;
            int maxNumberOfParameter = driveCommService.GetMaxReadWriteParamCount();
            try
            {
                isParameterReadingInProgress = true;
                List<GCIParameterBase> readParameters = new List<GCIParameterBase>();
                LxdObject[] lxdObjects = new LxdObject[parameterList.Length];
                List<string> parsedData = new List<string>();
                int objectCount = 0;
                for (int Counter = 0; Counter < parameterList.Length; Counter++)
                {
                    LxdObject lxdObject = GetIndexObjectSubObject(parameterList[Counter], objectList);
                    if (lxdObject != null)
                    {
                        // These data types (wider than the 4 value bytes of a block entry) are
                        // read with a single-parameter request and left out of the block request,
                        // so they never occupy a slot in parsedData.
                        switch (lxdObject.dataType.ArrValue)
                        {
                            case GCIParameterDataType.INTEGER_64:
                            case GCIParameterDataType.UNSIGNED_64:
                            case GCIParameterDataType.CHAR128:
                            case GCIParameterDataType.BITSET_32:
                            case GCIParameterDataType.OCTET_STRING:
                            case GCIParameterDataType.VISIBLE_STRING:
                                ReadValueOfParameter<object>(parameterList[Counter]);
                                continue;

                        }
                        readParameters.Add(new GCIReadParameter(parameterList[Counter], lxdObject.dataType.ArrValue, lxdObject.dataType.attrByteLength));
                        lxdObjects[objectCount++] = lxdObject;
                    }
                }
                // lxdObjects is trimmed to the entries actually queued for the block read. The
                // i-th parsed value then pairs with the i-th queued parameter, because 64-bit,
                // CHAR128 and BITSET_32 entries were read one by one and skipped.
                Array.Resize(ref lxdObjects, objectCount);

                // Parameters go out in batches of at most maxNumberOfParameter, and pointer
                // advances by that amount per batch. With a maximum of 10, the batches start at 0,
                // 10 and 20.
                int readCount = driveCommService.GetReadWriteParamCount(readParameters.Count, maxNumberOfParameter);
                for (int readIndex = 0; readIndex < readCount; readIndex++)
                {
                    GCIParameterBase[] readArray = null;
                    GCIParameterDataType[] dataTypeArray = null;
                    driveCommService.FillParamAndDataTypeArray(maxNumberOfParameter, readIndex, pointer, readParameters, ref readArray, ref dataTypeArray);

                    try
                    {
                        List<string> strData = null;
                        strData = await DriveCommunicationService.SharedInstance.ReadWriteBlockParameter<List<string>>(GCIRequestType.ReadBlockParameter, readArray, dataTypeArray);

                        if (strData != null)
                        {
                            parsedData.AddRange(strData);
                        }
                        else
                        {
                            // A failed batch keeps its places, so the later batches still pair
                            // with their own parameters and these are flagged below.
                            parsedData.AddRange(new string[readArray.Length]);
                        }
                    }
                    catch (Exception e)
                    {
                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "readBlockofParameter");
                        isParameterReadingInProgress = false;
                    }
                    pointer += maxNumberOfParameter;
                }

                for (int i = 0; i < objectCount; i++)
                {
                    // When no batch returned data at all, every queued object is flagged
                    // HasErrorWhileReading rather than keeping a stale value. Indexing parsedData
                    // with ElementAt assumes it holds at least objectCount entries; if it holds
                    // fewer, the outer catch ends the pairing.
                    if (parsedData != null && parsedData.Count > 0)
                    {
                        object data = parsedData.ElementAt(i);
                        if (data != null)
                        {
                            lxdObjects[i].actualValue = data;
                        }
                        else
                        {
                            lxdObjects[i].HasErrorWhileReading = true;
                        }
                    }
                    else
                    {
                        lxdObjects[i].HasErrorWhileReading = true;
                    }
                }

            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "readBlockofParameter");
                isParameterReadingInProgress = false;

            }
            // The reading flag is cleared on every exit path, because the poll loop and the
            // favourites busy-wait both skip or spin while it is set.
            isParameterReadingInProgress = false;

        }

        private void pollOnlineValues()
        {
            CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "Polling is started...", "pollOnlineValues");
            cancellationToken = null;
            cancellationToken = new CancellationTokenSource();
            bool continueTimer = true;
            // The timer fires every 500 ms on the UI thread and keeps running while the callback
            // returns true. Setting continueTimer to false is the only way it stops.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                try
                {
                    // A null source means polling was torn down elsewhere, so the timer ends
                    // itself and clears the polling state.
                    if (cancellationToken == null)
                    {
                        isParameterReadingInProgress = false;
                        isPollingStared = false;
                        continueTimer = false;
                        resetDiagnosisObjects();
                    }
                    else
                    {
                        // Cancellation is noticed on the next tick. The teardown in the catch
                        // below is what actually disconnects the drive, so a disconnect requested
                        // through the token happens up to 500 ms later.
                        cancellationToken.Token.ThrowIfCancellationRequested();
                        // Each tick starts a new read task without waiting for the previous one.
                        // Overlap is kept down only by the isParameterReadingInProgress check at
                        // the top of the read method.
                        Task.Run(async () =>
                        {
                            await readValuesAndUpdateDiagnosisUI();
                            
                            if (cancellationToken.IsCancellationRequested)
                            {
                                cancellationToken.Token.ThrowIfCancellationRequested();
                            }

                        }, cancellationToken.Token);

                    }

                }
                catch (OperationCanceledException ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message + " Polling stoped...", "pollOnlineValues");
                    isParameterReadingInProgress = false;
                    isPollingStared = false;
                    continueTimer = false;


                    CommunicationService.CommunicationServiceInstance.DisconnectFromDrive();

                    // A connect requested while polling was running is carried out here, after the
                    // old connection has been closed. ConnectToDrive leaves MakeConnection to this
                    // path whenever the token was still set.
                    if (isConnectButtonClicked)
                    {
                        Task.Run(async () =>
                        {
                            await MakeConnection();

                        });
                        isConnectButtonClicked = false;
                    }
                    // isResetConnectedDrive carries the caller's choice from DisconnectDrive or
                    // DisconnectFromDrive. It is set back to true so the next teardown clears the
                    // drive unless it is told otherwise.
                    if (isResetConnectedDrive)
                    {
                        this.ConnectedDrive = null;
                    }
                    isResetConnectedDrive = true;
                    resetDiagnosisObjects();
                    // Clearing the source marks polling as stopped. DisconnectDrive and
                    // ConnectToDrive test for null to decide whether to act directly or go through
                    // this timer.
                    cancellationToken = null;
                }

                catch (Exception ex)
                {
                    // Any other failure ends this timer and asks the device manager to restart
                    // polling for the same type. isPollingStared is cleared first so that the
                    // restart can create a new timer.
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message + " Polling stoped...", "pollOnlineValues");
                    isPollingStared = false;
                    DependencyService.Get<IDeviceManager>().StartPollingForType(currentPollingType);
                    isParameterReadingInProgress = false;
                    continueTimer = false;
                    resetDiagnosisObjects();
                }

               
                return continueTimer;
            });

        }

        private void resetDiagnosisObjects()
        {
            // The i500 summary builder's cached model is reset together with the page collections,
            // so the next build starts fresh.
            SmartKeyPad.Model.DiagnosisSummeryModel.i500DiagnosisSummaryBuilder.ResetDiagnosisSummaryModelInstance();
            ioModelCollection = null;
            fieldBusModelCollection = null;
            monitoringCounterModelCollection = null;
            processControlModelCollection = null;
            diagnosisSummaryModelCollection = null;
            logBookModelCollection = null;
        }
        public async Task readValuesAndUpdateDiagnosisUI()
        {
            if (isParameterReadingInProgress)
            {
                return;
            }
            // In keep-alive mode only every KEEPALIVEINTERVAL-th tick does any work. With the 500
            // ms timer and an interval of 2, the keep-alive parameter is read about once per
            // second.
            if (keepalivepollingstatus)
            {
                keepaliveiteration += 1;
                if (keepaliveiteration < KEEPALIVEINTERVAL)
                {
                    return;
                }
                else
                {
                    keepaliveiteration = 0;
                }
            }

            try
            {

                string[] params1 = null;
                lock (syncObject)
                {
                    if (OnlineParameter != null && OnlineParameter.Count > 0)
                    {
                        // Duplicates are removed under the lock so that a parameter added by
                        // several page models is read once per cycle.
                        OnlineParameter = OnlineParameter.Distinct().ToList<string>();
                        params1 = OnlineParameter.ToArray<string>();
                    }
                }

                if (params1 != null)
                {
                    if (connectedDrive != null)
                    {
                        // This block read is not awaited, so the page models built below may still
                        // see the previous cycle's values.
                        readBlockofParameter(connectedDrive.DriveDescription.IndexObjectList, params1);
                    }
                    else
                    {
                        return;
                    }
                }
                switch (currentPollingType)
                {
                    case PollingType.IO:
                        ioModelCollection = IOModel.Builder.Build();
                        OnlineParameter = ioModelCollection[0].OnlineParameter;
                        MessagingCenter.Send(this, "UPDATE_DIAGNOSIS_PAGE", ioModelCollection);
                        break;
                    case PollingType.Fieldbus:
                        fieldBusModelCollection = FieldBusModel.Builder.Build();
                        MessagingCenter.Send<DriveService, ObservableCollection<FieldBusModel>>(this, "UPDATE_DIAGNOSIS_PAGE", fieldBusModelCollection);
                        break;
                    case PollingType.MonitorCounter:
                        monitoringCounterModelCollection = MonitoringCounterModel.Builder.Build();
                        MessagingCenter.Send<DriveService, MonitoringCounterModel>(this, "UPDATE_DIAGNOSIS_PAGE", monitoringCounterModelCollection[0]);
                        break;
                    case PollingType.Process:
                        processControlModelCollection = ProcessControlModel.Builder.Build();
                        MessagingCenter.Send<DriveService, ProcessControlModel>(this, "UPDATE_DIAGNOSIS_PAGE", processControlModelCollection[0]);
                        break;
                    case PollingType.Summary:
                        diagnosisSummaryModelCollection = DiagnosisSummeryModel.Builder.Build();
                        MessagingCenter.Send<DriveService, DiagnosisSummeryModel>(this, "UPDATE_DIAGNOSIS_PAGE", diagnosisSummaryModelCollection[0]);
                        break;
                    case PollingType.Logbook:
                        await readBlockofParameter(connectedDrive.DriveDescription.IndexObjectList, LogBookModel.parameterIndexList);
                        logBookModelCollection = LogBookModel.Builder.Build();
                        // The logbook is sent only once the built collection holds as many entries
                        // as NumberOfLogBookMessages; the counter is then reset to 0.
                        if (logBookModelCollection != null && currentPollingType == PollingType.Logbook && LogBookModel.NumberOfLogBookMessages == logBookModelCollection.Count)
                        {
                            LogBookModel.NumberOfLogBookMessages = 0;
                            MessagingCenter.Send<DriveService, ObservableCollection<LogBookModel>>(this, "UPDATE_DIAGNOSIS_PAGE", logBookModelCollection);
                        }
                        break;
                    case PollingType.ParameterList:
                        if (dsParameterGroupModel != null && dsParameterGroupModel.AddressList != null)
                        {
                            dsParameterGroupModel.AddressList = dsParameterGroupModel.AddressList.Distinct().ToList<string>();
                            await readBlockofParameter(connectedDrive.DriveDescription.IndexObjectList, dsParameterGroupModel.AddressList.ToArray<string>());
                            dsParameterGroupModel.UpdateAllParameterValuesInList(dsParameterGroupModel.AddressList);
                            MessagingCenter.Send<DriveService, ParameterGroupModel>(this, "UPDATE_PARAMETER_GROUP_PAGE", dsParameterGroupModel);
                            MessagingCenter.Send<DriveService>(this, "UPDATED_ALL_PARAMETER_LIST");
                        }
                        break;
                    case PollingType.ManualControl:
                        // In manual control every processed tick writes an increasing counter to
                        // 2602:10. Ticks skipped by the reading guard or keep-alive throttling do
                        // not write.
                        incrementValue++;
                      
                        await DriveServiceInstance.WriteParameterValue("2602:10", incrementValue);

                        manualControlMainModelCollection = ManualControlMainModel.Builder.Build();
                        MessagingCenter.Send<DriveService, ManualControlMainModel>(this, "UPDATE_DIAGNOSIS_PAGE", manualControlMainModelCollection[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "readValuesAndUpdateDiagnosisUI");
            }
        }

        public void SetDiagnosisModelInSimulation(DiagnosisSummeryModel diagnosisSummeryModel)
        {
            MessagingCenter.Send<DriveService, DiagnosisSummeryModel>(this, "UPDATE_DIAGNOSIS_PAGE", diagnosisSummeryModel);
        }

        public void SetDiagnosisModelInSimulation(ManualControlMainModel manualControlMainModel)
        {
            MessagingCenter.Send<DriveService, ManualControlMainModel>(this, "UPDATE_DIAGNOSIS_PAGE", manualControlMainModel);
        }

        /// <summary>
        /// Clears the simulation state of the summary and manual-control models, if they have been
        /// built.
        /// </summary>
        public void ResetSpeedometerState()
        {
            if (diagnosisSummaryModelCollection != null && diagnosisSummaryModelCollection.Count > 0)
            {
                diagnosisSummaryModelCollection[0]?.ResetSimulateParameters();
            }

            if (manualControlMainModelCollection != null && manualControlMainModelCollection.Count > 0)
            {
                manualControlMainModelCollection[0]?.ResetSimulateParameters();
            }
        }

        #endregion Methods

        #region Diagnosis Model Operations
        #region Methods
        private void initializeDiagnosisObjects()
        {
            if (diagnosisSummaryModelCollection == null)
            {
                diagnosisSummaryModelCollection = new ObservableCollection<DiagnosisSummeryModel>();
            }
            if (monitoringCounterModelCollection == null)
            {
                monitoringCounterModelCollection = new ObservableCollection<MonitoringCounterModel>();
            }
            if (processControlModelCollection == null)
            {
                processControlModelCollection = new ObservableCollection<ProcessControlModel>();
            }
            if (ioModelCollection == null)
            {
                ioModelCollection = new ObservableCollection<IOModel>();
            }
            if (fieldBusModelCollection == null)
            {
                fieldBusModelCollection = new ObservableCollection<FieldBusModel>();
            }
        }

        /// <summary>
        /// Creates empty page collections and runs one poll cycle, so the pages have data as soon
        /// as they are shown.
        /// </summary>
        private async Task configureDiagnosisPagesOnDriveConnection()
        {
            initializeDiagnosisObjects();
            if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
            {
                await readValuesAndUpdateDiagnosisUI();
            }
        }
        /// <summary>
        /// StartPolling works based on polling type switch statement
        /// </summary>
        public async void startPolling()
        {
            CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "Diagnosis Tab : " + currentPollingType.ToString(), "startPolling");
            // Leaving the IO page turns off the summary model's Simulate flag.
            if (currentPollingType != PollingType.IO && diagnosisSummaryModelCollection?.Count > 0)
            {
                diagnosisSummaryModelCollection[0].Simulate = false;
            }
            try
            {
                // The read list is emptied before each page adds its own parameters, so a stale
                // page's parameters are not polled.
                if (OnlineParameter != null && OnlineParameter.Count > 0)

                {
                    OnlineParameter.Clear();
                }

                switch (currentPollingType)
                {

                    case PollingType.Summary:

                        if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
                        {
                            diagnosisSummaryModelCollection = DiagnosisSummeryModel.Builder.Build();
                            if (!ApplicationUtility.IsSimulationInProgress)
                            {
                                // The short delay before clearing Simulate lets the freshly built
                                // model settle. In simulation Simulate is left as built.
                                await Task.Delay(50);
                                diagnosisSummaryModelCollection[0].Simulate = false;
                            }

                            MessagingCenter.Send<DriveService, DiagnosisSummeryModel>(this, "UPDATE_DIAGNOSIS_PAGE", diagnosisSummaryModelCollection[0]);
                            OnlineParameter = diagnosisSummaryModelCollection?[0].DiagnosisOnlineParameter;
                        }
                        break;
                    case PollingType.MonitorCounter:
                        if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
                        {
                            await Task.Delay(50);
                            monitoringCounterModelCollection = MonitoringCounterModel.Builder.Build();
                            MessagingCenter.Send<DriveService, MonitoringCounterModel>(this, "UPDATE_DIAGNOSIS_PAGE", monitoringCounterModelCollection[0]);
                            OnlineParameter = monitoringCounterModelCollection[0].OnlineParameter;
                        }
                        break;
                    case PollingType.Process:
                        if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
                        {
                            await Task.Delay(50);
                            processControlModelCollection = ProcessControlModel.Builder.Build();
                            MessagingCenter.Send<DriveService, ProcessControlModel>(this, "UPDATE_DIAGNOSIS_PAGE", processControlModelCollection[0]);
                            OnlineParameter = processControlModelCollection[0].ProcessControllerOnlineParameter;
                        }
                        break;
                    case PollingType.IO:

                        if (connectedDrive != null)
                        {
                            await Task.Delay(50);
                            ioModelCollection = IOModel.Builder.Build();
                            MessagingCenter.Send<DriveService, ObservableCollection<IOModel>>(this, "UPDATE_DIAGNOSIS_PAGE", ioModelCollection);
                            OnlineParameter = ioModelCollection[0].OnlineParameter;
                        }
                        break;
                    case PollingType.Fieldbus:
                        if (connectedDrive != null)
                        {
                            await Task.Delay(50);
                            fieldBusModelCollection = FieldBusModel.Builder.Build();
                            MessagingCenter.Send<DriveService, ObservableCollection<FieldBusModel>>(this, "UPDATE_DIAGNOSIS_PAGE", fieldBusModelCollection);
                            OnlineParameter = fieldBusModelCollection[0].FieldbusOnlineParameter;
                        }
                        break;
                    case PollingType.Logbook:
                        if (connectedDrive == null)
                        {
                            break;
                        }

                        // Online, the logbook is not built here; the poll loop reads
                        // LogBookModel.parameterIndexList and builds it on a later tick.
                        if (ApplicationUtility.IsSimulationInProgress || ApplicationUtility.IsGDCFileOptionSelected)
                        {
                            logBookModelCollection = LogBookModel.Builder.Build();
                            MessagingCenter.Send<DriveService, ObservableCollection<LogBookModel>>(this, "UPDATE_DIAGNOSIS_PAGE", logBookModelCollection);
                        }
                        else
                        {
                            MessagingCenter.Send<DriveService, ObservableCollection<LogBookModel>>(this, "UPDATE_DIAGNOSIS_PAGE", logBookModelCollection);
                        }

                        break;
                    case PollingType.ManualControl:
                        if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
                        {
                            manualControlMainModelCollection = ManualControlMainModel.Builder.Build();
                            if (!ApplicationUtility.IsSimulationInProgress)
                            {
                                await Task.Delay(50);
                                manualControlMainModelCollection[0].Simulate = false;
                            }
                            MessagingCenter.Send<DriveService, ManualControlMainModel>(this, "UPDATE_DIAGNOSIS_PAGE", manualControlMainModelCollection[0]);
                            OnlineParameter = manualControlMainModelCollection?[0].ManualControlOnlineParameter;
                        }
                        break;
                    case PollingType.KeepAlive:
                        if (connectedDrive != null && !ApplicationUtility.IsSimulationInProgress)
                        {
                            // Keep-alive polls access protection (2040:0), but only when the
                            // loaded description defines that parameter.
                            if (DriveService.DriveServiceInstance.GetIndexObjectSubObject(KEEPALIVE_PARAMETER_INDEX, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList) != null)
                            {
                                OnlineParameter.Add(KEEPALIVE_PARAMETER_INDEX);
                            }
                        }
                        break;
                }

            }
            catch (Exception)
            {
                isPollingStared = false;
                shouldPollForDiagnosisData = true;
            }
        }
        #endregion Methods
        #endregion Diagnosis Model Operations

        #region Favorites
        #region Methods
        private async void addFavoritesSubmenu(bool isOnline)
        {
            string[] tempParametersArray;
            try
            {
                IndexObject favoritesIndexObject = GetIndexObject(AppConstants.FAVORITES_261C_INDEX, this.ConnectedDrive.DriveDescription.IndexObjectList);
                int favItemsCount = 0;
                // favoritesIndexObject is dereferenced here, so a description without index 261C
                // ends in the catch and no favourites menu is built.
                if (favoritesIndexObject.SubIndexObjectArray != null)
                {
                    favItemsCount = favoritesIndexObject.SubIndexObjectArray.subObjectRecordArray.Count;
                }

                if (favItemsCount > 0)
                {
                    SubMenu subMenu = new SubMenu() { Index = "99", Name = new ObjectName() { AttrRid = "M100099", InnerValue = LocalisedString.TXT_GROUP_FAVOURITES } };

                    if (isOnline)
                    {
                        // Only entries whose index type is UNSIGNED_32 are queued. Slots left
                        // unfilled stay null in the array passed to the block read.
                        tempParametersArray = new string[favItemsCount];
                        int tempPosition = 0;
                        if (favoritesIndexObject != null && favoritesIndexObject.SubIndexObjectArray != null)
                        {
                            foreach (IndexSubObject subObject in favoritesIndexObject.SubIndexObjectArray.subObjectRecordArray)
                            {
                                if (favoritesIndexObject != null && favoritesIndexObject.dataType != null && favoritesIndexObject.dataType.ArrValue == GCIParameterDataType.UNSIGNED_32 &&
                                    subObject != null)
                                {
                                    tempParametersArray[tempPosition] = AppConstants.FAVORITES_261C_INDEX + ":" + subObject.attrSubIndex;
                                    tempPosition++;

                                }

                            }
                        }

                        // The busy-wait keeps this block read from overlapping a poll read. It
                        // runs on a pool thread so the UI thread is not held while it spins.
                        await Task.Run(async () =>
                        {
                            do
                            {
                            } while (this.isParameterReadingInProgress);
                            await this.readBlockofParameter(this.ConnectedDrive.DriveDescription.IndexObjectList, tempParametersArray);
                        });
                    }

                    subMenu.objectList = new List<MenuObjectList>();
                    if (favoritesIndexObject != null && favoritesIndexObject.SubIndexObjectArray != null)
                    {
                        for (int i = 0; i < favoritesIndexObject.SubIndexObjectArray.subObjectRecordArray.Count; i++)
                        {
                            IndexSubObject tempIndexObj = favoritesIndexObject.SubIndexObjectArray.subObjectRecordArray[i];
                            if (tempIndexObj.actualValue != null)
                            {
                                try
                                {
                                    // The favourite entry packs an address into one 32-bit value.
                                    // The top 16 bits are the index, bits 8 to 15 are the
                                    // subindex, and the low byte is ignored. For 0x261C0300,
                                    // favItemNumber >> 16 is 0x261C; BitConverter gives its bytes
                                    // little-endian as 1C 26 00 00, and Reverse turns them into 00
                                    // 00 26 1C before hex formatting. The subindex is (0x0300 &
                                    // 0xFF00) >> 8 = 3.
                                    int favItemNumber = Convert.ToInt32(tempIndexObj.actualValue);
                                    MenuObjectList objList = new MenuObjectList()
                                    {

                                        index = CommonUtility.GetHexAddressFromByteArray(BitConverter.GetBytes(favItemNumber >> 16).Reverse().ToArray<byte>()),

                                        subIndex = ((favItemNumber & 65280) >> 8).ToString()
                                    };
                                    subMenu.objectList.Add(objList);
                                }
                                catch (Exception e)
                                {
                                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "addFavoritesSubmenu");
                                }
                            }
                        }
                    }

                    // The favourites group goes first in the menu with index "99". Each call
                    // inserts another one, so a description reused across connections would gain
                    // duplicates.
                    this.ConnectedDrive.DriveDescription.MenuList.subMenu.Insert(0, subMenu);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "addFavoritesSubmenu");
            }
        }

        private void AddSimulatedFavoritesSubmenu()
        {
            try
            {
                IndexObject favoritesIndexObject = GetIndexObject(AppConstants.FAVORITES_261C_INDEX, this.ConnectedDrive.DriveDescription.IndexObjectList);
                int favItemsCount = 0;
                if (favoritesIndexObject.SubIndexObjectArray != null)
                {
                    favItemsCount = favoritesIndexObject.SubIndexObjectArray.subObjectRecordArray.Count;
                }
                if (favItemsCount > 0)
                {
                    SubMenu subMenu = new SubMenu() { Index = "99", Name = new ObjectName() { AttrRid = "M100099", InnerValue = LocalisedString.TXT_GROUP_FAVOURITES } };
                    if (favoritesIndexObject.SubIndexObjectArray.subObjectRecordArray.Count > 0)
                    {
                        subMenu.objectList = new List<MenuObjectList>();
                        for (int i = 0; i < favoritesIndexObject.SubIndexObjectArray.subObjectRecordArray.Count; i++)
                        {
                            IndexSubObject tempIndexObj = favoritesIndexObject.SubIndexObjectArray.subObjectRecordArray[i];
                            if (tempIndexObj.DefaultValue != null)
                            {
                                try
                                {
                                    // The packing matches the online favourites: index in the top
                                    // 16 bits, subindex in bits 8 to 15. Here the value comes from
                                    // the description's default rather than from a drive read.
                                    int favItemNumber = Convert.ToInt32(tempIndexObj.DefaultValue);
                                    // A zero default still adds an entry, with index "0" and
                                    // subindex "0", so the menu keeps one row per array element.
                                    if (favItemNumber != 0)
                                    {
                                        MenuObjectList objList = new MenuObjectList()
                                        {
                                            index = CommonUtility.GetHexAddressFromByteArray(BitConverter.GetBytes(favItemNumber >> 16).Reverse().ToArray<byte>()),

                                            subIndex = ((favItemNumber & 65280) >> 8).ToString()
                                        };
                                        subMenu.objectList.Add(objList);

                                    }
                                    else
                                    {
                                        MenuObjectList objList = new MenuObjectList()
                                        {

                                            index = "0",
                                            subIndex = "0"
                                        };
                                        subMenu.objectList.Add(objList);
                                    }
                                }
                                catch (Exception e)
                                {
                                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "AddSimulatedFavoritesSubmenu");
                                }

                            }
                        }
                        this.ConnectedDrive.DriveDescription.MenuList.subMenu.Insert(0, subMenu);
                    }
                }

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "AddSimulatedFavoritesSubmenu");
            }
        }

        public delegate ObservableCollection<SmartKeyPadBaseModel> BuildSignature<T>() where T : SmartKeyPadBaseModel;

        /// <summary>
        /// The result is null when the current builder does not implement IBuilder for T.
        /// i900Builder has no process-control or manual-control build.
        /// </summary>
        public IBuilder<T> GetBuild<T>() where T : SmartKeyPadBaseModel
        {
            return modelBuilderObj as IBuilder<T>;
        }

        public void RegisterModelBuilders<T>(string controllerType, BuildSignature<T> buildMethod) where T : SmartKeyPadBaseModel
        {
            Type key = typeof(T);
            if (controllerType.Equals("i500"))
            {
                if (!i500ModelBuilders.ContainsKey(key))
                {
                    // The first builder registered for a model type per controller wins; later
                    // registrations for the same type are ignored.
                    i500ModelBuilders.Add(key, () => buildMethod());
                }
            }
            else if (controllerType.Equals("i900"))
            {
                if (!i900ModelBuilders.ContainsKey(key))
                {
                    i900ModelBuilders.Add(key, () => buildMethod());
                }
            }
        }

        public class i900Builder : IBuilder<DiagnosisSummeryModel>, IBuilder<LogBookModel>, IBuilder<FieldBusModel>, IBuilder<SystembusEtherCATDataModel>, IBuilder<EngineeringPortModel>, IBuilder<IOModel>, IBuilder<MonitoringCounterModel>, IBuilderReference
        {
            public i900Builder()
            {
                // The locals are unused; the only effect is evaluating each Instance property when
                // the builder is created.
                var diagnosisBuilder = DiagnosisSummeryModel.i900DiagnosisSummaryBuilder.Instance;
                var logbookBuilder = LogBookModel.i900LogbookBuilder.Instance;
                var fieldbusBuilder = FieldBusModel.i900FieldbusBuilder.Instance;
                var systemBusBuilder = SystembusEtherCATDataModel.i900SystemBusBuilder.Instance;
                var engineeringBuilder = EngineeringPortModel.i900EngineeringPortModelBuilder.Instance;
                var iomodelBuilder = IOModel.i900IOModelBuilder.Instance;
                var monitorcounterBuilder = MonitoringCounterModel.i900MonitorCounterBuilder.Instance;
            }

            ObservableCollection<DiagnosisSummeryModel> IBuilder<DiagnosisSummeryModel>.Build()
            {
                // The dictionary indexer throws KeyNotFoundException when no builder was
                // registered for the type; the ?. only covers a null delegate.
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i900ModelBuilders[typeof(DiagnosisSummeryModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<DiagnosisSummeryModel>(collection.Cast<DiagnosisSummeryModel>());
                }
                return null;
            }

            ObservableCollection<LogBookModel> IBuilder<LogBookModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i900ModelBuilders[typeof(LogBookModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<LogBookModel>(collection.Cast<LogBookModel>());
                }
                return null;
            }

            ObservableCollection<FieldBusModel> IBuilder<FieldBusModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i900ModelBuilders[typeof(FieldBusModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<FieldBusModel>(collection.Cast<FieldBusModel>());
                }
                return null;
            }

            ObservableCollection<SystembusEtherCATDataModel> IBuilder<SystembusEtherCATDataModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i900ModelBuilders[typeof(SystembusEtherCATDataModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<SystembusEtherCATDataModel>(collection.Cast<SystembusEtherCATDataModel>());
                }
                return null;
            }

            ObservableCollection<EngineeringPortModel> IBuilder<EngineeringPortModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i900ModelBuilders[typeof(EngineeringPortModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<EngineeringPortModel>(collection.Cast<EngineeringPortModel>());
                }
                return null;
            }

            ObservableCollection<IOModel> IBuilder<IOModel>.Build()
            {


                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i900ModelBuilders[typeof(IOModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<IOModel>(collection.Cast<IOModel>());
                }
                return null;

            }

            ObservableCollection<MonitoringCounterModel> IBuilder<MonitoringCounterModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i900ModelBuilders[typeof(MonitoringCounterModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<MonitoringCounterModel>(collection.Cast<MonitoringCounterModel>());
                }
                return null;
            }
        }

        public class i500Builder : IBuilder<DiagnosisSummeryModel>, IBuilder<LogBookModel>, IBuilder<FieldBusModel>, IBuilder<IOModel>, IBuilder<ProcessControlModel>, IBuilder<MonitoringCounterModel>, IBuilder<ManualControlMainModel>, IBuilderReference
        {
            public i500Builder()
            {
                // As in i900Builder, only the evaluation of each Instance property matters here.
                var diagnosisBuilder = DiagnosisSummeryModel.i500DiagnosisSummaryBuilder.Instance;
                var logbookBuilder = LogBookModel.i500LogbookBuilder.Instance;
                var fieldbusBuilder = FieldBusModel.i500FieldbusBuilder.Instance;
                var iomodelBuilder = IOModel.i500IOModelBuilder.Instance;
                var processBuilder = ProcessControlModel.i500ProcessControlBuilder.Instance;
                var monitorcounterBuilder = MonitoringCounterModel.i500MonitorCounterBuilder.Instance;
                var manualcontrolBuilder = ManualControlMainModel.i500ManualControlMainBuilder.Instance;

            }

            ObservableCollection<DiagnosisSummeryModel> IBuilder<DiagnosisSummeryModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i500ModelBuilders[typeof(DiagnosisSummeryModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<DiagnosisSummeryModel>(collection.Cast<DiagnosisSummeryModel>());
                }
                return null;
            }

            ObservableCollection<LogBookModel> IBuilder<LogBookModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i500ModelBuilders[typeof(LogBookModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<LogBookModel>(collection.Cast<LogBookModel>());
                }
                return null;
            }

            ObservableCollection<FieldBusModel> IBuilder<FieldBusModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i500ModelBuilders[typeof(FieldBusModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<FieldBusModel>(collection.Cast<FieldBusModel>());
                }
                return null;
            }

            ObservableCollection<IOModel> IBuilder<IOModel>.Build()
            {


                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i500ModelBuilders[typeof(IOModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<IOModel>(collection.Cast<IOModel>());
                }
                return null;

            }

            ObservableCollection<ProcessControlModel> IBuilder<ProcessControlModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i500ModelBuilders[typeof(ProcessControlModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<ProcessControlModel>(collection.Cast<ProcessControlModel>());
                }
                return null;
            }

            ObservableCollection<MonitoringCounterModel> IBuilder<MonitoringCounterModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i500ModelBuilders[typeof(MonitoringCounterModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<MonitoringCounterModel>(collection.Cast<MonitoringCounterModel>());
                }
                return null;
            }

            ObservableCollection<ManualControlMainModel> IBuilder<ManualControlMainModel>.Build()
            {
                ObservableCollection<SmartKeyPadBaseModel> collection = DriveService.DriveServiceInstance.i500ModelBuilders[typeof(ManualControlMainModel)]?.Invoke();
                if (collection != null)
                {
                    return new ObservableCollection<ManualControlMainModel>(collection.Cast<ManualControlMainModel>());
                }
                return null;
            }

        }
        #endregion Methods
        #endregion Favorites

        #region i9000 Functions
        #region Methods

        public void StartPollingForTypei900(PollingType type)
        {
            try
            {
                if (currentPollingType != type)
                {
                    if (type == PollingType.KeepAlive)
                    {
                        keepalivepollingstatus = true;
                        keepaliveiteration = 0;
                    }
                    else
                    {
                        if (currentPollingType == PollingType.KeepAlive)
                        {
                            keepalivepollingstatus = false;
                            keepaliveiteration = 0;
                        }
                    }
                }
                currentPollingType = type;
                startPollingi900();
                if (isPollingStared == false && !ApplicationUtility.IsSimulationInProgress && !ApplicationUtility.IsGDCFileOptionSelected)
                {
                    isPollingStared = true;
                    shouldPollForDiagnosisData = true;
                    pollOnlineValuesi900();
                }

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "StartPollingForTypei900");
            }
        }

        /// <summary>
        /// StartPolling works based on polling type switch statement
        /// </summary>
        public async void startPollingi900()
        {
            CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "Diagnosis Tab : " + currentPollingType.ToString(), "startPollingi900");

            // Leaving the logbook page sets the logbook transaction to inactive.
            if (currentPollingType != PollingType.Logbook)
            {
                LogBookModel.LogbookTransact = LogbookTransact.InActive;
            }
            try
            {
                if (OnlineParameter != null && OnlineParameter.Count > 0)

                {
                    OnlineParameter.Clear();
                }

                switch (currentPollingType)
                {

                    case PollingType.Summary:

                        if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
                        {

                            if (diagnosisSummaryModelCollection == null)
                            {
                                diagnosisSummaryModelCollection = new ObservableCollection<DiagnosisSummeryModel>();
                            }
                            await Task.Delay(50);
                            diagnosisSummaryModelCollection = DiagnosisSummeryModel.Builder.Build();
                            MessagingCenter.Send<DriveService, DiagnosisSummeryModel>(this, "UPDATE_DIAGNOSIS_PAGE", diagnosisSummaryModelCollection?[0]);
                            OnlineParameter = diagnosisSummaryModelCollection?[0].DiagnosisOnlineParameter;
                        }
                        break;

                    case PollingType.MonitorCounter:
                        if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
                        {
                            if (monitoringCounterModelCollection == null)
                            {
                                monitoringCounterModelCollection = new ObservableCollection<MonitoringCounterModel>();
                            }
                            await Task.Delay(50);
                            monitoringCounterModelCollection = MonitoringCounterModel.Builder.Build();
                            MessagingCenter.Send<DriveService, MonitoringCounterModel>(this, "UPDATE_DIAGNOSIS_PAGE", monitoringCounterModelCollection?[0]);
                            OnlineParameter = monitoringCounterModelCollection?[0].OnlineParameter;
                        }
                        break;

                    case PollingType.Process:
                        if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
                        {
                            if (processControlModelCollection == null)
                            {
                                processControlModelCollection = new ObservableCollection<ProcessControlModel>();
                            }
                            await Task.Delay(50);
                            processControlModelCollection = ProcessControlModel.Builder.Build();
                            MessagingCenter.Send<DriveService, ObservableCollection<ProcessControlModel>>(this, "UPDATE_DIAGNOSIS_PAGE", processControlModelCollection);
                            OnlineParameter = processControlModelCollection[0].ProcessControllerOnlineParameter;
                        }
                        break;

                    case PollingType.IO:

                        if (connectedDrive != null)
                        {
                            if (ioModelCollection == null)
                            {
                                ioModelCollection = new ObservableCollection<IOModel>();
                            }
                            await Task.Delay(50);
                            ioModelCollection = IOModel.Builder.Build();
                            MessagingCenter.Send<DriveService, ObservableCollection<IOModel>>(this, "UPDATE_DIAGNOSIS_PAGE", ioModelCollection);
                            OnlineParameter = ioModelCollection?[0].OnlineParameter;
                        }
                        break;
                    case PollingType.Fieldbus:
                        if (connectedDrive != null)
                        {
                            if (fieldBusModelCollection == null)
                            {
                                fieldBusModelCollection = new ObservableCollection<FieldBusModel>();
                            }
                            if (systembusEtherCATCollection == null)
                            {
                                systembusEtherCATCollection = new ObservableCollection<SystembusEtherCATDataModel>();
                            }

                            if (engineeringPortCollection == null)
                            {
                                engineeringPortCollection = new ObservableCollection<EngineeringPortModel>();
                            }
                            if (fieldBusDataModeli900 == null)
                            {
                                fieldBusDataModeli900 = new FieldBusDataModeli900();
                            }
                            await Task.Delay(50);
                            fieldBusModelCollection = FieldBusModel.Builder.Build();
                            systembusEtherCATCollection = SystembusEtherCATDataModel.Builder.Build();
                            engineeringPortCollection = EngineeringPortModel.Builder.Build();
                            fieldBusDataModeli900.FieldBusCollection = fieldBusModelCollection;
                            fieldBusDataModeli900.SystembusEtherCatCollection = systembusEtherCATCollection;
                            fieldBusDataModeli900.EngineeringPortCollection = engineeringPortCollection;
                            MessagingCenter.Send(this, "UPDATE_DIAGNOSIS_PAGE", fieldBusDataModeli900);
                            OnlineParameter = fieldBusModelCollection?[0].FieldbusOnlineParameter;
                            // The i900 fieldbus page polls the parameters of three models
                            // together: fieldbus, system bus EtherCAT and engineering port.
                            if (OnlineParameter != null)
                            {
                                OnlineParameter?.AddRange(systembusEtherCATCollection?[0].OnlineParameters);
                                OnlineParameter?.AddRange(engineeringPortCollection?[0].OnlineParameters);
                            }
                            else
                            {
                                OnlineParameter = systembusEtherCATCollection?[0].OnlineParameters;
                                OnlineParameter?.AddRange(engineeringPortCollection?[0].OnlineParameters);
                            }
                        }
                        break;
                    case PollingType.Logbook:
                        if (connectedDrive == null)
                        {
                            break;
                        }

                        if (logBookModelCollection == null)
                        {
                            logBookModelCollection = new ObservableCollection<LogBookModel>();
                        }

                        logBookModelCollection = LogBookModel.Builder.Build();
                        // Logbook file versions above 4097 (0x1001) are not displayed; listeners
                        // get the version number instead.
                        if (LogBookModel.FileVersion > 4097u)
                        {
                            MessagingCenter.Send<DriveService, uint>(this, "EVENT_NOTIFIER_LOG_FILE_VERSION_GREATER", LogBookModel.FileVersion);
                        }
                        else
                        {
                            if (logBookModelCollection != null)
                            {
                                MessagingCenter.Send<DriveService, ObservableCollection<LogBookModel>>(this, "UPDATE_DIAGNOSIS_PAGE", logBookModelCollection);
                            }
                        }

                        break;
                    case PollingType.KeepAlive:
                        if (connectedDrive != null && !ApplicationUtility.IsSimulationInProgress)
                        {
                            // i900 keep-alive polls 2013:1, but only when the description defines
                            // it.
                            if (DriveService.DriveServiceInstance.GetIndexObjectSubObject("2013:1", DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList) != null)
                            {
                                DriveServiceInstance.OnlineParameter.Add("2013:1");
                            }
                        }
                        break;
                }

            }
            catch (Exception)
            {
                isPollingStared = false;
                shouldPollForDiagnosisData = true;
            }
        }

        private void pollOnlineValuesi900()
        {

            CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "Polling is started...", "pollOnlineValuesi900");
            cancellationToken = null;
            cancellationToken = new CancellationTokenSource();
            bool continueTimer = true;

            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {

                try
                {
                    if (cancellationToken == null)
                    {
                        isParameterReadingInProgress = false;
                        isPollingStared = false;
                        continueTimer = false;
                        resetDiagnosisObjects();
                    }
                    else
                    {
                        cancellationToken.Token.ThrowIfCancellationRequested();
                        Task.Run(async () =>
                        {
                            await readValuesAndUpdateDiagnosisUIi900();

                            if (cancellationToken.IsCancellationRequested)
                            {
                                cancellationToken.Token.ThrowIfCancellationRequested();
                            }

                        }, cancellationToken.Token);

                    }

                }
                catch (OperationCanceledException ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message + " Polling stoped...", "pollOnlineValuesi900");
                    isParameterReadingInProgress = false;
                    isPollingStared = false;
                    continueTimer = false;
                    // A technology-application change cancels with stopPollingThreadOnly set. In
                    // that case only the timer ends: the connection and ConnectedDrive stay, and
                    // the flag is consumed here.
                    if (!stopPollingThreadOnly)
                    {
                        CommunicationService.CommunicationServiceInstance.DisconnectFromDrive();
                        if (isConnectButtonClicked)
                        {
                            Task.Run(async () =>
                            {
                                await MakeConnection();

                            });
                            isConnectButtonClicked = false;
                        }
                        TAChanged = false;
                        if (isResetConnectedDrive)
                        {
                            this.ConnectedDrive = null;
                        }
                        isResetConnectedDrive = true;
                    }
                    else
                    {
                        stopPollingThreadOnly = false;
                    }
                    resetDiagnosisObjects();
                    cancellationToken = null;
                }

                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message + " Polling stoped...", "pollOnlineValuesi900");
                    isPollingStared = false;
                    // On an unexpected error the i900 loop restarts itself directly. Clearing
                    // isPollingStared first lets StartPollingForTypei900 start a new timer.
                    StartPollingForTypei900(currentPollingType);
                    isParameterReadingInProgress = false;
                    continueTimer = false;
                    resetDiagnosisObjects();
                }


                return continueTimer;
            });

        }


        /// <summary>
        /// Resets the error.
        /// </summary>
        public async Task<bool> ResetErrori900()
        {
            try
            {

                // step1 reset  write(0)                 
                await WriteParameterValue("2841:0", 0);
                // step2 reset  write(1)
                return await WriteParameterValue("2841:0", 1);

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ResetErrori900");
                return false;
            }
        }

        #endregion Methods
        #endregion i9000 Functions

        #region i900 Addon

        private async Task NotifyTAChange()
        {
            MessagingCenter.Send<DriveService>(this, "TECHNOLOGY_APPLICATION_CHANGED");
        }

        public async Task readValuesAndUpdateDiagnosisUIi900()
        {
            if (isParameterReadingInProgress)
            {
                return;
            }
            // Same keep-alive throttling as the i500 loop: with an interval of 2 and 500 ms ticks,
            // one read happens per second.
            if (keepalivepollingstatus)
            {
                keepaliveiteration += 1;
                if (keepaliveiteration < KEEPALIVEINTERVAL)
                {
                    return;
                }
                else
                {
                    keepaliveiteration = 0;
                }
            }
            try
            {
                string[] params1 = null;
                lock (syncObject)
                {
                    // 2013:1 is appended to every cycle's read list when the description has it,
                    // except in keep-alive mode, so changes of the active technology application
                    // are seen on every page.
                    if (GetIndexObjectSubObject("2013:1", connectedDrive.DriveDescription?.IndexObjectList) != null && currentPollingType != PollingType.KeepAlive)
                    {
                        DriveServiceInstance.OnlineParameter.Add("2013:1");
                    }
                    if (OnlineParameter != null && OnlineParameter.Count > 0)
                    {
                        OnlineParameter = OnlineParameter.Distinct().ToList<string>();
                        params1 = OnlineParameter.ToArray<string>();
                    }

                }

                if (params1 != null)
                {
                    await readBlockofParameter(connectedDrive.DriveDescription.IndexObjectList, params1);
                }

                LxdObject metaInfoTA = DriveServiceInstance.GetIndexObjectSubObject("2013:1", connectedDrive.DriveDescription.IndexObjectList);

                if (metaInfoTA != null && metaInfoTA.actualValue != null)
                {
                    string actualTA = metaInfoTA.actualValue.ToString();
                    if (actualTA != null && currentPollingType != PollingType.None)
                    {
                        // When the drive reports a technology application different from ActiveTA,
                        // polling stops without disconnecting and listeners are told once.
                        // TAChanged blocks a repeat until a disconnect resets it.
                        if (!actualTA.Equals(ConnectedDrive.ActiveTA, StringComparison.CurrentCultureIgnoreCase) && !TAChanged)
                        {
                            // Setting the type to None also disables this check until a new
                            // polling type is set.
                            currentPollingType = PollingType.None;
                            stopPollingThreadOnly = true;
                            cancellationToken.Cancel();
                            TAChanged = true;
                            await NotifyTAChange();
                            return;
                        }
                    }

                    switch (currentPollingType)
                    {
                        case PollingType.IO:
                            if (ioModelCollection == null)
                            {
                                ioModelCollection = new ObservableCollection<IOModel>();
                            }
                            ioModelCollection = IOModel.Builder.Build();
                            MessagingCenter.Send(this, "UPDATE_DIAGNOSIS_PAGE", ioModelCollection);
                            break;
                        case PollingType.Fieldbus:
                            if (fieldBusModelCollection == null)
                            {
                                fieldBusModelCollection = new ObservableCollection<FieldBusModel>();
                            }
                            if (systembusEtherCATCollection == null)
                            {
                                systembusEtherCATCollection = new ObservableCollection<SystembusEtherCATDataModel>();
                            }

                            if (engineeringPortCollection == null)
                            {
                                engineeringPortCollection = new ObservableCollection<EngineeringPortModel>();
                            }
                            if (fieldBusDataModeli900 == null)
                            {
                                fieldBusDataModeli900 = new FieldBusDataModeli900();
                            }
                            fieldBusModelCollection = FieldBusModel.Builder.Build();
                            systembusEtherCATCollection = SystembusEtherCATDataModel.Builder.Build();
                            engineeringPortCollection = EngineeringPortModel.Builder.Build();
                            MessagingCenter.Send<DriveService, ObservableCollection<FieldBusModel>>(this, "UPDATE_DIAGNOSIS_PAGE", fieldBusModelCollection);
                            fieldBusDataModeli900.FieldBusCollection = fieldBusModelCollection;
                            fieldBusDataModeli900.SystembusEtherCatCollection = systembusEtherCATCollection;
                            fieldBusDataModeli900.EngineeringPortCollection = engineeringPortCollection;
                            MessagingCenter.Send(this, "UPDATE_DIAGNOSIS_PAGE", fieldBusDataModeli900);
                            break;
                        case PollingType.MonitorCounter:
                            if (monitoringCounterModelCollection == null)
                            {
                                monitoringCounterModelCollection = new ObservableCollection<MonitoringCounterModel>();
                            }
                            monitoringCounterModelCollection = MonitoringCounterModel.Builder.Build();
                            MessagingCenter.Send<DriveService, MonitoringCounterModel>(this, "UPDATE_DIAGNOSIS_PAGE", monitoringCounterModelCollection?[0]);
                            OnlineParameter = monitoringCounterModelCollection?[0].OnlineParameter;

                            break;
                        case PollingType.Process:
                            if (processControlModelCollection == null)
                            {
                                processControlModelCollection = new ObservableCollection<ProcessControlModel>();
                            }
                            processControlModelCollection = ProcessControlModel.Builder.Build();
                            MessagingCenter.Send<DriveService, ObservableCollection<ProcessControlModel>>(this, "UPDATE_DIAGNOSIS_PAGE", processControlModelCollection);
                            break;
                        case PollingType.Summary:
                            if (diagnosisSummaryModelCollection == null)
                            {
                                diagnosisSummaryModelCollection = new ObservableCollection<DiagnosisSummeryModel>();
                            }
                            diagnosisSummaryModelCollection = DiagnosisSummeryModel.Builder.Build();
                            if (diagnosisSummaryModelCollection.Count > 0)
                            {
                                MessagingCenter.Send<DriveService, DiagnosisSummeryModel>(this, "UPDATE_DIAGNOSIS_PAGE", diagnosisSummaryModelCollection?[0]);
                            }
                            break;
                        case PollingType.Logbook:
                            if (logBookModelCollection == null)
                            {
                                logBookModelCollection = new ObservableCollection<LogBookModel>();
                            }
                            logBookModelCollection = LogBookModel.Builder.Build();
                            if (LogBookModel.FileVersion > 4097u)
                            {
                                MessagingCenter.Send<DriveService, uint>(this, "EVENT_NOTIFIER_LOG_FILE_VERSION_GREATER", LogBookModel.FileVersion);
                            }
                            else
                            {
                                if (logBookModelCollection != null && logBookModelCollection.Count > 0)
                                {
                                    MessagingCenter.Send<DriveService, ObservableCollection<LogBookModel>>(this, "UPDATE_DIAGNOSIS_PAGE", logBookModelCollection);
                                }
                            }
                            break;
                        case PollingType.ParameterList:
                            if (dsParameterGroupModel != null && dsParameterGroupModel.AddressList != null)
                            {
                                dsParameterGroupModel.AddressList = dsParameterGroupModel.AddressList.Distinct().ToList<string>();
                                // Not awaited either: values are applied to the list from whatever
                                // the description holds when UpdateAllParameterValuesInList runs.
                                readBlockofParameter(connectedDrive.DriveDescription.IndexObjectList, dsParameterGroupModel.AddressList.ToArray<string>());
                                dsParameterGroupModel.UpdateAllParameterValuesInList(dsParameterGroupModel.AddressList);
                                MessagingCenter.Send<DriveService, ParameterGroupModel>(this, "UPDATE_PARAMETER_GROUP_PAGE", dsParameterGroupModel);
                                MessagingCenter.Send<DriveService>(this, "UPDATED_ALL_PARAMETER_LIST");
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "readValuesAndUpdateDiagnosisUIi900");
            }
        }

        private async Task configureDiagnosisPagesOnDriveConnectioni900()
        {
            initializeDiagnosisObjects();
            if (connectedDrive != null && connectedDrive.DriveDescription != null && connectedDrive.DriveDescription.IndexObjectList != null)
            {
                await readValuesAndUpdateDiagnosisUIi900();
            }
        }


        /// <summary>
        /// Adds the favorites submenu for i900 drives.
        /// </summary>
        private async void addFavoritesSubmenui900(bool isOnline)
        {
            string[] tempParametersArray;
            try
            {
                IndexObject favoritesIndexObject = GetIndexObject(AppConstants.FAVORITES_261C_INDEX, this.ConnectedDrive.DriveDescription.IndexObjectList);
                int favItemsCount = 0;
                // i900 favourites are a record, not an array, and every non-null entry is queued
                // for reading.
                if (favoritesIndexObject.SubIndexObjectRecord != null)
                {
                    favItemsCount = favoritesIndexObject.SubIndexObjectRecord.subObjectRecordList.Count;
                }
                if (favItemsCount > 0)
                {
                    SubMenu subMenu = new SubMenu() { Index = "99", Name = new ObjectName() { AttrRid = "M100099", InnerValue = LocalisedString.TXT_GROUP_FAVOURITES } };

                    if (isOnline)
                    {
                        tempParametersArray = new string[favItemsCount];
                        int tempPosition = 0;
                        foreach (IndexSubObject subObject in favoritesIndexObject.SubIndexObjectRecord.subObjectRecordList)
                        {
                            if (subObject != null)
                            {
                                tempParametersArray[tempPosition] = AppConstants.FAVORITES_261C_INDEX + ":" + subObject.attrSubIndex;
                                tempPosition++;
                            }
                        }

                        await Task.Run(async () =>
                        {
                            do
                            {
                            } while (this.isParameterReadingInProgress);
                            await this.readBlockofParameter(this.ConnectedDrive.DriveDescription.IndexObjectList, tempParametersArray);
                        });
                    }

                    subMenu.objectList = new List<MenuObjectList>();
                    for (int i = 0; i < favoritesIndexObject.SubIndexObjectRecord.subObjectRecordList.Count; i++)
                    {
                        IndexSubObject tempIndexObj = favoritesIndexObject.SubIndexObjectRecord.subObjectRecordList[i];
                        if (tempIndexObj.actualValue != null)
                        {
                            try
                            {
                                // Same packing as the i500 favourites: the index comes from the
                                // top 16 bits, reversed to big-endian byte order before hex
                                // formatting, and the subindex comes from bits 8 to 15. For
                                // 0x261C0300 the entry is index 261C with subindex 3.
                                int favItemNumber = Convert.ToInt32(tempIndexObj.actualValue);
                                MenuObjectList objList = new MenuObjectList()
                                {

                                    index = CommonUtility.GetHexAddressFromByteArray(BitConverter.GetBytes(favItemNumber >> 16).Reverse().ToArray<byte>()),
                                    subIndex = ((favItemNumber & 65280) >> 8).ToString()
                                };
                                subMenu.objectList.Add(objList);
                            }
                            catch (Exception e)
                            {
                                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "addFavoritesSubmenui900");
                            }
                        }
                    }

                    this.ConnectedDrive.DriveDescription.MenuList.subMenu.Insert(0, subMenu);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "addFavoritesSubmenui900");
            }
        }
        #endregion i900 Addon

        #endregion Drive Connectivity
    }
}
