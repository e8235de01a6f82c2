namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// A state of the connect page.
    /// </summary>
    public interface IDriveConnectionState
    {
        void Initialize();

        void dispose();
    }
}
