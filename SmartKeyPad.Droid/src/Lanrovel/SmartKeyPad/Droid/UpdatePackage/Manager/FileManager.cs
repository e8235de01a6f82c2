/*
 * Builds absolute paths for package storage under the app's private files directory and does the
 * file work the update flow needs: it computes Base64 SHA-256 checksums, copies a stream into a
 * file, copies single files and directory trees, deletes recursively and checks whether a path
 * exists. Every path method starts from GetRootDirPath, so the Temp and ErrorHints folders always
 * sit beneath that one root. The copy helpers take Java.IO.File objects and create parent folders
 * when they are needed.
 */
using System;
using Android.Content;
using Android.Util;
using Java.IO;
using Java.Nio.Channels;
using Java.Security;
using Lanrovel.SmartKeyPad.Droid.UpdatePackage.Helper;
using SmartKeyPad.Droid.UpdatePackage.Helper;
using SmartKeyPad.UpdatePackageModels;

namespace Lanrovel.SmartKeyPad.Droid.UpdatePackage.Manager
{
    public class FileManager
    {
        /// <summary>
        /// Used only to resolve FilesDir, so every path depends on the context given to the
        /// constructor.
        /// </summary>
        private Context context;
        private const string ERROR_HINT_DIR_NAME = "ErrorHints";

        public FileManager(Context context)
        {
            this.context = context;
        }

        public string GetRootDirPath()
        {
            // The root already ends with a separator, so the callers below that append another one
            // produce a doubled separator, which java.io.File normalises when the path is opened.
            string rootDir = context.FilesDir.ToString() + File.Separator + "SmartKeypad" + File.Separator + "LanrovelEngineeringPackages" + File.Separator;
            return rootDir;
        }


        public string GetDirPath(PackageType packageType, DirType dirType)
        {
            string absDirPath = string.Empty;
            // Any other DirType value leaves the path empty, so HELP would yield just
            // "ErrorHints", a relative path.
            switch (dirType)
            {
                case DirType.TEMPORARY:
                    absDirPath = GetRootDirPath() + File.Separator + "Temp" + File.Separator;
                    break;
                case DirType.INTERNAL:
                    absDirPath = GetRootDirPath() + File.Separator;
                    break;
            }
            // Only HELP gets a subfolder, and without a trailing separator: HELP with TEMPORARY
            // gives root + "/Temp/ErrorHints", while any other type with INTERNAL gives root +
            // "/".
            if (packageType == PackageType.HELP)
            {
                absDirPath += ERROR_HINT_DIR_NAME;
            }
            return absDirPath;
        }

        public string GetFilePath(PackageType packageType, DirType dirType, string fileName)
        {
            string currentDirPath = GetDirPath(packageType, dirType);
            // Always inserts a separator, which HELP paths need because their directory part ends
            // in "ErrorHints" with none; e.g. HELP, INTERNAL, "a.chk" gives root +
            // "/ErrorHints/a.chk".
            string absFilePath = currentDirPath + File.Separator + fileName;
            return absFilePath;
        }

        public string GetDirPath(PackageType packageType, DirType dirType, string packageDir)
        {
            string currentDirPath = GetDirPath(packageType, dirType);
            string packageDirPath = currentDirPath + File.Separator + packageDir;
            return packageDirPath;
        }

        /// <summary>
        /// Returns an empty string when reading or hashing fails, but a missing file throws,
        /// because the FileInputStream is opened outside the try in CreateSHA256Checksum.
        /// </summary>
        public string GetSHA256Checksum(string filename)
        {
            string sha256Checksum = "";
            byte[] sha256ChecksumArray = CreateSHA256Checksum(filename);
            if (sha256ChecksumArray != null)
            {
                // Default flags end the output with a newline, so a 32-byte digest becomes 44
                // Base64 characters plus "\n"; any value compared with this must be encoded the
                // same way.
                sha256Checksum = Base64.EncodeToString(sha256ChecksumArray, Base64Flags.Default);
            }
            return sha256Checksum;
        }

