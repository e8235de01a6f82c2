/*
 * Drives the settings list page: it loads the rows from SettingModel, shows the Reset button only
 * when AppPreferencesData reports something to reset, and turns a row selection into either an
 * in-place toggle or a modal child page. Before opening a child page it subscribes to that child's
 * UPDATE_SETTINGS_PAGE message, so a save in the child rebuilds the row list. OnAppearing later
 * removes those subscriptions and clears the selection. Reset restores default preferences, copies
 * the package server address and update mode to the platform preference handler and rebuilds the
 * rows.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Acr.UserDialogs;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class SettingViewModel : SmartKeyPadBaseModel
    {
        private SettingModel settingModel;

        private string title;

        private ObservableCollection<Setting> setting;

        private Xamarin.Forms.INavigation navigation;

        private Setting selectedSetting;

        private bool isResetVisible;

        public ICommand ItemClicked { get; }

        public Setting SelectedSetting
        {
            get
            {
                return this.selectedSetting;
            }
            set
            {
                this.ChangeAndNotify(ref this.selectedSetting, value);
                // Any non-null value opens the row's page or toggle through NavigateToPage;
                // assigning null only notifies the view, which is how the selection is cleared
                // without navigating.
                if(selectedSetting != null)
                {
                    NavigateToPage();
                }
            }
        }

        public bool IsResetVisible
        {
            get
            {
                return this.isResetVisible;
            }
            set
            {
                this.ChangeAndNotify(ref this.isResetVisible, value);
            }
        }

        public ICommand AppearingCommand { get; }

        /// <summary>
        /// SettingModel.
        /// </summary>
        public SettingModel SettingModel
        {
            get
            {
                return this.settingModel;
            }
            set
            {
                this.settingModel = value;
            }
        }

        /// <summary>
        /// Gets or sets Title.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.ChangeAndNotify(ref this.title, value);
            }
        }

        /// <summary>
        /// Setting.
        /// </summary>
        public ObservableCollection<Setting> Setting
        {
            get
            {
                return this.setting;
            }
            set
            {
                this.ChangeAndNotify(ref this.setting, value);
            }
        }

        public ICommand BackCommand { get; }

        public ICommand ResetCommand { get; }

        public SettingViewModel(Xamarin.Forms.INavigation navigation)
        {
            this.BackCommand = new Command(OnBack);
            this.AppearingCommand = new Command(OnAppearing);
            this.ResetCommand = new Command(OnReset);
            this.navigation = navigation;

            this.SettingModel = new SettingModel();
            Title = LocalisedString.TXT_TITLE_SETTINGS;
            // Here SetData's result becomes the bound collection as is, while later refreshes wrap
            // it in a new ObservableCollection.
            Setting = this.SettingModel.SetData();
            IsResetButtonEnable();
            // A Setting sends CheckBoxChanged when its check box flips; the handler only
            // recomputes whether Reset should be visible.
            MessagingCenter.Subscribe<Setting>(
                this,
                "CheckBoxChanged",
                OnCheckBoxChanged
                );
            // The parameter is the row number as text; for example "2" selects Setting[2].
            ItemClicked = new Command<string>(OnItemClicked);

            

        }

        private void OnItemClicked(string itemNumber)
        {
            int i;
            // Text that is not a number is ignored; a parsed number must still be a valid index
            // into Setting, since the indexer is not guarded.
            if (int.TryParse(itemNumber, out i))
            {
                SelectedSetting = Setting[i];
            }
        }        

        private void OnCheckBoxChanged(Setting obj)
        {
            IsResetButtonEnable();
        }

        private void OnBack()
        {
            navigation.PopModalAsync();
        }

        private void OnAppearing()
        {
            // Uses the null path of the SelectedSetting setter, so clearing never navigates.
            if (SelectedSetting != null)
            {
                SelectedSetting = null;
            }
            // NavigateToPage subscribes again each time it opens a child page, and
            // SettingParameterDisplayViewModel and SettingsEditDetailsViewModel send
            // UPDATE_SETTINGS_PAGE before PopModalAsync, so the refresh has run by the time this
            // page appears; removing all three subscriptions here leaves none active until the
            // next page is opened.
            MessagingCenter.Unsubscribe<SettingParameterDisplayViewModel>(
                this,
                "UPDATE_SETTINGS_PAGE"
                );
            MessagingCenter.Unsubscribe<SettingsEditDetailsViewModel>(
                this,
                "UPDATE_SETTINGS_PAGE"
                );
            MessagingCenter.Unsubscribe<UpdateOfPackagesViewModel>(
                this,
                "UPDATE_SETTINGS_PAGE"
                );
        }

        private void UpdateSettingsPage()
        {
            // A new collection instance replaces the old one so the setter raises a change
            // notification and the list rebinds to freshly loaded rows, including values a child
            // page just saved.
            this.Setting = new ObservableCollection<Setting>(SettingModel.SetData());
            IsResetButtonEnable();
        }

        private void OnReset()
        {
            // ResetData rebuilds the rows first, so IsResetVisible is then computed against the
            // defaults just restored.
            ResetData();

            IsResetButtonEnable();
        }

        private void IsResetButtonEnable()
        {
            IsResetVisible = AppPreferencesData.IsResetEnable();
        }

        private async void NavigateToPage()
        {
            if (SelectedSetting != null)
            {
                // Rows are matched by their localised label text; a label matching none of these
                // strings leaves the selection set and opens nothing.
                if (SelectedSetting.LabelText.Equals(LocalisedString.TXT_EXPLANATION_ON_APP_START))
                {
                    // This branch treats Setting[0] as the explanation row and toggles its check
                    // box in place; DontShowInfoPage is stored as the inverse, so a checked box
                    // means the info page is shown.
                    if (Setting[0].ResetCheckBox)
                    {
                        Setting[0].ResetCheckBox = false;
                    }
                    else
                    {
                        Setting[0].ResetCheckBox = true;
                    }

                    AppPreferencesData.DontShowInfoPage = !Setting[0].ResetCheckBox;

                    IsResetButtonEnable();
                    // The toggle clears the selection itself because no page opens; the other
                    // branches leave it set until OnAppearing clears it.
                    if (SelectedSetting != null)
                    {
                        SelectedSetting = null;
                    }
                }
                else if (SelectedSetting.LabelText.Equals(LocalisedString.TXT_PARAMETER_DISPLAY))
                {
                    // Subscribing before CreateView makes the handler exist when the child sends
                    // its message on Accept.
                    MessagingCenter.Subscribe<SettingParameterDisplayViewModel>(
                        this,
                        "UPDATE_SETTINGS_PAGE",
                        (SettingParameterDisplayViewModel sender) =>
                        {
                            UpdateSettingsPage();
                        });
                    // The parameter display page takes no row, while the edit and package pages
                    // receive SelectedSetting to know which value they handle.
                    await DependencyService.Get<IViewService>().CreateView(ViewType.SettingParameterDisplay, navigation, null);
                }
                else if (SelectedSetting.LabelText.Equals(LocalisedString.TXT_SERVICE_PHONE_NUM))
                {
                    MessagingCenter.Subscribe<SettingsEditDetailsViewModel>(
                        this,
                        "UPDATE_SETTINGS_PAGE",
                        (SettingsEditDetailsViewModel sender) =>
                        {
                            UpdateSettingsPage();
                        });
                    await DependencyService.Get<IViewService>().CreateView(ViewType.SettingEditDetails, navigation, SelectedSetting);
                }
                else if (SelectedSetting.LabelText.Equals(LocalisedString.TXT_SERVICE_MAIL_ADD))
                {
                    MessagingCenter.Subscribe<SettingsEditDetailsViewModel>(
                        this,
                        "UPDATE_SETTINGS_PAGE",
                        (SettingsEditDetailsViewModel sender) =>
                        {
                            UpdateSettingsPage();
                        });
                    await DependencyService.Get<IViewService>().CreateView(ViewType.SettingEditDetails, navigation, SelectedSetting);
                }
                else if(SelectedSetting.LabelText.Equals(LocalisedString.TXT_SERVICE_MAIL_SENDER_NAME))
                {
                    MessagingCenter.Subscribe<SettingsEditDetailsViewModel>(
                        this,
                        "UPDATE_SETTINGS_PAGE",
                        (SettingsEditDetailsViewModel sender) =>
                        {
                            UpdateSettingsPage();
                        });
                    await DependencyService.Get<IViewService>().CreateView(ViewType.SettingEditDetails, navigation, SelectedSetting);
                }
                else if (SelectedSetting.LabelText.Equals(LocalisedString.TXT_SERVICE_MAIL_CALLBACK_NUMBER))
                {
                    MessagingCenter.Subscribe<SettingsEditDetailsViewModel>(
                        this,
                        "UPDATE_SETTINGS_PAGE",
                        (SettingsEditDetailsViewModel sender) =>
                        {
                            UpdateSettingsPage();
                        });
                    await DependencyService.Get<IViewService>().CreateView(ViewType.SettingEditDetails, navigation, SelectedSetting);
                }
                else if (SelectedSetting.LabelText.Equals(LocalisedString.TXT_PACKAGE_SERVER_ADD))
                {
                    MessagingCenter.Subscribe<SettingsEditDetailsViewModel>(
                        this,
                        "UPDATE_SETTINGS_PAGE",
                        (SettingsEditDetailsViewModel sender) =>
                        {
                            UpdateSettingsPage();
                        });
                    await DependencyService.Get<IViewService>().CreateView(ViewType.SettingEditDetails, navigation, SelectedSetting);
                }
                else if (SelectedSetting.LabelText.Equals(LocalisedString.TXT_UPDATE_OF_PACKAGES))
                {
                    MessagingCenter.Subscribe<UpdateOfPackagesViewModel>(
                        this,
                        "UPDATE_SETTINGS_PAGE",
                        (UpdateOfPackagesViewModel sender) =>
                        {
                            UpdateSettingsPage();
                        });
                    await DependencyService.Get<IViewService>().CreateView(ViewType.UpdateOfPackages, navigation, SelectedSetting);
                }
                else if (SelectedSetting.LabelText.Equals(LocalisedString.TXT_ABOUT))
                {
                    // About saves nothing, so no refresh subscription is made.
                    await DependencyService.Get<IViewService>().CreateView(ViewType.AboutUs, navigation, null);
                }
            }
        }

        public void ResetData()
        {
            AppPreferencesData.ResetAllValues();
            // The platform updater keeps its own copy of the server and update mode, as the edit
            // pages push them there.
            if (DependencyService.Get<IHandlePreference>() != null)
            {
                DependencyService.Get<IHandlePreference>().PackageServerAddress = AppPreferencesData.PackageServerAddress;
                DependencyService.Get<IHandlePreference>().UpdatePackageType = AppPreferencesData.UpdateOfPackages;
            }
            // Rebuilt after the reset so the rows show default values; OnReset recomputes
            // IsResetVisible afterwards, so calling this public method alone leaves the Reset
            // button state as it was.
            this.Setting = new ObservableCollection<Setting>(this.SettingModel.SetData());
        }

        private async void ChangeBurgerMenuMasterPage()
        {
        }
    }
}
