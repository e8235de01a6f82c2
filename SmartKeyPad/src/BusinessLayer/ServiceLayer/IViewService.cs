/*
 * Declares page creation, conversion between ViewType values, page types and pages, typed access
 * to a detail page's view model, and a progress pop-up shown and removed on a given navigation
 * stack.
 */
using System;
using System.Threading.Tasks;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// Creates the app's pages and finds them by view type.
    /// </summary>
    public interface IViewService
    {
        Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null);

        NavigationPage CreateNavigationPage(Type type, Color barBackgroundColor, Color barTextColor);

        ViewType GetViewType(Type type);

        ViewType GetViewType(Page page);

        Type GetPageType(ViewType viewType);

        T GetDetailPageViewModel<T>(ViewType viewType);

        Task ShowProgressPopUp(INavigation navigation, string popupInfoLabel, object requestData, GDCOperationType type);

        /// <summary>
        /// shouldShowAlert defaults to false, so no alert comes unless the caller asks.
        /// </summary>
        Task RemoveProgressPopUp(INavigation navigation, bool shouldShowAlert = false);
    }
}
