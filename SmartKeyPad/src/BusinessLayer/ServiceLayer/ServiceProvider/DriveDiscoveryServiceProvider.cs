/*
 * Opens the drive discovery screen. Both its navigation page and any secondary view come from the
 * IViewService that DependencyService resolves. CreateView pushes a non-null page modally on the
 * caller's navigation before returning it, and CloseService completes with false without doing
 * anything.
 */
using System;
using System.Threading.Tasks;
using SmartKeyPad.UI;
using Xamarin.Forms;

namespace SmartKeyPad.BusinessLayer.ServiceLayer.ServiceProvider
{
    public class DriveDiscoveryServiceProvider : ILanrovelServiceProvider
    {
        public Task<bool> CloseService()
        {
            return Task.FromResult(false);
        }

        public NavigationPage CreateNavigationPage(Color barBackgroundColor, Color barTextColor)
        { 
            return DependencyService.Get<IViewService>().CreateNavigationPage(typeof(DriveDiscoveryPage),barBackgroundColor,barTextColor);
        }

        public async Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null)
        {
            NavigationPage page = await DependencyService.Get<IViewService>().CreateView(view, navigation, data);
            if (page != null)
            {
                await navigation.PushModalAsync(page);
            }
            return page;
        }        
    }
}
