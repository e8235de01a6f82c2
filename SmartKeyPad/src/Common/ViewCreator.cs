/*
 * Maps ViewType values to Xamarin.Forms page classes and back, builds NavigationPage wrappers
 * around new page instances made by reflection, and handles modal presentation. CreateView picks a
 * page class and asks IsNewPageAllowed whether the current top modal page may be covered. It then
 * wraps the new page and pushes it modally, but only for settings-style and information views. The
 * two GetViewType overloads read a page's class back into a ViewType, which feeds that check and
 * GetDetailPageViewModel. ShowProgressPopUp and RemoveProgressPopUp bracket long operations, and
 * the removal also settles the stored package-update state in app preferences.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Service;
using System;
using System.Linq;
using System.Threading.Tasks;
using SmartKeyPad.Model;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using SmartKeyPad.Util;
using SmartKeyPad.UI;
using SmartKeyPad.PresentationLayer.View;

namespace SmartKeyPad.Common
{
    /// <summary>
    /// It holds no fields, so every call works only from its arguments, the navigation stacks and
    /// static app state.
    /// </summary>
    public class ViewCreator : IViewService
    {
        /// <summary>
        /// creates the view
        /// </summary>
        /// <param name="view"></param>
        /// <param name="navigation"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null)
        {
            // Step one maps the enum to a page class. Enum values without a case, such as None or
            // Diagnosis, leave viewType null, so nothing is created and null is returned.
            Type viewType = null;
            NavigationPage page = null;
            try
            {
                switch (view)
                {
                    case ViewType.AboutUs:
                        viewType = typeof(AboutUsPage);
                        break;
                    case ViewType.BurgerMenuMaster:
                        viewType = typeof(BurgerMenuMasterPage);
                        break;
                    case ViewType.DiagnosisCause:
                        viewType = typeof(DiagnosisCausePage);
                        break;
                    case ViewType.DiagnosisLogbookCause:
                        viewType = typeof(DiagnosisLogbookCausePage);
                        break;
                    case ViewType.DiagnosisTrend:
                        viewType = typeof(DiagnosisTrendPage);
                        break;
                    case ViewType.LoginLogout:
                        viewType = typeof(LoginLogoutPage);
                        break;
                    case ViewType.ParameterAllowedValueList:
                        viewType = typeof(ParameterAllowedValueListPage);
                        break;
                    case ViewType.ParameterBitFieldList:
                        viewType = typeof(ParameterBitFieldListPage);
                        break;
                    case ViewType.ParameterGroup:
                        viewType = typeof(ParameterGroupPage);
                        break;
                    case ViewType.ParameterSubGroup:
                        viewType = typeof(ParameterListPage);
                        break;
                    case ViewType.ParameterSetAnalogValue:
                        viewType = typeof(ParameterSetAnalogValuePage);
                        break;
                    case ViewType.ParameterSetIPv4:
                        viewType = typeof(ParameterSetIPv4Page);
                        break;
                    case ViewType.ParameterSetText:
                        viewType = typeof(ParameterSetTextPage);
                        break;
                    case ViewType.ResetDevice:
                        viewType = typeof(ResetDevicePage);
                        break;
                    case ViewType.Setting:
                        viewType = typeof(SettingPage);
                        break;
                    case ViewType.SettingEditDetails:
                        viewType = typeof(SettingsEditDetails);
                        break;
                    case ViewType.SettingParameterDisplay:
                        viewType = typeof(SettingParameterDisplayPage);
                        break;
                    case ViewType.UpdateOfPackages:
                        viewType = typeof(UpdateOfPackagesPage);
                        break;
                    case ViewType.ApplicationCredits:
                        viewType = typeof(DiagnosisLogbookCausePage);
                        break;
                    case ViewType.BasicCommissioning:
                        viewType = typeof(BasicCommissioningContainerPage);
                        break;
                    case ViewType.FurtherInformation:
                        viewType = typeof(FurtherInformationPage);
                        break;
                    case ViewType.ParametersetInformation:
                        viewType = typeof(ParametersetInformationPage);
                        break;
                    case ViewType.ManualControl:
                        viewType = typeof(ManualControlPage); ;
                        break;
                    case ViewType.ManualControlMain:
                        viewType = typeof(ManualControlMain); ;
                        break;
                    case ViewType.ManualControlNotReadyRun:
                        viewType = typeof(ManualControlNotReadyRun);
                        break;
                    case ViewType.ManualControlNotReadyTakeControl:
                        viewType = typeof(ManualControlNotReadyTakeControl);
                        break;
                    default:
                        break;
                }
                // With no navigation or no mapped class, the method returns null without creating
                // anything.
                if (navigation != null && viewType != null)
                {
                    // An empty modal stack always allows a new page. Otherwise the top modal entry
                    // is cast to NavigationPage; any other page type there throws, and the catch
                    // below turns that into a null result. For example, with SettingPage showing
                    // in the top modal and view AboutUs, IsNewPageAllowed returns true and
                    // AboutUsPage is created.
                    if (navigation.ModalStack.Count < 1 || IsNewPageAllowed((NavigationPage)navigation.ModalStack.Last(), viewType))
                    {
                        // A non-null data object is passed as the single constructor argument, so
                        // the page class needs a public constructor accepting it. Otherwise
                        // Activator throws and the catch returns page, which is still null at this
                        // point.
                        if (data != null)
                        {
                            page = new NavigationPage((Page)Activator.CreateInstance(viewType, data));
                        }
                        else
                        {
                            page = new NavigationPage((Page)Activator.CreateInstance(viewType));
                        }
                        // Only these eight views are pushed modally here. For every other view the
                        // wrapped page is just returned, and the caller has to place it itself.
                        switch (view)
                        {
                            case ViewType.Setting:
                            case ViewType.SettingParameterDisplay:
                            case ViewType.SettingEditDetails:
                            case ViewType.UpdateOfPackages:
                            case ViewType.AboutUs:
                            case ViewType.ParameterSetIPv4:
                            case ViewType.ParametersetInformation:
                            case ViewType.FurtherInformation:
                                await navigation.PushModalAsync(page);
                                break;
                            default:
                                break;
                        }
                    }

                    // For these two views a fresh page is built without data whenever a class was
                    // mapped, even when the modal check refused one. It replaces any page created
                    // above.
                    if (view.Equals(ViewType.ManualControlNotReadyRun) || view.Equals(ViewType.ManualControlNotReadyTakeControl))
                    {
                        page = new NavigationPage((Page)Activator.CreateInstance(viewType));
                    }
                }
                return page;
            }
            catch (Exception)
            {     
                // Any exception, whether from the cast, the reflection or the modal push, is
                // swallowed. The result is then null or a page that was built but may not have
                // been pushed.
                return page;
            }
        }

        /// <summary>
        /// Creates the navigation page
        /// </summary>
        /// <param name="type"></param>
        /// <param name="barBackgroundColor"></param>
        /// <param name="barTextColor"></param>
        /// <returns></returns>
        public NavigationPage CreateNavigationPage(Type type, Color barBackgroundColor, Color barTextColor)
        {
            // The type must be a Page with a public parameterless constructor. Unlike CreateView,
            // nothing is caught here, so an unsuitable type throws to the caller.
            NavigationPage page = null;
            page = new NavigationPage((Page)Activator.CreateInstance(type));
            page.BarBackgroundColor = barBackgroundColor;
            page.BarTextColor = barTextColor;
            return page;
        }

        /// <summary>
        /// gets the view type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public ViewType GetViewType(Type type)
        {

            // Works by exact type equality, so a subclass of a listed page also gives None, as
            // does any class not listed, such as DiagnosisCausePage or ManualControlPage.
            // ParameterListPage reads back as ParameterList, although CreateView builds it for
            // ParameterSubGroup.
            ViewType viewType = ViewType.None;
            if (typeof(DiagnosisPage) == type)
            {
                viewType = ViewType.Diagnosis;
            }
            else if (typeof(DiagnosisTrendPage) == type)
            {
                viewType = ViewType.DiagnosisTrend;
            }
            else if (typeof(ParameterGroupPage) == type)
            {
                viewType = ViewType.ParameterGroup;
            }
            else if (typeof(DriveDiscoveryPage) == type)
            {
                viewType = ViewType.DriveDiscovery;
            }
            else if (typeof(TransferPage) == type)
            {
                viewType = ViewType.Transfer;
            }
            else if (typeof(ParameterListPage) == type)
            {
                viewType = ViewType.ParameterList;
            }

            else if (typeof(BurgerMenuMasterPage) == type)
            {
                viewType = ViewType.BurgerMenuMaster;
            }

            else if (typeof(ManualIPConnectPage) == type)
            {
                viewType = ViewType.ManualIPConnect;
            }
            else if (typeof(SettingPage) == type)
            {
                viewType = ViewType.Setting;
            }
            else if (typeof(LoginLogoutPage) == type)
            {
                viewType = ViewType.LoginLogout;
            }
            else if (typeof(ResetDevicePage) == type)
            {
                viewType = ViewType.ResetDevice;
            }
            else if (typeof(SettingsEditDetails) == type)
            {
                viewType = ViewType.SettingEditDetails;
            }
            else if (typeof(SettingParameterDisplayPage) == type)
            {
                viewType = ViewType.SettingParameterDisplay;
            }
            else if (typeof(UpdateOfPackagesPage) == type)
            {
                viewType = ViewType.UpdateOfPackages;
            }
            else if (typeof(AboutUsPage) == type)
            {
                viewType = ViewType.AboutUs;
            }

            else if (typeof(BasicCommissioningContainerPage) == type)
            {
                viewType = ViewType.BasicCommissioning;
            }
            else if (typeof(FurtherInformationPage) == type)
            {
                viewType = ViewType.FurtherInformation;
            }
            else if (typeof(ParametersetInformationPage) == type)
            {
                viewType = ViewType.ParametersetInformation;
            }
            return viewType;
        }

        /// <summary>
        /// Shows pop up page for the operation in progress
        /// </summary>
        /// <param name="navigation"></param>
        /// <param name="popupInfoLabel"></param>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public async Task ShowProgressPopUp(INavigation navigation, string popupInfoLabel, object requestData, GDCOperationType type)
        {
            // A null navigation makes this a no-op. The popup is pushed with animation, and
            // RemoveProgressPopUp pops it later only while it is still the top modal page.
            if (navigation != null)
            {
                ProgressPopUpPage page = new ProgressPopUpPage(popupInfoLabel, requestData, type);
                await navigation.PushModalAsync(page, true);
            }
        }

        /// <summary>
        /// removes the progress pop up
        /// </summary>
        /// <param name="navigation"></param>
        /// <returns></returns>
        public async Task RemoveProgressPopUp(INavigation navigation, bool shouldShowAlert = false)
        {
            if (navigation != null)
            {
                // The check and the pop run under a lock on this instance. PopModalAsync is
                // started but not awaited, so the method does not wait for the pop to finish.
                lock (this)
                {
                    if (navigation.ModalStack.Count > 0)
                    {
                        // Only a ProgressPopUpPage on top is removed. If another modal page has
                        // been pushed over it, or the stack is empty, nothing is popped.
                        if (navigation.ModalStack[navigation.ModalStack.Count - 1].GetType() == typeof(ProgressPopUpPage))
                        {
                            navigation.PopModalAsync(true);
                        }
                    }
                }
            }

            // Separately from the popup, the stored update-package record is read as XML. When an
            // update is still pending, it is marked completed, after an optional alert.
            string updatePackageInfo;
            UpdatePackageModel model = null;
            updatePackageInfo = AppPreferencesData.UpdatePackageModel;
            if (!string.IsNullOrEmpty(updatePackageInfo))
            {
                model = Service.XMLParserService.DeserializeObject<UpdatePackageModel>(updatePackageInfo);
                if (model != null)
                {
                    if (!model.IsPackageUpdateCompleted)
                    {
                        if (shouldShowAlert)
                        {
                            string error = string.Empty;
                            // Network checks run only in AutomaticallyOnlyViaWiFi mode. Wi-Fi up
                            // and host reachable gives no error; Wi-Fi up but host unreachable
                            // sets the internet error for a toast; no Wi-Fi shows the Wi-Fi
                            // message through UpdateOfPackagesModel instead.
                            if (AppPreferencesData.UpdateOfPackages == UpdateOfPackage.AutomaticallyOnlyViaWiFi)
                            {
                                NetworkUtility networkUtil = NetworkUtility.SharedInstance;
                                if (networkUtil.IsWifiAvailable())
                                {
                                    if (await networkUtil.IsHostReachable())
                                    {
                                        error = string.Empty;
                                    }
                                    else
                                    {
                                        error = LocalisedString.ERROR_INTERNET_UNAVAILABLE_PAKAGE_UPDATE;
                                    }
                                }
                                else
                                {
                                    UpdateOfPackagesModel.DisplayMessage(LocalisedString.ERROR_TXT_WIFI_UNAVAILABLE_PAKAGE_UPDATE);
                                }

                            }
                            // The toast, with duration 5000d, appears only when an error was set
                            // and the main page's navigation stack holds at least one page.
                            if (!string.IsNullOrEmpty(error)
                                && Application.Current.MainPage.Navigation.NavigationStack.Count > 0)
                            {
                                DependencyService.Get<IToastService>().ShowCenteredToastMessage(error, 5000d);
                            }
                        }
                        // The record is marked completed whether or not an alert was shown, so a
                        // later call reading this record back skips the alert branch.
                        model.IsPackageUpdateCompleted = true;
                    }
                }
            }
            // The record is written back on every call, including when the preference was empty or
            // did not deserialize and model is still null.
            updatePackageInfo = Service.XMLParserService.SerializeObject(model);
            AppPreferencesData.UpdatePackageModel = updatePackageInfo;
        }

        /// <summary>
        /// gets the view type
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public ViewType GetViewType(Page page)
        {
            // Only a NavigationPage with a current page is inspected; any other page, or a
            // navigation page without a current page, gives None.
            ViewType viewType = ViewType.None;
            if (page is NavigationPage navigationPage)
            {
                if (navigationPage.CurrentPage != null)
                {
                    var type = navigationPage.CurrentPage.GetType();
                    viewType = GetViewType(type);
                }
            }
            return viewType;
        }

        /// <summary>
        /// gets the page type
        /// </summary>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public Type GetPageType(ViewType viewType)
        {
            // Covers the seven views listed; every other value returns null.
            Type pageType = null;

            switch (viewType)
            {
                case ViewType.ManualIPConnect:
                    pageType = typeof(ManualIPConnectPage);
                    break;
                case ViewType.DriveDiscovery:
                    pageType = typeof(DriveDiscoveryPage);
                    break;
                case ViewType.Diagnosis:
                    pageType = typeof(DiagnosisPage);
                    break;
                case ViewType.ParameterList:
                    pageType = typeof(ParameterListPage);
                    break;
                case ViewType.Transfer:
                    pageType = typeof(TransferPage);
                    break;
                case ViewType.BasicCommissioning:
                    pageType = typeof(BasicCommissioningContainerPage);
                    break;
                case ViewType.ManualControl:
                    pageType = typeof(ManualControlPage);
                    break;
                default:
                    break;
            }
            return pageType;
        }
        /// <summary>
        /// To get the details page view model
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public T GetDetailPageViewModel<T>(ViewType viewType)
        {
            // Reads the burger menu's Detail page. The view model is returned only when that
            // page's current page maps to the requested viewType and has a binding context;
            // otherwise default(T) comes back. The binding context is cast directly, so a T that
            // does not match it throws InvalidCastException.
            T viewModel = default(T);
            ViewType view = GetViewType(App.BurgerMenuMasterPage.Detail);
            if (view == viewType)
            {
                NavigationPage page = (NavigationPage)App.BurgerMenuMasterPage.Detail;
                var currentPage = page.CurrentPage;

                if (currentPage?.BindingContext != null)
                {
                    viewModel = (T)currentPage.BindingContext;
                }
            }
            return viewModel;
        }

        /// <summary>
        /// Decides, from the page on top of the modal stack, whether currentType may be shown over
        /// it. Over Setting, only the four settings sub-views pass; over ParameterList or
        /// ParameterGroup, every type passes. Any other top page, a non-navigation page, or one
        /// without a current page refuses. For example, over SettingPage a request for
        /// ParameterSetIPv4Page is refused, and CreateView creates nothing.
        /// </summary>
        private bool IsNewPageAllowed(Page page, Type currentType)
        {
            bool isAllowed = false;
            if (page is NavigationPage navigationPage)
            {
                if (navigationPage.CurrentPage != null)
                {
                    var type = navigationPage.CurrentPage.GetType();
                    ViewType viewType = GetViewType(type);
                    ViewType newViewType = GetViewType(currentType);
                    switch (viewType)
                    {

                        case ViewType.Setting:
                            if (newViewType == ViewType.SettingEditDetails
                                || newViewType == ViewType.SettingParameterDisplay
                                || newViewType == ViewType.UpdateOfPackages
                                || newViewType == ViewType.AboutUs)
                            {
                                isAllowed = true;
                            }
                            break;

                        case ViewType.ParameterList:
                        case ViewType.ParameterGroup:
                        case ViewType.ManualControlNotReadyRun:
                        case ViewType.ManualControlNotReadyTakeControl:
                            isAllowed = true;
                            break;
                            
                    }
                }
            }
            return isAllowed;
        }
    }
}
