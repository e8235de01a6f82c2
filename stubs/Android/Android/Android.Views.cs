// Stand-in for the android.view types of Mono.Android that the app calls. The views hold their
// state, children and ids and raise their events but draw nothing: the stand-in phone shows the
// Forms pages as text. Layouts are inflated from the app's layout files (see Resources).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum StatusBarVisibility
    {
        Visible = 0
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 17
    }

    public enum SoftInput
    {
        AdjustResize = 16,
        AdjustNothing = 48
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Cancel = 3
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; private set; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
        {
            // Only the action is kept, while on Android the event also carries the given times,
            // coordinates and meta state.
            return new MotionEvent { Action = action };
        }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

#pragma warning disable CS0067 // nothing is touched, focused or scrolled on the stand-in phone
        public event EventHandler<FocusChangeEventArgs> FocusChange;
#pragma warning restore CS0067

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler Click;

        public Context Context { get; }

        internal int Id { get; set; } = -1;

        public Resources Resources => Context.Resources;

        public Java.Lang.Object Tag { get; set; }

        public ViewStates Visibility { get; set; }

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool Clickable { get; set; }

        public bool Selected { get; set; }

        public int Top { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        /// <summary>
        /// This view or the first of its descendants with the id.
        /// </summary>
        public T FindViewById<T>(int id) where T : View
        {
            return FindViewTraversal(id) as T;
        }

        /// <summary>
        /// A finger's touch: the touch listener gets it first; one it leaves unhandled makes a
        /// clickable view click when the finger lifts.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(true, e);
            Touch?.Invoke(this, args);
            if (Touch != null && args.Handled)
            {
                return true;
            }
            if (Clickable && e.Action == MotionEventActions.Up)
            {
                Click?.Invoke(this, EventArgs.Empty);
            }
            return Clickable;
        }

        internal virtual View FindViewTraversal(int id)
        {
            // A view with no id (-1) matches a search for -1 here, whereas Android's FindViewById
            // returns null for that id.
            return Id == id ? this : null;
        }

        public void SetBackgroundResource(int resid)
        {
        }

        public void SetBackgroundColor(Color color)
        {
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public abstract class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        internal void AddView(View child)
        {
            // A child that already has a parent is added again here, while Android throws in that
            // case.
            children.Add(child);
        }

        internal void RemoveAllViews()
        {
            children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            return base.FindViewTraversal(id) ?? children.Select(child => child.FindViewTraversal(id)).FirstOrDefault(found => found != null);
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            // The decor view here is a plain view with no children, unlike Android's, which is a
            // view group holding the content.
            DecorView = new View(context);
        }

        public View DecorView { get; }

        public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows)
        {
        }

        public void SetStatusBarColor(Color color)
        {
        }

        public void SetSoftInputMode(SoftInput mode)
        {
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context context;

        private LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        /// <summary>
        /// The views of the app's layout file: each element becomes the android.widget or
        /// android.view type of its name (a group of views where the stand-in has no such type),
        /// with the id of its android:id. The root is not attached to the given root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            return Create(context.Resources.GetLayout(resource));
        }

        private View Create(XElement element)
        {
            // An element naming no known type gives a plain view or group here, where Android
            // throws an InflateException.
            Type type = typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName) ?? typeof(View).Assembly.GetType("Android.Views." + element.Name.LocalName);
            View view = type != null && !type.IsAbstract && typeof(View).IsAssignableFrom(type)
                ? (View)Activator.CreateInstance(type, context)
                : element.HasElements ? new Layout(context) : new View(context);
            string id = (string)element.Attribute(Resources.AndroidNamespace + "id");
            if (id != null)
            {
                view.Id = context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id");
            }
            foreach (XElement child in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }

        private sealed class Layout : ViewGroup
        {
            public Layout(Context context) : base(context)
            {
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeAction
    {
        Done = 6,
        ImeFlagNoExtractUi = 0x10000000,
        ImeFlagNoFullscreen = 0x2000000
    }
}
