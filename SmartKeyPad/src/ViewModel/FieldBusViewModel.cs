/*
 * Keeps a fieldbus list for a carousel page in step with data pushed by DriveService. The
 * constructor subscribes to the "UPDATE_DIAGNOSIS_PAGE" message for payloads of type
 * ObservableCollection<FieldBusModel>. Each such message replaces FieldBusModelCollection, which
 * hands the new list to the bound view through ChangeAndNotify. Dispose removes the subscription,
 * so updates stop once the page is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SmartKeyPad.Service;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
namespace SmartKeyPad.ViewModel
{
    public class FieldBusViewModel : CarouselViewModelBase
    {
        private Xamarin.Forms.INavigation navigation;

        private FieldBusModel fieldBusModel;

        private IList<FieldBusModel> fieldBusModelCollection;

        public FieldBusViewModel(Xamarin.Forms.INavigation navigation)
        {
            this.navigation = navigation;
            SubscribeFieldBusDataListener();
        }
        public override CarouselViewType CarouselViewType
        {
            get
            {
                return CarouselViewType.FieldBus;
            }
        }

        public override PollingType PollingType
        {
            get
            {
                return PollingType.Fieldbus;
            }
        }
        public IList<FieldBusModel> FieldBusModelCollection
        {
            get
            {
                return fieldBusModelCollection;
            }
            set
            {

                ChangeAndNotify(ref fieldBusModelCollection, value, "FieldBusModelCollection");
            }
        }
        public void UnsubscribeFieldBusDataListener()
        {
            try
            {
                // The type arguments must match those used when subscribing, because
                // MessagingCenter keys a subscription by message name, sender type and argument
                // type; a mismatch would leave the handler registered.
                Xamarin.Forms.MessagingCenter.Unsubscribe<DriveService, ObservableCollection<FieldBusModel>>(this, "UPDATE_DIAGNOSIS_PAGE");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "UnsubscribeFieldBusDataListener", @"C:\NewProjects\SKA - 1.9.3\SmartKeyPad\PresentationLayer\ViewModel\FieldBusViewModel.cs", 92);
            }
        }

        public void SubscribeFieldBusDataListener()
        {
            try
            {
                // Other view models subscribe to the same message name with different argument
                // types; only messages sent with an ObservableCollection<FieldBusModel> argument
                // reach this handler.
                Xamarin.Forms.MessagingCenter.Subscribe<DriveService, ObservableCollection<FieldBusModel>>(this, "UPDATE_DIAGNOSIS_PAGE", OnUpdateFieldBusPage);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "SubscribeFieldBusDataListener", @"C:\NewProjects\SKA - 1.9.3\SmartKeyPad\PresentationLayer\ViewModel\FieldBusViewModel.cs", 107);
            }
        }
        public override void Dispose()
        {
            UnsubscribeFieldBusDataListener();
        }
        /// <summary>
        /// OnUpdateFieldBusPage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void OnUpdateFieldBusPage(DriveService sender, object value)
        {
            // The type check guards the cast; any other payload is ignored and the current list
            // stays in place.
            if (value is ObservableCollection<FieldBusModel>)
            {
                FieldBusModelCollection = value as IList<FieldBusModel>;
            }
        }
    }
}
