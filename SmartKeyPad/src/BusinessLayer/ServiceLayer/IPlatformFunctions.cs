namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// Platform actions on the app itself.
    /// </summary>
    public interface IPlatformFunctions
    {
        void CloseApp();
    }
}
