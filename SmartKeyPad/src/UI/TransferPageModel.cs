namespace SmartKeyPad.UI
{
    /// <summary>
    /// State of the transfer page that the page keeps for itself.
    /// </summary>
    public class TransferPageModel
    {
    }
}
