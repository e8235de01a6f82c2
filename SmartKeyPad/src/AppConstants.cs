using System.Collections.Generic;
using Xamarin.Forms;
using SmartKeyPad.ViewModel;

namespace SmartKeyPad
{
    /// <summary>
    /// Central table of fixed strings, numbers and keys; many values here must match stored
    /// preferences or peers on the network exactly.
    /// </summary>
    public class AppConstants
    {


        /// <summary>
        /// Application folder
        /// </summary>
        public const string APP_FOLDER_NAME = "SmartKeypad";



        /// <summary>
        /// Discovery time
        /// </summary>
        public const int DISCOVERY_TIME = 12;


        /// <summary>
        /// Settings storage keys; renaming one orphans a value already saved on a device under the
        /// old key.
        /// </summary>
        public static string KEY_UPDATE_PACKAGE_MODEL = "UPDATE_PACKAGE_MODEL";
        public static string KEY_PACKAGE_CONTENT_HASH = "PACKAGE_CONTENT_HASH";
        public static string KEY_ERROR_HINT_HASH = "ERROR_HINT_HASH";
        public static string KEY_PARAMETER_DISPLAY = "PARAMETER_DISPLAY";
        public static string KEY_SERVICE_PHONE_NUM = "SERVICE_PHONE_NUM";
        public static string KEY_SERVICE_MAIL_ADD = "SERVICE_MAIL_ADD";
        public static string KEY_PACKAGE_SERVER_ADD = "PACKAGE_SERVER_ADD";
        public static string KEY_UPDATE_OF_PACKAGES = "UPDATE_OF_PACKAGES";

        ////Device configuration
        public static byte[] MAGIC_NUMBER = { 0xaf, 0xfe, 0xba, 0xff };
        /// <summary>
        /// Computed once at type load from the enum name, so it follows any rename of that enum
        /// member.
        /// </summary>
        public static readonly string SIMULATED_DRIVE_TYPE = DriveType.IOFW50AW31.ToString();


        /// <summary>
        /// ANDROID
        /// </summary>
        public const string ANDROID = "Android";

        /// <summary>
        /// POLLING_TIME_IN_MILISEC
        /// </summary>
        public const int POLLING_TIME_IN_MILISEC = 500;

        /// <summary>
        /// KEEPALIVE_POLLING_IN_MILISEC
        /// </summary>
        public const int KEEPALIVE_POLLING_IN_MILISEC = 1000;

        /// <summary>
        /// Port for Udp server
        /// </summary>
        public const int UDP_SERVER_PORT = 3678;


        /// <summary>
        /// Port for UDP client
        /// </summary>
        public const int UDP_CLIENT_PORT = 3677;

        /// <summary>
        /// Port for TCP client
        /// </summary>
        public const int TCP_CLIENT_PORT = 9410;

        /// <summary>
        /// Includes size of MagicNumber(4),MessageLength(4),RecognitionAddress(4),Correlation Id(2),IP address(4),
        /// Sender Port(2),Device Name(14),Device Type(14),Fmw version(4)
        /// </summary>
        public const int BROADCAST_MESSAGE_HEADER_SIZE = 54;

        /// <summary>
        /// Number of times each discovery broadcast is sent; UDP may drop a datagram, so a single
        /// send can miss a drive.
        /// </summary>
        public const int BROADCAST_REPEAT = 2;

        /// <summary>
        /// Used for rendering speedometers by drawLib.
        /// </summary>
        public const int MAX_NUMBER_OF_CELLS_ON_UI = 20;

        // Broadcast Message Parameter
        /// <summary>
        /// BYTE_00
        /// </summary>
        public const byte BYTE_00 = 0x00;

        /// <summary>
        /// BYTE_01
        /// </summary>
        public const byte BYTE_01 = 0x01;

        /// <summary>
        /// BYTE_02
        /// </summary>
        public const byte BYTE_02 = 0x02;

        /// <summary>
        /// BYTE_04
        /// </summary>
        public const byte BYTE_04 = 0x04;

        /// <summary>
        /// BYTE_10
        /// </summary>
        public const byte BYTE_10 = 0x10;

        /// <summary>
        /// BYTE_14
        /// </summary>
        public const byte BYTE_14 = 0x14;

        /// <summary>
        /// BYTE_40
        /// </summary>
        public const byte BYTE_40 = 0x40;

        /// <summary>
        /// BYTE_43
        /// </summary>
        public const byte BYTE_43 = 0x43;

        /// <summary>
        /// BYTE_44
        /// </summary>
        public const byte BYTE_44 = 0x44;

        /// <summary>
        /// BYTE_45
        /// </summary>
        public const byte BYTE_45 = 0x45;

        /// <summary>
        /// BYTE_49
        /// </summary>
        public const byte BYTE_49 = 0x49;

        /// <summary>
        /// BYTE_52
        /// </summary>
        public const byte BYTE_52 = 0x52;

        /// <summary>
        /// BYTE_53
        /// </summary>
        public const byte BYTE_53 = 0x53;

        /// <summary>
        /// BYTE_56
        /// </summary>
        public const byte BYTE_56 = 0x56;

        /// <summary>
        /// BYTE_80
        /// </summary>
        public const byte BYTE_80 = 0x80;

        /// <summary>
        /// BYTE_AF
        /// </summary>
        public const byte BYTE_AF = 0xAF;

        /// <summary>
        /// BYTE_FE
        /// </summary>
        public const byte BYTE_FE = 0xFE;

        /// <summary>
        /// BYTE_BA
        /// </summary>
        public const byte BYTE_BA = 0xBA;

        /// <summary>
        /// BYTE_FF
        /// </summary>
        public const byte BYTE_FF = 0xFF;

        /// <summary>
        /// BYTE_4F
        /// </summary>
        public const byte BYTE_4F = 0x4F;

        /// <summary>
        /// Localisation Files Folder Name
        /// </summary>
        public const string LOCAL_FILES_FOLDER_NAME = "Local";

        /// <summary>
        /// Localisation Files Folder Name
        /// </summary>
        public const string CULTURES_FILES_FOLDER_NAME = "Cultures";

        /// <summary>
        /// Localisation Files CULTURE German extension
        /// </summary>
        public const string LOCALISATION_FILES_GERMAN_EXTENSION = "de-DE";

        /// <summary>
        /// Localisation Files CULTURE English extension
        /// </summary>
        public const string LOCALISATION_FILES_ENGLISH_EXTENSION = "en";

        /// <summary>
        /// Localisation Files CULTURE English(US) extension
        /// </summary>
        public const string LOCALISATION_FILES_ENGLISH_US_EXTENSION = "en-US";

        /// <summary>
        /// Downloaded Files Folder Name
        /// </summary>
        public const string DOWNLOADED_FILES_FOLDER_NAME = "Downloaded";

        /// <summary>
        /// Downloaded Files Folder Name
        /// </summary>
        public const string DOWNLOADED_FILES_FOLDER_NAME_ANDROID = "Imported";

