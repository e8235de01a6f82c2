namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// The views of the diagnosis carousel.
    /// </summary>
    public enum CarouselViewType
    {
        DiagnosisSummary,
        LogBook,
        FieldBus,
        IO,
        ProcessControl,
        MonitoringCounter
    }
}
