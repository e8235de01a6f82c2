/*
 * Runs a tabbed diagnosis carousel of page view models. A tab tap or swipe sets Position, which
 * stops device polling, clears all six tab flags and sets the flag for the new page's PollingType.
 * After 500 ms, a background task restarts polling for that type. Appearing restarts polling for
 * the current type. Disappearing during a simulation on the summary page sends that page's
 * disappear command. Dispose disposes each page view model, drops the list and turns off diagnosis
 * polling in the drive service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class DiagnosisViewModel : Model.SmartKeyPadBaseModel
    {
        INavigation navigation;
        
        bool isSummarySelected;
        bool isLogBookSelected;
        bool isFieldBusSelected;
        bool isIOSelected;
        bool isProcessControlSelected;
        bool isMonitoringCounterSelected;

        int position;
        /// <summary>
        /// Set when Position changes and cleared by the first pending timer that fires, so several
        /// timers queued by quick changes restart polling only once.
        /// </summary>
        bool isPositionModified;
        public StartPolling Polling;
        List<ContentView> views;

        PollingType currentSelectedType;
        /// <summary>
        /// The setter only sets the matching flag to true and never clears the others, so a caller
        /// must run ResetSelection first, as OnPositionUpdate does. PollingType.None and any
        /// unlisted type leave every flag unchanged.
        /// </summary>
        PollingType CurrentSelectedType
        {
            get { return currentSelectedType; }
            set
            {
                try
                {
                    currentSelectedType = value;

                    switch (currentSelectedType)
                    {
                        case PollingType.Summary:
                            IsSummarySelected = true;
                            break;
                        case PollingType.Logbook:
                            IsLogBookSelected = true;
                            break;
                        case PollingType.Fieldbus:
                            IsFieldBusSelected = true;
                            break;
                        case PollingType.IO:
                            IsIOSelected = true;
                            break;
                        case PollingType.Process:
                            IsProcessControlSelected = true;
                            break;
                        case PollingType.MonitorCounter:
                            IsMonitoringCounterSelected = true;
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        bool isProcessControllerVisible = true;
        public List<CarouselViewModelBase> viewModelDataSource = new List<CarouselViewModelBase>();
        public delegate void StartPolling(PollingType type);
        public DiagnosisViewModel(INavigation navigation)
        {
            this.navigation = navigation;

            AppearingCommand = new Command(OnAppearing);
            DisappearingCommand = new Command(OnDisappearing);
            MenuCommand = new Command(OnMenuCommand);
            TabIconCommand = new Command(OnTabIcon);

            // Only the flag is set here. CurrentSelectedType keeps its default value, so the first
            // appearance polls for that default type.
            IsSummarySelected = true;
        }

        public override void Dispose()
        {
            // The list is set to null at the end, so a second Dispose call skips both the page
            // disposal and the drive service reset.
            if (ViewModelDataSource != null)
            {
                foreach (CarouselViewModelBase item in ViewModelDataSource)
                {
                    item.Dispose();
                }
                ViewModelDataSource = null;
                DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                DriveService.DriveServiceInstance.ResetSpeedometerState();
            }
        }

        public List<CarouselViewModelBase> ViewModelDataSource
        {
            get { return viewModelDataSource; }
            set { this.ChangeAndNotify(ref viewModelDataSource, value); }
        }
        public List<ContentView> View
        {
            get { return views; }
            set { this.ChangeAndNotify(ref views, value); }
        }

        public ICommand TabIconCommand { get; }
        public ICommand AppearingCommand { get; }
        public ICommand DisappearingCommand { get; }
        public ICommand MenuCommand { get; }
        public int Position
        {
            get { return position; }
            set
            {
                try
                {
                    // An index one past the end is pulled back. For example, with 6 pages a value
                    // of 6 becomes 5. Other out-of-range values pass through and fail later in
                    // OnPositionUpdate. A null list throws here, and the catch below ignores the
                    // change entirely.
                    if (value == ViewModelDataSource.Count)
                    {
                        value--;
                    }

                    if (this.ChangeAndNotify(ref position, value))
                    {
                        // Polling is halted right away so the old page's type stops being read.
                        // The new type starts only when the timer below fires.
                        DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.None);
                        isPositionModified = true;
                        OnPositionUpdate(position);
                    }

                    // A timer is queued on every set, even when the value did not change.
                    // Returning false makes it fire once.
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        if (isPositionModified)
                        {
                            isPositionModified = false;
                            // Runs the device call on a background task instead of the timer
                            // callback.
                            Task.Run(() => 
                            {
                                GetDiagnosisData(CurrentSelectedType);
                            });
                        }
                        return false;
                    });
                }
                catch (Exception)
                {
                }
            }
        }

        public bool IsSummarySelected
        {
            get { return isSummarySelected; }
            set { this.ChangeAndNotify(ref isSummarySelected, value); }
        }
        public bool IsLogBookSelected
        {
            get { return isLogBookSelected; }
            set { this.ChangeAndNotify(ref isLogBookSelected, value); }
        }
        public bool IsIOSelected
        {
            get { return isIOSelected; }
            set { this.ChangeAndNotify(ref isIOSelected, value); }
        }
        public bool IsFieldBusSelected
        {
            get { return isFieldBusSelected; }
            set { this.ChangeAndNotify(ref isFieldBusSelected, value); }
        }
        public bool IsProcessControlSelected
        {
            get { return isProcessControlSelected; }
            set { this.ChangeAndNotify(ref isProcessControlSelected, value); }
        }
        public bool IsMonitoringCounterSelected
        {
            get { return isMonitoringCounterSelected; }
            set { this.ChangeAndNotify(ref isMonitoringCounterSelected, value); }
        }
        public bool IsProcessControllerVisible
        {
            get { return isProcessControllerVisible; }
            set { this.ChangeAndNotify(ref isProcessControllerVisible, value); }
        }
        void GetDiagnosisData(PollingType type)
        {
            try
            {
                // A failure to start polling is logged and otherwise ignored, so the page stays
                // without fresh data.
                DependencyService.Get<IDeviceManager>().StartPollingForType(type);
            }
            catch (Exception pException)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, pException.Message);
            }
        }
        void OnTabIcon(object parameter)
        {
            if (parameter != null)
            {
                // The command parameter may be a string or a number; for example, "2" selects the
                // third page through the Position setter.
                int index = Convert.ToInt32(parameter);
                Position = index;
            }
        }
        void OnPositionUpdate(object parameter)
        {
            try
            {
                ResetSelection();
                // A value outside the Int16 range throws. In that case, or for a bad index, the
                // exception is swallowed after ResetSelection has already run, so no tab is
                // highlighted.
                int position = Convert.ToInt16(parameter);
                CurrentSelectedType = ViewModelDataSource[position].PollingType;
            }
            catch (Exception)
            {
            }
        }
        void OnAppearing()
        {
            GetDiagnosisData(CurrentSelectedType);
        }
        void OnDisappearing()
        {
            if (ViewModelDataSource != null)
            {
                // The cast requires the page at Position to be a DiagnosisSummaryViewModel
                // whenever the current type is Summary.
                if (ApplicationUtility.IsSimulationInProgress  && CurrentSelectedType == PollingType.Summary)
                {
                    ((DiagnosisSummaryViewModel)ViewModelDataSource[Position]).CommandPageDissappear.Execute(false);
                }
            }
            
        }
        void OnMenuCommand()
        {
            // The flag is dropped first so that setting it to true is a real change each time,
            // even if the menu was already presented.
            if (ApplicationUtility.IsPresented)
                ApplicationUtility.IsPresented = false;

            ApplicationUtility.IsMenuClicked = true;
            ApplicationUtility.IsPresented = true;
        }
        void ResetSelection()
        {
            // All six tab flags are cleared. IsProcessControllerVisible is left as it is.
            IsSummarySelected = false;
            IsLogBookSelected = false;
            IsFieldBusSelected = false;
            IsIOSelected = false;
            IsProcessControlSelected = false;
            IsMonitoringCounterSelected = false;
        }
    }
}