        /// <summary>
        /// Log, Screenshot and Gdc Files Folder Name.
        /// Located at:
        /// Android external storage.
        /// device: Documents folder on iOS.
        /// </summary>
        public const string LOCAL_GDC_FOLDER_NAME = "LanrovelSmartKeypad";

        /// <summary>
        /// Folder names are joined into storage paths; changing one leaves files already saved
        /// under the old name unfound.
        /// </summary>
        public const string LANROVEL_ENGINEERING_FOLDER_NAME = "LanrovelEngineeringPackages";

        /// <summary>
        /// Scratch folder name for intermediate files.
        /// </summary>
        public const string TEMP_FOLDER_NAME = "Temp";

        /// <summary>
        /// Package and error hint folders; both the vendor and the plain error hint names are
        /// "ErrorHints", so the two resolve to the same name when placed under the same parent.
        /// </summary>
        public const string LANROVEL_PACKAGE_FOLDER_NAME = "LanrovelPackages";
        public const string LANROVEL_ERROR_HINT_FOLDER_NAME = "ErrorHints";
        public const string PACKAGE_FOLDER_NAME = "Packages";
        public const string ERROR_HINT_FOLDER_NAME = "ErrorHints";

        /// <summary>
        /// Update cancel Event
        /// </summary>
        public const string UPDATE_CANCEL_CLICKED = "UPDATE_CANCEL_CLICKED";

        /// <summary>
        /// Message keys that carry the new and old file names of the final file.
        /// </summary>
        public const string FINAL_NEW_FILE_NAME = "FINAL_NEW_FILE_NAME";
        public const string FINAL_OLD_FILE_NAME = "FINAL_OLD_FILE_NAME";

        /// <summary>
        /// Keys naming the parameter set and storage type.
        /// </summary>
        public const string PARAMETER_SET = "PARAMETER_SET";
        public const string STORAGE_TYPE = "STORAGE_TYPE";

        /// <summary>
        /// Drive type strings compared against the type a drive reports; they must match it
        /// exactly.
        /// </summary>
        public const string STR_IOFW51AC_DEVICE_TYPE = "IOFW51AC";
        public const string STR_I510_CAN_ENCODETYPE = "IOFW50AC";
        public const string STR_MOTEC_ENCODETYPE = "IOFW6";

        #region Constants

        /// <summary>
        /// Order must follow the UpdateOfPackage enum if the selected index is mapped onto that
        /// enum.
        /// </summary>
        public static readonly string[] SettingsUpdateOfPackagesList = new string[] { LocalisedString.TXT_AUTO_ANY_CONNECTION,
                                                                                      LocalisedString.TXT_AUTO_ONLY_VIA_WIFI,
                                                                                      LocalisedString.TXT_NOTIFICATION_ONLY,
                                                                                      LocalisedString.TXT_MANUALLY
                                                                                    };
        /// <summary>
        /// Row labels of the settings page; the order here sets the order the rows show in.
        /// </summary>
        public static readonly string[] SettingsLabelList = new string[]{ LocalisedString.TXT_PARAMETER_DISPLAY,
                                                                          LocalisedString.TXT_SERVICE_PHONE_NUM,
                                                                          LocalisedString.TXT_SERVICE_MAIL_ADD,
                                                                          LocalisedString.TXT_SERVICE_MAIL_SENDER_NAME,
                                                                          LocalisedString.TXT_SERVICE_MAIL_CALLBACK_NUMBER,
                                                                          LocalisedString.TXT_PACKAGE_SERVER_ADD,
                                                                          LocalisedString.TXT_UPDATE_OF_PACKAGES,
                                                                          LocalisedString.TXT_LAST_UPDATE};

        /// <summary>
        /// Choices for how parameters are labelled; order must follow the ParameterDisplay enum if
        /// the index is mapped onto it.
        /// </summary>
        public static readonly string[] SettingsParameterDisplayList = new string[] { LocalisedString.TXT_DISPLAY_CODE,
                                                                                      LocalisedString.TXT_INDEX,
                                                                                      LocalisedString.TXT_NO_PARAMETER_ADD};

        /// <summary>
        /// Extension appended to saved parameter files, with the leading dot.
        /// </summary>
        public const string GDC_FILE_EXTENSION = ".gdc";

        /// <summary>
        /// Joins folder names into a displayed breadcrumb, e.g. "Packages &gt; ErrorHints".
        /// </summary>
        public const string FOLDER_PATH_SEPERATOR = " > ";

        /// <summary>
        /// MIME type given when a .gdc file is attached to a mail.
        /// </summary>
        public const string ATTACHMENT_FILE_TYPE = "application/gdc";

        /// <summary>
        /// Name of the application art blue colour
        /// </summary>
        public const string COLOR_RESOURCE_BLUE_SELECTION = "BlueColor";       
     
        /// <summary>
        /// Date and time format in  log,help,screenshot and GDC  *.GDC file name
        /// </summary>
        public const string GDC_FILE_DATE_FORMAT = "MM/dd/yyyy hh:mm:ss tt";

        /// <summary>
        /// 24 hour variant; "HH" gives 00 to 23 where "hh" gives 01 to 12 with an AM/PM marker.
        /// </summary>
        public const string GDC_FILE_DATE_24HR_FORMAT = "MM/dd/yyyy HH:mm:ss";
        /// <summary>
        /// "FFF" drops trailing zeros of the fraction, so 3:05:120 prints as 3:05:12 with its
        /// marker.
        /// </summary>
        public const string GDC_FILE_DATE_12HR_FFF_FORMAT = "MM/dd/yyyy h:mm:FFF tt";

        /// <summary>
        /// Date format aligned to specification "MMM dd, yyyy"
        /// </summary>
        public const string DATEFORMAT_MMM_DD_YYYY = "MMM dd, yyyy";

        /// <summary>
        /// Date format "dd/MM/yy"
        /// </summary>
        public const string DATEFORMAT_DD_MM_YY = "dd/MM/yy";

        /// <summary>
        /// Date format "dd/MM/yyyy"
        /// </summary>
        public const string DATEFORMAT_DD_MM_YYYY = "dd/MM/yyyy";

        /// <summary>
        /// Time format "hh:mm:ss tt.fff"
        /// </summary>
        public const string TIMEFORMAT_12_H_M_S_F = "hh:mm:ss tt.fff";

        /// <summary>
        /// Date and time format "HH:mm:ss.fff"
        /// </summary>
        public const string TIMEFORMAT_24_H_M_S_F = "HH:mm:ss.fff";

        /// <summary>
        /// Time format "hh:mm tt"
        /// </summary>
        public const string TIMEFORMAT_12_HOUR_MINUTE = "hh:mm tt";

        /// <summary>
        /// Time format "HH:mm"
        /// </summary>
        public const string TIMEFORMAT_24_HOUR_MINUTE = "HH:mm";
        /// <summary>
        /// Time format "hh:mm:ss tt"
        /// </summary>
        public const string TIMEFORMAT_12_H_M_S = "hh:mm:ss tt";

