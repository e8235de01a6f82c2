/*
 * Checks the first-run start: the fixture's start page is GetStartedPage, and once the connect
 * page is shown, the burger menu offers Connect and then Transfer, in that order and nothing else.
 */
using System.Linq;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// Job: the app starts from the launcher, first run.
    /// </summary>
    [Collection("app")]
    public class StartTests
    {
        /// <summary>
        /// Shared through the xUnit "app" collection, so every class in that collection uses one
        /// app instance, and their tests do not run in parallel.
        /// </summary>
        private readonly AppFixture app;

        public StartTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void FirstRunShowsGetStartedThenTheConnectPageWithAMenuOfConnectAndTransfer()
        {
            Assert.Equal(typeof(GetStartedPage), app.StartPageType);

            app.ShowConnectPage();

            // The titles are read through OnMain, so the binding context is only touched on the UI
            // thread.
            string[] menu = app.OnMain(() => ((BurgerMenuViewModel)App.BurgerMenuMasterPage.Master.BindingContext).BurgerMenuList.Select(item => item.Title).ToArray());
            Assert.Equal(new[] { LocalisedString.TXT_TITLE_CONNECT, LocalisedString.TXT_TITLE_TRANSFER }, menu);
        }
    }
}
