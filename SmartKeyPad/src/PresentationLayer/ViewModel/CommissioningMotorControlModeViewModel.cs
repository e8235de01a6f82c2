/*
 * Backs a commissioning screen where the motor control mode is chosen between a linear and an SLVC
 * option, a heavy-load-during-startup checkbox is toggled, and a low, medium or high dynamics
 * demand is picked. Most getters ignore their backing field and instead call a getter delegate
 * from motorcontrolHandlers. The selection getters also set DemandsOfDynamicsOpacity and
 * IsLastLinearSelected as side effects. Setters forward the new value as a string or bool to the
 * matching delegate in motorcontrolSetHandlers and then notify the view. Both dictionaries must be
 * supplied through SetDictionaryForMotorControlMode before any delegate-reading getter runs,
 * because those getters index motorcontrolHandlers without a null check.
 */
using SmartKeyPad.UI;
using SmartKeyPad.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    class CommissioningMotorControlModeViewModel : Model.SmartKeyPadBaseModel
    {
        #region selectedLabelOptions

        /// <summary>
        /// None is what CurrentSelection reports when the selection delegate answers neither
        /// LINEARselected nor SLVCselected; assigning None sends nothing to the set delegate.
        /// </summary>
        public enum ControlModeOptions
        {
            Linear,
            SLVC,
            None
        }

        #endregion

        #region Fields

        private String linearRadioButtonName;
        private String slvcRadioButtonName;
        private bool imageHeavyLoadCheckboxValue;
        private String pumpsFansConveyorsText;
        private String vfControlLinearText;
        private String demandsOnTheDynamicsText;
        private String heavyDutyStartupText;
        private String heavyLoadDuringStartupText;
        private String highSpeedAccuracyText;
        private String slvcSensorlessVectorControlText;
        private double opacityValue = 1;
        private Boolean isHighSpeedAccuracy = true;
        private Boolean onlineLabelVisibility;
        private Boolean isSeperatorVisible;
        private Boolean isLastLinearSelected;
        private ICommand _checkboxIconClicked;
        /// <summary>
        /// Keyed by property name; the keys used are ValueDemandsOnDynamics,
        /// OnMotorControlModeSelection and ImageHeavyLoadCheckboxValue, the same three in both
        /// dictionaries.
        /// </summary>
        private Dictionary<string, PropertySetHandler<Object>> motorcontrolSetHandlers;
        private Dictionary<string, PropertyHandler<Object>> motorcontrolHandlers;
        private TemplateBaseClass valueDemandsOnDynamics;
        private ControlModeOptions currentSelection;
        /// <summary>
        /// Fixed list of the three dynamics demand choices in Low, Medium, High order;
        /// ValueDemandsOnDynamics compares and forwards their ItemLabelText.
        /// </summary>
        private ObservableCollection<TemplateBaseClass> motorControlModeSelectionData = new ObservableCollection<TemplateBaseClass>() {
        new TemplateLabelText(){ItemLabelText = LocalisedString.TXT_LOW,TemplateTypeValue = TypeOfTemplate.LabelTemplate},
        new TemplateLabelText(){ItemLabelText = LocalisedString.TXT_MEDIUM,TemplateTypeValue = TypeOfTemplate.LabelTemplate},
        new TemplateLabelText(){ItemLabelText = LocalisedString.TXT_HIGH,TemplateTypeValue = TypeOfTemplate.LabelTemplate}};
        private ICommand selectCommand;
        private ICommand itemSelectedCommand;
        private double demandsOfDynamicsOpacity;
        /// <summary>
        /// hitTime and isFirst throttle the ValueDemandsOnDynamics setter: the first write always
        /// passes, and later ones need more than 50 ms since the last accepted write.
        /// </summary>
        private DateTime hitTime = DateTime.Now;
        private Boolean isFirst = true;
        #endregion

        #region public Methods

        /// <summary>
        /// The as cast succeeds only when T is Object, because generic Dictionary types are not
        /// covariant; for any other T the field becomes null.
        /// </summary>
        public void SetDictionaryForMotorControlMode<T>(Dictionary<string, PropertyHandler<T>> motorcontrolDictionary)
        {
            motorcontrolHandlers = motorcontrolDictionary as Dictionary<String, PropertyHandler<Object>>;
        }

        /// <summary>
        /// Same cast rule as the getter overload; while this field is null, the setters keep values
        /// locally and forward nothing.
        /// </summary>
        public void SetDictionaryForMotorControlMode<T>(Dictionary<string, PropertySetHandler<T>> motorcontrolSetDictionary)
        {
            motorcontrolSetHandlers = motorcontrolSetDictionary as Dictionary<String, PropertySetHandler<Object>>;
        }

        #endregion

        #region constructor

        /// <summary>
        /// The three commands are created once here for the view to bind; the separator starts
        /// hidden and is shown only after the heavy-load checkbox is ticked.
        /// </summary>
        public CommissioningMotorControlModeViewModel()
        {
            CheckboxIconClicked = new Command(onCheckboxIconClicked);
            SelectCommand = new Command(OnSelectCommand);
            ItemSelectedCommand = new Command(onItemSelectedCommand);
            IsSeperatorVisible = false;
        }

        #endregion

        #region properties
        /// <summary>
        /// Property to handle motor control selection
        /// </summary>
        public ObservableCollection<TemplateBaseClass> MotorControlModeSelectionData
        {
            get => motorControlModeSelectionData;
            set => ChangeAndNotify(ref motorControlModeSelectionData, value);
        }
        public TemplateBaseClass ValueDemandsOnDynamics
        {
            get
            {
                // Re-reads the value from the getter delegate on every access, overwriting
                // whatever the setter last stored.
                valueDemandsOnDynamics = motorcontrolHandlers["ValueDemandsOnDynamics"]() as TemplateBaseClass;
                return valueDemandsOnDynamics;
            }
            set
            {
                // With hitTime 100 ms ago the write goes through; with it 30 ms ago the write is
                // dropped silently. hitTime and isFirst change only in the branch with set
                // delegates, so without them every write passes.
                if (isFirst || DateTime.Now.Subtract(hitTime).TotalMilliseconds > 50)
                {
                    if (motorcontrolSetHandlers != null)
                    {
                        isFirst = false;
                        hitTime = DateTime.Now;
                        var valueStringURP = String.Empty;


                        // In this branch value must be a TemplateLabelText; the set delegate
                        // receives its label text, not the object.
                        var tt = value as TemplateLabelText;
                        valueStringURP = tt.ItemLabelText;

                        motorcontrolSetHandlers["ValueDemandsOnDynamics"](valueStringURP);

                        // The field update and the change notification are posted to the UI
                        // thread, so they happen after the set delegate has already run.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ChangeAndNotify(ref valueDemandsOnDynamics, value);
                        });

                    }
                    else
                    {
                        // Without set delegates only label items are stored; a value of any other
                        // type is ignored.
                        if (value is TemplateLabelText)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ChangeAndNotify(ref valueDemandsOnDynamics, value);
                            });
                        }
                    }
                }
            }
        }

        public double DemandsOfDynamicsOpacity
        {
            get => demandsOfDynamicsOpacity;
            set => ChangeAndNotify(ref demandsOfDynamicsOpacity, value);
        }

        /// <summary>
        /// Bound through ItemSelectedCommand. Tapping the item already shown as selected does
        /// nothing, so the set delegate and its throttle are reached only on a real change. Both
        /// the sender and the current ValueDemandsOnDynamics must be TemplateLabelText, since both
        /// are read without a null check.
        /// </summary>
        private void onItemSelectedCommand(Object sender)
        {
            var ss = sender as TemplateLabelText;
            if (ss.ItemLabelText != ((TemplateLabelText)ValueDemandsOnDynamics).ItemLabelText)
            {
                ValueDemandsOnDynamics = sender as TemplateBaseClass;
            }
        }

        public string PumpsFansConveyorsText
        {
            get { return pumpsFansConveyorsText; }
            set => ChangeAndNotify(ref pumpsFansConveyorsText, value);
        }

        public string VfControlLinearText
        {
            get { return vfControlLinearText; }
            set => ChangeAndNotify(ref vfControlLinearText, value);
        }

        public string DemandsOnTheDynamicsText
        {
            get { return demandsOnTheDynamicsText; }
            set => ChangeAndNotify(ref demandsOnTheDynamicsText, value);
        }

        public string HeavyDutyStartupText
        {
            get { return heavyDutyStartupText; }
            set => ChangeAndNotify(ref heavyDutyStartupText, value);
        }

        public string HeavyLoadDuringStartupText
        {
            get { return heavyLoadDuringStartupText; }
            set => ChangeAndNotify(ref heavyLoadDuringStartupText, value);
        }

        public double OpacityValue
        {
            get { return opacityValue; }
            set => ChangeAndNotify(ref opacityValue, value);
        }
        public bool IsHighSpeedAccuracy
        {
            get { return isHighSpeedAccuracy; }
            set => ChangeAndNotify(ref isHighSpeedAccuracy, value);
        }

        public Boolean OnlineLabelVisibility
        {
            get { return onlineLabelVisibility; }
            set => ChangeAndNotify(ref onlineLabelVisibility, value);
        }

        public string HighSpeedAccuracyText
        {
            get { return highSpeedAccuracyText; }
            set => ChangeAndNotify(ref highSpeedAccuracyText, value);
        }

        public string SlvcSensorlessVectorControlText
        {
            get { return slvcSensorlessVectorControlText; }
            set => ChangeAndNotify(ref slvcSensorlessVectorControlText, value);
        }

        /// <summary>
        /// Property to handle motor control selection
        /// </summary>
        public ControlModeOptions CurrentSelection
        {
            get
            {
                // LINEARselected makes the dynamics row fully opaque and sets
                // IsLastLinearSelected. SLVC or any other answer dims the row to 0.5 and clears
                // it. The delegate may be called twice per read.
                if (motorcontrolHandlers["OnMotorControlModeSelection"]() == "LINEARselected")
                {
                    DemandsOfDynamicsOpacity = 1;
                    IsLastLinearSelected = true;
                    currentSelection = ControlModeOptions.Linear;
                }
                else if (motorcontrolHandlers["OnMotorControlModeSelection"]() == "SLVCselected")
                {
                    DemandsOfDynamicsOpacity = 0.5;
                    IsLastLinearSelected = false;
                    currentSelection = ControlModeOptions.SLVC;
                }
                else
                {
                    DemandsOfDynamicsOpacity = 0.5;
                    IsLastLinearSelected = false;
                    currentSelection = ControlModeOptions.None;
                }
                return currentSelection;
            }
            set
            {

                // The mode is sent as the localised text of its option: Linear sends the
                // pumps/fans/conveyors text and SLVC the high-speed-accuracy text. The local field
                // is updated in every case, None included.
                if (value == ControlModeOptions.Linear)
                {
                    if (motorcontrolSetHandlers != null)
                    {
                        motorcontrolSetHandlers["OnMotorControlModeSelection"](LocalisedString.TXT_PUMPS_FANS_CONVEYORS);
                    }
                }
                else if (value == ControlModeOptions.SLVC)
                {
                    if (motorcontrolSetHandlers != null)
                    {
                        motorcontrolSetHandlers["OnMotorControlModeSelection"](LocalisedString.TXT_HIGH_SPEED_ACCURACY);
                    }
                }
                ChangeAndNotify(ref currentSelection, value);
            }
        }
        public string LinearRadioButtonName
        {
            get
            {
                // Returns the linear radio image name and, from the same delegate answer, sets the
                // dynamics opacity; IsLastLinearSelected is set only when linear is selected.
                if (motorcontrolHandlers["OnMotorControlModeSelection"]() == "LINEARselected")
                {
                    IsLastLinearSelected = true;
                    linearRadioButtonName = "ic_selection_on.png";
                    DemandsOfDynamicsOpacity = 1;
                }
                else
                {
                    DemandsOfDynamicsOpacity = 0.5;
                    linearRadioButtonName = "ic_selection_off.png";
                }
                return linearRadioButtonName;
            }
            set
            {
                String selectionValue = String.Empty;
                // Maps the image name back to a mode text: on means linear and off means SLVC. Any
                // other string leaves selectionValue empty, and that empty string is still sent to
                // the set delegate.
                switch (value)
                {
                    case "ic_selection_off.png":
                        selectionValue = LocalisedString.TXT_HIGH_SPEED_ACCURACY;
                        break;
                    case "ic_selection_on.png":
                        selectionValue = LocalisedString.TXT_PUMPS_FANS_CONVEYORS;
                        break;
                    default:
                        break;
                }
                if (motorcontrolSetHandlers != null)
                {
                    motorcontrolSetHandlers["OnMotorControlModeSelection"](selectionValue);
                }

                ChangeAndNotify(ref linearRadioButtonName, value);
            }
        }
        public string SlvcRadioButtonName
        {
            get
            {
                // Mirror of LinearRadioButtonName: here on means SLVC, which dims the dynamics row
                // to 0.5.
                if (motorcontrolHandlers["OnMotorControlModeSelection"]() == "SLVCselected")
                {
                    IsLastLinearSelected = false;
                    slvcRadioButtonName = "ic_selection_on.png";
                    DemandsOfDynamicsOpacity = 0.5;
                }
                else
                {
                    DemandsOfDynamicsOpacity = 1;
                    slvcRadioButtonName = "ic_selection_off.png";
                }
                return slvcRadioButtonName;
            }
            set
            {
                String selectionValue = value;
                String currentSelection = String.Empty;
                // Inverse of the LinearRadioButtonName mapping: here off selects linear and on
                // selects SLVC. The local currentSelection holds only text and does not touch the
                // CurrentSelection field.
                switch (selectionValue)
                {
                    case "ic_selection_off.png":
                        currentSelection = LocalisedString.TXT_PUMPS_FANS_CONVEYORS;
                        break;
                    case "ic_selection_on.png":
                        currentSelection = LocalisedString.TXT_HIGH_SPEED_ACCURACY;
                        break;
                    default:
                        break;
                }
                if (motorcontrolSetHandlers != null)
                {
                    motorcontrolSetHandlers["OnMotorControlModeSelection"](currentSelection);
                }

                ChangeAndNotify(ref slvcRadioButtonName, value);
            }
        }
        public bool ImageHeavyLoadCheckboxValue
        {
            get
            {
                // The delegate's result is unboxed to bool, so it must return a boxed bool.
                imageHeavyLoadCheckboxValue = ((bool)(motorcontrolHandlers["ImageHeavyLoadCheckboxValue"]()));
                return imageHeavyLoadCheckboxValue;
            }
            set
            {
                // Without set delegates the value is kept locally. With them it is forwarded only
                // while linear mode is selected; in SLVC or no mode the write is dropped without
                // notification.
                if (motorcontrolSetHandlers == null)
                {
                    ChangeAndNotify(ref imageHeavyLoadCheckboxValue, value);
                }
                else if (motorcontrolHandlers["OnMotorControlModeSelection"]() == "LINEARselected")
                {
                    motorcontrolSetHandlers["ImageHeavyLoadCheckboxValue"](value);
                    ChangeAndNotify(ref imageHeavyLoadCheckboxValue, value);
                }
            }
        }

        public Boolean IsSeperatorVisible
        {
            get => isSeperatorVisible;
            set
            {
                ChangeAndNotify(ref isSeperatorVisible, value);
            }
        }
        public Boolean IsLastLinearSelected
        {
            get => isLastLinearSelected;
            set => ChangeAndNotify(ref isLastLinearSelected, value);
        }
        public ICommand SelectCommand
        {
            get { return selectCommand; }
            set
            {
                // Notification is skipped when the same command instance is assigned again.
                if (selectCommand != value)
                {
                    ChangeAndNotify(ref selectCommand, value);
                }
            }
        }
        public ICommand ItemSelectedCommand
        {
            get { return itemSelectedCommand; }
            set
            {
                if (itemSelectedCommand != value)
                {
                    ChangeAndNotify(ref itemSelectedCommand, value);
                }
            }
        }

        public ICommand CheckboxIconClicked
        {
            get { return _checkboxIconClicked; }
            set
            {
                if (_checkboxIconClicked != value)
                {
                    ChangeAndNotify(ref _checkboxIconClicked, value);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Bound through SelectCommand with a string parameter; null, non-strings and strings other
        /// than LINEARselected or SLVCselected are ignored.
        /// </summary>
        private void OnSelectCommand(Object sender)
        {
            var value = sender as String;
            if (value == null)
            {
                return;
            }
            switch (value)
            {
                case "LINEARselected":
                    IsLastLinearSelected = true;
                    SetRadioSelections(IsLastLinearSelected);
                    break;
                case "SLVCselected":
                    IsLastLinearSelected = false;
                    SetRadioSelections(IsLastLinearSelected);
                    break;
            }
        }

        /// <summary>
        /// Sets both radio images, and each image setter forwards a mode text, so the set delegate
        /// is called twice with the same text. For example, for linear, "linear on" sends the
        /// pumps/fans/conveyors text and "SLVC off" sends it again.
        /// </summary>
        private void SetRadioSelections(Boolean isLastLinearSelected)
        {
            if (isLastLinearSelected)
            {
                LinearRadioButtonName = "ic_selection_on.png";
                SlvcRadioButtonName = "ic_selection_off.png";
            }
            else
            {
                LinearRadioButtonName = "ic_selection_off.png";
                SlvcRadioButtonName = "ic_selection_on.png";
            }
        }
        /// <summary>
        /// Toggles through the getter, so the new value is the negation of what the getter delegate
        /// reports now. The check afterwards re-reads the delegate, so a write dropped in SLVC mode
        /// leaves the separator unchanged. This method only ever turns the separator on.
        /// </summary>
        private void onCheckboxIconClicked(Object sender)
        {
            if (!ImageHeavyLoadCheckboxValue) { ImageHeavyLoadCheckboxValue = true; }
            else { ImageHeavyLoadCheckboxValue = false; }
            if (ImageHeavyLoadCheckboxValue)
            {
                IsSeperatorVisible = true;
            }
        }
        #endregion

    }
}
