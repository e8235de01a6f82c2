namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// Tells the calibration view that the motor calibration stopped.
    /// </summary>
    public delegate void NotifyCalibrationStop();
}
