/*
 * Builds and maintains the list of drive parameters shown for one parameter group. SetData fills
 * ParameterGroupList from one of three sources: the current submenu's explicit object list, its
 * hexadecimal index range, or every object in the connected drive's description. Each object goes
 * through addToList, which works out the display value, splits the name and applies access
 * protection through getAccesProtectionToSet. After that, values are refreshed in bulk by
 * UpdateAllParameterValuesInList, or one at a time through the "UPDATE_PARAMETER_VALUE" message.
 * When DriveModel announces a new write-protection state, only the editability columns are
 * recomputed. Everything reads the DriveService singleton's connected drive, and
 * SelectedGroupIndex must be set before items are added because the protection logic reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    public class ParameterGroupModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Replaced by a new collection on every SetData call, so anything bound to an earlier
        /// instance keeps the old items. Entries are found by their Address string, using the first
        /// match.
        /// </summary>
        public ObservableCollection<ParameterGroupListItem> ParameterGroupList { get; set; }
        public string LabelListHeaderText { get; set; }

        /// <summary>
        /// The value "99" marks every listed object as a favourite, and the full-object list sets
        /// it to "All". getAccesProtectionToSet reads it for each item, so it must not be null when
        /// items are added.
        /// </summary>
        public string SelectedGroupIndex;
        public string SelectedSubGroupIndex;

        /// <summary>
        /// Receives the address "2040:0" on each SetData call; UpdateAllParameterValuesInList reads
        /// the object at that address as the drive's write-protection state.
        /// </summary>
        public List<string> AddressList = new List<string>();

        public ParameterGroupModel()
        {
            // Registered once for the lifetime of the instance. The handler recomputes IsEditable,
            // ImageName and EditType for the items already in the list and leaves their values as
            // they are.
            MessagingCenter.Subscribe<DriveModel>(this, "UPDATED_ACCESS_PROTECTION_STATE",
                updateAccessProtectionForParameters);

        }


        /// <summary>
        /// With isGetAllObjects true, both index arguments are ignored and the list is built from
        /// every object in the drive description. Failures are logged, not thrown, so a partly
        /// built list can remain.
        /// </summary>
        public void SetData(string selectedIndex, string selectedSubIndex, bool isGetAllObjects)
        {
            try
            {
                // Unsubscribing first keeps exactly one registration of the value handler when
                // SetData runs again for another group.
                MessagingCenter.Unsubscribe<DriveService, string>(this, "UPDATE_PARAMETER_VALUE");
                ParameterGroupList = new ObservableCollection<ParameterGroupListItem>();
                MessagingCenter.Subscribe<DriveService, string>(this, "UPDATE_PARAMETER_VALUE",
                    updateSingleParameterValueInList);

                // String plus char plus int concatenates left to right: "2040" + ':' gives
                // "2040:", then + 0 gives "2040:0".
                AddressList.Add(2040.ToString() + ':' + 0);

                if (isGetAllObjects)
                {
                    try
                    {
                        setAllObjectsParameterList();
                    }
                    catch (Exception e)
                    {
                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                    }
                }
                else
                {
                    setSubMenuParameterList(selectedIndex, selectedSubIndex);
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Takes the addresses that were just read from the drive and copies each object's freshly
        /// read value into the matching list item. The work is queued on the main thread because
        /// the item labels are bound to the UI. The surrounding try only covers fetching the index
        /// list and queuing the work, so exceptions inside the lambda happen later, outside it.
        /// </summary>
        public void UpdateAllParameterValuesInList(List<string> readParametersArray)
        {
            try
            {
                // Captured before queuing, so the queued work uses the description that was
                // current when the call was made.
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (string addressToUpdate in readParametersArray)
                    {

                        // This address carries the drive's write-protection state. It is handled
                        // first, and then it still falls through to the normal list update in case
                        // it is also shown as an item.
                        if (addressToUpdate.Equals(2040.ToString() + ':' + 0))
                        {
                            using (LxdObject currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(addressToUpdate, indexObjectList))
                            {
                                if (currentLxdObject != null)
                                {
                                    if (currentLxdObject.actualValue != null)
                                    {
                                        // The raw value is converted to an integer and cast
                                        // directly to the enum, so a value with no named member
                                        // still becomes a WriteProtectionState. The drive is only
                                        // written when the state actually differs.
                                        var newState = (WriteProtectionState)Convert.ToInt32(currentLxdObject.actualValue);

                                        if (DriveService.DriveServiceInstance.ConnectedDrive.WriteProtectionState != newState)
                                        {
                                            DriveService.DriveServiceInstance.ConnectedDrive.WriteProtectionState = newState;
                                        }
                                    }

                                }
                            }
                        }

                        // Addresses that are not in the current list are skipped silently.
                        ParameterGroupListItem itemToUpdate =
                            ParameterGroupList.Where(arg => arg.Address.Equals(addressToUpdate)).FirstOrDefault();
                        if (itemToUpdate != null)
                        {
                            using (LxdObject currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(addressToUpdate, indexObjectList))
                            {
                                if (currentLxdObject != null)
                                {
                                    if (currentLxdObject.actualValue != null)
                                    {
                                        // When there is no actual value and no read error, the
                                        // label keeps its previous text.
                                        itemToUpdate.LabelParameterValue =
                                            currentLxdObject.GetValueString(currentLxdObject.actualValue.ToString());
                                    }
                                    else if (currentLxdObject.HasErrorWhileReading)
                                    {
                                        itemToUpdate.LabelParameterValue = LocalisedString.TXT_READ_ERROR;
                                    }
                                }
                            }
                        }
                    }
                });


            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// A selectedSubIndex of "-1" means the current submenu itself; any other value selects the
        /// child submenu with that Index. If no child matches, currentSubMenu is null and nothing
        /// is added, and the header and the selected indexes are left unchanged.
        /// </summary>
        private void setSubMenuParameterList(string selectedIndex, string selectedSubIndex)
        {
            try
            {
                SubMenu currentSubMenu = ParameterGroupListModel.CurrentSubmenu;

                if (selectedSubIndex != "-1")
                {
                    currentSubMenu =
                         ParameterGroupListModel.CurrentSubmenu.subMenus.FirstOrDefault(x => x.Index == selectedSubIndex);
                }

                // An explicit object list takes precedence over objectRange, which is only used
                // when the list is empty.
                if (currentSubMenu != null && currentSubMenu.objectList.Count > 0)
                {
                    IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    SelectedGroupIndex = selectedIndex;
                    SelectedSubGroupIndex = selectedSubIndex;
                    LabelListHeaderText = currentSubMenu.Name.InnerValue;
                    LxdObject currentLxdObject = null;
                    var objectIndex = new StringBuilder();
                    foreach (MenuObjectList objectList in currentSubMenu.objectList)
                    {
                        objectIndex.Clear();
                        objectIndex.Append(objectList.index + ':' + objectList.subIndex);
                        currentLxdObject = null;

                        using (currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(objectIndex.ToString(), indexObjectList))
                        {
                            if (currentLxdObject != null)
                            {
                                // Group "99" flags each listed object as a favourite;
                                // getAccesProtectionToSet later sets the same flag again from
                                // SelectedGroupIndex, which equals selectedIndex here.
                                if (selectedIndex.Equals("99"))
                                {
                                    currentLxdObject.IsFavourite = true;
                                }
                                else
                                {
                                    currentLxdObject.IsFavourite = false;
                                }
                                addToList(currentLxdObject, objectIndex.ToString());
                            }
                        }
                    }
                }
                else if (currentSubMenu != null && currentSubMenu.objectRange != null)
                {
                    IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    LabelListHeaderText = currentSubMenu.Name.InnerValue;
                    SelectedGroupIndex = selectedIndex;
                    SelectedSubGroupIndex = selectedSubIndex;

                    LxdObject currentLxdObject = null;
                    var objectIndex = new StringBuilder();

                    // Both bounds are parsed as hexadecimal and the loop includes the maximum. For
                    // example, min "2000" and max "2002" become 8192 to 8194, which produces three
                    // indexes. A non-hex bound throws, and the outer catch logs it, so nothing
                    // from the range is added.
                    for (long currentObjectIndexHex = (long)Convert.ToDecimal(Int64.Parse(currentSubMenu.objectRange.AttrMinIndex, NumberStyles.HexNumber))
                        , maxObjectIndexHex = (long)Convert.ToDecimal(Int64.Parse(currentSubMenu.objectRange.AttrMaxIndex, NumberStyles.HexNumber));
                        currentObjectIndexHex <= maxObjectIndexHex;
                        currentObjectIndexHex++)
                    {
                        objectIndex.Clear();
                        // Formats the index as uppercase hex with no leading zeros, for example
                        // 161 becomes "A1", so lookups must use that exact form.
                        objectIndex.Append(currentObjectIndexHex.ToString("X"));

                        // The parent object is looked up by its bare index before ":0" is
                        // appended; its sub-object lists decide which further sub-indexes get
                        // listed.
                        IndexObject indexObject = DriveService.DriveServiceInstance.GetIndexObject(objectIndex.ToString(), indexObjectList);
                        // ':' + "0" is char-plus-string concatenation, which yields ":0", so the
                        // address becomes, for example, "2000:0".
                        objectIndex.Append(':' + "0");


                        currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(objectIndex.ToString(), indexObjectList);
                        if (currentLxdObject != null)
                        {
                            if (selectedIndex.Equals("99"))
                            {
                                currentLxdObject.IsFavourite = true;
                            }
                            else
                            {
                                currentLxdObject.IsFavourite = false;
                            }
                            addToList(currentLxdObject, objectIndex.ToString());
                        }
                        // Record sub-objects are checked first, and array sub-objects only when
                        // the record list is absent or empty. At most one of the two lists is
                        // expanded for each index, each entry addressed as "HEX:subIndex".
                        if (indexObject != null && indexObject.SubIndexObjectRecord != null &&
                            indexObject.SubIndexObjectRecord.subObjectRecordList != null &&
                            indexObject.SubIndexObjectRecord.subObjectRecordList.Count > 0)
                        {
                            foreach (IndexSubObject subObject in indexObject.SubIndexObjectRecord.subObjectRecordList)
                            {
                                objectIndex.Clear();
                                objectIndex.Append(currentObjectIndexHex.ToString("X") + ':' + subObject.attrSubIndex);

                                currentLxdObject = null;

                                using (currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(objectIndex.ToString(), indexObjectList))
                                {
                                    if (currentLxdObject != null)
                                    {
                                        if (selectedIndex.Equals("99"))
                                        {
                                            currentLxdObject.IsFavourite = true;
                                        }
                                        else
                                        {
                                            currentLxdObject.IsFavourite = false;
                                        }
                                        addToList(currentLxdObject, objectIndex.ToString());
                                    }
                                }
                            }
                        }
                        else if (indexObject != null && indexObject.SubIndexObjectArray != null &&
                                 indexObject.SubIndexObjectArray.subObjectRecordArray != null &&
                                 indexObject.SubIndexObjectArray.subObjectRecordArray.Count > 0)
                        {
                            foreach (
                                IndexSubObject subObject in indexObject.SubIndexObjectArray.subObjectRecordArray)
                            {
                                objectIndex.Clear();
                                objectIndex.Append(currentObjectIndexHex.ToString("X") + ':' + subObject.attrSubIndex);

                                currentLxdObject = null;
                                using (currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(objectIndex.ToString(), indexObjectList))
                                {
                                    if (currentLxdObject != null)
                                    {
                                        if (selectedIndex.Equals("99"))
                                        {
                                            currentLxdObject.IsFavourite = true;
                                        }
                                        else
                                        {
                                            currentLxdObject.IsFavourite = false;
                                        }
                                        addToList(currentLxdObject, objectIndex.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Walks every index object in the drive description in order. It lists the parent at ":0"
        /// when it has a parameter type, then its array sub-items, then the record's sub-object 0
        /// when that has a name, then the record sub-items. The favourite flag is not set here, and
        /// SelectedGroupIndex is "All", so getAccesProtectionToSet clears it on each item.
        /// </summary>
        private void setAllObjectsParameterList()
        {
            try
            {
                SelectedGroupIndex = "All";
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                LxdObject currentLxdObject = null;
                StringBuilder objectIndex = new StringBuilder();

                foreach (IndexObject currentIndexObject in indexObjectList.indexObjectList)
                {
                    objectIndex.Clear();
                    // Mixing a string with the int 0 gives an address such as "1000:0".
                    objectIndex.Append(currentIndexObject.AttrIndex + ":" + 0);

                    if (currentIndexObject != null && currentIndexObject.parameterType != null)
                    {
                        // The index object itself is passed to addToList as the list entry for its
                        // ":0" address.
                        addToList(currentIndexObject, objectIndex.ToString());
                    }

                    if (currentIndexObject.SubIndexObjectArray != null)
                    {
                        foreach (IndexSubObject arraySubItem in currentIndexObject.SubIndexObjectArray
                            .subObjectRecordArray)
                        {
                            objectIndex.Clear();
                            objectIndex.Append(currentIndexObject.AttrIndex + ":" + arraySubItem.attrSubIndex);

                            currentLxdObject = null;
                            using (currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(objectIndex.ToString(), indexObjectList))
                            {
                                if (currentLxdObject != null)
                                {
                                    addToList(currentLxdObject, objectIndex.ToString());
                                }
                            }
                        }
                    }
                    if (currentIndexObject.SubIndexObjectRecord != null)
                    {
                        if (currentIndexObject.SubIndexObjectRecord.subObjectZeroName != null)
                        {
                            objectIndex.Clear();
                            objectIndex.Append(currentIndexObject.AttrIndex + ":" + 0);

                            currentLxdObject = null;
                            using (currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(objectIndex.ToString(), indexObjectList))
                            {
                                if (currentLxdObject != null)
                                {
                                    addToList(currentLxdObject, objectIndex.ToString());
                                }
                            }
                        }
                        foreach (IndexSubObject recordSubItem in currentIndexObject.SubIndexObjectRecord
                            .subObjectRecordList)
                        {
                            objectIndex.Clear();
                            objectIndex.Append(currentIndexObject.AttrIndex + ":" + recordSubItem.attrSubIndex);

                            currentLxdObject = null;
                            using (currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(objectIndex.ToString(), indexObjectList))
                            {
                                if (currentLxdObject != null)
                                {
                                    addToList(currentLxdObject, objectIndex.ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }


        /// <summary>
        /// The default text is TXT_READING on a live drive, or TXT_UNKNOWN in simulation or when a
        /// GDC file is selected. A read value wins. In simulation, the default value is formatted
        /// instead. Objects whose name is null are not added. Failures are logged, and the item is
        /// simply missing.
        /// </summary>
        private void addToList(LxdObject currentLxdObject, string address)
        {
            try
            {
                if (currentLxdObject != null)
                {
                    bool isSimulationInProgress = ApplicationUtility.IsSimulationInProgress;
                    bool isGDCFileSelected = ApplicationUtility.IsGDCFileOptionSelected;
                    string valueToSet = LocalisedString.TXT_READING;
                    if (isSimulationInProgress || isGDCFileSelected)
                    {
                        valueToSet = LocalisedString.TXT_UNKNOWN;
                    }

                    // Objects without a parameter type are treated as linear values for formatting
                    // and editability.
                    ParameterTypes parameterType = ParameterTypes.LinearValue;

                    if (currentLxdObject.parameterType != null)
                    {
                        parameterType = currentLxdObject.parameterType.AttrValue;
                    }

                    // Computed before the value is formatted, because the time-unit branch depends
                    // on IsWritable. This call also sets the object's favourite flag.
                    AccessProtectionValueSet accessProtectionValuesToSet = getAccesProtectionToSet(currentLxdObject);

                    if (currentLxdObject.actualValue != null)
                    {
                        valueToSet = currentLxdObject.GetValueString(currentLxdObject.actualValue.ToString());
                    }
                    else if (isSimulationInProgress && currentLxdObject.defaultValue != null)
                    {
                        if (parameterType == ParameterTypes.LinearValue)
                        {
                            string unitToSet = currentLxdObject.GetUnit();

                            // For time units on a non-writable object, the default is formatted by
                            // the object itself. All other linear defaults are built here, either
                            // through the display factor or from the raw text plus the unit.
                            if ((unitToSet == "s" || unitToSet == "ms" || unitToSet == "µs" || unitToSet == "ns") &&
                                accessProtectionValuesToSet.IsWritable == false)
                            {
                                valueToSet = currentLxdObject.GetValueString(currentLxdObject.defaultValue.attrValue.ToString());
                            }
                            else
                            {

                                if (currentLxdObject.displayFactor != null)
                                {
                                    valueToSet = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(currentLxdObject, Convert.ToDouble(currentLxdObject.defaultValue.attrValue
                                    , CultureInfo.InvariantCulture))
                                    + " " + currentLxdObject.GetUnit();
                                }
                                else
                                {
                                    // Counts the characters after the first '.', for example
                                    // "12.50" gives 2 and "7" gives 0.
                                    var digitCount = currentLxdObject.defaultValue.attrValue.ToString().Split('.').Count() > 1 ? currentLxdObject.defaultValue.attrValue.ToString().Split('.').ToList().ElementAt(1).Length : 0;
                                    // Any culture whose name starts with "de" (for example "de-DE"
                                    // or "de-AT") gets a comma decimal separator, but only when
                                    // the text has decimals: "12.5" with unit "V" becomes "12,5
                                    // V".
                                    if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase) && digitCount > 0)
                                    {
                                        valueToSet = currentLxdObject.defaultValue.attrValue.ToString().Replace('.', ',') + " " + currentLxdObject.GetUnit();
                                    }
                                    else
                                    {
                                        valueToSet = currentLxdObject.defaultValue.attrValue.ToString() + " " + currentLxdObject.GetUnit();
                                    }
                                }
                            }
                        }
                        else
                        {
                            valueToSet = currentLxdObject.GetValueString(currentLxdObject.defaultValue.attrValue.ToString());
                        }
                    }
                    string lableParameterName = currentLxdObject.GetName(false);
                    if (lableParameterName != null)
                    {
                        // Splits the name on ':'. "A" keeps the whole name with no sub-name, "A:B"
                        // gives name "A" and sub-name "B", and "A:B:C" gives name "A" and sub-name
                        // "B:C". With four or more parts the name is left whole.
                        string[] labelSplit = lableParameterName.Split(new char[] {':' });
                        string parameterSubName = string.Empty;
                        string modifiedAddress = SettingsService.GetDisplayStringForAddress(address);
                        if (labelSplit.Length == 2)
                        {
                            lableParameterName = labelSplit[0];
                            parameterSubName = labelSplit[1];
                        }
                        else if (labelSplit.Length == 3)
                        {
                            lableParameterName = labelSplit[0];
                            parameterSubName = labelSplit[1] + ":" + labelSplit[2];
                        }
                        ParameterGroupList.Add(new ParameterGroupListItem()
                        {
                            LabelParameterSubName = parameterSubName,
                            LabelParameterValue = valueToSet,
                            LabelParameterName = lableParameterName,
                            LabelAddress = modifiedAddress,
                            IsEditable =
                                (parameterType != ParameterTypes.Array && accessProtectionValuesToSet.IsWritable),
                            Address = address,
                            ParameterType = parameterType,
                            //If parameter type is Array then no image should be shown. Otherwise an image needs to be shown,
                            //whether its writable or protected, depends on the image type of the accessProtectionValuesToSet.
                            ImageName = (parameterType == ParameterTypes.Array)
                                ? string.Empty
                                : accessProtectionValuesToSet.ImageToSet,
                            EditType = accessProtectionValuesToSet.EditTypeToSet
                        });
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Handles "UPDATE_PARAMETER_VALUE"; the message payload is the address that was updated.
        /// Addresses that are not in the list are ignored. When the object is found, its actual
        /// value replaces the label. If that value is null, the ToString call throws, the exception
        /// is logged, and no notifications are sent.
        /// </summary>
        void updateSingleParameterValueInList(DriveService sender, string value)
        {
            try
            {
                string address = value;
                ParameterGroupListItem listItemForIndex =
                                    ParameterGroupList.Where(arg => arg.Address.Equals(address)).FirstOrDefault();

                if (listItemForIndex != null)
                {
                    if (ApplicationUtility.IsSimulationInProgress)
                    {
                        listItemForIndex.LabelParameterValue = LocalisedString.TXT_UNKNOWN;
                    }

                    using (LxdObject lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList))
                    {
                        if (lxdObject != null)
                        {
                            listItemForIndex.LabelParameterValue = lxdObject.GetValueString(lxdObject.actualValue.ToString());

                            // Three notifications go out, one with a payload and two without.
                            // MessagingCenter matches subscribers by both message name and generic
                            // signature, so each subscriber must use the same form.
                            MessagingCenter.Send<ParameterGroupModel, ParameterGroupModel>(this, "UPDATE_PARAMETER_GROUP_PAGE", this);
                            MessagingCenter.Send<ParameterGroupModel>(this, "UPDATED_ALL_PARAMETER_LIST");
                            MessagingCenter.Send<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE");
                        }
                    }

                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Runs when DriveModel announces a new write-protection state. It recomputes editability,
        /// image and edit type for every current item and leaves the values untouched. Items whose
        /// object is no longer found keep their previous settings.
        /// </summary>
        void updateAccessProtectionForParameters(DriveModel sender)
        {
            try
            {
                IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                LxdObject currentLxdObject = null;


                for (int i = 0; i < ParameterGroupList.Count; i++)
                {
                    currentLxdObject = null;

                    // Each list item's stored Address is used to fetch the object again from the
                    // index list.
                    using (currentLxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(ParameterGroupList[i].Address, indexObjectList))
                    {
                        if (currentLxdObject != null)
                        {
                            AccessProtectionValueSet accessProtectionValuesToSet = getAccesProtectionToSet(currentLxdObject);
                            // As in addToList, arrays are never editable and show no image.
                            bool isArray = ParameterGroupList[i].ParameterType == ParameterTypes.Array;
                            ParameterGroupList[i].IsEditable = !isArray && accessProtectionValuesToSet.IsWritable;
                            ParameterGroupList[i].ImageName = isArray ? string.Empty : accessProtectionValuesToSet.ImageToSet;
                            ParameterGroupList[i].EditType = accessProtectionValuesToSet.EditTypeToSet;
                        }
                    }
                }

                // This "UPDATED_ALL_PARAMETER_LIST" send carries a payload, while the one in
                // updateSingleParameterValueInList does not. A subscriber registered for one of
                // the two signatures does not receive the other.
                MessagingCenter.Send<ParameterGroupModel, ParameterGroupModel>(this,
                    "UPDATED_ALL_PARAMETER_LIST", this);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Starts from non-writable, no image and NonEditable, and only the matching cases below
        /// raise it. Any other protection state returns those defaults. As a side effect, it sets
        /// the object's favourite flag from SelectedGroupIndex. On an exception, whatever was set
        /// so far is returned.
        /// </summary>
        private AccessProtectionValueSet getAccesProtectionToSet(LxdObject currentLxdObject)
        {
            AccessProtectionValueSet accessProtectionValuesToSet = new AccessProtectionValueSet();
            ParameterTypes parameterType = ParameterTypes.LinearValue;
            accessProtectionValuesToSet.IsWritable = false;
            accessProtectionValuesToSet.ImageToSet = string.Empty;
            accessProtectionValuesToSet.EditTypeToSet = ParameterEditType.NonEditable;


            try
            {
                if (currentLxdObject != null)
                {
                    if (SelectedGroupIndex.Equals("99"))
                    {
                        currentLxdObject.IsFavourite = true;
                    }
                    else
                    {
                        currentLxdObject.IsFavourite = false;
                    }

                    if (currentLxdObject.parameterType != null)
                    {
                        parameterType = currentLxdObject.parameterType.AttrValue;
                    }
                    // For example, under FavoritesWritable, a linear object with write access in
                    // group "5" is not a favourite, so it gets "ic_protected.png", Protected and
                    // IsWritable true.
                    switch (DriveService.DriveServiceInstance.ConnectedDrive.WriteProtectionState)
                    {
                        case WriteProtectionState.AllWritable:
                            if (HasAttrWriteAccess(currentLxdObject))
                            {
                                accessProtectionValuesToSet.ImageToSet = "ic_select_edit.png";
                                accessProtectionValuesToSet.EditTypeToSet = ParameterEditType.Editable;
                                accessProtectionValuesToSet.IsWritable = true;
                            }
                            // Bit fields are editable under AllWritable even without the write
                            // attribute; their icon still reflects that attribute.
                            if (parameterType.Equals(ParameterTypes.BitField))
                            {
                                accessProtectionValuesToSet.ImageToSet = GetIconForBitField(currentLxdObject);
                                accessProtectionValuesToSet.EditTypeToSet = ParameterEditType.Editable;
                                accessProtectionValuesToSet.IsWritable = true;
                            }
                            break;

                        case WriteProtectionState.FavoritesWritable:
                            // Favourite bit fields get the write-dependent icon, and all others
                            // get the plain select icon; every bit field stays editable.
                            if (parameterType.Equals(ParameterTypes.BitField))
                            {
                                string bitFieldImage = currentLxdObject.IsFavourite
                                    ? GetIconForBitField(currentLxdObject)
                                    : "ic_select.png";
                                accessProtectionValuesToSet.ImageToSet = bitFieldImage;
                                accessProtectionValuesToSet.EditTypeToSet = ParameterEditType.Editable;
                                accessProtectionValuesToSet.IsWritable = true;
                            }
                            else
                            {
                                if (currentLxdObject.IsFavourite)
                                {
                                    if (HasAttrWriteAccess(currentLxdObject))
                                    {
                                        accessProtectionValuesToSet.ImageToSet = "ic_select_edit.png";
                                        accessProtectionValuesToSet.EditTypeToSet = ParameterEditType.Editable;
                                        accessProtectionValuesToSet.IsWritable = true;
                                    }
                                }
                                else
                                {
                                    // Non-favourites with write access are shown as protected but
                                    // still reported as writable.
                                    if (HasAttrWriteAccess(currentLxdObject))
                                    {
                                        accessProtectionValuesToSet.ImageToSet = "ic_protected.png";
                                        accessProtectionValuesToSet.EditTypeToSet = ParameterEditType.Protected;
                                        accessProtectionValuesToSet.IsWritable = true;
                                    }
                                }
                            }
                            break;

                        case WriteProtectionState.NothingWritable:
                            // Bit fields remain editable even when nothing is writable; other
                            // objects with write access are shown as protected.
                            if (parameterType.Equals(ParameterTypes.BitField))
                            {
                                accessProtectionValuesToSet.ImageToSet = "ic_select.png";
                                accessProtectionValuesToSet.EditTypeToSet = ParameterEditType.Editable;
                                accessProtectionValuesToSet.IsWritable = true;
                            }
                            else
                            {
                                if (HasAttrWriteAccess(currentLxdObject))
                                {
                                    accessProtectionValuesToSet.ImageToSet = "ic_protected.png";
                                    accessProtectionValuesToSet.EditTypeToSet = ParameterEditType.Protected;
                                    accessProtectionValuesToSet.IsWritable = true;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return accessProtectionValuesToSet;
        }

        private bool HasAttrWriteAccess(LxdObject currentLxdObject)
        {
            // An object without attributes counts as having no write access.
            return currentLxdObject.attributes != null && currentLxdObject.attributes.attrAccessWrite;
        }

        /// <summary>
        /// Bit fields with write access get the edit icon, and those without get the plain select
        /// icon.
        /// </summary>
        private string GetIconForBitField(LxdObject currentLxdObject)
        {
            return HasAttrWriteAccess(currentLxdObject) ? "ic_select_edit.png" : "ic_select.png";
        }
    }
}
