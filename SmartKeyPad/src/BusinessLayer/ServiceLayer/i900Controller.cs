/*
 * Acts as the controller for i900 drives, mapping page types to service providers and building
 * pages through the IViewService obtained from Xamarin's DependencyService. Diagnosis navigation
 * pages get a five-page carousel of i900 view models. The application credits view opens with its
 * reset button hidden. Page and view-type lookups pass straight to the same IViewService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartKeyPad.BusinessLayer.ServiceLayer.ServiceProvider;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    internal class i900Controller : IController
    {
        /// <summary>
        /// The property has no setter, so the dictionary instance is fixed after construction,
        /// though its entries can still be changed through it.
        /// </summary>
        public Dictionary<Type, ILanrovelServiceProvider> Services { get; }

        public i900Controller()
        {
            Services = new Dictionary<Type, ILanrovelServiceProvider>();
            // The dictionary is new and every key type differs, so each ContainsKey check is false
            // and all five providers are added.
            if (!Services.ContainsKey(typeof(DriveDiscoveryPage)))
            {
                Services.Add(typeof(DriveDiscoveryPage), new DriveDiscoveryServiceProvider());
            }

            if (!Services.ContainsKey(typeof(DiagnosisPage)))
            {
                Services.Add(typeof(DiagnosisPage), new DiagnosisServiceProvideri900());
            }

            if (!Services.ContainsKey(typeof(ParameterListPage)))
            {
                Services.Add(typeof(ParameterListPage), new ParameterListServiceProvider());
            }
            if (!Services.ContainsKey(typeof(TransferPage)))
            {
                Services.Add(typeof(TransferPage), new TransferServiceProvider());
            }
            if (!Services.ContainsKey(typeof(BurgerMenuPage)))
            {
                Services.Add(typeof(BurgerMenuPage), new BurgerMenuServiceProvider());
            }
        }

        public async Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null)
        {
            var page =
                await DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance)
                    .CreateView(view, navigation, data);
            if (page != null)
            {
                // Only the application credits view gets a view model here. It is bound before the
                // modal push, with the reset button hidden; other views keep whatever the view
                // service gave them.
                if (view == ViewType.ApplicationCredits)
                {
                    ApplicationCreditsViewModel applicationCreditsViewModel = new ApplicationCreditsViewModel(page.Navigation);
                    applicationCreditsViewModel.IsResetButtonVisible = false;
                    page.BindingContext = applicationCreditsViewModel;
                }

                await navigation.PushModalAsync(page);
            }

            return page;
        }

        public NavigationPage CreateNavigationPage(Type type, Color barBackgroundColor, Color barTextColor)
        {
            NavigationPage navigationPage =
                DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance)
                    .CreateNavigationPage(type, barBackgroundColor, barTextColor);
            // NavigationPage is a Page, so this calls the Page overload of GetViewType. Any other
            // view type is returned as created, with no binding context set here.
            if (GetViewType(navigationPage) == ViewType.Diagnosis)
            {
                // Unlike DiagnosisServiceProvider, this hides the process controller, shows
                // application credits and turns pull-to-refresh on. The field bus and monitoring
                // counter pages use i900 view models.
                DiagnosisViewModel viewModel = new DiagnosisViewModel(navigationPage.Navigation);
                viewModel.IsProcessControllerVisible = false;

                var viewModel1 = new DiagnosisSummaryViewModel(navigationPage.RootPage.Navigation);
                viewModel1.IsApplicationCreditVisible = true;
                var viewModel2 = new LogBookViewModel(navigationPage.RootPage.Navigation);
                viewModel2.SupportPullToRefresh = true;
                var viewModel5 = new Fieldbusi900ViewModel(navigationPage.RootPage.Navigation);
                var viewModel3 = new IOViewModel(navigationPage.RootPage.Navigation);
                var viewModel4 = new MonitoringCounteri900ViewModel(navigationPage.RootPage.Navigation);
                viewModel.View = new List<ContentView>()
                {
                    (new DiagnosisSummaryView(viewModel1)),
                    (new LogBookView(viewModel2)),
                    (new FieldBusViewi900(viewModel5)),
                    (new IOView(viewModel3)),
                    (new MonitoringCounterViewi900(viewModel4))
                };
                // Same order as View: summary, log book, field bus, IO, monitoring counter.
                viewModel.ViewModelDataSource = new List<CarouselViewModelBase>()
                {
                    (viewModel1),
                    (viewModel2),
                    (viewModel5),
                    (viewModel3),
                    (viewModel4)
                };

                navigationPage.RootPage.BindingContext = viewModel;
            }
            return navigationPage;
        }

        /// <summary>
        /// Each lookup fetches the global IViewService instance on every call instead of holding a
        /// reference.
        /// </summary>
        public ViewType GetViewType(Type type)
        {
            return DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance)
                .GetViewType(type);
        }

        public ViewType GetViewType(Page page)
        {
            return DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance)
                .GetViewType(page);
        }
        public Type GetPageType(ViewType viewType)
        {
            return DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance)
                .GetPageType(viewType);
        }
        public IViewService GetViewService(){
            return DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance);
        }
        public void StartPollingForType(PollingType type){
            
        }
    }
}
