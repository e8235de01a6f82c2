using System;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using SmartKeyPad;
using SmartKeyPad.Droid;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using AbsoluteLayout = Xamarin.Forms.AbsoluteLayout;
using SmartKeyPad.ViewModel;
using Color = Android.Graphics.Color;
using SmartKeyPad.Util;

namespace SmartKeyPad.Droid
{
    /// <summary>
    /// iOS list view custom renderer.
    /// </summary>
    public class NativeiOSListViewRenderer: ListViewRenderer
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartKeyPad.Droid.NativeiOSListViewRenderer"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public NativeiOSListViewRenderer(Context context):base(context)
		{ 
        }

        /// <summary>
        /// Ons the element changed.
        /// </summary>
        /// <param name="e">E.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
			try
			{
				base.OnElementChanged(e);

				var oldView=e.OldElement;

				if (Control != null)
				{
					// Native android code to disable list view footer
					Control.AddFooterView(new Android.Views.View(Context));
				}
			}

			catch (Exception ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);

			}
        }
    }

    /// <summary>
    /// Custom all view cell renderereri os.
    /// </summary>
    [global::Android.Runtime.Preserve(AllMembers = true)]
    public class CustomAllViewCellRendereriOS : ViewCellRenderer
    {
        /// <summary>
        /// Gets the cell core.
        /// </summary>
        /// <returns>The cell core.</returns>
        /// <param name="item">Item.</param>
        /// <param name="convertView">Convert view.</param>
        /// <param name="parent">Parent.</param>
        /// <param name="context">Context.</param>
        protected override global::Android.Views.View GetCellCore(Xamarin.Forms.Cell item, 
			global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
        {
            var cell = base.GetCellCore(item, convertView, parent, context);
            try
            {
                if (cell != null)
                {
                    // The list-wide selector and cache-colour hint are reset every time a cell is
                    // created, so rows never show a selection highlight. The cast assumes the
                    // parent is a native ListView; if it is not, the exception is logged and the
                    // cell is still returned.
                    cell.Selected = false;
                    ((global::Android.Widget.ListView)parent).SetSelector(global::Android.Resource.Color.Transparent);
                    ((global::Android.Widget.ListView)parent).CacheColorHint = Xamarin.Forms.Color.Transparent.ToAndroid();
                }
                    
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return cell;
        }
    }
}
