namespace SmartKeyPad.Service
{
    /// <summary>
    /// The platform's package updater, started from the update page.
    /// </summary>
    public interface IUpdateNowListener
    {
        void CheckForUpdate(ICheckForUpdateListener listener);

        void UpdateNow(ICheckForUpdateListener listener, int checkResult);
    }
}
