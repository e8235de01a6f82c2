/*
 * Gives shared code the app's version details and Android runtime permission checks and requests.
 * Checks read the current activity's permission state. Requests go through ActivityCompat with a
 * fixed request code, which Android passes back to the activity's permission result callback so it
 * can tell which request is being answered. The phone permission check records each missing
 * permission in a list that RequestPhonePermissions then requests.
 */
[assembly: Xamarin.Forms.Dependency(typeof(SmartKeyPad.Droid.Services.PlatformApiDetails))]
namespace SmartKeyPad.Droid.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Android;
    using Android.App;
    using Android.Content.PM;
    using Android.Views;
    using AndroidX.Core.App;
    using Java.Lang;
    using SmartKeyPad.BusinessLayer.ServiceLayer;
    using SmartKeyPad.Droid.Utils;
    using SmartKeyPad.Model;
    using Application = Android.App.Application;
    using Debug = System.Diagnostics.Debug;
    using SmartKeyPad.Util;
    using Android.OS;

    [Android.Runtime.Preserve]
    public class PlatformApiDetails : IPlatformApiDetails
    {
        public const int REQUEST_ID = 1; // Storage permission ID


        public const int MULTIPLE_REQUEST_ID = 123;
        /// <summary>
        /// The storage pair that RequestStoragePermissions requests with REQUEST_ID.
        /// </summary>
        readonly string[] permission =
                {
                    Manifest.Permission.WriteExternalStorage,
                    Manifest.Permission.ReadExternalStorage,
                };

        /// <summary>
        /// The full set checked by ISRequiredPhonePermissionsGranted; RequestPhonePermissions
        /// requests the missing ones with MULTIPLE_REQUEST_ID.
        /// </summary>
        readonly string[] allRequiredPermission =
               {
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.AccessWifiState,
            Manifest.Permission.AccessCoarseLocation
        };

        private List<string> runtimePermissionListNeeded = new List<string>() {};
        private MainActivity mainActivity = new MainActivity();

        public string GetVersion()
        {
            Android.Content.Context ctx = NativeAppUtility.ActivityContext;
            return ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0).VersionName;
        }

        public long GetVersionCode()
        {
            Android.Content.Context ctx = Application.Context;
            // LongVersionCode is the 64-bit version code. Unlike GetVersion, this reads the
            // application context.
            return ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0).LongVersionCode;
        }
        
        public bool IsStoragePermissionsGranted()
        {
            // Only write access is checked, not read access.
            if (NativeAppUtility.ActivityContext.CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
            {
                return true;
            }
            return false;
        }


        public void RequestStoragePermissions()
        {
            // Request permission
            ActivityCompat.RequestPermissions((Activity)NativeAppUtility.ActivityContext, permission, REQUEST_ID);
        }

        
        public bool ISRequiredPhonePermissionsGranted()
        {
            var isAllowed = true;
            foreach (var item in allRequiredPermission)
            {
                if (NativeAppUtility.ActivityContext.CheckSelfPermission(item) != Permission.Granted)
                {
                    isAllowed = false;
                    runtimePermissionListNeeded.Add(item);
                }
            }
            return isAllowed;
        }
        public void RequestPhonePermissions()
        {
            
            if (!ISRequiredPhonePermissionsGranted())
            {
                // The array is built from the missing-permission list. For example, on a first
                // check with both location permissions denied and the rest granted, it holds
                // AccessFineLocation and AccessCoarseLocation.
                var permissionArray = runtimePermissionListNeeded.Select(i=> i.ToString()).ToArray();
                ActivityCompat.RequestPermissions((Activity)NativeAppUtility.ActivityContext, permissionArray, PlatformApiDetails.MULTIPLE_REQUEST_ID);
            }
        }
    }
}
