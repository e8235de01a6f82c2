namespace SmartKeyPad.UI
{
    /// <summary>
    /// The tabs of the diagnosis page; each diagnosis view names the tab it shows.
    /// </summary>
    public enum DiagnosisTabPages
    {
        Summary,
        LogBook,
        FieldBus,
        IO,
        ProcessController,
        MonitorCounter
    }
}
