// Stand-in for the android.widget types of Mono.Android that the app calls. Widgets hold their
// state and draw nothing; a toast is written to the console, where the stand-in phone shows it.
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
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        /// <summary>
        /// No list draws the rows on the stand-in phone, so none is told.
        /// </summary>
        public void NotifyDataSetChanged()
        {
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

#pragma warning disable CS0067 // nothing is touched, focused or scrolled on the stand-in phone
        public event EventHandler<ItemClickEventArgs> ItemClick;
#pragma warning restore CS0067

        public int FirstVisiblePosition { get; }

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

#pragma warning disable CS0067 // nothing is touched, focused or scrolled on the stand-in phone
        public event EventHandler<ScrollEventArgs> Scroll;
#pragma warning restore CS0067

#pragma warning disable CS0067 // nothing is touched, focused or scrolled on the stand-in phone
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
#pragma warning restore CS0067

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

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter { get; set; }

        public Color CacheColorHint { get; set; }

        public void AddFooterView(View v)
        {
        }

        public void SetSelector(int resID)
        {
        }
    }
}
