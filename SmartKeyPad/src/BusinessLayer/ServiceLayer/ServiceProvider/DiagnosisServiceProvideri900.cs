/*
 * Builds the i900 diagnosis screen. The IViewService from DependencyService creates a navigation
 * page rooted at DiagnosisPage. Five carousel view models and their views are then attached to a
 * DiagnosisViewModel, which becomes the root page's binding context. CreateView asks the same
 * service for a secondary page, gives a credits page its own view model, and pushes any non-null
 * page modally. CloseService does nothing and completes with false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.BusinessLayer.ServiceLayer.ServiceProvider
{
    class DiagnosisServiceProvideri900 : ILanrovelServiceProvider
    {
        #region public
        public Task<bool> CloseService()
        {
            return Task.FromResult(false);
        }

        public NavigationPage CreateNavigationPage(Color barBackgroundColor, Color barTextColor)
        {
            NavigationPage NavigationPage = DependencyService.Get<IViewService>().CreateNavigationPage(typeof(DiagnosisPage),barBackgroundColor,barTextColor);

            #region SummaryViewModel
            // Only the container view model gets the NavigationPage's own Navigation; the carousel
            // view models below get the root page's Navigation.
            DiagnosisViewModel diagnosisVM = new DiagnosisViewModel(NavigationPage.Navigation)
            {
                IsProcessControllerVisible = false
            };

            DiagnosisSummaryViewModel summaryVM = new DiagnosisSummaryViewModel(NavigationPage.RootPage.Navigation)
            {
                IsApplicationCreditVisible = true
            };

            LogBookViewModel logBookvm = new LogBookViewModel(NavigationPage.RootPage.Navigation)
            {
                SupportPullToRefresh = true
            };

            Fieldbusi900ViewModel FieldBusvm = new Fieldbusi900ViewModel(NavigationPage.RootPage.Navigation);
            IOViewModel ioVm = new IOViewModel(NavigationPage.RootPage.Navigation);
            MonitoringCounteri900ViewModel MonitoringCounterVM = new MonitoringCounteri900ViewModel(NavigationPage.RootPage.Navigation);

            // Kept in the same order as ViewModelDataSource below, so each view and its view model
            // sit at the same index.
            diagnosisVM.View = new List<ContentView>{
                    new DiagnosisSummaryView(summaryVM),
                    new LogBookView(logBookvm),
                    new FieldBusViewi900(FieldBusvm),
                    new IOView(ioVm),
                    new MonitoringCounterViewi900(MonitoringCounterVM)
            };

            diagnosisVM.ViewModelDataSource = new List<CarouselViewModelBase> {
                summaryVM,
                logBookvm,
                FieldBusvm,
                ioVm,
                MonitoringCounterVM
            };

            // The binding context goes on the root page rather than on the NavigationPage wrapper.
            NavigationPage.RootPage.BindingContext = diagnosisVM;
            #endregion

            return NavigationPage;
        }

        public async Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null)
        {
            NavigationPage page = await DependencyService.Get<IViewService>().CreateView(view, navigation, data);
            if (page != null)
            {
                // Only a credits page gets a view model here, with the reset button hidden; other
                // view types keep whatever binding context the view service gave them.
                if(view == ViewType.ApplicationCredits)
                {
                    ApplicationCreditsViewModel viewModel = new ApplicationCreditsViewModel(page.Navigation)
                    {
                        IsResetButtonVisible = false
                    };
                    page.BindingContext = viewModel;
                }
                // A null page is neither bound nor pushed, and null goes back to the caller.
                await navigation.PushModalAsync(page);
            }
            return page;
        }
        #endregion
    }
}
