namespace SmartKeyPad.Model
{
    /// <summary>
    /// The phone's time format setting.
    /// </summary>
    public interface IDateTimeFormat
    {
        bool Is24HourFormat();
    }
}
