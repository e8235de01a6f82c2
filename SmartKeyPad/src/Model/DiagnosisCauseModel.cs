/*
 * Reads the drive's object 282A, sub-indexes 1, 2 and 3, and turns each bit-coded value into cause
 * text plus a visibility flag for the disable, quick stop and stop causes. SetData finds the
 * object in the connected drive's description and calls setCauseDetails once per sub-index.
 * setCauseDetails writes straight into the backing fields through out parameters. The properties
 * are plain fields with no change notification, so callers read them only after SetData returns.
 */
using System;
using SmartKeyPad.Service;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
   public class DiagnosisCauseModel
    {
        private bool isVisibleDisableCause;
        private bool isVisibleQuickStopCause;
        private bool isVisibleStopCause;

        private string causeOfDisable = String.Empty;
        private string causeOfQuickStop = string.Empty;
        private string causeOfStop = string.Empty;

        public DiagnosisCauseModel()
        {
        }

        public bool IsVisibleDisableCause {
            get {
                return isVisibleDisableCause;
            }
            set {
                isVisibleDisableCause = value;
            }
        }
        public string CauseOfDisable {
            get {
                return causeOfDisable;
            }
            set {
                causeOfDisable = value;
            }
        }

        public bool IsVisibleQuickStopCause {
            get {
                return isVisibleQuickStopCause;
            }
            set {
                isVisibleQuickStopCause = value;
            }
        }

        public string CauseOfQuickStop {
            get {
                return causeOfQuickStop;
            }
            set {
                causeOfQuickStop = value;
            }
        }

        public bool IsVisibleStopCause {
            get {
                return isVisibleStopCause;
            }
            set {
                isVisibleStopCause = value;
            }
        }

        public string CauseOfStop {
            get {
                return causeOfStop;
            }
            set {
                causeOfStop = value;
            }
        }

        public readonly static String[] parameterIndexList = {
            "282A:1",
            "282A:2",
            "282A:3"
        };

        /// <summary>
        /// Both outputs are reset first, so a missing sub-object, no active bits or a null bit text
        /// list leaves the field hidden with an empty cause. Example: if elements 0 and 2 of the
        /// active bit array are 1 and those positions have bit texts A and B, cause becomes A,
        /// newline, B, newline, keeping the trailing newline, and the flag becomes true.
        /// </summary>
        void setCauseDetails(out bool isCauseFieldVisible,out string cause,string subObjectIndex,IndexSubObjectRecord indexSubObjectRecord)
        {
            isCauseFieldVisible = false;
            cause = string.Empty;
            IndexSubObject indexSubObject = null;
            int[] actualBitValues = null;
            BitTextList bitTextList = null;

            indexSubObject = DriveService.DriveServiceInstance.GetIndexSubObject(subObjectIndex, indexSubObjectRecord);
            if (indexSubObject != null)
            {
                // Each set bit is shown with the bit text of its position; set bits with no bit
                // text are skipped.
                actualBitValues = DriveService.DriveServiceInstance.GetActiveBitValues(Convert.ToUInt64(indexSubObject.actualValue));
                bitTextList = indexSubObject.GetBitTextList();
                if (actualBitValues != null && bitTextList != null)
                {
                    for (int i = 0; i < actualBitValues.Length; i++)
                    {
                        // Array position i is used as the bit number passed to GetBitText, so the
                        // order returned by GetActiveBitValues decides which text matches which
                        // bit.
                        string activeBitText = actualBitValues[i] == 1 ? indexSubObject.GetBitText(i.ToString(), false) : string.Empty;
                        if (!string.IsNullOrEmpty(activeBitText))
                        {
                            if(!isCauseFieldVisible)
                                isCauseFieldVisible = true;
                            cause = cause + activeBitText + Environment.NewLine;
                        }
                    }
                }
            }
        }

        public void SetData()
        {
            try
            {
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                IndexObject indexObject = null;
                indexObject = DriveService.DriveServiceInstance.GetIndexObject("282A",indexObjectList);
                // If 282A is not found, all six fields keep whatever values they held before this
                // call.
                if (indexObject != null)
                {
                    setCauseDetails(out isVisibleDisableCause,out causeOfDisable,1.ToString(),indexObject.SubIndexObjectRecord);
                    setCauseDetails(out isVisibleQuickStopCause, out causeOfQuickStop, 2.ToString(), indexObject.SubIndexObjectRecord);
                    setCauseDetails(out isVisibleStopCause, out causeOfStop,3.ToString(), indexObject.SubIndexObjectRecord);
                }
            }
            catch (Exception Ex)
            {
                // Convert.ToUInt64 throws on a value that is not a valid unsigned number, and that
                // exception is logged here. By then the sub-index being read has already been
                // reset to hidden and empty. Earlier sub-indexes keep their new results, and later
                // ones keep their old values.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, Ex.Message);
            }
        }
    }
}
