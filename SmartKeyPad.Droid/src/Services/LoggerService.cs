/*
 * Implements the logger service on Android by appending one formatted line per call to logs.txt
 * under the app's external files directory and echoing it to the console. InitLog deletes that
 * file when a fresh log is wanted. A private lock serializes writes, and failures inside the write
 * are caught instead of reaching the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Android.OS;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Droid.Services;
using SmartKeyPad.Droid.Utils;
using SmartKeyPad.Util;
using Xamarin.Forms;
using Environment = Android.OS.Environment;

[assembly: Dependency(typeof(LoggerService))]
namespace SmartKeyPad.Droid.Services
{
    public class LoggerService : ILoggerService
    {
        #region Variable declaration

        private const string STORAGE_FOLDER = "/Documents";
        private const string LOG_FOLDER_NAME = "log";
        private const string TIME_FORMAT_d_MM_yy_HH_mm_ss_fff = "d-MM-yy HH:mm:ss:fff";
        /// <summary>
        /// Serializes Write calls on this instance so that lines from different threads do not
        /// interleave in the file.
        /// </summary>
        private object writeLock = new object();

        #endregion

        #region Method implementation

        /******************************************************************************
         * Common logging implementation for all
         * CAT: Category of file
         * MSG: Message to be displayed in the file
         * M: Method name
         * F: File Name
         * L: Line number
         ******************************************************************************/

        public void Write(string Category, string LogMessage, string MethodSelector, string FileName, int LineNum)
        {
            lock (writeLock)
            {
                StreamWriter streamLogWriter = null;
                try
                {
                    // The log lives in the app-specific external files directory, under
                    // LanrovelSmartKeypad/log.
                    string logFilePath = Path.Combine(NativeAppUtility.ActivityContext.GetExternalFilesDir(null).AbsolutePath, "LanrovelSmartKeypad", LOG_FOLDER_NAME);
                    // Nothing is written, not even to the console, unless external storage reports
                    // the mounted state.
                    if (Environment.ExternalStorageState.Equals(Environment.MediaMounted))
                    {
                        if (!Directory.Exists(logFilePath))
                        {
                            // CreateDirectory also creates any missing parent folders.
                            Directory.CreateDirectory(logFilePath);
                        }

                        // The second argument opens the file for appending and creates it if
                        // absent. The writer is opened and closed on each call.
                        streamLogWriter = new StreamWriter(logFilePath + "/logs.txt", true);
                        // The line has the form: time > Category : FileName :: MethodSelector :
                        // LogMessage, with the day of month written without a leading zero.
                        string strLog = string.Format("{0} > {1} : {2} :: {3} : {4}", DateTime.Now.ToString(TIME_FORMAT_d_MM_yy_HH_mm_ss_fff), Category,
                                        FileName, MethodSelector, LogMessage, LineNum);
                        streamLogWriter.WriteLine(strLog);
                        Console.WriteLine(strLog);
                    }
                }
                catch (Exception ex)
                {
                    string str = ex.Message;
                }
                finally
                {
                    // Flush and Close run whether or not the write succeeded, so the file handle
                    // is released on each call.
                    if (streamLogWriter != null)
                    {
                        streamLogWriter.Flush();
                    }

                    if (streamLogWriter != null)
                    {
                        streamLogWriter.Close();
                    }
                }
            }
        }

        public void InitLog(bool Append)
        {
            try
            {
                string logFilePath = Path.Combine(NativeAppUtility.ActivityContext.GetExternalFilesDir(null).AbsolutePath, "LanrovelSmartKeypad", LOG_FOLDER_NAME, "logs.txt");
                string readExternalStorageState = Environment.ExternalStorageState;
                // The check is on the logs.txt file inside the log folder.
                if (!Append && File.Exists(logFilePath) && readExternalStorageState.Equals(Environment.MediaMounted))
                {
                    File.Delete(logFilePath);
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, nameof(InitLog));
            }
        }

        #endregion
    }
}
