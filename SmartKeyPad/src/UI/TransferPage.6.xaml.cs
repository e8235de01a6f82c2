/*
 * Code-behind for the file transfer page: it reacts to view-model and notification events by
 * showing local notifications, alerts and progress changes. When the transfer direction changes it
 * chains scale animations over three icons. It also builds, in code, the list cell used for
 * downloaded files. The view model's Files collection is the shared state: every change to it
 * rebuilds the grouped list, so clearing it also empties the groups. Commands stay on the view
 * model, and the handlers here only forward button and cell taps to them.
 */
using System;
using System.IO;
using System.Linq;
using SkiaSharp.Views.Forms;
using SmartKeyPad.DataAccessLayer.Interfaces;
using SmartKeyPad.DataAccessLayer.Models;
using SmartKeyPad.Extensions;
using SmartKeyPad.UI.Components;
using SmartKeyPad.UI.Components.Animation;
using SmartKeyPad.Utils;
using SmartKeyPad.Utils.Network;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using File = System.IO.File;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferPage : ContentPage
    {       
        /// <summary>
        /// Each change to Files rebuilds NavalForcesGroups from scratch, one group per distinct
        /// file Type. Groups appear in the order their Type first occurs in Files. Because the
        /// property gets a new list rather than being edited in place, bindings receive a fresh
        /// value. An empty Files, for example after Clear, yields an empty list.
        /// </summary>
        private void InitEvents()
        {
            _viewModel.Files.CollectionChanged += (sender, e) =>
            {
                // Locking on the collection keeps the regrouping from running at the same time as
                // other code that locks the same Files instance.
                lock (_viewModel.Files)
                    _viewModel.NavalForcesGroups = (from file in _viewModel.Files
                                                    group file by file.Type into files
                                                    select new NavalForcesForGroup(files.Key, files)).ToList();
            };
        }

        /// <summary>
        /// A message is shown as a local notification titled with Assembly.Name. A null message
        /// instead clears Files, and the CollectionChanged handler from InitEvents then empties the
        /// groups as well.
        /// </summary>
        private void OnFileTransferComplited(object sender, string message)
        {
            if (message != null)
                DependencyService.Get<ILocalNotificationsExecutor>()
                                 .SendNotification(Assembly.Name, message);
            else _viewModel.Files.Clear();
        }

        /// <summary>
        /// The message argument is ignored: every received file raises the same fixed notification
        /// text.
        /// </summary>
        private void OnFileReceived(object sender, string message)
              => DependencyService.Get<ILocalNotificationsExecutor>()
                                  .SendNotification("SmartKeyPad", "❗ Получен ПУА");

        private void OnStartButtonClicked(object sender, EventArgs e)
              => _viewModel.ConfirmFileTransferCommand.Execute(null);

        /// <summary>
        /// Only one branch runs, checked in the order Android, eRIDAN, Wi-Fi. If none of the three
        /// flags is set, the icons keep their current scale.
        /// </summary>
        private void OnDownloadingDirectionChanged(object sender, EventArgs e)
        {
            if (_viewModel.IsDownloadToAndroid)
            {
                // These three chains end with imageIrDA enlarged for Android, imageNetwork for
                // eRIDAN and imageLan for Wi-Fi. The direct Scale assignments after each chain run
                // right away, while the chained animations are still pending.
                Animate(this.imageNetwork.Animate(i => i.Scale = 0.01, this.fileTransferAnimationSmallDuration)
                                         .ContinueWith(t => imageIrDA
                                                           .Animate(i => i.Scale = 1, this.fileTransferAnimationDuration), this.fileTransferAnimationDelay)
                                         .ContinueWith(t => imageLan
                                                           .Animate(i => i.Scale = 0, this.fileTransferAnimationSmallDuration), this.fileTransferAnimationBigDelay));
                imageNetwork.Scale = 0;
                imageLan.Scale = 0.01;
                imageIrDA.Scale = 0.01;
            }
            else if (_viewModel.IsDownloadToeRIDAN)
            {
                // In this chain and the Wi-Fi one, the last icon grows over smartKeyPadBigDelay
                // plus smartKeyPadNetworkingDelay. The Android chain uses
                // fileTransferAnimationDuration instead.
                Animate(this.imageIrDA.Animate(i => i.Scale = 0.01, this.fileTransferAnimationSmallDuration)
                                      .ContinueWith(t => this.imageLan.Animate(i => i.Scale = 0.01, this.fileTransferAnimationSmallDuration), this.smartKeyPadNetworkingDelay)
                                      .ContinueWith(t => imageNetwork
                                                        .Animate(i => i.Scale = 1, this.smartKeyPadBigDelay + this.smartKeyPadNetworkingDelay), this.fileTransferAnimationSmallDuration));
                imageIrDA.Scale = 0;                
                imageLan.Scale = 0.01;
                imageNetwork.Scale = 0.01;
            }
            else if (_viewModel.IsDownloadToWifi)
            {
                Animate(this.imageNetwork.Animate(i => i.Scale = 0.01, this.fileTransferAnimationSmallDuration)
                                         .ContinueWith(t => imageIrDA.Animate(i => i.Scale = 0.01, this.fileTransferAnimationSmallDuration), this.smartKeyPadNetworkingDelay)
                                         .ContinueWith(t => imageLan
                                                           .Animate(i => i.Scale = 1, this.smartKeyPadBigDelay + this.smartKeyPadNetworkingDelay), this.fileTransferAnimationSmallDuration));
                imageNetwork.Scale = 0;
                imageIrDA.Scale = 0.01;
                imageLan.Scale = 0.01;                
            }
        }

        private void OnScanCellTapped(object sender, EventArgs eventArgs)
              => _viewModel.ScanCellCommand.Execute(null);

        private void UINotificationsExecutor_ParcelPredictedBreak(object sender, EventArgs e)
        {
            var alertView = new CustomAlert("ВНИМАНИЕ", $"В трубопроводе скоро образуется перерыв", "ОК", AlertDesign.Warning);
            alertView.Show();
        }

        /// <summary>
        /// The method is async void because it is an event handler, so callers do not await it. The
        /// alert is shown first. Navigation is queued only for the one exact error text below, and
        /// the progress view is concealed in every case.
        /// </summary>
        private async void UINotificationsExecuter_ErrorOccured(object sender, string message)
        {
            var alertView = new CustomAlert("Ошибка", message, "ОК", AlertDesign.Error);
            alertView.Show();

            // The match is an exact string comparison, so any other wording or casing of the
            // message skips the redirect.
            if (message == "Ошибка получения файла!")
                RedirectToTypesPage();
            await TransferProgress.ConcealProgress();
        }

        /// <summary>
        /// Navigation is posted to the main thread because this can be reached from a transfer
        /// callback. The PushAsync task is not awaited, so the redirect finishes after this method
        /// returns.
        /// </summary>
        private void RedirectToTypesPage()
              => Device.BeginInvokeOnMainThread(() =>
                                                    Application.Current
                                                               .MainPage
                                                               .Navigation.PushAsync(new FileTypesPage(isPartnerFile: true)));

        /// <summary>
        /// Null is used as the signal to reset progress; any other string, empty included, replaces
        /// the progress info text.
        /// </summary>
        private void UINotificationsExecuter_ProgressChanged(object sender, string info)
        {
            if (info != null)
                TransferProgress.ChangeInfo(info);
            else TransferProgress.ResetProgress();
        }

        private void SettingsButton_Clicked(object sender, EventArgs e)
              => ShowHidePopUp();

        /// <summary>
        /// The page's own Resources are checked first, then the application's. If the key is in
        /// neither, the application dictionary indexer throws. A value of another type throws on
        /// the cast.
        /// </summary>
        private T FindStaticResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call builds a new view tree, so no views are shared between rows. Plain bindings
        /// here resolve against the row item. The row has three columns: a 30-unit tint strip, the
        /// name and date block taking the remaining width, and an image sized to its content.
        /// </summary>
        private ViewCell CreateDownloadedFileCell()
        {
            var tintBox = new BoxView
            {
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            tintBox.SetBinding(VisualElement.BackgroundColorProperty, "SelectedFileTintColor");
            Grid.SetColumn(tintBox, 0);

            var fileNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Style = FindStaticResource<Style>("GroupLabelStyle"),
                LineBreakMode = LineBreakMode.CharacterWrap,
                Margin = new Thickness(0, 1, 0, 0)
            };
            fileNameLabel.SetBinding(Label.TextProperty, "FileName");
            Grid.SetRow(fileNameLabel, 0);

            var fileDateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Style = FindStaticResource<Style>("InfoLabelStyle"),
                Margin = new Thickness(0, -5, 0, 10)
            };
            fileDateLabel.SetBinding(Label.TextProperty, "FileDate");
            Grid.SetRow(fileDateLabel, 1);

            // The negative left margin pulls the separator 20 units past the left edge of its
            // container.
            var infoSeparator = new StackLayout
            {
                Children =
                {
                    new BoxView
                    {
                        Style = FindStaticResource<Style>("SeparatorStyle"),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1,
                        Margin = new Thickness(-20, 0, 0, 0)
                    }
                }
            };

            var selectTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // Commands live on the page's view model, not on the item. So the binding goes through
            // the list view's BindingContext, and the "." parameter passes the tapped row item to
            // the command.
            selectTap.SetBinding(TapGestureRecognizer.CommandProperty,
                                 new Binding("BindingContext.SelectDownloadedItemCommand", source: listViewDownloadedFiles));
            selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var infoGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = FindStaticResource<Color>("BackgroundColor"),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            infoGrid.GestureRecognizers.Add(selectTap);
            infoGrid.Children.Add(fileNameLabel);
            infoGrid.Children.Add(fileDateLabel);
            infoGrid.Children.Add(infoSeparator);
            Grid.SetColumn(infoGrid, 1);

            // The image column has its own tap target, which runs the load command. Taps on the
            // name and date block run the select command instead.
            var loadTap = new TapGestureRecognizer { StyleId = "image", NumberOfTapsRequired = 1 };
            loadTap.SetBinding(TapGestureRecognizer.CommandProperty,
                               new Binding("BindingContext.LoadDownloadedItemsCommand", source: listViewDownloadedFiles));
            loadTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            // EndAndExpand pushes the image to the right edge of the auto-width column. The
            // 10-unit right margin keeps it clear of the border.
            var additionalInfoImage = new Image
            {
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            additionalInfoImage.SetBinding(Image.SourceProperty, "AdditionalInfoImage");

            var imageSeparator = new StackLayout
            {
                Children =
                {
                    new BoxView
                    {
                        Style = FindStaticResource<Style>("SeparatorStyle"),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1,
                        Margin = new Thickness(-20, 0, 0, 0)
                    }
                }
            };

            var imageGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = FindStaticResource<Color>("BackgroundColor")
            };
            imageGrid.GestureRecognizers.Add(loadTap);
            imageGrid.Children.Add(additionalInfoImage);
            imageGrid.Children.Add(imageSeparator);
            Grid.SetColumn(imageGrid, 2);

            // Each child was given its column before being added: 0 for the tint strip, 1 for the
            // info grid and 2 for the image grid.
            var rowGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = FindStaticResource<Color>("BackgroundColor"),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            rowGrid.Children.Add(tintBox);
            rowGrid.Children.Add(infoGrid);
            rowGrid.Children.Add(imageGrid);

            // The single-child StackLayout makes the row fill the cell's full width.
            return new ViewCell
            {
                StyleId = "groupViewCell",
                View = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { rowGrid }
                }
            };
        }
    }
}
