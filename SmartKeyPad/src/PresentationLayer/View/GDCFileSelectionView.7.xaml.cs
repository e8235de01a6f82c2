/*
 * Keeps a filename entry in sync with a GDCFileSelectionViewModel and builds, in code, the rows of
 * the downloaded-files list. When the binding context becomes that view model, the view subscribes
 * to its FilenameChanged event and shows the new name without its extension. Focusing the entry
 * rewrites its text into a restricted character set, and leaving it pushes the text back to the
 * view model. Each list row has three columns. A tap on the file details runs the selection
 * command and a tap on the image runs the load command, both on the list's view model.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Path = System.IO.Path;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("PresentationLayer\\View\\GDCFileSelectionView.xaml")]
    public partial class GDCFileSelectionView : ContentView
    {
        public GDCFileSelectionView()
        {
            InitializeComponent();

            // The template calls the factory once per realized cell, so each row gets its own set
            // of views rather than shared instances.
            listViewDownloadedFiles.ItemTemplate = new DataTemplate(CreateDownloadedFileCell);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, including null, leaves the subscription untouched.
            if (!(BindingContext is GDCFileSelectionViewModel vm)) return;

            // Removing the handler before adding it keeps a single subscription when the same view
            // model is assigned again, so one change never sets the entry twice.
            vm.FilenameChanged -= Vm_FilenameChanged;
            vm.FilenameChanged += Vm_FilenameChanged;
        }

        private void Vm_FilenameChanged()
        {
            if (!(BindingContext is GDCFileSelectionViewModel vm)) return;

            // A name such as "data.csv" is shown as "data". A null Filename gives null, which
            // empties the entry.
            FileNameEntry.Text = Path.GetFileNameWithoutExtension(vm.Filename);
        }

        private void FileNameEntry_Focused(object sender, FocusEventArgs e)
        {
            var filename = FileNameEntry.Text;

            // Null or empty text is left alone so the regex never runs on null.
            if (string.IsNullOrEmpty(filename)){
                return;
            }

            // Every character that is not a word character or a hyphen becomes an underscore. For
            // example, "my file.v2" becomes "my_file_v2". Letters, digits and underscores are
            // kept.
            var validFilename = Regex.Replace(filename, @"[^\w\-]", "_");

            FileNameEntry.Text = validFilename;
        }

        private void FileNameEntry_Unfocused(object sender, FocusEventArgs e)
        {
            if (!(BindingContext is GDCFileSelectionViewModel vm)) return;

            // The text is written back as it stands when focus leaves. Only the name part is
            // edited here, because the extension was stripped on display.
            vm.Filename = FileNameEntry.Text;
        }

        private object CreateDownloadedFileCell()
        {
            var markerBox = new BoxView
            {
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The marker color comes from the row item, so each row can show its own selection
            // tint in the 30-unit first column.
            markerBox.SetBinding(VisualElement.BackgroundColorProperty, "SelectedFileTintColor");
            Grid.SetColumn(markerBox, 0);

            var selectTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The binding's source is the list view, so the command is looked up on the list's
            // view model and not on the row item.
            selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectDownloadedItemCommand", source: listViewDownloadedFiles));
            // "." binds the parameter to the row item itself, so the command receives the tapped
            // file.
            selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var fileNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.CharacterWrap,
                Margin = new Thickness(0, 1, 0, 0)
            };
            fileNameLabel.SetBinding(Label.TextProperty, "FileName");
            fileNameLabel.SetDynamicResource(VisualElement.StyleProperty, "GroupLabelStyle");
            Grid.SetRow(fileNameLabel, 0);

            var fileDateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, -5, 0, 10)
            };
            fileDateLabel.SetBinding(Label.TextProperty, "FileDate");
            fileDateLabel.SetDynamicResource(VisualElement.StyleProperty, "InfoLabelStyle");
            Grid.SetRow(fileDateLabel, 1);

            var fileSeparator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                Margin = new Thickness(-20, 0, 0, 0)
            };
            fileSeparator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorStyle");

            var fileSeparatorLayout = new StackLayout();
            fileSeparatorLayout.Children.Add(fileSeparator);

            // The tap recognizer sits on this grid, so taps on either label select the file. Taps
            // on the image column go to a separate recognizer.
            var fileInfoGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            fileInfoGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            fileInfoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            fileInfoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            fileInfoGrid.GestureRecognizers.Add(selectTap);
            fileInfoGrid.Children.Add(fileNameLabel);
            fileInfoGrid.Children.Add(fileDateLabel);
            fileInfoGrid.Children.Add(fileSeparatorLayout);
            Grid.SetColumn(fileInfoGrid, 1);

            // This recognizer sends the row item to the load command, again resolved through the
            // list view's binding context.
            var image = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            image.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.LoadDownloadedItemsCommand", source: listViewDownloadedFiles));
            image.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var infoImage = new Image
            {
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            infoImage.SetBinding(Image.SourceProperty, "AdditionalInfoImage");

            var infoSeparator = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                Margin = new Thickness(-20, 0, 0, 0)
            };
            infoSeparator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorStyle");

            var infoSeparatorLayout = new StackLayout();
            infoSeparatorLayout.Children.Add(infoSeparator);

            var infoGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            infoGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            infoGrid.GestureRecognizers.Add(image);
            infoGrid.Children.Add(infoImage);
            infoGrid.Children.Add(infoSeparatorLayout);
            Grid.SetColumn(infoGrid, 2);

            var rowGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            rowGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            // The columns are a fixed 30 for the marker, a star column that takes the remaining
            // width for the file details, and an auto column sized to the image.
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rowGrid.Children.Add(markerBox);
            rowGrid.Children.Add(fileInfoGrid);
            rowGrid.Children.Add(infoGrid);

            var rowLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            rowLayout.Children.Add(rowGrid);

            var groupViewCell = new ViewCell
            {
                View = rowLayout
            };

            // The cell wraps the row grid in a stack layout, and the list view hosts the cell for
            // one downloaded file.
            return groupViewCell;
        }
    }
}
