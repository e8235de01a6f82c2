/*
 * Builds the file-list view, with each list row constructed in C# instead of XAML. The constructor
 * loads the XAML, finds the list view named "listViewLocalFiles", gives it a code-built item
 * template, and then binds the view to the shared LocalFileViewModel.Instance. Each row binds its
 * tint strip, file name, date and image to properties of the row's item. Taps are sent to two
 * view-model commands, with the tapped item as the parameter: the name and date area goes to
 * SelectLocalItemCommand, and the image area goes to LoadItemsCommand.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad.PresentationLayer.ViewModel;

namespace SmartKeyPad.PresentationLayer.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GDCFileSelectionView : ContentView
	{
		public GDCFileSelectionView()
		{
			// This must run before FindByName, because the list view is declared in the XAML and
			// only exists once the component is initialised.
			InitializeComponent();
            var listViewLocalFiles = this.FindByName<ListView>("listViewLocalFiles");
            // If no element with that name is found, no template is assigned. The cast is needed
            // because LoadDataTemplate is declared to return object.
            if (listViewLocalFiles != null) listViewLocalFiles.ItemTemplate = (DataTemplate)LoadDataTemplate();
            // The row command bindings read BindingContext from the list view. They reach this
            // view model when the list view inherits its context from this view.
            BindingContext = LocalFileViewModel.Instance;
        }
        /// <summary>
        /// The factory lambda runs each time the list view asks for a new cell. Each call builds a
        /// fresh tree, so no row shares views or gesture recognizers with another row.
        /// </summary>
        public object LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // This strip sits in column 0 of the row grid, and its width of 30 matches that
                // column's fixed width.
                var tintBoxView = new BoxView
                {
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The strip takes its colour from the row item's SelectedFileTintColor, so the
                // item alone decides how a selected file is marked.
                tintBoxView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedFileTintColor"));

                var selectTapGestureRecognizer = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                // Inside the cell, BindingContext is the row item and not the view model. The
                // source is therefore the list view, and the path reaches through its
                // BindingContext to the command. The lookup runs again for every cell built.
                selectTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectLocalItemCommand",
                        source: this.FindByName<ListView>("listViewLocalFiles")));
                // The path "." passes the whole row item to the command, not just one of its
                // properties.
                selectTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                // Character wrapping lets long file names break at any character rather than only
                // at spaces.
                var fileNameLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["GroupLabelStyle"],
                    LineBreakMode = LineBreakMode.CharacterWrap,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 5, 0, 0)
                };
                fileNameLabel.SetBinding(Label.TextProperty, new Binding("FileName"));

                // The top margin of -5 pulls the date up toward the file name, and the bottom
                // margin of 10 separates it from the next row.
                var fileDateLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["InfoLabelStyle"],
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, -5, 0, 10)
                };
                fileDateLabel.SetBinding(Label.TextProperty, new Binding("FileDate"));

                var loadTapGestureRecognizer = new TapGestureRecognizer
                {
                    StyleId = "image",
                    NumberOfTapsRequired = 1
                };
                // This follows the same source-binding pattern as the select recognizer, but it
                // targets LoadItemsCommand on the same view model.
                loadTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.LoadItemsCommand",
                        source: this.FindByName<ListView>("listViewLocalFiles")));
                // The load command also receives the row item itself as its parameter.
                loadTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var additionalInfoImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(0, 0, 10, 0),
                    HeightRequest = 40,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // The image source comes from the item's AdditionalInfoImage.
                additionalInfoImage.SetBinding(Image.SourceProperty, new Binding("AdditionalInfoImage"));

                // The row grid has three columns: a fixed 30-unit tint strip, a star-sized text
                // area that takes the remaining width, and an auto-sized image column.
                var groupViewCell = new ViewCell
                {
                    StyleId = "groupViewCell",
                    View = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children = {
                            new Grid {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.Center,
                                BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"],
                                ColumnDefinitions = {
                                    new ColumnDefinition { Width = 30 },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                    new ColumnDefinition { Width = GridLength.Auto }
                                },
                                Children = {
                                    { tintBoxView, 0, 0 },
                                    {
                                        new Grid {
                                            // The select recognizer is attached to this middle
                                            // grid, so only taps on the name and date area select
                                            // the item.
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"],
                                            RowDefinitions = {
                                                new RowDefinition { Height = GridLength.Auto },
                                                new RowDefinition { Height = GridLength.Auto }
                                            },
                                            GestureRecognizers =
                                            {
                                                selectTapGestureRecognizer
                                            },
                                            Children = {
                                                { fileNameLabel, 0, 0 },
                                                { fileDateLabel, 0, 1 },
                                                new StackLayout{
                                                    Children ={
                                                        new BoxView {
                                                            Style = (Style)Application.Current.Resources["SeparatorStyle"],
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            HeightRequest = 1,
                                                            Margin = new Thickness(-20, 0, 0, 0)
                                                        }
                                                    }
                                                }
                                            }
                                        },
                                        1, 0
                                    },
                                    {
                                        new Grid {
                                            // The load recognizer sits on this right-hand grid,
                                            // which keeps a tap on the image from also firing the
                                            // select command in the middle grid.
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"],
                                            GestureRecognizers =
                                            {
                                                loadTapGestureRecognizer
                                            },
                                            Children = {
                                                additionalInfoImage,
                                                new StackLayout{
                                                    Children ={
                                                        new BoxView {
                                                            Style = (Style)Application.Current.Resources["SeparatorStyle"],
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            HeightRequest = 1,
                                                            Margin = new Thickness(-20, 0, 0, 0)
                                                        }
                                                    }
                                                }
                                            }
                                        },
                                        2, 0
                                    }
                                }
                            },
                        }
                    }
                };
                // The ViewCell is what the list view shows for one item, and the item becomes its
                // BindingContext.
                return groupViewCell;
            });
        }
    }
}
