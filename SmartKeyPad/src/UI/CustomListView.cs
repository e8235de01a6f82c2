using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Parameter list. The Android renderer draws the rows natively and reports a tapped row with
    /// NotifyItemSelected; flipping IsSourceModified makes it reload the rows.
    /// </summary>
    public class CustomListView : ListView
    {
        #region Bindable properties
        public static readonly BindableProperty IsSourceModifiedProperty =
            BindableProperty.Create(nameof(IsSourceModified), typeof(bool), typeof(CustomListView), false, BindingMode.TwoWay);

        public static readonly BindableProperty ItemSelectedCommandProperty =
            BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(CustomListView), null);

        public bool IsSourceModified
        {
            get { return (bool)GetValue(IsSourceModifiedProperty); }
            set { SetValue(IsSourceModifiedProperty, value); }
        }

        public ICommand ItemSelectedCommand
        {
            get { return (ICommand)GetValue(ItemSelectedCommandProperty); }
            set { SetValue(ItemSelectedCommandProperty, value); }
        }
        #endregion

        /// <summary>
        /// Reports a row tapped in the native list. The page learns it through ItemSelectedCommand
        /// only: the rows of the native list are not Forms cells, and the SelectedItem binding,
        /// which leads to the same page, is kept for taps on Forms cells.
        /// </summary>
        public void NotifyItemSelected(object item)
        {
            if (ItemSelectedCommand != null && ItemSelectedCommand.CanExecute(item))
            {
                ItemSelectedCommand.Execute(item);
            }
        }
    }
}
