/*
 * Shows a bit-field parameter of the connected drive as one checkbox item per bit, and writes the
 * checked bits back as one integer. SetData reads the current value and splits it with
 * GetActiveBitValues. It creates 8, 16, 32 or 64 items to match the unsigned data type, and sets
 * editability from the drive's write protection state. SetParameterValue packs the IsSelected
 * flags back so that item i is bit i. Call SetData first, since it fills ParameterBitFieldList and
 * ParameterAddress.
 */
namespace SmartKeyPad.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Threading.Tasks;
    using SmartKeyPad.Model.Parser;
    using SmartKeyPad.Service;
    using SmartKeyPad.Utility;
    using SmartKeyPad.Util;

    public class ParameterBitFieldListModel
    {
        /// <summary>
        /// The character one (1)
        /// </summary>
        private const char CHAR_ONE = '1';

        /// <summary>
        /// The character zero (0)
        /// </summary>
        private const char CHAR_ZERO = '0';

        public ParameterBitFieldListModel()
        {
        }

        public ObservableCollection<ParameterBitFieldList> ParameterBitFieldList { get; set; }

        public string Title { get; set; }

        public string LabelListHeaderText { get; set; }

        public string LabelListSubHeaderText { get; set; }

        public string ParameterAddress { get; set; }

        public GCIParameterDataType ParameterDataType { get; set; }

        /// <summary>
        /// Equal to the editability computed in SetData, so the accept button shows only when the
        /// bits can be changed.
        /// </summary>
        public bool isAcceptButtonVisible { get; set; }

        public void SetData(string address)
        {
            try
            {
                var indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                ParameterBitFieldList = new ObservableCollection<ParameterBitFieldList>();
                long actualValue = 0;
                using (var lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, indexObjectList))
                {
                    if (lxdObject != null)
                    {
                        var isEditable = isParameterEditable(lxdObject);
                        isAcceptButtonVisible = isEditable;
                        // In simulation the actual value is used, or the default value if there is
                        // none. If both are null, the exception is caught below and the list stays
                        // empty.
                        if (ApplicationUtility.IsSimulationInProgress)
                        {
                            if (lxdObject.actualValue != null)
                            {
                                actualValue = Convert.ToInt64(lxdObject.actualValue);
                            }
                            else
                            {
                                actualValue = Convert.ToInt64(lxdObject.defaultValue.attrValue);
                            }
                        }

                        if (lxdObject.GetBitTextList() != null)
                            lxdObject.GetBitTextList();
                        // Outside simulation, a missing actual value leaves the value at 0, so
                        // every bit shows unchecked.
                        if (lxdObject.actualValue != null) 
                            actualValue = Convert.ToInt64(lxdObject.actualValue);

                        ParameterAddress = address;
                        LabelListHeaderText = lxdObject.GetName();
                        ParameterDataType = lxdObject.dataType.ArrValue;
                        LabelListSubHeaderText = SettingsService.GetDisplayStringForAddress(address);
                        var activeBitValues = DriveService.DriveServiceInstance.GetActiveBitValues(Convert.ToUInt64(actualValue));
                        // For any data type other than the four unsigned ones, this stays 0 and no
                        // items are added.
                        var noOfBits = 0;
                        switch (lxdObject.dataType.ArrValue)
                        {
                            case GCIParameterDataType.UNSIGNED_8:
                                noOfBits = 8;
                                break;
                            case GCIParameterDataType.UNSIGNED_16:
                                noOfBits = 16;
                                break;
                            case GCIParameterDataType.UNSIGNED_32:
                                noOfBits = 32;
                                break;
                            case GCIParameterDataType.UNSIGNED_64:
                                noOfBits = 64;
                                break;
                        }
                        for (int i = 0; i < noOfBits; i++)
                        {
                            var isSelected = activeBitValues[i] == 1 ? true : false;
                            // Item i is labelled with the bit text for i and checked when
                            // activeBitValues[i] is 1.
                            ParameterBitFieldList.Add(new ParameterBitFieldList { LabelListItem = lxdObject.GetBitText(i.ToString()), ImageCheckbox = isSelected, IsEditable = isEditable });
                        }
                    }
                }
            }
            catch (Exception er)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, er.Message, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Each item is put in front of the string built so far, so the first item ends up as the
        /// rightmost, least significant digit. For example, items checked, unchecked, checked give
        /// "101", which is 5.
        /// </summary>
        public async Task<bool> SetParameterValue()
        {
            string bitSequence = string.Empty;
            object actualValue = null;
            try
            {
                foreach (var item in ParameterBitFieldList)
                {
                    if (item.IsSelected)
                    {
                        bitSequence = CHAR_ONE + bitSequence;
                    }
                    else
                    {
                        bitSequence = CHAR_ZERO + bitSequence;
                    }
                }

                // A base-2 string of 64 digits whose leading digit is 1 is read as a negative
                // long. If the conversion fails, the exception is logged and actualValue stays
                // null, and the write below still runs with that null.
                actualValue = Convert.ToInt64(bitSequence, 2);
            }
            catch (Exception er)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, er.Message, nameof(SetParameterValue));
            }

            // The write is outside the try block, so its exceptions reach the caller.
            return await DriveService.DriveServiceInstance.WriteParameterValue(ParameterAddress, actualValue);
        }

        /// <summary>
        /// Check whether the individual parameter is editable or not.
        /// Parameter is editable only if it's write access and write protection match true and
        /// it should not be any of the static textlist custom field.
        /// </summary>
        /// <param name="lxdObject">Parameters lxdObject</param>
        /// <returns>Returns true if editable otherwise false</returns>
        private bool isParameterEditable(LxdObject lxdObject)
        {
            bool isEditable = false;
            // The result is true only with AllWritable, or with FavoritesWritable on a favourite,
            // and only when attributes exist and allow write access. Branches that assign false
            // keep the starting value, and any other state also gives false.
            switch (DriveService.DriveServiceInstance.ConnectedDrive.WriteProtectionState)
            {
                case WriteProtectionState.AllWritable:
                    if (lxdObject.attributes != null && lxdObject.attributes.attrAccessWrite)
                    {
                        isEditable = true;
                    }

                    break;
                case WriteProtectionState.FavoritesWritable:
                    if (lxdObject.IsFavourite)
                    {
                        if (lxdObject.attributes != null && lxdObject.attributes.attrAccessWrite)
                        {
                            isEditable = true;
                        }
                    }
                    else
                    {
                        if (lxdObject.attributes != null && lxdObject.attributes.attrAccessWrite)
                        {
                            isEditable = false;
                        }
                    }

                    break;
                case WriteProtectionState.NothingWritable:
                    if (lxdObject.attributes != null && lxdObject.attributes.attrAccessWrite)
                    {
                        isEditable = false;
                    }

                    break;
            }

            return isEditable;
        }
    }
}
