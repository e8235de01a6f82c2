/*
 * Code-behind for a view that, once its binding context becomes a
 * CommissioningSetpointSourceViewModel, preselects the list entry the view model reports as
 * chosen.
 */
using SmartKeyPad.PresentationLayer.Model;
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningSetpointSourceView : ContentView
    {
        public CommissioningSetpointSourceView()
        {
            InitializeComponent();

            this.BindingContextChanged += (s, e) =>
            {
                if (this.BindingContext is CommissioningSetpointSourceViewModel viewModel)
                {
                    // Only an empty selection is filled in, so a selection already present
                    // survives later binding-context changes.
                    if (this.SetpointSourceListView.SelectedItem == null)
                    {
                        var selectedItem = viewModel.GetSelectedOption();
                        this.SetpointSourceListView.SelectedItem = selectedItem;
                    }
                }
            };
        }
    }
}
