/*
 * Maps page types to service providers and hands view creation and view-type lookups to the
 * IViewService that Xamarin.Forms' DependencyService resolves on every call. CreateView asks that
 * service for a navigation page and pushes it modally only if one comes back. CreateNavigationPage
 * does the same kind of lookup but, for the diagnosis view, also builds six carousel views with
 * their view models and binds them to the root page. The constructor fills the provider dictionary
 * once, and none of the methods here read it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SmartKeyPad.BusinessLayer.ServiceLayer.ServiceProvider;
using System.Threading.Tasks;
using SmartKeyPad.Model;
using SmartKeyPad.PresentationLayer.View;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    class i500Controller : IController
    {
        /// <summary>
        /// Keyed by page type. Having only a getter means only the constructor can assign the
        /// dictionary, but callers can still add or remove entries in it.
        /// </summary>
        public Dictionary<Type, ILanrovelServiceProvider> Services
        {
            get;
        }         

        public i500Controller()
        {
            Services = new Dictionary<Type, ILanrovelServiceProvider>();

            // The dictionary has just been created, so each ContainsKey check is false and all
            // seven providers are added. The guards only matter if a page type were listed twice,
            // where Add alone would throw ArgumentException.
            if (!Services.ContainsKey(typeof(DriveDiscoveryPage)))
            {
                Services.Add(typeof(DriveDiscoveryPage), new DriveDiscoveryServiceProvider());
            }

            if (!Services.ContainsKey(typeof(DiagnosisPage)))
            {
                Services.Add(typeof(DiagnosisPage), new DiagnosisServiceProvider());
            }

            if (!Services.ContainsKey(typeof(BasicCommissioningContainerPage)))
            {
                Services.Add(typeof(BasicCommissioningContainerPage), new CommissioningServiceProvider());
            }

            if (!Services.ContainsKey(typeof(ParameterListPage)))
            {
                Services.Add(typeof(ParameterListPage), new ParameterListServiceProvider());
            }

            if (!Services.ContainsKey(typeof(TransferPage)))
            {
                Services.Add(typeof(TransferPage), new TransferServiceProvider());
            }

            if (!Services.ContainsKey(typeof(ManualControlPage)))
            {
                Services.Add(typeof(ManualControlPage), new ManualControlServiceProvider());
            }

            if (!Services.ContainsKey(typeof(BurgerMenuPage)))
            {
                Services.Add(typeof(BurgerMenuPage), new BurgerMenuServiceProvider());
            }
        }
        /// <summary>
        /// A null page from the view service means nothing is pushed and null is returned, so
        /// callers must handle null. When a page exists, the modal push completes before it is
        /// returned.
        /// </summary>
        public async Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null)
        {
            NavigationPage navigationPage = await DependencyService.Get<IViewService>().CreateView(view, navigation, data);
            if (navigationPage != null)
            {
                await navigation.PushModalAsync(navigationPage);
            }
            return navigationPage;
        }


        /// <summary>
        /// Only the Diagnosis view type gets extra wiring. Any other type is returned exactly as
        /// the view service built it.
        /// </summary>
        public NavigationPage CreateNavigationPage(Type type, Color barBackgroundColor, Color barTextColor)
        {
            NavigationPage navigationPage = DependencyService.Get<IViewService>().CreateNavigationPage(type, barBackgroundColor, barTextColor);
            if (GetViewType(navigationPage) == ViewType.Diagnosis)
            {
                //Set CarouselView With ViewModel
                DiagnosisViewModel diagnosisViewModel = new DiagnosisViewModel(navigationPage.Navigation);
                // The parent diagnosis model takes the NavigationPage's own Navigation, while each
                // child model below takes the root page's Navigation.
                diagnosisViewModel.IsProcessControllerVisible = true;

                DiagnosisSummaryViewModel diagnosisSummaryViewModel = new DiagnosisSummaryViewModel(navigationPage.RootPage.Navigation);
                diagnosisSummaryViewModel.IsApplicationCreditVisible = false;

                LogBookViewModel logbookViewmodel = new LogBookViewModel(navigationPage.RootPage.Navigation);
                logbookViewmodel.SupportPullToRefresh = false;

                FieldBusViewModel fieldBusViewModel = new FieldBusViewModel(navigationPage.RootPage.Navigation);

                IOViewModel ioViewModel = new IOViewModel(navigationPage.RootPage.Navigation);

                ProcessControlViewModel processControlViewModel = new ProcessControlViewModel(navigationPage.RootPage.Navigation);

                MonitoringCounterViewModel monitoringCounterViewModel = new MonitoringCounterViewModel(navigationPage.RootPage.Navigation);

                // Both lists are built in the same order: summary, logbook, fieldbus, IO, process
                // control, monitoring counter. Each index therefore holds a view and the model it
                // was built with, and the two lists must stay aligned when a page is added.
                diagnosisViewModel.View = new List<ContentView> { new DiagnosisSummaryView(diagnosisSummaryViewModel), new LogBookView(logbookViewmodel), new FieldBusView(fieldBusViewModel), new IOView(ioViewModel), new ProcessControlView(processControlViewModel), new MonitoringCounterView(monitoringCounterViewModel) };

                diagnosisViewModel.ViewModelDataSource = new List<CarouselViewModelBase> { diagnosisSummaryViewModel, logbookViewmodel, fieldBusViewModel, ioViewModel, processControlViewModel, monitoringCounterViewModel };

                // The binding goes on the root page, not on the NavigationPage, so the carousel's
                // bindings resolve against diagnosisViewModel.
                navigationPage.RootPage.BindingContext = diagnosisViewModel;
            }
            return navigationPage;
        }

        public ViewType GetViewType(Type type)
        {
            return DependencyService.Get<IViewService>().GetViewType(type);
        }

        public ViewType GetViewType(Page page)
        {
            return DependencyService.Get<IViewService>().GetViewType(page);
        }

        public Type GetPageType(ViewType viewType)
        {
            return DependencyService.Get<IViewService>().GetPageType(viewType);
        }

        /// <summary>
        /// Like the other lookups, this resolves the service again from DependencyService rather
        /// than caching it.
        /// </summary>
        public IViewService GetViewService()
        {
            return DependencyService.Get<IViewService>();
        }

        public void StartPollingForType(Service.PollingType type)
        {
        }

    }
}
