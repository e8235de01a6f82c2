namespace SmartKeyPad.Model
{
    /// <summary>
    /// ESDCP commands (bytes 18-19 of a discovery datagram).
    /// </summary>
    public enum EsdcpCommands
    {
        /// <summary>
        /// The identity request the discovery broadcast carries, and the drive's answer to it.
        /// </summary>
        ScpIdentity = 1
    }
}
