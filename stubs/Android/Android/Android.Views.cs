// Stand-in for the android.view types of Mono.Android that the app calls. The views hold their
// state and raise their events but draw nothing: the stand-in phone shows the Forms pages as text.
using System;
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
        Up = 1
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; }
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

#pragma warning disable CS0067 // nothing is touched, focused or scrolled on the stand-in phone
        public event EventHandler<TouchEventArgs> Touch;
#pragma warning restore CS0067

        public Context Context { get; }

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
        /// Layouts are not inflated on the stand-in phone, so no view has children with ids.
        /// </summary>
        public T FindViewById<T>(int id) where T : View
        {
            return null;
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
            public TouchEventArgs(MotionEvent e)
            {
                Event = e;
            }

            public MotionEvent Event { get; }
        }
    }

    public abstract class ViewGroup : View
    {
        protected ViewGroup(Context context) : base(context)
        {
        }

        /// <summary>
        /// Nothing is laid out on the stand-in phone, so a group has no child views.
        /// </summary>
        public View GetChildAt(int index)
        {
            return null;
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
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
        /// Layout files are not read on the stand-in phone: the row is an empty view.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            return new View(context);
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
