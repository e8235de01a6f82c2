/*
 * Hooks a handler, found by reflection, to the event named by EventName on the element the
 * behavior is attached to, and forwards each raise to Command. OnAttachedTo stores the element,
 * copies its binding context and registers the handler. OnDetachingFrom undoes this in reverse
 * order. Changing EventName while attached moves the handler from the old event to the new one.
 * The same stored delegate serves both adding and removing.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Runs Command when the named event of the element it is attached to is raised. The command
    /// gets CommandParameter if set, else the event arguments passed through Converter if set,
    /// else the event arguments themselves.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        #region Bindable properties
        /// <summary>
        /// Changing this while attached re-registers through OnEventNameChanged; before attaching
        /// it only takes effect in OnAttachedTo.
        /// </summary>
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// Called with target type object and a null parameter and culture.
        /// </summary>
        public static readonly BindableProperty ConverterProperty =
            BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IValueConverter Converter
        {
            get { return (IValueConverter)GetValue(ConverterProperty); }
            set { SetValue(ConverterProperty, value); }
        }
        #endregion

        #region Class variables
        /// <summary>
        /// Set only while attached; RegisterEvent and DeregisterEvent do nothing while it is null.
        /// </summary>
        private VisualElement associatedObject;
        /// <summary>
        /// Kept so that removal passes the very delegate that was added; a newly created delegate
        /// would not be found on the event.
        /// </summary>
        private Delegate eventHandler;
        #endregion

        #region Functions
        /// <summary>
        /// A behavior does not inherit the binding context, so it follows the element's.
        /// </summary>
        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            // Runs after associatedObject is set, because RegisterEvent returns early without it.
            RegisterEvent(EventName);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            // Removal comes before clearing associatedObject, because DeregisterEvent returns
            // early once it is null.
            DeregisterEvent(EventName);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = associatedObject?.BindingContext;
        }

        private void RegisterEvent(string name)
        {
            if (string.IsNullOrEmpty(name) || associatedObject == null)
            {
                return;
            }
            // Looks the name up on the element's runtime type, inherited events included; an
            // unknown name such as a misspelling throws the ArgumentException below.
            EventInfo eventInfo = associatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
            {
                throw new ArgumentException(string.Format("EventToCommandBehavior: cannot register the event '{0}'", name));
            }
            MethodInfo methodInfo = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent takes object for both parameters, so it binds to handler types whose
            // parameters are reference types.
            eventHandler = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(associatedObject, eventHandler);
        }

        private void DeregisterEvent(string name)
        {
            if (string.IsNullOrEmpty(name) || associatedObject == null || eventHandler == null)
            {
                return;
            }
            EventInfo eventInfo = associatedObject.GetType().GetRuntimeEvent(name);
            // If the event is not found, nothing is removed, but the stored delegate is still
            // dropped.
            eventInfo?.RemoveEventHandler(associatedObject, eventHandler);
            eventHandler = null;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            if (Command == null)
            {
                return;
            }

            object resolvedParameter;
            // CommandParameter wins even when a Converter is set; only a null CommandParameter
            // lets the converter or raw arguments through. Example: with
            // ItemVisibilityEventArgsToSelectedItemConverter, an ItemAppearing raise passes the
            // appearing item.
            if (CommandParameter != null)
            {
                resolvedParameter = CommandParameter;
            }
            else if (Converter != null)
            {
                resolvedParameter = Converter.Convert(eventArgs, typeof(object), null, null);
            }
            else
            {
                resolvedParameter = eventArgs;
            }

            if (Command.CanExecute(resolvedParameter))
            {
                Command.Execute(resolvedParameter);
            }
        }

        private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            if (behavior.associatedObject == null)
            {
                return;
            }
            // The old event is unhooked before the new one is hooked; an unknown new name throws
            // here as well.
            behavior.DeregisterEvent((string)oldValue);
            behavior.RegisterEvent((string)newValue);
        }
        #endregion
    }
}
