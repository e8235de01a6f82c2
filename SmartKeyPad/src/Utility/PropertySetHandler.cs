namespace SmartKeyPad.Utility
{
    /// <summary>
    /// Sets a property of a commissioning view model.
    /// </summary>
    public delegate void PropertySetHandler<T>(T value);
}
