/*
 * Holds the file names of the PNG images the app shows, one public string constant each, grouped
 * by screen area: toolbar buttons, LED states, drive types, navigation tabs, selection controls,
 * keypad and wiring diagrams. Each value is only a bare file name with no folder, so whatever code
 * loads the image decides where it is looked up.
 */
namespace SmartKeyPad
{
    /// <summary>
    /// Members are const, so their values are copied into calling code at compile time, and a
    /// changed file name reaches other assemblies only after they are rebuilt.
    /// </summary>
    public class IconImageConstants
    {
        /// <summary>
        /// Enable and inhibit control are separate images, so a caller chooses one by state rather
        /// than tinting a single icon.
        /// </summary>
        public const string ICON_IMAGE_TOOLBAR_REFRESH = "ic_refresh.png";
        public const string ICON_IMAGE_TOOLBAR_EMAIL = "ic_mail.png";
        public const string ICON_IMAGE_TOOLBAR_DELETE = "ic_waste_paper_bin.png";
        public const string ICON_IMAGE_TOOLBAR_OPTICAL_TRACKING = "ic_optical_tracking.png";
        public const string ICON_IMAGE_TOOLBAR_PHONE = "ic_phone.png";
        public const string ICON_IMAGE_TOOLBAR_SETTINGS = "ic_setting.png";
        public const string ICON_IMAGE_TOOLBAR_ENABLE_CONTROL = "ic_enable_controller.png";
        public const string ICON_IMAGE_TOOLBAR_INHIBIT_CONTROL = "ic_inhibit_controller.png";
        public const string ICON_IMAGE_TOOLBAR_LOGIN_LOGOUT = "ic_login_logout.png";
        public const string ICON_IMAGE_TOOLBAR_RESET = "ic_reset.png";

