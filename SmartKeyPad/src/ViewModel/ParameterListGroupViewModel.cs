namespace SmartKeyPad.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using SmartKeyPad.BusinessLayer.ServiceLayer;
    using SmartKeyPad.Common;
    using SmartKeyPad.Model;
    using SmartKeyPad.Model.Parser;
    using SmartKeyPad.Service;
    using SmartKeyPad.UI;
    using SmartKeyPad.Util;
    using SmartKeyPad.Utility;
    using Xamarin.Forms;

    /// <summary>
    /// Define ParameterListGroupViewModel class to implement Model View Model object.
    /// This view model class implements methods and functionality linked with the different Actionbar, Menu, Parameter Group List, Parameter List.
    /// </summary>
    public class ParameterListGroupViewModel : SmartKeyPadBaseModel, IDisposable
    {
        #region Private members
        private ParameterGroupListModel parameterListGroupModel;
        private INavigation navigation;
        private string searchText;
        private string resultCount;
        private bool isFirstTap;
        private bool isParameterDisplayTypeUpdated;
        private Task AppearingTask;
        private bool isSourceModified;
        private bool isTitleVisible = true;
        private bool isParameterGroupVisible = true;
        private bool isSaveEnabled = true;
        private bool isSaveVisible = true;
        private bool isParameterGroupEnabled = true;
        private bool isParameterGroupListEnabled = true;
        private ParameterGroupViewModel parameterGroupListModel;
        private GroupListItemModel selectedList;

        // Object for parameter group list.
        private ParameterGroupListItem selectedParameterGroup;

        // List of parameter group.
        private IList<GroupListItemModel> parameterGroupList;

        // List of parameter for selected group.
        private IList<ParameterGroupListItem> parameterGroupModelList;
        private bool isParameterGroupNavigated;

        // To setting label text for Header.
        private string labelListHeaderText;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets a value indicating whether the search functionality is originated from user or not.
        /// It is required to locate the search caret position.
        /// </summary>
        public bool IsSearchActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the soruce list of parameter is modified or not.
        /// On this flag value changed. Its command is removed and added in the list to aviod the search scroll functionality conflict.s
        /// It is required because of the issue found in the Android.
        /// </summary>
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

        /// <summary>
        /// Gets or sets a value indicating whether Back Button is visible.
        /// </summary>
        public bool IsBackVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether title is visible or not.
        /// </summary>
        public bool IsTitleVisible
        {
            get { return isTitleVisible; }
            set { ChangeAndNotify(ref isTitleVisible, value); }
        }

        /// <summary>
        /// Gets a value indicating whether Menu is visible or not.
        /// </summary>
        public bool IsMenuVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets value of sub menu information.
        /// </summary>
        public SubMenu SubMenu { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether parameter group is accessible or not.
        /// </summary>
        public bool IsParameterGroupVisible
        {
            get
            {
                return isParameterGroupVisible;
            }

            set
            {
                ChangeAndNotify(ref isParameterGroupVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets parameter serch text.
        /// </summary>
        public string SearchText
        {
            get { return searchText; }
            set { ChangeAndNotify(ref this.searchText, value); }
        }

        /// <summary>
        /// Gets or sets search result count text.
        /// </summary>
        public string ResultCount
        {
            get { return resultCount; }
            set { ChangeAndNotify(ref resultCount, value); }
        }

        /// <summary>
        /// To enable or disable save button.
        /// </summary>
        public bool IsSaveEnabled
        {
            get { return isSaveEnabled; }
            set { ChangeAndNotify(ref isSaveEnabled, value); }
        }

        /// <summary>
        /// To hide save button if the currently selected GDC file was inverter type or we are in the drive param type screen.
        /// </summary>
        public bool IsSaveVisible
        {
            get { return isSaveVisible; }
            set { ChangeAndNotify(ref isSaveVisible, value); }
        }

        /// <summary>
        /// To enable or disable picker items.
        /// </summary>
        public bool IsParameterGroupEnabled
        {
            get
            {
                return isParameterGroupEnabled;
            }

            set
            {
                ChangeAndNotify(ref isParameterGroupEnabled, value);
            }
        }

        /// <summary>
        /// To enable or disable List Items.
        /// </summary>
        public bool IsParameterGroupListEnabled
        {
            get
            {
                return isParameterGroupListEnabled;
            }

            set
            {
                ChangeAndNotify(ref isParameterGroupListEnabled, value);
            }
        }

        /// <summary>
        /// To set and navigate to the selected parameter group.
        /// </summary>
        public ParameterGroupListItem SelectedParameterGroup
        {
            get { return selectedParameterGroup; }
            set
            {
                ChangeAndNotify(ref selectedParameterGroup, value);
                if (selectedParameterGroup != null)
                {
                    LoadSelectedItemPage();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected parameter group list item and navigates to it.
        /// </summary>
        public GroupListItemModel SelectedList
        {
            get { return selectedList; }
            set
            {
                ChangeAndNotify(ref selectedList, value);
                if (selectedList != null)
                {
                    // isFirstTap guards against a second selection navigating again before the
                    // pushed page returns; OnAppearing resets it to true.
                    if (isFirstTap)
                    {
                        isFirstTap = false;
                        this.isParameterGroupNavigated = true;

                        // From group list page to Group param page, unsubscribe the events of group param_list page.
                        UnsubscribeParameterListListener();
                        MessagingCenter.Unsubscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE");

                        var selectedIndex = Convert.ToInt32(selectedList.Index);
                        // FirstOrDefault yields null when no sub menu has the selected index, and
                        // the next line reads from it.
                        var submenu = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.MenuList.subMenu.FirstOrDefault(x => Convert.ToInt32(x.Index) == selectedIndex);
                        // Groups with sub menus open a sub group page; groups without them open
                        // the parameter list directly.
                        if (submenu.subMenus != null && submenu.subMenus.Count > 0)
                        {
                            ParameterGroupListModel.CurrentSubmenu = submenu;
                            var param = new List<object>
                            {
                                selectedList.Index,
                                submenu
                            };
                            DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterSubGroup, this.navigation, param);
                        }
                        else
                        {
                            ParameterGroupListModel.CurrentSubmenu = submenu;
                            _ = Navigate(selectedList.Index, submenu);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets list of parameter group list.
        /// </summary>
        public IList<GroupListItemModel> ParameterGroupList
        {
            get { return parameterGroupList; }
            set
            {
                ChangeAndNotify(ref parameterGroupList, value);
            }
        }

        /// <summary>
        /// Gets or sets a list of parameters.
        /// </summary>
        public IList<ParameterGroupListItem> ParameterGroupModelList
        {
            get { return parameterGroupModelList; }
            set
            {
                ChangeAndNotify(ref parameterGroupModelList, value);
            }
        }

        /// <summary>
        /// Gets or sets a value for crearting table column name.
        /// </summary>
        public string LabelListHeaderText
        {
            get { return labelListHeaderText; }
            set
            {
                ChangeAndNotify(ref labelListHeaderText, value);
            }
        }

        #endregion

        #region ICommand Object 
        /// <summary>
        /// Gets a command that executes when page has navigated.
        /// </summary>
        public ICommand AppearingCommand { get; }

        /// <summary>
        /// Gets a command that executes when Home button is clicked.
        /// </summary>
        public ICommand BackCommand { get; }

        /// <summary>
        /// Gets a command that executes when page navigation started.
        /// </summary>
        public ICommand DisappearingCommand { get; }

        /// <summary>
        /// Gets a command that executes when menu button is clicked.
        /// </summary>
        public ICommand MenuCommand { get; }

        /// <summary>
        /// Gets a command that executes when close button is clicked.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Gets a command that executes when search action on keyboard is opertaed.
        /// </summary>
        public ICommand SearchCommand { get; }

        /// <summary>
        /// Gets a command that executes when source item of searched text is changed or modified.
        /// </summary>
        public ICommand UpdateSearchCommand { get; }

        /// <summary>
        /// Gets a command that executes when save button is clicked to save parameters in drive.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Gets a command that executes when item is appearing in the list.
        /// </summary>
        public ICommand ItemAppearingCommand { get; }

        /// <summary>
        /// Gets a command that executes when item is disappearing in the list.
        /// </summary>
        public ICommand ItemDisappearingCommand { get; }

        /// <summary>
        /// Gets a command that executes when parameter selected.
        /// </summary>
        public ICommand SelectParameterCommand { get; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListGroupViewModel"/> class.
        /// This is default constructor used to initialize the command bindings called event when used. 
        /// </summary>
        /// <param name="navigation">Contains navigation information.</param>
        public ParameterListGroupViewModel(INavigation navigation)
        {
            LabelListHeaderText = LocalisedString.TXT_TITLE_PARAMETER_LIST;
            this.BackCommand = new Command(this.OnBack);
            this.navigation = navigation;
            this.AppearingCommand = new Command(this.OnAppearing);
            this.DisappearingCommand = new Command(this.OnDisappearing);
            this.MenuCommand = new Command(this.OnMenuCommand);
            this.CloseCommand = new Command(this.OnClose);
            this.SearchCommand = new Command(this.OnSearch);
            this.UpdateSearchCommand = new Command(this.OnUpdateSearch);
            this.SaveCommand = new Command(this.OnSave);
            this.ItemAppearingCommand = new Command<ParameterGroupListItem>(OnItemAppearing);
            this.ItemDisappearingCommand = new Command<ParameterGroupListItem>(OnItemDisappearing);
            this.SelectParameterCommand = new Command<object>(OnSelectParameter);
            HideSaveButtonWhileSimulation();
            this.parameterGroupListModel = new ParameterGroupViewModel
            {
                SelectedGroupIndex = "All"
            };

            // Subscribe for parameter data refreshing when polling.
            MessagingCenter.Subscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE", this.OnUpdateSingleParameterValue);

            MessagingCenter.Subscribe<DriveService, ParameterGroupListModel>(this, "UPDATE_PARAMETER_LIST_PAGE", this.OnUpdateParameterListPage);

            MessagingCenter.Subscribe<ParameterGroupModel>(this, "UPDATED_ALL_PARAMETER_LIST", this.UpdateParameterList);

            MessagingCenter.Subscribe<DriveService>(this, "UPDATED_ALL_PARAMETER_LIST", this.UpdateParameterList);
        }

        /// <summary>
        /// It gets the parameter groups using the current selected 
        /// submenu index. 
        /// Index -1 internally represents fetching only the top 
        /// level parameter groups (which are subset of the 'All' group; 
        /// specific to new GDC file from release which contains whole drive parameters + settable/saveable params as sub groups of All group only)
        /// </summary>
        public void GetParameterList()
        {
            try
            {
                // "-1" fetches only the top level parameter groups; the result is delivered
                // through the UPDATE_PARAMETER_LIST_PAGE message.
                DriveService.DriveServiceInstance.GetParameterGroupList("-1");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// This event method used to remove all subscriptions of parameter list which is already subscribed already outside the parameter page.
        /// This is useful when method need to detatch for the subscribed events from the event emitter.
        /// </summary>
        public void UnsubscribeParameterListListener()
        {
            try
            {
                MessagingCenter.Unsubscribe<DriveService, ParameterGroupListModel>(this, "UPDATE_PARAMETER_LIST_PAGE");
                MessagingCenter.Unsubscribe<ParameterGroupModel>(this, "UPDATED_ALL_PARAMETER_LIST");
                MessagingCenter.Unsubscribe<DriveService>(this, "UPDATED_ALL_PARAMETER_LIST");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        ///  It saves all the modified parameters back in drive.
        /// </summary>
        public async Task SaveAllParametersToDrive()
        {
            try
            {
                // Builds the address string "2022:3"; writing 1 to it starts the save on the
                // drive, and the same address is then read back to follow the result.
                var address = "2022" + ':' + 3;

                // Write operation to be performed in oem
                if (await DriveService.DriveServiceInstance.WriteParameterValue(address, 1))
                {
                    await DependencyService.Get<IViewService>().ShowProgressPopUp(this.navigation, LocalisedString.TXT_PARAMETER_SET_BEING_SAVED, null, GDCOperationType.OPERATION_SAVE_PARAMETER);

                    MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", LocalisedString.TXT_PARAMETER_SET_BEING_SAVED);

                    var result = 0;
                    // The drive reports save status through the same address: 2 keeps the loop
                    // polling, 0 means saved and leaves the loop, 3, 4 and 5 send a final message
                    // and end the loop on the next check because the value exceeds 2; any other
                    // value above 2 ends it silently.
                    while (result <= 2)
                    {
                        try
                        {
                            // Waits before each status read, so the drive is not polled in a
                            // tight loop and the pop-up listens before the first status arrives.
                            await Task.Delay(500);
                            // A failed read or a value that cannot convert is treated as in
                            // progress (result 2), so the loop keeps polling every 500 ms until a
                            // readable status other than 2 arrives.
                            var value = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(address));
                            if (value == 2)
                            {
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", 1);
                            }
                            else if (value == 0)
                            {
                                // Success
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", 2);
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", LocalisedString.TXT_SAVED_SUCCESSFULLY);
                                ApplicationUtility.IsParameterChanged = false;

                                break;
                            }
                            else if (value == 3)
                            {
                                // Cancelled
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", 2);
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", LocalisedString.TXT_CANCELLED);
                            }
                            else if (value == 4)
                            {
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", 2);
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", LocalisedString.TXT_FAILED_NO_ACCESS);
                            }
                            else if (value == 5)
                            {
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", 2);
                                MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", LocalisedString.TXT_FAILED_CONTROLLER_IS_INHIBITED);
                            }

                            result = value;
                        }
                        catch
                        {
                            result = 2;
                            MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", 2);
                        }
                    }

                    // Closes the progress popup once the loop ends, whatever the outcome; it also
                    // runs from the catch below so the popup is not left open after an exception.
                    await this.SaveParameterCompleted();

                    // On iOS the page is refreshed explicitly after the popup closes,
                    // re-subscribing listeners and reloading the group list.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        this.OnAppearing();
                    }
                }
            }
            catch (Exception ex)
            {
                await this.SaveParameterCompleted();
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// It starts the polling.
        /// </summary>
        public void StartsPolling()
        {
            DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.ParameterList);
        }

        /// <summary>
        /// It can be used for enabling/disabling the polling for diagnosis data. 
        /// Diagnosis data polling will be enabled when group protocol is activated (special case for groups 253, 1025, 1026) 
        /// and disabled, when there is navigation to some other group (except 253, 1025, 1026)  
        /// </summary>
        /// <param name="value"> Set true to allow polling for diagnosis data, false otherwise. </param>
        public void ShouldPollForDiagnosisData(bool value)
        {
            DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = value;
        }

        /// <summary>
        /// It sets parameter group model and SubmenuIndex and Group Label Address.
        /// </summary>
        /// <param name="parameterGroupModel">Group model object of current selected parameter which is to be displayed.</param>
        /// <param name="subMenuIndex">Submenu Index for the current selected parameter.</param>
        /// <param name="subSubMenuIndex">Subsubmenu Index for the current selected parameter.</param>
        /// <param name="isGetAllObjects">Flag to set if need to get the all objects.</param>
        public void SetParameterListValues(ParameterGroupModel parameterGroupModel, string subMenuIndex, string subSubMenuIndex, bool isGetAllObjects)
        {
            // The flag passed on is always false, whatever isGetAllObjects holds.
            DriveService.DriveServiceInstance.SetParameterListValues(parameterGroupModel, subMenuIndex, subSubMenuIndex, false);
        }

        /// <summary>
        /// Disposes the resources.
        /// </summary>
        public override void Dispose()
        {
            // Removes every message subscription of this instance and of the inner group model so
            // that neither receives updates after disposal.
            this.UnsubscribeParameterListListener();
            MessagingCenter.Unsubscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE");
            this.parameterGroupListModel?.UnsubscribeParameterListListener();
        }

        /// <summary>
        /// It is used to change the polling from one to another case.
        /// </summary>
        /// <param name="type"> Polling type to change.</param>
        public void ChangePollingState(PollingType type)
        {
            DriveService.DriveServiceInstance.StartPollingForType(type);
        }

        /// <summary>
        /// Update the item address to be included in the parameter address list for polling.
        /// </summary>
        /// <param name="firstIndex">First visible item index.</param>
        /// <param name="totalItemCount">Visible row item count.</param>
        public void UpdateParameterAddressList(int firstIndex, int totalItemCount)
        {
            if (this.parameterGroupListModel.ParameterGroupModel != null)
            {
                this.parameterGroupListModel.GetParameterGroupModelAddressList().Clear();
                // The poll list is rebuilt from scratch and always starts with "2040:0" ahead of
                // the visible parameter addresses.
                this.parameterGroupListModel.GetParameterGroupModelAddressList().Add("2040" + ':' + 0);
                // Clamps the window to the last list index; for example with 30 items, firstIndex
                // 25 and 10 visible rows, lastIndex becomes 29 and firstIndex is pulled back to 19
                // so a full window is still polled.
                int lastIndex = Math.Min(firstIndex + totalItemCount, this.ParameterGroupModelList.Count - 1);
                if (lastIndex == this.ParameterGroupModelList.Count - 1)
                {
                    firstIndex = ((lastIndex - totalItemCount) < 0) ? 0 : (lastIndex - totalItemCount);
                }

                // An empty ParameterGroupModelList gives lastIndex -1, so this loop does not run
                // and only the fixed address stays in the list.
                for (int item = firstIndex; item <= lastIndex; item++)
                {
                    var parameterItem = this.ParameterGroupModelList[item];
                    // Skips addresses already in the poll list so each parameter is polled once
                    // even if it appears twice in the window.
                    if (this.parameterGroupListModel.GetParameterGroupModelAddressList().Find(obj => obj.Equals(parameterItem.Address)) == null)
                    {
                        this.parameterGroupListModel.GetParameterGroupModelAddressList().Add(parameterItem.Address);
                    }
                }
            }
        }

        private void OnUpdateParameterListPage(DriveService sender, ParameterGroupListModel value)
        {
            this.parameterListGroupModel = value;
            this.ParameterGroupList = this.parameterListGroupModel.ParameterGroupList;
        }

        private void OnUpdateSingleParameterValue(ParameterGroupModel groupModel)
        {
            UpdateParameterList(groupModel);
        }

        /// <summary>
        /// Refreshes the search view only while the title is hidden, which is the state set when
        /// search mode opens; the filter is a case-insensitive substring match on address, name and
        /// sub name.
        /// </summary>
        private void UpdateParameterList<T>(T sender)
        {
            if (!this.IsTitleVisible)
            {
                if (!string.IsNullOrWhiteSpace(this.SearchText))
                {
                    string valueToSearch = this.SearchText.ToLower().Trim();
                    var foundItems = this.parameterGroupListModel.GetParameterGroupModelList().Where(i => i.LabelAddress.ToLower().Contains(valueToSearch) || i.LabelParameterName.ToLower().Contains(valueToSearch) || i.LabelParameterSubName.ToLower().Contains(valueToSearch)).ToList();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.ParameterGroupModelList = foundItems;
                        // Result text has the form "found/total", for example "3/120".
                        this.ResultCount = foundItems.Count().ToString() + "/" + this.parameterGroupListModel.GetParameterGroupModelList().Count.ToString();
                        // Toggling this flag, not its value, signals the view that the source list
                        // was replaced.
                        IsSourceModified = !IsSourceModified;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Updating the source list for search availability.
                        this.ParameterGroupModelList = this.parameterGroupListModel.GetParameterGroupModelList();
                        this.ResultCount = this.parameterGroupListModel.GetParameterGroupModelList().Count.ToString() + "/" + this.parameterGroupListModel.GetParameterGroupModelList().Count.ToString();
                        IsSourceModified = !IsSourceModified;
                    });
                }
            }
        }

        /// <summary>
        /// This function will get invoked when save parameter is completed
        /// </summary>
        /// <param name="response">Response data of the save parameter.</param>
        private async void OnParamameterSaveCompleted(object response)
        {
            await SaveParameterCompleted();
        }

        private async Task SaveParameterCompleted()
        {
            try
            {
                MessagingCenter.Unsubscribe<object>(this, "UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
                // The popup is closed only when the first modal page is the progress popup; the
                // half second delay lets the final status message be seen.
                if (this.navigation.ModalStack.Count > 0 && this.navigation.ModalStack[0] is ProgressPopUpPage)
                {
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The stack is checked again on the main thread because it may have
                        // emptied during the delay.
                        if (this.navigation.ModalStack.Count > 0)
                        {
                            this.navigation.PopModalAsync(true);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Update the page when is Appearing.
        /// </summary>
        private void OnAppearing()
        {
            // Loading runs off the UI thread; OnUpdateSearch waits on this task so search mode
            // never starts with a half-loaded list.
            this.AppearingTask = Task.Run(() =>
            {
                this.SubscribeParameterDataListener();
                this.isFirstTap = true;
                // Clearing the selection lets the same group be tapped again after returning to
                // this page.
                this.SelectedList = null;
                ParameterGroupListModel.CurrentSubmenu = this.SubMenu;
                this.GetParameterList();
                this.parameterGroupListModel?.SubscribeParameterListListener();
                if (this.IsTitleVisible)
                {
                    MessagingCenter.Unsubscribe<SettingParameterDisplayViewModel>(this, "UPDATE_PARAMETER_DISPLAY_TYPE");
                    this.parameterGroupListModel.GetAllParameterList();
                }

                // A display type change made while another page was open is applied here once,
                // keeping any active search filter.
                if (this.isParameterDisplayTypeUpdated)
                {
                    if (!string.IsNullOrEmpty(this.SearchText))
                    {
                        string valueToSearch = this.SearchText.ToLower().Trim();
                        var foundItems = this.parameterGroupListModel.GetParameterGroupModelList().Where(i => i.LabelAddress.ToLower().Contains(valueToSearch) || i.LabelParameterName.ToLower().Contains(valueToSearch) || i.LabelParameterSubName.ToLower().Contains(valueToSearch)).ToList();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            this.ParameterGroupModelList = foundItems;
                            this.ResultCount = foundItems.Count().ToString() + "/" + this.parameterGroupListModel.GetParameterGroupModelList().Count.ToString();
                        });
                    }
                    else
                    {
                        this.ParameterGroupModelList = this.parameterGroupListModel.GetParameterGroupModelList();
                    }

                    this.isParameterDisplayTypeUpdated = false;
                }
            });

            // Polling starts only in search mode, where the parameter list rather than the group
            // list is shown.
            if (!this.IsTitleVisible)
            {
                this.StartsPolling();
            }
        }

        private void OnDisappearing()
        {
            this.parameterGroupListModel?.UnsubscribeParameterListListener();
        }

        private void OnMenuCommand()
        {
            if (ApplicationUtility.IsPresented)
            {
                ApplicationUtility.IsPresented = false;
            }

            ApplicationUtility.IsMenuClicked = true;
            ApplicationUtility.IsPresented = true;
        }

        private void OnClose()
        {
            this.UnsubscribeParameterListListener();
            MessagingCenter.Unsubscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE");
            // Leaving search mode also drops the display type listener and stops diagnosis data
            // polling.
            MessagingCenter.Unsubscribe<SettingParameterDisplayViewModel>(this, "UPDATE_PARAMETER_DISPLAY_TYPE");
            this.IsTitleVisible = true;
            this.IsParameterGroupVisible = true;
            this.SearchText = string.Empty;
            this.ParameterGroupModelList = this.parameterGroupListModel.GetParameterGroupModelList();
            this.ShouldPollForDiagnosisData(false);
        }

        private void OnSearch()
        {
            if (!string.IsNullOrEmpty(this.SearchText))
            {
                IsSearchActive = true;
                string valueToSearch = this.SearchText.ToLower().Trim();
                var foundItems = this.parameterGroupListModel.GetParameterGroupModelList().Where(i => i.LabelAddress.ToLower().Contains(valueToSearch) || i.LabelParameterName.ToLower().Contains(valueToSearch) || i.LabelParameterSubName.ToLower().Contains(valueToSearch)).ToList();
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.ParameterGroupModelList = foundItems;
                    this.ResultCount = foundItems.Count().ToString() + "/" + this.parameterGroupListModel.GetParameterGroupModelList().Count.ToString();
                });
            }
            else
            {
                this.ParameterGroupModelList = this.parameterGroupListModel.GetParameterGroupModelList();
                this.ResultCount = this.parameterGroupListModel.GetParameterGroupModelList().Count.ToString() + "/" + this.parameterGroupListModel.GetParameterGroupModelList().Count.ToString();
            }
        }

        private void OnUpdateSearch()
        {
            try
            {
                _ = Task.Run(() =>
                {
                    this.IsParameterGroupListEnabled = false;
                    // Blocks the background thread, not the UI, until the appearing work has
                    // finished loading the parameter list.
                    if (!this.AppearingTask.IsCompleted)
                    {
                        this.AppearingTask.Wait();
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.SubscribeParameterDataListener();
                        MessagingCenter.Subscribe<SettingParameterDisplayViewModel>(this, "UPDATE_PARAMETER_DISPLAY_TYPE", _ =>
                        {
                            this.OnUpdateParameterDisplayType();
                        });

                        this.StartsPolling();
                        // Hiding the title is what marks search mode; UpdateParameterList and
                        // OnAppearing test this flag.
                        this.IsTitleVisible = false;
                        this.IsParameterGroupVisible = false;
                        this.ResultCount = this.parameterGroupListModel.GetParameterGroupModelList().Count.ToString() + "/" + this.parameterGroupListModel.GetParameterGroupModelList().Count.ToString();
                        this.ParameterGroupModelList = this.parameterGroupListModel.GetParameterGroupModelList();

                        // Required to locate the search box during the new display.
                        MessagingCenter.Send(this, "Display Keypad");
                        this.IsParameterGroupListEnabled = true;
                        // On Android the first visible rows are registered for polling right away
                        // rather than through item appearing events.
                        if (Device.RuntimePlatform == "Android")
                        {
                            UpdateParameterAddressList(0, ApplicationUtility.ParameterDefaultVisibleItemCount);
                        }
                    });
                });
            }
            catch (Exception)
            {
            }
        }

        private async void OnSave()
        {
            // Saving is skipped during simulation or when no parameter has changed; the button is
            // disabled for the whole save to stop a second run.
            if (!ApplicationUtility.IsSimulationInProgress && ApplicationUtility.IsParameterChanged)
            {
                this.IsSaveEnabled = false;
                await this.SaveAllParametersToDrive();
                this.IsSaveEnabled = true;
            }
        }

        private void OnBack()
        {
            this.navigation.PopModalAsync();
        }

        private async Task Navigate(string selectedIndex, SubMenu submenu)
        {
            ParameterGroupModel parameterGroupModel = new ParameterGroupModel();
            this.SetParameterListValues(parameterGroupModel, selectedIndex, "-1", false);
            var param = new List<object>
            {
                parameterGroupModel,
                selectedIndex,
                "-1",
                submenu,
            };
            await DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterGroup, this.navigation, param);
            this.SelectedList = null;
            this.isFirstTap = false;
        }

        private async Task LoadSelectedItemPage(ParameterGroupListItem selectedParameter = null)
        {
            if (selectedParameter == null)
            {
                selectedParameter = this.SelectedParameterGroup;
            }

            if (selectedParameter != null)
            {
                // The group picker stays disabled while the selected item page is open, so only
                // one such page is opened at a time.
                this.IsParameterGroupEnabled = false;
                await this.parameterGroupListModel.ShowSelectedItemPage(this.navigation, selectedParameter);
                this.IsParameterGroupEnabled = true;
                // Clearing the selection lets the same item be picked again; the setter ignores
                // null, so this does not reopen the page.
                this.SelectedParameterGroup = null;
            }
        }

        private void OnItemAppearing(ParameterGroupListItem parameterItem)
        {
            // Adds a row's address to the poll list as it scrolls into view, once only.
            if (this.parameterGroupListModel.ParameterGroupModel != null && parameterItem != null && this.parameterGroupListModel.GetParameterGroupModelAddressList().Find(obj => obj.Equals(parameterItem.Address)) == null)
            {
                this.parameterGroupListModel.GetParameterGroupModelAddressList().Add(parameterItem.Address);
            }
        }

        private void HideSaveButtonWhileSimulation()
        {
            // The save button is hidden during simulation or when a GDC file option is selected.
            if (ApplicationUtility.IsSimulationInProgress || ApplicationUtility.IsGDCFileOptionSelected)
            {
                this.IsSaveVisible = false;
            }
            else
            {
                this.IsSaveVisible = true;
            }
        }

        private void OnItemDisappearing(ParameterGroupListItem parameterItem)
        {
            // Removes a row's address from polling when it scrolls out of view.
            if (parameterItem != null && this.parameterGroupListModel.ParameterGroupModel != null && this.parameterGroupListModel.GetParameterGroupModelAddressList() != null && this.parameterGroupListModel.GetParameterGroupModelAddressList().Find(obj => obj.Equals(parameterItem.Address)) != null)
            {
                this.parameterGroupListModel.GetParameterGroupModelAddressList().Remove(parameterItem.Address);
            }
        }

        private async void OnSelectParameter(object parameter)
        {
            if (parameter as ParameterGroupListItem is ParameterGroupListItem param)
            {
                this.UnsubscribeParameterListListener();
                await this.LoadSelectedItemPage(param);
            }
        }

        private void SubscribeParameterDataListener()
        {
            // Removes every subscription before adding it again, so repeated calls never leave a
            // handler registered twice.
            this.UnsubscribeParameterListListener();
            MessagingCenter.Unsubscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE");
            MessagingCenter.Subscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE", this.OnUpdateSingleParameterValue);

            MessagingCenter.Subscribe<DriveService, ParameterGroupListModel>(this, "UPDATE_PARAMETER_LIST_PAGE", this.OnUpdateParameterListPage);
            MessagingCenter.Subscribe<ParameterGroupModel>(this, "UPDATED_ALL_PARAMETER_LIST", this.UpdateParameterList);
            MessagingCenter.Subscribe<DriveService>(this, "UPDATED_ALL_PARAMETER_LIST", this.UpdateParameterList);
        }

        private void OnUpdateParameterDisplayType()
        {
            this.isParameterDisplayTypeUpdated = true;
        }
    }
}
