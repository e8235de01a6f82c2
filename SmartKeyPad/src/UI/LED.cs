namespace SmartKeyPad.UI
{
    /// <summary>
    /// States of a status lamp; the Android renderer names them by colour.
    /// </summary>
    public enum LED
    {
        LED_HIDE,
        LED_RED,
        LED_YELLOW,
        LED_GREEN,
        LED_WHITE,
        NONE = LED_HIDE,
        RED = LED_RED,
        ORANGE = LED_YELLOW,
        GREEN = LED_GREEN,
        GRAY = LED_WHITE
    }
}
