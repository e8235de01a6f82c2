namespace SmartKeyPad.Utility
{
    /// <summary>
    /// Reads a property of a commissioning view model.
    /// </summary>
    public delegate T PropertyHandler<T>();
}
