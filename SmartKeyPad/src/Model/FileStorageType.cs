namespace SmartKeyPad.Model
{
    /// <summary>
    /// Where a parameter-set file is kept: the app's own files or the imported (downloaded) ones.
    /// </summary>
    public enum FileStorageType
    {
        Local,
        LOCAL = Local,
        Download
    }
}
