/*
 * Drives a page that lists the child groups of the current drive submenu and, in search mode, a
 * filterable list of parameters that is refreshed while polling runs. Group lists and value
 * updates arrive as MessagingCenter messages; the constructor and OnAppearing subscribe to them,
 * and tapping an item or closing search unsubscribes. Tapping a group either opens another page of
 * this kind, when that submenu has children, or builds a parameter model and opens the parameter
 * group page. A shared ParameterGroupViewModel holds the full parameter list and the list of
 * visible addresses, which OnItemAppearing, OnItemDisappearing and UpdateParameterAddressList keep
 * in step with the list view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Plugin.Connectivity;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// Parameter group list view model.
    /// </summary>
    internal class ParameterListSubGroupViewModel : SmartKeyPadBaseModel, IDisposable
    {
        /// <summary>
        /// The submenu this page shows. OnAppearing copies it into
        /// ParameterGroupListModel.CurrentSubmenu, and Navigate passes it on to the next page.
        /// </summary>
        public SubMenu SubMenu { get; set; }

        public delegate void StartPolling(PollingType type);
        public StartPolling Polling;

        #region Private variables

        private ParameterGroupListModel parameterListGroupModel;
        private GroupListItemModel selectedList;
        /// <summary>
        /// Helper that owns the full parameter list, the visible-address list and the real-time
        /// listener. Every search, refresh and item page goes through it.
        /// </summary>
        private ParameterGroupViewModel parameterSubGroupListModel;
        private ParameterGroupListItem selectedParameterGroup;
        private bool isSaveVisible;
        private string searchText;
        private string resultCount;
        /// <summary>
        /// Lets one tap start only one navigation. OnAppearing sets it to true, and the
        /// SelectedList setter clears it before navigating.
        /// </summary>
        private bool isFirstTap;
        /// <summary>
        /// Set when the display type changes while search mode is on. The next OnAppearing reads
        /// it, rebuilds the shown list and clears it.
        /// </summary>
        private bool isParameterDisplayTypeUpdated;
        private bool isSourceModified;
        private INavigation navigation;
        private string labelListHeaderText;
        private IList<GroupListItemModel> parameterGroupList;
        private IList<ParameterGroupListItem> parameterSubGroupModelList;
        private bool isParameterGroupNavigated;
        #endregion

        #region Public Variables

        public bool IsBackVisible { get; set; } = true;

        /// <summary>
        /// Index of the parent group. OnAppearing passes it to GetParameterList, and Navigate
        /// passes it on as the submenu index.
        /// </summary>
        private string selectedGroupIndex = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// Wires the commands and creates the helper with group index "All". It then subscribes to
        /// the same four messages that SubscribeParameterDataListener later subscribes to again
        /// after unsubscribing first.
        /// </summary>
        public ParameterListSubGroupViewModel(INavigation navigation)
        {
            this.navigation = navigation;

            BackCommand = new Command(OnBack);
            AppearingCommand = new Command(OnAppearing);
            DisappearingCommand = new Command(OnDisappearing);
            MenuCommand = new Command(OnMenuCommand);
            CloseCommand = new Command(OnClose);
            SearchCommand = new Command(OnSearch);
            UpdateSearchCommand = new Command(OnUpdateSearch);
            ItemAppearingCommand = new Command<ParameterGroupListItem>(OnItemAppearing);
            ItemDisappearingCommand = new Command<ParameterGroupListItem>(OnItemDisappearing);
            SelectParameterCommand = new Command<object>(OnSelectParameter);

            parameterSubGroupListModel = new ParameterGroupViewModel
            {
                SelectedGroupIndex = "All"
            };

            // Subscribe the Event
            MessagingCenter.Subscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE", OnUpdateSingleParameterValue);
            // "UPDATED_ALL_PARAMETER_LIST" is taken from both ParameterGroupModel and DriveService
            // senders. UpdateParameterList is generic, so one handler serves both.
            MessagingCenter.Subscribe<DriveService, ParameterGroupListModel>(this, "UPDATE_PARAMETER_SUB_LIST_PAGE", OnUpdateParameterListPage);
            MessagingCenter.Subscribe<ParameterGroupModel>(this, "UPDATED_ALL_PARAMETER_LIST", UpdateParameterList);
            MessagingCenter.Subscribe<DriveService>(this, "UPDATED_ALL_PARAMETER_LIST", UpdateParameterList);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Setting the index also sets the list header. It uses the current submenu's name when one
        /// is set, and otherwise looks up the drive's top menu.
        /// </summary>
        public string SelectedGroupIndex
        {
            get { return selectedGroupIndex; }
            set
            {
                selectedGroupIndex = value;


                if (ParameterGroupListModel.CurrentSubmenu == null)
                {
                    // Find returns null when no submenu has this index, and ?. then sets the
                    // header to null instead of throwing.
                    SubMenu subMenu = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.MenuList.subMenu.Find(obj => obj.Index.Equals(selectedGroupIndex));
                    LabelListHeaderText = subMenu?.Name.InnerValue;
                }
                else
                {
                    // While a submenu is current, the header follows that submenu and the new
                    // index is only stored, not looked up.
                    SubMenu subMenu = ParameterGroupListModel.CurrentSubmenu;
                    LabelListHeaderText = subMenu?.Name.InnerValue;
                }
            }
        }

        public string LabelListHeaderText
        {
            get => labelListHeaderText;
            set => ChangeAndNotify(ref labelListHeaderText, value);
        }

        public bool IsSearchActive { get; set; }

        /// <summary>
        /// Flipped after each list refresh in UpdateParameterList, so its value changes on every
        /// refresh and the view gets a notification each time.
        /// </summary>
        public bool IsSourceModified
        {
            get { return isSourceModified; }
            set => ChangeAndNotify(ref isSourceModified, value);
        }

        /// <summary>
        /// Set when a group row is tapped. Only the first non-null value after OnAppearing does
        /// anything: it drops the list listeners, moves CurrentSubmenu one level down to the tapped
        /// child and opens the next page. Setting null, as OnAppearing and Navigate do, only
        /// notifies.
        /// </summary>
        public GroupListItemModel SelectedList
        {
            get => selectedList;
            set
            {
                ChangeAndNotify(ref selectedList, value);

                if (selectedList != null && isFirstTap == true)
                {
                    isFirstTap = false;

                    // Set flag item navigated
                    isParameterGroupNavigated = true;

                    // Unsubscribe message center
                    UnsubscribeParameterListListener();

                    MessagingCenter.Unsubscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE");

                    // Select the item index
                    int indexSelectedList = Convert.ToInt32(selectedList.Index);

                    // Find the item based on index
                    SubMenu subMenu = ParameterGroupListModel.CurrentSubmenu.subMenus.FirstOrDefault(x => Convert.ToInt32(x.Index) == indexSelectedList);

                    if (subMenu != null)
                    {
                        // CurrentSubmenu now points one level deeper, so the next page and its
                        // header see the tapped submenu.
                        ParameterGroupListModel.CurrentSubmenu = subMenu;
                    }

                    // A submenu with children opens another sub-group page, given the tapped index
                    // and submenu. A leaf goes to the parameter list through Navigate.
                    if (subMenu.subMenus != null && subMenu.subMenus.Count > 0)
                    {
                        List<object> items = new List<object>
                        {
                            selectedList.Index,
                            subMenu
                        };

                        DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterSubGroup, navigation, items);
                    }
                    else
                    {
                        Navigate(selectedList.Index);
                    }
                }
            }
        }
        public string SearchText
        {
            get => searchText;
            set => ChangeAndNotify(ref searchText, value);
        }

        /// <summary>
        /// Shown as "matches/total"; for example "3/40" when three of forty parameters match the
        /// search.
        /// </summary>
        public string ResultCount
        {
            get => resultCount;
            set => ChangeAndNotify(ref resultCount, value);
        }

        private bool isTitleVisible = true;

        public bool IsTitleVisible
        {
            get => isTitleVisible;
            set => ChangeAndNotify(ref isTitleVisible, value);
        }

        private bool isParameterGroupVisible = true;
        public bool IsParameterGroupVisible
        {
            get => isParameterGroupVisible;
            set => ChangeAndNotify(ref isParameterGroupVisible, value);
        }

        private bool isSaveEnabled = true;

        private bool isParameterGroupEnabled = true;
        public bool IsParameterGroupEnabled
        {
            get => isParameterGroupEnabled;
            set => ChangeAndNotify(ref isParameterGroupEnabled, value);
        }

        public bool IsSaveVisible => false;

        public bool IsMenuVisible => false;

        /// <summary>
        /// Picking a parameter starts LoadSelectedItemPage without waiting for it. That method sets
        /// this property back to null afterwards, so the same item can be picked again.
        /// </summary>
        public ParameterGroupListItem SelectedParameterGroup
        {
            get => selectedParameterGroup;
            set
            {
                ChangeAndNotify(ref selectedParameterGroup, value);

                if (selectedParameterGroup != null)
                {
                    _ = LoadSelectedItemPage();
                }
            }
        }
        #endregion

        #region Command
        public ICommand AppearingCommand { get; }
        public ICommand DisappearingCommand { get; }
        public ICommand MenuCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand SearchCommand { get; }
        public ICommand UpdateSearchCommand { get; }
        public ICommand ItemAppearingCommand { get; }
        public ICommand ItemDisappearingCommand { get; }
        public ICommand SelectParameterCommand { get; }
        #endregion

        #region Method
        public void Dispose()
        {
        }

        /// <summary>
        /// LoadSelectedItemPage()
        /// </summary>
        /// <param name="selectedParameter"></param>
        private async System.Threading.Tasks.Task LoadSelectedItemPage(ParameterGroupListItem selectedParameter = null)
        {
            if (selectedParameter == null)
            {
                selectedParameter = SelectedParameterGroup;
            }

            if (selectedParameter != null)
            {
                IsParameterGroupEnabled = false;

                // Show the selected item page
                await parameterSubGroupListModel.ShowSelectedItemPage(navigation, selectedParameter);

                IsParameterGroupEnabled = true;
                SelectedParameterGroup = null;
            }
        }

        /// <summary>
        /// OnAppearing()
        /// </summary>
        /// 
        private void OnAppearing()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                SubscribeParameterDataListener();

                // Re-arms the one-tap guard and clears the old selection, so the list can be
                // tapped again after returning from a deeper page.
                isFirstTap = true;
                SelectedList = null;

                // Set main submenu value
                ParameterGroupListModel.CurrentSubmenu = SubMenu;

                // Get parameter group list
                GetParameterList(SelectedGroupIndex);

                // Subscribe real time events
                parameterSubGroupListModel?.SubscribeParameterListListener();

                // Outside search mode the display-type listener is dropped and the helper reloads
                // the full parameter list.
                if (IsTitleVisible)
                {
                    MessagingCenter.Unsubscribe<SettingParameterDisplayViewModel>(this, "UPDATE_PARAMETER_DISPLAY_TYPE");
                    parameterSubGroupListModel.GetAllParameterList();
                }

                // If the display type changed while another page was shown, the shown list is
                // rebuilt, and the current search filter is applied again when there is one.
                if (isParameterDisplayTypeUpdated == true)
                {
                    if (!string.IsNullOrEmpty(SearchText))
                    {

                        // Find the string and display the matching ones
                        string valueToSearch = SearchText.ToLower().Trim();

                        // Case-insensitive substring match on address, name or sub-name; for
                        // example "acc" matches a parameter named "Accel Time".
                        var foundItems = parameterSubGroupListModel.GetParameterGroupModelList().Where(i => ((i.LabelAddress.ToLower().Contains(valueToSearch) || i.LabelParameterName.ToLower().Contains(valueToSearch)) || i.LabelParameterSubName.ToLower().Contains(valueToSearch))).ToList();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ParameterGroupModelList = foundItems;
                            ResultCount = foundItems.Count().ToString() + "/" + parameterSubGroupListModel.GetParameterGroupModelList().Count.ToString();
                        });
                    }
                    else
                    {
                        ParameterGroupModelList = parameterSubGroupListModel.GetParameterGroupModelList();
                    }

                    isParameterDisplayTypeUpdated = false;
                }


            });

            if (IsTitleVisible == false)
            {
                // Start polling
                StartsPolling();
            }
        }

        /// <summary>
        /// OnDisappearing()
        /// </summary>
        private void OnDisappearing()
        {
            // Unsubscribe real time events
            parameterSubGroupListModel?.UnsubscribeParameterListListener();
        }

        /// <summary>
        /// OnMenuCommand()
        /// </summary>
        private void OnMenuCommand()
        {
            // Setting IsPresented to false first means the following assignment of true is a
            // change, even when the menu was already presented.
            if (ApplicationUtility.IsPresented)
            {
                ApplicationUtility.IsPresented = false;
            }
            ApplicationUtility.IsMenuClicked = true;
            ApplicationUtility.IsPresented = true;
        }

        /// <summary>
        /// OnBack()
        /// </summary>
        private void OnBack()
        {
            navigation.PopModalAsync();
        }

        /// <summary>
        /// OnItemAppearing()
        /// </summary>
        /// 
        private void OnItemAppearing(ParameterGroupListItem parameterItem)
        {
            if (parameterSubGroupListModel.ParameterGroupModel != null && parameterItem != null)
            {
                // Check address present in list, otherwise add to the list
                if (parameterSubGroupListModel.GetParameterGroupModelAddressList().Find(obj => obj.Equals(parameterItem.Address)) == null)
                {
                    parameterSubGroupListModel.GetParameterGroupModelAddressList().Add(parameterItem.Address);
                }
            }
        }

        /// <summary>
        /// OnItemDisappearing()
        /// </summary>
        /// 
        private void OnItemDisappearing(ParameterGroupListItem parameterItem)
        {
            // Remove the item from the address
            if (parameterItem != null 
                && parameterSubGroupListModel.ParameterGroupModel != null 
                && parameterSubGroupListModel.GetParameterGroupModelAddressList() != null 
                && parameterSubGroupListModel.GetParameterGroupModelAddressList().Find(obj => obj.Equals(parameterItem.Address)) != null)
            {
                parameterSubGroupListModel.GetParameterGroupModelAddressList().Remove(parameterItem.Address);
            }
        }

        /// <summary>
        /// Stops the list-refresh messages before opening the parameter page. Unlike the
        /// SelectedParameterGroup path, this one awaits the page load.
        /// </summary>
        private async void OnSelectParameter(object parameter)
        {
            ParameterGroupListItem selectedParameter = parameter as ParameterGroupListItem;

            if (selectedParameter != null)
            {
                // Unsubscribe real time events
                UnsubscribeParameterListListener();

                // Load the parameter page
                await LoadSelectedItemPage(selectedParameter);
            }
        }

        /// <summary>
        /// Leaves search mode. It drops the listeners, shows the title and groups again, clears the
        /// search, restores the full list and turns off diagnosis-data polling in DriveService.
        /// </summary>
        private void OnClose()
        {
            // Unsubscribe real time events
            UnsubscribeParameterListListener();

            MessagingCenter.Unsubscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE");
            MessagingCenter.Unsubscribe<SettingParameterDisplayViewModel>(this, "UPDATE_PARAMETER_DISPLAY_TYPE");

            IsTitleVisible = true;
            IsParameterGroupVisible = true;

            SearchText = string.Empty;
            ParameterGroupModelList = parameterSubGroupListModel.GetParameterGroupModelList();

            ShouldPollForDiagnosisData(false);
        }

        /// <summary>
        /// An empty search shows every parameter with the count "N/N". Otherwise the filter runs on
        /// the calling thread, and only the list and count are assigned on the main thread.
        /// </summary>
        private void OnSearch()
        {
            if (!string.IsNullOrEmpty(SearchText))
            {
                IsSearchActive = true;

                // Find the string and display the matching ones
                string valueToSearch = SearchText.ToLower().Trim();

                var foundItems = parameterSubGroupListModel.GetParameterGroupModelList().Where(i => ((i.LabelAddress.ToLower().Contains(valueToSearch) || i.LabelParameterName.ToLower().Contains(valueToSearch)) || i.LabelParameterSubName.ToLower().Contains(valueToSearch))).ToList();

                Device.BeginInvokeOnMainThread(() =>
                               {
                                   ParameterGroupModelList = foundItems;
                                   ResultCount = foundItems.Count().ToString() + "/" + parameterSubGroupListModel.GetParameterGroupModelList().Count.ToString();
                               });
            }
            else
            {
                ParameterGroupModelList = parameterSubGroupListModel.GetParameterGroupModelList();
                ResultCount = parameterSubGroupListModel.GetParameterGroupModelList().Count.ToString() + "/" + parameterSubGroupListModel.GetParameterGroupModelList().Count.ToString();
            }
        }

        /// <summary>
        /// Enters search mode. It subscribes to data and display-type messages, starts polling,
        /// hides the title and groups, and shows the full list with the count "N/N".
        /// </summary>
        private void OnUpdateSearch()
        {
            SubscribeParameterDataListener();

            #region Search
            // Subscribe the event
            MessagingCenter.Subscribe<SettingParameterDisplayViewModel>(this, "UPDATE_PARAMETER_DISPLAY_TYPE", sender =>
            {
                OnUpdateParameterDisplayType();
            });

            // Restart the polling
            StartsPolling();

            IsTitleVisible = false;
            IsParameterGroupVisible = false;

            ResultCount = parameterSubGroupListModel.GetParameterGroupModelList().Count.ToString() + "/" + parameterSubGroupListModel.GetParameterGroupModelList().Count.ToString();

            // Set the value to list view
            ParameterGroupModelList = parameterSubGroupListModel.GetParameterGroupModelList();

            // Update the parameter items
            if (Device.RuntimePlatform == "Android")
            {
                // On Android the visible-address list is filled from the top of the list, covering
                // ParameterDefaultVisibleItemCount rows plus one.
                UpdateParameterAddressList(0, ApplicationUtility.ParameterDefaultVisibleItemCount);
            }

            #endregion
        }

        /// <summary>
        /// SubscribeParameterDataListener().
        /// </summary>
        private void SubscribeParameterDataListener()
        {
            // Unsubscribing first means repeated calls from OnAppearing and OnUpdateSearch, after
            // the constructor's own subscriptions, do not register the same handler twice.
            UnsubscribeParameterListListener();

            // Unsubscribe line
            MessagingCenter.Unsubscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE");

            // Subscribe the Event
            MessagingCenter.Subscribe<ParameterGroupModel>(this, "UPDATED_SINGLE_PARAMETER_VALUE", OnUpdateSingleParameterValue);
            MessagingCenter.Subscribe<DriveService, ParameterGroupListModel>(this, "UPDATE_PARAMETER_SUB_LIST_PAGE", OnUpdateParameterListPage);
            MessagingCenter.Subscribe<ParameterGroupModel>(this, "UPDATED_ALL_PARAMETER_LIST", UpdateParameterList);
            MessagingCenter.Subscribe<DriveService>(this, "UPDATED_ALL_PARAMETER_LIST", UpdateParameterList);
        }

        /// <summary>
        /// OnUpdateParameterDisplayType()
        /// </summary>
        private void OnUpdateParameterDisplayType()
        {
            // Only records the change; OnAppearing acts on it later.
            isParameterDisplayTypeUpdated = true;
        }

        /// <summary>
        /// OnUpdateParameterListPage()
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void OnUpdateParameterListPage(DriveService sender, ParameterGroupListModel value)
        {
            // Keeps the drive's group list model and publishes its groups to the bound list.
            parameterListGroupModel = value;
            ParameterGroupList = parameterListGroupModel.ParameterGroupList;
        }

        /// <summary>
        /// OnUpdateSingleParameterValue()
        /// </summary>
        /// <param name="groupModel"></param>
        private void OnUpdateSingleParameterValue(ParameterGroupModel groupModel)
        {
            // A single changed value refreshes the whole shown list, the same as a full-list
            // update.
            UpdateParameterList(groupModel);
        }

        /// <summary>
        /// UpdateParameterList()
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sender"></param>
        private void UpdateParameterList<T>(T sender)
        {
            // If current page was not parameter group page then we nothing to do
            if (IsTitleVisible == false)
            {
                // If search is empty then we can update whole list
                if (string.IsNullOrWhiteSpace(SearchText))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Update the list
                        ParameterGroupModelList = parameterSubGroupListModel.GetParameterGroupModelList();
                        ResultCount = parameterSubGroupListModel.GetParameterGroupModelList().Count.ToString() + "/" + parameterSubGroupListModel.GetParameterGroupModelList().Count.ToString();

                        IsSourceModified = !IsSourceModified;
                    });
                }
                else
                {
                    // Find the string and display the matching ones
                    string valueToSearch = SearchText.ToLower().Trim();

                    var foundItems = parameterSubGroupListModel.GetParameterGroupModelList().Where(i => ((i.LabelAddress.ToLower().Contains(valueToSearch) || i.LabelParameterName.ToLower().Contains(valueToSearch)) || i.LabelParameterSubName.ToLower().Contains(valueToSearch))).ToList();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Update the list
                        ParameterGroupModelList = foundItems;
                        ResultCount = foundItems.Count().ToString() + "/" + parameterSubGroupListModel.GetParameterGroupModelList().Count.ToString();

                        IsSourceModified = !IsSourceModified;
                    });
                }
            }
        }

        /// <summary>
        /// UpdateParameterAddressList()
        /// </summary>
        /// <param name="firstIndex"></param>
        /// <param name="totalItemCount"></param>
        public void UpdateParameterAddressList(int firstIndex, int totalItemCount)
        {
            if (parameterSubGroupListModel.ParameterGroupModel != null)
            {
                // Clear current items
                parameterSubGroupListModel.GetParameterGroupModelAddressList().Clear();

                // A fixed address entry always goes first, ahead of the rows. The duplicate check
                // in the loop keeps a row with the same address from adding it a second time.
                parameterSubGroupListModel.GetParameterGroupModelAddressList().Add("2040" + ':' + "0");

                // Reset index
                int lastIndex = Math.Min((firstIndex + totalItemCount), ParameterGroupModelList.Count - 1);

                // Adjust first item to seen last few page items
                if (lastIndex == ParameterGroupModelList.Count - 1)
                {
                    firstIndex = (lastIndex - totalItemCount < 0) ? 0 : lastIndex - totalItemCount;
                }

                for (int i = firstIndex; i <= lastIndex; ++i)
                {
                    var parameterItem = ParameterGroupModelList[i];

                    if (parameterSubGroupListModel.GetParameterGroupModelAddressList().Find(obj => obj.Equals(parameterItem.Address)) == null)
                    {
                        parameterSubGroupListModel.GetParameterGroupModelAddressList().Add(parameterItem.Address);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the three list messages but not the single-value one, which callers unsubscribe
        /// separately. Failures are logged rather than thrown.
        /// </summary>
        public void UnsubscribeParameterListListener()
        {
            try
            {
                MessagingCenter.Unsubscribe<DriveService, ParameterGroupListModel>(this, "UPDATE_PARAMETER_SUB_LIST_PAGE");
                MessagingCenter.Unsubscribe<ParameterGroupModel>(this, "UPDATED_ALL_PARAMETER_LIST");
                MessagingCenter.Unsubscribe<DriveService>(this, "UPDATED_ALL_PARAMETER_LIST");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "UnsubscribeParameterListListener", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\PresentationLayer\\ViewModel\\ParameterListSubGroupViewModel.cs", 700);
            }
        }


        /// <summary>
        /// Navigate()
        /// </summary>
        /// <param name="selectedSubGroupIndex"></param>
        /// 
        private async System.Threading.Tasks.Task Navigate(string selectedSubGroupIndex)
        {
            // Set the parameter list values
            ParameterGroupModel parameterSubGroupModel = new ParameterGroupModel();
            SetParameterListValues(parameterSubGroupModel, SelectedGroupIndex, selectedSubGroupIndex, false);

            // Create a new list view and navigate
            List<object> items = new List<object>
            {
                parameterSubGroupModel,
                SelectedGroupIndex,
                selectedSubGroupIndex,
                SubMenu
            };

            await DependencyService.Get<IController>().Services[typeof(ParameterListPage)].CreateView(ViewType.ParameterGroup, navigation, items);

            // Setting null does not start another navigation, because the setter only acts on a
            // non-null value. isFirstTap stays false until OnAppearing re-arms it.
            SelectedList = null;
            isFirstTap = false;
        }

        public void SetParameterListValues(ParameterGroupModel parameterSubGroupModel, string subMenuIndex, string subSubMenuIndex, bool isGetAllObjects)
        {
            // Passes the model and both indices straight to DriveService.
            DriveService.DriveServiceInstance.SetParameterListValues(parameterSubGroupModel, subMenuIndex, subSubMenuIndex, false);
        }

        public IList<GroupListItemModel> ParameterGroupList
        {
            get => parameterGroupList;
            set => ChangeAndNotify(ref parameterGroupList, value);
        }

        /// <summary>
        /// The list bound in search mode. The code shown replaces it whole, with either the full or
        /// the filtered list, rather than editing it, so each refresh goes through ChangeAndNotify.
        /// </summary>
        public IList<ParameterGroupListItem> ParameterGroupModelList
        {
            get => parameterSubGroupModelList;
            set => ChangeAndNotify(ref parameterSubGroupModelList, value);
        }
        #endregion

        public void GetParameterList(string selectedIndex)
        {
            // Get particular parameter group page detail
            try
            {
                // Failures are logged, not thrown, so a caller such as OnAppearing's background
                // task keeps running.
                DriveService.DriveServiceInstance.GetParameterGroupList(selectedIndex);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetParameterList", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\PresentationLayer\\ViewModel\\ParameterListSubGroupViewModel.cs", 841);
            }
        }


        public void StartsPolling()
        {
            // Asks the platform device manager to poll for parameter-list data.
            DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.ParameterList);
        }

        public void ShouldPollForDiagnosisData(bool value)
        {
            // Sets DriveService's diagnosis-data polling flag; OnClose turns it off.
            DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = value;
        }
    }
}
