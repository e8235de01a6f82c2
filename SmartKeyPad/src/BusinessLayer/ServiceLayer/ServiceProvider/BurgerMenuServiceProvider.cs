/*
 * Builds the menu's navigation page and its modal views through the registered IViewService.
 * CloseService does no work and reports false.
 */
using System.Threading.Tasks;
using SmartKeyPad.UI;
using Xamarin.Forms;

namespace SmartKeyPad.BusinessLayer.ServiceLayer.ServiceProvider
{
    internal class BurgerMenuServiceProvider : ILanrovelServiceProvider
    {
        public Task<bool> CloseService()
        {
            return Task.FromResult(false);
        }

        public NavigationPage CreateNavigationPage(Color barBackgroundColor, Color barTextColor)
        {
            return DependencyService.Get<IViewService>().CreateNavigationPage(typeof(BurgerMenuPage), barBackgroundColor, barTextColor);
        }

        public async Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null)
        {
            var page = await DependencyService.Get<IViewService>().CreateView(view, navigation, data);
            if (page != null)
            {
                // Only a page the view service actually built is pushed modally; a null result is
                // handed back to the caller without being pushed.
                await navigation.PushModalAsync(page);
            }
            return page;
        }
    }
}
