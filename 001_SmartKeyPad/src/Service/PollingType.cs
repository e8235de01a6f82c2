namespace SmartKeyPad.Service
{
    /// <summary>
    /// Which page's values the drive service polls.
    /// </summary>
    public enum PollingType
    {
        None,
        KeepAlive,
        Summary,
        Logbook,
        Fieldbus,
        IO,
        Process,
        MonitorCounter,
        ParameterList,
        ManualControl
    }
}
