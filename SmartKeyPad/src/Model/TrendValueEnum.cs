namespace SmartKeyPad.Model
{
    /// <summary>
    /// The values a trend graph can follow.
    /// </summary>
    public enum TrendValueEnum
    {
        TREND_VALUE_SPEEDOMETER_MAIN,
        TREND_VALUE_SPEEDOMETER_SECOND,
        TREND_VALUE_SPEEDOMETER_THIRD,
        TREND_VALUE_IXT_PANEL,
        TREND_VALUE_I2XT_PANEL
    }
}
