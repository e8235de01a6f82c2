/*
 * Fills the login/logout screen's view data: the localised title and accept-button text, plus a
 * label that reflects the connected drive's write-protection state. It then reads the stored
 * login/logout attempt count. SetData reads DriveService's connected drive, so it is only
 * meaningful once a drive is connected.
 */
using System;
using SkiaSharp;
using SmartKeyPad.Common;
using SmartKeyPad.Service;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    public class LoginLogoutModel
    {
        public LoginLogoutModel()
        {

        }

        public string ButtonLoginLogoutAccept { get; set; }

        public string ViewTitle { get; set; }

        public string LabelWriteAccess { get; set; }

        public void SetData()
        {
            try
            {
                ViewTitle = LocalisedString.TXT_TITLE_LOGIN_LOGOUT;
                ButtonLoginLogoutAccept = LocalisedString.TXT_ACCEPT;
                // Only the three listed states set the label. Any other state leaves
                // LabelWriteAccess at its previous value, which is null on a fresh instance.
                switch (DriveService.DriveServiceInstance.ConnectedDrive.WriteProtectionState)
                {
                    case WriteProtectionState.AllWritable:
                        this.LabelWriteAccess = LocalisedString.TXT_FULL_WRITE_ACCESS;
                        break;
                    case WriteProtectionState.FavoritesWritable:
                        this.LabelWriteAccess = LocalisedString.TXT_FAVOURITES_ONLY;
                        break;
                    case WriteProtectionState.NothingWritable:
                        this.LabelWriteAccess = LocalisedString.TXT_NO_WRITE_ACCESS;
                        break;

                }

                string s = AppPreferencesData.LoginLogoutAttemptCount.ToString();
                if (s != null)
                    int.Parse(s);
                if (s == null)
                    AppPreferencesData.LoginLogoutAttemptCount = 0;
            }
            catch(Exception ex)
            {
                // Any exception, for example from a missing connected drive, is logged under
                // "SetData" and swallowed. Properties assigned before the failure keep their new
                // values, and the rest stay as they were.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION,ex.Message,"SetData");
            }

        }
    }
}
