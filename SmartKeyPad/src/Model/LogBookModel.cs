/*
 * Builds the list of logbook entries shown for an i500 drive by reading a ring of logbook slots
 * stored under object index 2006 in the drive description. Build reads three header subindices
 * (newest logged number, number of stored slots, current slot) and works out which slots to poll.
 * It registers each of those slots as an online parameter and decodes every non-empty slot into a
 * LogBookModel through hexStringToByteArray, isMessageEmpty and initialize. The builder keeps its
 * collection and its empty-slot tracking in static fields, so results and counters carry over from
 * one Build call to the next. The static LogbookTransact and FileVersion properties are driven by
 * the i900 builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using SmartKeyPad.Service;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Utility;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    //Model for the log book implementation for the i500 and i900 drives in SKA
    public partial class LogBookModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Count of valid i500 logbook entries; every Build call sets it to the number of slots
        /// polled, a rebuild then lowers it once for each blank, short or repeatedly empty slot,
        /// and it is zeroed when the newest number is below 6.
        /// </summary>
        public static int NumberOfLogBookMessages { get; set; } = 0;
        private byte newestMessageWhenLastPolled = 0;
        private byte lastNUmberofEntries = 0;
        private ObservableCollection<LogBookModel> logBookCollection = new ObservableCollection<LogBookModel>();
        /// <summary>
        /// The three header subindices Build reads: newest logged message number, number of stored
        /// messages and current message address.
        /// </summary>
        public static readonly string[] parameterIndexList = new string[] { "2006:0", "2006:1", "2006:2" };

        /// <summary>
        /// Returns whichever builder is registered with DriveService for LogBookModel; each nested
        /// builder registers itself only when its Instance property is first read.
        /// </summary>
        public static IBuilder<LogBookModel> Builder
        {
            get { return DriveService.DriveServiceInstance.GetBuild<LogBookModel>(); }
        }

        public string FailureSource { get; set; }
        public string FailureCode { get; set; }
        public string FailureReason { get; set; }
        public string FailureIcon { get; set; }

        public static uint FileVersion { get; set; }

        /// <summary>
        /// Export and parse state of the i900 logbook upload; UploadLogFile advances it step by
        /// step across successive Build calls, starting from InActive.
        /// </summary>
        public static LogbookTransact LogbookTransact
        {
            get { return logbookTransact; }
            set { logbookTransact = value; }
        }

        private static LogbookTransact logbookTransact = LogbookTransact.InActive;

        /// <summary>
        /// Private, so entries are created only by the nested builders.
        /// </summary>
        private LogBookModel() { }

        /// <summary>
        /// This class build the model for Log Book Hint for i500 SKA
        /// </summary>
        public class i500LogbookBuilder
        {
            /// <summary>
            /// private constructor for setting builder delegate in the DriveService instance
            /// </summary>
            private i500LogbookBuilder()
            {
                // Registering under the "i500" key lets DriveService call Build for drives of that
                // type; this runs once, on the first read of Instance.
                DriveService.DriveServiceInstance.RegisterModelBuilders<LogBookModel>("i500", Build);
            }
            ///<summary>
            /// Singleton instance
            ///</summary>
            private static i500LogbookBuilder instance = null;
            public static i500LogbookBuilder Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new i500LogbookBuilder();
                    }
                    return instance;
                }
            }
            /// <summary>
            /// Static state lives for the whole session: logbookCollection holds the last built
            /// list, which is returned again when the current slot shows nothing new.
            /// </summary>
            private static LogBookModel logBookModel = null;
            private static ObservableCollection<LogBookModel> logbookCollection = null;
            private static string logBookIndex = "2006";
            /// <summary>
            /// isFirst and indexOfEmptyMessage remember the last all-zero slot seen by an earlier
            /// pass, so a slot found empty again on a later pass is taken out of the message count.
            /// </summary>
            private static bool isFirst = true;
            private static int indexOfEmptyMessage = 0;

            /// <summary>
            /// Build method  for Logbook model
            /// </summary>
            /// <returns></returns>
            private static ObservableCollection<SmartKeyPadBaseModel> Build()
            {
                // The first call creates the shared collection; later calls reuse it.
                if (logBookModel == null)
                {
                    logBookModel = new LogBookModel();
                    logbookCollection = new ObservableCollection<LogBookModel>();
                }
                IndexSubObject indexObject = null;
                LxdObject newestLXDObject = null;
                LxdObject index = null;

                try
                {
                    IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    newestLXDObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2006:0", indexObjectList);
                    byte newestLoggedMessageNumber = 0;
                    // The newest number is read only from a live drive; the sub-object's data type
                    // is set to UNSIGNED_8 before its value is read and parsed as a byte.
                    if (newestLXDObject != null && !ApplicationUtility.IsSimulationInProgress)
                    {
                        DataType dtype = new DataType();
                        dtype.ArrValue = GCIParameterDataType.UNSIGNED_8;
                        newestLXDObject.dataType = dtype;
                        string value = string.Empty;
                        if (newestLXDObject.actualValue != null)
                        {
                            value = newestLXDObject.actualValue.ToString();
                        }
                        if (!string.IsNullOrEmpty(value))
                        {
                            newestLoggedMessageNumber = byte.Parse(value);
                        }
                    }

                    //subobject with index and subindex 2006:1 for getting number of stored messages
                    indexObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("2006:1", indexObjectList);
                    Int16 numberOfStoredMessages;
                    // In simulation the header values come from the description's default values
                    // instead of live drive values.
                    if (!ApplicationUtility.IsSimulationInProgress)
                    {
                        numberOfStoredMessages = Int16.Parse(indexObject.actualValue.ToString());
                    }
                    else
                    {
                        numberOfStoredMessages = Int16.Parse(indexObject.defaultValue.attrValue.ToString());
                    }
                    //subobject with index and subindex 2006:2 for getting current message number
                    indexObject = (IndexSubObject)DriveService.DriveServiceInstance.GetIndexObjectSubObject("2006:2", indexObjectList);
                    byte currentMessageAddress;
                    if (!ApplicationUtility.IsSimulationInProgress)
                    {
                        currentMessageAddress = byte.Parse(indexObject.actualValue.ToString());
                    }
                    else
                    {
                        currentMessageAddress = byte.Parse(indexObject.defaultValue.attrValue.ToString());
                    }

                    // For simulation or a GDC file the newest number is set equal to the current
                    // address, so the else branch below polls slots 6 up to the current address.
                    if (ApplicationUtility.IsSimulationInProgress || ApplicationUtility.IsGDCFileOptionSelected)
                    {
                        newestLoggedMessageNumber = currentMessageAddress; // For Simulation while calculating newest message
                    }
                    // The slot at the current address is decoded first, to decide whether the
                    // cached list can be returned unchanged.
                    index = DriveService.DriveServiceInstance.GetIndexObjectSubObject(logBookIndex + ":" + currentMessageAddress.ToString(), indexObjectList);
                    string messageString = index.GetValueString(null);
                    LogBookModel newMessageModel = null;
                    int startMessageAddress;
                    int noOfMessagesToPoll;
                    // Log slots sit at subindices 6 to numberOfStoredMessages + 5 as a ring. If
                    // newest is beyond current the ring has wrapped, so polling starts just after
                    // the current slot and covers every stored slot; otherwise only slots 6 to
                    // current are filled. Example: stored 20, current 10, newest 25 gives start 11
                    // and 20 slots (11..25, then 6..10); newest 10 gives start 6 and 5 slots.
                    if (newestLoggedMessageNumber > currentMessageAddress)
                    {
                        startMessageAddress = currentMessageAddress + 1;
                        if (startMessageAddress >= numberOfStoredMessages + 6)
                        {
                            startMessageAddress = 6;
                        }
                        noOfMessagesToPoll = numberOfStoredMessages;
                    }
                    else
                    {
                        startMessageAddress = 6;
                        noOfMessagesToPoll = currentMessageAddress - 5;
                    }

                    // Update the NumberOfLogBookMessages only with all valid messages; 
                    // to prevent the list addition on empty message in between combined flow
                    LogBookModel.NumberOfLogBookMessages = noOfMessagesToPoll;

                    // fetch numberOfStoredMessages parameters
                    int localStartPOsition = startMessageAddress;
                    // Adds each slot's key to OnlineParameter, skipping keys already present,
                    // walking the same wrapped sequence as the read loop below.
                    for (int i = 0; i < noOfMessagesToPoll; i++)
                    {
                        if (!DriveService.DriveServiceInstance.OnlineParameter.Contains(logBookIndex + ":" + localStartPOsition.ToString()))
                        {
                            DriveService.DriveServiceInstance.OnlineParameter.Add(logBookIndex + ":" + localStartPOsition.ToString());
                        }
                        localStartPOsition++;
                        if (localStartPOsition >= numberOfStoredMessages + 6)
                        {
                            localStartPOsition = 6;
                        }
                    }

                    // The current slot is decoded only from live values; a trailing "h" and spaces
                    // are stripped so only hex digits remain, and at least 16 bytes are required
                    // because initialize reads up to byte 15.
                    if (!string.IsNullOrWhiteSpace(messageString) && !ApplicationUtility.IsSimulationInProgress && index.actualValue != null)
                    {
                        if (messageString.EndsWith("h"))
                        {
                            messageString = messageString.Remove(messageString.Length - 1, 1);
                        }
                        messageString = messageString.Replace(" ", String.Empty);
                        byte[] messageBytes = hexStringToByteArray(messageString);
                        if (messageBytes != null && messageBytes.Length > 15 && !isMessageEmpty(messageBytes))
                        {
                            newMessageModel = initialize(messageBytes);
                        }
                    }

                    if (logbookCollection != null)
                    {
                        // If an existing entry has the same time text and reason as the current
                        // slot, the cached list is returned and no slot is re-read.
                        if (logbookCollection.Any(x => x.FailureSource == newMessageModel?.FailureSource &&
                            x.FailureReason == newMessageModel?.FailureReason))
                        {
                            return new ObservableCollection<SmartKeyPadBaseModel>(logbookCollection);
                        }
                        // Otherwise the list is rebuilt from scratch.
                        logbookCollection = new ObservableCollection<LogBookModel>();
                        // With a newest number below 6 no slot is read; the count is zeroed and
                        // the list stays empty.
                        if (newestLoggedMessageNumber >= 6)
                        {
                            for (int i = 0; i < noOfMessagesToPoll; i++)
                            {
                                LxdObject logBookMessageIndex = DriveService.DriveServiceInstance.GetIndexObjectSubObject(logBookIndex + ":" + startMessageAddress.ToString(), indexObjectList);
                                string msgString = string.Empty;
                                // Live values are used when present; otherwise the description's
                                // default value is passed to GetValueString.
                                if (!ApplicationUtility.IsSimulationInProgress && logBookMessageIndex.actualValue != null)
                                {
                                    msgString = logBookMessageIndex.GetValueString(null);
                                }
                                else
                                {
                                    msgString = logBookMessageIndex.GetValueString(logBookMessageIndex.defaultValue.attrValue.ToString());
                                }
                                if (!string.IsNullOrWhiteSpace(msgString))
                                {
                                    if (msgString.EndsWith("h"))
                                    {
                                        msgString = msgString.Remove(msgString.Length - 1, 1);
                                    }
                                    msgString = msgString.Replace(" ", String.Empty);
                                    byte[] messageByteString = hexStringToByteArray(msgString);
                                    if (messageByteString != null && messageByteString.Length > 15)
                                    {
                                        if (!isMessageEmpty(messageByteString))
                                        {
                                            LogBookModel newMessage = null;
                                            newMessage = initialize(messageByteString);
                                            // Inserting at the front reverses the polling order,
                                            // so the current slot, which is read last, ends up
                                            // first.
                                            logbookCollection.Insert(0, newMessage);
                                            newMessage = null;
                                            // A non-empty slot at the remembered empty address
                                            // clears the tracking.
                                            if (startMessageAddress == indexOfEmptyMessage && !isFirst)
                                            {
                                                isFirst = true;
                                                indexOfEmptyMessage = 0;
                                            }
                                        }
                                        else if (startMessageAddress == indexOfEmptyMessage && !isFirst)
                                        {
                                            // This slot was already empty on an earlier pass: it
                                            // is dropped from the count and the tracking resets.
                                            LogBookModel.NumberOfLogBookMessages--;
                                            isFirst = true;
                                            indexOfEmptyMessage = 0;
                                        }
                                        else
                                        {
                                            // First empty sighting: only the address is
                                            // remembered, so the count is not lowered until the
                                            // slot is also empty on a later pass.
                                            indexOfEmptyMessage = startMessageAddress;
                                            isFirst = false;
                                        }
                                    }
                                    else
                                    {
                                        // Slots shorter than 16 bytes are not decoded and do not
                                        // count.
                                        LogBookModel.NumberOfLogBookMessages--;
                                    }
                                }
                                else
                                {
                                    LogBookModel.NumberOfLogBookMessages--;
                                }
                                // The address advances after every slot, whatever its content.
                                startMessageAddress++;
                                // Wraps from the last slot back to subindex 6.
                                if (startMessageAddress >= numberOfStoredMessages + 6)
                                {
                                    startMessageAddress = 6;
                                }
                            }
                        }
                        else
                        {
                            LogBookModel.NumberOfLogBookMessages = 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    // On any failure, such as a missing sub-object or an unparsable number, the
                    // list from the previous call is returned.
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                    return new ObservableCollection<SmartKeyPadBaseModel>(logbookCollection);
                }
                return new ObservableCollection<SmartKeyPadBaseModel>(logbookCollection);
            }

            /// <summary>
            /// Creates a log book message from the raw bytes of a logbook entry
            /// </summary>
            /// <param name="messageString">Message bytes.</param>
            /// <returns></returns>
            private static LogBookModel initialize(byte[] messageString)
            {
                LogBookModel logBookMessage = new LogBookModel();
                // The failure code is the upper 16 bits of the 32-bit value in bytes 0-3; a value
                // of 0x12345678 gives 0x1234, stored as the decimal text "4660".
                int failureCode = int.Parse((long.Parse(CommonUtility.ByteArrayToUnSignedIntString(new byte[] { messageString[0], messageString[1], messageString[2], messageString[3] }, false, 32)) >> 16 & 0xFFFF).ToString());
                logBookMessage.FailureCode = failureCode.ToString();
                MessageType messageType;
                // The low three bits of the 16-bit value in bytes 4-5 select the type: 0 info, 1
                // warning, 2 error, anything else unknown; bytes 6 and 7 are not read.
                switch (int.Parse(CommonUtility.ByteArrayToUnSignedIntString(new byte[] { messageString[4], messageString[5] }, false, 16)) & 7)
                {
                    case 2:
                        messageType = MessageType.Error;
                        break;
                    case 0:
                        messageType = MessageType.Info;
                        break;
                    case 1:
                        messageType = MessageType.Warning;
                        break;
                    default:
                        messageType = MessageType.Unknown;
                        break;
                }
                // Bytes 8-15 hold a 64-bit time in nanoseconds, shown as elapsed
                // days:hours:minutes:seconds rather than as a calendar date.
                long timeStamp = long.Parse(CommonUtility.ByteArrayToUnSignedIntString(new byte[] { messageString[8], messageString[9], messageString[10], messageString[11], messageString[12], messageString[13], messageString[14], messageString[15] }, false, 64));
                logBookMessage.FailureSource = calculateDateTime(timeStamp);
                if (DriveService.DriveServiceInstance.ConnectedDrive != null)
                {
                    // The reason text comes from the drive description's error list, matched by
                    // the decimal failure code; it stays null when nothing matches.
                    Errors errorObject = DriveService.DriveServiceInstance.GetErrorObject(logBookMessage.FailureCode, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.ErrorList);
                    if (errorObject != null)
                    {
                        logBookMessage.FailureReason = errorObject.text;
                    }
                }
                // Unknown types get no icon.
                if (messageType == MessageType.Error)
                {
                    logBookMessage.FailureIcon = "ic_error.png";
                }
                else if (messageType == MessageType.Warning)
                {
                    logBookMessage.FailureIcon = "ic_warning4.png";
                }
                else if (messageType == MessageType.Info)
                {
                    logBookMessage.FailureIcon = "ic_info.png";
                }
                return logBookMessage;
            }

            /// <summary>
            /// Converts the time stamp in nanoseconds to days:hours:minutes:seconds
            /// </summary>
            /// <param name="nanoseconds">Time stamp in nanoseconds.</param>
            /// <returns></returns>
            private static string calculateDateTime(long nanoseconds)
            {
                // Sub-millisecond parts are truncated and the fields are not zero padded;
                // 90061000000000 ns is 90061 s, which gives "1:1:1:1".
                long milliseconds = nanoseconds / 1000000;
                TimeSpan duration = TimeSpan.FromMilliseconds(milliseconds);
                long days = duration.Days;
                long hours = duration.Hours;
                long minutes = duration.Minutes;
                long seconds = duration.Seconds;
                return days.ToString() + ":" + hours.ToString() + ":" + minutes.ToString() + ":" + seconds.ToString();
            }

            /// <summary>
            /// Converts a hexadecimal string into a byte array
            /// </summary>
            /// <param name="hexString">Hex string.</param>
            /// <returns></returns>
            private static byte[] hexStringToByteArray(string hexString)
            {
                // Each byte is formed from two hex digits, high digit first: "0A1F" gives {0x0A,
                // 0x1F}. With an odd length the last pair reads past the end and throws, which
                // lands in Build's catch.
                int length = hexString.Length;
                byte[] bytes = new byte[length / 2];
                for (int i = 0; i < length; i += 2)
                {
                    bytes[i / 2] = (byte)((Convert.ToInt32(hexString[i].ToString(), 16) << 4) + Convert.ToInt32(hexString[i + 1].ToString(), 16));
                }
                return bytes;
            }

            /// <summary>
            /// Checks whether all bytes of the message are zero
            /// </summary>
            /// <param name="messageValue">Message bytes.</param>
            /// <returns></returns>
            private static bool isMessageEmpty(byte[] messageValue)
            {
                // A zero-length array also counts as empty.
                bool isEmpty = true;
                for (int i = 0; i < messageValue.Length; i++)
                {
                    if (messageValue[i] != 0)
                    {
                        isEmpty = false;
                        break;
                    }
                }
                return isEmpty;
            }
        }
    }
}