        /// <summary>
        /// Time format "HH:mm:ss"
        /// </summary>
        public const string TIMEFORMAT_24_H_M_S = "HH:mm:ss";

        /// <summary>
        /// Average of Parameter Group count of all dd
        /// </summary>
        public const int AVG_PARAM_COUNT = 25;
        /// <summary>
        /// Name of the application dark grey colour
        /// </summary>
        public const string COLOR_RESOURCE_DARK_GREY = "DarkGreyColor";


        /// <summary>
        /// Tolerance for comparing doubles; use Math.Abs(a - b) &lt; EPSILON rather than ==, since
        /// decimal values are rarely exact in binary.
        /// </summary>
        public const double EPSILON = 0.000001;

        /// <summary>
        /// Suffix used for hours.
        /// </summary>
        public const string STR_h = "h";

       


        /// <summary>
        /// Factory service settings, applied when no saved value exists.
        /// </summary>
        public const string DEFAULT_SERVICE_PHONE_NUMBER = "+1 555 0100";

        public const string DEFAULT_SERVICE_MAIL_ADDRESS = "service@vendor.example";

        public const string DEFAULT_PACKAGE_SERVER_ADDRESS = "https://update.vendor.example";

        /// <summary>
        /// Parameters are listed by index unless the user picks another display.
        /// </summary>
        public const ParameterDisplay DEFAULT_PARAMETER_DISPLAY = ParameterDisplay.Index;

        /// <summary>
        /// Packages are updated automatically only on Wi-Fi by default, so no mobile data is used
        /// without consent.
        /// </summary>
        public const UpdateOfPackage DEFAULT_UPDATE_OF_PACKAGES = UpdateOfPackage.AutomaticallyOnlyViaWiFi;

        /// <summary>
        /// Shown until a first package update has finished.
        /// </summary>
        public const string DEFAULT_LAST_UPDATE = "Unknown";


        /// <summary>
        /// Wildcard and file extension suffixes used to match package files.
        /// </summary>
        public const string ALL = "All";
        public const string LXD = ".lxd";
        public const string LPK = ".lpk";
        public const string LDP = ".ldp";
        public const string DE_LXD = ".de-DE.lxd";
        /// <summary>
        /// Upper-case forms for names stored in capitals; a compare that ignores case needs only
        /// one set.
        /// </summary>
        public const string LDP_UPPER = ".LDP";
        public const string LXD_UPPER = ".LXD";
        /// <summary>
        /// Language forms of the description file, e.g. "drive.DE-DE.LXD" for German.
        /// </summary>
        public const string DE_LXD_UPPER = ".DE-DE.LXD";
        public const string EN_LXD_UPPER = ".EN-US.LXD";

        /// <summary>
        /// Empty defaults mean nothing stored yet, so the first package or hint check finds no
        /// match.
        /// </summary>
        public const string DEFAULT_UPDATE_PACKAGE_MODEL = "";
        public const string DEFAULT_PACKAGE_CONTENT_HASH = "";
        public const string DEFAULT_ERROR_HINT_HASH = "";


         
        /// <summary>
        /// SIMULATED_DRIVE_VERSION
        /// </summary>
        public const string SIMULATED_DRIVE_VERSION = "04.01.04.00";

        /// <summary>
        /// SIMULATED_DRIVE_PDBID
        /// </summary>
        public const string SIMULATED_DRIVE_PDBID = "PDB10022017090231";


        /// <summary>
        /// Preference keys; the stored values are read back by these exact strings.
        /// </summary>
        public const string PARAMETER_DISPLAY = "PARAMETER_DISPLAY";

        public const string SERVICE_PHONE_NUM = "SERVICE_PHONE_NUM";
        public const string SERVICE_MAIL_ADD = "SERVICE_MAIL_ADD";
        public const string SERVICE_MAIL_SENDER_NAME = "SERVICE_MAIL_SENDER_NAME";
        public const string SERVICE_MAIL_CALLBACK_NUMBER = "SERVICE_MAIL_CALLBACK_NUMBER";

        public const string PACKAGE_SERVER_ADD = "PACKAGE_SERVER_ADD";

        public const string UPDATE_OF_PACKAGES = "UPDATE_OF_PACKAGES";

        public const string LAST_UPDATE = "LAST_UPDATE";
        /// <summary>
        /// Flags kept as preferences to detect the first start and whether a one-off migration has
        /// run.
        /// </summary>
        public const string IS_FIRST_TIME = "IS_FIRST_TIME";
        public const string IS_LEGACY_DATA_MIGRATED = "IS_LEGACY_DATA_MIGRATED";

        /// <summary>
        /// Key for the IP typed in by hand when automatic discovery is not used.
        /// </summary>
        public const string MANUAL_IP_ADDRESS = "MANUAL_IP_ADDRESS";

        /// <summary>
        /// Set while a package update runs so a second one is not started.
        /// </summary>
        public const string IS_UPDATE_IN_PROGRESS = "IS_UPDATE_IN_PROGRESS";
        /// <summary>
        /// Info.plist key from which the app version string is read on iOS.
        /// </summary>
        public const string APP_VERSION = "CFBundleShortVersionString";
        /// <summary>
        /// Flags that hide the info page and the manual IP page once the user has opted out.
        /// </summary>
        public const string DONT_SHOW_INFO_PAGE = "DONT_SHOW_INFO_PAGE";
        public const string SHOW_MANUAL_IP_INPUT_PAGE = "SHOW_MANUAL_IP_INPUT_PAGE";

        /// <summary>
        /// Boolean values stored as text; parsing must match these exact spellings.
        /// </summary>
        public const string FALSE = "false";

        public const string TRUE = "true";

        /// <summary>
        /// Separator characters used when splitting or joining values and versions.
        /// </summary>
        public const char CHAR_COLON = ':';

        /// <summary>
        /// Separator in dates and paths.
        /// </summary>
        public const string TXT_SLASH = "/";

        public const char CHAR_DOT = '.';

        /// <summary>
        /// List separator.
        /// </summary>
        public const char CHAR_COMMA = ',';


        /// <summary>
        /// Platform name compared with the running platform to branch iOS only behaviour.
        /// </summary>
        public const string PLATFORM_iOS = "iOS";

        /// <summary>
        /// Opacity of the page behind the open drawer; 0.2 dims it, 1.0 restores it.
        /// </summary>
        public const double DRAWER_OPEN_OPACITY = 0.2;

        /// <summary>
        /// Full opacity once the drawer closes.
        /// </summary>
        public const double DRAWER_DEFAULT_OPACITY = 1.0;

        //Colour#33b5e5
        public const string COLOUR_33B5E5 = "#33b5e5";

        //Colour#dddddd
        public const string COLOUR_DDDDDD = "#dddddd";

