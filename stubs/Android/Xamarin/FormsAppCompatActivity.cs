// Stand-in for FormsAppCompatActivity of Xamarin.Forms.Platform.Android: the activity that shows a
// Xamarin.Forms application. It passes the activity lifecycle to the application (start, sleep,
// resume), sends the back key to the page on top, and plays the part of the page renderers: the
// pages on the screen (the main page, or the top modal page, with the shown pages inside it) are
// platform-enabled and get Appearing, and pages that leave the screen get Disappearing.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;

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
            PageTracker.Start();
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
    /// Keeps Appearing and Disappearing in step with the pages on the screen, checked whenever the
    /// main thread has no work due.
    /// </summary>
    internal static class PageTracker
    {
        private static List<Page> shown = new List<Page>();
        private static bool running;

        internal static void Start()
        {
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
            }
            foreach (Page added in now.Except(shown).ToList())
            {
                added.IsPlatformEnabled = true;
                added.SendAppearing();
            }
            shown = now;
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
