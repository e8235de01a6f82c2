namespace SmartKeyPad.Model
{
    /// <summary>
    /// Tells a listener that something it waits for happened.
    /// </summary>
    public delegate void NotifyEvent();
}
