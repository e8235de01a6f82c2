/*
 * Picks a commissioning sequencer once, at construction, and shares it with the container view
 * model that CreateNavigationPage builds. The offline-file option is checked first, then whether
 * the connected drive's product type contains "IOFW6"; otherwise the standard sequencer is used. A
 * drive-disconnected message is relayed as "CONNECTIVITY_CHANGED" and then unsubscribed, so it is
 * relayed at most once per subscription. CloseService also unsubscribes before closing the
 * sequencer. CreateView pushes any page the view service returns as a modal.
 */
using System;
using System.Threading.Tasks;
using SmartKeyPad.UI;
using Xamarin.Forms;
using SmartKeyPad.Service;
using SmartKeyPad.ViewModel;
using SmartKeyPad.Utility;
using SmartKeyPad.Communication;
using static SmartKeyPad.ViewModel.BasicCommissioningContainerViewModel;

namespace SmartKeyPad.BusinessLayer.ServiceLayer.ServiceProvider
{
    internal class CommissioningServiceProvider : ILanrovelServiceProvider
    {
        /// <summary>
        /// Set only in the constructor; read by CreateNavigationPage, CloseService and the
        /// CommissioningSequencer property.
        /// </summary>
        private ICommissioningServiceProvider commissioningSequencer;

        public CommissioningServiceProvider()
        {
            try
            {
                // Create commissioning sequencer based on the selected option and the connected drive
                if (ApplicationUtility.IsGDCFileOptionSelected)
                {
                    commissioningSequencer = new i500OfflineCommissioningSequencer();
                }
                                else if (DriveService.DriveServiceInstance.ConnectedDrive.ProductType.Contains("IOFW6"))
                                {
                                    commissioningSequencer = new i500MotecCommissioningSequencer();
                                }
                else
                {
                    commissioningSequencer = new i500CommissioningSequencer();
                }

                // Subscribe to the event when conneced device is disconnected
                MessagingCenter.Subscribe<CommunicationService>(this, "Basic_Commissioning_Drive_Disconnected", OnDriveConnectivityChange);
            }
            catch (Exception ex)
            {
                // Any failure while choosing the sequencer or subscribing is written to the
                // console and rethrown, so construction fails and the caller gets no provider.
                Console.WriteLine("Always {0} ", ex.Message);
                throw;
            }

        }

        public void OnDriveConnectivityChange(CommunicationService obj)
        {
            // Notify subscribed pages on drive connectivity change
            MessagingCenter.Send<CommunicationService>(obj, "CONNECTIVITY_CHANGED");
            // Because the handler unsubscribes after the first relay, later disconnects are not
            // forwarded for this provider.
            MessagingCenter.Unsubscribe<CommunicationService>(this, "Basic_Commissioning_Drive_Disconnected");
        }

        public ICommissioningServiceProvider CommissioningSequencer
        {
            get { return commissioningSequencer; }
        }

        /// <summary>
        /// Closes the service.
        /// </summary>
        /// <returns>The service.</returns>
        public async Task<bool> CloseService()
        {
            // Un subscribe from key drive disconnected
            MessagingCenter.Unsubscribe<CommunicationService>(this, "Basic_Commissioning_Drive_Disconnected");
            // Unsubscribing first keeps a disconnect that arrives while closing from being
            // relayed.
            return await commissioningSequencer?.Close();
        }

        public NavigationPage CreateNavigationPage(Color barBackgroundColor, Color barTextColor)
        {
            var navigationPage = DependencyService.Get<IViewService>().CreateNavigationPage(typeof(BasicCommissioningContainerPage), barBackgroundColor, barTextColor);
            // The view model gets the root page's navigation and the very sequencer instance this
            // provider holds, so both work on one sequencer.
            var viewModel = new BasicCommissioningContainerViewModel(navigationPage.RootPage.Navigation, commissioningSequencer);

            // Create next, back and menu commands
            if (ApplicationUtility.IsGDCFileOptionSelected)
            {
                viewModel.NextCommand = new BasicCommissioningOfflineNextCommand();
            }
            else
            {
                viewModel.NextCommand = new BasicCommissioningNextCommand();
            }
            viewModel.BackCommand = new BasicCommissioningBackCommand();
            viewModel.MenuCommand = new BasicCommissioningMenuCommand();

            navigationPage.RootPage.BindingContext = viewModel;
            return navigationPage;
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns>The view.</returns>
        /// <param name="navigation">Navigation.</param>
        public async Task<NavigationPage> CreateView(ViewType view, INavigation navigation, object data = null)
        {
            var page = await DependencyService.Get<IViewService>().CreateView(view, navigation, data);

            if (page != null)
            {
                await navigation.PushModalAsync(page);
            }

            return page;
        }
    }
}
