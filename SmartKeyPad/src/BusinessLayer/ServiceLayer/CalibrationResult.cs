/*
 * Holds a motor calibration success flag and a public cancellation token source; a new instance
 * starts with false and null.
 */
using System.Threading;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    public class CalibrationResult
    {
        public CancellationTokenSource calibrationCancellationToken;
        public bool IsMotorCalibrationSuccessful { get; set; }
        public CalibrationResult()
        {
        }
    }
}
