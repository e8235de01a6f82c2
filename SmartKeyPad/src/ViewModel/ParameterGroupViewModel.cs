using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// View model for the parameter list of one group. It keeps the full list in
    /// ParameterGroupModel and the shown, possibly filtered list in ParameterGroupList. It also
    /// keeps the address list that polling reads, so that only rows on screen are refreshed.
    /// </summary>
    public class ParameterGroupViewModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Contains the details of the selected parameter group list.
        /// </summary>
        private ParameterGroupModel parameterGroupModel;

        /// <summary>
        /// The is result count visible.
        /// </summary>
        private bool isResultCountVisible;

        /// <summary>
        /// The search text
        /// </summary>
        private string searchText;

        /// <summary>
        /// The search result count
        /// </summary>
        private string resultCount;

        /// <summary>
        /// The selected parameter group
        /// </summary>
        private ParameterGroupListItem selectedParameterGroup;

        /// <summary>
        /// The is first tap
        /// </summary>
        private bool isFirstTap;

        /// <summary>
        /// The is source modified
        /// </summary>
        private bool isSourceModified;

        /// <summary>
        /// Contains the value of is title visible or not.
        /// </summary>
        private bool isTitleVisible = true;

        /// <summary>
        /// The parameter group list
        /// </summary>
        private IList<ParameterGroupListItem> parameterGroupList;

        /// <summary>
        /// The label list header text
        /// </summary>
        private string labelListHeaderText;

        /// <summary>
        /// The is parameter list enabled
        /// </summary>
        private bool isParameterListEnabled = true;

        /// <summary>
        /// The selected group index
        /// </summary>
        private string selectedGroupIndex = string.Empty;

        /// <summary>
        /// The selected sub group index
        /// </summary>
        private string selectedSubGroupIndex = string.Empty;

        /// <summary>
        /// Gets or sets the parameter group model.
        /// </summary>
        public ParameterGroupModel ParameterGroupModel
        {
            get
            {
                return this.parameterGroupModel;
            }

            set
            {
                this.parameterGroupModel = value;
                // This setter has no null guard and dereferences the new model at once. OnSearch
                // then filters the new list with the current SearchText, so an update arriving
                // during a search keeps the filter applied.
                this.LabelListHeaderText = this.parameterGroupModel.LabelListHeaderText;
                // This does not raise a change notification for ParameterGroupModel itself. The
                // view sees the update only through LabelListHeaderText, ParameterGroupList and
                // ResultCount.
                this.OnSearch();
            }
        }

        public IList<ParameterGroupListItem> ParameterGroupList
        {
            get
            {
                return this.parameterGroupList;
            }

            set
            {
                // Every assignment flips IsSourceModified, even when the list reference is the
                // same. The view can watch that flag to rebind rows whose contents changed in
                // place.
                this.ChangeAndNotify(ref this.parameterGroupList, value, nameof(this.ParameterGroupList));
                // The value of this flag means nothing; only its change matters. Toggling it
                // raises PropertyChanged, so setting it to true or false directly would stop
                // notifying once it already held that value.
                this.IsSourceModified = !this.IsSourceModified;
            }
        }

        /// <summary>
        /// Gets or sets the label group name.
        /// </summary>
        public string LabelListHeaderText
        {
            get
            {
                return this.labelListHeaderText;
            }

            set
            {
                this.ChangeAndNotify(ref this.labelListHeaderText, value, nameof(this.LabelListHeaderText));
            }
        }

        /// <summary>
        /// Gets or sets the currently selected group index
        /// </summary>
        public string SelectedGroupIndex
        {
            get
            {
                return this.selectedGroupIndex;
            }

            set
            {
                // This is a plain field write without notification. It is read when an incoming
                // model is matched while ParameterGroupModel is still null, and it is passed when
                // the group list is restored.
                this.selectedGroupIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the currently selected  sub group index
        /// </summary>
        public string SelectedSubGroupIndex
        {
            get
            {
                return this.selectedSubGroupIndex;
            }

            set
            {
                this.selectedSubGroupIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the navigation.
        /// </summary>
        public INavigation Navigation { get; set; }

        /// <summary>
        /// Gets the back command.
        /// </summary>
        /// <value>
        /// The back command.
        /// </value>
        public ICommand BackCommand { get; }

        /// <summary>
        /// Gets the appearing command.
        /// </summary>
        /// <value>
        /// The appearing command.
        /// </value>
        public ICommand AppearingCommand { get; }

        /// <summary>
        /// Gets the disappearing command.
        /// </summary>
        /// <value>
        /// The disappearing command.
        /// </value>
        public ICommand DisappearingCommand { get; }

        /// <summary>
        /// Gets the command to close the toggle searchbar.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Gets the update search command.
        /// </summary>
        /// <value>
        /// The update search command.
        /// </value>
        public ICommand UpdateSearchCommand { get; }

        /// <summary>
        /// Gets the search command.
        /// </summary>
        /// <value>
        /// The search command.
        /// </value>
        public ICommand SearchCommand { get; }

        /// <summary>
        /// Gets the item appearing command.
        /// </summary>
        /// <value>
        /// The item appearing command.
        /// </value>
        public ICommand ItemAppearingCommand { get; }

        /// <summary>
        /// Gets the item disappearing command.
        /// </summary>
        /// <value>
        /// The item disappearing command.
        /// </value>
        public ICommand ItemDisappearingCommand { get; }

        /// <summary>
        /// Gets the command to select parameter from the list.
        /// </summary>
        /// <value>
        /// The select parameter command.
        /// </value>
        public ICommand SelectParameterCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the title is visible.
        /// </summary>
        /// <value>
        /// The is title visible.
        /// </value>
        public bool IsTitleVisible
        {
            get
            {
                return this.isTitleVisible;
            }

            set
            {
                this.ChangeAndNotify(ref this.isTitleVisible, value, nameof(this.IsTitleVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the result count is visible.
        /// </summary>
        /// <value>
        /// The is result count visible.
        /// </value>
        public bool IsResultCountVisible
        {
            get
            {
                return this.isResultCountVisible;
            }

            set
            {
                this.ChangeAndNotify(ref this.isResultCountVisible, value, nameof(this.IsResultCountVisible));
            }
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>
        /// The search text.
        /// </value>
        public string SearchText
        {
            get
            {
                return this.searchText;
            }

            set
            {
                this.ChangeAndNotify(ref this.searchText, value, nameof(this.SearchText));
            }
        }

        /// <summary>
        /// Gets or sets the result count.
        /// </summary>
        /// <value>
        /// The result count.
        /// </value>
        public string ResultCount
        {
            get
            {
                return this.resultCount;
            }

            set
            {
                this.ChangeAndNotify(ref this.resultCount, value, nameof(this.ResultCount));
            }
        }

        /// <summary>
        /// To handle parameter list enabled or disabled while user tap on it
        /// </summary>
        public bool IsParameterListEnabled
        {
            get
            {
                return this.isParameterListEnabled;
            }

            set
            {
                this.ChangeAndNotify(ref this.isParameterListEnabled, value, nameof(this.IsParameterListEnabled));
            }
        }

        /// <summary>
        /// Gets or sets the sub menu.
        /// </summary>
        public SubMenu SubMenu { get; set; }

        /// <summary>
        /// Gets or sets the selected parameter group.
        /// </summary>
        /// <value>
        /// The selected parameter group.
        /// </value>
        public ParameterGroupListItem SelectedParameterGroup
        {
            get
            {
                return this.selectedParameterGroup;
            }

            set
            {
                this.ChangeAndNotify(ref this.selectedParameterGroup, value, nameof(this.SelectedParameterGroup));
                // isFirstTap lets only one selection through until LoadSelectedParameter finishes.
                // Setting the property back to null afterwards does not load anything, because of
                // the null check.
                if (this.selectedParameterGroup != null && this.isFirstTap)
                {
                    this.isFirstTap = false;
                    // The returned Task is not awaited, so exceptions after the first await are
                    // not seen here. ShowSelectedItemPage catches and logs its own failures.
                    this.LoadSelectedParameter();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is source modified.
        /// </summary>
        /// <value>
        /// The is source modified.
        /// </value>
        public bool IsSourceModified
        {
            get
            {
                return this.isSourceModified;
            }

            set
            {
                this.ChangeAndNotify(ref this.isSourceModified, value, nameof(this.IsSourceModified));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterGroupViewModel" /> class.
        /// </summary>
        public ParameterGroupViewModel()
        {
            this.BackCommand = new Command(this.OnBack);
            this.AppearingCommand = new Command(this.OnAppearing);
            this.DisappearingCommand = new Command(this.OnDisappearing);
            this.CloseCommand = new Command(this.OnClose);
            this.SearchCommand = new Command(this.OnSearch);
            this.UpdateSearchCommand = new Command(this.OnUpdateSearch);
            this.ItemAppearingCommand = new Command<ParameterGroupListItem>(this.OnItemAppearing);
            this.ItemDisappearingCommand = new Command<ParameterGroupListItem>(this.OnItemDisappearing);
            this.SelectParameterCommand = new Command<object>(this.OnSelectParameter);
            // Two subscriptions on the same message key: one for updates sent by DriveService and
            // one for updates sent by a ParameterGroupModel. OnAppearing removes and adds both
            // again each time the page shows.
            MessagingCenter.Subscribe<DriveService, ParameterGroupModel>(this, AppConstants.EVENT_NOTIFIER_UPDATE_PARAMETER_GROUP_PAGE, this.OnUpdateParameterGroupPage<DriveService>);
            MessagingCenter.Subscribe<ParameterGroupModel, ParameterGroupModel>(this, AppConstants.EVENT_NOTIFIER_UPDATE_PARAMETER_GROUP_PAGE, this.OnUpdateParameterGroupPage<ParameterGroupModel>);
        }

        /// <summary>
        /// Gets the parameter group model list.
        /// </summary>
        /// <returns>return the parameter list.</returns>
        public ObservableCollection<ParameterGroupListItem> GetParameterGroupModelList()
        {
            return this.ParameterGroupModel.ParameterGroupList;
        }

        /// <summary>
        /// Gets the parameter group model address list.
        /// </summary>
        /// <returns>Return the parameter group address list.</returns>
        public List<string> GetParameterGroupModelAddressList()
        {
            return this.ParameterGroupModel.AddressList;
        }

        /// <summary>
        /// Get the parameters list from the given group.
        /// </summary>
        public void GetParameterGroupList()
        {
            try
            {
                // "-1" is passed as given. The result comes back asynchronously through the
                // UPDATE_PARAMETER_GROUP_PAGE message, not as a return value.
                DriveService.DriveServiceInstance.GetParameterGroupList("-1");
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, nameof(this.GetParameterGroupList));
            }
        }

        /// <summary>
        /// Call the drive service polling method to start the poll
        /// </summary>
        public void StartsPolling()
        {
            var deviceManager = DependencyService.Get<IDeviceManager>();
            deviceManager.StartPollingForType(PollingType.ParameterList);
        }

        /// <summary>
        /// switch over to diagnose polling
        /// </summary>
        /// <param name="value">Value to be set</param>
        public void ShouldPollForDiagnosisData(bool value)
        {
            DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = value;
        }

        /// <summary>
        /// This method is to unsubscribe the listeners of Parameter list   
        /// </summary>
        public void UnsubscribeParameterListListener()
        {
            try
            {
                MessagingCenter.Unsubscribe<DriveService, ParameterGroupModel>(this, AppConstants.EVENT_NOTIFIER_UPDATE_PARAMETER_GROUP_PAGE);
                MessagingCenter.Unsubscribe<ParameterGroupModel, ParameterGroupModel>(this, AppConstants.EVENT_NOTIFIER_UPDATE_PARAMETER_GROUP_PAGE);
                // The connected-device subscription is added only in OnAppearing, but it is
                // removed here as well. Disappearing therefore also stops the modal pop on device
                // change.
                MessagingCenter.Unsubscribe<App, BurgerMenuUpdateNotifier>(this, AppConstants.EVENT_NOTIFIER_UPDATED_CONNECTED_DEVICE);
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, nameof(this.UnsubscribeParameterListListener));
            }
        }

        /// <summary>
        /// This is to subscribe the listeners of Parameter list   
        /// </summary>
        public void SubscribeParameterListListener()
        {
            try
            {
                // This subscribes only the DriveService sender. The ParameterGroupModel-sent
                // updates stay off until OnAppearing subscribes them again.
                MessagingCenter.Subscribe<DriveService, ParameterGroupModel>(this, AppConstants.EVENT_NOTIFIER_UPDATE_PARAMETER_GROUP_PAGE, this.OnUpdateParameterGroupPage<DriveService>);
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, nameof(this.SubscribeParameterListListener));
            }
        }

        /// <summary>
        /// get All parameter list
        /// </summary>
        public void GetAllParameterList()
        {
            try
            {
                // Both branches make the same call. The condition's only effect is that the
                // indexing can throw when the menu has no sub-menu, and that exception is caught
                // and logged below.
                if (DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.MenuList.subMenu[0].subMenus != null)
                {
                    // An empty group index together with true loads every parameter into
                    // ParameterGroupModel. Search then works across all groups, not only the
                    // current one.
                    DriveService.DriveServiceInstance.SetParameterListValues(this.ParameterGroupModel, string.Empty, this.SelectedSubGroupIndex, true);
                }
                else
                {
                    DriveService.DriveServiceInstance.SetParameterListValues(this.ParameterGroupModel, string.Empty, this.SelectedSubGroupIndex, true);
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, nameof(this.GetAllParameterList));
            }
        }

        /// <summary>
        /// Restore current group parameter list
        /// </summary>
        public void RestoreGroupParameterList()
        {
            try
            {
                if (DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.MenuList.subMenu[0].subMenus != null)
                {
                    // This reloads only the selected group, with false, into the model. OnClose
                    // calls it before it rebinds the list.
                    DriveService.DriveServiceInstance.SetParameterListValues(this.ParameterGroupModel, this.SelectedGroupIndex, this.SelectedSubGroupIndex, false);
                }
                else
                {
                    DriveService.DriveServiceInstance.SetParameterListValues(this.ParameterGroupModel, this.SelectedGroupIndex, this.SelectedSubGroupIndex, false);
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, nameof(this.RestoreGroupParameterList));
            }
        }

        /// <summary>
        /// This method is to display the selected item in the page.
        /// </summary>
        /// <param name="navigation">Connected drive navigation.</param>
        /// <param name="parameterGroupListItem">Selected parameter item.</param>
        public async Task ShowSelectedItemPage(INavigation navigation = null, ParameterGroupListItem parameterGroupListItem = null)
        {
            try
            {
                if (this.Navigation == null)
                {
                    this.Navigation = navigation;
                }

                if (parameterGroupListItem == null)
                {
                    // If neither an argument nor a selection exists, the next line throws
                    // NullReferenceException. That exception is caught and logged.
                    parameterGroupListItem = this.SelectedParameterGroup;
                }

                // Only Editable and Protected items lead anywhere. Any other edit type, or a
                // parameter type not listed below, does nothing.
                if (parameterGroupListItem.EditType == ParameterEditType.Editable)
                {
                    switch (parameterGroupListItem.ParameterType)
                    {
                        case ParameterTypes.AllowedValueList:
                            await this.NavigateToParameterSelectionPage(parameterGroupListItem.Address, parameterGroupListItem.ParameterType);
                            break;
                        case ParameterTypes.BitField:
                            await this.NavigateParameterBitFieldListPage(parameterGroupListItem.Address, parameterGroupListItem.ParameterType);
                            break;
                        case ParameterTypes.LinearValue:
                            await this.NavigateToParameterSetAnalogValuePage(parameterGroupListItem.Address, parameterGroupListItem.ParameterType);
                            break;
                        case ParameterTypes.IPv4Address:
                            await this.NavigateToParameterSetIPv4Page(parameterGroupListItem.Address, parameterGroupListItem.ParameterType);
                            break;
                        case ParameterTypes.String:
                            await this.NavigateParameterSetTextPage(parameterGroupListItem.Address, parameterGroupListItem.ParameterType);
                            break;
                        default:
                            break;
                    }
                }
                else if (parameterGroupListItem.EditType == ParameterEditType.Protected)
                {
                    // Protected items open the login page instead of an editor.
                    await this.NavigateLoginLogoutPage();
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, nameof(this.ShowSelectedItemPage));
            }
        }

        /// <summary>
        /// Changes the polling state.
        /// </summary>
        /// <param name="type">The type.</param>
        public void ChangePollingState(PollingType type)
        {
            DriveService.DriveServiceInstance.StartPollingForType(type);
        }

        /// <summary>
        /// Update the parameter address list for the currently visible items.
        /// </summary>
        /// <param name="firstIndex">Index of the first item.</param>
        /// <param name="totalItemCount">The total count of the items visible.</param>
        public void UpdateParameterAddressList(int firstIndex, int totalItemCount)
        {
            if (this.ParameterGroupModel != null)
            {
                this.GetParameterGroupModelAddressList().Clear();
                // The address "2040:0" is always placed first, before the visible rows, so it is
                // polled whatever is on screen.
                this.GetParameterGroupModelAddressList().Add(2040.ToString()
                    + ':' + 0.ToString());
                // Both indexes are inclusive, so up to totalItemCount + 1 rows are taken. Example:
                // firstIndex 5, count 10 and 30 items give rows 5 to 15.
                var lastIndex = Math.Min(firstIndex + totalItemCount, this.ParameterGroupList.Count - 1);
                // With an empty list lastIndex becomes -1 and the loop does not run.
                if (lastIndex == this.ParameterGroupList.Count - 1)
                {
                    // Near the end the window is shifted back so it still covers totalItemCount +
                    // 1 rows. Example: firstIndex 25, count 10 and 30 items give last 29 and first
                    // 19. With fewer rows than that, it starts at 0.
                    firstIndex = lastIndex - totalItemCount < 0 ? 0 : lastIndex - totalItemCount;
                }

                for (var index = firstIndex; index <= lastIndex; index++)
                {
                    var parameterItem = this.ParameterGroupList[index];
                    // This skips duplicates, so an address shared by several rows, or equal to the
                    // fixed entry, is polled once.
                    if (this.GetParameterGroupModelAddressList().Find(obj => obj.Equals(parameterItem.Address)) == null)
                    {
                        this.GetParameterGroupModelAddressList().Add(parameterItem.Address);
                    }
                }
            }
        }

        /// <summary>
        /// Called when [back].
        /// </summary>
        private void OnBack()
        {
            this.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Called when parameter list page updated.
        /// </summary>
        /// <typeparam name="T">Sender type.</typeparam>
        /// <param name="sender">The sender.</param>
        /// <param name="value">The parameter group model.</param>
        private void OnUpdateParameterGroupPage<T>(T sender, ParameterGroupModel value)
        {
            var parameterGroupModel = value;
            if (this.ParameterGroupModel != null)
            {
                // An incoming model is applied only when it belongs to the group already shown.
                // Updates for other groups are ignored.
                if (this.ParameterGroupModel.SelectedGroupIndex.Equals(parameterGroupModel.SelectedGroupIndex))
                {
                    this.ParameterGroupModel = parameterGroupModel;
                }
            }
            else
            {
                // Before any model has arrived, the group index set on this view model decides
                // which update is accepted.
                if (parameterGroupModel.SelectedGroupIndex.Equals(this.SelectedGroupIndex))
                {
                    this.ParameterGroupModel = parameterGroupModel;
                }
            }
        }

        /// <summary>
        /// Called when [Updated connected device].
        /// </summary>
        /// <typeparam name="T">Sender type.</typeparam>
        /// <param name="sender">The sender.</param>
        /// <param name="isUpdated">if set to <c>true</c> [is updated].</param>
        private void OnUpdatedConnectedDevice<T>(T sender, BurgerMenuUpdateNotifier isUpdated)
        {
            // Only a notice sent by App closes this page, and only when there is a modal open to
            // pop.
            if (sender.GetType() == typeof(App))
            {
                if (this.Navigation?.ModalStack.Count > 0)
                {
                    this.Navigation?.PopModalAsync();
                }
            }
        }

        /// <summary>
        /// To Navigate Login Logout Page.
        /// </summary>
        private async Task NavigateLoginLogoutPage()
        {
            await DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.LoginLogout, this.Navigation, null);
        }

        /// <summary>
        /// Navigate to the parameter set Text page.
        /// </summary>
        /// <param name="selectedParameterAddress">Parameter address which nees a change.</param>
        /// <param name="parameterType">Type of parameter.</param>
        private async Task NavigateParameterSetTextPage(string selectedParameterAddress, ParameterTypes parameterType)
        {
            // This makes the service note which parameter is being edited. The value it returns
            // through the out parameter is handed to the editor view. The same pattern is used by
            // each editor navigation below.
            DriveService.DriveServiceInstance.SetSelectedParameterIndex(selectedParameterAddress, parameterType, out var value);
            await DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterSetText, this.Navigation, value);
        }

        /// <summary>
        /// Navigates to parameter bit field list page.
        /// </summary>
        /// <param name="selectedParameterAddress">The selected parameter address.</param>
        /// <param name="parameterType">Type of the parameter.</param>
        private async Task NavigateParameterBitFieldListPage(string selectedParameterAddress, ParameterTypes parameterType)
        {
            DriveService.DriveServiceInstance.SetSelectedParameterIndex(selectedParameterAddress, parameterType, out var value);
            await DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterBitFieldList, this.Navigation, value);
        }

        /// <summary>
        /// Navigate to the allowed value list page.
        /// </summary>
        /// <param name="selectedParameterAddress">Parameter address which needs a change.</param>
        /// <param name="parameterType">Type of parameter.</param>
        private async Task NavigateToParameterSelectionPage(string selectedParameterAddress, ParameterTypes parameterType)
        {
            DriveService.DriveServiceInstance.SetSelectedParameterIndex(selectedParameterAddress, parameterType, out var value);
            await DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterAllowedValueList, this.Navigation, value);
        }

        /// <summary>
        /// Navigate to the analog value page.
        /// </summary>
        /// <param name="selectedParameterAddress">Parameter address which nees a change.</param>
        /// <param name="parameterType">Type of parameter.</param>
        private async Task NavigateToParameterSetAnalogValuePage(string selectedParameterAddress, ParameterTypes parameterType)
        {
            DriveService.DriveServiceInstance.SetSelectedParameterIndex(selectedParameterAddress, parameterType, out var value);
            await DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterSetAnalogValue, this.Navigation, value);
        }

        /// <summary>
        /// Navigate to the set IP address page.
        /// </summary>
        /// <param name="selectedParameterAddress">Parameter address which nees a change.</param>
        /// <param name="parameterType">Type of parameter.</param>
        private async Task NavigateToParameterSetIPv4Page(string selectedParameterAddress, ParameterTypes parameterType)
        {
            DriveService.DriveServiceInstance.SetSelectedParameterIndex(selectedParameterAddress, parameterType, out var value);
            await DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterSetIPv4, this.Navigation, value);
        }

        /// <summary>
        /// Called when the search bar is closed.
        /// </summary>
        private void OnClose()
        {
            this.IsTitleVisible = true;
            this.IsResultCountVisible = false;
            this.SearchText = string.Empty;
            // Reload the group's own parameters first. Search had replaced the model's list with
            // the parameters of every group, and the rebinding below must show only this group.
            this.RestoreGroupParameterList();
            this.ParameterGroupList = this.ParameterGroupModel.ParameterGroupList;
        }

        /// <summary>
        /// On tap the search icon, this method will do the required actions.
        /// </summary>
        private void OnUpdateSearch()
        {
            this.IsTitleVisible = false;
            this.GetAllParameterList();
            // On opening search, nothing is filtered yet, so both numbers are the full count, for
            // example "120/120".
            this.ResultCount = this.GetParameterGroupModelList().Count.ToString() + "/" + this.GetParameterGroupModelList().Count.ToString();
            this.IsResultCountVisible = true;
            if (Device.RuntimePlatform == "Android")
            {
                // This flips the flag only on Android, to make the list there redraw after loading
                // all parameters. No new list is assigned on this path.
                this.IsSourceModified = !this.IsSourceModified;
            }
        }

        /// <summary>
        /// Called when [appearing].
        /// </summary>
        private void OnAppearing()
        {
            // Unsubscribing first keeps the handlers from being registered twice when the page
            // shows again. The constructor's subscriptions also fall under this removal.
            this.UnsubscribeParameterListListener();
            MessagingCenter.Subscribe<App, BurgerMenuUpdateNotifier>(this, AppConstants.EVENT_NOTIFIER_UPDATED_CONNECTED_DEVICE, this.OnUpdatedConnectedDevice<App>);
            MessagingCenter.Subscribe<DriveService, ParameterGroupModel>(this, AppConstants.EVENT_NOTIFIER_UPDATE_PARAMETER_GROUP_PAGE, this.OnUpdateParameterGroupPage<DriveService>);
            MessagingCenter.Subscribe<ParameterGroupModel, ParameterGroupModel>(this, AppConstants.EVENT_NOTIFIER_UPDATE_PARAMETER_GROUP_PAGE, this.OnUpdateParameterGroupPage<ParameterGroupModel>);
            // Re-arm single-tap handling, since a selection may have been left in progress when
            // the page was left.
            this.isFirstTap = true;
            // Unsubscribing and resubscribing happens before this request, so its reply message
            // reaches the handlers.
            this.GetParameterGroupList();
            this.IsSourceModified = !this.IsSourceModified;
            var deviceManager = DependencyService.Get<IDeviceManager>();
            deviceManager.StartPollingForType(PollingType.ParameterList);
        }

        /// <summary>
        /// Called when [disappearing].
        /// </summary>
        private void OnDisappearing()
        {
            this.UnsubscribeParameterListListener();
            // Leaving the page switches diagnosis polling off. It does not stop parameter-list
            // polling here.
            this.ShouldPollForDiagnosisData(false);
        }

        /// <summary>
        /// Loads the select parameter.
        /// </summary>
        private async Task LoadSelectedParameter(ParameterGroupListItem selectedParameter = null)
        {
            // The list is disabled while an editor opens, so a second tap cannot start another
            // navigation.
            this.IsParameterListEnabled = false;
            await this.ShowSelectedItemPage(null, selectedParameter);
            this.IsParameterListEnabled = true;
            // Clearing the selection lets the same row be tapped again. isFirstTap is still false
            // at this point, so clearing it does not start another load.
            this.SelectedParameterGroup = null;
            this.isFirstTap = true;
        }

        /// <summary>
        /// Called when [item appearing].
        /// </summary>
        /// <param name="parameterItem">The connectedDrive.</param>
        private void OnItemAppearing(ParameterGroupListItem parameterItem)
        {
            if (this.ParameterGroupModel != null
                && this.GetParameterGroupModelAddressList().Find(obj => obj.Equals(parameterItem.Address)) == null)
            {
                this.GetParameterGroupModelAddressList().Add(parameterItem.Address);
            }
        }

        /// <summary>
        /// Called when [item disappearing].
        /// </summary>
        /// <param name="parameterItem">The connectedDrive.</param>
        private void OnItemDisappearing(ParameterGroupListItem parameterItem)
        {
            // This also removes the fixed "2040:0" entry if a row with that address leaves the
            // screen.
            if (this.ParameterGroupModel?.AddressList != null && this.GetParameterGroupModelAddressList().Find(obj => obj.Equals(parameterItem.Address)) != null)
            {
                this.GetParameterGroupModelAddressList().Remove(parameterItem.Address);
            }
        }

        /// <summary>
        /// Called when [select parameter].
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private async void OnSelectParameter(object parameter)
        {
            // Taps whose parameter is not a list item are ignored. Because the method is async
            // void, its caller cannot observe completion.
            if (parameter is ParameterGroupListItem selectedItem)
            {
                await this.LoadSelectedParameter(selectedItem);
            }
        }

        /// <summary>
        /// The on search
        /// </summary>
        private void OnSearch()
        {
            if (!string.IsNullOrEmpty(this.SearchText))
            {
                // Matching is case-insensitive and ignores surrounding spaces, and it matches any
                // substring of address, name or sub-name. Any of those fields being null would
                // throw.
                var valueToSearch = this.SearchText.ToLower().Trim();
                var searchResult = this.GetParameterGroupModelList().Where(i => i.LabelAddress.ToLower().Contains(valueToSearch) || i.LabelParameterName.ToLower().Contains(valueToSearch)
                || i.LabelParameterSubName.ToLower().Contains(valueToSearch)).ToList();
                this.ParameterGroupList = searchResult;
                // Count shown as matches over total, for example 3 of 120 gives "3/120".
                this.ResultCount = searchResult.Count().ToString() + "/" + this.GetParameterGroupModelList().Count.ToString();
            }
            else
            {
                // Empty or null text restores the model's list. Whether that is this group only or
                // every group depends on which load ran last.
                this.ParameterGroupList = this.ParameterGroupModel.ParameterGroupList;
                this.ResultCount = this.GetParameterGroupModelList().Count.ToString() + "/" + this.GetParameterGroupModelList().Count.ToString();
            }
        }
    }
}
