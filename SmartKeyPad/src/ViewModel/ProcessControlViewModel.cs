/*
 * Feeds the process-control carousel page with values pushed from DriveService. The constructor
 * subscribes through MessagingCenter to "UPDATE_DIAGNOSIS_PAGE" messages that carry a
 * ProcessControlModel. The handler swaps in that model, and its private setter copies the IP,
 * output, image and sub-model values into notifying properties for binding. Dispose removes the
 * subscription.
 */
using System;
using Xamarin.Forms;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using System.Collections.ObjectModel;
using SmartKeyPad.Util;
using Acr.UserDialogs;

namespace SmartKeyPad.ViewModel
{
    public class ProcessControlViewModel : CarouselViewModelBase
    {
        #region Declarations
        private INavigation navigation;
        string processControlMotorSrc = string.Empty;
        string processControlOP = string.Empty;
        string processControlCircuitDiagramSrc = string.Empty;
        string processControlIPThree = string.Empty;
        string processControlIPTwo = string.Empty;
        string processControlIPOne = string.Empty;
        private ProcessControlModel processControlModel;
        ObservableCollection<ProcessControlSubModel> processControlSubModelCollection;
        #endregion
        #region Properties
        /// <summary>
        /// Private, so only the message handler replaces it; each value goes through its public
        /// property so bound views are notified.
        /// </summary>
        private ProcessControlModel ProcessControlModel
        {
            get
            {
                return processControlModel;
            }
            set
            {
                processControlModel = value;
                ProcessControlIPOne = processControlModel.ProcessControlIPOne;
                ProcessControlIPTwo = processControlModel.ProcessControlIPTwo;
                ProcessControlIPThree = processControlModel.ProcessControlIPThree;
                ProcessControlCircuitDiagramSrc = processControlModel.ProcessControlCircuitDiagramSrc;
                ProcessControlOP = processControlModel.ProcessControlOP;
                ProcessControlMotorSrc = processControlModel.ProcessControlMotorSrc;
                // The collection reference is shared, not copied, so later changes to the model's
                // collection show in the bound view.
                ProcessControlSubModelCollection = processControlModel.ProcessControlSubModelCollection;
            }
        }

        /// <summary>
        /// Tells the carousel base which page this is and which polling type to use for it.
        /// </summary>
        public override CarouselViewType CarouselViewType => CarouselViewType.ProcessControl;
        public override PollingType PollingType => PollingType.Process;
        public ObservableCollection<ProcessControlSubModel> ProcessControlSubModelCollection
        {
            get
            {
                return processControlSubModelCollection;
            }
            set
            {
                ChangeAndNotify(ref processControlSubModelCollection, value, nameof(ProcessControlSubModelCollection));
            }
        }
        public string ProcessControlMotorSrc
        {
            get
            {
                return processControlMotorSrc;
            }
            set
            {
                ChangeAndNotify(ref processControlMotorSrc, value, "ProcessControlMotorSrc");
            }
        }
        public string ProcessControlOP
        {
            get
            {
                return processControlOP;
            }
            set
            {
                ChangeAndNotify(ref processControlOP, value, "ProcessControlOP");
            }
        }
        public string ProcessControlCircuitDiagramSrc
        {
            get
            {
                return processControlCircuitDiagramSrc;
            }
            set
            {
                ChangeAndNotify(ref processControlCircuitDiagramSrc, value, "ProcessControlCircuitDiagramSrc");
            }
        }
        public string ProcessControlIPThree
        {
            get
            {
                return processControlIPThree;
            }
            set
            {
                ChangeAndNotify(ref processControlIPThree, value, "ProcessControlIPThree");
            }
        }
        public string ProcessControlIPTwo
        {
            get
            {
                return processControlIPTwo;
            }
            set
            {
                ChangeAndNotify(ref processControlIPTwo, value, "ProcessControlIPTwo");
            }
        }
        public string ProcessControlIPOne
        {
            get
            {
                return processControlIPOne;
            }
            set
            {
                ChangeAndNotify(ref processControlIPOne, value, "ProcessControlIPOne");
            }
        }
        #endregion
        /// <summary>
        /// Subscribing in the constructor means updates arrive as soon as the instance exists.
        /// </summary>
        public ProcessControlViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            SubscribeProcessControlDataListener();
        }
        public void UnsubscribeProcessControlDataListener()
        {
            try
            {
                // Removes this instance's subscription for that message key and these sender and
                // payload types; exceptions are logged and not rethrown.
                MessagingCenter.Unsubscribe<DriveService, ProcessControlModel>(this, "UPDATE_DIAGNOSIS_PAGE");
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }
        public void SubscribeProcessControlDataListener()
        {
            try
            {
                // The sender and payload types are part of the subscription, so only messages sent
                // by DriveService with a ProcessControlModel reach the handler.
                MessagingCenter.Subscribe<DriveService, ProcessControlModel>(this, "UPDATE_DIAGNOSIS_PAGE", OnUpdateProcessControlPage);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }
        /// <summary>
        /// Dispose only unsubscribes; nothing else is released.
        /// </summary>
        public override void Dispose()
        {
            UnsubscribeProcessControlDataListener();
        }
        void OnUpdateProcessControlPage(DriveService sender, object value)
        {
            // Payloads that are not a ProcessControlModel, including null, are ignored.
            if (value is ProcessControlModel)
            {
                // The cast already yields a ProcessControlModel; assigning it through the property
                // refreshes every bound value.
                ProcessControlModel = (ProcessControlModel)Convert.ChangeType((ProcessControlModel)value, typeof(ProcessControlModel));
            }
        }
    }
}