        /// <summary>
        /// Login attempts are counted from 0 and stored under this key.
        /// </summary>
        public const string LOGIN_LOGOUT_ATTEMPT_COUNT = "loginAttemptCount";
        public const int DEFAULT_LOGIN_LOGOUT_ATTEMPT_COUNT = 0;
        /// <summary>
        /// Limit kept as text; parse it before comparing with the integer count.
        /// </summary>
        public const string MAX_NUMBER_OF_ALLOWED_LOGIN_ATTEMPTS = "10";
        /// <summary>
        /// Zero as text, used to reset the stored count.
        /// </summary>
        public const string STR_ZERO = "0";

        /// <summary>
        /// Long date forms, e.g. "Monday, March 4, 2024" and with "13:05:00" added.
        /// </summary>
        public const string TIME_FORMAT_dddd_MMMM_d_yyyy = "dddd, MMMM d, yyyy";
        public const string TIME_FORMAT_dddd_MMMM_d_yyyy_HH_mm_ss = "dddd, MMMM d, yyyy HH:mm:ss";
        /// <summary>
        /// Same key text as the KEY_ constants above; both reach the same stored value.
        /// </summary>
        public const string UPDATE_PACKAGE_MODEL = "UPDATE_PACKAGE_MODEL";
        public const string PACKAGE_CONTENT_HASH = "PACKAGE_CONTENT_HASH";
        public const string ERROR_HINT_HASH = "ERROR_HINT_HASH";

        /// <summary>
        /// Matches every non-digit, so replacing matches with "" leaves digits only.
        /// </summary>
        public const string REGEX_TO_CHECK_NUMERIC_ONLY_TEXT = "[^0-9]";
        /// <summary>
        /// Maximum lengths enforced on the service phone and mail fields.
        /// </summary>
        public const int PHONE_NUMBER_MAX_LENGHT = 25;
        public const int EMAIL_ADDRESS_MAX_LENGHT = 35;


        //HTML
        public const string HTML_LINE_BREAK = "<br/>";

        /// <summary>
        /// Path on the drive from which the logbook export is read; the text must match the drive
        /// side.
        /// </summary>
        public const string LOGBOOK_EXPORT_FILE_i900 = "/tmp/LogBook/Export/LogDataExport.bin";

        /// <summary>
        /// Canvas Menu tags
        /// </summary>
        public const string CANVAS_SPEEDOMETER_SECOND = "canvasSpeedometerSecond";
        /// <summary>
        /// Tags that pick which gauge or value panel a menu action addresses.
        /// </summary>
        public const string CANVAS_SPEEDOMETER_MAIN = "canvasSpeedometerMain";
        public const string CANVAS_SPEEDOMETER_THIRD = "canvasSpeedometerThird";
        /// <summary>
        /// Panel tags for the two value panels.
        /// </summary>
        public const string IXT_VALUE_PANEL = "IxtValuePanel";
        public const string I2XT_VALUE_PANEL = "I2xtValuePanel";

        /// <summary>
        /// Default values
        /// </summary>
        public const bool DEFAULT_DONT_SHOW_INFO_PAGE = false;
        /// <summary>
        /// Both info and manual IP pages are shown until the user chooses otherwise.
        /// </summary>
        public const bool DEFAULT_DONT_SHOW_MANUAL_IP_INPUT_PAGE = false;

        /// <summary>
        /// Parameter addresses
        /// </summary>
        public const int PARAM_ADDRESS_1018 = 1018;
        /// <summary>
        /// Parameter indexes written as decimal numbers.
        /// </summary>
        public const int PARAM_ADDRESS_2001 = 2001;
        /// <summary>
        /// Index used together with the sub addresses below.
        /// </summary>
        public const int PARAM_ADDRESS_2002 = 2002;
        /// <summary>
        /// Index used together with the sub addresses below.
        /// </summary>
        public const int PARAM_ADDRESS_2000 = 2000;
        /// <summary>
        /// Index used together with the sub addresses below.
        /// </summary>
        public const int PARAM_ADDRESS_2021 = 2021;
        /// <summary>
        /// Index used together with the sub addresses below.
        /// </summary>
        public const int PARAM_ADDRESS_2022 = 2022;
        /// <summary>
        /// Index used together with the sub addresses below.
        /// </summary>
        public const int PARAM_ADDRESS_2040 = 2040;
        /// <summary>
        /// Index used together with the sub addresses below.
        /// </summary>
        public const int PARAM_ADDRESS_2024 = 2024;
        /// <summary>
        /// These addresses are hexadecimal text, unlike the ints above; parse them with base 16.
        /// </summary>
        public const string PARAM_ADDRESS_261C = "261C";
        /// <summary>
        /// Hex text address, taken with the sub address string below.
        /// </summary>
        public const string PARAM_ADDRESS_2822 = "2822";
        /// <summary>
        /// Sub address as text for use with the hex text addresses.
        /// </summary>
        public const string PARAM_SUB_ADDRESS_31 = "31";
        /// <summary>
        /// Hex text addresses, parsed with base 16.
        /// </summary>
        public const string PARAM_ADDRESS_203F = "203F";
        /// <summary>
        /// Hex text address.
        /// </summary>
        public const string PARAM_ADDRESS_203D = "203D";
        /// <summary>
        /// Hex text address.
        /// </summary>
        public const string PARAM_ADDRESS_203E = "203E";
        /// <summary>
        /// Hex text address.
        /// </summary>
        public const string PARAM_ADDRESS_2006 = "2006";
        /// <summary>
        /// Hex text address.
        /// </summary>
        public const string PARAM_ADDRESS_2013 = "2013";
        /// <summary>
        /// Hex text address.
        /// </summary>
        public const string PARAM_ADDRESS_2841 = "2841";
        /// <summary>
        /// Sub menu index and its attribute key.
        /// </summary>
        public const string SUB_MENU_INDEX_99 = "99";
        /// <summary>
        /// Attribute key for sub menu index 99.
        /// </summary>
        public const string SUB_MENU_ATTRIBUTE_INDEX_99 = "M100099";

        /// <summary>
        /// Parameter sub addresses
        /// </summary>
        public const int PARAM_SUB_ADDRESS_0 = 0;
        /// <summary>
        /// Sub index within a parameter, written after the main address.
        /// </summary>
        public const int PARAM_SUB_ADDRESS_1 = 1;
        /// <summary>
        /// Sub index.
        /// </summary>
        public const int PARAM_SUB_ADDRESS_2 = 2;
        /// <summary>
        /// Sub index.
        /// </summary>
        public const int PARAM_SUB_ADDRESS_3 = 3;
        /// <summary>
        /// Sub index.
        /// </summary>
        public const int PARAM_SUB_ADDRESS_4 = 4;
        /// <summary>
        /// Sub index.
        /// </summary>
        public const int PARAM_SUB_ADDRESS_5 = 5;
        /// <summary>
        /// Sub index.
        /// </summary>
        public const int PARAM_SUB_ADDRESS_6 = 6;
        /// <summary>
        /// Sub index.
        /// </summary>
        public const int PARAM_SUB_ADDRESS_7 = 7;
        /// <summary>
        /// Sub index.
        /// </summary>
        public const int PARAM_SUB_ADDRESS_11 = 11;
        /// <summary>
        /// Sub index.
        /// </summary>
        public const int PARAM_SUB_ADDRESS_12 = 12;

