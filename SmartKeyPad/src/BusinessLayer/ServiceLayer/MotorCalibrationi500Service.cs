/*
 * Runs motor calibration on the connected drive by writing interpreter parameters and polling
 * drive values until they reach expected codes. Reads go through
 * DriveService.DriveServiceInstance, and every write goes through WriteValueForParameter. Read as
 * the triple (2822:4, 2823:1, 2823:2), the steps line up: StartCalibration ends at (1, 4, 7) and
 * CalibrationRunning ends at (0, 4, 6). CalibrationPositiveConfirmation then toggles 2822:1, and
 * CalibrationComplete tests for (0, 4, 0). StopMotorCalibration ends with 2822:4 at 0, 2823:1 at 4
 * and 2823:2 at 0, 4 or 15. Every wait blocks the calling thread.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using SmartKeyPad.Service;
using SmartKeyPad.Util;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    public static class MotorCalibrationi500Service
    {
        //Event to raise on stop calibration button pressed
        public static event NotifyCalibrationStop IsCalibrationStopPressed;

        /// <summary>
        /// Uses early returns, so parameters after the first failing check are never read. Each
        /// value arrives as a string and is parsed with Convert, so text that is not a number or
        /// does not fit the target type throws instead of returning false.
        /// </summary>
        public static bool AreCalibrationPreconditionsMet()
        {
            var actualVelocityMotor = DriveService.DriveServiceInstance.ReadValueOfParameter<string>("6041:0");
            // Only bits 0 to 2 matter: bit 0 must be set and bits 1 and 2 clear. On a
            // little-endian platform "1" (binary 001) passes, "3" (011) fails on bit 1 and "0"
            // fails on bit 0.
            BitArray actualVelocityVal =
                 new BitArray(BitConverter.GetBytes(Convert.ToUInt16(actualVelocityMotor)));
            if (actualVelocityVal[1] || actualVelocityVal[2])
            {
                return false;
            }
            else
            {
                if (!actualVelocityVal[0])
                {
                    return false;
                }
            }

            // 2823:2 is the same value the calibration loops poll as error; here a reading of 8
            // refuses calibration.
            if (Convert.ToByte(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:2")) == 8)
            {
                //Serious error persists, try on reset
                return false;
            }

            //Verify the actual operation mode in the inverter
            var actualOperationMode = Convert.ToSByte(
                DriveService.DriveServiceInstance.ReadValueOfParameter<string>("6060:0"));
            // Parsed as a signed byte, so "-2" and "-1" parse directly; only -2, -1 and 2 pass.
            if (actualOperationMode != -2 &&
                actualOperationMode != -1 &&
                actualOperationMode != 2)
            {
                return false;
            }

            // 282A:1 and 282A:2 must both read 0 and 282A:3 must be nonzero for the method to
            // reach true.
            if (Convert.ToUInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("282A:1")) !=
                0)
            {
                return false;
            }

            //Verify device state
            if (Convert.ToUInt16(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("282A:2"))
                != 0)
            {
                return false;
            }

            if (Convert.ToUInt16(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("282A:3")) ==
                0)
            {
                return false;
            }

            return true;
        }

        public static void StartCalibration()
        {
            // The sub-address "4" makes this 2822:4, the same parameter the loop below reads as
            // interpreterError and waits to read back as 1.
            string pAddress1 = "2822";
            string pSubAddress1 = 4.ToString();
            int writeval1 = 1;
            WriteValueForParameter(pAddress1, pSubAddress1, writeval1);

            Task.Delay(1000).Wait();

            int status;
            int error;
            int interpreterError;
            //Wait till the motor started calibration and make the position sensor calibrated
            do
            {
                // Raised before each set of reads, so subscribers get one call per pass; passes
                // follow one another with no pause.
                IsCalibrationStopPressed?.Invoke();
                // The loop ends only when status is 4, error is 7 and interpreterError is 1
                // together, with no timeout.
                status = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:1"));
                error = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:2"));
                interpreterError =
                    Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2822:4"));
                // Error 4 aborts at once, even if the other two values already match.
                if (error == 4)
                {
                    throw new InvalidOperationException("Error generated in drive");
                }
            } while (status != 4 || (error != 7 || interpreterError != 1));
        }

        /// <summary>
        /// Loops until 2822:4 reads 0, 2823:1 reads 4 and 2823:2 reads 6, pausing one second after
        /// each pass and throwing if 2823:2 reads 4. There is no bound on the number of passes.
        /// </summary>
        public static void CalibrationRunning()
        {
            int status;
            int error;
            int interpreterError;
            //Wait till the drive finish the calibration
            do
            {
                IsCalibrationStopPressed?.Invoke();
                interpreterError =
                    Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2822:4"));
                status = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:1"));
                error = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:2"));
                if (error == 4)
                {
                    throw new InvalidOperationException("Error generated in drive"); 
                }

                Task.Delay(1000).Wait();
            } while (interpreterError != 0 || (status != 4 || error != 6));
        }

        /// <summary>
        /// 2822:1 goes from 0 to 1 with a one-second gap, and the method then waits two more
        /// seconds before returning.
        /// </summary>
        public static void CalibrationPositiveConfirmation()
        {
            string pAddress = "2822";
            string pSubAddress = 1.ToString();
            int writeValue = 0;
            //Set interpreter code zero
            WriteValueForParameter(pAddress, pSubAddress, writeValue);
            Task.Delay(1000).Wait();

            //Send positive confirmation to motor calibration
            writeValue = 1;
            WriteValueForParameter(pAddress, pSubAddress, writeValue);
            Task.Delay(2000).Wait();
        }

        /// <summary>
        /// Takes one snapshot with no waiting. Only (2822:4, 2823:1, 2823:2) = (0, 4, 0) gives
        /// true; (0, 4, 4) and every other combination leave the default false.
        /// </summary>
        public static bool CalibrationComplete()
        {
            int status;
            int error;
            int interpreterError;
            bool IsMotorCalibrationSuccessful = false;
            interpreterError = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2822:4"));
            status = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:1"));
            error = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:2"));
            if (interpreterError == 0 && status == 4 && error == 0)
            {
                IsMotorCalibrationSuccessful = true;
            }
            else if (interpreterError == 0 && status == 4 && error == 4)
            {
                IsMotorCalibrationSuccessful = false;
            }
                return IsMotorCalibrationSuccessful;
        }

        /// <summary>
        /// Writes 0 and then 1 to 2822:1 a second apart, then 0 to 2822:4, and polls with no pause
        /// or timeout. The stop event is not raised in this loop.
        /// </summary>
        public static void StopMotorCalibration(CalibrationResult stopCalibrationResult)
        {
            const int writeVal = 0;
            string pAddress = "2822";
            string pSubAddress = 1.ToString();
            WriteValueForParameter(pAddress, pSubAddress, writeVal);
            Task.Delay(1000).Wait();
            const int writeValLocal = 1;
            string pAddressLocal = "2822";
            string pSubAddressLocal = 1.ToString();
            // No delay separates these writes; each write completes before the next one starts.
            WriteValueForParameter(pAddressLocal, pSubAddressLocal, writeValLocal);
            
            int writeValLocal2 = 0;
            string pAddressLocal21 = "2822";
            string pSubAddressLocal21 = 4.ToString();
            WriteValueForParameter(pAddressLocal21, pSubAddressLocal21, writeValLocal2);
            int status;
            int error;
            int interpreterError;
            //Wait for the status changed from calibration running and error to rdy to switch on and no error
            do
            {
                //Wait for the time while auto motor calibration sequence stops
                interpreterError =
                    Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2822:4"));
                status = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:1"));
                error = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:2"));
            } while (interpreterError != 0 ||
                     (status != 4 || (error != 4 && error != 15 && error != 0)));

            // The loop can end only with error 0, 4 or 15, so one branch always sets the result: 0
            // gives true, 4 or 15 gives false.
            if (error == 0)
            {
                stopCalibrationResult.IsMotorCalibrationSuccessful = true;
            }
            else if (error == 4 || error == 15)
            {
                stopCalibrationResult.IsMotorCalibrationSuccessful = false;
            }
        }

        /// <summary>
        /// Blocks until the write completes; failures are logged and thrown to the caller.
        /// </summary>
        private static void WriteValueForParameter(string paramAddress, string paramSubAddress, int writeValue)
        {
            try
            {
                // The request runs on the thread pool, and GetResult blocks until it ends,
                // rethrowing the task's own exception rather than an AggregateException.
                // writeValue is sent as decimal text, so 1 becomes "1".
                var isWriteFailed =
                    Task.Run(() => DriveCommunicationService.SharedInstance
                        .ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter,
                            paramAddress,
                            paramSubAddress,
                            writeValue.ToString())).GetAwaiter().GetResult();

                // A true result means the write failed. It becomes an exception, which the catch
                // below logs like any other.
                if (isWriteFailed)
                {
                    Console.WriteLine(LocalisedString.ERROR_TXT_UNABLE_TO_WRITE);
                    throw new InvalidOperationException(LocalisedString.ERROR_TXT_UNABLE_TO_WRITE);
                }
            }
            catch (Exception ex)
            {
                //Storing useful information for crash analysis
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                // Rethrows the same exception with its stack trace once it has been logged.
                throw;
            }
        }
    }
}
