using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// The app's frame once it is past the Get started page: the burger menu as master, and the
    /// page of the chosen menu item as detail, which the app swaps.
    /// </summary>
    public class BurgerMenuMasterPage : MasterDetailPage
    {
        public BurgerMenuMasterPage()
        {
            Master = new BurgerMenuPage();
            BindingContext = new BurgerMenuMasterViewModel();
        }
    }
}
