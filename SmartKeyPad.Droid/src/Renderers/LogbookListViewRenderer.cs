/*
 * Lets a logbook list offer pull-to-refresh only while it is scrolled to the very top. A scroll
 * handler turns on the element's IsPullToRefreshEnabled when the first row sits exactly at the
 * top, and turns it off otherwise.
 */
namespace SmartKeyPad.Droid.Renderers
{
    using Android.Content;
    using Android.Widget;
    using SmartKeyPad.ViewModel;
    using Xamarin.Forms.Platform.Android;
    using AbsListView = Android.Widget.AbsListView;
    using ListView = Xamarin.Forms.ListView;

    public class LogbookListViewRenderer : ListViewRenderer
    {
        private ListView newElement;
        public LogbookListViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            if (Control != null && Element != null)
            {
                var context = Element.BindingContext;
                // The handler is attached only if, at element change, the binding context is a
                // LogBookViewModel that supports pull-to-refresh.
                if (context is LogBookViewModel viewModel && viewModel.SupportPullToRefresh)
                {
                    Control.Scroll += Control_Scroll;
                }
            }
        }

        private void Control_Scroll(object sender, AbsListView.ScrollEventArgs e)
        {
            if (Control.GetChildAt(0) != null)
            {
                // Top is the first child's pixel offset inside the list. A value of 0 at position
                // 0 means no part of the first row is scrolled out.
                if (Control.FirstVisiblePosition == 0 && Control.GetChildAt(0).Top == 0)
                {
                    Element.IsPullToRefreshEnabled = true;
                }
                else
                {
                    if (Element.IsPullToRefreshEnabled == true)
                    {
                        Element.IsPullToRefreshEnabled = false;
                    }
                }
            }
        }
    }
}
