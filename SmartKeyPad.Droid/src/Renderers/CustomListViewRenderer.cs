/*
 * Renders CustomListView as a native Android ListView backed by ParameterListDataAdapter and keeps
 * its view model told which rows are on screen. Scroll events record the first visible index and
 * the visible count. When scrolling stops, the bound view model is asked to update its parameter
 * address list for that window. Changes to ItemsSource, IsSourceModified or IsVisible load or
 * refill the adapter from ItemsSource and request the same update. A click on an editable item
 * reaches the element through NotifyItemSelected.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(SmartKeyPad.UI.CustomListView), typeof(SmartKeyPad.Droid.Renderers.CustomListViewRenderer))]
namespace SmartKeyPad.Droid.Renderers
{
    using Adapters;
    using Android.Content;
    using Android.Views;
    using Android.Widget;
    using SmartKeyPad.Droid.Renderers;
    using SmartKeyPad.Model;
    using SmartKeyPad.UI;
    using SmartKeyPad.Util;
    using SmartKeyPad.Utility;
    using SmartKeyPad.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using AbsListView = Android.Widget.AbsListView;
    using ListView = Xamarin.Forms.ListView;
    using View = Android.Views.View;

    /// <summary>
    /// Custom List view renderer for parameter list display on android platform
    /// </summary>
    public class CustomListViewRenderer : ViewRenderer<SmartKeyPad.UI.CustomListView, global::Android.Widget.ListView>
    {

        #region Variable declaration

        /// <summary>
        /// The element cast to the Forms ListView, kept so the scroll-state handler can read its
        /// BindingContext.
        /// </summary>
        private Xamarin.Forms.ListView newElement;
        private ParameterListDataAdapter dataAdapter;
        private IList<ParameterGroupListItem> parameterListItems;
        /// <summary>
        /// The window from the last scroll event that had a non-negative first index and at least
        /// one visible row. It is read when scrolling goes idle.
        /// </summary>
        private int firstVisibleItemIndex;
        private int totalVisibleItemCount;
        #endregion

        public CustomListViewRenderer(Context context) : base(context)
        {

        }

        /// <summary>
        /// invoked when an element changed
        /// </summary>
        /// <param name="e">event Argument</param>
        protected override void OnElementChanged(ElementChangedEventArgs<SmartKeyPad.UI.CustomListView> e)
        {
            try
            {
                base.OnElementChanged(e);
                this.newElement = e.NewElement as Xamarin.Forms.ListView;
                if (Control == null)
                {
                    SetNativeControl(new global::Android.Widget.ListView(Context));
                }

                if (Control != null)
                {
                    var footerView = new View(this.Context);
                    Control.AddFooterView(footerView);
                    Control.ScrollStateChanged += ControlOnScrollStateChanged;
                    Control.Scroll += ControlOnScrollChanged;
                    // Flipping the flag raises a property change for IsSourceModifiedProperty.
                    // That runs OnElementPropertyChanged, which loads the adapter from ItemsSource
                    // even when ItemsSource itself has not changed.
                    e.NewElement.IsSourceModified = !e.NewElement.IsSourceModified;
                    Control.ItemClick += Control_ItemClick;
                }
            }
            catch (Exception e1)
            {
                // A failure while setting up the control is logged with the method name and is not
                // rethrown.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e1.Message, nameof(OnElementChanged));
            }
        }

        /// <summary>
        ///ListView item onto click listener
        /// </summary>
        /// <param name="sender">event sender object</param>
        /// <param name="e">Item click event arguments</param>
        private void Control_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ParameterGroupListItem param = this.Element.ItemsSource.Cast<ParameterGroupListItem>().ToList()[e.Position];

            // A null or non-editable item raises no selection.
            if (param != null && param.IsEditable)
            {
                this.Element.NotifyItemSelected(param);
            }
        }

        /// <summary>
        /// Control scroll changed event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="eventArgs">Event argument</param>
        private void ControlOnScrollChanged(object sender, AbsListView.ScrollEventArgs eventArgs)
        {
            if (eventArgs.FirstVisibleItem >= 0 && eventArgs.VisibleItemCount > 0)
            {
                this.firstVisibleItemIndex = eventArgs.FirstVisibleItem;
                this.totalVisibleItemCount = eventArgs.VisibleItemCount;

                // The shared default count only grows. Visible counts of 8, 12 and then 10 leave
                // it at 12, so later property-driven updates use the largest window seen.
                if (totalVisibleItemCount > ApplicationUtility.ParameterDefaultVisibleItemCount)
                {
                    ApplicationUtility.ParameterDefaultVisibleItemCount = totalVisibleItemCount;
                }
            }
        }

        /// <summary>
        /// Control on scroll state changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="scrollStateChangedEventArgs">Event argument</param>
        private void ControlOnScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs scrollStateChangedEventArgs)
        {
            if (newElement != null)
            {
                object context = this.newElement.BindingContext;
                ParameterListGroupViewModel listViewModel = null;
                ParameterGroupViewModel viewModel = null;
                // Only these two view model types are recognized. With any other binding context
                // the handler does nothing.
                if (context is ParameterListGroupViewModel)
                {
                    listViewModel = context as ParameterListGroupViewModel;
                }
                else if (context is ParameterGroupViewModel)
                {
                    viewModel = context as ParameterGroupViewModel;
                }

                // Updates go out only when scrolling stops, not on each scroll event. For example,
                // going idle with first index 20 and 10 visible rows calls
                // UpdateParameterAddressList(20, 10).
                if (scrollStateChangedEventArgs.ScrollState == ScrollState.Idle)
                {
                    if (this.firstVisibleItemIndex >= 0 && totalVisibleItemCount > 0)
                    {
                        if (listViewModel != null)
                        {
                            listViewModel.UpdateParameterAddressList(this.firstVisibleItemIndex, totalVisibleItemCount);
                        }
                        else if (viewModel != null)
                        {
                            viewModel.UpdateParameterAddressList(this.firstVisibleItemIndex, totalVisibleItemCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// invoked when an property Changed
        /// </summary>
        /// <param name="e">event Argument</param>
        /// <param name="sender">event sender</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ItemsView<Cell>.ItemsSourceProperty.PropertyName || e.PropertyName == CustomListView.IsSourceModifiedProperty.PropertyName || e.PropertyName == ListView.IsVisibleProperty.PropertyName)
            {
                // Both the items source and the binding context must be set; otherwise the change
                // is ignored.
                if (this.Element.ItemsSource != null && this.Element.BindingContext != null)
                {
                    // A new adapter is created and attached only when none exists yet or the
                    // current one holds no items.
                    if (this.dataAdapter == null || this.dataAdapter.Count == 0)
                    {
                        parameterListItems = Element.ItemsSource.Cast<ParameterGroupListItem>().ToList();
                        var activity = this.Context.GetActivity();
                        this.dataAdapter = new ParameterListDataAdapter(activity, parameterListItems);
                        this.Control.Adapter = this.dataAdapter;
                    }

                    // Each call copies ItemsSource into a new list, so the adapter holds a
                    // snapshot taken at this change.
                    dataAdapter.UpdateItems(this.Element.ItemsSource.Cast<ParameterGroupListItem>().ToList());

                    if (this.Element.BindingContext is ParameterListGroupViewModel vm)
                    {
                        // && binds tighter than ||. This block runs when a search is active, or
                        // when this change is IsVisible and the list is now visible.
                        if (vm.IsSearchActive == true || e.PropertyName == ListView.IsVisibleProperty.PropertyName && this.Element.IsVisible == true)
                        {
                            // The search flag is reset so that later property changes do not
                            // trigger this update again for the same search.
                            if (vm.IsSearchActive == true)
                            {
                                vm.IsSearchActive = false;
                            }

                            // The window starts at the native list's first visible position and
                            // uses the largest visible count the scroll handler has recorded, not
                            // the latest one.
                            vm.UpdateParameterAddressList(this.Control.FirstVisiblePosition, ApplicationUtility.ParameterDefaultVisibleItemCount);
                        }
                    }
                    else if (this.Element.BindingContext is ParameterGroupViewModel vmlist)
                    {
                        // For ParameterGroupViewModel the update is requested on every matching
                        // property change.
                        vmlist.UpdateParameterAddressList(this.Control.FirstVisiblePosition, ApplicationUtility.ParameterDefaultVisibleItemCount);
                    }
                }
            }
        }
    }
}
