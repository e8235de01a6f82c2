/*
 * Holds three diagnosis lists for the fieldbus page: fieldbus entries, system-bus EtherCAT entries
 * and engineering-port entries. The constructor subscribes to "UPDATE_DIAGNOSIS_PAGE" for
 * FieldBusDataModeli900 payloads. Each message assigns all three collections and then recomputes a
 * height value for each list from its item count. Assigning the fieldbus collection also switches
 * between showing the list and showing an info text, depending on whether the collection is null.
 * Dispose removes the subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SmartKeyPad.Service;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
namespace SmartKeyPad.ViewModel
{
    public class Fieldbusi900ViewModel : CarouselViewModelBase
    {
        private Xamarin.Forms.INavigation navigation;

        private FieldBusModel fieldBusModel;

        private ObservableCollection<FieldBusModel> fieldBusModelCollection;

        private ObservableCollection<SystembusEtherCATDataModel> systemBusEtherCATDataCollection;

        private ObservableCollection<EngineeringPortModel> engineeringPortDataCollection;

        /// <summary>
        /// Both flags are set only by the FieldBusModelCollection setter, and after the first
        /// assignment they are always opposite to each other.
        /// </summary>
        private bool isFieldBusAvailable;

        private bool isInfoTextVisible;

        /// <summary>
        /// Heights are derived from the item counts in OnListSizeChanged, giving each list 50 per
        /// row plus 5.
        /// </summary>
        private int fieldbusListHeight;

        private int engineeringPortListHeight;

        private int systemBusListHeight;
        public Fieldbusi900ViewModel(Xamarin.Forms.INavigation navigation)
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
        public bool IsFieldBusAvailable
        {
            get
            {
                return isFieldBusAvailable;
            }
            set
            {
                ChangeAndNotify(ref isFieldBusAvailable, value, "IsFieldBusAvailable");
            }
        }
        public bool IsInfoTextVisible
        {
            get
            {
                return isInfoTextVisible;
            }
            set
            {
                ChangeAndNotify(ref isInfoTextVisible, value, "IsInfoTextVisible");
            }
        }
        public ObservableCollection<FieldBusModel> FieldBusModelCollection
        {
            get
            {
                return fieldBusModelCollection;
            }
            set
            {

                ChangeAndNotify(ref fieldBusModelCollection, value, "FieldBusModelCollection");
                // The visibility flags follow the new value: null hides the fieldbus list and
                // shows the info text, while any non-null collection, even an empty one, shows the
                // list.
                if (fieldBusModelCollection == null)
                {
                    IsFieldBusAvailable = false;
                    IsInfoTextVisible = true;
                }
                else
                {
                    IsFieldBusAvailable = true;
                    IsInfoTextVisible = false;
                }
            }
        }
        /// <summary>
        /// Assigned from each update without touching the visibility flags; its row count feeds
        /// SystemBusListHeight.
        /// </summary>
        public ObservableCollection<SystembusEtherCATDataModel> SystemBusEtherCATDataCollection
        {
            get
            {
                return systemBusEtherCATDataCollection;
            }
            set
            {

                base.ChangeAndNotify(ref systemBusEtherCATDataCollection, value, "SystemBusEtherCATDataCollection");
            }
        }
        public ObservableCollection<EngineeringPortModel> EngineeringPortDataCollection
        {
            get
            {
                return engineeringPortDataCollection;
            }
            set
            {

                base.ChangeAndNotify(ref engineeringPortDataCollection, value, "EngineeringPortDataCollection");
            }
        }

        public int FieldbusListHeight
        {
            get
            {
                return fieldbusListHeight;
            }
            set
            {
                ChangeAndNotify(ref fieldbusListHeight, value, "FieldbusListHeight");
            }
        }
        public int EngineeringPortListHeight
        {
            get
            {
                return engineeringPortListHeight;
            }
            set
            {
                ChangeAndNotify(ref engineeringPortListHeight, value, "EngineeringPortListHeight");
            }
        }
        public int SystemBusListHeight
        {
            get
            {
                return systemBusListHeight;
            }
            set
            {
                ChangeAndNotify(ref systemBusListHeight, value, "SystemBusListHeight");
            }
        }
        public void UnsubscribeFieldBusDataListener()
        {
            try
            {                
                // The argument type must match the subscribe call, since MessagingCenter keys
                // subscriptions by message name, sender type and argument type.
                Xamarin.Forms.MessagingCenter.Unsubscribe<DriveService, FieldBusDataModeli900>(this, "UPDATE_DIAGNOSIS_PAGE");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "UnsubscribeFieldBusDataListener", @"C:\NewProjects\SKA - 1.9.3\SmartKeyPad\PresentationLayer\ViewModel\Fieldbusi900ViewModel.cs", 183);
            }
        }

        public void SubscribeFieldBusDataListener()
        {
            try
            {
                // Only messages whose argument is a FieldBusDataModeli900 reach this handler,
                // although other view models listen on the same message name with other payload
                // types.
                Xamarin.Forms.MessagingCenter.Subscribe<DriveService, FieldBusDataModeli900>(this, "UPDATE_DIAGNOSIS_PAGE", OnUpdatei900FieldBusPage);
            }
            catch(Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "SubscribeFieldBusDataListener", @"C:\NewProjects\SKA - 1.9.3\SmartKeyPad\PresentationLayer\ViewModel\Fieldbusi900ViewModel.cs", 198);
            }
        }
        public override void Dispose()
        {
            UnsubscribeFieldBusDataListener();
        }
        private void OnListSizeChanged()
        {
            // The heights are computed on a thread-pool task, so the property setters and their
            // change notifications run off the calling thread.
            Task.Run(() =>
            {
                // A null fieldbus collection leaves FieldbusListHeight at its previous value.
                // Example: 3 rows give 3 * 50 + 5 = 155, and an empty list gives 5.
                if (FieldBusModelCollection != null)
                {
                    FieldbusListHeight = (FieldBusModelCollection.Count * 50) + 5;
                }
                SystemBusListHeight = (SystemBusEtherCATDataCollection.Count * 50) + 5;
                EngineeringPortListHeight = (EngineeringPortDataCollection.Count * 50) + 5;
            });
        }
        private void OnUpdatei900FieldBusPage(DriveService sender, object value)
        {
            if (value is FieldBusDataModeli900)
            {
                // The heights are recomputed only after all three collections have been assigned
                // from this payload.
                FieldBusModelCollection = (value as FieldBusDataModeli900).FieldBusCollection;
                SystemBusEtherCATDataCollection = (value as FieldBusDataModeli900).SystembusEtherCatCollection;
                EngineeringPortDataCollection = (value as FieldBusDataModeli900).EngineeringPortCollection;
                OnListSizeChanged();
            }
        }
    }
}