        /// <summary>
        /// Parameter write values
        /// </summary>
        public const int PARAM_WRITE_VALUE_0 = 0;
        /// <summary>
        /// Values written to a parameter to select a setting.
        /// </summary>
        public const int PARAM_WRITE_VALUE_1 = 1;
        /// <summary>
        /// Write value.
        /// </summary>
        public const int PARAM_WRITE_VALUE_2 = 2;
        /// <summary>
        /// Same value 1 as text for string based writes.
        /// </summary>
        public const string PARAM_VALUE_STRING_1 = "1";

        /// <summary>
        /// Block sizes
        /// </summary>
        public const int BLOCK_SIZE_2 = 2;
        /// <summary>
        /// Byte counts for block reads and writes; must match the size the drive sends or expects.
        /// </summary>
        public const int BLOCK_SIZE_8 = 8;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_9 = 9;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_16 = 16;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_17 = 17;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_18 = 18;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_19 = 19;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_20 = 20;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_21 = 21;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_22 = 22;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_23 = 23;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_24 = 24;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_25 = 25;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_26 = 26;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_27 = 27;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_28 = 28;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_29 = 29;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_30 = 30;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_31 = 31;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_32 = 32;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_33 = 33;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_34 = 34;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_35 = 35;
        /// <summary>
        /// Block size.
        /// </summary>
        public const int BLOCK_SIZE_128 = 128;

        /// <summary>
        /// Factors applied to a base size when reading in blocks, e.g. 16 bytes times 4 gives 64.
        /// </summary>
        public const int READ_BLOCK_MULTIPLIER_4 = 4;
        /// <summary>
        /// Factor of 8, e.g. 16 bytes times 8 gives 128.
        /// </summary>
        public const int READ_BLOCK_MULTIPLIER_8 = 8;

        /// <summary>
        /// ERROR_CODE_64
        /// </summary>
        public const int ERROR_CODE_64 = 0x40;

        /// <summary>
        /// ERROR_CODE_128
        /// </summary>
        public const int ERROR_CODE_128 = 0x80;

        /// <summary>
        /// ERROR_CODE_132
        /// </summary>
        public const int ERROR_CODE_132 = 0x84;

        /// <summary>
        /// BIT_COUNT_8
        /// </summary>
        public const int BIT_COUNT_8 = 8;

        /// <summary>
        /// BIT_COUNT_16
        /// </summary>
        public const int BIT_COUNT_16 = 16;

        /// <summary>
        /// BIT_COUNT_14
        /// </summary>
        public const int BIT_COUNT_14 = 14;

        /// <summary>
        /// BIT_COUNT_32
        /// </summary>
        public const int BIT_COUNT_32 = 32;

        /// <summary>
        /// BIT_COUNT_64
        /// </summary>
        public const int BIT_COUNT_64 = 64;

        /// <summary>
        /// Speedometer maximum value
        /// </summary>
        public const int SPEEDOMETER_MAIN_MAX = 450;

        /// <summary>
        /// Speedometer maximum value
        /// </summary>
        public const int SPEEDOMETER_SECOND_MAX = 5;

        /// <summary>
        /// Speedometer maximum value
        /// </summary>
        public const int SPEEDOMETER_THIRD_MAX = 100;

        /// <summary>
        /// Speedometer first step value
        /// </summary>
        public const int SPEEDOMETER_MAIN_STEP = 45;

        /// <summary>
        /// Speedometer second step value
        /// </summary>
        public const int SPEEDOMETER_SECOND_STEP = 1;

        /// <summary>
        /// Speedometer third step value
        /// </summary>
        public const int SPEEDOMETER_THIRD_STEP = 10;

        // Added for the new Parameter Page List
        /// <summary>
        /// Messenger subscription tag for Update single parameter value.
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATED_SINGLE_PARAMETER_VALUE = "UPDATED_SINGLE_PARAMETER_VALUE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATED_ALL_PARAMETER_LIST
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATED_ALL_PARAMETER_LIST = "UPDATED_ALL_PARAMETER_LIST";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATED_ACCESS_PROTECTION_STATE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATED_ACCESS_PROTECTION_STATE = "UPDATED_ACCESS_PROTECTION_STATE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATED_CONNECTED_DEVICE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATED_CONNECTED_DEVICE = "UPDATED_CONNECTED_DEVICE";

        /// <summary>
        /// EVENT_NOTIFIER_NETWORK_CONNECTIVITY_CHANGED
        /// </summary>
        public const string EVENT_NOTIFIER_NETWORK_CONNECTIVITY_CHANGED = "NETWORK_CONNECTIVITY_CHANGED";
        /// <summary>
        /// EVENT_NOTIFIER_NETWORK_CONNECTIVITY_TYPE_CHANGED
        /// </summary>
        public const string EVENT_NOTIFIER_NETWORK_CONNECTIVITY_TYPE_CHANGED = "NETWORK_CONNECTIVITY_TYPE_CHANGED";

        //Relayed from UI
        /// <summary>
        /// EVENT_NOTIFIER_BURGER_MENU_ITEM_CLICKED
        /// </summary>
        public const string EVENT_NOTIFIER_BURGER_MENU_ITEM_CLICKED = "BURGER_MENU_ITEM_CLICKED";

        /// <summary>
        /// EVENT_NOTIFIER_DEVICE_DETECTION_COMPLETED is called in Droid.
        /// This will Hide the progressBar oin Scanning page and connectPage hasBeenshown sets.
        /// </summary>
        public const string EVENT_NOTIFIER_DEVICE_DETECTION_COMPLETED = "DEVICE_DETECTION_COMPLETED";

        /// <summary>
        /// EVENT_NOTIFIER_DEVICE_DETECTION_COMPLETED_UI is called in UI.
        /// i.e. iOS in Droid.
        /// </summary>
        public const string EVENT_NOTIFIER_DEVICE_DETECTION_COMPLETED_UI = "DEVICE_DETECTION_COMPLETED_UI";

        /// <summary>
        /// UPDATE_DIAGNOSIS_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_DIAGNOSIS_PAGE = "UPDATE_DIAGNOSIS_PAGE";

        /// <summary>
        /// UPDATE_SPEEDOMETER
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_SPEEDOMETER = "UPDATE_SPEEDOMETER";

        /// <summary>
        /// UPDATE_TREND_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_TREND_PAGE = "UPDATE_TREND_PAGE";
        /// <summary>
        /// UPDATE DIAGNOSIS TREND PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_DIAGNOSIS_TREND_PAGE = "UPDATE_DIAGNOSIS_TREND_PAGE";

        /// <summary>
        /// DIAGNOSIS_CAUSE_DATA_RECEIVED
        /// </summary>
        public const string EVENT_NOTIFIER_DIAGNOSIS_CAUSE_DATA_RECEIVED = "DIAGNOSIS_CAUSE_DATA_RECEIVED";

