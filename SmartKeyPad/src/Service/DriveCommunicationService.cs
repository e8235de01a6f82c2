/*
 * Sends GCI requests to a drive and keeps the connection alive between them. Every drive request
 * except the keep-alive goes through communicateWithDrive. It falls back to the connected drive's
 * IP address, builds the request, sends it through the shared CommunicationService and parses the
 * reply; failures are logged and show up as default values rather than exceptions. ConnectToDrive
 * starts a background loop on the first connect, or wakes it on later connects. The loop reads the
 * keep-alive parameter about once a second, and DisconnectFromDrive suspends it with an infinite
 * delay. lockTokenObject keeps keep-alive sends and disconnects from running at the same time.
 */
using SmartKeyPad.Communication;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartKeyPad.Service
{
    public class DriveCommunicationService 
    {
        //Generic Communication With Drive
        private async Task<T> communicateWithDrive<T>(GCIRequestType requestType, GCIParameterBase[] parameters, GCIParameterDataType[] parameterDataTypes,
                                                     GCIFileModel fileModel, string ipAddress = "", bool isOpticalTracking=false)
        {
            // An empty ipAddress means the connected drive's address. If that is also missing, or
            // the request has no data, nothing is sent and default(T) is returned. Any exception
            // inside the try is logged and also yields default(T), so callers see 0, null or false
            // instead of a throw.
            T retVal = default(T);
            if (string.IsNullOrEmpty(ipAddress))
            {
                DriveModel driveModel = DriveService.DriveServiceInstance.ConnectedDrive;
                if (driveModel != null && !string.IsNullOrEmpty(driveModel.IpAddress))
                {
                    ipAddress = driveModel.IpAddress;
                }
            }
            try
            {
                ReadData readData = GCIRequestCreationService.CreateGCIRequest(requestType, parameters, fileModel);

                if (readData.RequestData != null && communicationService != null && (!string.IsNullOrEmpty(ipAddress)))
                {
                   
                    byte[] receivedData = await communicationService.SendGCIRequest(ipAddress, AppConstants.TCP_CLIENT_PORT,
                                                                                     readData.RequestData, readData.ReadBlockData, isOpticalTracking);



                    // For bool results, a send that returns no data counts as success; this is how
                    // CloseFile<bool> reports true. Other types pass the null data on to the
                    // parser.
                    if (receivedData == null && typeof(T).Equals(typeof(bool)))
                    {
                        return (T)Convert.ChangeType(true, typeof(T));
                    }
                    // Only file reads need the expected chunk length; fileModel is null for
                    // parameter requests, so they pass 0.
                    if (requestType == GCIRequestType.ReadFile)
                    {
                        retVal = GCIResponseParserService.ParseGCIResponse<T>(requestType, parameterDataTypes, readData.ReadBlockData, receivedData, readData.Part1, readData.Part2, fileModel.SegmentLength);
                    }
                    else
                    {
                        retVal = GCIResponseParserService.ParseGCIResponse<T>(requestType, parameterDataTypes, readData.ReadBlockData, receivedData, readData.Part1, readData.Part2, 0);
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return retVal;
        }

        // this function is specific for KEEP Alive functionality
        private async Task<T> communicateWithDriveKeepAlive<T>(GCIRequestType requestType, GCIParameterBase[] parameters, GCIParameterDataType[] parameterDataTypes,
                                                            GCIFileModel fileModel, string ipAddress = "", bool isOpticalTracking = false)
        {
            // Same path as communicateWithDrive, but a null reply goes to the parser even when T
            // is bool.
            T retVal = default(T);
            if (string.IsNullOrEmpty(ipAddress))
            {
                DriveModel driveModel = DriveService.DriveServiceInstance.ConnectedDrive;
                if (driveModel != null && !string.IsNullOrEmpty(driveModel.IpAddress))
                {
                    ipAddress = driveModel.IpAddress;
                }
            }
            try
            {
                ReadData readData = GCIRequestCreationService.CreateGCIRequest(requestType, parameters, fileModel);

                if (readData.RequestData != null && communicationService != null && !string.IsNullOrEmpty(ipAddress))
                {
                    byte[] receivedData = await communicationService.SendGCIRequest(ipAddress, AppConstants.TCP_CLIENT_PORT,
                                                                                       readData.RequestData, readData.ReadBlockData, isOpticalTracking);

                    if (requestType == GCIRequestType.ReadFile)
                    {
                        retVal = GCIResponseParserService.ParseGCIResponse<T>(requestType, parameterDataTypes, readData.ReadBlockData, receivedData, readData.Part1, readData.Part2, fileModel.SegmentLength);
                    }
                    else
                    {
                        retVal = GCIResponseParserService.ParseGCIResponse<T>(requestType, parameterDataTypes, readData.ReadBlockData, receivedData, readData.Part1, readData.Part2, 0);
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return retVal;
        }

        /// <summary>
        /// Runs on the first connect only: it sets the one-second interval, lets the loop run and
        /// starts it on a thread-pool thread.
        /// </summary>
        private void StartKeepAlive()
        {
            keepAliveTimerinMilliSeconds = 1000;
            _proceed = true;
            _task = Task.Run(() => RunKeepAliveAsync());

        }

        /// <summary>
        /// Restores the one-second interval, then cancels the token so that a pending infinite
        /// delay ends and the loop uses the new interval at once.
        /// </summary>
        private void ResumeKeepAlive()
        {
            keepAliveTimerinMilliSeconds = 1000;            

            if (TokenSource != null)
            {
                TokenSource.Cancel();
            }

        }

        private void SuspendKeepAlive()
        {
            // With -1, Task.Delay waits until the token is cancelled, so no keep-alive is sent
            // until ResumeKeepAlive runs.
            keepAliveTimerinMilliSeconds = -1;
        }

        /// <summary>
        /// Ends the loop for good. It clears _proceed and cancels any pending delay so the loop
        /// notices. It then waits for _task and clears it, so a later ConnectToDrive starts a new
        /// loop. The unsubscribe is in finally, so it runs even when stopping fails.
        /// </summary>
        private void StopKeepAlive(object Obj)
        {
            try
            {
                _proceed = false;

                if (TokenSource != null)
                {
                    TokenSource.Cancel();
                }

                if (_task != null)
                {
                    _task.Wait();
                    _task.Dispose();
                    _task = null;
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, "Error in Stopping Keep Alive "+e.Message);              
            }
            finally
            {
                MessagingCenter.Unsubscribe<Object>(this, "Stop the communication with drive");                
            }

        }

        /// <summary>
        /// Each pass waits keepAliveTimerinMilliSeconds. Then, holding lockTokenObject, it either
        /// skips one pass after a disconnect or sends a keep-alive read.
        /// </summary>
        public async void RunKeepAliveAsync()
        {
            // The token source is created here, so ResumeKeepAlive has nothing to cancel until the
            // loop has started.
            TokenSource = new CancellationTokenSource();
            while (_proceed)
            {
                try
                {
                    await Task.Delay(keepAliveTimerinMilliSeconds, TokenSource.Token);

                    lock (lockTokenObject)
                    {
                        if (syncKeepAliveFlag)
                        {
                            syncKeepAliveFlag = false;
                            // Clears the flag set by DisconnectFromDrive, so only one pass is
                            // skipped; the next delay then uses the suspended value of -1.
                            continue;
                        }
                        else
                        {
                            System.Console.WriteLine("Calling SendKeep Alive....");
                            // SendKeepAlive blocks on the reply while the lock is held, so a
                            // disconnect waits for a keep-alive that is already in progress.
                            SendKeepAlive();
                        }

                    }


                }
                catch (OperationCanceledException e)
                {
                    // Cancellation is how a suspended or stopping loop is woken. A cancelled
                    // source cannot be reused, so it is replaced under the lock before the next
                    // pass.
                    lock (lockTokenObject)
                    {
                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                        if (TokenSource != null)
                        {
                            TokenSource.Dispose();
                            TokenSource = null;
                        }

                        TokenSource = new CancellationTokenSource();
                    }
                }
                catch (Exception e)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                }
            }

        }

        /// <summary>
        /// Reads the keep-alive parameter from the connected drive and discards the value. Its data
        /// type is looked up in the drive description from the two parts of
        /// KeepAliveParameterAddress.
        /// </summary>
        private void SendKeepAlive()
        {
            try
            {

                DriveModel driveModel = DriveService.DriveServiceInstance.ConnectedDrive;

                if (driveModel == null)
                {
                    return;
                }

                GCIParameterDataType parameterDatatype = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription
                                            .GetReadParamValues<GCIParameterDataType>(ReadValueParams.VALUE_TYPE_DATA_TYPE, KeepAlive_ParamAdd[0], KeepAlive_ParamAdd[1]);



                GCIParameterBase parameter = null;

                int writevalue = 0;
                parameter = new GCIReadParameter(KeepAlive_ParamAdd[0] + ":" + KeepAlive_ParamAdd[1] , parameterDatatype, writevalue);
                 


                if (parameter != null)
                {
                    // Wait blocks this loop until the send finishes, so the next delay starts only
                    // after the reply.
                    communicateWithDriveKeepAlive<Int32>(GCIRequestType.ReadParameter, new GCIParameterBase[] { parameter }, new GCIParameterDataType[] { parameter.ParamDataType }, null).Wait();
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Holding lockTokenObject lets a keep-alive send that has already started finish first,
        /// and stops a new one from starting while the link closes. The flag makes the loop skip
        /// the pass that follows, and the suspend then holds it in an infinite delay.
        /// </summary>
        public void DisconnectFromDrive(string ipAddress = null)
        {

            try
            {
                lock (lockTokenObject)
                {
                    syncKeepAliveFlag = true;
                    SuspendKeepAlive();
                    CommunicationService.CommunicationServiceInstance.DisconnectFromDrive();
                } 
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

        }

        /// <summary>
        /// Opens the connection, then starts the keep-alive loop on the first call or wakes the
        /// suspended loop on later calls. Only StopKeepAlive clears _task, so _task tells a first
        /// connect from a reconnect. If connecting throws, the error is logged and the keep-alive
        /// state stays as it was.
        /// </summary>
        public async Task ConnectToDrive(string ipAddress, int port)
        {
            try
            {
                await CommunicationService.CommunicationServiceInstance.ConnectToDrive(ipAddress, port);
                if (_task == null)
                {
                    StartKeepAlive();
                }
                else
                {
                    ResumeKeepAlive();
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        #region public
        public int GetMaxReadWriteParamCount()
        {
            int maxparams = 0;
            try
            {
                DriveModel driveModel = DriveService.DriveServiceInstance.ConnectedDrive;

                if (driveModel != null)
                {
                    // With a segment size of 1024, the formula below gives (1024 - 28) / 8 - 1 =
                    // 123 parameters per request.
                    maxparams = driveModel.SegmentSize;
                    //(max segment size for read and write param - 28)/8-1
                    maxparams = (maxparams - 28) / 8 - 1;
                }

                // Segment sizes below 36 make the result negative, so it falls back to 25. With no
                // connected drive it stays 0, because the fallback applies only to negative
                // values.
                if (maxparams < 0)
                {
                    maxparams = 25;///Set to default value 25
                }
                
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return maxparams;
        }

        /// <summary>
        /// Rounds up: 60 parameters at 25 per request give 2 with 10 left over, so 3 requests. A
        /// maxNumberOfParameter of 0 throws DivideByZeroException, which is logged, and 0 is
        /// returned.
        /// </summary>
        public int GetReadWriteParamCount(int paramListCount,int maxNumberOfParameter)
        {
            int readWriteParamCount = 0;
            try
            {
                readWriteParamCount = paramListCount / maxNumberOfParameter;

                if ((paramListCount % maxNumberOfParameter) > 0)
                {
                    readWriteParamCount++;
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return readWriteParamCount;
        }

        /// <summary>
        /// Copies batch readWriteIndex of parameterList into new arrays that replace the caller's
        /// arrays. pointer is the list index where the batch starts and should equal
        /// maxNumberOfParameter * readWriteIndex, which is what the size calculation assumes.
        /// </summary>
        public void FillParamAndDataTypeArray(int maxNumberOfParameter, int readWriteIndex, int pointer, List<GCIParameterBase> parameterList, ref GCIParameterBase[] parameterArray, ref GCIParameterDataType[] parameterDataTypeArray)
        {
            int paramArrayItemCount = maxNumberOfParameter;

            try
            {
                // The last batch may be short: 60 parameters, 25 per batch and index 2 give 60 -
                // 50 = 10 items.
                if (parameterList.Count < maxNumberOfParameter * (readWriteIndex + 1))
                {
                    paramArrayItemCount = parameterList.Count - (maxNumberOfParameter * readWriteIndex);
                }

                int paramcounter = 0;

                parameterArray = new GCIParameterBase[paramArrayItemCount];
                parameterDataTypeArray = new GCIParameterDataType[paramArrayItemCount];

                for (int i = pointer; i < (paramArrayItemCount + pointer); i++)
                {
                    // Null entries and entries without an Address are left out, but the arrays
                    // keep their full size, so skipped slots stay null at the end.
                    if (parameterList[i] != null && parameterList[i].Address != null)
                    {
                        parameterArray[paramcounter] = parameterList[i];
                        parameterDataTypeArray[paramcounter] = parameterArray[paramcounter].ParamDataType;
                        paramcounter++;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// If the request cannot be sent or fails inside communicateWithDrive, the result is 0; -1
        /// is returned only when an exception escapes that call.
        /// </summary>
        public async Task<int> GetSegmentSize(string ipAddress)
        {
            int segmentSize = -1;
            try
            {
                segmentSize = await communicateWithDrive<int>(GCIRequestType.GetSegmentSize, null, null,null, ipAddress);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return segmentSize;
        }

        /// <summary>
        /// Failure outcomes match GetSegmentSize: 0 from a failed request, -1 only when an
        /// exception escapes.
        /// </summary>
        public async Task<int> GetFileSize(string fileName, string ipAddress = "")
        {
            int fileSize = -1;
            GCIFileModel fileModel = new GCIFileModel() { FileName = fileName };
            try
            {
                fileSize = await communicateWithDrive<int>(GCIRequestType.GetFileSize, null, null, fileModel, ipAddress);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return fileSize;
        }

        public async Task<int> OpenFile(string fileName, string mode, string ipAddress = "")
        {
            int fileHandle = -1;
            GCIFileModel fileModel = new GCIFileModel() { FileName = fileName, Mode = mode };
            try
            {
                fileHandle = await communicateWithDrive<int>(GCIRequestType.OpenFile, null, null,  fileModel, ipAddress);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return fileHandle;
        }

        /// <summary>
        /// Copies a drive file into writer chunk by chunk. It returns true when an error occurred
        /// and false on success, and the handle, once opened, is always closed in finally.
        /// </summary>
        public async Task<bool> ReadFile(string fileName, int fileSize, BinaryWriter writer, string ipAddress = "")
        {
            bool isError = false;
            int offset = 0;
            int fileHandle = -1;
            try
            {
                // The file is opened on the same drive the chunks are read from and the handle
                // is closed on.
                fileHandle = await OpenFile(fileName, "rb", ipAddress);
                if (fileHandle != -1)
                {
                    int segmentSize = await GetSegmentSize(ipAddress);
                    // 28 bytes is the size of the StatusWord = 4 + Header =16 + TransactionInformation = 8
                    int byteCount = segmentSize - 28;
                    // For a 2500-byte file and a segment size of 1024, byteCount is 996 and the
                    // chunks are 996, 996 and 508 bytes.
                    while (offset < fileSize)
                    {
                        int lengthValue = Math.Min(byteCount, (fileSize - offset));
                        GCIFileModel fileModel = new GCIFileModel() { FileHandle = fileHandle, SegmentOffset = offset, SegmentLength = lengthValue };
                        int retries = 0;
                        bool isResponseReceived = false;
                        byte[] data = null;
                        // Each chunk gets MAX_FILE_READ_RETRIES + 1 attempts. After the fourth
                        // null reply, retries is 4, and the throw turns the whole read into an
                        // error.
                        while (!isResponseReceived)
                        {
                            if (retries > MAX_FILE_READ_RETRIES)
                            {
                                throw new Exception();
                            }
                            data = await communicateWithDrive<byte[]>(GCIRequestType.ReadFile, null, null, fileModel, ipAddress);
                            isResponseReceived = (data != null);
                            retries++;
                        }
                        if (data != null)
                        {
                            writer.Write(data);
                        }
                        // The offset moves by the number of bytes actually returned, so the next
                        // chunk starts where this one ended.
                        offset = offset + (Convert.ToInt32(data.Length));
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                isError = true;
            }
            finally
            {
                if (fileHandle != -1)
                {
                    await CloseFile<Boolean>(fileHandle, ipAddress);
                }
            }
            return isError;

        }

        /// <summary>
        /// The caller chooses T; with bool, a reply that carries no data reads as true.
        /// </summary>
        public async Task<T> CloseFile<T>(int fileHandle, string ipAddress = "")
        {
            T closeFile = default(T);
            GCIFileModel fileModel = new GCIFileModel() { FileHandle = fileHandle };
            try
            {
                closeFile = await communicateWithDrive<T>(GCIRequestType.CloseFile, null, null,  fileModel, ipAddress);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return closeFile;
        }
        #endregion

        #region Internal
        /// <summary>
        /// Reads or writes one parameter addressed as address:subAddress. When dataType is NONE, it
        /// is looked up in the connected drive's description, which needs a connected drive.
        /// Request types other than ReadParameter and WriteParameter build no parameter, send
        /// nothing and return default(T).
        /// </summary>
        public async Task<T> ReadWriteSingleParameter<T>(GCIRequestType requestType, string address, string subAddress, string readWriteValue,
                                                           GCIParameterDataType dataType = GCIParameterDataType.NONE, string ipAddress = "", bool isOpticalTracking=false)
        {
            T retVal = default(T);
            try
            {
                if (dataType == GCIParameterDataType.NONE)
                {
                    dataType = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription
                                            .GetReadParamValues<GCIParameterDataType>(ReadValueParams.VALUE_TYPE_DATA_TYPE, address, subAddress);
                }
                GCIParameterBase parameter = null;
                if (requestType == GCIRequestType.ReadParameter)
                {
                    int writevalue = 0;
                    if (!string.IsNullOrEmpty(readWriteValue))
                    {
                        // A non-numeric value leaves writevalue at 0, because TryParse sets its
                        // out argument to 0 on failure.
                        Int32.TryParse(readWriteValue, out writevalue);
                    }
                    parameter = new GCIReadParameter(address + ":" + subAddress, dataType, writevalue);
                }
                else if (requestType == GCIRequestType.WriteParameter)
                {
                    parameter = new GCIWriteParameter(address + ":" + subAddress, dataType, readWriteValue);
                }
                if (parameter != null)
                {

                    retVal = await communicateWithDrive<T>(requestType, new GCIParameterBase[] { parameter }, new GCIParameterDataType[] { parameter.ParamDataType }, null, ipAddress,isOpticalTracking);

                  }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Sends one prepared batch to the connected drive. An empty array sends nothing and
        /// returns default(T).
        /// </summary>
        public async Task<T> ReadWriteBlockParameter<T>(GCIRequestType requestType, GCIParameterBase[] parameterArray, GCIParameterDataType[] parameterDataTypeArray)
        {
            T retVal = default(T);
            try
            {
                if (parameterArray.Length != 0)
                {
                    T receivedValue = await communicateWithDrive<T>(requestType, parameterArray, parameterDataTypeArray, null);
                    retVal = (T)Convert.ChangeType(receivedValue, typeof(T));
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return retVal;
        }
        #endregion

#region Instance and Property

        /// <summary>
        /// Created once, when the class is first used; the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static DriveCommunicationService service = new DriveCommunicationService();

        private DriveCommunicationService()
        {
             // Every send uses this captured CommunicationService; communicateWithDrive sends
             // nothing while it is null.
             communicationService =  CommunicationService.CommunicationServiceInstance;
        }

        public static DriveCommunicationService SharedInstance
        {
            get  
            {  
                return service;  
            }
        }

        CommunicationService communicationService;
        private const int MAX_FILE_READ_RETRIES = 3;
        /// <summary>
        /// 1000 while the keep-alive runs, -1 while it is suspended.
        /// </summary>
        int keepAliveTimerinMilliSeconds;
        bool _proceed;
        /// <summary>
        /// Cancels the pending keep-alive delay and is replaced with a new source after each
        /// cancellation.
        /// </summary>
        private CancellationTokenSource TokenSource;
        private string KEEP_ALIVE_PARAM_ADDRESS;
        private string[] KeepAlive_ParamAdd;
        private readonly object lockTokenObject = new object();
        private Task _task;
        /// <summary>
        /// Set by DisconnectFromDrive to skip one keep-alive pass, and cleared by the loop when it
        /// skips.
        /// </summary>
        private bool syncKeepAliveFlag = false;

        public string KeepAliveParameterAddress
        {
            get
            {
                return KEEP_ALIVE_PARAM_ADDRESS;
            }

            set
            {
                KEEP_ALIVE_PARAM_ADDRESS = value;               
                // "100:2" becomes { "100", "2" }. A value without ':' gives one part, so
                // SendKeepAlive fails on index 1, logs the error and sends nothing.
                KeepAlive_ParamAdd = KEEP_ALIVE_PARAM_ADDRESS.Split(':');
            }
        }
#endregion
    }
}
