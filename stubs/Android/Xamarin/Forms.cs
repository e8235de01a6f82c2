// Stand-in for Forms.Init and ExportRendererAttribute of Xamarin.Forms.Platform.Android: it gives
// Xamarin.Forms its Android platform services (see AndroidPlatformServices), registers the
// exported renderers and the app's [assembly: Dependency] services, and shows the alerts of
// Page.DisplayAlert through Acr.UserDialogs, as every dialog of the stand-in phone.
using System;
using Acr.UserDialogs;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static readonly object alertSubscriber = new object();
        private static bool initialized;

        public static void Init(Context activity, Bundle bundle)
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            DependencyService.Register<IDeserializer, AndroidDeserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, arguments) =>
            {
                string[] buttons = arguments.Accept == null ? new[] { arguments.Cancel } : new[] { arguments.Accept, arguments.Cancel };
                UserDialogs.Open(arguments.Title, arguments.Message, buttons, index =>
                    new Handler(Looper.MainLooper).Post(() => arguments.SetResult(arguments.Accept != null && index == 0)));
            });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
