/*
 * Binds a list of ParameterGroupListItem objects to Android list rows. GetView inflates the row
 * layout only when Android passes no recycled row, caches the child views in a ViewHolder stored
 * in the row's Tag, and copies the item's labels into them. For an editable item with an image
 * name, the bitmap loads asynchronously and is applied on the UI thread. A per-row token in the
 * holder lets a late result be dropped once the row shows another item. UpdateItems swaps the
 * whole backing list and makes the list redraw.
 */
namespace SmartKeyPad.Droid.Adapters
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Views;
    using Android.Widget;
    using Java.Lang;
    using SmartKeyPad.Model;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Xamarin.Forms.Platform.Android;

    public class ParameterListDataAdapter : BaseAdapter<ParameterGroupListItem>
    {
        readonly Activity context;
        /// <summary>
        /// The list that GetView, Count and the indexer read. It is the caller's list instance, not
        /// a copy, and UpdateItems replaces the reference.
        /// </summary>
        IList<ParameterGroupListItem> parameterListItems;

        public ParameterListDataAdapter(Activity context, IList<ParameterGroupListItem> parameterItems)
        {
            this.context = context;
            this.parameterListItems = parameterItems;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflating the layout and finding the child views happen only for a new row. A
            // recycled row carries its ViewHolder in Tag, so rebinding it only sets text and the
            // image.
            ViewHolder viewHolder = null;
            var row = convertView;
            if (row == null)
            {
                row = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.parameter_list_row, null);
                viewHolder = new ViewHolder(row);
                row.Tag = viewHolder;
            }
            else
            {
                viewHolder = (ViewHolder)row.Tag;
            }

            var parameterListItem = parameterListItems[position];

            viewHolder.ParameterNameView.Text = parameterListItem.LabelParameterName;
            viewHolder.ParameterSubNameView.Text = parameterListItem.LabelParameterSubName;
            viewHolder.AddressView.Text = parameterListItem.LabelAddress;
            viewHolder.ParameterValueView.Text = parameterListItem.LabelParameterValue;
            // The image view is null when the inflated layout has no view with that id, so both
            // image blocks check for it.
            if (viewHolder.ImageView != null)
            {
                using (var bitmapDrawable = viewHolder.ImageView.Drawable as BitmapDrawable)
                {
                    if (bitmapDrawable != null && bitmapDrawable.Bitmap != null)
                    {
                        bitmapDrawable.Bitmap.Dispose();
                    }
                }
            }

            if (viewHolder.ImageView != null)
            {
                // A new object per bind acts as an identity token. If a row bound to item 3 starts
                // load A and is then rebound to item 9 with load B, A's continuation finds B's
                // token and leaves the image alone.
                var imageRequest = new object();
                viewHolder.ImageRequest = imageRequest;
                // Only editable items show an image. Other items get Invisible, which keeps the
                // image's space in the row layout.
                if (parameterListItem.IsEditable)
                {
                    if (!string.IsNullOrWhiteSpace(parameterListItem.ImageName))
                    {
                        // The continuation runs on the synchronization context captured here,
                        // which is the UI thread calling GetView, because Android views may only
                        // be changed from that thread.
                        ResourceManager.GetBitmapAsync(context.Resources, parameterListItem.ImageName).ContinueWith((t) =>
                        {
                            // If the row was recycled meanwhile, a late result is ignored.
                            var bitmap = t.Result;
                            if (bitmap != null && viewHolder.ImageRequest == imageRequest)
                            {
                                viewHolder.ImageView.SetImageBitmap(bitmap);
                                // With the image neither focusable nor clickable, a tap on it
                                // reaches the list's item click instead of being taken by the
                                // image.
                                viewHolder.ImageView.Focusable = false;
                                viewHolder.ImageView.FocusableInTouchMode = false;
                                viewHolder.ImageView.Clickable = false;
                                bitmap.Dispose();
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    else
                    {
                        // For an editable item with no image name, the previous image is cleared
                        // and the view stays visible but empty.
                        viewHolder.ImageView.SetImageBitmap(null);
                    }

                    viewHolder.ImageView.Visibility = ViewStates.Visible;
                }
                else
                {
                    viewHolder.ImageView.Visibility = ViewStates.Invisible;
                }
            }

            return row;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get
            {
                return parameterListItems.Count;
            }
        }

        public override ParameterGroupListItem this[int position]
        {
            get { return parameterListItems[position]; }
        }

        /// <summary>
        /// Replaces the list reference and asks the attached list view to query Count again and
        /// rebind its visible rows through GetView.
        /// </summary>
        public void UpdateItems(IList<ParameterGroupListItem> parameterItems)
        {
            this.parameterListItems = parameterItems;
            this.NotifyDataSetChanged();
        }
    }

    /// <summary>
    /// Class <c>ViewHolder</c> It is the view holder class. Class deals with parameter list view.
    /// </summary>
    /// <param name="row">Android view</param>
    public class ViewHolder : Java.Lang.Object
    {
        public ImageView ImageView;
        /// <summary>
        /// Gets or sets the token of the latest image request for this row
        /// </summary>
        public object ImageRequest;
        /// <summary>
        /// Gets or sets parameter name
        /// </summary>
        public TextView ParameterNameView;
        /// <summary>
        /// Gets or sets parameter sub name
        /// </summary>
        public TextView ParameterSubNameView;
        /// <summary>
        /// Gets or sets parameter address
        /// </summary>
        public TextView AddressView;
        /// <summary>
        /// Gets or sets parameter value
        /// </summary>
        public TextView ParameterValueView;
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewHolder" /> class.
        /// </summary>
        /// <param name="row">Android View</param>
        public ViewHolder(View row)
        {
            if (row != null)
            {
                this.ImageView = row.FindViewById<ImageView>(Resource.Id.parameter_graphical_display);
                this.ParameterNameView = row.FindViewById<TextView>(Resource.Id.parameter_name);
                this.ParameterSubNameView = row.FindViewById<TextView>(Resource.Id.parameter_subname);
                this.AddressView = row.FindViewById<TextView>(Resource.Id.address);
                this.ParameterValueView = row.FindViewById<TextView>(Resource.Id.parameter_value);
            }
        }
    }
}
