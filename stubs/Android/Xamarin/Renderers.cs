// Stand-in for the renderer base classes and helpers of Xamarin.Forms.Platform.Android that the
// app's renderers build on. The renderers exported for the elements of a shown page are created
// by the page tracker (FormsAppCompatActivity) and given their element as Xamarin.Forms does:
// OnElementChanged, then each property change of the element to OnElementPropertyChanged, until
// the renderer is disposed. The stand-in phone shows pages as text, so nothing is drawn.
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

    public interface IVisualElementRenderer : IDisposable
    {
        AView View { get; }

        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    /// <summary>
    /// Which renderer draws an element.
    /// </summary>
    public static class Platform
    {
        private static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement bindable)
        {
            return (IVisualElementRenderer)bindable.GetValue(RendererProperty);
        }

        internal static void SetRenderer(VisualElement bindable, IVisualElementRenderer value)
        {
            bindable.SetValue(RendererProperty, value);
        }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        AView IVisualElementRenderer.View => this;

        VisualElement IVisualElementRenderer.Element => Element;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= ElementPropertyChanged;
            }
            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += ElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= ElementPropertyChanged;
                Platform.SetRenderer(Element, null);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A renderer that needs more than the stand-in offers fails alone: the element and the
        /// page go on.
        /// </summary>
        private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PageTracker.Run(this, () => OnElementPropertyChanged(sender, e));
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
            AddView(control);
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

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Only the native box is made: the entry's Text and Placeholder are not copied to it,
            // and typing in it does not reach the entry, unlike Xamarin.Forms, whose EntryRenderer
            // keeps them in step.
            if (Control == null && e.NewElement != null)
            {
                SetNativeControl(new FormsEditText(Context));
            }
        }
    }

    /// <summary>
    /// The native button clicks the element.
    /// </summary>
    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null)
            {
                SetNativeControl(new global::Android.Widget.Button(Context));
                Control.Click += (sender, args) => ((IButtonController)Element)?.SendClicked();
            }
        }
    }

    /// <summary>
    /// No native TextView is set, so Control stays null, unlike Xamarin.Forms, which creates one
    /// showing the label's text.
    /// </summary>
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

    /// <summary>
    /// No native list is set, so Control stays null, unlike Xamarin.Forms, which builds an Android
    /// list with an adapter.
    /// </summary>
    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// A fast renderer: the native radio button is the renderer itself.
    /// </summary>
    public class RadioButtonRenderer : AppCompatRadioButton, IVisualElementRenderer
    {
        public RadioButtonRenderer(Context context) : base(context)
        {
        }

        public RadioButton Element { get; private set; }

        AView IVisualElementRenderer.View => this;

        VisualElement IVisualElementRenderer.Element => Element;

        protected AppCompatRadioButton Control => this;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            RadioButton oldElement = Element;
            Element = (RadioButton)element;
            // No property changes are subscribed here, so the native button does not follow
            // IsChecked, unlike the Xamarin.Forms fast renderer.
            OnElementChanged(new ElementChangedEventArgs<RadioButton>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<RadioButton> e)
        {
        }
    }

    public class ViewCellRenderer
    {
        protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            // The cell's View is not rendered and a blank view comes back, unlike Xamarin.Forms,
            // which wraps the rendered view of the cell.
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
            // A ContextWrapper around an activity gives null here, unlike Xamarin.Forms, which
            // follows the wrapper's BaseContext to the activity.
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
