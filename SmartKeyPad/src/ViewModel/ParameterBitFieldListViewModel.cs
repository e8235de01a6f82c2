/*
 * Shows the bits of a bit-field parameter as a checkable list in a modal page and writes the
 * chosen value back to the drive. The constructor stores the incoming model through a private
 * property whose setter copies its texts, list and accept-button flag onto bindable properties and
 * records the parameter's data type. It then sizes the list and builds a decimal and hexadecimal
 * label. That label is rebuilt whenever a tapped editable row is toggled or any "CheckBoxChanged"
 * message carrying a ParameterBitFieldList arrives. Accepting hands the write to the model and
 * then closes the page, closes two pages when no drive is connected, or shows an alert and allows
 * accepting again.
 */
namespace SmartKeyPad.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using SmartKeyPad.Model;
    using SmartKeyPad.Service;
    using SmartKeyPad.Util;
    using SmartKeyPad.Utility;
    using Xamarin.Forms;

    public class ParameterBitFieldListViewModel : SmartKeyPadBaseModel
    {
        #region Private Setters

        /// <summary>
        /// To bind and intialize all the required data to the view.
        /// </summary>
        private ParameterBitFieldListModel ParameterBitFieldListModel
        {
            get => parameterBitFieldListModel;
            set
            {
                parameterBitFieldListModel = value;
                // The cast records the model's data type, which later picks the hexadecimal width;
                // it must be set before the label is built, because SetValueOfSelectedBitsOnUI
                // reads it.
                dataType = (GCIParameterDataType)ParameterBitFieldListModel.ParameterDataType;
                this.LabelListHeaderText = parameterBitFieldListModel.LabelListHeaderText;
                this.LabelListSubHeaderText = parameterBitFieldListModel.LabelListSubHeaderText;
                this.Title = parameterBitFieldListModel.Title;
                this.ParameterBitFieldList = parameterBitFieldListModel.ParameterBitFieldList;
                // Reads the model's lowercase isAcceptButtonVisible member, replacing the default
                // of true held by the backing field.
                this.IsAcceptButtonVisible = parameterBitFieldListModel.isAcceptButtonVisible;
            }
        }
        #endregion
        #region Properties
        ParameterBitFieldListModel parameterBitFieldListModel;

        private ParameterBitFieldList selectedParameter;
        /// <summary>
        /// Guards the accept action. It becomes true once construction finishes, is set false on
        /// the first accept, and is set back to true only after the failure alert, so repeated taps
        /// while a write is pending do nothing.
        /// </summary>
        bool isFirst;

        bool isAcceptButtonVisible = true;

        private int listViewHeight;

        GCIParameterDataType dataType;

        private ObservableCollection<ParameterBitFieldList> parameterBitFieldList;

        private string title;
        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        /// <value>The items source.</value>
        public ObservableCollection<ParameterBitFieldList> ParameterBitFieldList
        {
            get => parameterBitFieldList;
            set
            {
                this.ChangeAndNotify(ref parameterBitFieldList, value);
            }

        }
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get => title;
            set => ChangeAndNotify(ref title, value);
        }

        private string labelListSubHeaderText;
        /// <summary>
        /// Gets or sets the list sub header text.
        /// </summary>
        /// <value>The list sub header text.</value>
        public string LabelListSubHeaderText
        {
            get => labelListSubHeaderText;
            set => ChangeAndNotify(ref labelListSubHeaderText, value);
        }

        private string labelListHeaderText;
        /// <summary>
        /// Gets or sets the list header text.
        /// </summary>
        /// <value>The list header text.</value>
        public string LabelListHeaderText
        {
            get => labelListHeaderText;
            set => ChangeAndNotify(ref labelListHeaderText, value);
        }

        /// <summary>
        /// Gets or sets the command button accept command.
        /// </summary>
        private ICommand commandButtonAcceptClicked;
        public ICommand CommandButtonAcceptClicked
        {
            get { return commandButtonAcceptClicked; }
            set { ChangeAndNotify(ref commandButtonAcceptClicked, value); }
        }

        public bool IsAcceptButtonVisible
        {
            get => isAcceptButtonVisible;
            set => ChangeAndNotify(ref isAcceptButtonVisible, value);
        }

        /// <summary>
        /// Gets or sets the value header text.
        /// </summary>
        private string labelValueHeader = LocalisedString.TXT_DECIAML_HEXADECIMAL;
        /// <summary>
        /// The value header defaults to a localised caption, and LabelValue stays empty until the
        /// constructor builds it from the bits.
        /// </summary>
        public string LabelValueHeader
        {
            get { return labelValueHeader; }
            set { ChangeAndNotify(ref labelValueHeader, value); }
        }

        private string labelValue = string.Empty;
        public string LabelValue
        {
            get { return labelValue; }
            set { ChangeAndNotify(ref labelValue, value); }
        }
        #endregion

        /// <summary>
        /// Gets the back command.
        /// </summary>
        private readonly ICommand backCommand;
        public ICommand BackCommand => backCommand;

        /// <summary>
        /// Gets the item tapped command.
        /// </summary>
        private readonly ICommand itemTappedCommand;
        public ICommand ItemTappedCommand => itemTappedCommand;

        /// <summary>
        /// Setting the selection only notifies the view; the toggle happens through
        /// ItemTappedCommand, which calls ItemSelected and reads this property.
        /// </summary>
        public ParameterBitFieldList SelectedParameter
        {
            get => selectedParameter;
            set
            {
                ChangeAndNotify(ref selectedParameter, value);
            }
        }
        #region Constructor

        private INavigation navigation;
        /// <summary>
        /// initialize all the commands
        /// </summary>
        /// <param name="navigation"></param>
        /// <param name="dataModel">Data Model</param>
        public ParameterBitFieldListViewModel(INavigation navigation, ParameterBitFieldListModel dataModel)
        {
            this.navigation = navigation;
            CommandButtonAcceptClicked = new Command(OnCommandButtonAcceptClicked);
            this.backCommand = new Command(OnBack);
            this.itemTappedCommand = new Command(OnItemTap);


            ParameterBitFieldListModel = dataModel;
            // Each row gets 45 units of height, so a field with 8 bits gets 360. This line reads
            // the model, so it must follow the assignment above.
            ListViewHeight = ParameterBitFieldListModel.ParameterBitFieldList.Count * 45;
            InitializeData();
            isFirst = true;

            // Any ParameterBitFieldList that sends "CheckBoxChanged" makes this page rebuild its
            // label; the sent object itself is ignored.
            MessagingCenter.Subscribe<ParameterBitFieldList>(this, "CheckBoxChanged", OnCheckBoxChanged);
        }

        void OnCheckBoxChanged(ParameterBitFieldList obj)
        {
            SetValueOfSelectedBitsOnUI();
        }
        public int ListViewHeight
        {
            get => listViewHeight;
            set => ChangeAndNotify(ref listViewHeight, value);
        }
        #endregion

        #region Methods
        void OnBack()
        {
            this.navigation.PopModalAsync();
        }

        void OnItemTap()
        {
            ItemSelected();
        }

        /// <summary>
        /// Handling of Click Event of SetParam Button
        /// </summary>
        /// <param name="obj"></param>
        private void OnCommandButtonAcceptClicked(object obj)
        {
            if (!isFirst)
                return;
            isFirst = false;
            CallSetParameterValue();
            if (ApplicationUtility.IsGDCFileOptionSelected)
            {
                TransferService.TransferServiceSharedInstance.SaveParametersinExistingGDCFile();
            }
        }
        private async Task<bool> CallSetParameterValue()
        {

            bool isValueSave = await ParameterBitFieldListModel.SetParameterValue();
            if (isValueSave)
            {
                // Flags application-wide that a parameter changed, then closes this page and waits
                // for the pop to finish.
                ApplicationUtility.IsParameterChanged = true;
                await navigation.PopModalAsync();
            }
            else if (DriveService.DriveServiceInstance.ConnectedDrive == null)
            {
                // With no drive connected, two modal pages are closed: this one and the one
                // beneath it.
                navigation.PopModalAsync();
                navigation.PopModalAsync();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(null, LocalisedString.TXT_PARAMETER_SET_VALUE_FAILUAR, LocalisedString.TXT_OK_CAMEL_CASE);
                // Because the alert is awaited, accepting becomes possible again only after the
                // user dismisses it.
                isFirst = true;
            }
            return isValueSave;
        }

        // update the parameter if any change is triggered in drive while the page is active
        void OnUpdateBitFieldListPage(DriveService sender, ParameterBitFieldListModel value)
        {
            // Replacing the model also replaces the bound list and the data type, so the label is
            // rebuilt from the new list.
            ParameterBitFieldListModel = value;
            SetValueOfSelectedBitsOnUI();

        }

        void InitializeData()
        {
            SetValueOfSelectedBitsOnUI();
        }

        /// <summary>
        /// called when item is tapped in list
        /// </summary>
        void ItemSelected()
        {
            try
            {
                if (SelectedParameter != null)
                {
                    // IndexOf returns -1 if the selection is not in the model's list; the indexer
                    // then throws, and the catch below logs the message instead of letting it
                    // escape.
                    int selectedIndex = ParameterBitFieldListModel.ParameterBitFieldList.IndexOf(SelectedParameter);
                    // toggle the checkbox of the tapped index only if it is editable
                    if (ParameterBitFieldListModel.ParameterBitFieldList[selectedIndex].IsEditable)
                    {
                        // Only ImageCheckbox is flipped here, while the label below is built from
                        // each row's IsSelected value.
                        ParameterBitFieldListModel.ParameterBitFieldList[selectedIndex].ImageCheckbox = !ParameterBitFieldListModel.ParameterBitFieldList[selectedIndex].ImageCheckbox;
                        SetValueOfSelectedBitsOnUI();
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ItemSelected");
            }
        }

        /// <summary>
        /// Builds the label from the rows' IsSelected flags. Each row's digit is prepended, so the
        /// first row becomes the least significant bit. For rows true, false, true the string grows
        /// "1", "01", "101", which gives 5 and is shown as "5 / 0x05" for an unsigned 8-bit
        /// parameter.
        /// </summary>
        void SetValueOfSelectedBitsOnUI()
        {
            string selectedValue = string.Empty;
            char boolSet = '1';
            char boolReset = '0';
            foreach (ParameterBitFieldList value in ParameterBitFieldListModel.ParameterBitFieldList)
            {
                if (value.IsSelected)
                {
                    selectedValue = boolSet + selectedValue;
                }
                else
                {
                    selectedValue = boolReset + selectedValue;
                }
            }
            long intValue = Convert.ToInt64(selectedValue, 2);

            string hexFormat = string.Empty;
            // The switch sets the hex digit count to the type's width and pads with zeros, so 10
            // as X4 becomes "000A". For any other type the format stays empty, and the default
            // general format, which writes decimal digits, follows the 0x.
            switch (dataType)
            {
                case GCIParameterDataType.UNSIGNED_8:
                    hexFormat = "X2";
                    break;
                case GCIParameterDataType.UNSIGNED_16:
                    hexFormat = "X4";
                    break;
                case GCIParameterDataType.UNSIGNED_32:
                    hexFormat = "X8";
                    break;
                case GCIParameterDataType.UNSIGNED_64:
                    hexFormat = "X16";
                    break;
            }
            // The binary string is parsed again for each part; "D" writes the decimal value
            // without padding.
            LabelValue = string.Format("{0} / 0x{1}", Convert.ToInt64(selectedValue, 2).ToString("D"), Convert.ToInt64(selectedValue, 2).ToString(hexFormat));
        }
        #endregion
    }
}
