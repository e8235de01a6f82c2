namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// Shows a platform alert dialog whose answer goes to a callback.
    /// </summary>
    public interface IDialogService
    {
        void ShowAlertDialog(string title, string message, string yesText, string noText, bool isCancelable, IAlertDialogCallback callback);
    }
}
