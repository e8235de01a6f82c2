/*
 * Presents the limits and times step of commissioning: minimum and maximum frequency and
 * acceleration and deceleration times, each with a label, a value and a value text. Most getters
 * pull their data on every read from a dictionary of handler delegates that the owner supplies
 * through SetDictionaryLimitsAndTimes, so that call must come before the view binds. The label
 * getters take a LimitsAndTimesData entry from the dictionary and pass its address to
 * GetLabelName. GetLabelName looks up the matching object in the connected drive's index object
 * list and returns its name without the unit part. Setters only store the value and notify; the
 * next read replaces it with the handler's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmHelpers;
using Xamarin.Forms;
using SmartKeyPad.UI;
using static SmartKeyPad.BusinessLayer.ServiceLayer.i500CommissioningSequencer;
using System.ComponentModel.DataAnnotations;
using SmartKeyPad.Service;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    public class CommissioningLimitsAndTimesViewModel : Model.SmartKeyPadBaseModel
    {
        /// <summary>
        /// Not read from a handler, so this image changes only through the LimitsandTimesImage
        /// setter.
        /// </summary>
        private string limitandTimesImage = "ic_select_edit.png";
        /// <summary>
        /// This default is overwritten by the handler result on the first read of MinfreqValue.
        /// </summary>
        private string minzfreVal = "100.0";
        private string maxfreVal;
        private string accTimeValue;
        private string deceTimeValue;
        private string limitTimeImg;
        /// <summary>
        /// Handlers keyed by fixed strings such as "Minfreqdata" and "MinfreqValue"; a missing key
        /// throws KeyNotFoundException on read, and a null dictionary throws
        /// NullReferenceException.
        /// </summary>
        private Dictionary<string, Utility.PropertyHandler<object>> landTHandler;
        /// <summary>
        /// Scratch field shared by all label and value text getters; each getter overwrites it
        /// before use, so it only reflects the last property read.
        /// </summary>
        private LimitsAndTimesData limitsAndTimesObj;
        private string deceValueText;
        private string accValueText;
        private string maxFreqValueText;
        private string minFreqValueText;

        public ICommand EditImageCommand { get; set; }

        /// <summary>
        /// Constructor of CommissioningLimitsAndTimesViewModel
        /// </summary>
        public CommissioningLimitsAndTimesViewModel()
        {
        }

        /// <summary>
        /// Property to set the limitandTimesImage
        /// </summary>
        public string LimitsandTimesImage
        {
            get
            {
                return limitandTimesImage;
            }
            set
            {
                ChangeAndNotify(ref limitandTimesImage, value);
            }
        }
        /// <summary>
        /// Set DictioneryClass for GetAdd and the CommissioningStep
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="landTDictionary"></param>
        public void SetDictionaryLimitsAndTimes<T>(Dictionary<string, Utility.PropertyHandler<T>> landTDictionary)
        {
            // The as cast gives a non-null dictionary only when T is object; for any other T the
            // field becomes null and every handler-backed getter then throws when read.
            landTHandler = landTDictionary as Dictionary<string, Utility.PropertyHandler<object>>;
        }
        /// <summary>
        /// property to get the Minfreq Labelname from the IndexObjectList
        /// </summary>
        public String MinFreqLabelName
        {
            get
            {
                // The handler is expected to return LimitsAndTimesData; any other result makes the
                // cast give null, and reading address then throws.
                limitsAndTimesObj = landTHandler["Minfreqdata"]() as LimitsAndTimesData;
                return GetLabelName(limitsAndTimesObj.address);
                
            }
        }
        /// <summary>
        /// property to get the Maxfreq Labelname from the IndexObjectList
        /// </summary>
        public string MaxFreqLabelName
        {
            get
            {
                limitsAndTimesObj = landTHandler["Maxfreqdata"]() as LimitsAndTimesData;
                return GetLabelName(limitsAndTimesObj.address);
                
            }

        }
        /// <summary>
        /// property to get the AccTime Labelname from the IndexObjectList
        /// </summary>
        public string AccTimeLabelName
        {
            get
            {
                limitsAndTimesObj = landTHandler["AccTimedata"]() as LimitsAndTimesData;
                return GetLabelName(limitsAndTimesObj.address);
                
            }
        }
        /// <summary>
        /// property to get the DecelTime Labelname from the IndexObjectList
        /// </summary>
        public string DeceTimeLabelName
        {
            get
            {
                limitsAndTimesObj = landTHandler["DeceTimedata"]() as LimitsAndTimesData;
                return GetLabelName(limitsAndTimesObj.address);
                
            }
        }
        /// <summary>
        /// Property to set Minfreq Value
        /// </summary>
        public string MinfreqValue
        {
            get
            {
                // The value is re-read from the handler on each get, so a value stored by the
                // setter is visible only until the next read.
                minzfreVal = landTHandler["MinfreqValue"]() as string;
                return minzfreVal;
            }
            set
            {
                ChangeAndNotify(ref minzfreVal, value);
            }

        }
        /// <summary>
        /// property to set the Maxfreq Value
        /// </summary>
        public string MaxfreqValue
        {
            get
            {
                maxfreVal = landTHandler["MaxfreqValue"]() as string;
                return maxfreVal;
            }
            set
            {
                ChangeAndNotify(ref maxfreVal, value);
            }

        }
        /// <summary>
        /// property to set the AccTime Value
        /// </summary>
        public string AccTimeValue
        {
            get
            {
                accTimeValue = landTHandler["AccTimeValue"]() as string;
                return accTimeValue;
            }
            set
            {
                ChangeAndNotify(ref accTimeValue, value);
            }
        }
        /// <summary>
        /// property to set the DeceTime Value
        /// </summary>
        public string DeceTimeValue
        {
            get
            {
                deceTimeValue = landTHandler["DeceTimeValue"]() as string;
                return deceTimeValue;
            }
            set
            {
                ChangeAndNotify(ref deceTimeValue, value);
                
            }
        }
        /// <summary>
        /// property to get MinFreqValueText from the IndexObjectList
        /// </summary>
        public string MinFreqValueText
        {
            get
            {
                limitsAndTimesObj = landTHandler["Minfreqdata"]() as LimitsAndTimesData;
                // The value text is the entry's labelAddress field, taken straight from the
                // handler's data object.
                minFreqValueText = limitsAndTimesObj.labelAddress;
                return minFreqValueText;
            }
            set
            {
                ChangeAndNotify(ref minFreqValueText, value);
            }
        }
        /// <summary>
        /// property to get MaxFreqValueText from the IndexObjectList
        /// </summary>
        public string MaxFreqValueText
        {
            get
            {
                limitsAndTimesObj = landTHandler["Maxfreqdata"]() as LimitsAndTimesData;
                maxFreqValueText = limitsAndTimesObj.labelAddress;
                return maxFreqValueText;
            }
            set
            {
                ChangeAndNotify(ref maxFreqValueText, value);
            }
        }
        /// <summary>
        /// property to get AccValueText from the IndexObjectList
        /// </summary>
        public string AccValueText
        {
            get
            {
                limitsAndTimesObj = landTHandler["AccTimedata"]() as LimitsAndTimesData;
                accValueText = limitsAndTimesObj.labelAddress;
                return accValueText;
            }
            set
            {
                ChangeAndNotify(ref accValueText, value);
            }
        }
        /// <summary>
        /// property to get DeceValueText from the IndexObjectList
        /// </summary>
        public string DeceValueText
        {
            get
            {
                limitsAndTimesObj = landTHandler["DeceTimedata"]() as LimitsAndTimesData;
                deceValueText = limitsAndTimesObj.labelAddress;
                return deceValueText;
            }
            set
            {
                ChangeAndNotify(ref deceValueText, value);
            }
        }
        /// <summary>
        /// Set the PropertyHandling for CommissioningStep
        /// </summary>
        public string LimitsTimesImage
        {
            get
            {
                // Assigns and returns in one step, so the field always mirrors the handler's
                // latest result.
                return limitTimeImg = landTHandler["LimitsTimesImage"]() as string;
            }
            set
            {
                ChangeAndNotify(ref limitTimeImg, value);
            }
            
        }

        private bool decelerationTimeVisibility = false;
        public bool DecelerationTimeVisibility
        {
            get
            {
                // The handler's result is unboxed to bool, so it must return a boolean; a null
                // result throws here.
                return decelerationTimeVisibility = (bool)landTHandler["DecelerationTimeVisibility"]();
            }
            set
            {
                ChangeAndNotify(ref decelerationTimeVisibility, value);
            }
        }

        private string GetLabelName(string address)
        {
            // Resolves the address against the connected drive's index object list, so a drive
            // with a loaded description must be connected.
            Model.Parser.LxdObject lxdObject = Service.DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, Service.DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
            // For product types containing "IOFW6", the two addresses below return the name from
            // GetName(true) as is and skip the unit split.
            if (Service.DriveService.DriveServiceInstance.ConnectedDrive.ProductType.Contains("IOFW6"))
            {
                if (address == "291D:1" || address == "291D:2")
                {
                    return lxdObject.GetName(true);
                }
            }
            // Other addresses and product types use GetName(false), whose name may carry a unit
            // after a colon.
            string labelName = lxdObject.GetName(false);
            string unit = string.Empty;
            if (labelName != null)
            {
                // Example: "Name:Hz" splits into two parts, giving label "Name" and unit "Hz";
                // "Name:a:b" gives label "Name" and unit "a:b"; a name with no colon or more than
                // two colons is returned unchanged.
                string[] nameUnitPair = labelName.Split(':');
                if (nameUnitPair.Length == 2)
                {
                    labelName = nameUnitPair[0];
                    unit = nameUnitPair[1];
                }
                else if (nameUnitPair.Length == 3)
                {
                    labelName = nameUnitPair[0];
                    unit = nameUnitPair[1] + ":" + nameUnitPair[2];
                }
            }

            // A null name from GetName(false) skips the split and is returned as null.
            return labelName;
        }
    }
}
