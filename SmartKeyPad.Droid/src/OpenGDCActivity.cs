/*
 * Receives view intents for .gdc content from other apps and passes the content URI to
 * MainActivity, which imports the file. Because MainActivity is SingleTask, an instance that is
 * already running gets the URI through OnNewIntent rather than OnCreate. NoHistory and Finish keep
 * this activity off the back stack.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using SmartKeyPad.Common;
using SmartKeyPad.BusinessLayer.ServiceLayer;

using SmartKeyPad.Service;
using SmartKeyPad.ViewModel;
using SmartKeyPad.Droid.Utils;

namespace SmartKeyPad.Droid
{
    /// <summary>
    /// The filter matches only content URIs with the octet-stream MIME type and a path ending in
    /// .gdc.
    /// </summary>
    [Activity(Label = "SMART Keypad", Theme = "@style/MyTheme.SplashTheme", LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask, NoHistory = true),
    //Declaration of intent filter for different types of files in android.
    IntentFilter(new string[] { Intent.ActionView }, DataScheme = "content",
         Categories = new string[] { Intent.CategoryDefault }, DataMimeType = "application/octet-stream",
         DataPathPattern = "*.gdc")]
    public class OpenGDCActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // For any other action nothing is forwarded and Finish is not called.
                if (Intent.Action == Intent.ActionView)
                {
                    Intent filesIntent = new Intent(this, typeof(MainActivity));
                    filesIntent.SetData(Intent?.Data);
                    StartActivity(filesIntent);
                    Finish();
                }
            }
            catch (Exception e)
            {
                // A failure is only written to the console, and the activity is not finished.
                System.Console.WriteLine("Exception occurred @: " + e.StackTrace);
            }
        }

    }

}
