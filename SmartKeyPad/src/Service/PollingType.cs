namespace SmartKeyPad.Service
{
    /// <summary>
    /// Which page's values the drive service polls. Summary comes first: the diagnosis page polls
    /// its selected type from the start, and that is Summary until another tab is chosen.
    /// </summary>
    public enum PollingType
    {
        Summary,
        Logbook,
        Fieldbus,
        IO,
        Process,
        MonitorCounter,
        ParameterList,
        ManualControl,
        KeepAlive,
        None
    }
}
