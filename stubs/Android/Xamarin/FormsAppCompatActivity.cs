// Stand-in for FormsAppCompatActivity of Xamarin.Forms.Platform.Android: the activity that shows a
// Xamarin.Forms application. It passes the activity lifecycle to the application (start, sleep,
// resume), sends the back key to the page on top, and plays the part of the page renderers: the
// pages on the screen (the main page, or the top modal page, with the shown pages inside it) are
// platform-enabled, get the renderers exported for their elements and Appearing, and pages that
// leave the screen get Disappearing and their renderers disposed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private Application application;
        private bool started;
        private bool stopped;

        protected FormsAppCompatActivity()
        {
        }

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            PageTracker.Start(this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                application?.SendStart();
            }
            else if (stopped)
            {
                application?.SendResume();
            }
            stopped = false;
        }

        protected override void OnStop()
        {
            base.OnStop();
            stopped = true;
            application?.SendSleep();
        }

        /// <summary>
        /// The page on top handles the key first (a modal page closes, a navigation page goes
        /// back, an open flyout closes); otherwise the activity closes.
        /// </summary>
        public override void OnBackPressed()
        {
            Page main = application?.MainPage;
            Page top = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            if (top == null || !top.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }
    }

    /// <summary>
    /// Keeps Appearing and Disappearing, and the renderers of the pages' elements, in step with
    /// the pages on the screen, checked whenever the main thread has no work due.
    /// </summary>
    internal static class PageTracker
    {
        private static readonly Dictionary<Page, List<IVisualElementRenderer>> renderers = new Dictionary<Page, List<IVisualElementRenderer>>();
        private static List<Page> shown = new List<Page>();
        private static Context context;
        private static bool running;

        internal static void Start(Context activity)
        {
            context = activity;
            if (!running)
            {
                running = true;
                Looper.MainLooper.Idle += Refresh;
            }
        }

        private static void Refresh()
        {
            var now = new List<Page>();
            Page main = Application.Current?.MainPage;
            if (main != null)
            {
                Collect(main.Navigation.ModalStack.LastOrDefault() ?? main, now);
            }
            foreach (Page gone in shown.Except(now).Reverse().ToList())
            {
                gone.SendDisappearing();
                renderers[gone].ForEach(renderer => Run(renderer, renderer.Dispose));
                renderers.Remove(gone);
            }
            foreach (Page kept in now.Intersect(shown).ToList())
            {
                // Views swapped into a shown page get their renderers; those of views taken out
                // are disposed.
                foreach (IVisualElementRenderer renderer in renderers[kept].Where(renderer => !Within(renderer.Element, kept)).ToList())
                {
                    renderers[kept].Remove(renderer);
                    Run(renderer, renderer.Dispose);
                }
                Render(kept, renderers[kept]);
            }
            foreach (Page added in now.Except(shown).ToList())
            {
                added.IsPlatformEnabled = true;
                renderers[added] = new List<IVisualElementRenderer>();
                Render(added, renderers[added]);
                added.SendAppearing();
            }
            shown = now;
        }

        /// <summary>
        /// Creates the renderer exported for the element and for each of its descendants that has
        /// one (the pages inside a page have their own turn).
        /// </summary>
        private static void Render(Element element, List<IVisualElementRenderer> into)
        {
            Type handler = element is Page ? null : Registrar.Registered.GetHandlerType(element.GetType());
            if (handler != null && element is VisualElement visual && Platform.GetRenderer(visual) == null)
            {
                Run(handler, () =>
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(handler, context);
                    into.Add(renderer);
                    Platform.SetRenderer(visual, renderer);
                    renderer.SetElement(visual);
                });
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.Where(child => !(child is Page)))
            {
                Render(child, into);
            }
        }

        private static bool Within(Element element, Page page)
        {
            while (element != null && element != page)
            {
                element = element.Parent;
            }
            return element == page;
        }

        /// <summary>
        /// A renderer that needs more than the stand-in offers fails alone: the page goes on.
        /// </summary>
        internal static void Run(object renderer, Action work)
        {
            try
            {
                work();
            }
            catch (Exception exception)
            {
                Console.WriteLine("[renderer] " + ((renderer as Type) ?? renderer.GetType()).Name + ": " + exception.Message);
            }
        }

        private static void Collect(Page page, List<Page> into)
        {
            into.Add(page);
            if (page is FlyoutPage flyoutPage)
            {
                if (flyoutPage.Flyout != null)
                {
                    Collect(flyoutPage.Flyout, into);
                }
                if (flyoutPage.Detail != null)
                {
                    Collect(flyoutPage.Detail, into);
                }
            }
            else if (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                Collect(container.CurrentPage, into);
            }
        }
    }
}
