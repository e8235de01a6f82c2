namespace SmartKeyPad.Service
{
    /// <summary>
    /// A builder of the drive service, whatever it builds.
    /// </summary>
    public interface IBuilderReference
    {
    }
}
