// Stand-in for the android.widget types of Mono.Android that the app calls. Widgets hold their
// state and draw nothing; a toast is written to the console, where the stand-in phone shows it. A
// list view lays out the rows that fit on the screen from its adapter, as a phone's screen does.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Console.WriteLine("Toast: " + text);
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class TextView : View
    {
        private string text = string.Empty;

        public TextView(Context context) : base(context)
        {
        }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value ?? string.Empty;
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs());
            }
        }

        public GravityFlags Gravity { get; set; }

        public Android.Text.InputTypes InputType { get; set; }

        public ImeAction ImeOptions { get; set; }

        public void SetTextColor(Color color)
        {
        }

        public void SetSelectAllOnFocus(bool selectAllOnFocus)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public void SetSelection(int index)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }
    }

    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context) : base(context)
        {
        }

        public ColorStateList ButtonTintList { get; set; }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        public void SetImageBitmap(Bitmap bm)
        {
            Drawable = bm == null ? null : new Android.Graphics.Drawables.BitmapDrawable(bm);
        }
    }

    public interface IListAdapter
    {
        int Count { get; }

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        /// <summary>
        /// The lists showing the adapter's rows.
        /// </summary>
        internal event Action DataSetChanged;

        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
            DataSetChanged?.Invoke();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public enum ScrollState
    {
        Idle = 0
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public int FirstVisiblePosition { get; }

        /// <summary>
        /// A tap on the row at the position; true when a listener took it.
        /// </summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
            return ItemClick != null;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        public event EventHandler<ScrollEventArgs> Scroll;

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        /// <summary>
        /// The rows from the first visible one on the screen have been laid out and the list
        /// rests there.
        /// </summary>
        internal void OnScrolled(int visibleItemCount)
        {
            Scroll?.Invoke(this, new ScrollEventArgs(FirstVisiblePosition, visibleItemCount));
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(ScrollState.Idle));
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(int firstVisibleItem, int visibleItemCount)
            {
                FirstVisibleItem = firstVisibleItem;
                VisibleItemCount = visibleItemCount;
            }

            public int FirstVisibleItem { get; }

            public int VisibleItemCount { get; }
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(ScrollState scrollState)
            {
                ScrollState = scrollState;
            }

            public ScrollState ScrollState { get; }
        }
    }

    /// <summary>
    /// A list on the phone's screen, which has room for 16 rows: whenever its adapter is set or
    /// reports a change, the rows that fit are laid out on the main thread (the adapter makes
    /// their views, reusing the rows laid out before), then the list reports them scrolled into
    /// view and resting.
    /// </summary>
    public class ListView : AbsListView
    {
        private const int VisibleRows = 16;
        private IListAdapter adapter;
        private bool layoutRequested;

        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter
        {
            get
            {
                return adapter;
            }
            set
            {
                if (adapter is BaseAdapter old)
                {
                    old.DataSetChanged -= RequestLayout;
                }
                adapter = value;
                if (adapter is BaseAdapter added)
                {
                    added.DataSetChanged += RequestLayout;
                }
                RequestLayout();
            }
        }

        public Color CacheColorHint { get; set; }

        public void AddFooterView(View v)
        {
        }

        public void SetSelector(int resID)
        {
        }

        private void RequestLayout()
        {
            if (!layoutRequested)
            {
                layoutRequested = true;
                Android.OS.Looper.MainLooper.Enqueue(LayoutChildren, 0);
            }
        }

        private void LayoutChildren()
        {
            layoutRequested = false;
            var recycled = new View[ChildCount];
            for (int i = 0; i < recycled.Length; i++)
            {
                recycled[i] = GetChildAt(i);
            }
            RemoveAllViews();
            int count = Math.Min(VisibleRows, adapter?.Count ?? 0);
            for (int position = 0; position < count; position++)
            {
                AddView(adapter.GetView(position, position < recycled.Length ? recycled[position] : null, this));
            }
            OnScrolled(count);
        }
    }
}
