// Stand-in for the Xamarin.CommunityToolkit library (not served by the package registry): the
// Expander the app's XAML uses. A tap on the header shows or hides the content.
using System;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).update());

        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).update());

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).update());

        private readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();

        public Expander()
        {
            Spacing = 0;
            headerTap.Tapped += (sender, e) =>
            {
                IsExpanded = !IsExpanded;
                Tapped?.Invoke(this, EventArgs.Empty);
            };
        }

        public event EventHandler Tapped;

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>
        /// Stored but never read, and so is CollapseAnimationLength: the content shows or hides at
        /// once in this stub, whereas the toolkit's Expander animates the change over these
        /// lengths.
        /// </summary>
        public uint ExpandAnimationLength { get; set; }

        public uint CollapseAnimationLength { get; set; }

        private void update()
        {
            Children.Clear();
            if (Header != null)
            {
                if (!Header.GestureRecognizers.Contains(headerTap))
                {
                    Header.GestureRecognizers.Add(headerTap);
                }
                Children.Add(Header);
            }
            if (Content != null)
            {
                Content.IsVisible = IsExpanded;
                Children.Add(Content);
            }
        }
    }
}
