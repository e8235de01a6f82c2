/*
 * Keeps the app's settings in the Xamarin.Forms Application.Current.Properties dictionary, one key
 * per static property. Most getters first write a default under their key when it is missing, then
 * convert the stored object back to the property type. Merely reading such a setting therefore
 * stores its default. Setters write straight through. Every write goes through SaveToDictionary,
 * which updates the dictionary and starts an asynchronous save. ResetAllValues and IsResetEnable
 * work on the same eight settings and the same defaults, so a reset is reported as possible only
 * while at least one of them differs.
 */
using System;
using SmartKeyPad.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.Common
{
    public static class AppPreferencesData
    {
        /// <summary>
        /// The enum is stored as its int value and cast back on read. For example, a member whose
        /// underlying value is 2 is saved as 2 and read back as that member. A stored null converts
        /// to 0.
        /// </summary>
        public static ParameterDisplay ParameterDisplay
        {
            get
            {
                if (!CheckPropertyExistence("PARAMETER_DISPLAY"))
                {
                    // Inside this getter, ParameterDisplay.Index resolves to the enum member, not
                    // to this property, so the getter does not call itself.
                    SaveToDictionary("PARAMETER_DISPLAY", Convert.ToInt32(ParameterDisplay.Index));
                }
                return (ParameterDisplay)Convert.ToInt32(Application.Current.Properties["PARAMETER_DISPLAY"]);
            }
            set
            {
                SaveToDictionary("PARAMETER_DISPLAY", Convert.ToInt32(value));
            }
        }

        /// <summary>
        /// Uses the same int storage as ParameterDisplay. The cast does not check that the stored
        /// number is a defined member.
        /// </summary>
        public static UpdateOfPackage UpdateOfPackages
        {
            get
            {
                if (!CheckPropertyExistence("UPDATE_OF_PACKAGES"))
                {
                    SaveToDictionary("UPDATE_OF_PACKAGES", Convert.ToInt32(UpdateOfPackage.AutomaticallyOnlyViaWiFi));
                }
                return (UpdateOfPackage)Convert.ToInt32(Application.Current.Properties["UPDATE_OF_PACKAGES"]);
            }
            set
            {
                SaveToDictionary("UPDATE_OF_PACKAGES", Convert.ToInt32(value));
            }
        }

        public static bool DontShowInfoPage
        {
            get
            {
                if (!CheckPropertyExistence("DONT_SHOW_INFO_PAGE"))
                {
                    SaveToDictionary("DONT_SHOW_INFO_PAGE", false);
                }
                // Convert.ToBoolean turns a stored null into false. It also accepts strings such
                // as "true", which matters for the keys below whose defaults are written as
                // strings.
                return Convert.ToBoolean(Application.Current.Properties["DONT_SHOW_INFO_PAGE"]);
            }
            set
            {
                SaveToDictionary("DONT_SHOW_INFO_PAGE", value);
            }
        }

        public static bool ShowManualIPInputPage
        {
            get
            {
                if (!CheckPropertyExistence("SHOW_MANUAL_IP_INPUT_PAGE"))
                {
                    SaveToDictionary("SHOW_MANUAL_IP_INPUT_PAGE", false);
                }
                return Convert.ToBoolean(Application.Current.Properties["SHOW_MANUAL_IP_INPUT_PAGE"]);
            }
            set
            {
                SaveToDictionary("SHOW_MANUAL_IP_INPUT_PAGE", value);
            }
        }

        public static string ServicePhoneNumber
        {
            get
            {
                if (!CheckPropertyExistence("SERVICE_PHONE_NUM"))
                {
                    SaveToDictionary("SERVICE_PHONE_NUM", "+00 0000 00-0");
                }
                // Convert.ToString returns an empty string for a stored null, so assigning null
                // reads back as "" rather than null.
                return Convert.ToString(Application.Current.Properties["SERVICE_PHONE_NUM"]);
            }
            set
            {
                SaveToDictionary("SERVICE_PHONE_NUM", value);
            }
        }

        public static string ServiceMailAddress
        {
            get
            {
                if (!CheckPropertyExistence("SERVICE_MAIL_ADD"))
                {
                    SaveToDictionary("SERVICE_MAIL_ADD", "service@vendor.example");
                }
                return Convert.ToString(Application.Current.Properties["SERVICE_MAIL_ADD"]);
            }
            set
            {
                SaveToDictionary("SERVICE_MAIL_ADD", value);
            }
        }

        public static string ServiceMailSenderName
        {
            get
            {
                // Unlike the settings above, this getter never writes a default. An absent key
                // yields the current localized default, so the value follows the active language
                // until a different name is set.
                if (CheckPropertyExistence("SERVICE_MAIL_SENDER_NAME"))
                {
                    return Convert.ToString(Application.Current.Properties["SERVICE_MAIL_SENDER_NAME"]);
                }
                else
                {
                    return LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT;
                }
            }
            set
            {
                // Assigning the localized default deletes the key instead of storing it, which
                // keeps the rule that an absent key means the default. This path bypasses
                // SaveToDictionary, so the removal changes only the in-memory dictionary until a
                // later save.
                if (value != LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT)
                {
                    SaveToDictionary("SERVICE_MAIL_SENDER_NAME", value);
                }
                else
                {
                    if (Application.Current.Properties.ContainsKey("SERVICE_MAIL_SENDER_NAME"))
                    {
                        Application.Current.Properties.Remove("SERVICE_MAIL_SENDER_NAME");
                    }
                }
            }
        }

        public static string ServiceMailCallbackNumber
        {
            get
            {
                if (CheckPropertyExistence("SERVICE_MAIL_CALLBACK_NUMBER"))
                {
                    return Convert.ToString(Application.Current.Properties["SERVICE_MAIL_CALLBACK_NUMBER"]);
                }
                else
                {
                    return LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT;
                }
            }
            set
            {
                // Follows the same absent-means-default rule as ServiceMailSenderName: the
                // localized default is never stored, only removed.
                if (value != LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT)
                {
                    SaveToDictionary("SERVICE_MAIL_CALLBACK_NUMBER", value);
                }
                else
                {
                    if (Application.Current.Properties.ContainsKey("SERVICE_MAIL_CALLBACK_NUMBER"))
                    {
                        Application.Current.Properties.Remove("SERVICE_MAIL_CALLBACK_NUMBER");
                    }
                }
            }
        }

        public static string PackageServerAddress
        {
            get
            {
                if (!CheckPropertyExistence("PACKAGE_SERVER_ADD"))
                {
                    SaveToDictionary("PACKAGE_SERVER_ADD", "https://update.vendor.example");
                }
                return Convert.ToString(Application.Current.Properties["PACKAGE_SERVER_ADD"]);
            }
            set
            {
                SaveToDictionary("PACKAGE_SERVER_ADD", value);
            }
        }

        public static string LastUpdate
        {
            get
            {
                if (!CheckPropertyExistence("LAST_UPDATE"))
                {
                    SaveToDictionary("LAST_UPDATE", "Unknown");
                }
                return Convert.ToString(Application.Current.Properties["LAST_UPDATE"]);
            }
            set
            {
                SaveToDictionary("LAST_UPDATE", value);
            }
        }

        public static int LoginLogoutAttemptCount
        {
            get
            {
                if (!CheckPropertyExistence("loginAttemptCount"))
                {
                    SaveToDictionary("loginAttemptCount", Convert.ToInt32(0));
                }
                // The counter is stored as an int. A stored null converts to 0 here.
                return Convert.ToInt32(Application.Current.Properties["loginAttemptCount"]);
            }
            set
            {
                SaveToDictionary("loginAttemptCount", value);
            }
        }

        public static string UpdatePackageModel
        {
            get
            {
                if (!CheckPropertyExistence("UPDATE_PACKAGE_MODEL"))
                {
                    SaveToDictionary("UPDATE_PACKAGE_MODEL", "");
                }
                return Convert.ToString(Application.Current.Properties["UPDATE_PACKAGE_MODEL"]);
            }
            set
            {
                SaveToDictionary("UPDATE_PACKAGE_MODEL", value);
            }
        }

        public static string PackageContentHash
        {
            get
            {
                if (!CheckPropertyExistence("PACKAGE_CONTENT_HASH"))
                {
                    SaveToDictionary("PACKAGE_CONTENT_HASH", "");
                }
                return Convert.ToString(Application.Current.Properties["PACKAGE_CONTENT_HASH"]);
            }
            set
            {
                SaveToDictionary("PACKAGE_CONTENT_HASH", value);
            }
        }

        public static string ErrorHintHash
        {
            get
            {
                if (!CheckPropertyExistence("ERROR_HINT_HASH"))
                {
                    SaveToDictionary("ERROR_HINT_HASH", "");
                }
                return Convert.ToString(Application.Current.Properties["ERROR_HINT_HASH"]);
            }
            set
            {
                SaveToDictionary("ERROR_HINT_HASH", value);
            }
        }

        public static bool IsUpdateInProgress
        {
            get
            {
                if (!CheckPropertyExistence("IS_UPDATE_IN_PROGRESS"))
                {
                    // The default is written as the string "false", while the setter stores a
                    // bool. Convert.ToBoolean reads both forms, so either one in storage gives the
                    // same result.
                    SaveToDictionary("IS_UPDATE_IN_PROGRESS", "false");
                }
                return Convert.ToBoolean(Application.Current.Properties["IS_UPDATE_IN_PROGRESS"]);
            }
            set
            {
                SaveToDictionary("IS_UPDATE_IN_PROGRESS", value);
            }
        }

        public static bool IsFirstTimeRun
        {
            get
            {
                if (!CheckPropertyExistence("IS_FIRST_TIME"))
                {
                    // Uses the same string-versus-bool storage as IsUpdateInProgress. With no
                    // stored key the getter returns true, and it keeps returning true until code
                    // assigns false.
                    SaveToDictionary("IS_FIRST_TIME", "true");
                }
                return Convert.ToBoolean(Application.Current.Properties["IS_FIRST_TIME"]);
            }
            set
            {
                SaveToDictionary("IS_FIRST_TIME", value);
            }
        }

        public static bool IsLegacyDataMigrated
        {
            get
            {
                if (!CheckPropertyExistence("IS_LEGACY_DATA_MIGRATED"))
                {
                    SaveToDictionary("IS_LEGACY_DATA_MIGRATED", "false");
                }
                return Convert.ToBoolean(Application.Current.Properties["IS_LEGACY_DATA_MIGRATED"]);
            }
            set
            {
                SaveToDictionary("IS_LEGACY_DATA_MIGRATED", value);
            }
        }

        /// <summary>
        /// Address the drive discovery request is broadcast to.
        /// </summary>
        public static string DiscoveryBroadcastAddress
        {
            get
            {
                if (!CheckPropertyExistence("DISCOVERY_BROADCAST_ADDRESS"))
                {
                    SaveToDictionary("DISCOVERY_BROADCAST_ADDRESS", "255.255.255.255");
                }

                return Convert.ToString(Application.Current.Properties["DISCOVERY_BROADCAST_ADDRESS"]);
            }

            set
            {
                SaveToDictionary("DISCOVERY_BROADCAST_ADDRESS", value);
            }
        }

        public static string ManualIPAddress
        {
            get
            {
                if (!CheckPropertyExistence("MANUAL_IP_ADDRESS"))
                {
                    SaveToDictionary("MANUAL_IP_ADDRESS", "0.0.0.0");
                }

                return Convert.ToString(Application.Current.Properties["MANUAL_IP_ADDRESS"]);
            }

            set
            {
                SaveToDictionary("MANUAL_IP_ADDRESS", value);
            }
        }

        private static bool CheckPropertyExistence(string key)
        {
            // Tests only for the key. A key whose stored value is null still counts as present, so
            // the getter then returns the converted null (false, 0 or an empty string) instead of
            // writing its default.
            return Application.Current.Properties.ContainsKey(key);
        }

        private static void SaveToDictionary(string key, object value)
        {
            // Every member ends up here or reads Application.Current directly, so they can be used
            // only once the Forms Application exists; before that Application.Current is null and
            // the access throws.
            Application.Current.Properties[key] = value;
            // The returned save task is not awaited, so this method returns before storage is
            // written. Getters still see the new value at once, because they read the in-memory
            // dictionary.
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Restores only the eight settings that IsResetEnable checks. Update state, hashes, the
        /// attempt counter, the first-run and migration flags, and the discovery and manual IP
        /// addresses keep their values. The sender name and callback number go through their
        /// setters, which remove those keys rather than store the defaults.
        /// </summary>
        public static void ResetAllValues()
        {
            DontShowInfoPage = false;
            ParameterDisplay = ParameterDisplay.Index;
            ServicePhoneNumber = "+00 0000 00-0";
            ServiceMailAddress = "service@vendor.example";
            ServiceMailSenderName = LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT;
            ServiceMailCallbackNumber = LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT;
            PackageServerAddress = "https://update.vendor.example";
            UpdateOfPackages = UpdateOfPackage.AutomaticallyOnlyViaWiFi;
        }

        public static bool IsResetEnable()
        {
            // Reading through the getters may itself store missing defaults. For example, with
            // only DontShowInfoPage set to true, the first condition fails and the method returns
            // true; right after ResetAllValues every condition holds and it returns false.
            if ((DontShowInfoPage == false) &&
                (ParameterDisplay == ParameterDisplay.Index) &&
                (ServicePhoneNumber == "+00 0000 00-0") &&
                (ServiceMailAddress == "service@vendor.example") &&
                (ServiceMailSenderName == LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT) &&
                (ServiceMailCallbackNumber == LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT) &&
                (PackageServerAddress == "https://update.vendor.example") &&
                (UpdateOfPackages == UpdateOfPackage.AutomaticallyOnlyViaWiFi))
            {
                return false;
            }
            return true;
        }
    }
}
