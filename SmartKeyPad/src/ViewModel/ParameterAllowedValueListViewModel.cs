namespace SmartKeyPad.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using SmartKeyPad.Model;
    using SmartKeyPad.Service;
    using SmartKeyPad.Util;
    using SmartKeyPad.Utility;
    using Xamarin.Forms;

    /// <summary>
    /// Lets the user pick one value from a parameter's list of allowed values and write it to the
    /// drive.
    /// </summary>
    public class ParameterAllowedValueListViewModel : SmartKeyPadBaseModel
    {
        private readonly INavigation navigation;

        #region Private Setters

        /// <summary>
        /// To bind and intialize all the required data to the view.
        /// </summary>
        private ParameterAllowedValueListModel ParameterAllowedValueListModel
        {
            get => parameterAllowedValueListModel;
            set
            {
                parameterAllowedValueListModel = value;
                this.LabelListHeaderText = parameterAllowedValueListModel.LabelListHeaderText;
                this.LabelListSubHeaderText = parameterAllowedValueListModel.LabelListSubHeaderText;
                this.ParameterAllowedValueList = parameterAllowedValueListModel.ParameterAllowedValueList;
                this.Title = parameterAllowedValueListModel.Title;
            }
        }
        #endregion
        #region Properties
        ParameterAllowedValueListModel parameterAllowedValueListModel;

        private ParameterAllowedValueList selectedParameterValue;
        /// <summary>
        /// Stops a second tap on accept from writing again while a write is still running; it is
        /// set back to true only after a failed write.
        /// </summary>
        bool isFirst;

        private int listViewHeight;

        private string title;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get => title;
            set => ChangeAndNotify(ref title, value);
        }

        public int ListViewHeight
        {
            get => listViewHeight;
            set => ChangeAndNotify(ref listViewHeight, value);
        }

        private ObservableCollection<ParameterAllowedValueList> parameterAllowedValueList;
        /// <summary>
        /// Gets or sets the allowed values of the parameter.
        /// </summary>
        /// <value>The allowed values of the parameter.</value>
        public ObservableCollection<ParameterAllowedValueList> ParameterAllowedValueList
        {
            get => parameterAllowedValueList;
            set => this.ChangeAndNotify(ref parameterAllowedValueList, value);
        }

        private string labelListHeaderText;
        /// <summary>
        /// Gets or sets the LabelListHeaderText.
        /// </summary>
        /// <value>The values of LabelListHeaderText.</value>
        public string LabelListHeaderText
        {
            get => labelListHeaderText;
            set => this.ChangeAndNotify(ref labelListHeaderText, value);
        }

        private string labelListSubHeaderText;
        /// <summary>
        /// Gets or sets the LabelListSubHeaderText.
        /// </summary>
        /// <value>The values of LabelListSubHeaderText.</value>
        public string LabelListSubHeaderText
        {
            get => labelListSubHeaderText;
            set => this.ChangeAndNotify(ref labelListSubHeaderText, value);
        }

        /// <summary>
        /// Gets or sets the command button accept command.
        /// </summary>
        private ICommand commandButtonAcceptClicked;
        public ICommand CommandButtonAcceptClicked
        {
            get { return commandButtonAcceptClicked; }
            set { ChangeAndNotify(ref commandButtonAcceptClicked, value); }
        }
        #endregion

        /// <summary>
        /// Gets the back command.
        /// </summary>
        private readonly ICommand backCommand;
        public ICommand BackCommand => backCommand;

        #region Constructor

        /// <summary>
        /// initialize all the commands
        /// </summary>
        /// <param name="navigation"></param>
        /// <param name="dataModel">Data Model</param>
        public ParameterAllowedValueListViewModel(INavigation navigation, ParameterAllowedValueListModel dataModel)
        {
            this.navigation = navigation;
            CommandButtonAcceptClicked = new Command(OnCommandButtonAcceptClicked);
            this.backCommand = new Command(OnBack);

            ParameterAllowedValueListModel = dataModel;
            // Each row is given 45 units of height, so 4 allowed values give a list 180 high.
            ListViewHeight = ParameterAllowedValueListModel.ParameterAllowedValueList.Count * 45;
            isFirst = true;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Handling of Click Event of SetParam Button
        /// </summary>
        /// <param name="obj"></param>
        private async void OnCommandButtonAcceptClicked(object obj)
        {
            // Any later tap is ignored until the flag is reset.
            if (!isFirst)
                return;
            isFirst = false;
            // The drive write is awaited, and the file is saved only when the write succeeded.
            var isValueSave = await CallSaveParameter();
            if (isValueSave && ApplicationUtility.IsGDCFileOptionSelected)
            {
                TransferService.TransferServiceSharedInstance.SaveParametersinExistingGDCFile();
            }
            // Other screens listen on this message name for the parameter address, so the name
            // must stay in step with theirs.
            MessagingCenter.Send(this, "Commissioning Parameters notify", ParameterAllowedValueListModel.ParameterAddress);
        }
        private async Task<bool> CallSaveParameter()
        {
            var isValueSave = await ParameterAllowedValueListModel.SetParameterValueToDrive();
            if (isValueSave)
            {
                ApplicationUtility.IsParameterChanged = true;
                // After a good write only this modal page is closed.
                await navigation.PopModalAsync();
            }
            else if (DriveService.DriveServiceInstance.ConnectedDrive == null)
            {
                // With no drive connected two modal pages are closed, which assumes that two are
                // on the stack.
                navigation.PopModalAsync();
                navigation.PopModalAsync();
            }
            else
            {
                // The alert runs on the main thread, and the accept flag is reset only after the
                // user closes it, so the user cannot retry while it is open.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await UserDialogs.Instance.AlertAsync(LocalisedString.TXT_PARAMETER_SET_VALUE_FAILUAR, null, LocalisedString.TXT_OK_CAMEL_CASE);
                    isFirst = true;
                });
            }
            return isValueSave;
        }

        // update the parameter if any change is triggered in drive while the page is active
        void OnUpdateAllowedValuePage(DriveService sender, ParameterAllowedValueListModel value)
        {
            ParameterAllowedValueListModel = value;
        }

        void OnBack()
        {
            this.navigation.PopModalAsync();
        }

        #endregion

        public ParameterAllowedValueList SelectedParameterValue
        {
            get => selectedParameterValue;
            set
            {
                ChangeAndNotify(ref selectedParameterValue, value);
                // Setting null, for example when the selection is cleared, does not change the
                // check marks.
                if (selectedParameterValue != null)
                    ItemSelected();
            }
        }

        /// <summary>
        /// called when item is tapped in list
        /// </summary>
        void ItemSelected()
        {
            try
            {
                int selectedIndex = ParameterAllowedValueListModel.ParameterAllowedValueList.IndexOf(SelectedParameterValue);
                // Tapping the row that is already selected changes nothing, so a single choice
                // cannot be cleared this way.
                if (ParameterAllowedValueListModel.LastItemSelected != selectedIndex)
                {
                    // When nothing was selected yet (-1), the tapped index is used as the old one,
                    // so the row is first cleared and then set again.
                    ParameterAllowedValueListModel.LastItemSelected = ParameterAllowedValueListModel.LastItemSelected == -1 ? selectedIndex : ParameterAllowedValueListModel.LastItemSelected;
                    // turn off the checkbox of previous selected index
                    ParameterAllowedValueListModel.ParameterAllowedValueList[ParameterAllowedValueListModel.LastItemSelected].IsSelected = false;
                    // turn on the checkbox of tapped index
                    ParameterAllowedValueListModel.ParameterAllowedValueList[selectedIndex].IsSelected = true;
                    // The model keeps the selected index, so the single-choice state survives when
                    // the list is rebound.
                    ParameterAllowedValueListModel.LastItemSelected = selectedIndex;
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ItemSelected");
            }
        }
    }
}