        /// <summary>
        /// UPDATE_DIAGNOSIS_SUMMERY_SPEEDOMETERS
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_DIAGNOSIS_SUMMERY_SPEEDOMETERS = "UPDATE_DIAGNOSIS_SUMMERY_SPEEDOMETERS";


        /// <summary>
        ///EVENT_NOTIFIER_UPDATE_PROCESS_CONTROLLER_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PROCESS_CONTROLLER_PAGE = "UPDATE_PROCESS_CONTROLLER_PAGE";

        /// <summary>
        /// TREND_LIST_UPDATED
        /// </summary>
        public const string EVENT_NOTIFIER_TREND_LIST_UPDATED = "TREND_LIST_UPDATED";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_PARAMETER_LIST_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_LIST_PAGE = "UPDATE_PARAMETER_LIST_PAGE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_PARAMETER_SUB_LIST_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_SUB_LIST_PAGE = "UPDATE_PARAMETER_SUB_LIST_PAGE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_PARAMETER_GROUP_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_GROUP_PAGE = "UPDATE_PARAMETER_GROUP_PAGE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_PARAMETER_SELECTION_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_SELECTION_PAGE = "UPDATE_PARAMETER_SELECTION_PAGE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_PARAMETER_SET_ANALOG_VALUE_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_SET_ANALOG_VALUE_PAGE = "UPDATE_PARAMETER_SET_ANALOG_VALUE_PAGE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_PARAMETER_ALLOWED_VALUE_LIST_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_ALLOWED_VALUE_LIST_PAGE = "UPDATE_PARAMETER_ALLOWED_VALUE_LIST_PAGE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_PARAMETER_BIT_FIELD_LIST_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_BIT_FIELD_LIST_PAGE = "UPDATE_PARAMETER_BIT_FIELD_LIST_PAGE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_PARAMETER_SET_TEXT_PAGE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_SET_TEXT_PAGE = "UPDATE_PARAMETER_SET_TEXT_PAGE";


        /// <summary>
        ///OVERRIDE_FILE_CONFORMATION
        /// </summary>
        public const string EVENT_NOTIFIER_OVERRIDE_FILE_CONFORMATION = "OVERRIDE_FILE_CONFORMATION";

        /// <summary>
        ///FILE_UPLOAD_DOWNLOAD_PROGRESS
        /// </summary>
        public const string EVENT_NOTIFIER_FILE_UPLOAD_DOWNLOAD_PROGRESS = "FILE_UPLOAD_DOWNLOAD_PROGRESS";

        /// <summary>
        /// RESET_DEVICE_PROGRESS
        /// </summary>
        public const string EVENT_NOTIFIER_RESET_DEVICE_PROGRESS = "RESET_DEVICE_PROGRESS";


        /// <summary>
        ///FILE_UPDATE_PACKAGE
        /// </summary>
        public const string EVENT_NOTIFIER_FILE_UPDATE_PACKAGE = "FILE_UPDATE_PACKAGE";
        /// <summary>
        /// EVENT_NOTIFIER_FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE
        /// </summary>
        public const string EVENT_NOTIFIER_FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE = "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE";
        /// <summary>
        /// UPLOAD_DOWNLOAD_PARAMETER_COMPLETED
        /// </summary>
        public const string EVENT_NOTIFIER_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED = "UPLOAD_DOWNLOAD_PARAMETER_COMPLETED";

        /// <summary>
        /// UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED
        /// </summary>
        public const string EVENT_NOTIFIER_UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED = "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED";

        /// <summary>
        /// EVENT_NOTIFIER_TRANSFER_TOOL_BAR_CHANGED
        /// </summary>
        public const string EVENT_NOTIFIER_TRANSFER_TOOL_BAR_CHANGED = "TRANSFER_TOOL_BAR_CHANGED";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_PARAMETER_VALUE
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_VALUE = "UPDATE_PARAMETER_VALUE";

        /// <summary>
        /// EVENT_NOTIFIER_UPDATE_DRIVE_DESCRIPTION
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_DRIVE_DESCRIPTION = "UPDATE_DRIVE_DESCRIPTION";

        /// <summary>
        /// EVENT_NOTIFIER_SIMULATION_CLICKED
        /// </summary>
        public const string EVENT_NOTIFIER_SIMULATION_CLICKED = "SIMULATION_CLICKED";
        /// <summary>
        /// GDCFile Clicked
        /// </summary>
        public const string EVENT_NOTIFIER_GDCFile_CLICKED = "GDCFile_CLICKED";

        /// <summary>
        /// EVENT_NOTIFIER_CONNECT_VIEW_TYPE_CHANGED
        /// </summary>
        public const string EVENT_NOTIFIER_CONNECT_VIEW_TYPE_CHANGED = "CONNECT_VIEW_TYPE_CHANGED";

        /// <summary>
        /// EVENT NOTIFIER LOG FILE VERSION GREATER
        /// </summary>
        public const string EVENT_NOTIFIER_LOG_FILE_VERSION_GREATER = "EVENT_NOTIFIER_LOG_FILE_VERSION_GREATER";

        /// <summary>
        /// EVENT_NOTIFIER_DRIVE_CONNECTIVITY_CHANGED
        /// </summary>
        public const string EVENT_NOTIFIER_DRIVE_CONNECTIVITY_CHANGED = "CONNECTIVITY_CHANGED";

        /// <summary>
        /// EVENT_NOTIFIER_NETWORK_CONNECTIVITY_TYPE_WIFI
        /// </summary>
        public const string EVENT_NOTIFIER_NETWORK_CONNECTIVITY_TYPE_WIFI = "NETWORK_CONNECTIVITY_TYPE_WIFI";

        /// <summary>
        /// EVENT_NOTIFIER_PACKAGE_UPDATE_CHECK_COMPLETED is called by UI to check updates on the package server.
        /// </summary>
        public const string EVENT_NOTIFIER_PACKAGE_UPDATE_CHECK_COMPLETED = "PACKAGE_UPDATE_CHECK_COMPLETED";

        /// <summary>
        ///Added to show download progress of the packages
        /// </summary>
        public const string EVENT_NOTIFIER_PACKAGE_UPDATE_PROGRESS = "PACKAGE_UPDATE_PROGRESS";

        /// <summary>
        ///Used to Install the downloaded package
        /// </summary>
        public const string EVENT_NOTIFIER_FILE_DOWNLOAD_COMPLETED = "FILE_DOWNLOAD_COMPLETED";

        //Send to UI that update package and error hint is completed.
        /// <summary>
        /// EVENT_NOTIFIER_PACKAGE_UPDATE_COMPLETED
        /// </summary>
        public const string EVENT_NOTIFIER_PACKAGE_UPDATE_COMPLETED = "PACKAGE_UPDATE_COMPLETED";

