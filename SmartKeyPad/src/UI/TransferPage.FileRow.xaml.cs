/*
 * Builds, in code, the list cell that shows one file on TransferPage: a three-column row holding a
 * tinted selection bar, a name-and-date block and an info image. Tapping the name block or the
 * image runs a command looked up by path on the ListView's BindingContext, and the cell's own file
 * item is passed as the command parameter. Colors and styles come from GetResource, which checks
 * the page's resources before the application's. CreateSeparator supplies the thin line added
 * under both the text block and the image.
 */
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    public partial class TransferPage : ContentPage
    {
        #region Private methods

        /// <summary>
        /// Builds the cell that shows one file in a file list; its taps go to the given commands of
        /// the list's view model.
        /// </summary>
        private ViewCell CreateLocalFileCell(ListView fileList, string selectCommandPath, string loadCommandPath)
        {
            // The bar's color is bound to the item's SelectedFileTintColor, so a file's selection
            // state shows as a tint. Its width of 30 matches the fixed first column of rowGrid.
            var selectionBar = new BoxView
            {
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            selectionBar.SetBinding(VisualElement.BackgroundColorProperty, "SelectedFileTintColor");
            Grid.SetColumn(selectionBar, 0);

            var fileGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)GetResource("BackgroundColor")
            };
            // Two auto-height rows: the file name goes in row 0 and the date in row 1.
            fileGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            fileGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetColumn(fileGrid, 1);

            var selectTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The command is taken from the ListView's BindingContext rather than the cell's own
            // context, which is the file item. A path P therefore becomes the binding path
            // "BindingContext.P" with the list as its source.
            selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + selectCommandPath, source: fileList));
            // The "." path binds the whole file item of this cell, so the command receives the
            // tapped file.
            selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            fileGrid.GestureRecognizers.Add(selectTap);

            var fileNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Style = (Style)GetResource("GroupLabelStyle"),
                LineBreakMode = LineBreakMode.CharacterWrap,
                Margin = new Thickness(0, 5, 0, 0)
            };
            fileNameLabel.SetBinding(Label.TextProperty, "FileName");
            Grid.SetRow(fileNameLabel, 0);
            fileGrid.Children.Add(fileNameLabel);

            // The negative top margin of -5 pulls the date up toward the name, and the bottom
            // margin of 10 spaces it from the separator.
            var fileDateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Style = (Style)GetResource("InfoLabelStyle"),
                Margin = new Thickness(0, -5, 0, 10)
            };
            fileDateLabel.SetBinding(Label.TextProperty, "FileDate");
            Grid.SetRow(fileDateLabel, 1);
            fileGrid.Children.Add(fileDateLabel);

            fileGrid.Children.Add(CreateSeparator());

            var infoGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)GetResource("BackgroundColor")
            };
            Grid.SetColumn(infoGrid, 2);

            // This tap uses the same binding pattern as selectTap, but with loadCommandPath, so
            // tapping the image area sends the file item to the load command.
            var image = new TapGestureRecognizer { NumberOfTapsRequired = 1, StyleId = "image" };
            image.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + loadCommandPath, source: fileList));
            image.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            infoGrid.GestureRecognizers.Add(image);

            var infoImage = new Image
            {
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            infoImage.SetBinding(Image.SourceProperty, "AdditionalInfoImage");
            infoGrid.Children.Add(infoImage);

            infoGrid.Children.Add(CreateSeparator());

            var rowGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = (Color)GetResource("BackgroundColor")
            };
            // The columns are a fixed 30 for the selection bar, star for the file text and auto
            // for the image, matching the Grid.SetColumn calls above.
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rowGrid.Children.Add(selectionBar);
            rowGrid.Children.Add(fileGrid);
            rowGrid.Children.Add(infoGrid);

            var container = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            container.Children.Add(rowGrid);

            var groupViewCell = new ViewCell { StyleId = "groupViewCell" };
            groupViewCell.View = container;
            return groupViewCell;
        }

        private StackLayout CreateSeparator()
        {
            // The left margin of -20 stretches the one-unit line past the left edge of its
            // container.
            var separatorLine = new BoxView
            {
                Style = (Style)GetResource("SeparatorStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                Margin = new Thickness(-20, 0, 0, 0)
            };

            var separator = new StackLayout();
            separator.Children.Add(separatorLine);
            return separator;
        }

        /// <summary>
        /// Returns the resource for key, or null if neither dictionary has it. A null result would
        /// fail the (Color) unboxing casts used above.
        /// </summary>
        private object GetResource(string key)
        {
            // The page's own Resources take precedence over application-wide entries with the same
            // key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // If the key is missing here as well, TryGetValue leaves value at null, and that null
            // is returned.
            Application.Current.Resources.TryGetValue(key, out value);
            return value;
        }

        #endregion
    }


}
