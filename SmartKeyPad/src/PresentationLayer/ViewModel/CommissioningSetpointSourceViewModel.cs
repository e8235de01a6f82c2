/*
 * Backs a commissioning page where the user picks a setpoint source and can open single parameter
 * pages for analog input 1 or an additional setpoint. Data comes through dictionaries of getter
 * and setter delegates that callers inject with the SetDictionary methods. Most getters call those
 * delegates on every read instead of returning their fields, so injection must happen before
 * bindings read anything. The source-page getters are also copied into two lookups keyed by item
 * label, which SetStackLayoutProperties uses to fill the maximum-frequency text and the analog
 * input 1 list. Choosing a parameter opens its page and subscribes to one MessagingCenter message,
 * whose arrival refreshes the matching list and removes the subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using static SmartKeyPad.BusinessLayer.ServiceLayer.i500CommissioningSequencer;
using SmartKeyPad.Model;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    /// <summary>
    /// Many fields here are only targets for change notifications; the values bindings see come
    /// from the injected handlers.
    /// </summary>
    class CommissioningSetpointSourceViewModel : SmartKeyPadBaseModel 
    {
        /// <summary>
        /// Holds the value last read from the shared handler key; the getter overwrites it on every
        /// read.
        /// </summary>
        bool additionalSetpointCheckboxValue;
        private string maximumFrequencyOfInverterImage;
        private string maximumFrequencyOfInverterText;
        private string maximumFrequencyOfInverterValue;
        private string maximumFrequencyText;
        private bool isAnalogInput1Selected;
        private bool isAdditionalSetpointNeeded;
        private ParameterGroupListItem selectedAI1ParameterGroup;
        private ParameterGroupListItem selectedAdditionalSetpointParameterGroup;
        private IList<ParameterGroupListItem> analogInput1ParameterList;
        private IList<ParameterGroupListItem> additionalSetpointParameterList;
        /// <summary>
        /// Used only to open a parameter's item page; the constructor sets its group filter to All.
        /// </summary>
        ParameterGroupViewModel parameterGroupListModel;
        INavigation navigation;
        bool isSourceModified;
        TemplateBaseClass selectedSetpointSource;

        #region Set Dictionaries
        //Setpoint Source(SelectionPage)
        Dictionary<string, PropertyHandler<object>> setpointSrcHandler;
        /// <summary>
        /// Takes the getter delegates for the source page, snapshots the
        /// SetpointSourceSelectionData entry into setpointSourceDataObj, and builds the two
        /// label-keyed lookups from it. That key must be present. The lookups are rebuilt only when
        /// this method runs again.
        /// </summary>
        public void SetDictionarySetpointSource<T>(Dictionary<string, PropertyHandler<T>> setpointSourceDict)
        {
            // Callers must pass T as object: delegate types are invariant here, so the as-cast
            // yields a dictionary only in that case.
            setpointSrcHandler = (object)setpointSourceDict as Dictionary<string, PropertyHandler<object>>;
            setpointSourceDataObj = setpointSrcHandler["SetpointSourceSelectionData"]() as ObservableCollection<SetpointSourceData>;
            AddImageandTextToLocalDictionary();
            AddParameterListElementsToLocalDictionary();
        }
        // local variable
        private ObservableCollection<SetpointSourceData> setpointSourceDataObj;
        /// <summary>
        /// Maps each source's label text to its details dictionary, which holds the
        /// maximum-frequency image, text and value strings read in SetStackLayoutProperties.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> combinedDataDictionary;
        /// <summary>
        /// Maps each source's label text to its parameter list; the analog input 1 entry feeds
        /// AnalogInput1ParameterList.
        /// </summary>
        private Dictionary<string, IList<ParameterGroupListItem>> parameterListDataDictionary;

        // local dictionaries
        private ObservableCollection<TemplateBaseClass> setpointSourceSelectionData = new ObservableCollection<TemplateBaseClass>();

        /// <summary>
        /// Keys by setpointSrcItem.ItemLabelText. When two sources share a label, the later one's
        /// details replace the earlier, so the last entry wins. Labels must be non-null, because
        /// ContainsKey rejects a null key.
        /// </summary>
        private void AddImageandTextToLocalDictionary()
        {
            //add setpointdata image and textdata to local dictionary
            combinedDataDictionary = new Dictionary<string, Dictionary<string, string>>();
            foreach (SetpointSourceData setpointSource in setpointSourceDataObj)
            {
                if (!combinedDataDictionary.ContainsKey(setpointSource.setpointSrcItem.ItemLabelText))
                {
                    combinedDataDictionary.Add(setpointSource?.setpointSrcItem?.ItemLabelText, setpointSource.SetpointSourceDetailsDictionary);
                }
                else {
                    combinedDataDictionary[setpointSource?.setpointSrcItem?.ItemLabelText] = setpointSource.SetpointSourceDetailsDictionary;
                }
            }
        }

        /// <summary>
        /// Does the same add-or-replace pass as the details lookup, storing each source's
        /// setpointSrcParameterList. A list that is not an IList&lt;ParameterGroupListItem&gt; is
        /// stored as null by the as-cast.
        /// </summary>
        private void AddParameterListElementsToLocalDictionary()
        {
            //add parameterlist to local dictionary
            parameterListDataDictionary = new Dictionary<string, IList<ParameterGroupListItem>>();
            foreach (SetpointSourceData setpointSource in setpointSourceDataObj)
            {
                if (!parameterListDataDictionary.ContainsKey(setpointSource.setpointSrcItem.ItemLabelText))
                {
                    parameterListDataDictionary.Add(setpointSource?.setpointSrcItem?.ItemLabelText, setpointSource.setpointSrcParameterList as IList<ParameterGroupListItem>);
                }
                else
                {
                    parameterListDataDictionary[setpointSource?.setpointSrcItem?.ItemLabelText] = setpointSource.setpointSrcParameterList as IList<ParameterGroupListItem>;
                }
            }
        }

        Dictionary<string, PropertySetHandler<object>> setpointSrcSetHandler;
        /// <summary>
        /// Takes the setter delegates and has the same rule that T must be object. Until it is
        /// called, setters that check for a null handler do not write back.
        /// </summary>
        public void SetDictionarySetpointSource<T>(Dictionary<string, PropertySetHandler<T>> setpointSourceSetDict)
        {
            setpointSrcSetHandler = (object)setpointSourceSetDict as Dictionary<string, PropertySetHandler<object>>;
        }

        public ObservableCollection<TemplateBaseClass> SetpointSourceSelectionData
        {
            get
            {
                // Every read clears and refills the held collection from setpointSourceDataObj, so
                // its contents mirror the source data and anything assigned through the setter is
                // overwritten on the next read.
                setpointSourceSelectionData.Clear();
                foreach (SetpointSourceData setpointSource in setpointSourceDataObj)
                {
                    setpointSourceSelectionData.Add(setpointSource.setpointSrcItem);
                }
                return setpointSourceSelectionData;
            }
            set
            {
                ChangeAndNotify(ref setpointSourceSelectionData, value);
            }
        }

        /// <summary>
        /// With hitTimeSelectSetpointSrc, this debounces writes to SelectedSetpointSource. The
        /// first accepted write passes, and later ones pass only when more than 50 ms have gone by
        /// since the last accepted one.
        /// </summary>
        bool isFirstSelectSetpointSrc = true;
        DateTime hitTimeSelectSetpointSrc = DateTime.Now;
        public TemplateBaseClass SelectedSetpointSource
        {
            get
            {
                // The current choice comes from the handler, not the field. Each read also reruns
                // SetStackLayoutProperties, so every binding read refreshes the analog input 1
                // flag and list.
                selectedSetpointSource = setpointSrcHandler["SelectedSetpointSource"]() as TemplateBaseClass;

                SetStackLayoutProperties(((TemplateLabelText)(object)selectedSetpointSource)?.ItemLabelText);

                return selectedSetpointSource; 
            }
            set
            {
                // Example: of writes at 0 ms and 30 ms, only the first is kept, while one at 60 ms
                // passes. The flag and timestamp change only in the handler branch, so nothing is
                // filtered before setter handlers exist.
                if (isFirstSelectSetpointSrc || DateTime.Now.Subtract(hitTimeSelectSetpointSrc).TotalMilliseconds > 50)
                {
                    // Before setter handlers are injected, only label items are stored locally,
                    // with a change notification.
                    if (setpointSrcSetHandler == null)
                    {
                        if (value as TemplateLabelText != null)
                        {
                            ChangeAndNotify(ref selectedSetpointSource, value);
                        }
                    }
                    else
                    {
                        isFirstSelectSetpointSrc = false;
                        hitTimeSelectSetpointSrc = DateTime.Now;

                        selectedSetpointSource = value;

                        var selectedSetpointString = ((TemplateLabelText)(object)selectedSetpointSource)?.ItemLabelText;
                        if (selectedSetpointString != null)
                        {
                            // Sends a new SetpointSourceData that carries only the label text and
                            // the label template type.
                            var selectedSourceData = new SetpointSourceData
                            {
                                setpointSrcItem = new TemplateLabelText
                                {
                                    ItemLabelText = selectedSetpointString,
                                    TemplateTypeValue = TypeOfTemplate.LabelTemplate
                                }
                            };
                            setpointSrcSetHandler["SelectedSetpointSource"](selectedSourceData);
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Raised after every write to the checkbox or expander property.
        /// </summary>
        public event ExpanderTapped OnExpanderControlTappedEvent;
        #endregion

        /// <summary>
        /// Cleared while an item selection waits on the main thread, and set back at the end of
        /// that work.
        /// </summary>
        bool isSetPointSourceSelectionStarted = true;
        /// <summary>
        /// Wires the two commands and starts the parameter view model's group filter at All.
        /// </summary>
        public CommissioningSetpointSourceViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            parameterGroupListModel = new ParameterGroupViewModel();
            SelectParameterCommand = new Command<object>(onSelectParameter);
            parameterGroupListModel = new ParameterGroupViewModel() { SelectedGroupIndex = "All" };
            ItemSelectedCommand = new Xamarin.Forms.Command(onItemSelectedCommand);
        }
        public ICommand SelectParameterCommand { get; }

        #region Setpoint Source

        ICommand itemSelectedCommand;
        public ICommand ItemSelectedCommand
        {
            get => itemSelectedCommand;
            set
            {
                // Replaces the command and notifies only when a different instance is assigned.
                if (itemSelectedCommand != value)
                {
                    ChangeAndNotify(ref itemSelectedCommand, value);
                }
            }
        }

        public bool IsAdditionalSetpointNeeded
        {
            get
            {
                return isAdditionalSetpointNeeded;
            }
            set
            {
                ChangeAndNotify(ref isAdditionalSetpointNeeded, value);
            }
        }
         /// <summary>
         /// Reads and writes the same handler key as IsAdditionalSetpointIsExpanded, so the
         /// checkbox and the expander share one state. The getter unboxes, so the handler must
         /// return a boxed bool.
         /// </summary>
         public bool AdditionalSetpointCheckboxValue
        {
            get
            {
                additionalSetpointCheckboxValue = (bool)setpointSrcHandler["AdditionalSetpointCheckboxValue"]();
                
                    return additionalSetpointCheckboxValue;
            }
            set
            {
                if (setpointSrcSetHandler != null)
                {
                    this.setpointSrcSetHandler["AdditionalSetpointCheckboxValue"](value);
                }
                // Notifies the expander's property so its binding follows the checkbox.
                HandleCheckBoxExpanderControl(Control.CheckBox, value);
            }
        }

        /// <summary>
        /// Raises a change only for the property of the control that did not make the write, then
        /// raises OnExpanderControlTappedEvent.
        /// </summary>
        void HandleCheckBoxExpanderControl(Control currentViewControl, bool value)
        {
            switch (currentViewControl)
            {
                case Control.CheckBox:
                    NotifyPropertyChanged("IsAdditionalSetpointIsExpanded");
                    break;
                case Control.Expander:
                    NotifyPropertyChanged("AdditionalSetpointCheckboxValue");
                    break;
            }
            // Subscribers get null for both arguments, so they cannot tell which control changed.
            OnExpanderControlTappedEvent?.Invoke(null, null);
        }

        bool isAdditionalSetpointIsExpanded;
        /// <summary>
        /// This is the expander side of the shared state described at
        /// AdditionalSetpointCheckboxValue.
        /// </summary>
        public bool IsAdditionalSetpointIsExpanded
        {
            get
            {
                isAdditionalSetpointIsExpanded = (bool)setpointSrcHandler["AdditionalSetpointCheckboxValue"]();

                return isAdditionalSetpointIsExpanded;
            }
            set
            {
                if (setpointSrcSetHandler != null)
                {
                    this.setpointSrcSetHandler["AdditionalSetpointCheckboxValue"](value);
                }
                HandleCheckBoxExpanderControl(Control.Expander, value);
            }
        }

        public bool IsAnalogInput1Selected
        {
            get
            {
                return isAnalogInput1Selected;
            }
            set
            {
                ChangeAndNotify(ref isAnalogInput1Selected, value);
            }
        }

        public bool IsSourceModified
        {
            get
            {
                return isSourceModified;
            }
            set
            {
                ChangeAndNotify(ref isSourceModified, value);
            }
        }
        #endregion Setpoint Source

        Dictionary<string, PropertyHandler<object>> analogInput1ParamHandlers;
        Dictionary<string, PropertyHandler<object>> additionalSetpointParamHandlers;

        /// <summary>
        /// Both parameter-list injectors follow the same rule that T must be object as the source
        /// dictionaries.
        /// </summary>
        public void SetDictionaryForAnalogInput1Parameters<T>(Dictionary<string, PropertyHandler<T>> analogInput1ParamDictionary)
        {
            analogInput1ParamHandlers = (object)analogInput1ParamDictionary as Dictionary<string, PropertyHandler<object>>;
        }

        public void SetDictionaryForAdditionalSetpointParameters<T>(Dictionary<string, PropertyHandler<T>> additionalSetpointParamDictionary)
        {
            additionalSetpointParamHandlers = (object)additionalSetpointParamDictionary as Dictionary<string, PropertyHandler<object>>;
        }



        /// <summary>
        /// The getter returns the handler's current list. Values written through the setter only
        /// pass through ChangeAndNotify and are never read back by this getter.
        /// </summary>
        public IList<ParameterGroupListItem> AnalogInput1ParameterList
        {
            get
            {
                analogInput1ParameterList = analogInput1ParamHandlers["AnalogInput1ParameterList"]() as IList<ParameterGroupListItem>;
                return analogInput1ParameterList;
            }
            set
            {
                ChangeAndNotify(ref analogInput1ParameterList, value);
            }
        }

        public IList<ParameterGroupListItem> AdditionalSetpointParameterList
        {
            get
            {
                additionalSetpointParameterList = additionalSetpointParamHandlers["AdditionalSetpointParameterList"]() as IList<ParameterGroupListItem>;
                return additionalSetpointParameterList;
            }
            set
            {
                ChangeAndNotify(ref additionalSetpointParameterList, value);
            }
        }

        /// <summary>
        /// Like the lists, the selection getters read from the handler; LoadItemPage uses them as a
        /// fallback when no parameter is passed.
        /// </summary>
        public ParameterGroupListItem SelectedAnalogInput1Parameter
        {
            get
            {
                selectedAI1ParameterGroup = analogInput1ParamHandlers["SelectedAI1Parameter"]() as ParameterGroupListItem;
                return selectedAI1ParameterGroup;
            }
            set
            {
                ChangeAndNotify(ref selectedAI1ParameterGroup, value);
            }
        }

        public ParameterGroupListItem SelectedAdditionalSetpointParameter
        {
            get
            {
                selectedAdditionalSetpointParameterGroup = additionalSetpointParamHandlers["SelectedAdditionalSetpointParameter"]() as ParameterGroupListItem;
                return selectedAdditionalSetpointParameterGroup;
            }
            set
            {
                ChangeAndNotify(ref selectedAdditionalSetpointParameterGroup, value);
            }
        }

        /// <summary>
        /// sender must be a TemplateLabelText, because it serves both as the new selection and as
        /// the source of the label text.
        /// </summary>
        void onItemSelectedCommand(object sender)
        {
            // A second selection arriving while the first is still pending on the main thread
            // is ignored rather than queued.
            if (isSetPointSourceSelectionStarted)
            {
                isSetPointSourceSelectionStarted = false;
                // The work is posted to the main thread so property changes reach bindings
                // on the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // This goes through the debounced setter, so a repeat within 50 ms does not
                    // reach the setter handler, while the layout below is still refreshed.
                    SelectedSetpointSource = (sender as TemplateBaseClass);
                    var selectedItemLabel = (sender as TemplateLabelText).ItemLabelText;
                    SetStackLayoutProperties(selectedItemLabel);
                    isSetPointSourceSelectionStarted = true;
                });

            }

        }

        void SetStackLayoutProperties(string SelectedItemLabel)
        {
            // Assigning through ChangeAndNotify raises a change for AnalogInput1ParameterList. Its
            // getter reads from the handler, so bindings re-read the handler's list, not this
            // null.
            AnalogInput1ParameterList = null;
            // Keypad hides the analog input 1 section. Any label other than keypad or analog input
            // 1 leaves IsAnalogInput1Selected as it was.
            if (SelectedItemLabel == LocalisedString.TXT_KEYPAD)
            {
                IsAnalogInput1Selected = false;
            }
            else if (SelectedItemLabel == LocalisedString.TXT_ANALOG_INPUT_1)
            {
                IsAnalogInput1Selected = true;
                // These indexers need the analog input 1 entry and all three detail keys; a
                // missing one throws KeyNotFoundException.
                MaximumFrequencyOfInverterImage = combinedDataDictionary[SelectedItemLabel]["MaximumFrequencyOfInverterImage"];
                MaximumFrequencyOfInverterText = combinedDataDictionary[SelectedItemLabel]["MaximumFrequencyOfInverterText"];
                MaximumFrequencyOfInverterValue = combinedDataDictionary[SelectedItemLabel]["MaximumFrequencyOfInverterValue"];
                // Example: text "Maximum" and value "50" give "Maximum <b>50</b> Hz.".
                MaximumFrequencyText = MaximumFrequencyOfInverterText + " <b>" + MaximumFrequencyOfInverterValue + "</b> Hz.";
                AnalogInput1ParameterList = parameterListDataDictionary[SelectedItemLabel];
            }
        }

        /// <summary>
        /// Recomputes from combinedDataDictionary for the current selection when both its label and
        /// the key exist; otherwise it returns the last stored value. The Text and Value getters
        /// below work the same way.
        /// </summary>
        public string MaximumFrequencyOfInverterImage
        {
            get
            {
                // selectedSetpointSource must be a TemplateLabelText here, since the result of the
                // as-cast is dereferenced.
                if (selectedSetpointSource != null && combinedDataDictionary.ContainsKey((selectedSetpointSource as TemplateLabelText).ItemLabelText))
                {
                    if(combinedDataDictionary[(selectedSetpointSource as TemplateLabelText).ItemLabelText]
                        .ContainsKey("MaximumFrequencyOfInverterImage"))
                    {
                        maximumFrequencyOfInverterImage = combinedDataDictionary[(selectedSetpointSource as TemplateLabelText).ItemLabelText]["MaximumFrequencyOfInverterImage"];
                    }
                    
                }
                return maximumFrequencyOfInverterImage;
            }
            set
            {
                ChangeAndNotify(ref maximumFrequencyOfInverterImage, value);
            }
        }

        public string MaximumFrequencyOfInverterText
        {
            get
            {
                if (selectedSetpointSource != null && combinedDataDictionary.ContainsKey((selectedSetpointSource as TemplateLabelText).ItemLabelText))
                {
                    if (combinedDataDictionary[(selectedSetpointSource as TemplateLabelText).ItemLabelText]
                        .ContainsKey("MaximumFrequencyOfInverterText"))
                    {
                        maximumFrequencyOfInverterText = combinedDataDictionary[(selectedSetpointSource as TemplateLabelText).ItemLabelText]["MaximumFrequencyOfInverterText"];
                    }
                }
                return maximumFrequencyOfInverterText;
            }
            set
            {
                ChangeAndNotify(ref maximumFrequencyOfInverterText, value);
            }
        }

        public string MaximumFrequencyOfInverterValue
        {
            get
            {
                if (selectedSetpointSource != null && combinedDataDictionary.ContainsKey((selectedSetpointSource as TemplateLabelText).ItemLabelText))
                {
                    if (combinedDataDictionary[(selectedSetpointSource as TemplateLabelText).ItemLabelText]
                        .ContainsKey("MaximumFrequencyOfInverterValue"))
                    {
                        maximumFrequencyOfInverterValue = combinedDataDictionary[(selectedSetpointSource as TemplateLabelText).ItemLabelText]["MaximumFrequencyOfInverterValue"];
                    }
                }
                return maximumFrequencyOfInverterValue;
            }
            set
            {
                ChangeAndNotify(ref maximumFrequencyOfInverterValue, value);
            }
        }

        public string MaximumFrequencyText
        {
            get
            {
                return maximumFrequencyText;
            }
            set
            {
                ChangeAndNotify(ref maximumFrequencyText, value);
            }
        }

        //parameter page navigation
        async void onSelectParameter(object parameter)
        {
            
            // Handles only ParameterGroupListItem values; the item's Address decides which list is
            // refreshed after its page opens.
            var selectedState = parameter as ParameterGroupListItem;
            if (selectedState != null)
            {
                string selectedParamAddress = selectedState.Address;
                await LoadItemPage(selectedState, selectedParamAddress);
            }
        }

        /// <summary>
        /// Routes by address. 2636:1, and 2636:2 or 2636:3, are treated as analog input 1
        /// parameters with separate refresh handlers. Any other address, including the empty
        /// default, is treated as an additional setpoint parameter. A null parameter falls back to
        /// the matching current selection.
        /// </summary>
        async Task LoadItemPage(ParameterGroupListItem selectedParameter = null, string selectedParamAddress ="")
        {
            if (selectedParamAddress == "2636:1")
            {
                if (selectedParameter == null)
                {
                    selectedParameter = SelectedAnalogInput1Parameter;
                }
                if (selectedParameter != null)
                {
                    // Subscribes before opening the page so that a notify sent while the page is
                    // open is caught. The handler unsubscribes after the first message.
                    MessagingCenter.Subscribe<i500CommissioningSequencer, string>(this, "Commissioning Parameters notify", OnUpdateInputRangeParameter);
                    await parameterGroupListModel.ShowSelectedItemPage(navigation, selectedParameter);
                    // Runs only after the task from ShowSelectedItemPage completes. Clearing goes
                    // through ChangeAndNotify, so the selection property raises a change.
                    SelectedAnalogInput1Parameter = null;
                }
            }
            else if (selectedParamAddress == "2636:2" || selectedParamAddress == "2636:3")
            {
                if (selectedParameter == null)
                {
                    selectedParameter = SelectedAnalogInput1Parameter;
                }
                if (selectedParameter != null)
                {
                    MessagingCenter.Subscribe<i500CommissioningSequencer, string>(this, "Commissioning Parameters notify", OnUpdateSingleAnalogInput1Parameter);
                    await parameterGroupListModel.ShowSelectedItemPage(navigation, selectedParameter);
                    SelectedAnalogInput1Parameter = null;
                }
            }
            else
            {
                if (selectedParameter == null)
                {
                    selectedParameter = SelectedAdditionalSetpointParameter;
                }
                if (selectedParameter != null)
                {
                    MessagingCenter.Subscribe<i500CommissioningSequencer, string>(this, "Commissioning Parameters notify", OnUpdateSingleAdditionalSetpointParameter);
                    await parameterGroupListModel.ShowSelectedItemPage(navigation, selectedParameter);
                    SelectedAdditionalSetpointParameter = null;
                }
            }
        }

        /// <summary>
        /// Both analog input 1 handlers refresh the same list, and each removes the subscription
        /// under this message name, so it fires once for each page opened.
        /// </summary>
        void OnUpdateSingleAnalogInput1Parameter(i500CommissioningSequencer s, string val)
        {
            NotifyPropertyChanged("AnalogInput1ParameterList");
            MessagingCenter.Unsubscribe<i500CommissioningSequencer, string>(this, "Commissioning Parameters notify");
        }

        void OnUpdateInputRangeParameter(i500CommissioningSequencer s, string val)
        {
            NotifyPropertyChanged("AnalogInput1ParameterList");
            MessagingCenter.Unsubscribe<i500CommissioningSequencer, string>(this, "Commissioning Parameters notify");
        }

        /// <summary>
        /// Refreshes the additional setpoint list in the same one-shot way.
        /// </summary>
        void OnUpdateSingleAdditionalSetpointParameter(i500CommissioningSequencer s, string val)
        {
            NotifyPropertyChanged("AdditionalSetpointParameterList");
            MessagingCenter.Unsubscribe<i500CommissioningSequencer, string>(this, "Commissioning Parameters notify");
        }


        #region Nested Type

        /// <summary>
        /// Tells HandleCheckBoxExpanderControl which bound control made the write, so it notifies
        /// the other one.
        /// </summary>
        public enum Control
        {
            CheckBox,
            Expander
        }

        /// <summary>
        /// Gives the signature of OnExpanderControlTappedEvent, which is always raised here with
        /// null sender and null args.
        /// </summary>
        public delegate void ExpanderTapped(object o, EventArgs eventArgs);

        #endregion

    }
}
