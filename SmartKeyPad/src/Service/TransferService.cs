/*
 * Moves drive parameters between the connected drive and stored parameter-set files, and keeps one
 * file tile list per storage type. Upload builds "index:subindex" keys from the drive description
 * and fills them by reading the drive: numeric types in blocks, the other types one at a time. The
 * values are then saved as a numbered set under a name that CheckAndGetFileName keeps unique.
 * Download finds a stored set through the tile lists, filters it to writable entries and writes
 * them between opening and closing writes. Progress and completion travel as MessagingCenter
 * messages, and one shared instance holds the tile lists and the save-confirmation flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.Service
{
    /// <summary>
    /// Singleton reached through TransferServiceSharedInstance; the private constructor keeps every
    /// caller on the same tile lists, lock and upload flag, which readStoredParameterSet and
    /// writeParameterSetInFile depend on.
    /// </summary>
    public class TransferService
    {
        #region Constants

        /// <summary>
        /// Address and subaddresses of the writes that wrap a download: 2822:1 is written 0 before
        /// any parameter and 1 after the last one, and for some device types 2022:32 and 2022:33
        /// are written 1 around the parameters.
        /// </summary>
        private const string PARAM_ADD_2822    = "2822";
        private const string PARAM_SUB_ADD_1   = "1";
        private const string PARAM_SUB_ADD_32  = "32";
        private const string PARAM_SUB_ADD_33  = "33";
        #endregion

        #region Private Members

        /// <summary>
        /// Created once when the type is first used; being the only instance, its tile lists are
        /// what every search for a stored set sees.
        /// </summary>
        private static TransferService service = new TransferService();

        /// <summary>
        /// Tiles for files in local storage, refilled by GetGDCFileListForDrive;
        /// readStoredParameterSet and readStoredGDCParameterSet look for a file by walking this
        /// list, so a file is found only after the list has been filled.
        /// </summary>
        private ObservableCollection<TransferUIModel> transferUILocalModelCollection;
        /// <summary>
        /// Tiles for files in downloaded storage, kept apart from the local list so each storage
        /// type is refreshed and searched on its own.
        /// </summary>
        private ObservableCollection<TransferUIModel> transferUIDownloadedModelCollection;
        /// <summary>
        /// Set to true by GetParametersToUpload and cleared by writeParameterSetInFile the first
        /// time a save finds its name taken, so only that first conflict after an upload sends the
        /// override confirmation message.
        /// </summary>
        private bool isUploadAndSaveInGDCFileInProgress = false;
        /// <summary>
        /// Lock taken by ResetTransferList and GetGDCFileListForDrive so a reset cannot swap the
        /// collections while a rebuild is filling or returning them; ResetLocalList and
        /// ResetDownloadedList do not take it.
        /// </summary>
        private object TransferListLock = new object();
        #endregion

        #region Public Methods

        /// <summary>
        /// Both tile lists start empty rather than null, so the first search or Clear finds a
        /// collection to work on.
        /// </summary>
        private TransferService()
        {
           this.transferUILocalModelCollection = new ObservableCollection<TransferUIModel>();
           this.transferUIDownloadedModelCollection = new ObservableCollection<TransferUIModel>();
        }

        /// <summary>
        /// Only route to the service; all state lives on this one object.
        /// </summary>
        public static TransferService TransferServiceSharedInstance
        {
            get { return service; }
        }

        /// <summary>
        /// Reads numeric parameters from the drive in blocks of at most GetMaxReadWriteParamCount
        /// and stores each answer in attrIndexDictionary under the key spelled like the parameter's
        /// address. After each block it sends a progress message. At the end it sends the
        /// completion message carrying the dictionary. Being async void, it cannot be awaited, so
        /// listeners learn that the values are in only through that completion message.
        /// </summary>
        private async void readParamsInBlock(List<GCIParameterBase> readParameters, Dictionary<string, object> attrIndexDictionary, int showProgressCount)
        {
			// With nothing to read, or during simulation, no block is sent, but the completion
			// message below is still sent so listeners are not left waiting.
			if (readParameters.Count > 0 && !ApplicationUtility.IsSimulationInProgress)
            {
                var driveCommService = DriveCommunicationService.SharedInstance;
                var pointer = 0;
                var maxNumberOfParameter = driveCommService.GetMaxReadWriteParamCount();
                // readCount is the number of blocks; pointer moves on by the block size each pass
                // so FillParamAndDataTypeArray takes the next slice, e.g. with a block size of 10
                // the slices start at 0, 10 and 20.
                var readCount = driveCommService.GetReadWriteParamCount(readParameters.Count, maxNumberOfParameter);
                for (int readIndex = 0; readIndex < readCount; readIndex++)
                {
                    GCIParameterBase[] readParameterArray = null;
                    GCIParameterDataType[] dataTypeArray = null;
                    // The two arrays come back through ref; when either stays null the block is
                    // not read, but progress still advances for it below.
                    driveCommService.FillParamAndDataTypeArray(maxNumberOfParameter, readIndex, pointer, readParameters, ref readParameterArray, ref dataTypeArray);
                    if (readParameterArray != null && dataTypeArray != null)
                    {
                        // The response list is expected in the same order as readParameterArray,
                        // which the index-based matching below relies on.
                        var respArray = await driveCommService.ReadWriteBlockParameter<List<string>>(GCIRequestType.ReadBlockParameter, readParameterArray, dataTypeArray);

                        // The key list is copied once per block; keys are matched to parameters by
                        // exact string equality with Address, so a value lands only under a key
                        // written the same way.
                        List<string> addressKeyArray = new List<string>(attrIndexDictionary.Keys);
                        var internalCount = readParameterArray.Length;
                        for (int readInternalIndex = 0; readInternalIndex < internalCount; readInternalIndex++)
                        {
                            var matchedKey = addressKeyArray.Find((string address) => { return address.Equals(readParameterArray[readInternalIndex].Address); });
                            // A value is stored only when the response has an entry at the same
                            // position and that entry is not null; a short or missing response
                            // leaves the entry null.
                            if (!string.IsNullOrEmpty(matchedKey) && respArray != null && respArray.Count > readInternalIndex && respArray[readInternalIndex] != null)
                            {
                                attrIndexDictionary[matchedKey] = respArray[readInternalIndex];
                            }
                            else
                            {
                                attrIndexDictionary[matchedKey] = null;
                            }
                        }
                    }
                    // Progress advances by the whole block size even for a short last block, then
                    // is clamped to the dictionary size; e.g. starting at 3 with blocks of 10 and
                    // 25 keys, it reports 13, 23 and then 33 clamped to 25.
                    showProgressCount = showProgressCount + maxNumberOfParameter;
                    if (showProgressCount > attrIndexDictionary.Count)
                    {
                        showProgressCount = attrIndexDictionary.Count;
                    }
                    MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", showProgressCount);
                    pointer = pointer + maxNumberOfParameter;
                }
            }
            // Sent on every path through the method, carrying the dictionary with whatever values
            // were filled.
            MessagingCenter.Send(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", attrIndexDictionary);
        }

        /// <summary>
        /// Writes numeric parameters in blocks the same way readParamsInBlock reads them. Any
        /// strings the drive returns for a block are added to failedParameters. Unlike the read
        /// helper it returns a Task, so DownloadGDCFileIntoInverter can await it before sending its
        /// closing writes.
        /// </summary>
        private async Task writeParamsInBlock(List<GCIParameterBase> writeParameters, List<string> failedParameters, int showProgressCount, int totalAttrCount)
        {
			if (writeParameters.Count > 0 && !ApplicationUtility.IsSimulationInProgress)
            {
                var driveCommService = DriveCommunicationService.SharedInstance;
                var pointer = 0;
                var maxNumberOfParameter = driveCommService.GetMaxReadWriteParamCount();
                var writeCount = driveCommService.GetReadWriteParamCount(writeParameters.Count, maxNumberOfParameter);
                for (int writeIndex = 0; writeIndex < writeCount; writeIndex++)
                {
                    GCIParameterBase[] writeParameterArray = null;
                    GCIParameterDataType[] dataTypeArray = null;
                    driveCommService.FillParamAndDataTypeArray(maxNumberOfParameter, writeIndex, pointer, writeParameters, ref writeParameterArray, ref dataTypeArray);
                    if (writeParameterArray != null && dataTypeArray != null)
                    {
                        var respArray = await driveCommService.ReadWriteBlockParameter<List<string>>(GCIRequestType.WriteBlockParameter, writeParameterArray, dataTypeArray);
                        // A non-empty response is taken as the list of entries that failed in that
                        // block; only a block with no such entries sets IsParameterChanged.
                        if (respArray != null && respArray.Count > 0)
                        {
                            failedParameters.AddRange(respArray);
                        }
                        else
                        {
                            ApplicationUtility.IsParameterChanged = true;
                        }
                    }
                    // Clamped to totalAttrCount, the size of the whole download set, so the count
                    // cannot pass it even though single writes were already counted in the
                    // starting value.
                    showProgressCount = showProgressCount + maxNumberOfParameter;
                    if (showProgressCount > totalAttrCount)
                    {
                        showProgressCount = totalAttrCount;
                    }
                    MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", showProgressCount);
                    pointer = pointer + maxNumberOfParameter;
                }
            }
            // The failed list also holds failures recorded earlier by single writes, because the
            // caller passes the same list in.
            MessagingCenter.Send(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", failedParameters);
        }

        /// <summary>
        /// Writes the set only when its header name is still free in the storage and returns true
        /// in that case. When the name is taken, nothing is written and false is returned. The
        /// first such conflict after an upload also sends OVERRIDE_FILE_CONFORMATION, carrying the
        /// suggested name, the original name, the set and the storage type, so the receiver can
        /// choose how to save.
        /// </summary>
        private bool writeParameterSetInFile(GDCFileModel parameterSet, FileStorageType storageType)
        {
            var isFileRenameCorrect = true;
            var newFileName = parameterSet.FileHeader.FileName;
            var checkGDCName = CheckAndGetFileName(storageType, parameterSet.FileHeader.FileName);
            // Both names lose their extension before the comparison because CheckAndGetFileName
            // returns a name without .gdc once it has looked at stored files; e.g. "Drive.gdc"
            // with "Drive.gdc" stored gives "Drive(1)", which differs from "Drive", so the write
            // is held back.
            newFileName = newFileName.Replace(".gdc", string.Empty);
            checkGDCName = checkGDCName.Replace(".gdc", string.Empty);
			if (!newFileName.Equals(checkGDCName))
            {
                isFileRenameCorrect = false;
                if (isUploadAndSaveInGDCFileInProgress)
                {
                    isUploadAndSaveInGDCFileInProgress = false;
                    MessagingCenter.Send<Object>(new Dictionary<string, object> { { "FINAL_NEW_FILE_NAME", checkGDCName }, { "FINAL_OLD_FILE_NAME", newFileName }, { "PARAMETER_SET", parameterSet }, { "STORAGE_TYPE", storageType } }, "OVERRIDE_FILE_CONFORMATION");
                }
            }
            else
            {
                isFileRenameCorrect = true;
                // The name handed to the writer is the one without the .gdc extension.
                GDCFileService.GDCFileServiceSharedInstance.WriteHeaderAndParameterSetEntries(newFileName, parameterSet, storageType);
            }
            return isFileRenameCorrect;
        }      

        /// <summary>
        /// Finds the data type of "address:subaddress" in the drive's index objects. Subaddress "0"
        /// takes the type from the object itself, since that value lives on the index object, and
        /// any other subaddress takes it from the object treated as a sub-object. Returns NONE for
        /// an empty address, subaddress or list, or when the object has no type; the download
        /// methods skip such entries.
        /// </summary>
        private GCIParameterDataType getDataType(string paramAddress, string paramSubAddress, IndexObjectList indexObjectList)
        {
            var dataType = GCIParameterDataType.NONE;
            if (!string.IsNullOrEmpty(paramAddress) && !string.IsNullOrEmpty(paramSubAddress) && indexObjectList != null)
            {
                var attrObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(paramAddress + ":" + paramSubAddress, indexObjectList);
                if (attrObject != null && paramSubAddress.Equals("0")) //value for 0 is stored as IndexObject
                {
                    if (attrObject.dataType != null)
                    {
                        dataType = attrObject.dataType.ArrValue;
                    }
                }
                else if (((IndexSubObject)attrObject).dataType != null)
                {
                    dataType = ((IndexSubObject)attrObject).dataType.ArrValue;
                }
            }
            return dataType;
        }

        /// <summary>
        /// Finds a stored set by walking the tile list for the storage type and reading each tile's
        /// header. For local storage the header's name and date must both match the request. For
        /// downloaded storage that test is skipped and the first tile for which the requested
        /// file's entries can be read ends the search. Returns null when the list is empty or
        /// nothing matches.
        /// </summary>
        private GDCFileModel readStoredParameterSet(FileStorageType storageType, string fileName, string fileDate)
        {
            GDCFileModel retVal = null;
            ObservableCollection<TransferUIModel> tileCollection = null;
            if (storageType == FileStorageType.Local)
            {
                tileCollection = transferUILocalModelCollection;
            }
            else
            {
                tileCollection = transferUIDownloadedModelCollection;
            }
            if (tileCollection != null && tileCollection.Count > 0)
            {
                var gdcService = GDCFileService.GDCFileServiceSharedInstance;
                foreach (var item in tileCollection)
                {
                    var fileHeader = gdcService.GetHeaderAsDetails(item.FileName, storageType);
                    if (storageType == FileStorageType.Download || (fileHeader != null && fileName.Equals(fileHeader.FileName) && fileDate.Equals(fileHeader.FileDate)))
                    {
                        // Entries are read by the requested fileName, not by the tile's name; the
                        // loop stops at the first non-null result.
                        retVal = gdcService.GetParameterSetEntryList(fileName, storageType);
                        if (retVal != null)
                        {
                            // A new GDCFileHeader is built from the tile's header and attached to
                            // the result.
                            retVal.FileHeader = new GDCFileHeader(fileHeader);
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Runs the same search as readStoredParameterSet, but requires the name and date to match
        /// for both storage types. The result is wrapped in an already completed Task; no
        /// asynchronous work happens.
        /// </summary>
        public Task<GDCFileModel> readStoredGDCParameterSet(FileStorageType storageType, string fileName, string fileDate)
        {
            GDCFileModel retVal = null;
            ObservableCollection<TransferUIModel> tileCollection = null;
            if (storageType == FileStorageType.Local)
            {
                tileCollection = transferUILocalModelCollection;
            }
            else
            {
                tileCollection = transferUIDownloadedModelCollection;
            }
            if (tileCollection != null && tileCollection.Count > 0)
            {
                var gdcService = GDCFileService.GDCFileServiceSharedInstance;
                foreach (var item in tileCollection)
                {
                    var fileHeader = gdcService.GetHeaderAsDetails(item.FileName,storageType);
                    if (fileHeader != null && fileName.Equals(fileHeader.FileName) && fileDate.Equals(fileHeader.FileDate))
                    {
                        retVal = gdcService.GetParameterSetEntryList(fileName, storageType);
                        if (retVal != null)
                        {
                            retVal.FileHeader = new GDCFileHeader(fileHeader);
                            break;
                        }
                    }
                }
            }
            return Task.FromResult(retVal);
        }
        #endregion

        #region Private Helpers
        /// <summary>
        /// Adds the key "attributeIndex:subAttributeIndex" with a null value when it is missing, so
        /// an address listed twice gives one entry; e.g. index 2000 and subindex 0 give "2000:0".
        /// </summary>
        void fillUploadParamDictionary(Attributes attributes, object attributeIndex, object subAttributeIndex, ref Dictionary<string, object> attrIndexDictionary)
        {
            string.Format(CultureInfo.CurrentCulture, "{000}", Convert.ToInt32(subAttributeIndex.ToString()));
            var key = attributeIndex?.ToString() + ":" + subAttributeIndex?.ToString();
            if (!attrIndexDictionary.ContainsKey(key))
            {
                attrIndexDictionary.Add(key, null);
            }
        }

        /// <summary>
        /// Builds the key the same way as fillUploadParamDictionary and returns it, so
        /// GetParametersToSaveInGDC can store the value under exactly that key.
        /// </summary>
        string fillGDCUploadParamDictionary(Attributes attributes, object attributeIndex, object subAttributeIndex, ref Dictionary<string, object> attrIndexDictionary)
        {
            string key = string.Empty;
            string.Format(CultureInfo.CurrentCulture, "{000}", Convert.ToInt32(subAttributeIndex.ToString()));
            key = attributeIndex?.ToString() + ":" + subAttributeIndex?.ToString();
            if (!attrIndexDictionary.ContainsKey(key))
            {
                attrIndexDictionary.Add(key, null);
            }
            return key;
        }

        /// <summary>
        /// Assigns new empty collections under the lock instead of clearing the old ones, so
        /// anything still holding the old collections keeps their items.
        /// </summary>
        public void ResetTransferList()
        {
            lock(TransferListLock)
            {
                this.transferUILocalModelCollection = null;
                this.transferUIDownloadedModelCollection = null;
                this.transferUILocalModelCollection = new ObservableCollection<TransferUIModel>();
                this.transferUIDownloadedModelCollection = new ObservableCollection<TransferUIModel>();
            }
        }
        /// <summary>
        /// Replaces only the local list with a new empty one, without taking the list lock.
        /// </summary>
        public void ResetLocalList()
        {
            this.transferUILocalModelCollection = null;
            this.transferUILocalModelCollection = new ObservableCollection<TransferUIModel>();
        }
        /// <summary>
        /// Replaces only the downloaded list with a new empty one, without taking the list lock.
        /// </summary>
        public void ResetDownloadedList()
        {
            this.transferUIDownloadedModelCollection = null;
            this.transferUIDownloadedModelCollection = new ObservableCollection<TransferUIModel>();
        }

        /// <summary>
        /// Refills the tile list for one storage type from the file service and returns that same
        /// collection, so the UI and later searches share it. Each display name keeps the part
        /// after the last '/' and, when the name contains .gdc, the part before the first '.'; e.g.
        /// "sets/Pump.v2.gdc" shows as "Pump". On an exception it logs, sends a false completion
        /// and still returns the list as far as it got.
        /// </summary>
        public ObservableCollection<TransferUIModel> GetGDCFileListForDrive(FileStorageType storageType)
        {
            lock (TransferListLock)
            {
                try
                {
                    var gdcService = GDCFileService.GDCFileServiceSharedInstance;
                    TransferAdditionalInfoModel transferAdditionalInfo = null;
                    if (gdcService != null)
                    {
                        var fileList = gdcService.GetFileList(storageType);
                        if (storageType == FileStorageType.Local)
                        {
                            if (transferUILocalModelCollection != null && transferUILocalModelCollection.Count > 0)
                            {
                                // Cleared in place rather than replaced, so a view bound to the
                                // collection sees the refresh.
                                transferUILocalModelCollection.Clear();
                            }
                        }
                        else
                        {
                            if (transferUIDownloadedModelCollection != null && transferUIDownloadedModelCollection.Count > 0)
                            {
                                transferUIDownloadedModelCollection.Clear();
                            }
                        }

                        if (fileList != null)
                        {
                            string displayFileName = string.Empty;
                            foreach (var fileInfo in fileList)
                            {
                                displayFileName = fileInfo.FileName;
                                if (fileInfo.FileName.Contains("/"))
                                {
                                    string[] strSplit = fileInfo.FileName.Split('/');
                                    if (strSplit != null && strSplit.Length > 0)
                                    {
                                        displayFileName = strSplit[strSplit.Length - 1];
                                    }
                                }
                                if (displayFileName.Contains(".gdc"))
                                {
                                    displayFileName = displayFileName.Split('.')[0];
                                }

                                // The extra details come from the file service's
                                // transferAdditionalData, keyed by the file-info object itself.
                                gdcService.transferAdditionalData.TryGetValue(fileInfo, out transferAdditionalInfo);
                                // The tile's date is the string form of the file's last
                                // modification time; readStoredParameterSet compares a
                                // caller-supplied date against the header date, not against this
                                // string.
                                var fileDate = fileInfo.LastFileModificationTime.ToString();

                                var typeData = transferAdditionalInfo.Type;
                                var fileData = fileInfo.FileName;
                                var descriptionData = transferAdditionalInfo.Description;
                                var pbidData = transferAdditionalInfo.Pbid;
                                var parametersData = transferAdditionalInfo.Parameters;
                                // Each tile gets exactly one detail row, and that row holds the
                                // full stored file name rather than the shortened display name.
                                List<AdditionalTransferUIModel> additionalTransferUIModelData = new List<AdditionalTransferUIModel> { new AdditionalTransferUIModel() { TypeData  = typeData, FileData = fileData, DateData = fileDate, DescriptionData = descriptionData, PBIDData = pbidData, ParametersData = parametersData } };
                                if (storageType == FileStorageType.Local)
                                {
                                    transferUILocalModelCollection.Add(new TransferUIModel(additionalTransferUIModelData) { FileName = displayFileName, FileDate = fileDate });
                                }
                                else
                                {
                                    transferUIDownloadedModelCollection.Add(new TransferUIModel(additionalTransferUIModelData) { FileName = displayFileName, FileDate = fileDate });
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                    MessagingCenter.Send(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
                }
                // The return happens inside the lock, so the caller gets the collection the
                // rebuild just filled, or the partly filled one after an exception.
                if (storageType == FileStorageType.Local)
                {
                    return transferUILocalModelCollection;
                }
                else
                {
                    return transferUIDownloadedModelCollection;
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Lists every address the connected drive's description defines, as keys with null values
        /// that UploadParametersFromDevice then fills. An object without sub-objects gives one key
        /// with subindex 0, an array gives one key per element, and a record gives one key per
        /// entry plus ":0" when it names a zero entry. It also sets the flag that lets the next
        /// save conflict ask for confirmation.
        /// </summary>
        public Dictionary<string, object> GetParametersToUpload(DriveModel selectedDrive)
        {
            isUploadAndSaveInGDCFileInProgress = true;
            Dictionary<string, object> attrIndexDictionary = new Dictionary<string, object>();
            try
            {
                if (selectedDrive != null)
                {
                    foreach (var item in selectedDrive.DriveDescription.IndexObjectList.indexObjectList)
                    {
                        // True only when neither the record list nor the array list has any
                        // entries; an object with both is handled by the array branch, since that
                        // branch is tested first.
                        if ((item.SubIndexObjectRecord == null || item.SubIndexObjectRecord.subObjectRecordList == null || item.SubIndexObjectRecord.subObjectRecordList.Count == 0) && (item.SubIndexObjectArray == null || item.SubIndexObjectArray.subObjectRecordArray == null || item.SubIndexObjectArray.subObjectRecordArray.Count == 0)) //value for 0 is stored as IndexObject
                        {
                            fillUploadParamDictionary(item.attributes, item.AttrIndex, 0, ref attrIndexDictionary);
                        }
                        else if (item.SubIndexObjectArray != null && item.SubIndexObjectArray.subObjectRecordArray != null && item.SubIndexObjectArray.subObjectRecordArray.Count > 0)
                        {
                            foreach (var subItem in item.SubIndexObjectArray.subObjectRecordArray)
                            {
                                fillUploadParamDictionary(subItem.attributes, item.AttrIndex, subItem.attrSubIndex, ref attrIndexDictionary);
                            }
                        }
                        else if (item.SubIndexObjectRecord != null && item.SubIndexObjectRecord.subObjectRecordList != null && item.SubIndexObjectRecord.subObjectRecordList.Count > 0)
                        {
                            // The zero subindex of a record is listed only when the record gives
                            // it a name; the key takes its attributes from the parent object.
                            if (item.SubIndexObjectRecord.subObjectZeroName != null)
                            {
                                fillUploadParamDictionary(item.attributes, item.AttrIndex, "0", ref attrIndexDictionary);
                            }
                            foreach (var subItem in item.SubIndexObjectRecord.subObjectRecordList)
                            {
                                fillUploadParamDictionary(subItem.attributes, item.AttrIndex, subItem.attrSubIndex, ref attrIndexDictionary);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                // After a failure the caller still gets the keys added before the exception,
                // alongside the false completion message.
                MessagingCenter.Send(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
            }
            return attrIndexDictionary;
        }

        /// <summary>
        /// Builds the same key set as GetParametersToUpload, but fills each value from the actual
        /// values already held in the drive description instead of reading the drive. It does not
        /// set the upload flag and sends no message on failure, so it can feed
        /// SaveParametersInExistingGdcFile without a device round trip.
        /// </summary>
        public Dictionary<string, object> GetParametersToSaveInGDC(DriveModel selectedDrive)
        {
            Dictionary<string, object> attrIndexDictionary = new Dictionary<string, object>();
            try
            {
                if (selectedDrive != null)
                {
                    var driveDescription = selectedDrive.DriveDescription;
                    foreach (var item in driveDescription.IndexObjectList.indexObjectList)
                    {
                        if ((item.SubIndexObjectRecord == null || item.SubIndexObjectRecord.subObjectRecordList == null || item.SubIndexObjectRecord.subObjectRecordList.Count == 0) && (item.SubIndexObjectArray == null || item.SubIndexObjectArray.subObjectRecordArray == null || item.SubIndexObjectArray.subObjectRecordArray.Count == 0)) //value for 0 is stored as IndexObject
                        {
                            var paramAddKey = fillGDCUploadParamDictionary(item.attributes, item.AttrIndex, 0, ref attrIndexDictionary);
                            // Values are taken with VALUE_TYPE_ACTUAL, the same kind the
                            // simulation path of UploadParametersFromDevice reads first.
                            attrIndexDictionary[paramAddKey] = driveDescription.GetReadParamValues<object>(ReadValueParams.VALUE_TYPE_ACTUAL, item.AttrIndex.ToString(), "0");
                        }
                        else if (item.SubIndexObjectArray != null && item.SubIndexObjectArray.subObjectRecordArray != null && item.SubIndexObjectArray.subObjectRecordArray.Count > 0)
                        {
                            foreach (var subItem in item.SubIndexObjectArray.subObjectRecordArray)
                            {
                                var paramAddKey = fillGDCUploadParamDictionary(subItem.attributes, item.AttrIndex, subItem.attrSubIndex, ref attrIndexDictionary);
                                attrIndexDictionary[paramAddKey] = driveDescription.GetReadParamValues<object>(ReadValueParams.VALUE_TYPE_ACTUAL, item.AttrIndex.ToString(), subItem.attrSubIndex.ToString());
                            }
                        }
                        else if (item.SubIndexObjectRecord != null && item.SubIndexObjectRecord.subObjectRecordList != null && item.SubIndexObjectRecord.subObjectRecordList.Count > 0)
                        {
                            if (item.SubIndexObjectRecord.subObjectZeroName != null)
                            {
                                var paramAddKey = fillGDCUploadParamDictionary(item.attributes, item.AttrIndex, "0", ref attrIndexDictionary);
                                attrIndexDictionary[paramAddKey] = driveDescription.GetReadParamValues<object>(ReadValueParams.VALUE_TYPE_ACTUAL, item.AttrIndex.ToString(), "0");
                            }
                            foreach (var subItem in item.SubIndexObjectRecord.subObjectRecordList)
                            {
                                var paramAddKey = fillGDCUploadParamDictionary(subItem.attributes, item.AttrIndex, subItem.attrSubIndex, ref attrIndexDictionary);
                                attrIndexDictionary[paramAddKey] = driveDescription.GetReadParamValues<object>(ReadValueParams.VALUE_TYPE_ACTUAL, item.AttrIndex.ToString(), subItem.attrSubIndex.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return attrIndexDictionary;
        }

        /// <summary>
        /// Fills a dictionary from GetParametersToUpload with values read from the connected drive.
        /// Numeric types are gathered and read in blocks by readParamsInBlock, 64-bit and string
        /// types are read one at a time, and unparseable or untyped addresses are set to null. Each
        /// single read and each null entry adds one to progress, and that count goes to the block
        /// reader so its progress continues from there.
        /// </summary>
        public async Task UploadParametersFromDevice(Dictionary<string, object> attrIndexDictionary)
        {
            try
            {
                if (attrIndexDictionary != null)
                {
                    var drive = DriveService.DriveServiceInstance.ConnectedDrive;
                    if (drive != null)
                    {
                        // Polling is set to None before any read; the finally block only clears
                        // ShouldPollForDiagnosisData and does not restart polling.
                        DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.None);

                        var showProgressCount = 0;
                        List<GCIParameterBase> readParameters = new List<GCIParameterBase>();
                        List<string> addressKeyList = new List<string>(attrIndexDictionary.Keys);
                        foreach (var parameterAddress in addressKeyList)
                        {
                            GCIReadParameter readParameter = null;
                            try
                            {
                                // The constructor parses the address and may throw; such an
                                // address is logged and falls through to the null branch below.
                                readParameter = new GCIReadParameter(parameterAddress);
                            }
                            catch (Exception ex)
                            {
                                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                            }
                            if (readParameter != null && readParameter.ParamDataType != GCIParameterDataType.NONE)
                            {
                                var masterSlaveAddress = parameterAddress.Split(':');
                                // In simulation the value comes from the description's actual
                                // value, falling back to its default when that is null, and the
                                // entry is not counted in progress.
                                if (ApplicationUtility.IsSimulationInProgress)
                                {
                                    var simResp = drive.DriveDescription.GetReadParamValues<object>(ReadValueParams.VALUE_TYPE_ACTUAL, masterSlaveAddress[0], masterSlaveAddress[1]);
                                    if (simResp == null)
                                    {
                                        simResp = drive.DriveDescription.GetReadParamValues<object>(ReadValueParams.VALUE_TYPE_DEFAULT, masterSlaveAddress[0], masterSlaveAddress[1]);
                                    }
                                    attrIndexDictionary[parameterAddress] = simResp;
                                    continue;
                                }
                                // Types outside both groups keep their null value and add nothing
                                // to progress.
                                switch (readParameter.ParamDataType)
                                {
                                    case GCIParameterDataType.INTEGER_8:
                                    case GCIParameterDataType.INTEGER_16:
                                    case GCIParameterDataType.INTEGER_32:
                                    case GCIParameterDataType.UNSIGNED_8:
                                    case GCIParameterDataType.UNSIGNED_16:
                                    case GCIParameterDataType.UNSIGNED_32:
                                    case GCIParameterDataType.FLOAT_32:
                                        readParameters.Add(readParameter);
                                        break;

                                    case GCIParameterDataType.UNSIGNED_64:
                                    case GCIParameterDataType.VISIBLE_STRING:
                                    case GCIParameterDataType.OCTET_STRING:
                                        {
                                            try
                                            {
                                                // A single read asks with an empty value and type
                                                // NONE; a thrown read stores null for that address
                                                // and still counts one step of progress.
                                                attrIndexDictionary[parameterAddress] = await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<object>(GCIRequestType.ReadParameter, masterSlaveAddress[0], masterSlaveAddress[1], string.Empty, GCIParameterDataType.NONE, "", false);
                                            }
                                            catch (Exception ex)
                                            {
                                                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                                                attrIndexDictionary[parameterAddress] = null;
                                            }
                                            showProgressCount++;
                                            MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", showProgressCount);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                attrIndexDictionary[parameterAddress] = null;
                                showProgressCount++;
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", showProgressCount);
                            }
                        }
                        // When block reads are pending, their completion message comes from
                        // readParamsInBlock; because that call is not awaited, this method and its
                        // finally can finish before the blocks are read.
                        if (readParameters.Count > 0)
                        {
                            readParamsInBlock(readParameters, attrIndexDictionary, showProgressCount);
                        }
                        else
                        {
                            MessagingCenter.Send(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", attrIndexDictionary);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                // The false payload on the same message name marks the upload as failed.
                MessagingCenter.Send(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
            }
            finally
            {
                // Runs on every exit, including the early exits for a null dictionary or no drive.
                DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;                
            }
        }

        /// <summary>
        /// Turns an uploaded dictionary into a parameter set named after the connected drive, or
        /// after the unnamed text when the name is blank, and passes it to writeParameterSetInFile.
        /// Returns that method's result, or true when no drive is connected or an exception is
        /// caught before the write.
        /// </summary>
        public bool SaveParametersInGdcFile(Dictionary<string, object> attrIndexDictionary, FileStorageType storageType)
        {
            var isFileRenameCorrect = true;
            try
            {
                var connectedDrive = DriveService.DriveServiceInstance.ConnectedDrive;
                if (connectedDrive != null)
                {
                    GDCFileHeader gdcHeader = null;
                    if (string.IsNullOrWhiteSpace(connectedDrive.Name))
                    {
                        gdcHeader = new GDCFileHeader(LocalisedString.TXT_UNNAMED + ".gdc");
                    }
                    else
                    {
                        gdcHeader = new GDCFileHeader(connectedDrive.Name + ".gdc");
                    }
                    GDCFileModel gdcParamSet = new GDCFileModel(gdcHeader, true);
                    if (attrIndexDictionary != null && attrIndexDictionary.Count > 0)
                    {
                        List<string> addressKeyList = new List<string>();
                        addressKeyList.AddRange(attrIndexDictionary.Keys);
                        // Keys are sorted as strings, so entry numbers follow text order, e.g.
                        // "2000:10" gets a lower number than "2000:2".
                        addressKeyList.Sort();
                        var counter = 0;
                        var gdcService = GDCFileService.GDCFileServiceSharedInstance;
                        gdcParamSet.FileParameterDictionary = new Dictionary<string, GDCFileParameter>();
                        foreach (var item in addressKeyList)
                        {
                            attrIndexDictionary.TryGetValue(item, out var eachObj);
                            var masterSlaveAddress = item.Split(':');
                            var correctValue = string.Empty;
                            // The data type is looked up for every key but only decides anything
                            // when the formatted value is empty.
                            var dataType = connectedDrive.DriveDescription.GetReadParamValues<GCIParameterDataType>(ReadValueParams.VALUE_TYPE_DATA_TYPE, masterSlaveAddress[0], masterSlaveAddress[1]);
                            if (eachObj != null)
                            {
                                correctValue = gdcService.GetValueInCorrectFormatForFile(masterSlaveAddress[0], masterSlaveAddress[1], eachObj.ToString());
                            }
                            // An entry is kept when it formats to a non-empty value. An empty
                            // value is kept only for string types, so a null or empty string
                            // parameter still appears in the file while a number that failed to
                            // read is dropped. counter numbers the kept entries from 0 and ends as
                            // ParameterCount.
                            if (!correctValue.Equals(string.Empty))
                            {
                                gdcParamSet.FileParameterDictionary.Add(masterSlaveAddress[0] + ":" + masterSlaveAddress[1], new GDCFileParameter(counter, masterSlaveAddress[0], masterSlaveAddress[1], correctValue));
                                counter = counter + 1;
                            }
                            else
                            {
                                if (dataType.Equals(GCIParameterDataType.VISIBLE_STRING) || dataType.Equals(GCIParameterDataType.OCTET_STRING))
                                {
                                    gdcParamSet.FileParameterDictionary.Add(masterSlaveAddress[0] + ":" + masterSlaveAddress[1], new GDCFileParameter(counter, masterSlaveAddress[0], masterSlaveAddress[1], correctValue));
                                    counter = counter + 1;
                                }
                            }
                        }
                        gdcParamSet.ParameterCount = counter;
                    }
                    isFileRenameCorrect = writeParameterSetInFile(gdcParamSet, storageType);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return isFileRenameCorrect;
        }

        /// <summary>
        /// Rewrites the set currently open in DriveDiscoveryViewModel.GDCFile with new values,
        /// keeping only addresses that set already holds with a non-null value. The old file is
        /// deleted first; if the delete reports false, the set goes under a free name from
        /// CheckAndGetFileName. Returns the writer's result, or false when no drive is connected,
        /// no name results or an exception is caught.
        /// </summary>
        public Task<Boolean> SaveParametersInExistingGdcFile(Dictionary<string, object> attrIndexDictionary, GDCFileHeader fileHeader, FileStorageType storageType)
        {
            try
            {
                var parameterSetDictionary = SmartKeyPad.ViewModel.DriveDiscoveryViewModel.GDCFile.FileParameterDictionary;
                var connectedDrive = DriveService.DriveServiceInstance.ConnectedDrive;
                var newFileName = string.Empty;
                if (connectedDrive != null)
                {
                    GDCFileModel gdcParamSet = new GDCFileModel(fileHeader,true);
                    if (attrIndexDictionary != null && attrIndexDictionary.Count > 0)
                    {
                        List<string> addressKeyList = new List<string>();
                        addressKeyList.AddRange(attrIndexDictionary.Keys);
                        addressKeyList.Sort();
                        var counter = 0;
                        var gdcService = GDCFileService.GDCFileServiceSharedInstance;
                        gdcParamSet.FileParameterDictionary = new Dictionary<string, GDCFileParameter>();
                        foreach (var item in addressKeyList)
                        {
                            // Addresses missing from the open set, or stored there with a null
                            // value, are left out of the rewrite even if the dictionary has them.
                            if (parameterSetDictionary.ContainsKey(item))
                            {
                                parameterSetDictionary.TryGetValue(item, out var storedParam);
                                if (storedParam.EntryValue != null)
                                {
                                    attrIndexDictionary.TryGetValue(item, out var eachObj);
                                    var masterSlaveAddress = item.Split(':');
                                    var correctValue = string.Empty;
                                    var dataType = connectedDrive.DriveDescription.GetReadParamValues<GCIParameterDataType>(ReadValueParams.VALUE_TYPE_DATA_TYPE, masterSlaveAddress[0], masterSlaveAddress[1]);
                                    if (eachObj != null)
                                    {
                                        correctValue = gdcService.GetValueInCorrectFormatForFile(masterSlaveAddress[0], masterSlaveAddress[1], eachObj.ToString());
                                    }
                                    // Same keep rule as SaveParametersInGdcFile: non-empty values
                                    // always, empty values only for string types.
                                    if (!correctValue.Equals(string.Empty))
                                    {
                                        gdcParamSet.FileParameterDictionary.Add(masterSlaveAddress[0] + ":" + masterSlaveAddress[1], new GDCFileParameter(counter, masterSlaveAddress[0], masterSlaveAddress[1], correctValue));
                                        counter = counter + 1;
                                    }
                                    else
                                    {
                                        if (dataType.Equals(GCIParameterDataType.VISIBLE_STRING) || dataType.Equals(GCIParameterDataType.OCTET_STRING))
                                        {
                                            gdcParamSet.FileParameterDictionary.Add(masterSlaveAddress[0] + ":" + masterSlaveAddress[1], new GDCFileParameter(counter, masterSlaveAddress[0], masterSlaveAddress[1], correctValue));
                                            counter = counter + 1;
                                        }
                                    }
                                }
                            }
                        }
                        gdcParamSet.ParameterCount = counter;
                    }
                    // A successful delete frees the original name; otherwise CheckAndGetFileName
                    // supplies one such as "Pump(1)", without the extension.
                    if (DeleteGDCFile(storageType, gdcParamSet.FileHeader.FileName))
                    {
                        newFileName = gdcParamSet.FileHeader.FileName;
                    }
                    else
                    {
                        newFileName = CheckAndGetFileName(storageType, gdcParamSet.FileHeader.FileName);
                    }
                    if (!string.IsNullOrEmpty(newFileName) && gdcParamSet != null)
                    {
                        return Task.FromResult(GDCFileService.GDCFileServiceSharedInstance.WriteHeaderAndParameterSetEntries(newFileName, gdcParamSet, storageType));
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Passes to the file service only with a non-empty name and a set; exceptions are logged
        /// and not rethrown.
        /// </summary>
        public void WriteHeaderAndParameterSetEntries(string gdcFileName, GDCFileModel parameterSet, FileStorageType storageType)
        {
            try
            {
                if (!string.IsNullOrEmpty(gdcFileName) && parameterSet != null)
                {
                    GDCFileService.GDCFileServiceSharedInstance.WriteHeaderAndParameterSetEntries(gdcFileName, parameterSet, storageType);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Builds the save dictionary from the connected drive's stored actual values and rewrites
        /// the open set in the storage type recorded on DriveDiscoveryViewModel.
        /// </summary>
        public async Task<Boolean> SaveParametersinExistingGDCFile()
        {
            var attrIndexDictionary = TransferServiceSharedInstance.GetParametersToSaveInGDC(DriveService.DriveServiceInstance.ConnectedDrive);
            return await SaveParametersInExistingGdcFile(attrIndexDictionary, SmartKeyPad.ViewModel.DriveDiscoveryViewModel.GDCFile.FileHeader, SmartKeyPad.ViewModel.DriveDiscoveryViewModel.StorageType);
        }

        /// <summary>
        /// Returns a name not yet used in the storage: the base name if free, otherwise the base
        /// followed by (1), (2) and so on until no stored file matches exactly. The returned name
        /// lacks .gdc once stored files were checked, but comes back as given when the storage
        /// holds no files. E.g. with "Pump.gdc" and "Pump(1).gdc" stored, "Pump.gdc" gives
        /// "Pump(2)".
        /// </summary>
        public string CheckAndGetFileName(FileStorageType storageType, string fileName)
        {
            string newFileName = string.Empty;
            try
            {
                var gdcList = GDCFileService.GDCFileServiceSharedInstance.GetFileList(storageType);
                newFileName = fileName;
                var loopFileName = newFileName;
                var isDuplicateTrue = false;
                if (gdcList != null && gdcList.Count > 0)
                {
                    var counter = 0;
                    do
                    {
                        // Strips the extension on the first pass; later passes see the already
                        // stripped name, so the counter is appended to the bare base.
                        loopFileName = loopFileName.Contains(".gdc") ? loopFileName.Replace(".gdc", string.Empty) : loopFileName;
                        var finalFileName = loopFileName;
                        isDuplicateTrue = false;
                        if (counter != 0)
                        {
                            finalFileName = loopFileName + "(" + counter.ToString() + ")";
                        }
                        foreach (var tmpGdcFile in gdcList)
                        {
                            var tmpFileName = finalFileName + ".gdc";
                            // Names are compared by exact, case-sensitive string equality with the
                            // extension added back.
                            if (tmpGdcFile.FileName.Equals(tmpFileName))
                            {
                                isDuplicateTrue = true;
                                break;
                            }
                        }
                        if (isDuplicateTrue)
                        {
                            counter++;
                        }
                        else
                        {
                            newFileName = finalFileName;
                        }
                    } while (isDuplicateTrue);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return newFileName;
        }

        /// <summary>
        /// Picks from a stored set the entries the connected drive can accept: the address must
        /// exist in the drive description, be writable and not be excluded from download. Depending
        /// on the device's encoded type, some further addresses are skipped. Returns null when the
        /// set, its entries or the description is missing, an empty list when nothing qualifies,
        /// and the entries gathered so far if an exception stops the loop.
        /// </summary>
        public List<GDCFileParameter> GetParametersToDownloadIntoInverter(FileStorageType storageType, string fileName, string fileDate)
        {
            List<GDCFileParameter> downloadableParams = null;
            try
            {
                if (!string.IsNullOrEmpty(fileName) && !fileName.Contains(".gdc"))
                {
                    fileName += ".gdc";
                }
                var gdcParamSet = readStoredParameterSet(storageType, fileName, fileDate);
                var connectedDrive = DriveService.DriveServiceInstance.ConnectedDrive;
                var driveDescription = connectedDrive?.DriveDescription;
                if (gdcParamSet != null && gdcParamSet.FileParameterDictionary != null && driveDescription != null)
                {
                    var encodedTypeOfDevice = driveDescription.Identity.lanrovelSoftwareIdentification.encodedType;
                    downloadableParams = new List<GDCFileParameter>();
                    foreach (var eachGdcParam in gdcParamSet.FileParameterDictionary.Values)
                    {
                        var attrObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(eachGdcParam.EntryAddress + ":" + eachGdcParam.EntrySubAddress, driveDescription.IndexObjectList);
                        if (attrObject != null)
                        {
                            var attrWritable = false;
                            var attrExcludeFromDownload = false;
                            if (attrObject.attributes != null)
                            {
                                attrWritable = attrObject.attributes.attrAccessWrite;
                                attrExcludeFromDownload = attrObject.attributes.attrExcludeFromDownload;
                            }

                            if (attrWritable && !attrExcludeFromDownload)
                            {
                                // Address filtering applies only to devices whose encoded type
                                // does not start with the first prefix; for the second prefix just
                                // 9440 and 9441 are skipped, and for every other type four
                                // 256-address ranges are skipped as well.
                                if (!encodedTypeOfDevice.StartsWith("IOFW51AC", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // EntryAddress is read as hexadecimal, e.g. "1400" gives 5120,
                                    // the start of the first skipped range; the ranges run
                                    // 0x1400–0x14FF, 0x1600–0x16FF, 0x1800–0x18FF and
                                    // 0x1A00–0x1AFF.
                                    var address = Convert.ToInt64(eachGdcParam.EntryAddress, 16);
                                    if (!encodedTypeOfDevice.StartsWith("IOFW50AC", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        if ((address >= 5120 && address <= 5375) ||
                                            (address >= 5632 && address <= 5887) ||
                                            (address >= 6144 && address <= 6399) ||
                                            (address >= 6656 && address <= 6911) ||
                                            (address == 9440))
                                        {
                                            continue;
                                        }
                                        if (address == 9441)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (address == 9440 || address == 9441)
                                        {
                                            continue;
                                        }
                                    }
                                }
                                downloadableParams.Add(eachGdcParam);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return downloadableParams;
        }

        /// <summary>
        /// Writes a filtered set to the drive in three phases. First come the opening writes, then
        /// numeric entries in blocks through writeParamsInBlock and 64-bit and string entries one
        /// at a time, then the closing writes once the blocks finish. An entry is skipped when its
        /// type, index object or converted value is missing. In simulation the drive description is
        /// updated instead of the device. Completion carries the failed addresses, or false when
        /// nothing could start or an exception occurred.
        /// </summary>
        public async Task DownloadGDCFileIntoInverter(List<GDCFileParameter> writableParamSet)
        {
            var driveService = DriveService.DriveServiceInstance;
            try
            {
                if (driveService.ConnectedDrive != null)
                {
                    var driveCommunicationService = DriveCommunicationService.SharedInstance;
                    var driveDescription = driveService.ConnectedDrive.DriveDescription;
                    if (driveDescription != null)
                    {
                        DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.None);

                        var encodedTypeOfDevice = driveDescription.Identity.lanrovelSoftwareIdentification.encodedType;
                        var failedParameters = new List<string>();
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            var value = 0;
                            // Opening write of 0 to 2822:1; the closing write further down sends 1
                            // to the same address, so the parameter writes sit between the two.
                            await driveCommunicationService.ReadWriteSingleParameter<Boolean>(GCIRequestType.WriteParameter, PARAM_ADD_2822, PARAM_SUB_ADD_1, value.ToString());

							// Only the listed type prefixes get the extra 2022:32 and 2022:33
							// writes, both with value 1.
							if (encodedTypeOfDevice.StartsWith("IOFW51AC", StringComparison.CurrentCultureIgnoreCase)
								|| encodedTypeOfDevice.StartsWith("IOFW50AC", StringComparison.CurrentCultureIgnoreCase)
								|| encodedTypeOfDevice.StartsWith("IOFW6", StringComparison.CurrentCultureIgnoreCase))
                            {
                                value = 1;
                                var literal1 = 2022;
                                await driveCommunicationService.ReadWriteSingleParameter<Boolean>(GCIRequestType.WriteParameter, literal1.ToString(), PARAM_SUB_ADD_32, value.ToString());                               
                            }
                        }
                        if (writableParamSet != null)
                        {
                            var showProgressCount = 0;
                            var writeParameters = new List<GCIParameterBase>();
                            foreach (var eachGdcParam in writableParamSet)
                            {
                                var parameterAddress = eachGdcParam.EntryAddress + ":" + eachGdcParam.EntrySubAddress;
                                // Entries whose type cannot be found are skipped without counting
                                // toward progress.
                                var paramDataType =  getDataType(eachGdcParam.EntryAddress, eachGdcParam.EntrySubAddress, driveDescription.IndexObjectList);

                                if (paramDataType != GCIParameterDataType.NONE)
                                {
                                    var correctValue = eachGdcParam.EntryValue;
                                    var attrObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterAddress, driveDescription.IndexObjectList);
                                    if (attrObject != null)
                                    {
                                        // The stored text is converted back to the form the drive
                                        // takes; an empty result skips the entry.
                                        correctValue = driveDescription.GetValueFromCorrectFormat(attrObject, correctValue);
                                        if (!string.IsNullOrEmpty(correctValue))
                                        {
                                            GCIParameterBase writeParameter = new GCIWriteParameter(parameterAddress, paramDataType, correctValue);
                                            if (writeParameter.ParamDataType != GCIParameterDataType.NONE)
                                            {
                                                if (ApplicationUtility.IsSimulationInProgress)
                                                {
                                                    // In simulation the actual value in the description
                                                    // is updated, and a false result records the address
                                                    // as "0x" followed by the parameter's Address.
                                                    var isOperationSuccess = driveDescription.UpdateActualValue(eachGdcParam.EntryAddress, eachGdcParam.EntrySubAddress, correctValue, false);
                                                    if (!isOperationSuccess)
                                                    {
                                                        failedParameters.Add("0x" + writeParameter.Address);
                                                    }
                                                }
                                                else
                                                {
                                                    // Types outside both groups are neither written nor
                                                    // counted.
                                                    switch (writeParameter.ParamDataType)
                                                    {
                                                        case GCIParameterDataType.INTEGER_8:
                                                        case GCIParameterDataType.INTEGER_16:
                                                        case GCIParameterDataType.INTEGER_32:
                                                        case GCIParameterDataType.UNSIGNED_8:
                                                        case GCIParameterDataType.UNSIGNED_16:
                                                        case GCIParameterDataType.UNSIGNED_32:
                                                        case GCIParameterDataType.FLOAT_32:
                                                            writeParameters.Add(writeParameter);
                                                            break;
                                                        case GCIParameterDataType.UNSIGNED_64:
                                                        case GCIParameterDataType.VISIBLE_STRING:
                                                        case GCIParameterDataType.OCTET_STRING:
                                                            {
                                                                try
                                                                {
                                                                    var isFailureResponse = await driveCommunicationService.ReadWriteSingleParameter<Boolean>(GCIRequestType.WriteParameter, eachGdcParam.EntryAddress, eachGdcParam.EntrySubAddress, correctValue);
                                                                    // A true response from a single write marks the
                                                                    // address as failed; a thrown write is only logged
                                                                    // and is not added to the failed list.
                                                                    if (isFailureResponse)
                                                                    {
                                                                        failedParameters.Add("0x" + writeParameter.Address);
                                                                    }
                                                                    else
                                                                    {
                                                                        ApplicationUtility.IsParameterChanged = true;
                                                                    }
                                                                }
                                                                catch(Exception ex)
                                                                {
                                                                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                                                                }
                                                                // Progress counts each single write attempt, whether
                                                                // it succeeded, failed or threw.
                                                                showProgressCount = showProgressCount + 1;
                                                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", showProgressCount);
                                                                break;
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // When numeric entries are pending, writeParamsInBlock sends the
                            // completion with the failed list; otherwise it is sent here.
                            if (writeParameters.Count > 0)
                            {
                                await writeParamsInBlock(writeParameters, failedParameters, showProgressCount, writableParamSet.Count);
                            }
                            else
                            {
                                MessagingCenter.Send<TransferService, List<string>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", failedParameters);
                            }
                        }
                        // The closing writes run after writeParamsInBlock has completed.
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            var writeState = 1;
							if (encodedTypeOfDevice.StartsWith("IOFW51AC", StringComparison.CurrentCultureIgnoreCase)
								|| encodedTypeOfDevice.StartsWith("IOFW50AC", StringComparison.CurrentCultureIgnoreCase)
								|| encodedTypeOfDevice.StartsWith("IOFW6", StringComparison.CurrentCultureIgnoreCase))
                            {
                                var literal1 = 2022;
                                await driveCommunicationService.ReadWriteSingleParameter<Boolean>(GCIRequestType.WriteParameter, literal1.ToString(), PARAM_SUB_ADD_33, writeState.ToString());                                
                            }

                            await driveCommunicationService.ReadWriteSingleParameter<Boolean>(GCIRequestType.WriteParameter, PARAM_ADD_2822, PARAM_SUB_ADD_1, writeState.ToString());                           
                        }
                        // The closing writes above run even when writableParamSet is null, so the
                        // opening 0 on 2822:1 is followed by a 1.
                        return;
                    }
                    else
                    {
                        // No drive description: no write is attempted and listeners get false.
                        MessagingCenter.Send<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
                        return;
                    }                    
                }
                else
                {
                    MessagingCenter.Send<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
                }
                return;
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                MessagingCenter.Send<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
                return;
            }
            finally
            {
                DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
            }
        }
        /// <summary>
        /// Stores externally supplied file text through the file service; returns false for an
        /// empty name or data, or when an exception is caught.
        /// </summary>
        public bool WriteExternalFileDataToStorage(string fileName, string fileData)
        {
            var response = false;
            try
            {
                if (!string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(fileData))
                {
                    response = GDCFileService.GDCFileServiceSharedInstance.WriteExternalFileDataToStorage(fileName, fileData);                                                            
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return response;
        }
        /// <summary>
        /// Returns the file text from the file service, or an empty string for an empty path or on
        /// an exception.
        /// </summary>
        public string ReadExternalFileData(string sourceFilePath)
        {
            var fileData = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(sourceFilePath))
                {
                    fileData = GDCFileService.GDCFileServiceSharedInstance.ReadExternalFileData(sourceFilePath);                    
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return fileData;
        }
        /// <summary>
        /// Adds .gdc when the name lacks it anywhere, e.g. "Pump" becomes "Pump.gdc"; returns false
        /// when the file service throws.
        /// </summary>
        public bool DeleteGDCFile(FileStorageType storageType,string fileName)
        {
            var isDeleteDone = false;
            if (!string.IsNullOrEmpty(fileName) && !fileName.Contains(".gdc"))
            {
                fileName += ".gdc";
            }
            try
            {
                isDeleteDone = GDCFileService.GDCFileServiceSharedInstance.DeleteGDCFile(storageType, fileName);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return isDeleteDone;
        }

        /// <summary>
        /// Builds an HTML mail body from three localized paragraphs, the sender name and the
        /// callback number, joined by &lt;br/&gt; breaks. The body is produced only when the stored
        /// set can be read; its contents do not enter the text. An empty string is returned when
        /// the set is not found or an exception occurs.
        /// </summary>
        public string GetGDCEmailBody(FileStorageType storageType, string fileName, string fileDate)
        {
            var htmlContent = "<br/>";
            var emailBody = string.Empty;
            if (!string.IsNullOrEmpty(fileName) && !fileName.Contains(".gdc"))
            {
                fileName += ".gdc";
            }
            try
            {
                var gdcParamSet = readStoredParameterSet(storageType, fileName, fileDate);
                if (gdcParamSet != null)
                {
                    var senderName = string.Empty;
                    var callBackNum = string.Empty;
                    // A preference equal to the default text is replaced by that default as it is;
                    // any other value is trimmed.
                    if (AppPreferencesData.ServiceMailSenderName != LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT)
                    {
                        senderName = AppPreferencesData.ServiceMailSenderName.Trim();
                    }
                    else
                    {
                        senderName = LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT;
                    }
                    if (AppPreferencesData.ServiceMailCallbackNumber != LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT)
                    {
                        callBackNum = AppPreferencesData.ServiceMailCallbackNumber.Trim();
                    }
                    else
                    {
                        callBackNum = LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT;
                    }
                    // TXT_MAIL_1 and TXT_MAIL_2 are each followed by two breaks and TXT_MAIL_3 by
                    // one, then the sender name, a break and the callback number; the AppendLine
                    // newlines are only layout in the raw text, since HTML breaks come from the
                    // <br/> tags.
                    StringBuilder sb = new StringBuilder();
                    sb.Append(LocalisedString.TXT_MAIL_1 + htmlContent + htmlContent);
                    sb.AppendLine();
                    sb.Append(LocalisedString.TXT_MAIL_2 + htmlContent + htmlContent);
                    sb.AppendLine();
                    sb.Append(LocalisedString.TXT_MAIL_3 + htmlContent);
                    sb.Append(senderName + htmlContent);
                    sb.Append(callBackNum);

                    emailBody = sb.ToString();
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return emailBody;

        }

        /// <summary>
        /// Returns the file service's path for the name in that storage, or an empty string when it
        /// throws.
        /// </summary>
        public string GetGDCFilePath(FileStorageType storageType, string fileName)
        {
            var gdcFilePath=string.Empty;
            try
            {
                gdcFilePath = GDCFileService.GDCFileServiceSharedInstance.GetFilePath(storageType, fileName);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return gdcFilePath;
        }

        /// <summary>
        /// Same overall flow as DownloadGDCFileIntoInverter, but every supported type, BOOLEAN
        /// included, is written one parameter at a time with no block writes. Only 2822:1 is used
        /// for the opening and closing writes. In simulation no parameter is written and the drive
        /// description is left unchanged. Completion carries the failed addresses and is sent after
        /// the loop, before the closing write.
        /// </summary>
        public async Task DownloadGDCFileIntoInverteri900(List<GDCFileParameter> writableParamSet)
        {
            var driveService = DriveService.DriveServiceInstance;
            try
            {
                if (driveService.ConnectedDrive != null)
                {
                    var driveCommunicationService = DriveCommunicationService.SharedInstance;
                    var driveDescription = driveService.ConnectedDrive.DriveDescription;
                    if (driveDescription != null)
                    {
                        DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.None);

                        var failedParameters = new List<string>();
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            var value = 0;
                            // Opening write of 0 to 2822:1, matched by the write of 1 after the
                            // loop.
                            await driveCommunicationService.ReadWriteSingleParameter<Boolean>(GCIRequestType.WriteParameter, PARAM_ADD_2822, PARAM_SUB_ADD_1, value.ToString());
                        }
                        if (writableParamSet != null)
                        {
                            var showProgressCount = 0;
                            foreach (var eachGdcParam in writableParamSet)
                            {
                                var parameterAddress = eachGdcParam.EntryAddress + ":" + eachGdcParam.EntrySubAddress;
                                var paramDataType = getDataType(eachGdcParam.EntryAddress, eachGdcParam.EntrySubAddress, driveDescription.IndexObjectList);

                                if (paramDataType != GCIParameterDataType.NONE)
                                {
                                    var correctValue = eachGdcParam.EntryValue;
                                    var attrObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(parameterAddress, driveDescription.IndexObjectList);
                                    if (attrObject != null)
                                    {
                                        correctValue = driveDescription.GetValueFromCorrectFormat(attrObject, correctValue);
                                        if (!string.IsNullOrEmpty(correctValue))
                                        {
                                            GCIParameterBase writeParameter = new GCIWriteParameter(parameterAddress, paramDataType, correctValue);
                                            // During simulation every entry is passed over here,
                                            // so the failed list sent at the end is empty.
                                            if (writeParameter.ParamDataType != GCIParameterDataType.NONE && !ApplicationUtility.IsSimulationInProgress)
                                            {
                                                switch (writeParameter.ParamDataType)
                                                {
                                                    case GCIParameterDataType.INTEGER_8:
                                                    case GCIParameterDataType.INTEGER_16:
                                                    case GCIParameterDataType.INTEGER_32:
                                                    case GCIParameterDataType.UNSIGNED_8:
                                                    case GCIParameterDataType.UNSIGNED_16:
                                                    case GCIParameterDataType.UNSIGNED_32:
                                                    case GCIParameterDataType.UNSIGNED_64:
                                                    case GCIParameterDataType.FLOAT_32:
                                                    case GCIParameterDataType.VISIBLE_STRING:
                                                    case GCIParameterDataType.OCTET_STRING:
                                                    case GCIParameterDataType.BOOLEAN:
                                                        {
                                                            try
                                                            {
                                                                // A true response marks the address as failed; a
                                                                // thrown write is only logged and counted in
                                                                // progress.
                                                                var isFailureResponse = await driveCommunicationService.ReadWriteSingleParameter<Boolean>(GCIRequestType.WriteParameter, eachGdcParam.EntryAddress, eachGdcParam.EntrySubAddress, correctValue);
                                                                if (isFailureResponse)
                                                                {
                                                                    failedParameters.Add("0x" + writeParameter.Address);
                                                                }
                                                                else
                                                                {
                                                                    ApplicationUtility.IsParameterChanged = true;
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                                                            }
                                                            showProgressCount = showProgressCount + 1;
                                                            MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", showProgressCount);
                                                            break;
                                                        }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Sent once after all single writes, since this path has no block
                            // writer to send it.
                            MessagingCenter.Send<TransferService, List<string>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", failedParameters);
                        }
                        if (!ApplicationUtility.IsSimulationInProgress)
                        {
                            var writeState = 1;
                            // Closing write of 1 to 2822:1; it runs even when writableParamSet is
                            // null.
                            await driveCommunicationService.ReadWriteSingleParameter<Boolean>(GCIRequestType.WriteParameter, PARAM_ADD_2822, PARAM_SUB_ADD_1, writeState.ToString());
                        }
                        return;
                    }
                    else
                    {
                        MessagingCenter.Send<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
                        return;
                    }
                }
                else
                {
                    MessagingCenter.Send<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
                }
                return;
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                MessagingCenter.Send<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
                return;
            }
            finally
            {
                DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
            }
        }

        /// <summary>
        /// Like UploadParametersFromDevice, but every supported type, BOOLEAN included, is read one
        /// parameter at a time. The completion message is sent here once all reads are done. In
        /// simulation, addresses that parse with a known type are skipped, keep the values already
        /// in the dictionary and add nothing to progress.
        /// </summary>
        public async Task UploadParametersFromDevicei900(Dictionary<string, object> attrIndexDictionary)
        {
            try
            {
                if (attrIndexDictionary != null && DriveService.DriveServiceInstance.ConnectedDrive != null)
                {
                    DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.None);

                    var showProgressCount = 0;
                    List<string> addressKeyList = new List<string>(attrIndexDictionary.Keys);
                    foreach (var parameterAddress in addressKeyList)
                    {
                        GCIReadParameter readParameter = null;
                        try
                        {
                            // The constructor parses the address and may throw; such an address is
                            // logged and falls through to the null branch below.
                            readParameter = new GCIReadParameter(parameterAddress);
                        }
                        catch (Exception ex)
                        {
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                        }
                        if (readParameter != null && readParameter.ParamDataType != GCIParameterDataType.NONE)
                        {
                            var masterSlaveAddress = parameterAddress.Split(':');
                            if (ApplicationUtility.IsSimulationInProgress)
                            {
                                continue;
                            }
                            switch (readParameter.ParamDataType)
                            {
                                case GCIParameterDataType.INTEGER_8:
                                case GCIParameterDataType.INTEGER_16:
                                case GCIParameterDataType.INTEGER_32:
                                case GCIParameterDataType.UNSIGNED_8:
                                case GCIParameterDataType.UNSIGNED_16:
                                case GCIParameterDataType.UNSIGNED_32:
                                case GCIParameterDataType.UNSIGNED_64:
                                case GCIParameterDataType.FLOAT_32:
                                case GCIParameterDataType.VISIBLE_STRING:
                                case GCIParameterDataType.OCTET_STRING:
                                case GCIParameterDataType.BOOLEAN:
                                    {
                                        try
                                        {
                                            // A thrown read stores null for that address; each
                                            // read, failed or not, adds one step of progress.
                                            attrIndexDictionary[parameterAddress] = await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<object>(GCIRequestType.ReadParameter, masterSlaveAddress[0], masterSlaveAddress[1], string.Empty, GCIParameterDataType.NONE, "", false);
                                        }
                                        catch (Exception ex)
                                        {
                                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                                            attrIndexDictionary[parameterAddress] = null;
                                        }
                                        showProgressCount++;
                                        MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", showProgressCount);
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            // Unparseable or untyped addresses become null and still count one
                            // step, so progress can reach the number of keys.
                            attrIndexDictionary[parameterAddress] = null;
                            showProgressCount++;
                            MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", showProgressCount);
                        }
                    }
                    MessagingCenter.Send(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", attrIndexDictionary);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                MessagingCenter.Send(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", false);
            }
            finally
            {
                // Runs on every exit; polling itself stays at None after the upload.
                DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
            }
        }
        #endregion
    }
}
