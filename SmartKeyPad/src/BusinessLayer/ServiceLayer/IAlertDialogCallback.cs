namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// Receives the answer of a platform alert dialog.
    /// </summary>
    public interface IAlertDialogCallback
    {
        void OnAlertDialogOptionSelection(bool isYesClicked);
    }
}
