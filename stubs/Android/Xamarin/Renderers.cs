// Stand-in for the renderer base classes and helpers of Xamarin.Forms.Platform.Android that the
// app's renderers build on. Renderers are registered through ExportRenderer, but the stand-in
// phone shows pages as text, so none is created and nothing is drawn.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }
    }

    public class BoxRenderer : VisualElementRenderer<BoxView>
    {
        public BoxRenderer(Context context) : base(context)
        {
        }
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// A fast renderer: the native radio button is the renderer itself.
    /// </summary>
    public class RadioButtonRenderer : AppCompatRadioButton
    {
        public RadioButtonRenderer(Context context) : base(context)
        {
        }

        public RadioButton Element { get; private set; }

        protected AppCompatRadioButton Control => this;

        protected virtual void OnElementChanged(ElementChangedEventArgs<RadioButton> e)
        {
        }
    }

    public class ViewCellRenderer
    {
        protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            return convertView ?? new AView(context);
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }

    public static class ContextExtensions
    {
        public static Activity GetActivity(this Context self)
        {
            return self as Activity;
        }
    }

    public static class ResourceManager
    {
        /// <summary>
        /// No drawables ship with the stand-in phone, so there is no bitmap to find.
        /// </summary>
        public static Task<Bitmap> GetBitmapAsync(this Resources resource, string name)
        {
            return Task.FromResult<Bitmap>(null);
        }
    }
}
