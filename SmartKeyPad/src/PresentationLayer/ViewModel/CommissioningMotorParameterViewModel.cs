/*
 * Lists motor parameters for the commissioning flow and opens an editing page for a tapped one.
 * The list and the selected item are both read from getter delegates in motorParamHandlers, which
 * SetDictionaryForMotorParameters must supply before either property is read. LoadItemPage
 * subscribes to the i500CommissioningSequencer message "Commissioning Parameters notify" and then
 * hands navigation to ParameterGroupViewModel. The first such message refreshes the list binding
 * and removes the subscription. OnUpdateSingleMotorParameterValue finds one parameter by address,
 * reads its current value from the drive service and pushes a rebuilt list to the view on the UI
 * thread.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Utility;
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;
using System.Linq;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    public class CommissioningMotorParameterViewModel : Model.SmartKeyPadBaseModel
    {
        #region fields
        private ParameterGroupListItem selectedParameterGroup;
        private IList<ParameterGroupListItem> motorParameterList;
        private ParameterGroupViewModel parameterGroupListModel;
        private Xamarin.Forms.INavigation navigation;
        private bool isSourceModified;
        private Dictionary<string, PropertyHandler<Object>> motorParamHandlers;

        #endregion
        #region Properties
        public System.Windows.Input.ICommand MenuCommand
        {
            get;
        }

        public System.Windows.Input.ICommand SelectParameterCommand
        {
            get;
        }
        #endregion
        #region public Methods

        /// <summary>
        /// The as cast succeeds only when T is Object, because Dictionary is not covariant; for any
        /// other T the field becomes null.
        /// </summary>
        public void SetDictionaryForMotorParameters<T>(Dictionary<string, PropertyHandler<T>> motorParamDictionary)
        {
            motorParamHandlers = motorParamDictionary as Dictionary<String, PropertyHandler<Object>>;
        }

        #endregion

        #region constructor
        bool isFirstTap = true;
        public CommissioningMotorParameterViewModel(Xamarin.Forms.INavigation navigation)
        {
            this.navigation = navigation;
            parameterGroupListModel = new ParameterGroupViewModel();
            MenuCommand = new Xamarin.Forms.Command(OnMenuCommand);

            SelectParameterCommand = new Xamarin.Forms.Command<object>(onSelectParameter);

            // This instance, with SelectedGroupIndex set to "All", replaces the one made above and
            // is the one LoadItemPage uses to show the page.
            parameterGroupListModel = new ParameterGroupViewModel
            {
                SelectedGroupIndex = "All"
            };
        }
        #endregion

        #region Properties
        public IList<ParameterGroupListItem> MotorParameterList
        {
            get
            {
                // Fetched from the getter delegate on every read, so a list stored through the
                // setter is replaced on the next read.
                motorParameterList = motorParamHandlers["MotorParameterList"]() as IList<ParameterGroupListItem>;
                return motorParameterList;
            }
            set => ChangeAndNotify(ref motorParameterList, value);
        }
        public bool IsSourceModified
        {
            get
            {
                return isSourceModified;
            }
            // UpdateOurMotorParamList flips this after each update, so every update raises a
            // change notification whatever the previous value.
            set => ChangeAndNotify(ref isSourceModified, value);
        }
        public ParameterGroupListItem SelectedMotorParameter
        {
            get
            {
                selectedParameterGroup = motorParamHandlers["SelectedMotorParameter"]() as ParameterGroupListItem;
                return selectedParameterGroup;
            }
            // A non-null value opens the page without awaiting it. LoadItemPage(null) resolves the
            // item through this property's getter, which asks the delegate again rather than using
            // the value just stored. Assigning null only notifies, so LoadItemPage can clear the
            // selection without reopening a page.
            set
            {
                ChangeAndNotify(ref selectedParameterGroup, value);
                if (selectedParameterGroup != null)
                {
                    isFirstTap = false;
                    LoadItemPage(null);
                }
            }
        }
        /// <summary>
        /// Triggered when the parameter get updated from the drive and notified thru MessagingCenter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="val"></param>
        private void OnUpdateSingleMotorParameter(i500CommissioningSequencer sender, String val)

        {
            // The subscription made in LoadItemPage is removed after the first message, so later
            // messages do not refresh the list until another page is opened.
            NotifyPropertyChanged("MotorParameterList");
            Xamarin.Forms.MessagingCenter.Unsubscribe<i500CommissioningSequencer, String>
                                       (this, "Commissioning Parameters notify");
        }
        #endregion

        #region Methods

        private void OnMenuCommand(Object obj)
        {
        }

        /// <summary>
        /// Commisioning sq updates
        /// </summary>
        /// <param name="value"></param>
        private void OnUpdateSingleMotorParameterValue(String value)
        {
            try
            {
                string Address = value;
                // Matches by address. Only the first match is updated, and an address with no
                // match does nothing.
                var itemFound = MotorParameterList.Where(arg => arg.Address.Equals(Address)).FirstOrDefault();
                if (null != itemFound)
                {
                    // During simulation the label is first set to the unknown text, which remains
                    // if the drive returns no object for the address.
                    if (ApplicationUtility.IsSimulationInProgress)
                    {
                        itemFound.LabelParameterValue = LocalisedString.TXT_UNKNOWN;
                    }
                    // The LxdObject is disposed when the block exits; its actual value is
                    // formatted through GetValueString before display.
                    using (LxdObject data = SmartKeyPad.Service.DriveService.DriveServiceInstance.GetIndexObjectSubObject(Address, SmartKeyPad.Service.DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList))
                    {

                        if (data != null)
                        {
                            itemFound.LabelParameterValue = data.GetValueString(data.actualValue.ToString());
                            UpdateOurMotorParamList(itemFound);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the lookup or the drive read is only logged.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread. It copies the list, updates the matching item's label and assigns
        /// the copy back; any exception is written to the console.
        /// </summary>
        private void UpdateOurMotorParamList(ParameterGroupListItem itemFound)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // i ends as the position of the first item with the same address; for example,
                    // a match at the third item gives i = 2.
                    int i = -1;
                    var data1 = MotorParameterList.IndexOf(itemFound);
                    foreach (var item in MotorParameterList)
                    {
                        i++;
                        if (item.Address == itemFound.Address)
                        {
                            break;
                        }
                    }
                    System.Console.WriteLine("Index Required " + i);
                    // A fresh list is built and assigned, so the setter sees a new reference and
                    // raises a change notification for MotorParameterList.
                    List<ParameterGroupListItem> firstList = new List<ParameterGroupListItem>(MotorParameterList);
                    firstList[i].LabelParameterValue = itemFound.LabelParameterValue;
                    MotorParameterList = new List<ParameterGroupListItem>(firstList);
                    IsSourceModified = !IsSourceModified;
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.StackTrace);
                }
            });
        }
        /// <summary>
        /// Triggered when the user Tap a motor control parameter in the timing and motor controle page. 
        /// </summary>
        /// <param name="parameter"></param>
        private async void onSelectParameter(object parameter)
        {
            // A parameter that is not a ParameterGroupListItem is ignored.
            var selectedParameter = parameter as ParameterGroupListItem;

            if (selectedParameter != null)
            {
                await LoadItemPage(selectedParameter);
            }
        }

        /// <summary>
        /// Loads the motor parameter setting page based on the Tap event in the masterDetailPage
        /// </summary>
        /// <param name="selectedMotorParameter"></param>
        /// <returns></returns>
        private async Task LoadItemPage(ParameterGroupListItem selectedMotorParameter = null)
        {
            // With no argument it falls back to the SelectedMotorParameter getter. The
            // subscription is made before navigation so a notify message sent while the page is
            // shown is caught. The selection is cleared once ShowSelectedItemPage's task
            // completes.
            if (selectedMotorParameter == null) selectedMotorParameter = SelectedMotorParameter;
            if (selectedMotorParameter != null)
            {
                Xamarin.Forms.MessagingCenter.Subscribe<i500CommissioningSequencer, String>(this, "Commissioning Parameters notify",
                                                   OnUpdateSingleMotorParameter);
                await parameterGroupListModel.ShowSelectedItemPage(navigation, selectedMotorParameter);
                SelectedMotorParameter = null;
            }
        }
        #endregion
    }
}
