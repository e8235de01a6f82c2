/*
 * Drives the logbook page of the diagnosis carousel. It shows logbook entries pushed by
 * DriveService, shows a status text while they load or when they are unavailable, and opens a
 * cause page for a tapped entry. The constructor subscribes to three MessagingCenter
 * notifications: a full LogBookModel collection and a single LogBookModel, both on
 * "UPDATE_DIAGNOSIS_PAGE", and a uint log file version. Pull-to-refresh sets IsRefreshing and
 * marks the logbook transaction inactive, and the next logbook update clears IsRefreshing. Dispose
 * removes all three subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using Xamarin.Forms;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.UI;
using Xamarin.Forms.Internals;
using System.Windows.Input;
using SmartKeyPad.Utility;
using SmartKeyPad.Util;

namespace SmartKeyPad.ViewModel
{
    public class LogBookViewModel : CarouselViewModelBase
    {
        #region Private Members
        private INavigation navigation;
        
        private ObservableCollection<LogBookModel> logBookCollection;
        private LogBookModel logBookSelectedItem;

        private ICommand logbookItemTappedCommand;
        private ICommand commandResetError;

        /// <summary>
        /// The page starts with the reading notice visible and the list hidden, until the first
        /// update or version message changes them.
        /// </summary>
        private string infoTextOnScreen = LocalisedString.TXT_READING_LOGBOOK;

        private bool isInfoTextVisible = true;

        private bool isLogbookVisible;

        private bool isRefreshing;

        public bool isPullToRefreshEnabled;

        private bool supportPullToRefresh;

        private ICommand refreshCommand;



        #endregion

        #region Constructor
        public LogBookViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            // Created empty so that OnUpdateLogbookPage can read Count before any full collection
            // has arrived.
            logBookCollection = new ObservableCollection<LogBookModel>();
            LogBookItemTappedCommand = new Command(OnLogbookItemTapped);

            CommandResetError = new Command(OnCommandResetError);
            SubscribeLogbookDataListener();
            refreshCommand = new Command(RefreshListView);
        }

        /// <summary>
        /// Pull-to-refresh handler: it sets IsRefreshing and sets the static
        /// LogBookModel.LogbookTransact to InActive. IsRefreshing is reset in OnUpdateLogbookPage
        /// on the next logbook message of either type.
        /// </summary>
        private async void RefreshListView()
        {
            IsRefreshing = true;
            LogBookModel.LogbookTransact = LogbookTransact.InActive;
        }
        public bool IsRefreshing
        {
            get
            {
                return isRefreshing;
            }
            set
            {
                // Raises the notification on every assignment, even when the value does not
                // change.
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }


        public bool IsPullToRefreshEnabled
        {
            get
            {
                return isPullToRefreshEnabled;
            }
            set
            {
                isPullToRefreshEnabled = value;
                OnPropertyChanged("IsPullToRefreshEnabled");
            }
        }

        public bool SupportPullToRefresh
        {
            get
            {
                return supportPullToRefresh;
            }
            set
            {
                // Also copies the value into IsPullToRefreshEnabled, which raises its change
                // notification; SupportPullToRefresh itself raises none.
                supportPullToRefresh = value;
                this.IsPullToRefreshEnabled = supportPullToRefresh;
            }
        }
        public ICommand RefreshCommand
        {
            get
            {
                return refreshCommand;
            }
        }
        #endregion

        #region Properties

        public override CarouselViewType CarouselViewType
        {
            get
            {
                return CarouselViewType.LogBook;
            }
        }

        public override PollingType PollingType
        {
            get
            {
                return PollingType.Logbook;
            }
        }

        public ObservableCollection<LogBookModel> LogBookCollection
        {
            get
            {
                return logBookCollection;
            }
            set
            {
                ChangeAndNotify(ref logBookCollection, value, nameof(LogBookCollection));
            }
        }

        public LogBookModel LogBookSelectedItem
        {
            get
            {
                return logBookSelectedItem;
            }
            set
            {
                ChangeAndNotify(ref logBookSelectedItem, value, nameof(LogBookSelectedItem));
            }
        }

        public ICommand LogBookItemTappedCommand
        {
            get
            {
                return logbookItemTappedCommand;
            }
            set
            {
                ChangeAndNotify(ref logbookItemTappedCommand, value, nameof(LogBookItemTappedCommand));
            }
        }

        public ICommand CommandResetError
        {
            get
            {
                return commandResetError;
            }
            set
            {
                ChangeAndNotify(ref commandResetError, value, nameof(CommandResetError));
            }
        }
        public string InfoTextOnScreen
        {
            get
            {
                return infoTextOnScreen;
            }
            set
            {
                ChangeAndNotify(ref infoTextOnScreen, value, "InfoTextOnScreen");
            }
        }
        public bool IsInfoTextVisible
        {
            get
            {
                return isInfoTextVisible;
            }
            set
            {
                ChangeAndNotify(ref isInfoTextVisible, value, "IsInfoTextVisible");
            }
        }
        public bool IsLogbookVisible
        {
            get
            {
                return isLogbookVisible;
            }
            set
            {
                ChangeAndNotify(ref isLogbookVisible, value, "IsLogbookVisible");
            }
        }
        #endregion

        #region Private Methods

        public async void NavigateToLogBookCausePage(LogBookModel logBookModel)
        {
            try
            {
                // Error hints are looked up for the connected drive's product type. Any exception
                // in the lookup or in opening the view is caught and only logged.
                ErrorHint errorHints = PackageManagerService.SharedInstance.GetErrorHints(DriveService.DriveServiceInstance.ConnectedDrive.ProductType);

                if (errorHints != null)
                {
                    // Find returns null when no hint has an ErrorNumber equal to the entry's
                    // FailureCode; in that case nothing happens and no cause page opens.
                    Error errorDetail = errorHints.ErrorHints.ErrorHintList.Find(errorHint => errorHint.ErrorNumber.Equals(logBookModel.FailureCode));

                    if (errorDetail != null)
                    {
                        // The cause view receives the failure code and the reason as a two-item
                        // list, in that order.
                        var LogbookActionParam = new List<object>() { logBookModel.FailureCode, logBookModel.FailureReason };
                        await DependencyService.Get<IController>().Services[typeof(DiagnosisPage)].CreateView(ViewType.DiagnosisLogbookCause, navigation, LogbookActionParam);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "NavigateToLogBookCausePage", @"C:\NewProjects\SKA - 1.9.3\SmartKeyPad\PresentationLayer\ViewModel\LogBookViewModel.cs", 232);
            }
        }

        public void UnsubscribeLogbookDataListener()
        {
            try
            {
                // Each unsubscribe repeats the type arguments of its subscribe call, since
                // MessagingCenter keys subscriptions by message name, sender type and argument
                // type.
                Xamarin.Forms.MessagingCenter.Unsubscribe<DriveService, LogBookModel>(this, "UPDATE_DIAGNOSIS_PAGE");
                Xamarin.Forms.MessagingCenter.Unsubscribe<DriveService, ObservableCollection<LogBookModel>>(this, "UPDATE_DIAGNOSIS_PAGE");
                Xamarin.Forms.MessagingCenter.Unsubscribe<DriveService, uint>(this, "EVENT_NOTIFIER_LOG_FILE_VERSION_GREATER");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "UnsubscribeLogbookDataListener", @"C:\NewProjects\SKA - 1.9.3\SmartKeyPad\PresentationLayer\ViewModel\LogBookViewModel.cs", 251);
            }
        }

        public void SubscribeLogbookDataListener()
        {
            try
            {
                // Both UPDATE_DIAGNOSIS_PAGE subscriptions share one handler, which tells the
                // payloads apart by type: a full collection or a single entry.
                Xamarin.Forms.MessagingCenter.Subscribe<DriveService, LogBookModel>(this, "UPDATE_DIAGNOSIS_PAGE", OnUpdateLogbookPage);
                Xamarin.Forms.MessagingCenter.Subscribe<DriveService, ObservableCollection<LogBookModel>>(this, "UPDATE_DIAGNOSIS_PAGE", OnUpdateLogbookPage);
                Xamarin.Forms.MessagingCenter.Subscribe<DriveService, uint>(this, "EVENT_NOTIFIER_LOG_FILE_VERSION_GREATER", OnUpdateLogBookFileVersion);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "SubscribeLogbookDataListener", @"C:\NewProjects\SKA - 1.9.3\SmartKeyPad\PresentationLayer\ViewModel\LogBookViewModel.cs", 270);
            }
        }
        #endregion
        public override void Dispose()
        {
            UnsubscribeLogbookDataListener();
        }
        private void OnLogbookItemTapped(object sender)
        {
            if (sender != null)
            {
                // The command parameter must be an ItemTappedEventArgs whose Item is a
                // LogBookModel; any other non-null parameter throws at the cast.
                ItemTappedEventArgs litem = (ItemTappedEventArgs)sender;
                // The tapped entry becomes LogBookSelectedItem before the cause page lookup runs.
                LogBookSelectedItem = (LogBookModel)litem.Item;
                NavigateToLogBookCausePage(LogBookSelectedItem);
            }
        }

        private async void OnCommandResetError(object sender)
        {
            await DependencyService.Get<IDeviceManager>().ResetError();
        }

        private void OnUpdateLogbookPage(DriveService sender, object value)
        {
            if (value is ObservableCollection<LogBookModel>)
            {
                // A full collection replaces the list. A non-empty one shows the list and hides
                // the info text; an empty one hides the list and shows the unavailable notice.
                LogBookCollection = (ObservableCollection<LogBookModel>)Convert.ChangeType(value, typeof(ObservableCollection<LogBookModel>));
                if (LogBookCollection.Count > 0)
                {
                    IsInfoTextVisible = false;
                    IsLogbookVisible = true;
                }
                else
                {
                    IsInfoTextVisible = true;
                    InfoTextOnScreen = LocalisedString.TXT_LOGBOOK_UNAVAILABLE;

                    IsLogbookVisible = false;
                }
            }
            else if (value is LogBookModel)
            {
                // A single entry only updates the notice: in simulation the logbook is reported
                // unavailable, otherwise the reading notice is shown while no entries are held
                // yet. The entry itself is not added to LogBookCollection.
                if (ApplicationUtility.IsSimulationInProgress)
                {
                    IsInfoTextVisible = true;
                    InfoTextOnScreen = LocalisedString.TXT_LOGBOOK_UNAVAILABLE;
                }
                else if (LogBookCollection.Count <= 0)
                {
                    IsInfoTextVisible = true;
                    InfoTextOnScreen = LocalisedString.TXT_READING_LOGBOOK;
                }
            }
            // Any logbook update of either type ends a pending pull-to-refresh.
            if (IsRefreshing)
            {
                IsRefreshing = false;
            }
        }

        private void OnUpdateLogBookFileVersion(DriveService sender, uint value)
        {
            // Versions above 0x1001 are reported as unsupported, with the version written in
            // hexadecimal into the text. Versions of 0x1001 and below hide the notice and show the
            // list, even if no entries have arrived yet.
            if (value > 0x1001u)
            {
                IsInfoTextVisible = true;
                InfoTextOnScreen = string.Format(LocalisedString.TXT_LOGBOOK_VERSION_NOT_SUPPORTED, value.ToString("X"));
            }
            else
            {
                IsInfoTextVisible = false;
                IsLogbookVisible = true;
            }
        }
    }
}
