namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// The operations the progress pop-up follows.
    /// </summary>
    public enum GDCOperationType
    {
        OPERATION_UPLOAD_AND_SAVE,
        OPERATION_DOWNALOAD_TO_INVERTER,
        OPERATION_SAVE_PARAMETER,
        OPERATION_RESET_DEVICE,
        OPERATION_UPDATE_PACKAGES
    }
}
