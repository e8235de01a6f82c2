/*
 * Shows monitoring counters for a drive as four lists: current time, operation time, cycle counter
 * and safety. The constructor subscribes to "UPDATE_DIAGNOSIS_PAGE" messages from DriveService.
 * Each message replaces all four bound collections and then recalculates list heights from the
 * item counts. Dispose removes the subscription, so the owner must call it when the page goes away
 * or updates keep arriving. The safety section is hidden whenever an update has no safety entries.
 */
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class MonitoringCounteri900ViewModel : CarouselViewModelBase
    {
        #region Public Properties
        /// <summary>
        /// Identifies this view model to the carousel base class as the monitoring counter view.
        /// </summary>
        public override CarouselViewType CarouselViewType
        {
            get
            {
                return CarouselViewType.MonitoringCounter;
            }
        }

        /// <summary>
        /// Reports the monitor counter polling type to the base class.
        /// </summary>
        public override PollingType PollingType
        {
            get { return PollingType.MonitorCounter; }
        }
        #endregion

        #region Fields

        private INavigation navigation;

        private int currentTimeListHeight;
        private int operationTimeListHeight;
        private int cycleCounterListHeight;

        /// <summary>
        /// Each list starts empty, so heights and bindings have valid values before the first
        /// update arrives.
        /// </summary>
        private ObservableCollection<MonitorCounterDataModel> currentTimeCollection = new ObservableCollection<MonitorCounterDataModel>();
        private ObservableCollection<MonitorCounterDataModel> operationTimeCollection = new ObservableCollection<MonitorCounterDataModel>();
        private ObservableCollection<MonitorCounterDataModel> cycleCounterCollection = new ObservableCollection<MonitorCounterDataModel>();
        private ObservableCollection<MonitorCounterDataModel> safetyCollection = new ObservableCollection<MonitorCounterDataModel>();

        #endregion

        #region Properties
        public ObservableCollection<MonitorCounterDataModel> CurrentTimeCollection
        {
            get { return this.currentTimeCollection; }
            set { this.ChangeAndNotify(ref this.currentTimeCollection, value); }
        }

        public ObservableCollection<MonitorCounterDataModel> OperationTimeCollection
        {
            get { return this.operationTimeCollection; }
            set { this.ChangeAndNotify(ref this.operationTimeCollection, value); }
        }

        public ObservableCollection<MonitorCounterDataModel> CycleCounterCollection
        {
            get { return this.cycleCounterCollection; }
            set { this.ChangeAndNotify(ref this.cycleCounterCollection, value); }
        }

        public ObservableCollection<MonitorCounterDataModel> SafetyCollection
        {
            get { return this.safetyCollection; }
            set{this.ChangeAndNotify(ref this.safetyCollection, value); }
        }

        /// <summary>
        /// Starts visible until the first update shows whether safety entries exist.
        /// </summary>
        private bool isSafetyVisible = true;
        public bool IsSafetyVisible
        {
            get
            {
                return isSafetyVisible;
            }
            set
            {
                this.ChangeAndNotify(ref this.isSafetyVisible, value);
            }
        }

        public int CurrentTimeListHeight
        {
            get { return currentTimeListHeight; }
            set { this.ChangeAndNotify(ref this.currentTimeListHeight, value); }
        }

        public int OperationTimeListHeight
        {
            get { return operationTimeListHeight; }
            set { this.ChangeAndNotify(ref this.operationTimeListHeight, value); }
        }

        public int CycleCounterListHeight
        {
            get { return cycleCounterListHeight; }
            set { this.ChangeAndNotify(ref this.cycleCounterListHeight, value); }
        }

        #endregion
        public MonitoringCounteri900ViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            // Subscribing here means updates start arriving as soon as the object is built, before
            // any appearing event.
            SubscribeMonitoringCounterDataListener();
        }

        #region Public Methods

        public void UnsubscribeMonitoringCounterDataListener()
        {
            try
            {
                MessagingCenter.Unsubscribe<DriveService, MonitoringCounterModel>(this, "UPDATE_DIAGNOSIS_PAGE");
            }
            catch (Exception exc)
            {
                CommonUtility.PrintLog(ischeck: AppConstants.LOG_EXCEPTION, str: exc.Message);
            }
        }

        public void SubscribeMonitoringCounterDataListener()
        {
            try
            {
                MessagingCenter.Subscribe<DriveService, MonitoringCounterModel>(this, "UPDATE_DIAGNOSIS_PAGE",
                    OnUpdateMonitoringCounteri900Page);
            }
            catch (Exception exc)
            {
                CommonUtility.PrintLog(ischeck: AppConstants.LOG_EXCEPTION, str: exc.Message);
            }
        }
        #endregion

        public override void Dispose()
        {
            UnsubscribeMonitoringCounterDataListener();
        }

        #region Private Methods

        /// <summary>
        /// Messages whose value is not a MonitoringCounterModel are ignored.
        /// </summary>
        private void OnUpdateMonitoringCounteri900Page(DriveService sender, object value)
        {
            try
            {
                if (value is MonitoringCounterModel)
                {
                    MonitoringCounterModel monitoringCounterModel = value as MonitoringCounterModel;
                    // Copying each list into a new ObservableCollection and assigning it through
                    // the property raises a change for the whole list, instead of editing the
                    // bound collection in place. A null list from the model makes the constructor
                    // throw, and the update stops at that point.
                    CurrentTimeCollection = new ObservableCollection<MonitorCounterDataModel>(monitoringCounterModel.CurrentTimeCollection);
                    OperationTimeCollection = new ObservableCollection<MonitorCounterDataModel>(monitoringCounterModel.OperationTimeCollection);
                    CycleCounterCollection = new ObservableCollection<MonitorCounterDataModel>(monitoringCounterModel.CycleCounterCollection);
                    SafetyCollection = new ObservableCollection<MonitorCounterDataModel>(monitoringCounterModel.SafetyCollection);
                    // Visibility follows the new safety list: shown only when it has at least one
                    // entry.
                    if (SafetyCollection == null || safetyCollection?.Count == 0)
                    {
                        IsSafetyVisible = false;
                    }
                    else
                    {
                        IsSafetyVisible = true;
                    }
                    // Heights are recalculated only after all four collections have been replaced.
                    OnListSizeChanged();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Each list is 80 units per row plus 5; for example, 3 rows give 3 * 80 + 5 = 245, and an
        /// empty list gives 5. The calculation runs on a background task, and the safety list gets
        /// no height of its own here.
        /// </summary>
        private void OnListSizeChanged()
        {
            Task.Run(() =>
            {
                CurrentTimeListHeight = CurrentTimeCollection.Count * 80 + 5;
                OperationTimeListHeight = OperationTimeCollection.Count * 80 + 5;
                CycleCounterListHeight = CycleCounterCollection.Count * 80 + 5;
            });
        }
        #endregion
    }
}