        /// <summary>
        ///Added to show  server busy message to the user before starting the connection
        ///StartScan in BasePage will use this message to show message to the user.
        /// </summary>
        public const string EVENT_NOTIFIER_IS_SERVER_LOCKED = "IS_SERVER_LOCKED";

        /// <summary>
        ///Used to get package hash content
        /// </summary>
        public const string EVENT_NOTIFIER_GET_PACKAGE_HASH_CONTENT = "GET_PACKAGE_HASH_CONTENT";
        /// <summary>
        ///Used to get package info message to the user
        /// </summary>
        public const string EVENT_NOTIFIER_GET_PACKAGE_INFO = "GET_PACKAGE_INFO";

        /// <summary>
        /// Messenger tags; sender and subscriber must use the same string or the message is lost
        /// without error.
        /// </summary>
        public const string EVENT_NOTIFIER_EXTERNAL_FILE_WRITTEN = "EXTERNAL_FILE_WRITTEN";

        /// <summary>
        /// Tag published when the app returns to the foreground.
        /// </summary>
        public const string EVENT_NOTIFIER_APPLICATION_RESUMED = "APPLICATION_RESUMED";

        /// <summary>
        /// Tag carrying the result of a storage permission request.
        /// </summary>
        public const string EVENT_NOTIFIER_STORAGE_PERMISSION_RESULTS = "STORAGE_PERMISSIONS";

        /// <summary>
        /// SEND_ATTACHMENT_MAIL
        /// </summary>
        public const string EVENT_NOTIFIER_SEND_ATTACHMENT_MAIL = "SEND_ATTACHMENT_MAIL";

        /// <summary>
        /// Tag that starts a fresh discovery of drives.
        /// </summary>
        public const string EVENT_NOTIFIER_REFRESH_DRIVE_DISCOVERY = "REFRESH_DRIVE_DISCOVERY";

        /// <summary>
        /// Tag that asks the settings page to reload.
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_SETTINGS_PAGE = "UPDATE_SETTINGS_PAGE";

        /// <summary>
        /// Tag text differs from the constant name; subscribe with the constant, not the name.
        /// </summary>
        public const string EVENT_NOTIFIER_UPDATE_PARAMETER_DISPLAY = "UPDATE_PARAMETER_DISPLAY_TYPE";

        /// <summary>
        /// Tag published when the technology application changes.
        /// </summary>
        public const string EVENT_NOTIFIER_TECHNOLOGY_APPLICATION_CHANGED = "TECHNOLOGY_APPLICATION_CHANGED";

        /// <summary>
        /// Tag that closes an open progress bar.
        /// </summary>
        public const string EVENT_NOTIFIER_DISPOSE_PROGRESS_BAR = "DISPOSE_PROGRESS_BAR";

        /// <summary>
        /// this flag is used to subscribe RefreshDriveDiscovery event on connectPage Dispose
        /// </summary>
        public const string EVENT_NOTIFIER_SUBSCRIBE_REFRESH_DRIVE_DISCOVERY_PAGE = "EVENT_NOTIFIER_SUBSCRIBE_REFRESH_DRIVE_DISCOVERY_PAGE";


        #endregion


        /// <summary>
        /// Default manual IP address
        /// </summary>
        public const string DEFAULT_MANUAL_IP_ADDRESS = "0.0.0.0";

        /// <summary>
        /// Update package service delay in milliseconds
        /// </summary>
        public const long UPDATE_PACKAGE_SERVICE_DELAY = 64800000L;

        /// <summary>
        /// Identifier for the pending intent; reusing the same number lets a later schedule replace
        /// the earlier one instead of adding a second.
        /// </summary>
        public const int REQUEST_CODE_PENDING_INTENT = 7667;

        /// <summary>
        /// Preference keys
        /// </summary>
        public const string PREF_PACKAGE_SERVER = "UsedPackageServer";
        /// <summary>
        /// Preference keys used by the background package update.
        /// </summary>
        public const string PREF_UPDATE_TYPE = "UsedUpdateType";
        /// <summary>
        /// Date and time of the last package update.
        /// </summary>
        public const string PREF_LAST_UPDATE_DATE_TIME = "LastPackageUpdateDateTime";
        /// <summary>
        /// Flag for the first app start.
        /// </summary>
        public const string PREF_IS_FIRST_TIME_APP_OPENED = "IsFirstTimeAppOpened";
        /// <summary>
        /// Flag for the background work implementation.
        /// </summary>
        public const string PREF_IS_WORK_MANAGER_IMPLEMENTATION = "IsWorkManagerImplementation";
        /// <summary>
        /// Downloads still in progress.
        /// </summary>
        public const string PREF_ACTIVE_DOWNLOADS = "ActiveDownloads";

        /// <summary>
        /// WEB_LANROVEL_ENGINEERING
        /// </summary>
        public const string WEB_LANROVEL_ENGINEERING_PATH = "/updates/LanrovelEngineering/";

        /// <summary>
        /// WEB_HELP_PATH
        /// </summary>
        public const string WEB_HELP_PATH = "/updates/Help/";


        /// <summary>
        /// FILE_AMIN_LOCK
        /// </summary>
        public const string FILE_ADMIN_LOCK = "admin.lock";

        /// <summary>
        /// FILE_DICTIONARY_CHK
        /// </summary>
        public const string FILE_DICTIONARY_CHK = "app.packages.dictionary.chk";


        /// <summary>
        /// FILE_DICTIONARY
        /// </summary>
        public const string FILE_DICTIONARY = "app.packages.dictionary";


        /// <summary>
        /// Keys that tell the connect page whether to use a typed IP or automatic search.
        /// </summary>
        public const string CONNECT_IP_ADDRESS = "IPAddress";

        /// <summary>
        /// Key selecting automatic search.
        /// </summary>
        public const string CONNECT_AUTO_SEARCH = "AutoSearch";

        /// <summary>
        /// Voltage labels shown to the user and compared as text, so spelling must stay the same.
        /// </summary>
        public const string VOLTAGE_400Veff_TEXT = "400 Veff";

        /// <summary>
        /// Voltage label.
        /// </summary>
        public const string VOLTAGE_480Veff_TEXT = "480 Veff";

        /// <summary>
        /// Voltage label.
        /// </summary>
        public const string VOLTAGE_480Veff_600Vdev_TEXT = "480 Veff-600 Vdev";

        /// <summary>
        /// Voltage label.
        /// </summary>
        public const string VOLTAGE_600Veff_TEXT = "600 Veff";

        /// <summary>
        /// Labels for the two control modes shown in setup.
        /// </summary>
        public const string PUMPS_FANS_CONVEYORS = "V/F control";

        /// <summary>
        /// Sensorless vector control label.
        /// </summary>
        public const string HIGH_SPEED_ACCURACY = "SLVC sensorless vector control";

        /// <summary>
        /// Level choices as text.
        /// </summary>
        public const string LOW_SELECTED = "LOW";
        /// <summary>
        /// Medium level.
        /// </summary>
        public const string MEDIUM_SELECTED = "MEDIUM";
        /// <summary>
        /// High level.
        /// </summary>
        public const string HIGH_SELECTED = "HIGH";

