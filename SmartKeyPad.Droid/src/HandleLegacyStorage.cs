/*
 * Moves *.gdc files from two fixed folders in shared external storage into the app's own external
 * files directory. Each method builds a source folder under the external storage root and a target
 * folder under GetExternalFilesDir(null) of NativeAppUtility.ActivityContext, which must be set
 * first. It then moves each match, replacing any target file of the same name. A failed move is
 * logged and sets the result to false, while the remaining files are still tried.
 */
using System;
using System.IO;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Acr.UserDialogs;
using SmartKeyPad.Droid.Utils;

namespace SmartKeyPad.Droid
{
    public static class HandleLegacyStorage
    {
        /// <summary>
        /// The source is the public Downloads folder and the target an "Imported" subfolder; the
        /// method returns true when nothing needed moving, such as when Downloads is absent or
        /// holds no *.gdc file.
        /// </summary>
        public static bool MoveDownloadedFilesToScopedStorage()
        {
            bool result = true;
            string oldfilePath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads);
            string newfilePath = Path.Combine(NativeAppUtility.ActivityContext.GetExternalFilesDir(null).AbsolutePath, "Imported");
            if (Directory.Exists(oldfilePath) && Directory.GetFiles(oldfilePath, "*.gdc").Length > 0)
            {
                int fileIndex = 0;
                foreach (var getFile in new DirectoryInfo(oldfilePath).GetFiles("*.gdc"))
                {
                    string fileName = getFile.Name;

                    string path = Path.Combine(newfilePath, fileName);

                    //File Move
                    try
                    {
                        // FileInfo.MoveTo without an overwrite flag throws IOException if the
                        // target exists, so an earlier copy is deleted first and the source file
                        // wins.
                        if (File.Exists(path) == true)
                        {
                            File.Delete(path);
                        }

                        // The target folder is not created here; if it is missing, MoveTo throws
                        // DirectoryNotFoundException and the file stays where it was.
                        getFile.MoveTo(path);
                    }
                    catch (DirectoryNotFoundException e)
                    {
                        System.Console.WriteLine("Exception while moving the files:" + e.Message);
                        result = false;

                    }
                    catch (PathTooLongException e)
                    {
                        System.Console.WriteLine("Exception while moving the files:" + e.Message);
                        result = false;

                    }
                    catch (IOException e)
                    {
                        System.Console.WriteLine("Exception while moving the files:" + e.Message);
                        result = false;
                    }
                    fileIndex++;
                }

            }
            return result;
        }

        /// <summary>
        /// Same steps as MoveDownloadedFilesToScopedStorage, with "LanrovelSmartKeypad" at the
        /// external storage root as the source and a folder of the same name in the app's external
        /// files directory as the target.
        /// </summary>
        public static bool MoveLegacyFilesToScopedStorage()
        {
            bool result = true;
            string oldfilePath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "LanrovelSmartKeypad");
            string newfilePath = Path.Combine(NativeAppUtility.ActivityContext.GetExternalFilesDir(null).AbsolutePath, "LanrovelSmartKeypad");
            if (Directory.Exists(oldfilePath) && Directory.GetFiles(oldfilePath, "*.gdc").Length > 0)
            {
                int fileIndex = 0;
                foreach (var getFile in new DirectoryInfo(oldfilePath).GetFiles("*.gdc"))
                {
                    string fileName = getFile.Name;

                    string path = Path.Combine(newfilePath, fileName);

                    //File Move
                    try
                    {
                        if (File.Exists(path) == true)
                        {
                            File.Delete(path);
                        }

                        getFile.MoveTo(path);
                    }
                    catch (DirectoryNotFoundException e)
                    {
                        System.Console.WriteLine("Exception while moving the files:" + e.Message);
                        result = false;

                    }
                    catch (PathTooLongException e)
                    {
                        System.Console.WriteLine("Exception while moving the files:" + e.Message);
                        result = false;

                    }
                    catch (IOException e)
                    {
                        System.Console.WriteLine("Exception while moving the files:" + e.Message);
                        result = false;
                    }
                    fileIndex++;
                }

            }
            return result;
        }
    }
}
