namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// Tells that the phone joined an access point.
    /// </summary>
    public delegate void AccessPointEventDelegate(string accessPointName);
}
