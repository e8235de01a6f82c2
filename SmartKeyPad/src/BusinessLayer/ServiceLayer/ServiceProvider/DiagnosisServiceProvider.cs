/*
 * Supplies the diagnosis screen. CreateNavigationPage asks the shared IViewService for a
 * DiagnosisPage navigation page and binds it to a DiagnosisViewModel whose carousel pages depend
 * on the connected drive. The drive's product type and the presence of certain objects in its
 * drive description decide which pages appear and which monitoring counter fields are shown.
 * CreateView opens other views modally, and CloseService completes at once with false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.BusinessLayer.ServiceLayer.ServiceProvider
{
    public class DiagnosisServiceProvider : ILanrovelServiceProvider
    {
        /// <summary>
        /// The returned task is already completed with the result false.
        /// </summary>
        public Task<bool> CloseService()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// The parent view model gets the navigation page's own Navigation, while each child gets
        /// RootPage.Navigation. The RootPage binding context is set only after both carousel lists
        /// are filled.
        /// </summary>
        public NavigationPage CreateNavigationPage(Color barBackgroundColor, Color barTextColor)
        {
            NavigationPage navigationPage =
                DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance)
                    .CreateNavigationPage(typeof(DiagnosisPage), barBackgroundColor, barTextColor);
            // ProductType must not be null, since Contains is called on it below.
            var productType = DriveService.DriveServiceInstance.ConnectedDrive.ProductType;
            DiagnosisViewModel viewModel = new DiagnosisViewModel(navigationPage.Navigation);
            viewModel.IsProcessControllerVisible = true;

            var viewModel1 = new DiagnosisSummaryViewModel(navigationPage.RootPage.Navigation);
            viewModel1.IsApplicationCreditVisible = false;
            var viewModel2 = new LogBookViewModel(navigationPage.RootPage.Navigation);
            viewModel2.SupportPullToRefresh = false;
            var viewModel4 = new FieldBusViewModel(navigationPage.RootPage.Navigation);
            var viewModel5 = new ProcessControlViewModel(navigationPage.RootPage.Navigation);
            var viewModel6 = new MonitoringCounterViewModel(navigationPage.RootPage.Navigation);
            // When DriveDescription is null, ?. passes a null list to each lookup. A null result
            // is treated below as the object being absent.
            LxdObject extensionIOProductIdLxdObject =
    DriveService.DriveServiceInstance.GetIndexObjectSubObject("401F:3",
        DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription?.IndexObjectList);
            LxdObject electroMehChanicalSwitchingCyclesLxdObject =
    DriveService.DriveServiceInstance.GetIndexObjectSubObject("2D81:5",
        DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription?.IndexObjectList);
            LxdObject energyOutputActualAbsoluteValueIndexObject =
                DriveService.DriveServiceInstance.GetIndexObjectSubObject("2DA3:1",
                    DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription?.IndexObjectList);
            LxdObject energyOutputActualIndexObject =
                DriveService.DriveServiceInstance.GetIndexObjectSubObject("2DA3:2",
                    DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription?.IndexObjectList);

            // Absent objects only hide fields: a missing 2D81:5 hides relay switching cycles, and
            // missing either 2DA3:1 or 2DA3:2 hides output energy.
            if (electroMehChanicalSwitchingCyclesLxdObject == null)
            {
                viewModel6.IsRelaySwitchingCyclesVisible = false;
            }

            if (energyOutputActualAbsoluteValueIndexObject == null || energyOutputActualIndexObject == null)
            {
                viewModel6.IsOutputEnergyVisible = false;
            }

            // Contains is an ordinal, case-sensitive match on any part of the product type.
            // Matching products get five pages with no IO page; others get six, with IOView after
            // FieldBusView.
            if (productType.Contains("IOFW67"))
            {
                // 401F:3 picks the process control view. When present it is ProcessControlView,
                // otherwise ProcessControlMotecView, both built on the same
                // ProcessControlViewModel.
                if (extensionIOProductIdLxdObject != null)
                {
                    viewModel.View = new List<ContentView>()
                    {
                        (new DiagnosisSummaryView(viewModel1)),
                        (new LogBookView(viewModel2)),
                        (new FieldBusView(viewModel4)),
                        new ProcessControlView(viewModel5),
                        (new MonitoringCounterView(viewModel6))
                    };
                    // Lists the same view models in the same order as View, item by item; the two
                    // lists stay parallel in every branch.
                    viewModel.ViewModelDataSource = new List<CarouselViewModelBase>()
                    {
                        (viewModel1),
                        (viewModel2),
                        (viewModel4),
                        (viewModel5),
                        (viewModel6)
                    };
                }
                else
                {
                    viewModel.View = new List<ContentView>()
                    {
                        (new DiagnosisSummaryView(viewModel1)),
                        (new LogBookView(viewModel2)),
                        (new FieldBusView(viewModel4)),
                        new ProcessControlMotecView(viewModel5),
                        (new MonitoringCounterView(viewModel6))
                    };
                    viewModel.ViewModelDataSource = new List<CarouselViewModelBase>()
                    {
                        (viewModel1),
                        (viewModel2),
                        (viewModel4),
                        (viewModel5),
                        (viewModel6)
                    };
                }
            }
            else
            {
                // The IO view model is created only in this branch, so products matching IOFW67
                // never build one.
                var viewModel3 = new IOViewModel(navigationPage.RootPage.Navigation);
                viewModel.View = new List<ContentView>()
                {
                    (new DiagnosisSummaryView(viewModel1)),
                    (new LogBookView(viewModel2)),
                    (new FieldBusView(viewModel4)),
                    (new IOView(viewModel3)),
                    (new ProcessControlView(viewModel5)),
                    (new MonitoringCounterView(viewModel6))
                };
                viewModel.ViewModelDataSource = new List<CarouselViewModelBase>()
                {
                    (viewModel1),
                    (viewModel2),
                    (viewModel4),
                    (viewModel3),
                    (viewModel5),
                    (viewModel6)
                };
            }

            navigationPage.RootPage.BindingContext = viewModel;
            return navigationPage;
        }
        /// <summary>
        /// Creates the view through the shared IViewService and pushes it modally only when it is
        /// not null. The page, or null, is returned either way.
        /// </summary>
        public async Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null)
        {
            var page =
                await DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance)
                    .CreateView(view, navigation, data);
            if (page != null)
            {
                await navigation.PushModalAsync(page);
            }

            return page;
        }
    }
}
