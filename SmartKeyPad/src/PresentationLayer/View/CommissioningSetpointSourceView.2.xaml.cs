/*
 * Code-behind for a Xamarin.Forms content view that connects a spinner picker and a parameter list
 * to a CommissioningSetpointSourceViewModel found through BindingContext. When the picker
 * selection changes, the view writes the chosen output function to the view model and runs its
 * selection command. It also builds a list-cell template whose select button calls the view
 * model's SelectParameterCommand. Label styles are looked up by key, first in the view's resources
 * and then in the application's.
 */
using System;
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CommissioningSetpointSourceView : ContentView
    {
        public CommissioningSetpointSourceView()
        {
            InitializeComponent();

        }

		/// <summary>
		/// Does nothing unless the sender is a SpinnerPicker and BindingContext is a
		/// CommissioningSetpointSourceViewModel. The property is set before the command runs, so
		/// the command already sees the new SelectedOutputFunction.
		/// </summary>
		void SpinnerPickerTypeOutputFunction_OnSelectedChanged(System.Object sender, System.EventArgs e)
	    {
            var picker = sender as SpinnerPicker;

            if (picker != null)
            {
                var viewModel = BindingContext as CommissioningSetpointSourceViewModel;

                if (viewModel != null)
                {
                    // The index is cast straight to the enum, so the picker items must be in the
                    // same order as the enum's numeric values: index 2 becomes whichever member
                    // has value 2.
                    viewModel.SelectedOutputFunction = (CommissioningManager.OutputFunctionOfChannel)picker.SelectedIndex;
                    // The command gets the raw index, not the enum value, and only runs when
                    // CanExecute allows that index.
                    if (viewModel.SelectOutputFunctionCommand != null && viewModel.SelectOutputFunctionCommand.CanExecute(picker.SelectedIndex))
                    {
                        viewModel.SelectOutputFunctionCommand.Execute(picker.SelectedIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Each cell is a two-row grid. The name and sub-name sit on the first row, the address and
        /// value on the second, and a select button spans both rows in a fixed right-hand column.
        /// </summary>
        private DataTemplate CreateParameterItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 0
                };
                // The two star columns share whatever width is left after the fixed 55-unit button
                // column. For a 375-wide row, each gets (375 − 55) / 2 = 160.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var nameLabel = new Label
                {
                    Margin = new Thickness(30, 5, 0, 0),
                    Style = GetResourceStyle("HighlightedLabelStyle"),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                nameLabel.SetBinding(Label.TextProperty, "LabelParameterName");
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                var subNameLabel = new Label
                {
                    Margin = new Thickness(10, 5, 0, 0),
                    Style = GetResourceStyle("ParameterRegularLabelStyle"),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                subNameLabel.SetBinding(Label.TextProperty, "LabelParameterSubName");
                Grid.SetRow(subNameLabel, 0);
                Grid.SetColumn(subNameLabel, 1);
                grid.Children.Add(subNameLabel);

                var addressLabel = new Label
                {
                    Margin = new Thickness(30, 5, 0, 5),
                    MinimumWidthRequest = 150,
                    Style = GetResourceStyle("InfoLabelStyle")
                };
                addressLabel.SetBinding(Label.TextProperty, "LabelAddress");
                Grid.SetRow(addressLabel, 1);
                Grid.SetColumn(addressLabel, 0);
                grid.Children.Add(addressLabel);

                var valueLabel = new Label
                {
                    Margin = new Thickness(10, 5, 0, 5),
                    Style = GetResourceStyle("InfoLabelStyle"),
                    HorizontalTextAlignment = TextAlignment.End
                };
                valueLabel.SetBinding(Label.TextProperty, "LabelParameterValue");
                Grid.SetRow(valueLabel, 1);
                Grid.SetColumn(valueLabel, 1);
                grid.Children.Add(valueLabel);

                var buttonLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 40,
                    IsVisible = true
                };
                Grid.SetRowSpan(buttonLayout, 2);
                Grid.SetColumn(buttonLayout, 2);

                var selectButton = new Button
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 40,
                    BorderColor = Color.Transparent,
                    BackgroundColor = Color.Transparent,
                    IsVisible = true
                };
                selectButton.SetBinding(Button.ImageProperty, "ImageName");
                // The command comes from the BindingContext of the element named analogInput1Data,
                // not from the cell's item. Because of this, every row calls the same view-model
                // command.
                selectButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.SelectParameterCommand", source: analogInput1Data));
                // The "." path passes the row's own data item as the command parameter, so the
                // command can tell which row was tapped.
                selectButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                buttonLayout.Children.Add(selectButton);
                grid.Children.Add(buttonLayout);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Returns null if the key is not found in either dictionary, or if the value found is not
        /// a Style. In that case the label keeps its default style.
        /// </summary>
        private Style GetResourceStyle(string key)
        {
            object value;
            // The view's own resources are checked first, so a local style overrides an
            // application-wide one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }
            return null;
        }
	}
}
