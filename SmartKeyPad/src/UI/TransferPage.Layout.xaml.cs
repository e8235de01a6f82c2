/*
 * Builds the transfer page's view tree in code: a header bar with menu, title, mail and delete
 * icons, a scrollable grid with a selected-device panel and two grouped parameter-set lists, and a
 * transfer button at the bottom. Nearly every state comes from property paths bound against the
 * page's BindingContext, including visibility, list contents, list heights, selection and button
 * text and enablement. Taps and the Appearing and Disappearing events are routed to commands by
 * name. Static helpers build the repeated pieces, so InitializeComponent is the one place the
 * layout is assembled.
 */
using System;
using Plugin.Connectivity;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferPage : ContentPage
    {
        TransferPageModel transferPageObject = new TransferPageModel();

        private Label PageTitle;
        private ScrollView transferPageScroll;
        private Label labelTitleParameterSetInDevice;
        private Label labelSavedParameters;
        private ListViewCustomControl listViewLocalFiles;
        private Label labelImportedParameters;
        private ListViewCustomControl listViewDownloadedFiles;
        private Button btnTrasfer;

        /// <summary>
        /// The behaviors are attached before the content is built, so Appearing and Disappearing
        /// reach AppearingCommand and DisappearingCommand whatever the binding context turns out to
        /// be. The named fields keep references to the title, scroll view, section labels, lists
        /// and button after the tree is assigned to Content.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = (Color)GetStaticResource("BackgroundColor");
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var appearingBehavior = new EventToCommandBehavior();
            appearingBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Appearing");
            appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "AppearingCommand");
            Behaviors.Add(appearingBehavior);

            var disappearingBehavior = new EventToCommandBehavior();
            disappearingBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Disappearing");
            disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "DisappearingCommand");
            Behaviors.Add(disappearingBehavior);

            var rootLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Header bar
            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 50
            };

            var menuImage = CreateHeaderImage("ic_menu.png");
            menuImage.Margin = OnPlatformValue(new Thickness(5, 0, 0, 0), new Thickness(15, 0, 0, 0));
            AddTapCommand(menuImage, "MenuCommand", null);
            headerLayout.Children.Add(menuImage);

            PageTitle = new Label();
            PageTitle.Margin = new Thickness(10, 0, 0, 0);
            PageTitle.Style = (Style)GetStaticResource("HeaderLabelStyle");
            PageTitle.HorizontalOptions = LayoutOptions.StartAndExpand;
            PageTitle.Text = Translate("TXT_TITLE_TRANSFER");
            headerLayout.Children.Add(PageTitle);

            var mailImage = CreateHeaderImage("ic_mail.png");
            mailImage.SetBinding(VisualElement.IsVisibleProperty, "IsFileSelected");
            AddTapCommand(mailImage, "MailCommand", null);
            headerLayout.Children.Add(mailImage);

            var deleteImage = CreateHeaderImage("ic_waste_paper_bin.png");
            deleteImage.Margin = new Thickness(0, 0, 10, 0);
            deleteImage.SetBinding(VisualElement.IsVisibleProperty, "IsFileSelected");
            AddTapCommand(deleteImage, "DeleteCommand", null);
            headerLayout.Children.Add(deleteImage);

            rootLayout.Children.Add(headerLayout);

            rootLayout.Children.Add(new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#BCBCBC")
            });

            // Scrollable content
            transferPageScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var contentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            var contentGrid = new Grid();
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Selected device section
            var deviceLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 0)
            };
            Grid.SetRow(deviceLayout, 0);
            deviceLayout.SetBinding(VisualElement.IsVisibleProperty, "ShouldDisplaySelectedDevice");

            labelTitleParameterSetInDevice = new Label();
            labelTitleParameterSetInDevice.Margin = new Thickness(10, 10);
            labelTitleParameterSetInDevice.Style = (Style)GetStaticResource("HighlightedLabelStyle");
            labelTitleParameterSetInDevice.Text = Translate("TXT_PARAMETER_SET_IN_DEVICE");
            deviceLayout.Children.Add(labelTitleParameterSetInDevice);

            deviceLayout.Children.Add(CreateSeparator(1, new Thickness(0)));

            var deviceOuterGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var deviceGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)GetStaticResource("BackgroundColor")
            };
            deviceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            deviceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var driveTint = new BoxView
            {
                WidthRequest = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(driveTint, 0);
            driveTint.SetBinding(VisualElement.BackgroundColorProperty, "SelectedDriveTintColor");
            deviceGrid.Children.Add(driveTint);

            var driveGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)GetStaticResource("BackgroundColor"),
                Padding = new Thickness(0, 5)
            };
            Grid.SetColumn(driveGrid, 1);
            AddTapCommand(driveGrid, "CommandDriveTapped", "drivePanel");
            driveGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            driveGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var deviceNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(deviceNameLabel, 0);
            deviceNameLabel.SetBinding(Label.TextProperty, "SelectedDeviceName");
            deviceNameLabel.Style = (Style)GetStaticResource("GroupLabelStyle");
            driveGrid.Children.Add(deviceNameLabel);

            var deviceInfoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(deviceInfoLabel, 1);
            deviceInfoLabel.SetBinding(Label.TextProperty, "SelectedDeviceInfo");
            deviceInfoLabel.Style = (Style)GetStaticResource("InfoLabelStyle");
            deviceInfoLabel.Margin = new Thickness(0, -5, 0, 0);
            driveGrid.Children.Add(deviceInfoLabel);

            deviceGrid.Children.Add(driveGrid);
            deviceOuterGrid.Children.Add(deviceGrid);
            deviceLayout.Children.Add(deviceOuterGrid);

            deviceLayout.Children.Add(CreateSeparator(1, new Thickness(0)));

            contentGrid.Children.Add(deviceLayout);

            // Local parameter sets section
            var localLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetRow(localLayout, 2);
            localLayout.SetBinding(VisualElement.IsVisibleProperty, "IsLocalParameterListVisible");

            labelSavedParameters = new Label();
            localLayout.Children.Add(CreateSectionHeader(labelSavedParameters, "TXT_LOCAL_PARAMETER_SETS"));
            localLayout.Children.Add(CreateSeparator(0, new Thickness(0, 5, 0, 0)));

            listViewLocalFiles = new ListViewCustomControl();
            ConfigureParameterListView(listViewLocalFiles, "LocalSavedParameterList", "LocalFileList", "SelectedLocalFile",
                LoadLocalFileItemTemplate, LoadLocalFileGroupHeaderTemplate);
            localLayout.Children.Add(listViewLocalFiles);

            contentGrid.Children.Add(localLayout);

            // Imported parameter sets section
            var downloadedLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 0)
            };
            Grid.SetRow(downloadedLayout, 4);
            downloadedLayout.SetBinding(VisualElement.IsVisibleProperty, "IsDownloadParameterListVisible");

            labelImportedParameters = new Label();
            downloadedLayout.Children.Add(CreateSectionHeader(labelImportedParameters, "TXT_IMPORTED_PARAMETER_SETS"));
            downloadedLayout.Children.Add(CreateSeparator(0, new Thickness(0, 5, 0, 0)));

            listViewDownloadedFiles = new ListViewCustomControl();
            ConfigureParameterListView(listViewDownloadedFiles, "DownloadSavedParameterList", "DownloadedFileList", "SelectedDownloadedFile",
                LoadDownloadedFileItemTemplate, LoadDownloadedFileGroupHeaderTemplate);
            downloadedLayout.Children.Add(listViewDownloadedFiles);

            contentGrid.Children.Add(downloadedLayout);

            contentLayout.Children.Add(contentGrid);
            transferPageScroll.Content = contentLayout;
            rootLayout.Children.Add(transferPageScroll);

            // Transfer button
            var buttonLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 10)
            };

            btnTrasfer = new Button();
            btnTrasfer.Margin = new Thickness(10, 0);
            btnTrasfer.Style = (Style)GetStaticResource("ButtonStyle");
            btnTrasfer.VerticalOptions = LayoutOptions.EndAndExpand;
            btnTrasfer.SetBinding(Button.TextProperty, "ButtonTrasnferText");
            btnTrasfer.SetBinding(Button.CommandProperty, "CommandTransferButtonClick");
            btnTrasfer.SetBinding(VisualElement.IsEnabledProperty, "IsButtonTrasnferText");
            btnTrasfer.SetBinding(VisualElement.OpacityProperty, "OpacityButtonTrasnferText");
            buttonLayout.Children.Add(btnTrasfer);

            rootLayout.Children.Add(buttonLayout);

            Content = rootLayout;
        }

        /// <summary>
        /// Every header icon gets the same 50-unit height as the header row and scales with
        /// AspectFit, so it fits without stretching.
        /// </summary>
        private static Image CreateHeaderImage(string source)
        {
            return new Image
            {
                Source = ImageSource.FromFile(source),
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                HeightRequest = 50
            };
        }

        private static BoxView CreateSeparator(double height, Thickness margin)
        {
            var separator = new BoxView();
            separator.Style = (Style)GetStaticResource("SeparatorStyle");
            separator.HorizontalOptions = LayoutOptions.FillAndExpand;
            separator.HeightRequest = height;
            separator.Margin = margin;
            return separator;
        }

        /// <summary>
        /// The caller passes in the label, so it can keep its own reference to a control that this
        /// helper styles and places.
        /// </summary>
        private static Grid CreateSectionHeader(Label titleLabel, string titleKey)
        {
            var headerGrid = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 5)
            };
            // The 8* and 2* columns split the width 80/20; a 300-wide header gives the title 240
            // and the info icon 60.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            titleLabel.Margin = new Thickness(10, 0, 0, 0);
            titleLabel.Text = Translate(titleKey);
            titleLabel.Style = (Style)GetStaticResource("HighlightedLabelStyle");
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            titleLabel.VerticalOptions = LayoutOptions.Start;
            titleLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            headerGrid.Children.Add(titleLabel);

            // OnPlatformValue(false, true) shows the info icon only on Android; iOS gets false,
            // and any other platform gets default(bool), also false.
            var infoImage = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile("ic_info.png"),
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 0, 15, 0),
                IsVisible = OnPlatformValue(false, true)
            };
            Grid.SetRow(infoImage, 0);
            Grid.SetColumn(infoImage, 1);
            AddTapCommand(infoImage, "ParameterSetInfoIconClickedCommand", null);
            headerGrid.Children.Add(infoImage);

            return headerGrid;
        }

        /// <summary>
        /// Grouping is enabled, so ItemsSource is read as a collection of groups, each drawn with
        /// the group header template. The height is bound rather than measured, so the view model
        /// controls how tall each list is inside the scroll view.
        /// </summary>
        private static void ConfigureParameterListView(ListViewCustomControl listView, string heightPath, string itemsPath,
            string selectedItemPath, Func<object> loadItemTemplate, Func<object> loadGroupHeaderTemplate)
        {
            listView.SetBinding(VisualElement.HeightRequestProperty, heightPath);
            listView.SeparatorColor = Color.FromHex("#AEAEAE");
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.Margin = new Thickness(-20, 0, 0, 0);
            listView.HasUnevenRows = true;
            listView.HorizontalOptions = LayoutOptions.FillAndExpand;
            listView.IsGroupingEnabled = true;
            listView.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            listView.BackgroundColor = (Color)GetStaticResource("BackgroundColor");
            // TwoWay lets a tap write the chosen item back to the view model, and lets the view
            // model change or clear the selection itself.
            listView.SetBinding(ListView.SelectedItemProperty, selectedItemPath, BindingMode.TwoWay);
            // This DataTemplate constructor calls the loader for each cell it creates, so each row
            // gets its own view instance.
            listView.ItemTemplate = new DataTemplate(loadItemTemplate);
            listView.GroupHeaderTemplate = new DataTemplate(loadGroupHeaderTemplate);
        }

        private static void AddTapCommand(View view, string commandPath, object commandParameter)
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            // A null parameter leaves CommandParameter unset; here only the drive panel passes
            // one, the string "drivePanel".
            if (commandParameter != null)
            {
                tapGesture.CommandParameter = commandParameter;
            }
            view.GestureRecognizers.Add(tapGesture);
        }

        /// <summary>
        /// On a platform other than iOS or Android this returns default(T): null for references,
        /// false for bool, and an all-zero Thickness.
        /// </summary>
        private static T OnPlatformValue<T>(T iOSValue, T androidValue)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return iOSValue;
            }
            if (Device.RuntimePlatform == Device.Android)
            {
                return androidValue;
            }
            return default(T);
        }

        private static object GetStaticResource(string key)
        {
            // Only the application-level dictionary is read, and callers cast the result to the
            // type they expect.
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // ProvideValue gets a null service provider, and its result is cast straight to
            // string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }

    public class ListViewCustomControl : ListView {
        public ListViewCustomControl() {
            // Runs in the constructor, so every instance gets the iOS full-width separator style
            // before any caller configures it.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.SetSeparatorStyle(
                On<Xamarin.Forms.PlatformConfiguration.iOS>(),
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle.FullWidth);
        }
    }
}
