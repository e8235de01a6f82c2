/*
 * Builds the list of choices for a parameter of the connected drive that has a select text list,
 * and writes the chosen value back. SetData must run first, because it fills
 * ParameterAllowedValueList and ParameterAddress, and SetParameterValueToDrive reads both. An item
 * is marked selected when its value text equals the parameter's current value text.
 * LastItemSelected holds the index of such an item.
 */
namespace SmartKeyPad.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using SmartKeyPad.Model.Parser;
    using SmartKeyPad.Service;
    using SmartKeyPad.Util;
    using SmartKeyPad.Utility;

    public class ParameterAllowedValueListModel
    {
        public ParameterAllowedValueListModel()
        {
            // -1 means no entry matched the current value. It stays -1 when SetData finds no match
            // or fails.
            LastItemSelected = -1;
        }

        public ObservableCollection<ParameterAllowedValueList> ParameterAllowedValueList { get; set; }

        public string LabelListHeaderText { get; set; }

        public string LabelListSubHeaderText { get; set; }

        public string Title { get; set; }

        public int LastItemSelected { get; set; }

        public string ParameterAddress { get; set; }

        /// <summary>
        /// Looks up the object at the address in the connected drive's index object list. It takes
        /// the current value as text from actualValue; if that is null and a simulation is running,
        /// it uses the default value instead. Each select text entry becomes one item. Exceptions
        /// are logged, and the collection keeps the items added before the failure.
        /// </summary>
        public void SetData(string address)
        {
            try
            {
                var indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                ParameterAllowedValueList = new ObservableCollection<ParameterAllowedValueList>();
                SelectTextList selectTextList = null;
                // Outside simulation, when actualValue is null this stays "0", so an entry whose
                // value is "0" is still shown as selected.
                string actualValue = "0";
                
                // The using block disposes the looked-up object when SetData leaves it.
                using (var lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, indexObjectList))
                {
                    if (lxdObject != null)
                    {
                        if (lxdObject.GetSelectTextList() != null)
                            selectTextList = lxdObject.GetSelectTextList();

                        if (lxdObject.actualValue != null)
                        {
                            if (lxdObject.dataType.ArrValue == GCIParameterDataType.BOOLEAN)
                            {
                                if (lxdObject.actualValue.ToString().Equals("1"))
                                {
                                    actualValue = lxdObject.actualValue.ToString();
                                }
                                else
                                {
                                    actualValue = lxdObject.actualValue.ToString();
                                }
                            }
                            else
                            {
                                actualValue = lxdObject.actualValue.ToString();
                            }
                        }
                        else if (ApplicationUtility.IsSimulationInProgress && lxdObject.defaultValue != null)
                        {
                            if (lxdObject.dataType.ArrValue == GCIParameterDataType.BOOLEAN)
                            {
                                if (lxdObject.defaultValue.attrValue.ToString().Equals("1"))
                                {
                                    actualValue = lxdObject.defaultValue.attrValue.ToString();
                                }
                                else
                                {
                                    actualValue = lxdObject.defaultValue.attrValue.ToString();
                                }
                            }
                            else
                            {
                                actualValue = lxdObject.defaultValue.attrValue.ToString();
                            }
                        }

                        ParameterAddress = address;
                        LabelListHeaderText = lxdObject.GetName();
                        LabelListSubHeaderText = SettingsService.GetDisplayStringForAddress(address);
                        var i = 0;
                        // If the object has no select text list, selectTextList is still null
                        // here. The resulting exception is caught below, and the collection is
                        // left empty.
                        foreach (var item in selectTextList.selectText)
                        {
                            var selectedValue = "0";
                            if (lxdObject.dataType.ArrValue == GCIParameterDataType.BOOLEAN)
                            {
                                // Boolean entries are stored as "1" for "true" and "0" for
                                // anything else, so they compare with current values held as "1"
                                // or "0". For example, an entry "true" with a current value of "1"
                                // is selected.
                                if (item.attrValue.ToString().Equals("true"))
                                {
                                    selectedValue = "1";
                                }
                                else
                                {
                                    selectedValue = "0";
                                }

                                // Nothing is selected only when there is no actual value, a
                                // simulation is running and there is no default value. In every
                                // other case the item is selected when its value text equals
                                // actualValue.
                                var isSelectedField = lxdObject.actualValue == null && ApplicationUtility.IsSimulationInProgress && lxdObject.defaultValue == null ? false : selectedValue == actualValue ? true : false;
                                ParameterAllowedValueList.Add(new ParameterAllowedValueList { LabelListItem = lxdObject.GetSelectedTextForBoolean(item.attrValue.ToString()), IsSelected = isSelectedField, ParameterValue = selectedValue });
                                if (isSelectedField)
                                {
                                    // If several entries match, the index of the last one is kept.
                                    LastItemSelected = i;
                                }
                            }
                            else
                            {
                                selectedValue = item.attrValue.ToString();
                                var isSelectedField = lxdObject.actualValue == null && ApplicationUtility.IsSimulationInProgress && lxdObject.defaultValue == null ? false : selectedValue == actualValue ? true : false;
                                ParameterAllowedValueList.Add(new ParameterAllowedValueList { LabelListItem = lxdObject.GetSelectedText(item.attrValue.ToString()), IsSelected = isSelectedField, ParameterValue = selectedValue });
                                if (isSelectedField)
                                {
                                    LastItemSelected = i;
                                }
                            }

                            i++;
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
        /// Writes the ParameterValue string of the first selected item to ParameterAddress and
        /// returns the drive's result. Returns false when no item is selected or when an exception
        /// occurs.
        /// </summary>
        public async Task<bool> SetParameterValueToDrive()
        {
            try
            {
                object actualValue;
                var selectedItem = ParameterAllowedValueList.Where(arg => arg.IsSelected).FirstOrDefault();
                if (selectedItem != null)
                {
                    actualValue = selectedItem.ParameterValue;
                    return await DriveService.DriveServiceInstance.WriteParameterValue(ParameterAddress, actualValue);
                }
            }
            catch (Exception er)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, er.Message, nameof(SetParameterValueToDrive));
            }

            return false;
        }
    }
}
