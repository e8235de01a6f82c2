/*
 * Hosts caller-supplied content inside a frame and adds a sliding manual-control tray. Setting
 * IsManualTrayVisible shows or hides the tray through its validation callback,
 * AnimateManualControl toggles IsManualTrayCollapsed and slides the tray up or down, and a tray
 * button tap raises OnManualControlButtonTapped to subscribers.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [ContentProperty("ContainerContent")]
    public partial class ManualControlUserControl : ContentView
    {
        const int isManualTrayAnimationDelay = 500;

        /*
          Control properties
        */
        #region Control properties

        public static readonly BindableProperty IsManualTrayCollapsedProperty =
            BindableProperty.Create(nameof(IsManualTrayCollapsed), typeof(bool), typeof(ManualControlUserControl), default(bool), BindingMode.TwoWay, validateValue: null);

        public static readonly BindableProperty IsManualTrayVisibleProperty =
            BindableProperty.Create(nameof(IsManualTrayVisible), typeof(bool), typeof(ManualControlUserControl), default(bool), BindingMode.TwoWay, validateValue: OnManualTrayVisibilitySet);

        public delegate void ManualControlButtonTapped();

        public event ManualControlButtonTapped OnManualControlButtonTapped;

        public bool IsManualTrayCollapsed
        {
            get { return (bool)GetValue(IsManualTrayCollapsedProperty); }
            set { SetValue(IsManualTrayCollapsedProperty, value); }
        }

        public bool IsManualTrayVisible
        {
            get { return (bool)GetValue(IsManualTrayVisibleProperty); }
            set { SetValue(IsManualTrayVisibleProperty, value); }
        }

        bool isManualTrayCollapsed = true;
        bool isManualTrayVisible = true;

        #endregion

        public ManualControlUserControl()
        {
            // This must run first, because setting IsManualTrayVisible below calls
            // OnManualTrayVisibilitySet, which reads ablManualControl.
            InitializeComponent();
            IsManualTrayCollapsed = true;
            IsManualTrayVisible = false;
        }

        public View ContainerContent
        {
            get { return ContentFrame.Content; }
            set { ContentFrame.Content = value; }
        }

        public void AnimateManualControl()
        {
            // The tray content is made visible on every toggle, including a collapse.
            splManualTrayContent.IsVisible = true;
            if (IsManualTrayCollapsed)
            {
                IsManualTrayCollapsed = false;
                ablManualControl.TranslateTo(ablManualControl.Bounds.X, 0, 500, Easing.CubicInOut);
            }
            else
            {
                IsManualTrayCollapsed = true;
                // Collapsing offsets the tray by its height minus the title height. For example,
                // 300 - 40 = 260, so only the 40-unit title strip stays in view.
                ablManualControl.TranslateTo(ablManualControl.Bounds.X, ablManualControl.Height - splManualTrayTitle.Height, 500, Easing.CubicInOut);
            }
        }

        void btnManualTray_Clicked(object sender, EventArgs e)
        {
            // The event is raised only when it has a subscriber, which avoids invoking a null
            // delegate.
            if (OnManualControlButtonTapped != null)
            {
                ShowManualControlConfirmationAlert();
            }
        }

        void ShowManualControlConfirmationAlert()
        {
            // This checks the private isManualTrayVisible field, which starts true, and not the
            // bindable IsManualTrayVisible property.
            if (isManualTrayVisible == true)
                OnManualControlButtonTapped();
        }

        static bool OnManualTrayVisibilitySet(BindableObject bindable, object newValue)
        {
            if ((ManualControlUserControl)bindable != null)
            {
                ((ManualControlUserControl)bindable).ablManualControl.IsVisible = newValue is bool && (bool)newValue;
            }

            // The callback always accepts the value, so validation never rejects a setter call.
            return true;
        }
    }
}