        /// <summary>
        /// Start method choices with the help text shown beside each.
        /// </summary>
        public const string START_METHOD_NORMAL = "Normal";
        public const string START_METHOD_NORMAL_INFO = "Use this method if the motor is standstill at the time of start.";

        /// <summary>
        /// Flying restart choice and its help text.
        /// </summary>
        public const string START_METHOD_FLYING_RESTART = "Flying Restart";
        public const string START_METHOD_FLYING_RESTART_INFO = "Use this method if the motor is still spinning during the start. This mode is often used for fans.";

        /// <summary>
        /// Whether the drive starts at power up, each with its help text.
        /// </summary>
        public const string START_AT_POWER_UP_OFF = "Off";
        public const string START_AT_POWER_UP_OFF_INFO = "Already present start/run signal at main power up are ignored. The inverter needs a new start/run signal to start.";

        /// <summary>
        /// Power up start on, with its help text.
        /// </summary>
        public const string START_AT_POWER_UP_ON = "On";
        public const string START_AT_POWER_UP_ON_INFO = "The inverter starts automatically when mains power is applied and a valid start/run command is present.";

        /// <summary>
        /// Stop method choices with help text.
        /// </summary>
        public const string STOP_METHOD_RAMPSTOP = "Ramp Stop";
        public const string STOP_METHOD_RAMPSTOP_INFO = "The motor is following the stop ramp to standstill.";

        /// <summary>
        /// Coast stop choice and its help text.
        /// </summary>
        public const string STOP_METHOD_COASTSTOP = "Coast Stop";
        public const string STOP_METHOD_COASTSTOP_INFO = "The motor is moment less and spinning out.";

        /// <summary>
        /// Control source choices.
        /// </summary>
        public const string KEYPAD_CONTROL = "Keypad control";

        /// <summary>
        /// One signal control.
        /// </summary>
        public const string ONE_SIGNAL_CONTROL = "One signal control";

        /// <summary>
        /// Two wire control.
        /// </summary>
        public const string TWO_WIRE_CONTROL = "Two wire control";

        /// <summary>
        /// Three wire control.
        /// </summary>
        public const string THREE_WIRE_CONTROL = "Three wire control";

        /// <summary>
        /// Setpoint sources.
        /// </summary>
        public const string KEYPAD_SETPOINT_SOURCE = "Keypad";

        /// <summary>
        /// Analog input 1 as setpoint source.
        /// </summary>
        public const string ANALOGINPUT1_SETPOINT_SOURCE = "AI1";

        /// <summary>
        /// Texts shown when a fixed setpoint is picked.
        /// </summary>
        public const string KEYPAD_FIXED_SETPOINT = "Keypad Fixed setpoint selected";

        /// <summary>
        /// Fixed setpoint on analog input 1.
        /// </summary>
        public const string ANALOGINPUT1_FIXED_SETPOINT = "AI1 Fixed setpoint selected";

        /// <summary>
        /// Value Android gives when the Wi-Fi name cannot be read, e.g. without location
        /// permission; treat it as no name.
        /// </summary>
        public const string UNKNOWN_SSID = "<unknown ssid>";

        /// <summary>
        /// Status texts shown to the user.
        /// </summary>
        public const string STOP_COMMUNICATION_WITH_DRIVE = "Stop the communication with drive";

        /// <summary>
        /// Low battery status text.
        /// </summary>
        public const string CHECK_LOW_BATTERY_CONDITION = "Check low battery condition";

        /// <summary>
        /// Log level tags; static but not readonly, so any code could reassign them.
        /// </summary>
        public static string LOG_ERROR = "LOG_ERROR";

        public static string LOG_WARNING = "LOG_WARNING";

        public static string LOG_EXCEPTION = "LOG_EXCEPTION";



        public static string LOG_INFORMATION = "LOG_INFORMATION";

        /// <summary>
        /// Product family keys used to pick error hint files.
        /// </summary>
        public static string ERROR_HINT_PRODUCT_STR_i5xx = "i5xx";

        /// <summary>
        /// Product family key.
        /// </summary>
        public static string ERROR_HINT_PRODUCT_STR_i9xx = "i9xx";

        /// <summary>
        /// Section titles inside an error hint entry.
        /// </summary>
        public static string CAUSE_TEXT = "Cause";

        /// <summary>
        /// Remedies section title.
        /// </summary>
        public static string REMEDIES_TEXT = "Remedies";

        /// <summary>
        /// Response section title.
        /// </summary>
        public static string RESPONSE_TEXT = "Response";

        #region Reply offsets and sizes of the drive protocol

        /// <summary>
        /// Byte offsets and sizes the GCI reply parser reads (see GciRequest for the layout).
        /// </summary>
        public const int INTEGER_CONSTANT_ZERO = 0;
        public const int INTEGER_EIGHT = 8;
        public const int INTEGER_SIXTEEN = 16;
        public const int INTEGER_SEVENTEEN = 17;
        public const int INTEGER_EIGHTEEN = 18;
        public const int INTEGER_NINTEEN = 19;
        public const int INTEGER_TWENTHY = 20;
        public const int INTEGER_TWENTONE = 21;
        public const int INTEGER_TWENTTWO = 22;
        public const int INTEGER_TWENTTHREE = 23;
        public const int INTEGER_TWENTFOUR = 24;
        public const int INTEGER_TWENTFIVE = 25;
        public const int INTEGER_TWENTSIX = 26;
        public const int INTEGER_TWENTSEVEN = 27;
        public const int INTEGER_TWENTYEIGHT = 28;
        public const int INTEGER_TWENTYNINE = 29;
        public const int INTEGER_THIRTY = 30;
        public const int INTEGER_THIRTYONE = 31;
        public const int INTEGER_THIRTYTWO = 32;
        public const int INTEGER_THIRTYTHREE = 33;
        public const int INTEGER_THIRTYFOUR = 34;
        public const int INTEGER_THIRTYFIVE = 35;

        /// <summary>
        /// Error code of a block entry the drive could not read or write.
        /// </summary>
        public const int INTEGER_ONETHIRTYTWO = 132;

        /// <summary>
        /// Widths in bits of the integer conversions in CommonUtility.
        /// </summary>
        public const int INTEGER_TYPE_INTEGER8 = 8;
        public const int INTEGER_TYPE_INTEGER16 = 16;
        public const int INTEGER_TYPE_INTEGER32 = 32;
        public const int INTEGER_TYPE_INTEGER64 = 64;

        /// <summary>
        /// Code page of ISO-8859-1, the encoding of the drive's strings.
        /// </summary>
        public const int ENCODEING_TYPE_ISO88591 = 28591;

        public const string SPACE = " ";

        public const string COLON = ":";

        #endregion

        /// <summary>
        /// Index of the drive's favourites parameter.
        /// </summary>
        public const string FAVORITES_261C_INDEX = "261C";

    }


}
