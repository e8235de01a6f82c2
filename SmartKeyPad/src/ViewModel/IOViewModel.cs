/*
 * Keeps the I/O list of a carousel page current with data pushed by DriveService. The constructor
 * subscribes to "UPDATE_DIAGNOSIS_PAGE" for payloads of type ObservableCollection<IOModel>. Each
 * matching message replaces IoModelCollection through ChangeAndNotify. Dispose removes the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SmartKeyPad.Service;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
namespace SmartKeyPad.ViewModel
{
    public class IOViewModel : CarouselViewModelBase
    {
        private Xamarin.Forms.INavigation navigation;

        private IList<IOModel> ioModelCollection;

        public IOViewModel(Xamarin.Forms.INavigation navigation)
        {
            this.navigation = navigation;
            SubscribeIODataListener();
        }
        public override CarouselViewType CarouselViewType
        {
            get
            {
                return CarouselViewType.IO;
            }
        }

        public override PollingType PollingType
        {
            get
            {
                return PollingType.IO;
            }
        }
        public IList<IOModel> IoModelCollection
        {
            get
            {
                return ioModelCollection;
            }
            set
            {

                ChangeAndNotify(ref ioModelCollection, value, "IoModelCollection");
            }
        }
        public void UnsubscribeIODataListener()
        {
            try
            {
                // Uses the same type arguments as the subscribe call; MessagingCenter matches
                // subscriptions by message name, sender type and argument type, so other arguments
                // would remove nothing.
                Xamarin.Forms.MessagingCenter.Unsubscribe<DriveService, ObservableCollection<IOModel>>(this, "UPDATE_DIAGNOSIS_PAGE");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "UnsubscribeIODataListener", @"C:\NewProjects\SKA - 1.9.3\SmartKeyPad\PresentationLayer\ViewModel\IOViewModel.cs", 84);
            }
        }

        public void SubscribeIODataListener()
        {
            try
            {
                // The message name is shared with the other diagnosis view models, and the IOModel
                // collection argument type is what routes only I/O data here.
                Xamarin.Forms.MessagingCenter.Subscribe<DriveService, ObservableCollection<IOModel>>(this, "UPDATE_DIAGNOSIS_PAGE", OnUpdateIOPage);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "SubscribeIODataListener", @"C:\NewProjects\SKA - 1.9.3\SmartKeyPad\PresentationLayer\ViewModel\IOViewModel.cs", 100);
            }
        }
        public override void Dispose()
        {
            UnsubscribeIODataListener();
        }
        /// <summary>
        /// OnUpdateIOPage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void OnUpdateIOPage(DriveService sender, object value)
        {
            // Payloads of other types are ignored and the current list stays as it is; a matching
            // collection is stored as the same instance, not a copy.
            if (value is ObservableCollection<IOModel>)
            {
                IoModelCollection = value as IList<IOModel>;
            }
        }
    }
}
