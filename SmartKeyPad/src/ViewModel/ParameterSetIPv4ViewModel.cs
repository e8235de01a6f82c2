/*
 * Shows an IPv4 parameter. Setting the model copies its title, hex label, four address values and
 * slider visibility into bindable properties, and the back command closes the modal page. The
 * constructor creates the command before it assigns the model. It logs rather than throws if
 * copying the model fails, for example when the model holds fewer than four address values.
 */
using System;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// Parameter IPv4 address view model.
    /// </summary>
    public class ParameterSetIPv4ViewModel : SmartKeyPadBaseModel
    {
        #region Private variables
        private INavigation navigation;
        private ParameterSetIPv4Model parameterSetIPv4Model;
        private bool isFloat;
        private string title;
        private string labelHex;
        private double sliderValue;
        private bool isSliderVisible;
        private string ipAddressValueText1;
        private string ipAddressValueText2;
        private string ipAddressValueText3;
        private string ipAddressValueText4;
        #endregion

        #region Public variables
        /// <summary>
        /// Setting the model refreshes every bound field from it. IpAddressValues needs at least
        /// four entries, and they fill the four text fields in order, index 0 to 3. A null model
        /// throws a NullReferenceException on the Title read.
        /// </summary>
        public ParameterSetIPv4Model ParameterSetIPv4Model
        {
            get { return parameterSetIPv4Model; }
            set
            {
                parameterSetIPv4Model = value;

                Title = parameterSetIPv4Model.Title;
                LabelHex = parameterSetIPv4Model.LabelHex;

                IPAddressValueText1 = parameterSetIPv4Model.IpAddressValues[0];
                IPAddressValueText2 = parameterSetIPv4Model.IpAddressValues[1];
                IPAddressValueText3 = parameterSetIPv4Model.IpAddressValues[2];
                IPAddressValueText4 = parameterSetIPv4Model.IpAddressValues[3];

                IsSliderVisible = parameterSetIPv4Model.IsSliderVisible;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                ChangeAndNotify(ref title, value);
                title = value;
            }
        }

        public string LabelHex
        {
            get { return labelHex; }
            set
            {
                ChangeAndNotify(ref labelHex, value);
                labelHex = value;
            }
        }

        /// <summary>
        /// Not filled from the model. Its change is raised by property name directly instead of
        /// through ChangeAndNotify.
        /// </summary>
        public double SliderValue
        {
            get { return sliderValue; }
            set
            {
                sliderValue = value;
                NotifyPropertyChanged("SliderValue");
            }
        }

        public bool IsSliderVisible
        {
            get { return isSliderVisible; }
            set
            {
                ChangeAndNotify(ref isSliderVisible, value);
                isSliderVisible = value;
            }
        }

        /// <summary>
        /// First of four text fields, one per entry of the model's IpAddressValues.
        /// </summary>
        public string IPAddressValueText1
        {
            get { return ipAddressValueText1; }
            set
            {
                ChangeAndNotify(ref ipAddressValueText1, value);
                ipAddressValueText1 = value;
            }
        }

        public string IPAddressValueText2
        {
            get { return ipAddressValueText2; }
            set
            {
                ChangeAndNotify(ref ipAddressValueText2, value);
                ipAddressValueText2 = value;
            }
        }

        public string IPAddressValueText3
        {
            get { return ipAddressValueText3; }
            set
            {
                ChangeAndNotify(ref ipAddressValueText3, value);
                ipAddressValueText3 = value;
            }
        }

        public string IPAddressValueText4
        {
            get { return ipAddressValueText4; }
            set
            {
                ChangeAndNotify(ref ipAddressValueText4, value);
                ipAddressValueText4 = value;
            }
        }
        #endregion

        #region Commands
        public ICommand BackCommand { get; }

        #endregion

        #region Constructor
        /// <summary>
        /// When construction fails, the error is logged and the page is left with whatever fields
        /// were set before the failure.
        /// </summary>
        public ParameterSetIPv4ViewModel(INavigation navigation, ParameterSetIPv4Model dataModel)
        {
            try
            {
                this.navigation = navigation;
                BackCommand = new Command(OnBack);
                ParameterSetIPv4Model = dataModel;
            }
            catch (Exception ex)
            {
                Util.CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, ".ctor", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\PresentationLayer\\ViewModel\\ParameterSetIPv4ViewModel.cs", 220);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Closes the modal page without awaiting the pop.
        /// </summary>
        private void OnBack()
        {
            navigation.PopModalAsync();
        }

        #endregion
    }
}
