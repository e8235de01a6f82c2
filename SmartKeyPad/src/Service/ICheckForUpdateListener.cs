namespace SmartKeyPad.Service
{
    /// <summary>
    /// Receives the results of a package update check and update.
    /// </summary>
    public interface ICheckForUpdateListener
    {
        void OnUpdateCheck(int checkResult);

        void OnUpdatePackageFinished(int checkResult);

        void OnUpdatePackageFailed();
    }
}