        /// <summary>
        /// The four LED files give the off state its own image alongside red, yellow and green.
        /// </summary>
        public const string ICON_LED_RED = "ic_led_red.png";
        public const string ICON_LED_YELLOW = "ic_led_yellow.png";
        public const string ICON_LED_GREEN = "ic_led_green.png";
        public const string ICON_LED_OFF = "ic_led_off.png";
        /// <summary>
        /// Unknown device is the image for a drive matching none of the listed types; the two 500
        /// names point at files whose names contain i550.
        /// </summary>
        public const string ICON_DRIVE_TYPE_510 = "ic_i510_wlan.png";
        public const string ICON_DRIVE_TYPE_550 = "ic_i550_wlan.png";
        public const string ICON_DRIVE_TYPE_500_PROTEC = "ic_i550_protec_wlan.png";
        public const string ICON_DRIVE_TYPE_500_MOTEC = "ic_i550_motec_wlan.png";
        public const string ICON_DRIVE_TYPE_900 = "ic_i950.png";
        public const string ICON_DRIVE_TYPE_UNKNOWN = "ic_unknown_device.png";
        /// <summary>
        /// Process controller signal flow has an on and an off image, chosen by whether the flow is
        /// active.
        /// </summary>
        public const string ICON_PROCESS_CONTROLL_ON = "ic_process_controller_signal_flow_on.png";
        public const string ICON_PROCESS_CONTROLL_OFF = "ic_process_controller_signal_flow_off.png";
        public const string ICON_MOTOR = "ic_motor2.png";
        public const string ICON_MOTOR_i900 = "ic_motor3.png";
        /// <summary>
        /// Check box and radio button each come as a true and a false image, so a toggle swaps
        /// between the two constants.
        /// </summary>
        public const string ICON_CHECK_BOX_TRUE = "ic_bit_true.png";
        public const string ICON_CHECK_BOX_FALSE = "ic_bit_false.png";
        public const string ICON_SELECT = "ic_select.png";
        public const string ICON_SELECT_EXPAND = "ic_select_expand.png";
        public const string ICON_SELECT_COLLAPSE = "ic_select_collapse.png";
        public const string ICON_RADIO_BUTTON_TRUE = "ic_selection_on.png";
        public const string ICON_RADIO_BUTTON_FALSE = "ic_selection_off.png";
        /// <summary>
        /// These use an IC_ prefix instead of ICON_, but hold the same kind of value as the rest.
        /// </summary>
        public const string IC_ERROR = "ic_error.png";
        public const string IC_WARNING4 = "ic_warning4.png";
        public const string IC_INFORMATION = "ic_info.png";
        public const string ICON_SELECT_EDIT = "ic_select_edit.png";
        public const string ICON_PROTECTED = "ic_protected.png";
        /// <summary>
        /// Each selected variant uses the base file name with a 2 appended, for example
        /// ic_connect.png becomes ic_connect2.png.
        /// </summary>
        public const string ICON_CONNECT = "ic_connect.png";
        public const string ICON_TRANSFER = "ic_read_write_parameterset.png";
        public const string ICON_DIAGNOSIS = "ic_diagnostic.png";
        public const string ICON_PARAMETER_LIST = "ic_parameter_list.png";
        public const string ICON_MANUAL = "ic_manual.png";
        public const string ICON_CONNECT_SELECTED = "ic_connect2.png";
        public const string ICON_TRANSFER_SELECTED = "ic_read_write_parameterset2.png";
        public const string ICON_DIAGNOSIS_SELECTED = "ic_diagnostic2.png";
        public const string ICON_PARAMETER_LIST_SELECTED = "ic_parameter_list2.png";
        public const string ICON_MANUAL_SELECTED = "ic_manual2.png";
        /// <summary>
        /// Four signal strength images numbered 0 to 3.
        /// </summary>
        public const string ICON_WLAN_0 = "ic_wlan_0.png";
        public const string ICON_WLAN_1 = "ic_wlan_1.png";
        public const string ICON_WLAN_2 = "ic_wlan_2.png";
        public const string ICON_WLAN_3 = "ic_wlan_3.png";
        public const string ICON_DASHBOARD = "ic_dashboard.png";
        public const string ICON_PROCESS_CONTROLLER = "ic_process_controller.png";
        public const string ICON_IO = "ic_io.png";
        public const string ICON_HISTORY = "ic_history.png";
        public const string ICON_MONITORING_COUNTER = "ic_monitoring_counter.png";
        public const string ICON_FIELDBUS = "ic_fieldbus.png";
        /// <summary>
        /// Highlighted counterparts of the six images above, following the same 2 suffix.
        /// </summary>
        public const string ICON_DASHBOARD2 = "ic_dashboard2.png";
        public const string ICON_PROCESS_CONTROLLER2 = "ic_process_controller2.png";
        public const string ICON_IO2 = "ic_io2.png";
        public const string ICON_HISTORY2 = "ic_history2.png";
        public const string ICON_MONITORING_COUNTER2 = "ic_monitoring_counter2.png";
        public const string ICON_FIELDBUS2 = "ic_fieldbus2.png";
        /// <summary>
        /// The right arrow reuses ic_select2.png, the 2 form of the ICON_SELECT file.
        /// </summary>
        public const string ICON_RIGHT_ARROW = "ic_select2.png";
        /// <summary>
        /// Here the plain file is the disabled state and the 2 file is the selected one.
        /// </summary>
        public const string ICON_BASIC_COMMISSIONING_SELECTED = "ic_wizard2.png";
        public const string ICON_BASIC_COMMISSIONING_DISABLED = "ic_wizard.png";
        /// <summary>
        /// These names have no ic_ prefix and use mixed case, which must match exactly where file
        /// lookups are case sensitive.
        /// </summary>
        public const string ICON_UNSELECTED_PAGEINDICATOR = "UnSelectedIndicator.png";
        public const string ICON_SELECTED_PAGEINDICATOR = "SelectedIndicator.png";
        public const string ICON_SUCCESSFUL_GREAT = "ic_successful_great.png";
        public const string ICON_KEYPAD_START = "ic_keypad_start.png";
        public const string ICON_KEYPAD_ROTATION = "ic_keypad_rotation.png";
        public const string ICON_KEYPAD_STOP = "ic_keypad_stop.png";
        /// <summary>
        /// One, two and three wire images are alternative wiring diagrams.
        /// </summary>
        public const string ICON_ONE_WIRE_SIGNAL_IMAGE = "ic_i500_one_signal.png";
        public const string ICON_TWO_WIRE_SIGNAL_IMAGE = "ic_i500_two_wire.png";
        public const string ICON_THREE_WIRE_SIGNAL_IMAGE = "ic_i500_three_wire.png";
        public const string ICON_MAXIMUM_FREQUENCY_OF_INVERTER_IMAGE = "ic_i500_ai1.png";
        /// <summary>
        /// Ramp and coast images share a base name, with coast adding _2.
        /// </summary>
        public const string ICON_LIMITS_AND_TIMES_RAMP = "ic_limit_and_time.png";
        public const string ICON_LIMITS_AND_TIMES_COAST = "ic_limit_and_time_2.png";
    }
}