        private byte[] CreateSHA256Checksum(string filename)
        {
            InputStream fis = new FileInputStream(filename);
            byte[] sha256ChecksumArray = null;
            try
            {
                byte[] buffer = new byte[1024];
                MessageDigest complete = MessageDigest.GetInstance("SHA-256");
                int numRead = 0;
                // Read returns -1 only at end of stream and may return 0, which is skipped; the
                // digest is fed 1024 bytes at a time, so the whole file is never held in memory.
                do
                {
                    numRead = fis.Read(buffer);
                    if (numRead > 0)
                    {
                        complete.Update(buffer, 0, numRead);
                    }
                } while (numRead != -1);

                sha256ChecksumArray = complete.Digest();
            }
            catch (Exception ex)
            {
                sha256ChecksumArray = null;
               
            }
            finally
            {
                // Runs on success and on failure, so the stream is closed even when null is
                // returned.
                fis.Close();
            }

            return sha256ChecksumArray;
        }

        /// <summary>
        /// Copies the whole stream into the file, creating parent folders first. Both streams are
        /// closed here, so the caller must not reuse the input stream; copy errors are rethrown
        /// to the caller and can leave a partial file.
        /// </summary>
        public void WriteStreamToFile(BufferedInputStream inputStream, string destFilePath)
        {
            File destFile = new File(destFilePath);
            // destFilePath must contain a parent directory, since ParentFile is used without a
            // null check.
            if (!destFile.ParentFile.Exists())
            {
                destFile.ParentFile.Mkdirs();
            }
            OutputStream outputStream = null;
            try
            {
                outputStream = new FileOutputStream(destFile);

                byte[] buffer = new byte[1024];
                int read;
                // Writes only the bytes actually read, so the final short chunk is not padded.
                while ((read = inputStream.Read(buffer)) != -1)
                {
                    outputStream.Write(buffer, 0, read);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                if (inputStream != null)
                {
                    inputStream.Close();
                }
                if (outputStream != null)
                {
                    outputStream.Close();
                }
            }
        }

        /// <summary>
        /// Deletes a file, or a directory together with everything nested inside it, then the
        /// directory itself.
        /// </summary>
        public void DeleteFileOrDirectory(File directoryOrFile)
        {
            if (directoryOrFile.Exists())
            {
                if (directoryOrFile.IsDirectory)
                {
                    // ListFiles returns null on an I/O error; the children are then skipped, and
                    // Delete's boolean result is never checked.
                    File[] files = directoryOrFile.ListFiles();
                    if (files != null)
                    {
                        foreach (File file in files)
                        {
                            DeleteFileOrDirectory(file);
                        }
                    }
                }
                // Runs after the recursion, so a directory's contents are gone before its own
                // delete is attempted.
                directoryOrFile.Delete();
            }
        }

        public void CopyFile(File sourceFile, File destFile)
        {
            if (!destFile.ParentFile.Exists())
            {
                destFile.ParentFile.Mkdirs();
            }

            if (!destFile.Exists())
            {
                destFile.CreateNewFile();
            }

            FileChannel source = null;
            FileChannel destination = null;
            try
            {
                source = new FileInputStream(sourceFile).Channel;
                // FileOutputStream truncates an existing destination, so the copy replaces the old
                // contents.
                destination = new FileOutputStream(destFile).Channel;
                // Transfers source.Size() bytes starting at position 0; errors reach the caller
                // after the finally block closes both channels.
                destination.TransferFrom(source, 0, source.Size());
            }
            finally
            {
                source?.Close();
                destination?.Close();
            }
        }

        /// <summary>
        /// Copies the files inside sourceDir; a null argument or a non-directory
        /// source does nothing. Subdirectories are copied recursively.
        /// </summary>
        public void CopyDirectory(File sourceDir, File destDir)
        {
            if (sourceDir != null && destDir != null)
            {
                if (sourceDir.IsDirectory)
                {
                    File[] sourceFiles = sourceDir.ListFiles();

                    if (sourceFiles != null)
                    {
                        foreach (File sourceFile in sourceFiles)
                        {
                            // Entries keep their source names, and destDir itself is not created
                            // here; it appears only through CopyFile's Mkdirs, so an empty source
                            // subfolder is not reproduced.
                            File destFile = new File(destDir, sourceFile.Name);
                            if (sourceFile.IsDirectory)
                            {
                                CopyDirectory(sourceFile, destFile);
                            }
                            else
                            {
                                CopyFile(sourceFile, destFile);
                            }
                        }
                    }
                }
            }
        }

        public bool IsFileExist(string fileName)
        {
            File file = new File(fileName);

            // Exists is also true for directories, so a folder path returns true.
            return (file.Exists()) ? true : false;
        }
    }
}
