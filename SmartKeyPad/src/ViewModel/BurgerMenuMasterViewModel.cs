using System;
using System.Threading.Tasks;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.UI;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class BurgerMenuMasterViewModel : SmartKeyPadBaseModel
    {
        public BurgerMenuMasterViewModel()
        {
            // Payload is the page type picked in the menu, and the flag tells whether a device is
            // connected.
            MessagingCenter.Subscribe<object, bool>(this, "BURGER_MENU_ITEM_CLICKED", OnBurgerMenuListItemSelected, null);
        }

        // Function to get controller based on burger menu item selected
        void OnBurgerMenuListItemSelected(object message, bool isConnected)
        {
            // Messages whose payload is not a Type are ignored.
            if (message is Type type)
            {
                // The menu is closed first; the delay below lets it slide away before the detail
                // page is swapped.
                ApplicationUtility.IsPresented = false;

                Task.Run(async () =>
                {
                    // To avoid cross thread occuracne for navigating page
                    await Task.Delay(300);
                    // select the detail page type
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        ViewType viewType = DependencyService.Get<IViewService>().GetViewType(type);
                        ViewType currentViewType = viewType;
                        NavigationPage page = null;
                        IViewService ser;
                        // Simulation and a selected GDC file follow the same controller path as a
                        // live connection, even while offline.
                        if (isConnected || ApplicationUtility.IsSimulationInProgress || ApplicationUtility.IsGDCFileOptionSelected)
                        {
                            IController controller = DependencyService.Get<IController>();
                            // With no controller registered, the selection is ignored and the
                            // detail page stays as it is.
                            if (controller != null)
                            {
                                // The current type is read from the shown detail page, not from
                                // the menu, so the comparison below reflects what is really on
                                // screen.
                                currentViewType = controller.GetViewType(App.BurgerMenuMasterPage.Detail);
                                ser = controller.GetViewService();
                                // check weather the view type for previous and current views are same
                                if (viewType != currentViewType)
                                {
                                    // need to do to close keyboard  while navigating from DRUIS to other views 
                                    if (currentViewType == ViewType.BasicCommissioning)
                                    {
                                        if (controller.Services.ContainsKey(typeof(BasicCommissioningContainerPage)))
                                        {
                                            // A commissioning session can refuse to close; the
                                            // menu is then told to re-select the commissioning
                                            // entry and the current page stays shown.
                                            if (!await controller.Services[typeof(BasicCommissioningContainerPage)].CloseService())
                                            {
                                                MessagingCenter.Send<BurgerMenuMasterViewModel>(this, "Set Basic Commissioning Entry");
                                                return;
                                            }
                                        }
                                    }
                                    try
                                    { 
                                        // create the new detail page
                                        page = controller.Services[type].CreateNavigationPage(Color.FromHex("#dddddd"), Color.FromHex("#33b5e5"));
                                    }
                                    catch (Exception e)
                                    {
                                        // A failed page creation is logged and the selection is
                                        // dropped, so the current detail page stays shown.
                                        System.Console.WriteLine("Ëxception   " + e.Message);
                                        return;
                                    }
                                }
                            }
                            else
                                return;
                        }
                        else
                        {
                            // if the app is not connected, the select the ViewType other than previous view type
                            ser = DependencyService.Get<IViewService>();
                            currentViewType = ser.GetViewType(App.BurgerMenuMasterPage.Detail);
                            // check weather the view type for previous and current views are same
                            if (viewType != currentViewType)
                            {
                                // create the new detail page
                                page = ser.CreateNavigationPage(type, Color.FromHex("#dddddd"), Color.FromHex("#33b5e5"));
                            }
                        }

                        // check weather the view type for previous and current views are same
                        if (viewType != currentViewType)
                        {
                            // The previous page's view model is looked up by its view type and
                            // disposed only when the type actually changes, so reselecting the
                            // same entry keeps its state.
                            dynamic dispose_vm = ser.GetDetailPageViewModel<SmartKeyPadBaseModel>(currentViewType); //dispose the Previous page view model instances
                            if (dispose_vm != null)
                                dispose_vm.Dispose();
                            // The detail stack's root is the page being replaced; the new root is
                            // inserted beneath it so the swap never leaves the stack empty.
                            Page currrentpage = App.BurgerMenuMasterPage.Detail.Navigation.NavigationStack[0]; // previous page view
                            App.BurgerMenuMasterPage.Detail.Navigation.InsertPageBefore(page.RootPage, currrentpage); // insert new page before last page in the stack
                            // Popping to root without animation drops the old page, leaving the
                            // newly inserted page as the only entry.
                            await App.BurgerMenuMasterPage.Detail.Navigation.PopToRootAsync(false); // poping up last pages as the new page is inserted   
                        }
                    });
                });
            }
        }
    }
}
