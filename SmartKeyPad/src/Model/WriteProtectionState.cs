namespace SmartKeyPad.Model
{
    /// <summary>
    /// The drive's write protection, as its access protection parameter 2040:0 holds it.
    /// </summary>
    public enum WriteProtectionState
    {
        AllWritable = 0,
        NothingWritable = 1,
        FavoritesWritable = 2
    }
}
