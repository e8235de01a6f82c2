/*
 * This view model backs a commissioning screen. On it the user picks one of four control sources
 * (keypad, one-signal, two-wire or three-wire) and edits two output parameters, at drive addresses
 * 2634:2 and 2634:1. Getter and setter delegate dictionaries are injected through the two
 * SetDictionaryControlSource overloads. The getters supply the source list, the current selection
 * and the parameter values. The setters push the user's choices back. The per-source detail
 * strings are indexed by label, and SetStackLayoutProperties uses that index to switch the four
 * visibility flags and fill the image and text properties. An edit tap builds a list item, trims
 * its allowed values to a fixed set, opens the allowed-value page and waits for a one-shot message
 * to refresh the edited value.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using static SmartKeyPad.BusinessLayer.ServiceLayer.i500CommissioningSequencer;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;
using SmartKeyPad.Utility;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    /// <summary>
    /// Bound view model for the control-source step. The getter overload of
    /// SetDictionaryControlSource must run before the view reads ControlSourceSelectionData,
    /// SelectedControlSource or the two parameter values, because those getters dereference the
    /// injected data.
    /// </summary>
    class CommissioningControlSourceViewModel : SmartKeyPadBaseModel
    {
        #region Properties
        bool isKeyPadControlSelected;
        bool isOneSignalControlSelected;
        bool isTwoWireControlSelected;
        bool isThreeWireControlSelected;
        string keypadControlSelectionText;
        string oneSignalDI1Text;
        string oneSignalDI2Text;
        string oneSignalDI3Text;
        string twoWireDI2Text;
        string twoWireDI3Text;
        string threeWireDI1Text;
        string threeWireDI2Text;
        string threeWireDI3Text;
        string parameterDigitalOutput1Value;
        string parameterRelayValue;
        /// <summary>
        /// Assigned once in the constructor; the setter only raises a change notification when a
        /// different command instance is given.
        /// </summary>
        public ICommand ItemSelectedCommand
        {
            get { return itemSelectedCommand; }
            set
            {
                if (itemSelectedCommand != value)
                    ChangeAndNotify(ref itemSelectedCommand, value);
            }
        }
        #endregion
        #region Life cycle
        INavigation navigation;
        string keypadControlStartImage;
        string oneSignalControlImage;
        string keypadControlRotationImage;
        string keypadControlStopImage;
        string twoWireControlImage;
        string threeWireControlImage;
        ParameterGroupViewModel parameterGroupListModel;
        TemplateBaseClass selectedControlSource;
        /// <summary>
        /// Getter delegates keyed by property name. The code reads the keys
        /// "ControlSourceSelectionData", "SelectedControlSource", "ParameterDigitalOutput1Value"
        /// and "ParameterRelayValue".
        /// </summary>
        System.Collections.Generic.Dictionary<string, PropertyHandler<object>> countrolSrcHandler;
        /// <summary>
        /// Setter delegates keyed like the getters. When this stays null, the SelectedControlSource
        /// setter only stores the value locally and the parameter setters forward nothing.
        /// </summary>
        System.Collections.Generic.Dictionary<string, PropertySetHandler<object>> countrolSetSrcHandler;
        /// <summary>
        /// Stores the getter delegates, fetches the list of control source data once and builds the
        /// label index from it. The as-cast matches only a dictionary whose T is object; for any
        /// other T the field is left null.
        /// </summary>
        public void SetDictionaryControlSource<T>(System.Collections.Generic.Dictionary<string, PropertyHandler<T>> controlSourceDict)
        {
            countrolSrcHandler = controlSourceDict as System.Collections.Generic.Dictionary<string, PropertyHandler<object>>;
            // The "ControlSourceSelectionData" delegate is expected to return an
            // ObservableCollection of ControlSourceData, since AddintoOurLocalDictionary
            // enumerates the result directly.
            controlSourceDataObj = countrolSrcHandler["ControlSourceSelectionData"]() as System.Collections.ObjectModel.ObservableCollection<ControlSourceData>;
            AddintoOurLocalDictionary();
        }
        /// <summary>
        /// Rebuilds combinedDataDictionary from scratch, mapping each item label to its detail
        /// dictionary. For duplicate labels the later entry wins: two items labelled X leave only
        /// the second item's details under X.
        /// </summary>
        void AddintoOurLocalDictionary()
        {
            combinedDataDictionary = new System.Collections.Generic.Dictionary<string,
                System.Collections.Generic.Dictionary<string, string>>();
            foreach (var controlSrcData in controlSourceDataObj)
            {
                if (!combinedDataDictionary.ContainsKey(controlSrcData.controlSrcItem.ItemLabelText))
                {
                    combinedDataDictionary.Add(controlSrcData?.controlSrcItem.ItemLabelText, controlSrcData.ControlSourceDetailsDictionary);
                }
                else { 
                    combinedDataDictionary[controlSrcData?.controlSrcItem.ItemLabelText] = controlSrcData.ControlSourceDetailsDictionary;
                }
            }
        }
        /// <summary>
        /// Stores the setter delegates. The same as-cast rule applies, so only a dictionary whose T
        /// is object is kept.
        /// </summary>
        public void SetDictionaryControlSource<T>(System.Collections.Generic.Dictionary<string, PropertySetHandler<T>> controlSourceSetDict)
        {
            countrolSetSrcHandler = controlSourceSetDict as System.Collections.Generic.Dictionary<string, PropertySetHandler<object>>;
        }
        System.Windows.Input.ICommand itemSelectedCommand;
        System.Collections.ObjectModel.ObservableCollection<TemplateBaseClass> controlSourceSelectionData =
                new System.Collections.ObjectModel.ObservableCollection<TemplateBaseClass>();
        System.Collections.ObjectModel.ObservableCollection<ControlSourceData> controlSourceDataObj;
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> combinedDataDictionary;

        /// <summary>
        /// Debounce state for the SelectedControlSource setter. The first assignment always passes,
        /// and later ones need more than 50 ms since the last accepted one.
        /// </summary>
        private bool isFirstSelectControlSrc = true;
        System.DateTime hitTimeSelectControlSrc = System.DateTime.Now;
        /// <summary>
        /// Allowed-value entries kept by RestrictListFunction, in this order. The position in this
        /// array becomes the index used for LastItemSelected.
        /// </summary>
        readonly string[] restrictedListIndexes = new string[] { "50","51","52" , "53","56","58","115"};
        /// <summary>
        /// Wires the edit-button and item-selection commands. No injected data exists yet, so
        /// SetDictionaryControlSource has to follow before binding.
        /// </summary>
        public CommissioningControlSourceViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            EditImageCommand = new Command<object>(onEditImageClicked);
            parameterGroupListModel = new ParameterGroupViewModel
            {
                SelectedGroupIndex = "All"
            };
            ItemSelectedCommand = new Command(onItemSelectedCommand);
        }

        #endregion
        #region Public Methods
        public Command<object> EditImageCommand { private set; get; }

        /// <summary>
        /// Each read clears the same collection instance and refills it from controlSourceDataObj.
        /// A bound list therefore sees a reset followed by one add per source instead of a new
        /// collection. The setter swaps the instance, but the next get refills whichever instance
        /// is current.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TemplateBaseClass> ControlSourceSelectionData
        {
            get
            {
                controlSourceSelectionData.Clear();
                foreach (ControlSourceData newContrSrc in controlSourceDataObj)
                    controlSourceSelectionData.Add(newContrSrc.controlSrcItem);
                return controlSourceSelectionData;
            }
            set
            {
                ChangeAndNotify(ref this.controlSourceSelectionData, value);
            }
        }
        
        /// <summary>
        /// Reading has side effects. Each get re-fetches the selection through the
        /// "SelectedControlSource" delegate and calls SetStackLayoutProperties, so the flags,
        /// images and texts follow the external selection whenever the binding reads it.
        /// </summary>
        public TemplateBaseClass SelectedControlSource
        {
            get
            {
                selectedControlSource =   countrolSrcHandler["SelectedControlSource"]() as TemplateBaseClass;
                string itemName = ((TemplateLabelText)selectedControlSource)?.ItemLabelText;
                SetStackLayoutProperties(itemName);
                return selectedControlSource;
            }

            set
            {
                // Debounce: with an accepted set at t=0, a set at t=30 ms is dropped and one at
                // t=80 ms is accepted. The timestamp is only updated in the branch with setter
                // delegates. Without them, isFirstSelectControlSrc stays true and every set
                // passes.
                if (isFirstSelectControlSrc || System.DateTime.Now.Subtract(hitTimeSelectControlSrc).TotalMilliseconds > 50)
                {
                    // Without setter delegates the value is kept and notified only when it is a
                    // TemplateLabelText; other values are dropped.
                    if (countrolSetSrcHandler==null )
                    {
                        if (value is TemplateLabelText)
                        {
                            ChangeAndNotify(ref this.selectedControlSource, value);
                        }
                    }
                    else {
                        // Marks this set as accepted before any work, so re-entrant sets fired
                        // within 50 ms are ignored.
                        isFirstSelectControlSrc = false;
                        hitTimeSelectControlSrc = System.DateTime.Now;
                        selectedControlSource = value;
                        string itemName = ((TemplateLabelText)selectedControlSource)?.ItemLabelText;
                        if (itemName != null)
                        {
                            // The outward value is a fresh ControlSourceData that carries only the
                            // label and LabelTemplate type, not the bound item itself.
                            ControlSourceData data = new ControlSourceData
                            {
                                controlSrcItem = new TemplateLabelText
                                {
                                    ItemLabelText = itemName,
                                    TemplateTypeValue = TypeOfTemplate.LabelTemplate
                                }
                            };
                            // Updates the panels before the setter delegate runs, so the view
                            // reflects the choice even if the delegate triggers further reads.
                            SetStackLayoutProperties(itemName);
                            countrolSetSrcHandler["SelectedControlSource"]((ControlSourceData)data);
                        }
                    }
                    
                }
            }
        }
        /// <summary>
        /// The getter always re-reads through the delegate, so the cached field only carries the
        /// value passed to ChangeAndNotify. A NotifyPropertyChanged for this name is enough to pull
        /// a fresh value.
        /// </summary>
        public string ParameterDigitalOutput1Value
        {
            get
            {
                parameterDigitalOutput1Value = countrolSrcHandler["ParameterDigitalOutput1Value"]() as string;
                return parameterDigitalOutput1Value;
            }
            // Notifies locally first, then forwards the new value through the
            // "ParameterDigitalOutput1Value" setter delegate when one is present.
            set
            {
                ChangeAndNotify(ref this.parameterDigitalOutput1Value, value);
                if (countrolSetSrcHandler != null)
                {
                    countrolSetSrcHandler["ParameterDigitalOutput1Value"](value);
                }
            }
        }
        /// <summary>
        /// Same pattern as ParameterDigitalOutput1Value, using the "ParameterRelayValue" delegate
        /// keys.
        /// </summary>
        public string ParameterRelayValue
        {
            get
            {
                parameterRelayValue = countrolSrcHandler["ParameterRelayValue"]() as string;
                return parameterRelayValue;
            }
            set
            {
                ChangeAndNotify(ref this.parameterRelayValue, value);
                if (countrolSetSrcHandler != null)
                {
                    countrolSetSrcHandler["ParameterRelayValue"](value);
                }
            }
        }
        /// <summary>
        /// Returns the detail string stored under this property's name for the selected source's
        /// label. When there is no selection, no entry for the label, or no such key, it returns
        /// the last value cached by an earlier get or set. The same lookup is used by every image
        /// and text property below.
        /// </summary>
        public string KeypadControlStartImage
        {
            get
            {
                // The selection is read through an as-cast to TemplateLabelText and then
                // dereferenced, so any non-null selection is expected to be a TemplateLabelText.
                if (selectedControlSource != null  && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("KeypadControlStartImage"))
                {
                    keypadControlStartImage = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["KeypadControlStartImage"];
                }
                return keypadControlStartImage;
            }
            set
            {
                ChangeAndNotify(ref this.keypadControlStartImage, value);
            }
        }
        /// <summary>
        /// Keypad panel image; the lookup key is "KeypadControlRotationImage".
        /// </summary>
        public string KeypadControlRotationImage
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("KeypadControlRotationImage"))
                {
                    keypadControlRotationImage = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["KeypadControlRotationImage"];
                }
                return keypadControlRotationImage;
            }
            set
            {
                ChangeAndNotify(ref this.keypadControlRotationImage, value);
            }
        }
        /// <summary>
        /// Keypad panel image; the lookup key is "KeypadControlStopImage".
        /// </summary>
        public string KeypadControlStopImage
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("KeypadControlStopImage"))
                {
                    keypadControlStopImage = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["KeypadControlStopImage"];
                }
                return keypadControlStopImage;
            }
            set
            {
                ChangeAndNotify(ref this.keypadControlStopImage, value);
            }
        }
        /// <summary>
        /// Only filled by SetStackLayoutProperties when the one-signal source is chosen, but it can
        /// still resolve from the dictionary whenever the selected label has the key.
        /// </summary>
        public string OneSignalControlImage
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("OneSignalControlImage"))
                {
                    oneSignalControlImage = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["OneSignalControlImage"];
                }
                return oneSignalControlImage;
            }
            set
            {
                ChangeAndNotify(ref this.oneSignalControlImage, value);
            }
        }
        /// <summary>
        /// Two-wire panel image, looked up under "TwoWireControlImage" for the selected label.
        /// </summary>
        public string TwoWireControlImage
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("TwoWireControlImage"))
                {
                    twoWireControlImage = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["TwoWireControlImage"];
                }
                return twoWireControlImage;
            }
            set
            {
                ChangeAndNotify(ref this.twoWireControlImage, value);
            }
        }
        /// <summary>
        /// Three-wire panel image, looked up under "ThreeWireControlImage" for the selected label.
        /// </summary>
        public string ThreeWireControlImage
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("ThreeWireControlImage"))
                {
                    threeWireControlImage = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["ThreeWireControlImage"];
                }
                return threeWireControlImage;
            }
            set
            {
                ChangeAndNotify(ref this.threeWireControlImage, value);
            }
        }
        /// <summary>
        /// Keypad panel caption, looked up under "KeypadControlSelectionText"; set together with
        /// the three keypad images.
        /// </summary>
        public string KeypadControlSelectionText
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("KeypadControlSelectionText"))
                {
                    keypadControlSelectionText = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["KeypadControlSelectionText"];
                }
                return keypadControlSelectionText;
            }
            set
            {
                ChangeAndNotify(ref this.keypadControlSelectionText, value);
            }
        }
        /// <summary>
        /// The three OneSignalDI texts follow the same lookup, with keys OneSignalDI1Text to
        /// OneSignalDI3Text.
        /// </summary>
        public string OneSignalDI1Text
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("OneSignalDI1Text"))
                {
                    oneSignalDI1Text = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["OneSignalDI1Text"];
                }
                return oneSignalDI1Text;
            }
            set
            {
                ChangeAndNotify(ref this.oneSignalDI1Text, value);
            }
        }
        public string OneSignalDI2Text
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("OneSignalDI2Text"))
                {
                    oneSignalDI2Text = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["OneSignalDI2Text"];
                }
                return oneSignalDI2Text;
            }
            set
            {
                ChangeAndNotify(ref this.oneSignalDI2Text, value);
            }
        }
        public string OneSignalDI3Text
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("OneSignalDI3Text"))
                {
                    oneSignalDI3Text = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["OneSignalDI3Text"];
                }
                return oneSignalDI3Text;
            }
            set
            {
                ChangeAndNotify(ref this.oneSignalDI3Text, value);
            }
        }
        /// <summary>
        /// Two-wire has only DI2 and DI3 texts; no DI1 key is read for this source.
        /// </summary>
        public string TwoWireDI2Text
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("TwoWireDI2Text"))
                {
                    twoWireDI2Text = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["TwoWireDI2Text"];
                }
                return twoWireDI2Text;
            }
            set
            {
                ChangeAndNotify(ref this.twoWireDI2Text, value);
            }
        }
        public string TwoWireDI3Text
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("TwoWireDI3Text"))
                {
                    twoWireDI3Text = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["TwoWireDI3Text"];
                }
                return twoWireDI3Text;
            }
            set
            {
                ChangeAndNotify(ref this.twoWireDI3Text, value);
            }
        }
        /// <summary>
        /// The three ThreeWireDI texts use keys ThreeWireDI1Text to ThreeWireDI3Text.
        /// </summary>
        public string ThreeWireDI1Text
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("ThreeWireDI1Text"))
                {
                    threeWireDI1Text = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["ThreeWireDI1Text"];
                }
                return threeWireDI1Text;
            }
            set
            {
                ChangeAndNotify(ref this.threeWireDI1Text, value);
            }
        }
        public string ThreeWireDI2Text
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("ThreeWireDI2Text"))
                {
                    threeWireDI2Text = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["ThreeWireDI2Text"];
                }
                return threeWireDI2Text;
            }
            set
            {
                ChangeAndNotify(ref this.threeWireDI2Text, value);
            }
        }
        public string ThreeWireDI3Text
        {
            get
            {
                if (selectedControlSource != null && combinedDataDictionary.ContainsKey((selectedControlSource as TemplateLabelText).ItemLabelText) && combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText].ContainsKey("ThreeWireDI3Text"))
                {
                    threeWireDI3Text = combinedDataDictionary[(selectedControlSource as TemplateLabelText).ItemLabelText]["ThreeWireDI3Text"];
                }
                return threeWireDI3Text;
            }
            set
            {
                ChangeAndNotify(ref this.threeWireDI3Text, value);
            }
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// The four flags drive panel visibility. SetStackLayoutProperties sets exactly one of them
        /// true when the label matches a known source. An unmatched label leaves all four
        /// unchanged.
        /// </summary>
        public bool IsKeyPadControlSelected
        {
            get { return isKeyPadControlSelected; }
            set
            {
                ChangeAndNotify(ref isKeyPadControlSelected, value);
            }
        }
        public bool IsOneSignalControlSelected
        {
            get { return isOneSignalControlSelected; }
            set
            {
                ChangeAndNotify(ref isOneSignalControlSelected, value);
            }
        }
        public bool IsTwoWireControlSelected
        {
            get { return isTwoWireControlSelected; }
            set
            {
                ChangeAndNotify(ref isTwoWireControlSelected, value);
            }
        }
        public bool IsThreeWireControlSelected
        {
            get { return isThreeWireControlSelected; }
            set
            {
                ChangeAndNotify(ref isThreeWireControlSelected, value);
            }
        }
        /// <summary>
        /// Runs the selection through the debounced setter, then updates the panels
        /// unconditionally. The panels therefore switch even when the debounce drops the
        /// assignment. The sender must be a TemplateLabelText, because its label is read without a
        /// null check.
        /// </summary>
        private void onItemSelectedCommand(object sender)
        {
            this.SelectedControlSource = sender as TemplateBaseClass;
            string selectedItem = (sender as TemplateLabelText).ItemLabelText;
            SetStackLayoutProperties(selectedItem);
        }

        /// <summary>
        /// Compares the label with the four localised source names and switches the flags and panel
        /// values. Each matching source's detail dictionary must contain every key read in its
        /// branch, because the indexer throws when a key is missing. A null or unknown label
        /// changes nothing.
        /// </summary>
        private void SetStackLayoutProperties(string SelectedItemLabel)
        {
            if (SelectedItemLabel == LocalisedString.TXT_KEYPAD_CONTROL)
            {
                IsKeyPadControlSelected = true;
                IsOneSignalControlSelected = false;
                IsTwoWireControlSelected = false;
                IsThreeWireControlSelected = false;
                // Assigning through the properties raises change notifications, so the bound
                // images refresh even though their getters perform the same lookup.
                KeypadControlStartImage = combinedDataDictionary[SelectedItemLabel]["KeypadControlStartImage"];
                KeypadControlRotationImage = combinedDataDictionary[SelectedItemLabel]["KeypadControlRotationImage"];
                KeypadControlStopImage = combinedDataDictionary[SelectedItemLabel]["KeypadControlStopImage"];
                KeypadControlSelectionText = combinedDataDictionary[SelectedItemLabel]["KeypadControlSelectionText"];
            }
            else if (SelectedItemLabel == LocalisedString.TXT_ONE_SIGNAL_CONTROL)
            {
                IsKeyPadControlSelected = false;
                IsOneSignalControlSelected = true;
                IsTwoWireControlSelected = false;
                IsThreeWireControlSelected = false;
                OneSignalControlImage = combinedDataDictionary[SelectedItemLabel]["OneSignalControlImage"];
                OneSignalDI1Text = combinedDataDictionary[SelectedItemLabel]["OneSignalDI1Text"];
                OneSignalDI2Text = combinedDataDictionary[SelectedItemLabel]["OneSignalDI2Text"];
                OneSignalDI3Text = combinedDataDictionary[SelectedItemLabel]["OneSignalDI3Text"];
            }
            else if (SelectedItemLabel == LocalisedString.TXT_TWO_WIRE_CONTROL)
            {
                IsKeyPadControlSelected = false;
                IsOneSignalControlSelected = false;
                IsTwoWireControlSelected = true;
                IsThreeWireControlSelected = false;
                TwoWireControlImage = combinedDataDictionary[SelectedItemLabel]["TwoWireControlImage"];
                TwoWireDI2Text = combinedDataDictionary[SelectedItemLabel]["TwoWireDI2Text"];
                TwoWireDI3Text = combinedDataDictionary[SelectedItemLabel]["TwoWireDI3Text"];
            }
            else if (SelectedItemLabel == LocalisedString.TXT_THREE_WIRE_CONTROL)
            {
                IsKeyPadControlSelected = false;
                IsOneSignalControlSelected = false;
                IsTwoWireControlSelected = false;
                IsThreeWireControlSelected = true;
                ThreeWireControlImage = combinedDataDictionary[SelectedItemLabel]["ThreeWireControlImage"];
                ThreeWireDI1Text = combinedDataDictionary[SelectedItemLabel]["ThreeWireDI1Text"];
                ThreeWireDI2Text = combinedDataDictionary[SelectedItemLabel]["ThreeWireDI2Text"];
                ThreeWireDI3Text = combinedDataDictionary[SelectedItemLabel]["ThreeWireDI3Text"];
            }
        }
        /// <summary>
        /// The command parameter is the tapped button's name, and it is kept in buttonNameTapped
        /// for OnUpdateSingleContrSrcParameterValue. Names other than the two known buttons produce
        /// no item and open nothing. The task from LoadItemPage is not awaited, so this handler
        /// returns before the page opens.
        /// </summary>
        private void onEditImageClicked(object paramName)
        {
            buttonNameTapped = paramName as string;
            ParameterGroupListItem selectedItem = getParameterGroupListItemObj(buttonNameTapped);
            if (selectedItem != null)
            {
                LoadItemPage(selectedItem);
            }
        }

        /// <summary>
        /// Looks up the drive object at the address and splits its name on ':'. Index 0 gives the
        /// first line and index 1 the remainder. "A:B" gives "A" and "B". "A:B:C" gives "A" and
        /// "B:C". A name without a colon, or with four or more parts, is returned whole for index 0
        /// with an empty second line. Any other index returns an empty string.
        /// </summary>
        private string GetLabelName(string address, int index)
        {
            LxdObject obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList);
            string labelNameText = string.Empty; string labelNameSubText = string.Empty;
            labelNameText = obj.GetName();
            //Splitting Names to two line only
            if (labelNameText != null)
            {
                string[] doublePointer = labelNameText.Split(':');
                if (doublePointer.Length == 2)
                {
                    labelNameText = doublePointer[0];
                    labelNameSubText = doublePointer[1];
                }
                else if (doublePointer.Length == 3)
                {
                    labelNameText = doublePointer[0];
                    labelNameSubText = doublePointer[1] + ":" + doublePointer[2];
                }
            }
            if (index == 0)
                return labelNameText;
            else if (index == 1)
                return labelNameSubText;
            return string.Empty;
        }
        #endregion
        #region Private Properties DigitalOutputName
        /// <summary>
        /// Recomputed on every read from the drive description at 2634:2.
        /// </summary>
        public string DigitalOutputName
        {
            get
            {
                return GetLabelName("2634:2", 0);
            }
        }
        /// <summary>
        /// Empty means not loaded yet, and it is the start value for the lazy load below.
        /// </summary>
        string digitalOutputSubName = string.Empty;
        public string DigitalOutputSubName
        {
            get
            {
                // While the value is empty, each read returns the empty value and queues a
                // main-thread lookup. That lookup assigns the result through the setter, which
                // notifies the view and triggers a second read. If the lookup also yields an empty
                // string, each later read queues another lookup.
                if (digitalOutputSubName.Equals(string.Empty))
                {
                    Device.BeginInvokeOnMainThread(() => { DigitalOutputSubName = GetLabelName("2634:2", 1); });
                }
                return digitalOutputSubName;
            }
            set
            {
                ChangeAndNotify(ref this.digitalOutputSubName, value);
            }
        }
        #endregion
        #region Private Properties RelayName
        /// <summary>
        /// Same as DigitalOutputName, for address 2634:1.
        /// </summary>
        public string RelayName
        {
            get
            {
                return GetLabelName("2634:1", 0);
            }
        }
        string relaySubName = string.Empty;
        /// <summary>
        /// Lazy-loaded like DigitalOutputSubName, for address 2634:1.
        /// </summary>
        public string RelaySubName
        {
            get
            {
                if (relaySubName.Equals(string.Empty))
                {
                    Device.BeginInvokeOnMainThread(() => { RelaySubName = GetLabelName("2634:1", 1); });
                }
                return relaySubName;
            }
            set
            {
                ChangeAndNotify(ref this.relaySubName, value);
            }
        }
        #endregion

        #region Private Properties DigitalIPText
        string digitalIPText;
        /// <summary>
        /// Always re-read from SettingsService for 2634:2, so a value given to the setter lasts
        /// only until the next get.
        /// </summary>
        public string DigitalIPText
        {
            get
            {
                digitalIPText = SettingsService.GetDisplayStringForAddress("2634:2");
                return digitalIPText;
            }
            set
            {
                ChangeAndNotify(ref this.digitalIPText, value);
            }
        }
        #endregion
        #region Private Properties ParamRelayValText
        string paramRelayValText;
        /// <summary>
        /// Same re-read behaviour as DigitalIPText, for address 2634:1.
        /// </summary>
        public string ParamRelayValText
        {
            get
            {
                paramRelayValText = SettingsService.GetDisplayStringForAddress("2634:1");
                return paramRelayValText;
            }
            set
            {
                ChangeAndNotify(ref this.paramRelayValText, value);
            }
        }
        #endregion
        #region Private Properties buttonNameTapped
        /// <summary>
        /// Set by onEditImageClicked and read by OnUpdateSingleContrSrcParameterValue to choose
        /// which value to refresh.
        /// </summary>
        string buttonNameTapped;
        #endregion
        #region ParameterGroupListItem object
        /// <summary>
        /// Maps the button name to a list item for its address. It gathers the address text,
        /// two-line name and current value through the properties above, which may query the drive.
        /// Unknown names return null.
        /// </summary>
        private ParameterGroupListItem getParameterGroupListItemObj(string buttonName)
        {
            ParameterGroupListItem parameterGroupListItemObj = null;
            switch (buttonName)
            {
                case "DigitalInput1Button":
                    parameterGroupListItemObj = SetValuesOfParameters("2634:2",
                                                                      DigitalIPText,
                                                                       DigitalOutputName, DigitalOutputSubName, ParameterDigitalOutput1Value);
                    break;
                case "RelayButton":
                    parameterGroupListItemObj = SetValuesOfParameters("2634:1", ParamRelayValText,
                                                                       RelayName, RelaySubName, ParameterRelayValue);
                    break;
            }
            return parameterGroupListItemObj;
        }
        #endregion
        #region Page Load
        /// <summary>
        /// Subscribes before opening the page so that the sequencer's notification after the edit
        /// is caught. OnUpdateSingleContrSrcParameterValue removes the subscription on the first
        /// message. A null item does nothing.
        /// </summary>
        async Task LoadItemPage(ParameterGroupListItem DigitalOPParams)
        {
            if (DigitalOPParams != null)
            {
                MessagingCenter.Subscribe<SmartKeyPad.BusinessLayer.ServiceLayer.i500CommissioningSequencer, string>(this, "Commissioning Parameters notify", (s,val) => OnUpdateSingleContrSrcParameterValue(s,val));
                await CreateDigitalOPage(DigitalOPParams);
            }
        }
        #endregion
        #region Digital Output Page Methods
        
        /// <summary>
        /// Asks the drive service to select the parameter. The allowed-value model comes back
        /// through the out argument and is expected to be a ParameterAllowedValueListModel. The
        /// trimmed model is then passed to the ParameterListPage service to build the allowed-value
        /// view on the current navigation stack.
        /// </summary>
        async Task CreateDigitalOPage(ParameterGroupListItem digitalOPParams)
        {
            object selectedParam;
            DriveService.DriveServiceInstance.SetSelectedParameterIndex(digitalOPParams.Address, digitalOPParams.ParameterType, out selectedParam);
            ParameterAllowedValueListModel dataModel = RestrictListFunction(selectedParam as ParameterAllowedValueListModel);
            await DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterAllowedValueList, navigation, dataModel);
        }

        /// <summary>
        /// Replaces the allowed values with one entry per restrictedListIndexes value, in that
        /// array's order, using the first entry whose ParameterValue equals it. Every listed value
        /// is expected to be present, since each kept entry's IsSelected is read without a null
        /// check.
        /// </summary>
        private ParameterAllowedValueListModel RestrictListFunction(ParameterAllowedValueListModel dataModel)
        {
            System.Collections.ObjectModel.ObservableCollection<ParameterAllowedValueList> restrictedList = new System.Collections.ObjectModel.ObservableCollection<ParameterAllowedValueList>();
            foreach (string indexValue in restrictedListIndexes)
            {
                var allowedVal = dataModel.ParameterAllowedValueList.Where(x => x.ParameterValue.Equals(indexValue));
                restrictedList.Add(allowedVal.FirstOrDefault());
            }
            // LastItemSelected becomes the position of the first selected entry. If "52" is the
            // selected value, it lands at index 2 because it is third in restrictedListIndexes.
            for (int i = 0; i < restrictedList.Count; i++)
            {
                if (restrictedList[i].IsSelected == true)
                {
                    dataModel.LastItemSelected = i;
                    break;
                }
            }
            // When no entry is selected, an earlier LastItemSelected that is still within 0 to 6
            // is kept; otherwise it is set to the last index. For example, 10 becomes 6.
            if (!(dataModel.LastItemSelected >= 0 && dataModel.LastItemSelected < restrictedList.Count))
            {
                dataModel.LastItemSelected = restrictedList.Count - 1;
            }
            dataModel.ParameterAllowedValueList = restrictedList;
            return dataModel;
        }

        /// <summary>
        /// Builds an editable list item of the allowed-value-list type with the edit icon. The
        /// address is what the drive service uses to select the parameter; the other arguments are
        /// display labels.
        /// </summary>
        private ParameterGroupListItem SetValuesOfParameters(string address, string labelAddress, string labelParameterName,
                                                            string labelParameterSubName, string labelParameterValue)
        {
            ParameterGroupListItem Item = new ParameterGroupListItem
            {
                Address = address,
                EditType = ParameterEditType.Editable,
                ImageName = "ic_select_edit.png",
                IsEditable = true,
                LabelAddress = labelAddress,
                LabelParameterName = labelParameterName,
                LabelParameterSubName = labelParameterSubName,
                LabelParameterValue = labelParameterValue,
                ParameterType = ParameterTypes.AllowedValueList

            };
            return Item;
        }
        #endregion
       
        #region OnUpdateSingleContrSrcParameterValue
        /// <summary>
        /// Handles the sequencer's notification after an edit. It raises a change for the value
        /// matching the last tapped button, so its getter re-reads through the delegate. It then
        /// unsubscribes, which makes each LoadItemPage subscription one-shot. Exceptions are only
        /// logged, so a failure here does not reach the messaging sender.
        /// </summary>
        void OnUpdateSingleContrSrcParameterValue(SmartKeyPad.BusinessLayer.ServiceLayer.i500CommissioningSequencer s, string val)
        {
            try
            {
                if (buttonNameTapped == "DigitalInput1Button")
                {
                    NotifyPropertyChanged("ParameterDigitalOutput1Value");
                }
                else if (buttonNameTapped == "RelayButton")
                {
                    NotifyPropertyChanged("ParameterRelayValue");
                }
                MessagingCenter.Unsubscribe<i500CommissioningSequencer, string>(this, "Commissioning Parameters notify");
            }
            catch (System.Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "OnUpdateSingleContrSrcParameterValue");
            }
        }
        #endregion
    }
}
