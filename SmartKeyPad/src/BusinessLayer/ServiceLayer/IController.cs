/*
 * Declares what a drive family's controller offers: its menu service providers, page creation,
 * conversion between view types, page types and pages, its view service, and polling.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartKeyPad.Service;
using Xamarin.Forms;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// The pages and services of the connected drive's family.
    /// </summary>
    public interface IController
    {
        /// <summary>
        /// Keyed by Type, so each provider type has at most one entry.
        /// </summary>
        Dictionary<Type, ILanrovelServiceProvider> Services { get; }

        Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null);

        NavigationPage CreateNavigationPage(Type type, Color barBackgroundColor, Color barTextColor);

        ViewType GetViewType(Type type);

        ViewType GetViewType(Page page);

        Type GetPageType(ViewType viewType);

        IViewService GetViewService();

        void StartPollingForType(PollingType type);
    }
}
