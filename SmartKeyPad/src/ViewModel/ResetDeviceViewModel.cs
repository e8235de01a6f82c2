/*
 * Backs a page where the user picks reset steps for the connected drive, then runs those steps in
 * a fixed order as parameter writes. Taps arrive as string command parameters through
 * OptionIconClicked. Each tap either picks one of the four ResetOptions or flips one of the bool
 * Image* selection flags, while the Is* flags decide which rows are enabled and set their Opacity
 * values. SetInitialValues runs once from the constructor through SetData; it fills labels and
 * default selections and locks rows according to the drive's write protection state. The reset
 * button shows a progress popup and awaits ResetDevice, where each step starts only while
 * resetErrorEnum is None. Afterwards the handler closes modal pages on success or shows an alert
 * naming the recorded error.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// Reset view model.
    /// </summary>
    public class ResetDeviceViewModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Used to show the progress popup and to pop modal pages. It stays null when the
        /// parameterless constructor is used.
        /// </summary>
        private INavigation navigation;
        private ICommand commandButtonResetDeviceClicked;
        private ICommand optionIconClicked;
        /// <summary>
        /// Each IMG_ constant is a selection key sent as a command parameter. Its text also equals
        /// the name of the matching Image* property, whose setter passes it as the third argument
        /// to ChangeAndNotify.
        /// </summary>
        private const string IMG_RESET_PIN = "ImageResetPin";
        private const string IMG_RESET_PARAMETER_SET = "ImageResetParameterSet";
        private const string IMG_LOAD_SAVE = "ImageLoadSave";
        private const string IMG_LOAD_OEM = "ImageLoadOEM";
        private const string IMG_LOAD_FACTORY = "ImageLoadFactory";
        private const string IMG_SAVE_PARAMETER = "ImageSaveParameter";
        private const string IMG_LOAD_FACTORY_WITHOUT_COMM_PARAM = "ImageLoadFactoryWithoutCommParam";
        private const string IMG_DELETE_LOG_BOOK = "ImageDeleteLogBook";
        private const string IMG_ENABLE_CONTROLLER = "ImageEnableController";
        /// <summary>
        /// Set only in SetInitialValues, by the -1 check on the drive parameters. While it is true,
        /// toggling the save parameter step also forces or releases the reset pin row in
        /// OnSaveParameterSelectionChanged.
        /// </summary>
        private bool temporaryLoggedIn;
        /// <summary>
        /// Static, so all instances share it. ResetDevice recomputes it at the start of every run
        /// as the number of selected steps, before any write happens, and this class only writes
        /// it.
        /// </summary>
        public static int ResetCount;
        /// <summary>
        /// Read once in the constructor from parameter 2024:1. It picks the default radio option
        /// and tells the two factory branches of ResetDevice whether 2024:1 must be written around
        /// the load.
        /// </summary>
        private bool isDefaultWithoutCommParam;
        /// <summary>
        /// The Is* flags drive the matching Opacity values. IsResetPin and
        /// IsResetParameterSetOption also feed CanExecute. Whether a step actually runs is decided
        /// by the Image* flags instead.
        /// </summary>
        private bool isResetPin;
        private bool isResetParameterSet;
        private bool isResetParameterSetOption;
        private bool isDeleteLogBook;
        private bool isEnableController;
        /// <summary>
        /// All opacities start at 1.0 and are recomputed only when the matching Is* setter runs:
        /// 1.0 for true, 0.5 for false.
        /// </summary>
        private double opacityResetPin = 1.0;
        private double opacityResetParameterSet = 1.0;
        private double opacityResetParameterSetOption = 1.0;
        private double opacityDeleteLogBook = 1.0;
        private double opacityEnableController = 1.0;
        private string labelResetPin;
        private string labelResetParameterSet;
        private string labelLoadSave;
        private string labelLoadOEM;
        private string labelLoadFactoryWithoutCommParam;
        private string labelLoadFactory;
        private string labelSaveParameter;
        private string labelDeleteLogBook;
        private string labelEnableController;
        private string title;
        /// <summary>
        /// The bool Image* fields hold whether each toggle step is selected. IsSelected reads them
        /// to decide which writes ResetDevice performs.
        /// </summary>
        private bool imageResetPin;
        private bool imageDeleteLogBook;
        private bool imageEnableController;
        private bool imageSaveParameter;
        private string imageLoadFactory;
        private string imageLoadFactoryWithoutCommParam;
        private string imageLoadOEM;
        private string imageLoadSave;
        private bool imageResetParameterSet;
        /// <summary>
        /// Collects text across one run. SetError and the polling catch blocks append to it, and
        /// ResetDevice clears it at the start.
        /// </summary>
        private string errorMessage;
        private bool isResetWithoutCommParam;
        /// <summary>
        /// None means every step attempted so far succeeded. ResetDevice checks it before each
        /// step, and the button handler reads it afterwards. A later SetError overwrites an earlier
        /// value.
        /// </summary>
        private ResetError resetErrorEnum;
        /// <summary>
        /// Filled in SetData with the four load option keys built from the IMG_ constants.
        /// </summary>
        private List<string> listRadioButton;
        /// <summary>
        /// Chooses which of the four loads the parameter set step performs. Until SetInitialValues
        /// assigns it, it holds LoadSave (0).
        /// </summary>
        private ResetOptions currentSelection;

        /// <summary>
        /// The reset option enum.
        /// </summary>
        public enum ResetOptions
        {
            /// <summary>
            /// OnOptionIconChanged selects these through the plain strings "LoadSave", "LoadOEM",
            /// "LoadFactory" and "LoadFactoryWithoutCommParam", not through the IMG_ constants.
            /// </summary>
            LoadSave = 0,
            LoadOEM = 1,
            LoadFactory = 2,
            LoadFactoryWithoutCommParam = 3,
        }

        /// <summary>
        /// The reset error.
        /// </summary>
        public enum ResetError
        {
            /// <summary>
            /// Each value tags one step of ResetDevice. Its ToString name is appended to the alert
            /// text and to write failure messages, so renaming a member changes what the user
            /// reads.
            /// </summary>
            None = 0,
            InhibitController = 1,
            RemoveProtection = 2,
            LoadSavedParameterSet = 3,
            LoadOemParameterSet = 4,
            LoadFactorySetting = 5,
            LoadFactorySettingWithoutCommParam = 6,
            SaveParameterSet = 7,
            DeleteLogbook = 8,
            EnableController = 9,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartKeyPad.ViewModel.ResetDeviceViewModel"/> class.
        /// </summary>
        public ResetDeviceViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetDeviceViewModel"/> class.
        /// </summary>
        /// <param name="navigation">Navigation.</param>
        public ResetDeviceViewModel(INavigation navigation)
        {
            this.navigation = navigation;

            // The commands are created before SetData, so they exist even when SetInitialValues
            // throws and is only logged. OptionIconClicked passes CanExecute, which enables taps
            // according to their string parameter.
            this.CommandButtonResetDeviceClicked = new Command(this.OnCommandButtonResetDeviceClicked);
            this.BackCommand = new Command(this.OnBack);
            this.OptionIconClicked = new Command(this.OnOptionIconClicked, this.CanExecute);

            // 2024:1 is read only when the drive service reports IsWithoutCommuParamExist.
            // Otherwise isDefaultWithoutCommParam stays false, and the LoadFactoryWithoutCommParam
            // branch of ResetDevice writes 1 before loading and 0 afterwards.
            if (DriveService.DriveServiceInstance.IsWithoutCommuParamExist)
            {
                IsResetWithoutCommParam = true;

                // The key has the form address:subindex, here "2024:1", the same form ResetDevice
                // uses for its completion reads.
                string value = DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2024" + ":" + 1);

                if (value != null)
                {
                    // An odd value sets the flag: "3" gives 3 % 2 == 1, so true, and "2" gives
                    // false. int.Parse throws on non-numeric text, and nothing here catches it, so
                    // the exception leaves the constructor.
                    int currentValue = int.Parse(value);
                    this.isDefaultWithoutCommParam = currentValue % 2 == 1;
                }
            }

            // Runs last, so SetInitialValues can already use isDefaultWithoutCommParam to choose
            // the default load option.
            this.SetData();
        }

        /// <summary>
        /// Gets the back command.
        /// </summary>
        /// <value>The back command.</value>
        public ICommand BackCommand { get; }

        /// <summary>
        /// Gets or sets the command button reset device clicked.
        /// </summary>
        /// <value>The command button reset device clicked.</value>
        public ICommand CommandButtonResetDeviceClicked
        {
            get => this.commandButtonResetDeviceClicked;
            set => this.ChangeAndNotify(ref this.commandButtonResetDeviceClicked, value);
        }

        /// <summary>
        /// Gets or sets the option icon clicked.
        /// </summary>
        /// <value>The option icon clicked.</value>
        public ICommand OptionIconClicked
        {
            get => this.optionIconClicked;
            set => this.ChangeAndNotify(ref this.optionIconClicked, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reset pin.
        /// </summary>
        /// <value><c>true</c> if is reset pin; otherwise, <c>false</c>.</value>
        public bool IsResetPin
        {
            get => this.isResetPin;
            set
            {
                // The notify call runs before the opacity update, so bindings see the flag change
                // first. CanExecute reads this flag for the reset pin key.
                this.ChangeAndNotify(ref this.isResetPin, value);

                this.OpacityResetPin = this.isResetPin ? 1.0 : 0.5;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reset parameter set.
        /// </summary>
        /// <value><c>true</c> if is reset parameter set; otherwise, <c>false</c>.</value>
        public bool IsResetParameterSet
        {
            get => this.isResetParameterSet;
            set
            {
                this.ChangeAndNotify(ref this.isResetParameterSet, value);

                // Carrying the value over enables or disables the load options and the save
                // parameter row as a group, because CanExecute checks IsResetParameterSetOption
                // for all of them.
                this.IsResetParameterSetOption = this.isResetParameterSet;

                this.OpacityResetParameterSet = this.isResetParameterSet ? 1.0 : 0.5;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reset parameter set option.
        /// </summary>
        /// <value><c>true</c> if is reset parameter set option; otherwise, <c>false</c>.</value>
        public bool IsResetParameterSetOption
        {
            get => this.isResetParameterSetOption;
            set
            {
                // This flag is also written by the ImageResetParameterSet setter, so whichever of
                // the two setters ran last decides it.
                this.ChangeAndNotify(ref this.isResetParameterSetOption, value);

                this.OpacityResetParameterSetOption = this.isResetParameterSetOption ? 1.0 : 0.5;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is delete log book.
        /// </summary>
        /// <value><c>true</c> if is delete log book; otherwise, <c>false</c>.</value>
        public bool IsDeleteLogBook
        {
            get => this.isDeleteLogBook;
            set
            {
                // IsDeleteLogBook and IsEnableController only affect opacity. CanExecute does not
                // check them, so those rows stay tappable.
                this.ChangeAndNotify(ref this.isDeleteLogBook, value);

                this.OpacityDeleteLogBook = this.isDeleteLogBook ? 1.0 : 0.5;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enable controller.
        /// </summary>
        /// <value><c>true</c> if is enable controller; otherwise, <c>false</c>.</value>
        public bool IsEnableController
        {
            get => this.isEnableController;
            set
            {
                this.ChangeAndNotify(ref this.isEnableController, value);

                this.OpacityEnableController = this.isEnableController ? 1.0 : 0.5;
            }
        }

        /// <summary>
        /// Gets or sets the opacity reset pin.
        /// </summary>
        /// <value>The opacity reset pin.</value>
        public double OpacityResetPin
        {
            get => this.opacityResetPin;
            set
            {
                this.ChangeAndNotify(ref this.opacityResetPin, value);
            }
        }

        /// <summary>
        /// Gets or sets the opacity reset parameter set.
        /// </summary>
        /// <value>The opacity reset parameter set.</value>
        public double OpacityResetParameterSet
        {
            get => this.opacityResetParameterSet;
            set
            {
                this.ChangeAndNotify(ref this.opacityResetParameterSet, value);
            }
        }

        /// <summary>
        /// Gets or sets the opacity reset parameter set option.
        /// </summary>
        /// <value>The opacity reset parameter set option.</value>
        public double OpacityResetParameterSetOption
        {
            get => this.opacityResetParameterSetOption;
            set
            {
                this.ChangeAndNotify(ref this.opacityResetParameterSetOption, value);
            }
        }

        /// <summary>
        /// Gets or sets the opacity delete log book.
        /// </summary>
        /// <value>The opacity delete log book.</value>
        public double OpacityDeleteLogBook
        {
            get => this.opacityDeleteLogBook;
            set
            {
                this.ChangeAndNotify(ref this.opacityDeleteLogBook, value);
            }
        }

        /// <summary>
        /// Gets or sets the opacity enable controller.
        /// </summary>
        /// <value>The opacity enable controller.</value>
        public double OpacityEnableController
        {
            get => this.opacityEnableController;
            set
            {
                this.ChangeAndNotify(ref this.opacityEnableController, value);
            }
        }

        /// <summary>
        /// Gets or sets the label reset pin.
        /// </summary>
        /// <value>The label reset pin.</value>
        public string LabelResetPin
        {
            get => this.labelResetPin;
            set => this.ChangeAndNotify(ref this.labelResetPin, value);
        }

        /// <summary>
        /// Gets or sets the label reset parameter set.
        /// </summary>
        /// <value>The label reset parameter set.</value>
        public string LabelResetParameterSet
        {
            get => this.labelResetParameterSet;
            set => this.ChangeAndNotify(ref this.labelResetParameterSet, value);
        }

        /// <summary>
        /// Gets or sets the label load save.
        /// </summary>
        /// <value>The label load save.</value>
        public string LabelLoadSave
        {
            get => this.labelLoadSave;
            set => this.ChangeAndNotify(ref this.labelLoadSave, value);
        }

        /// <summary>
        /// Gets or sets the label load OEM.
        /// </summary>
        /// <value>The label load OEM.</value>
        public string LabelLoadOEM
        {
            get => this.labelLoadOEM;
            set => this.ChangeAndNotify(ref this.labelLoadOEM, value);
        }

        /// <summary>
        /// Gets or sets the label load factory without comm parameter.
        /// </summary>
        /// <value>The label load factory without comm parameter.</value>
        public string LabelLoadFactoryWithoutCommParam
        {
            get => this.labelLoadFactoryWithoutCommParam;
            set => this.ChangeAndNotify(ref this.labelLoadFactoryWithoutCommParam, value);
        }

        /// <summary>
        /// Gets or sets the label load factory.
        /// </summary>
        /// <value>The label load factory.</value>
        public string LabelLoadFactory
        {
            get => this.labelLoadFactory;
            set => this.ChangeAndNotify(ref this.labelLoadFactory, value);
        }

        /// <summary>
        /// Gets or sets the label save parameter.
        /// </summary>
        /// <value>The label save parameter.</value>
        public string LabelSaveParameter
        {
            get => this.labelSaveParameter;
            set => this.ChangeAndNotify(ref this.labelSaveParameter, value);
        }

        /// <summary>
        /// Gets or sets the label delete log book.
        /// </summary>
        /// <value>The label delete log book.</value>
        public string LabelDeleteLogBook
        {
            get => this.labelDeleteLogBook;
            set => this.ChangeAndNotify(ref this.labelDeleteLogBook, value);
        }

        /// <summary>
        /// Gets or sets the label enable controller.
        /// </summary>
        /// <value>The label enable controller.</value>
        public string LabelEnableController
        {
            get => this.labelEnableController;
            set => this.ChangeAndNotify(ref this.labelEnableController, value);
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get => this.title;
            set => this.ChangeAndNotify(ref this.title, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is image reset pin.
        /// </summary>
        /// <value><c>true</c> if is image reset pin; otherwise, <c>false</c>.</value>
        public bool ImageResetPin
        {
            get => this.imageResetPin;
            // When selected, ResetDevice writes 0 to both 203D:0 and 203E:0 after the first write.
            set => this.ChangeAndNotify(ref this.imageResetPin, value, IMG_RESET_PIN);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is image delete log book.
        /// </summary>
        /// <value><c>true</c> if is image delete log book; otherwise, <c>false</c>.</value>
        public bool ImageDeleteLogBook
        {
            get => this.imageDeleteLogBook;
            // When selected, ResetDevice writes 0 to 2006:3.
            set => this.ChangeAndNotify(ref this.imageDeleteLogBook, value, IMG_DELETE_LOG_BOOK);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is image enable controller.
        /// </summary>
        /// <value><c>true</c> if is image enable controller; otherwise, <c>false</c>.</value>
        public bool ImageEnableController
        {
            get => this.imageEnableController;
            // When selected, ResetDevice ends the run by writing 1 to 2822:1.
            set => this.ChangeAndNotify(ref this.imageEnableController, value, IMG_ENABLE_CONTROLLER);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is image save parameter.
        /// </summary>
        /// <value><c>true</c> if is image save parameter; otherwise, <c>false</c>.</value>
        public bool ImageSaveParameter
        {
            get => this.imageSaveParameter;
            // ResetDevice checks this only inside the parameter set block, so the save step runs
            // only when ImageResetParameterSet is also selected.
            set => this.ChangeAndNotify(ref this.imageSaveParameter, value, IMG_SAVE_PARAMETER);
        }

        /// <summary>
        /// Gets or sets the image load factory.
        /// </summary>
        /// <value>The image load factory.</value>
        public string ImageLoadFactory
        {
            get => this.imageLoadFactory;
            set => this.ChangeAndNotify(ref this.imageLoadFactory, value, IMG_LOAD_FACTORY);
        }

        /// <summary>
        /// Gets or sets the image load factory without comm parameter.
        /// </summary>
        /// <value>The image load factory without comm parameter.</value>
        public string ImageLoadFactoryWithoutCommParam
        {
            get => this.imageLoadFactoryWithoutCommParam;
            set => this.ChangeAndNotify(ref this.imageLoadFactoryWithoutCommParam, value, IMG_LOAD_FACTORY_WITHOUT_COMM_PARAM);
        }

        /// <summary>
        /// Gets or sets the image load OEM.
        /// </summary>
        /// <value>The image load OEM.</value>
        public string ImageLoadOEM
        {
            get => this.imageLoadOEM;
            set => this.ChangeAndNotify(ref this.imageLoadOEM, value, IMG_LOAD_OEM);
        }

        /// <summary>
        /// Gets or sets the image load save.
        /// </summary>
        /// <value>The image load save.</value>
        public string ImageLoadSave
        {
            get => this.imageLoadSave;
            set => this.ChangeAndNotify(ref this.imageLoadSave, value, IMG_LOAD_SAVE);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is image reset parameter set.
        /// </summary>
        /// <value><c>true</c> if is image reset parameter set; otherwise, <c>false</c>.</value>
        public bool ImageResetParameterSet
        {
            get => this.imageResetParameterSet;
            set
            {
                // Selecting or clearing the parameter set step also enables or disables its
                // sub-options, which overrides what IsResetParameterSet last set. In
                // SetInitialValues, the true set here is later replaced by false when the drive is
                // not fully writable.
                this.ChangeAndNotify(ref this.imageResetParameterSet, value, IMG_RESET_PARAMETER_SET);

                if (this.imageResetParameterSet)
                {
                    this.IsResetParameterSetOption = true;
                }
                else
                {
                    this.IsResetParameterSetOption = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage
        {
            get => this.errorMessage;
            set => this.ChangeAndNotify(ref this.errorMessage, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reset without comm parameter.
        /// </summary>
        /// <value><c>true</c> if is reset without comm parameter; otherwise, <c>false</c>.</value>
        public bool IsResetWithoutCommParam
        {
            get => this.isResetWithoutCommParam;
            // Assigned only in the constructor, from IsWithoutCommuParamExist.
            set => this.ChangeAndNotify(ref this.isResetWithoutCommParam, value);
        }

        /// <summary>
        /// Gets or sets the current selection.
        /// </summary>
        /// <value>The current selection.</value>
        public ResetOptions CurrentSelection
        {
            get => this.currentSelection;
            // ResetDevice reads this for its step count and again to pick the load branch.
            set => this.ChangeAndNotify(ref this.currentSelection, value);
        }

        private void OnOptionIconChanged(string selected)
        {
            // The four plain names pick a load option. Every other string goes to
            // ChangeSelectionState, where an unknown key changes nothing. A null string throws at
            // the first Equals call.
            if (selected.Equals("LoadSave") || selected.Equals("LoadOEM") || selected.Equals("LoadFactory") || selected.Equals("LoadFactoryWithoutCommParam"))
            {
                switch (selected)
                {
                    case "LoadSave":
                        this.CurrentSelection = ResetOptions.LoadSave;
                        break;
                    case "LoadOEM":
                        this.CurrentSelection = ResetOptions.LoadOEM;
                        break;
                    case "LoadFactory":
                        this.CurrentSelection = ResetOptions.LoadFactory;
                        break;
                    case "LoadFactoryWithoutCommParam":
                        this.CurrentSelection = ResetOptions.LoadFactoryWithoutCommParam;
                        break;
                }
            }
            else
            {
                // IMG_ keys arrive here and flip the matching selection flag.
                this.ChangeSelectionState(selected);
            }
        }

        private void OnSaveParameterSelectionChanged()
        {
            // Acts only after SetInitialValues has set temporaryLoggedIn. Selecting save parameter
            // then selects the reset pin step and disables its row, so both run together.
            // Deselecting re-enables the row but leaves the reset pin selection as it was.
            if (this.temporaryLoggedIn)
            {
                if (this.ImageSaveParameter)
                {
                    this.ImageResetPin = true;
                    this.IsResetPin = false;
                }
                else
                {
                    this.IsResetPin = true;
                }
            }
        }

        private bool CanExecute(object sender)
        {
            // The cast expects a string, so a parameter of another type throws
            // InvalidCastException. Load options and save parameter follow
            // IsResetParameterSetOption, reset pin follows IsResetPin, and every other key,
            // including delete logbook and enable controller, returns true.
            switch ((string)sender)
            {
                case "LoadSave":
                case "LoadOEM":
                case "LoadFactory":
                case "LoadFactoryWithoutCommParam":
                case IMG_SAVE_PARAMETER:
                    return this.IsResetParameterSetOption;
                case IMG_RESET_PIN:
                    return this.IsResetPin;
                default:
                    return true;
            }
        }

        private void SetData()
        {
            try
            {
                // The list holds the four IMG_ load keys in enum order.
                this.listRadioButton = new List<string>() { IMG_LOAD_SAVE, IMG_LOAD_OEM, IMG_LOAD_FACTORY, IMG_LOAD_FACTORY_WITHOUT_COMM_PARAM };
                this.SetInitialValues();
            }
            catch (Exception e)
            {
                // Only the message is logged. Properties set before the throw keep their new
                // values, and the rest keep their defaults.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(this.SetData));
            }
        }

        private async Task ResetDevice()
        {
            // Clearing both first makes the outcome and message describe only this run.
            this.ErrorMessage = string.Empty;
            this.resetErrorEnum = ResetError.None;
            // Counts completed steps and is sent as the progress value. It advances only on a step
            // that left resetErrorEnum at None.
            int currentIndex = 0;

            try
            {
                // Counts the selected steps before anything is written. Example: reset pin,
                // parameter set with LoadOEM, save parameter and enable controller selected give
                // 4. Delete logbook adds one more when selected.
                ResetCount = 0;
                if (this.IsSelected(IMG_RESET_PIN))
                {
                    ResetCount++;
                }

                if (this.IsSelected(IMG_RESET_PARAMETER_SET))
                {
                    // Each of the four branches adds exactly one, so the parameter set step counts
                    // once whichever option is chosen.
                    if (this.CurrentSelection == ResetOptions.LoadSave)
                    {
                        ResetCount++;
                    }
                    else if (this.CurrentSelection == ResetOptions.LoadOEM)
                    {
                        ResetCount++;
                    }
                    else if (this.CurrentSelection == ResetOptions.LoadFactory)
                    {
                        ResetCount++;
                    }
                    else if (this.CurrentSelection == ResetOptions.LoadFactoryWithoutCommParam)
                    {
                        ResetCount++;
                    }

                    // Save parameter is counted only under the parameter set step, matching where
                    // ResetDevice runs it below.
                    if (this.IsSelected(IMG_SAVE_PARAMETER))
                    {
                        ResetCount++;
                    }
                }

                if (this.IsSelected(IMG_DELETE_LOG_BOOK))
                {
                    ResetCount++;
                }

                if (this.IsSelected(IMG_ENABLE_CONTROLLER))
                {
                    ResetCount++;
                }

                // With no connected drive nothing is written, resetErrorEnum stays None, and the
                // button handler treats the run as successful.
                if (DriveService.DriveServiceInstance.ConnectedDrive != null)
                {
                    string paramAddress = "2822";
                    string paramSubAddress = "1";
                    int writeValue = 0;

                    // Writes 0 to 2822:1, tagged InhibitController. Every later step is nested
                    // under the check that this write left resetErrorEnum at None.
                    await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.InhibitController);

                    if (this.resetErrorEnum == ResetError.None)
                    {
                        if (this.IsSelected(IMG_RESET_PIN))
                        {
                            paramAddress = "203D";
                            paramSubAddress = "0";
                            writeValue = 0;

                            // Both writes run, and the second still runs when the first recorded
                            // RemoveProtection. Only the check after both decides whether progress
                            // is reported.
                            await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.RemoveProtection);
                            paramAddress = "203E";
                            await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.RemoveProtection);

                            if (this.resetErrorEnum == ResetError.None)
                            {
                                // Posts the step count on MessagingCenter under
                                // RESET_DEVICE_PROGRESS with this instance as sender, then waits
                                // 200 ms before the next step.
                                MessagingCenter.Send(this, "RESET_DEVICE_PROGRESS", ++currentIndex);
                                await Task.Delay(200);
                            }
                        }

                        if (this.resetErrorEnum == ResetError.None && this.IsSelected(IMG_RESET_PARAMETER_SET))
                        {
                            if (this.CurrentSelection == ResetOptions.LoadSave)
                            {
                                // LoadSave writes 1 to 2022:4 and then polls that same parameter
                                // until it reports completion.
                                paramAddress = "2022";
                                paramSubAddress = "4";
                                writeValue = 1;

                                await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.LoadSavedParameterSet);

                                // temp starts at 1, so the loop reads at least once. A read of 0
                                // ends the wait as done, while 1 or 2 keeps it polling with no
                                // pause between reads. A value above 2 records
                                // LoadSavedParameterSet and stops. The loop runs even when the
                                // write above already recorded an error.
                                int temp = 1;
                                while (temp != 0)
                                {
                                    try
                                    {
                                        // Convert.ToInt32 turns a null string into 0, which also
                                        // ends the wait. Non-numeric text throws and is handled by
                                        // the catch below.
                                        temp = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(paramAddress + ":" + paramSubAddress));

                                        if (temp > 2)
                                        {
                                            this.resetErrorEnum = ResetError.LoadSavedParameterSet;
                                            temp = 0;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(this.ResetDevice));
                                        // Appends the exception text to ErrorMessage and ends the
                                        // loop by forcing temp to 0.
                                        this.ErrorMessage += e.Message;

                                        this.resetErrorEnum = ResetError.LoadSavedParameterSet;
                                        temp = 0;
                                    }
                                }

                                // Progress is sent only when neither the write nor the poll
                                // recorded an error.
                                if (this.resetErrorEnum == ResetError.None)
                                {
                                    MessagingCenter.Send(this, "RESET_DEVICE_PROGRESS", ++currentIndex);
                                    await Task.Delay(200);
                                }
                            }
                            else if (this.CurrentSelection == ResetOptions.LoadOEM)
                            {
                                paramAddress = "2022";
                                paramSubAddress = "5";
                                writeValue = 1;

                                // Same pattern as LoadSave, but on 2022:5 with the
                                // LoadOemParameterSet tag for both the write and the poll.
                                await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.LoadOemParameterSet);

                                int temp = 1;
                                while (temp != 0)
                                {
                                    try
                                    {
                                        temp = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(paramAddress + ":" + paramSubAddress));

                                        if (temp > 2)
                                        {
                                            this.resetErrorEnum = ResetError.LoadOemParameterSet;
                                            temp = 0;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(this.ResetDevice));
                                        this.ErrorMessage += e.Message;

                                        this.resetErrorEnum = ResetError.LoadOemParameterSet;
                                        temp = 0;
                                    }
                                }

                                if (this.resetErrorEnum == ResetError.None)
                                {
                                    MessagingCenter.Send(this, "RESET_DEVICE_PROGRESS", ++currentIndex);
                                    await Task.Delay(200);
                                }
                            }
                            else if (this.CurrentSelection == ResetOptions.LoadFactory)
                            {
                                // When the device defaults to the without-comm-param variant,
                                // 2024:1 is cleared first, so the plain factory load runs with
                                // that parameter at 0. This branch does not restore it afterwards.
                                if (this.isDefaultWithoutCommParam)
                                {
                                    paramAddress = "2024";
                                    paramSubAddress = "1";
                                    writeValue = 0;

                                    await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.LoadFactorySetting);
                                }

                                paramAddress = "2022";
                                paramSubAddress = "1";
                                writeValue = 1;

                                // The factory load itself writes 1 to 2022:1, which the loop below
                                // polls.
                                await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.LoadFactorySetting);

                                int temp = 1;
                                while (temp != 0)
                                {
                                    try
                                    {
                                        temp = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(paramAddress + ":" + paramSubAddress));

                                        if (temp > 2)
                                        {
                                            this.resetErrorEnum = ResetError.LoadFactorySetting;
                                            temp = 0;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(this.ResetDevice));
                                        this.ErrorMessage += e.Message;

                                        this.resetErrorEnum = ResetError.LoadFactorySetting;
                                        temp = 0;
                                    }
                                }

                                if (this.resetErrorEnum == ResetError.None)
                                {
                                    MessagingCenter.Send(this, "RESET_DEVICE_PROGRESS", ++currentIndex);
                                    await Task.Delay(200);
                                }
                            }
                            else if (this.CurrentSelection == ResetOptions.LoadFactoryWithoutCommParam)
                            {
                                // This mirrors the LoadFactory branch. When
                                // isDefaultWithoutCommParam is false, 1 is written to 2024:1
                                // before the load and 0 after it. When the flag is true, 2024:1
                                // keeps the device's value.
                                if (!this.isDefaultWithoutCommParam)
                                {
                                    paramAddress = "2024";
                                    paramSubAddress = "1";
                                    writeValue = 1;

                                    await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.LoadFactorySetting);
                                }

                                paramAddress = "2022";
                                paramSubAddress = "1";
                                writeValue = 1;

                                // Tagged LoadFactorySettingWithoutCommParam, while the 2024:1
                                // writes around it carry LoadFactorySetting, so the alert shows
                                // which write failed.
                                await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.LoadFactorySettingWithoutCommParam);

                                int temp = 1;
                                while (temp != 0)
                                {
                                    try
                                    {
                                        temp = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(paramAddress + ":" + paramSubAddress));

                                        if (temp > 2)
                                        {
                                            this.resetErrorEnum = ResetError.LoadFactorySettingWithoutCommParam;
                                            temp = 0;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(this.ResetDevice));
                                        this.ErrorMessage += e.Message;

                                        this.resetErrorEnum = ResetError.LoadFactorySettingWithoutCommParam;
                                        temp = 0;
                                    }
                                }

                                // Runs after the poll whatever its outcome, so 0 is written back
                                // even after a failed load. If this write fails, it overwrites
                                // resetErrorEnum with LoadFactorySetting.
                                if (!this.isDefaultWithoutCommParam)
                                {
                                    paramAddress = "2024";
                                    paramSubAddress = "1";
                                    writeValue = 0;

                                    await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.LoadFactorySetting);
                                }

                                if (this.resetErrorEnum == ResetError.None)
                                {
                                    MessagingCenter.Send(this, "RESET_DEVICE_PROGRESS", ++currentIndex);
                                    await Task.Delay(200);
                                }
                            }

                            // Blocks the running thread for one second, synchronously, after the
                            // load and before the save step. It runs even when an error was
                            // recorded.
                            Task.Delay(1000).Wait();

                            if (this.resetErrorEnum == ResetError.None && this.IsSelected(IMG_SAVE_PARAMETER))
                            {
                                // The save step writes 1 to 2022:3 and polls it with the same 0 /
                                // above-2 / exception rules as the loads.
                                paramAddress = "2022";
                                paramSubAddress = "3";
                                writeValue = 1;

                                await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.SaveParameterSet);

                                int temp = 1;
                                while (temp != 0)
                                {
                                    try
                                    {
                                        temp = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(paramAddress + ":" + paramSubAddress));

                                        if (temp > 2)
                                        {
                                            this.resetErrorEnum = ResetError.SaveParameterSet;
                                            temp = 0;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(this.ResetDevice));
                                        this.ErrorMessage += e.Message;

                                        this.resetErrorEnum = ResetError.SaveParameterSet;
                                        temp = 0;
                                    }
                                }

                                if (this.resetErrorEnum == ResetError.None)
                                {
                                    MessagingCenter.Send(this, "RESET_DEVICE_PROGRESS", ++currentIndex);
                                    await Task.Delay(200);
                                }
                            }
                        }

                        if (this.resetErrorEnum == ResetError.None && this.IsSelected(IMG_DELETE_LOG_BOOK))
                        {
                            // Delete logbook is a single write of 0 to 2006:3 with no completion
                            // poll.
                            paramAddress = "2006";
                            paramSubAddress = "3";
                            writeValue = 0;

                            await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.DeleteLogbook);

                            if (this.resetErrorEnum == ResetError.None)
                            {
                                MessagingCenter.Send(this, "RESET_DEVICE_PROGRESS", ++currentIndex);
                                await Task.Delay(200);
                            }
                        }

                        if (this.resetErrorEnum == ResetError.None && this.IsSelected(IMG_ENABLE_CONTROLLER))
                        {
                            // Writes 1 to 2822:1, undoing the 0 written by the first step. When
                            // this step is not selected, 2822:1 stays at 0 after the run.
                            paramAddress = "2822";
                            paramSubAddress = "1";
                            writeValue = 1;

                            await this.WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetError.EnableController);

                            if (this.resetErrorEnum == ResetError.None)
                            {
                                MessagingCenter.Send(this, "RESET_DEVICE_PROGRESS", ++currentIndex);
                                await Task.Delay(200);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions that a step does not catch itself are only logged. resetErrorEnum
                // keeps whatever value it had at that point.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(this.ResetDevice));
            }
        }

        private async void OnCommandButtonResetDeviceClicked(object sender)
        {
            // The progress popup is shown and awaited before any drive write starts.
            await DependencyService.Get<IViewService>().ShowProgressPopUp(this.navigation, LocalisedString.TXT_RESET_DEVICE, default, GDCOperationType.OPERATION_RESET_DEVICE);

            await this.ResetDevice();

            // The first pop is not awaited. On success a second pop follows, each one guarded by
            // its own ModalStack count check, so up to two modal pages close.
            if (this.navigation.ModalStack.Count > 0)
            {
                this.navigation.PopModalAsync(true);
            }

            if (this.resetErrorEnum == ResetError.None)
            {
                if (this.navigation.ModalStack.Count > 0)
                {
                    this.navigation.PopModalAsync();
                }
            }
            else
            {
                // The alert runs on the main thread. Its text is the localised error, a newline
                // and the enum name, e.g. ending in "\nLoadOemParameterSet". ErrorMessage is not
                // included.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    await UserDialogs.Instance.AlertAsync(LocalisedString.ERROR_TXT_RESET_DEVICE + "\n" + this.resetErrorEnum.ToString(), null, LocalisedString.TXT_OK));
            }
        }

        private void OnOptionIconClicked(object sender)
        {
            // Casts the command parameter to string, so a parameter of another type throws
            // InvalidCastException.
            this.OnOptionIconChanged((string)sender);
        }

        /// <summary>
        /// Writes one parameter and converts the outcome into resetErrorEnum. A true result from
        /// the write call is recorded as a failure, and an exception is logged and recorded as
        /// well. Callers await the returned task, so resetErrorEnum is read after the write
        /// completes.
        /// </summary>
        private async Task WriteValueForParameter(string paramAddress, string paramSubAddress, int writeValue, ResetError resetError)
        {
            try
            {
                // The value is sent as its decimal text, so 1 becomes "1".
                bool result = await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, paramAddress, paramSubAddress, writeValue.ToString(), GCIParameterDataType.NONE, string.Empty);

                if (result)
                {
                    // The message is the localised prefix followed by the enum name, e.g. ending
                    // in "EnableController".
                    this.SetError(resetError, LocalisedString.ERROR_TXT_UNABLE_TO_WRITE + resetError.ToString());
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(this.WriteValueForParameter));
                // For an exception, its message is recorded in place of the localised text.
                this.SetError(resetError, e.Message);
            }
        }

        private void SetError(ResetError resetError, string error = "")
        {
            // Appends rather than replaces, so several failures in one run all stay in
            // ErrorMessage, while resetErrorEnum keeps only the last one.
            this.ErrorMessage += error;
            this.resetErrorEnum = resetError;
        }

        private void SetInitialValues()
        {
            // Only AllWritable sets this. A null drive, NothingWritable, FavoritesWritable or any
            // other state leaves it false.
            bool accessLevelForWriteProtection = false;
            DriveModel driveModel = DriveService.DriveServiceInstance.ConnectedDrive;

            this.Title = LocalisedString.TXT_RESET_DEVICE;
            this.LabelResetPin = LocalisedString.TXT_RESET_PIN;
            this.LabelResetParameterSet = LocalisedString.TXT_RESET_PARAMETER_SET;
            this.LabelLoadSave = LocalisedString.TXT_LOAD_SAVED_PARAMETER_SET;
            this.LabelLoadOEM = LocalisedString.TXT_LOAD_OEM_PARAMETER_SET;
            this.LabelLoadFactory = LocalisedString.TXT_LOAD_FACTORY_SETTING;
            this.LabelLoadFactoryWithoutCommParam = LocalisedString.TXT_LOAD_FACTORY_SETTING_WITHOUT_COMM_PARAM;
            this.LabelSaveParameter = LocalisedString.TXT_SAVE_PARAMETER_SET;
            this.LabelDeleteLogBook = LocalisedString.TXT_DELETE_LOGBOOK;
            this.LabelEnableController = LocalisedString.TXT_ENABLE_CONTROLLER_AFTER_RESET;
            // Delete logbook starts unselected but enabled.
            this.ImageDeleteLogBook = false;
            this.IsDeleteLogBook = true;
            // This assignment also sets IsResetParameterSetOption to true. The write protection
            // branches below may change that again.
            this.ImageResetParameterSet = true;
            this.ImageSaveParameter = true;

            // The default load option follows the value read from 2024:1 in the constructor.
            if (this.isDefaultWithoutCommParam)
            {
                this.CurrentSelection = ResetOptions.LoadFactoryWithoutCommParam;
            }
            else
            {
                this.CurrentSelection = ResetOptions.LoadFactory;
            }

            // Enable controller starts selected and enabled, so by default the run ends by writing
            // 1 to 2822:1.
            this.ImageEnableController = true;
            this.IsEnableController = true;

            if (driveModel != null)
            {
                switch (driveModel.WriteProtectionState)
                {
                    case WriteProtectionState.AllWritable:
                        accessLevelForWriteProtection = true;
                        break;
                    case WriteProtectionState.NothingWritable:
                        break;
                    case WriteProtectionState.FavoritesWritable:
                        break;
                    default:
                        break;
                }
            }

            if (!accessLevelForWriteProtection)
            {
                // Reset pin is selected and disabled. Setting IsResetParameterSet to false
                // disables the load options and save parameter too, but ImageResetParameterSet
                // stays true, so the chosen load and the save still run. Trace for
                // NothingWritable: ImageResetPin true, IsResetPin false, IsResetParameterSetOption
                // false.
                this.ImageResetPin = true;
                this.IsResetPin = false;
                this.IsResetParameterSet = false;

                // Repeats the default choice made above, so the selection is the same either way.
                if (this.isDefaultWithoutCommParam)
                {
                    this.CurrentSelection = ResetOptions.LoadFactoryWithoutCommParam;
                }
                else
                {
                    this.CurrentSelection = ResetOptions.LoadFactory;
                }

                this.ImageSaveParameter = true;
            }
            else
            {
                // With full write access, reset pin starts unselected and disabled, while the load
                // options and save parameter are enabled.
                this.ImageResetPin = false;
                this.IsResetPin = false;
                this.IsResetParameterSet = true;

                // Reads 203D:0, 203E:0 and 203F:0. Non-numeric text makes Convert.ToInt32 throw,
                // which SetData catches and logs, and the rest of this branch is skipped.
                int temp = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("203D:0"));
                int temp1 = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("203E:0"));
                int temp2 = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("203F:0"));

                // temporaryLoggedIn is set only when 203F:0 is -1 and at least one of 203D:0 or
                // 203E:0 is -1. Example: -1, 5, -1 sets it, while 5, 5, -1 and -1, -1, 0 do not.
                if (temp == -1 || temp1 == -1)
                {
                    if (temp2 == -1)
                    {
                        this.temporaryLoggedIn = true;
                        this.ImageResetPin = true;

                        // ImageSaveParameter was set true earlier in this method, so the first
                        // branch runs here. Reset pin ends up selected and disabled, the same
                        // state OnSaveParameterSelectionChanged produces later.
                        if (this.imageSaveParameter)
                        {
                            this.IsResetPin = false;
                        }
                        else
                        {
                            this.IsResetPin = true;
                        }
                    }
                }
            }
        }

        private void ChangeSelectionState(string image)
        {
            // Each known key flips its own Image* flag, and a key matching none of them changes
            // nothing.
            if (image.Equals(IMG_RESET_PIN))
            {
                if (!this.ImageResetPin)
                {
                    this.ImageResetPin = true;
                }
                else
                {
                    this.ImageResetPin = false;
                }
            }
            else if (image.Equals(IMG_RESET_PARAMETER_SET))
            {
                // Flipping this flag also enables or disables the sub-options through the
                // ImageResetParameterSet setter.
                if (!this.ImageResetParameterSet)
                {
                    this.ImageResetParameterSet = true;
                }
                else
                {
                    this.ImageResetParameterSet = false;
                }
            }
            else if (image.Equals(IMG_SAVE_PARAMETER))
            {
                if (!this.ImageSaveParameter)
                {
                    this.ImageSaveParameter = true;
                }
                else
                {
                    this.ImageSaveParameter = false;
                }

                // Runs after the flip, so it sees the new ImageSaveParameter value.
                this.OnSaveParameterSelectionChanged();
            }
            else if (image.Equals(IMG_DELETE_LOG_BOOK))
            {
                if (!this.ImageDeleteLogBook)
                {
                    this.ImageDeleteLogBook = true;
                }
                else
                {
                    this.ImageDeleteLogBook = false;
                }
            }
            else if (image.Equals(IMG_ENABLE_CONTROLLER))
            {
                if (!this.ImageEnableController)
                {
                    this.ImageEnableController = true;
                }
                else
                {
                    this.ImageEnableController = false;
                }
            }
        }

        private bool IsSelected(string image)
        {
            // Maps a key to its Image* flag. Any other key, including the load option keys,
            // returns false.
            if (image.Equals(IMG_RESET_PIN))
            {
                return this.ImageResetPin;
            }
            else if (image.Equals(IMG_RESET_PARAMETER_SET))
            {
                return this.ImageResetParameterSet;
            }
            else if (image.Equals(IMG_SAVE_PARAMETER))
            {
                return this.ImageSaveParameter;
            }
            else if (image.Equals(IMG_DELETE_LOG_BOOK))
            {
                return this.ImageDeleteLogBook;
            }
            else if (image.Equals(IMG_ENABLE_CONTROLLER))
            {
                return this.ImageEnableController;
            }

            return false;
        }

        private void OnBack()
        {
            // Pops the top modal page without awaiting. A null navigation, left by the
            // parameterless constructor, throws NullReferenceException here.
            this.navigation.PopModalAsync();
        }
    }
}
