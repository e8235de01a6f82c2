namespace SmartKeyPad.Service
{
    /// <summary>
    /// Shows a short message over the page.
    /// </summary>
    public interface IToastService
    {
        void ShowCenteredToastMessage(string message, double duration);
    }
}
