/*
 * Backs a modal list from which the user picks how parameters are displayed. The constructor
 * builds and fills a SettingParameterDisplayModel, then mirrors its collection and title into
 * bindable properties. Each selection moves the IsSelected marker inside the model's collection
 * and records the row in the model's LastItemSelected. Accept writes that row, cast to
 * ParameterDisplay, into AppPreferencesData, broadcasts UPDATE_SETTINGS_PAGE and
 * UPDATE_PARAMETER_DISPLAY_TYPE so subscribers refresh, and closes the modal, while Back closes it
 * without saving.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class SettingParameterDisplayViewModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Navigation of the presenting page; both Accept and Back pop the modal through it.
        /// </summary>
        private Xamarin.Forms.INavigation navigation;

        private SettingParameterDisplay selectedParameterValue;

        /// <summary>
        /// Set true by the constructor and cleared by the first Accept, so repeated Accept taps on
        /// one instance save, broadcast and pop only once.
        /// </summary>
        private bool isFirst;

        /// <summary>
        /// Index of the selected item.
        /// </summary>
        private int itemSelected = -1;

        /// <summary>
        /// SettingParameterDisplayModel.
        /// </summary>
        private SettingParameterDisplayModel settingParameterDisplayModel;

        /// <summary>
        /// SettingParameterDisplayModel.
        /// </summary>
        public SettingParameterDisplayModel SettingParameterDisplayModel
        {
            get
            {
                return this.settingParameterDisplayModel;
            }

            set
            {
                this.settingParameterDisplayModel = value;
                // Copies the collection reference and title at assignment time, so later changes
                // to the model's own properties show only after the property is assigned again.
                this.SettingParameterDisplay = this.settingParameterDisplayModel.SettingParameterDisplay;
                this.Title = this.settingParameterDisplayModel.Title;
            }
        }

        /// <summary>
        /// Title.
        /// </summary>
        private string title;

        /// <summary>
        /// Gets or sets Title.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.ChangeAndNotify(ref this.title, value);
            }
        }

        /// <summary>
        /// SettingParameterDisplay.
        /// </summary>
        private ObservableCollection<SettingParameterDisplay> settingParameterDisplay;

        /// <summary>
        /// Gets or sets SettingParameterDisplay.
        /// </summary>
        public ObservableCollection<SettingParameterDisplay> SettingParameterDisplay
        {
            get
            {
                return this.settingParameterDisplay;
            }

            set
            {
                this.ChangeAndNotify(ref this.settingParameterDisplay, value);
            }
        }

        /// <summary>
        /// CommandAcceptButtonClicked.
        /// </summary>
        private ICommand commandAcceptButtonClicked;

        /// <summary>
        /// Gets or sets CommandAcceptButtonClicked.
        /// </summary>
        public ICommand CommandAcceptButtonClicked
        {
            get
            {
                return this.commandAcceptButtonClicked;
            }

            set
            {
                this.ChangeAndNotify(ref this.commandAcceptButtonClicked, value);
            }
        }

        public ICommand BackCommand { get; }

        /// <summary>
        /// Gets or sets SelectedParameterValue.
        /// </summary>
        public SettingParameterDisplay SelectedParameterValue
        {
            get
            {
                return this.selectedParameterValue;
            }

            set
            {
                this.ChangeAndNotify(ref this.selectedParameterValue, value);
                ItemSelected();
            }
        }     

        public SettingParameterDisplayViewModel(Xamarin.Forms.INavigation navigation)
        {
            this.navigation = navigation;
            this.SettingParameterDisplayModel = new SettingParameterDisplayModel();
            this.CommandAcceptButtonClicked = new Command(OnCommandAcceptButtonClicked);
            this.BackCommand = new Command(OnBack);
           
            // The first assignment copied the model's values before SetData filled them;
            // reassigning the same instance runs the setter again so the bound collection and
            // Title hold the loaded data.
            SettingParameterDisplayModel.SetData();
            this.SettingParameterDisplayModel = settingParameterDisplayModel;
            this.isFirst = true;
        }

        private void ItemSelected()
        {
            try
            {
                if (SelectedParameterValue != null)
                {
                    // IndexOf gives -1 for an item not in the model's collection; that -1 then
                    // fails the indexer below, and the catch logs the exception.
                    itemSelected = SettingParameterDisplayModel.SettingParameterDisplay.IndexOf(SelectedParameterValue);

                    // Re-selecting the row already marked leaves every flag untouched.
                    if (this.SettingParameterDisplayModel.LastItemSelected != itemSelected)
                    {

                        // Worked cases: with LastItemSelected 2, tapping row 0 clears row 2, marks
                        // row 0 and stores 0; with no earlier pick (-1), tapping row 1 takes 1 as
                        // the previous row, so row 1 is cleared then marked and no index of -1 is
                        // used.
                        this.SettingParameterDisplayModel.LastItemSelected =
                            this.SettingParameterDisplayModel.LastItemSelected == -1
                                ? itemSelected
                                : this.SettingParameterDisplayModel.LastItemSelected;
                        this.SettingParameterDisplayModel.SettingParameterDisplay[this.SettingParameterDisplayModel.LastItemSelected].IsSelected = false;
                        this.SettingParameterDisplayModel.SettingParameterDisplay[itemSelected].IsSelected = true;
                        this.SettingParameterDisplayModel.LastItemSelected = itemSelected;
                    }
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "ItemSelected");
            }
        }

        /// <summary>
        /// This method is called -OnCommandAcceptButtonClicked 
        /// </summary>
        private void OnCommandAcceptButtonClicked(object sender)
        {
            if (!this.isFirst)
            {
                return;
            }

            this.isFirst = false;
            // Saving comes before the messages so handlers reading AppPreferencesData already see
            // the new display type.
            UpdateSelectedValue();
            MessagingCenter.Send(this, "UPDATE_SETTINGS_PAGE");
            MessagingCenter.Send(this, "UPDATE_PARAMETER_DISPLAY_TYPE");
            navigation.PopModalAsync(); 
        }

        private void OnBack()
        {
            navigation.PopModalAsync();
        }

        public void UpdateSelectedValue()
        {
            try
            {
                // itemSelected stays -1 until the user picks a row in this instance, so accepting
                // without a pick keeps the stored preference.
                if (-1 < itemSelected)
                {
                    // The row index is used as the enum value, so row 0 becomes ParameterDisplay
                    // value 0, row 1 value 1, and the list order must follow the enum.
                    AppPreferencesData.ParameterDisplay = (ParameterDisplay)SettingParameterDisplayModel.LastItemSelected;
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "UpdateSelectedValue");
            }
        }
    }

}
