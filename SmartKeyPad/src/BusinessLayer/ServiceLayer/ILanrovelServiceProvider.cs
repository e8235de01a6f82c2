using System.Threading.Tasks;
using Xamarin.Forms;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// Creates the pages of one burger menu item for the connected drive.
    /// </summary>
    public interface ILanrovelServiceProvider
    {
        Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null);

        NavigationPage CreateNavigationPage(Color barBackgroundColor, Color barTextColor);

        Task<bool> CloseService();
    }
}
