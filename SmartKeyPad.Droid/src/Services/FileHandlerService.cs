/*
 * Maps app-relative paths onto Android storage, then reads, writes, lists, deletes and unzips
 * package files and builds device and package listings from them. CreateFileStructure has to run
 * first, because it sets the static internal root and the external folder path that
 * GetRootOrLocalFilePath combines every relative path with; until then both are empty and paths
 * stay relative. GetRootOrLocalFilePath sends ".gdc" names to app-specific external storage while
 * it is mounted and everything else under the internal root. Package archives are scanned for
 * device description entries that become OfflineDriveDetails, and manifests are merged into a
 * sorted dictionary file. Most failures are logged through CommonUtility.PrintLog and turned into
 * default return values instead of being thrown.
 */
using SmartKeyPad.Droid.Utils;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UpdatePackageModels;
using SmartKeyPad.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using Java.Util.Zip;
using Android.Content.Res;
using Lanrovel.SmartKeyPad.Droid.UpdatePackage.Manager;
using SmartKeyPad.Droid.UpdatePackage.Helper;
using System.Text;

[assembly: Xamarin.Forms.Dependency(typeof(SmartKeyPad.Droid.Services.FileHandlerService))]
namespace SmartKeyPad.Droid.Services
{
    /// <summary>
    /// Exposed through IFileHandlerService, so shared code reaches these Android file operations
    /// without touching platform types.
    /// </summary>
    public class FileHandlerService : IFileHandlerService
    {
        /// <summary>
        /// App-specific external files directory, empty until createAndSetRootFolderPath runs. It
        /// holds ".gdc" files and the two external subfolders made in CreateFileStructure.
        /// </summary>
        private string EXTERNAL_STORAGE_FOLDER_PATH = string.Empty;

        /// <summary>
        /// Static, so every instance shares it and the nested TaskUnzipLDPs can read it without a
        /// reference to an outer instance; whichever instance last runs createAndSetRootFolderPath
        /// sets it.
        /// </summary>
        private static string ROOT_FOLDER_PATH = string.Empty;

        /// <summary>
        /// Shared result buffer for the listing methods: each one allocates it to the file count,
        /// GetFileDataList fills it by index, and the same array is returned to the caller.
        /// </summary>
        private FileDataModel[] fileDataList;

        /// <summary>
        /// Built during field initialization, so NativeAppUtility.ActivityContext must already be
        /// set when this service is constructed; it supplies the package directory and dictionary
        /// paths.
        /// </summary>
        FileManager fileManager = new FileManager(NativeAppUtility.ActivityContext);

        /// <summary>
        /// Sets both base paths from the activity context and creates only the internal root; the
        /// external subfolders are created later by CreateFileStructure.
        /// </summary>
        private void createAndSetRootFolderPath()
        {
            try
            {
                // The internal root sits under the app's private FilesDir, so it is usable whether
                // or not external storage is mounted.
                ROOT_FOLDER_PATH = Path.Combine(NativeAppUtility.ActivityContext.FilesDir.ToString(), "SmartKeypad");
                // Android returns null from GetExternalFilesDir when shared storage is
                // unavailable, so AbsolutePath then throws and the general catch logs it;
                // ROOT_FOLDER_PATH is already set by that point but its directory is not created.
                EXTERNAL_STORAGE_FOLDER_PATH = NativeAppUtility.ActivityContext.GetExternalFilesDir(null).AbsolutePath;
                var pathes = NativeAppUtility.ActivityContext.GetExternalFilesDir(null).AbsolutePath;
                CreateDirIfNotExist(ROOT_FOLDER_PATH);
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Returns a write stream that starts at offset zero with any old content removed, or null
        /// when external storage is not mounted or opening throws. The mount check covers internal
        /// paths as well, so a non-".gdc" file also gets null while storage is unmounted.
        /// </summary>
        private FileStream openOrCreateFile(string filePath)
        {
            FileStream writeStream = null;
            try
            {
                var newFilePath = GetRootOrLocalFilePath(filePath);
                if(Android.OS.Environment.ExternalStorageState.Equals(Android.OS.Environment.MediaMounted))
                {
                    // IsFileExist resolves the raw relative path itself, so it is given filePath
                    // rather than the already resolved newFilePath.
                    if (IsFileExist(filePath))
                    {
                        // Truncate keeps the file but sets its length to zero, so shorter new
                        // content leaves no stale trailing bytes.
                        writeStream = new FileStream(newFilePath, FileMode.Truncate, FileAccess.Write);
                    }
                    else
                    {
                        // Missing parent folders are created first. CreateNew throws if the file
                        // appears between the existence check and the open; that is logged and the
                        // method returns null.
                        CreateDirIfNotExist(new FileInfo(newFilePath).DirectoryName);
                        writeStream = new FileStream(newFilePath, FileMode.CreateNew, FileAccess.Write);
                    }
                }
                
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return writeStream;
        }

        /// <summary>
        /// Builds the whole folder tree and has to run before the other path-based methods.
        /// External folders are created only while storage is mounted; internal ones are always
        /// created.
        /// </summary>
        public void CreateFileStructure()
        {
            try
            {
                createAndSetRootFolderPath();

                // The mount state is read once and used for both external folders.
                string state = Android.OS.Environment.ExternalStorageState;
                // GetGDCFileListOnPath maps the logical name "Local" onto this external folder.
                string filepath = Path.Combine(EXTERNAL_STORAGE_FOLDER_PATH, "LanrovelSmartKeypad");
                if(state.Equals(Android.OS.Environment.MediaMounted))
                {
                    CreateDirIfNotExist(filepath);
                }

                // GetGDCFileListOnPath maps the logical name "Downloaded" onto this external
                // folder.
                string filepath1 = Path.Combine(EXTERNAL_STORAGE_FOLDER_PATH, "Imported");
                if (state.Equals(Android.OS.Environment.MediaMounted))
                {
                    CreateDirIfNotExist(filepath1);
                }

                // The internal "Local" and "Downloaded" folders are separate from their external
                // counterparts and are what GetFileListOnPath reads for those names.
                string filepath2 = Path.Combine(ROOT_FOLDER_PATH, "Local");
                CreateDirIfNotExist(filepath2);
                
                filepath2 = Path.Combine(ROOT_FOLDER_PATH, "Downloaded");
                CreateDirIfNotExist(filepath2);
                filepath2 = Path.Combine(ROOT_FOLDER_PATH, "LanrovelEngineeringPackages");
                CreateDirIfNotExist(filepath2);
                // Temp sits inside LanrovelEngineeringPackages, so the parent is created on the
                // line above it first.
                filepath2 = Path.Combine(filepath2, "Temp");
                CreateDirIfNotExist(filepath2);
                // filepath2 still points at Temp, so it is rebuilt from the root before the next
                // sibling folder is appended.
                filepath2 = Path.Combine(ROOT_FOLDER_PATH, "LanrovelEngineeringPackages");
                filepath2 = Path.Combine(filepath2, "LanrovelPackages");
                CreateDirIfNotExist(filepath2);
                filepath2 = Path.Combine(ROOT_FOLDER_PATH, "LanrovelEngineeringPackages");
                filepath2 = Path.Combine(filepath2, "ErrorHints");
                
                CreateDirIfNotExist(filepath2);
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Returns an empty string until CreateFileStructure has run.
        /// </summary>
        public string GetRootFolderPath()
        {
            return ROOT_FOLDER_PATH;
        }

        /// <summary>
        /// Returns true only when the resolved file existed and File.Delete did not throw; a
        /// missing file returns false without logging.
        /// </summary>
        public bool DeleteFile(string filePath)
        {
            bool isSuccess = false;
            try
            {
                string path = GetRootOrLocalFilePath(filePath);
                if (File.Exists(path))
                {
                    File.Delete(path);
                    isSuccess = true;
                }          

            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return isSuccess;
        }

        /// <summary>
        /// Lists the file names, not the full paths, in one directory. When shouldAppendRootPath is
        /// true the name goes through GetRootOrLocalFilePath; for example "Local" becomes
        /// ROOT_FOLDER_PATH/Local.
        /// </summary>
        public FileDataModel[] GetFileListOnPath(string path, bool shouldAppendRootPath = true)
        {
            try
            {
                if (shouldAppendRootPath)
                {
                    path = GetRootOrLocalFilePath(path);
                }

                if (Directory.Exists(path))
                {
                    string[] directoryFileList = Directory.GetFiles(path);
                    var lenDirectoryFilesList = directoryFileList.Length;
                    // The array is sized before it is filled, so GetFileDataList can write by
                    // index without growing it.
                    fileDataList = new FileDataModel[lenDirectoryFilesList];
                    if (directoryFileList != null && lenDirectoryFilesList > 0)
                    {
                        int index = 0;
                        // The lambda captures index and post-increments it, so the first file goes
                        // to slot 0 and the last to slot n-1, in the order Directory.GetFiles
                        // returned them.
                        Array.ForEach(directoryFileList, (fileListVal) => {
                            GetFileDataList(fileListVal, index++);
                        });
                    }
                }
            }

            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return fileDataList;
        }
        /// <summary>
        /// Unlike the other listing methods, this returns FileInfo objects and always joins the
        /// path with the internal root, never the external one. It returns null when the directory
        /// is missing or lookup throws.
        /// </summary>
        public FileInfo[] GetFilesOnPath(string path, string searchPattern, bool shouldAppendRootPath = true)
        {
            FileInfo[] fileInfos = null;
            try
            {
                if (shouldAppendRootPath)
                {
                    path = Path.Combine(ROOT_FOLDER_PATH, path);
                }
                if (Directory.Exists(path))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(path);
                    // searchPattern uses the usual wildcard form, for example "*.lpk".
                    fileInfos = directoryInfo.GetFiles(searchPattern);
                    
                }
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return fileInfos;
        }

        /// <summary>
        /// Lists ".gdc" file names from the external folders. The buffer is cleared first, so a
        /// missing directory, unmounted storage or an error all return null.
        /// </summary>
        public FileDataModel[] GetGDCFileListOnPath(string path, bool shouldAppendRootPath=true)
        {
            fileDataList = null;
            try
            {
                // Logical names are remapped to the external folder names; for example
                // "Downloaded" becomes "Imported". Any other value passes through unchanged.
                switch (path)
                {
                    case "Local":
                        path = "LanrovelSmartKeypad";
                        break;
                    case "Downloaded":
                        path = "Imported";
                        break;
                }
                if (shouldAppendRootPath)
                {
                    // The base here is the external folder, not the internal root that
                    // GetFileListOnPath uses.
                    path = Path.Combine(EXTERNAL_STORAGE_FOLDER_PATH, path);
                }

                var state = Android.OS.Environment.ExternalStorageState;
                
                if (Directory.Exists(path) && state.Equals(Android.OS.Environment.MediaMounted))
                {
                    string[] directoryFileList = Directory.GetFiles(path, "*.gdc");
                    var lenDirectoryFilesList = directoryFileList.Length;
                    fileDataList = new FileDataModel[lenDirectoryFilesList];
                    if (directoryFileList != null && lenDirectoryFilesList > 0)
                    {
                        int index = 0;
                        Array.ForEach(directoryFileList, (fileListVal) => {
                            GetFileDataList(fileListVal, index++);
                        });
                    }
                }
            }

            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return fileDataList;
        }

        /// <summary>
        /// Cuts a full path down to its last '/' segment and stores it at the given slot; for
        /// example ".../Imported/plan.gdc" becomes "plan.gdc". The caller must have allocated
        /// fileDataList with room for index.
        /// </summary>
        private void GetFileDataList(string fileName, int index)
        {
            // Android paths use forward slashes, which is why the split is on '/'.
            var path = fileName.Split('/');
            if(path != null && path.Length > 0)
            {
                fileName = path[path.Length - 1];
            }

            fileDataList[index] = new FileDataModel()
            {
                FileName = fileName
            };
        }

        /// <summary>
        /// Also returns false when path resolution throws, for example on a null filePath, because
        /// that exception is logged here.
        /// </summary>
        public bool IsFileExist(string filePath)
        {
            bool isFileExist = false;
            try
            {

                isFileExist = File.Exists(this.GetRootOrLocalFilePath(filePath));

            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return isFileExist;
        }

        /// <summary>
        /// Returns the whole file as text, or an empty string when the file is missing or reading
        /// throws. Closing the reader in finally also closes the underlying FileStream.
        /// </summary>
        public string Read(string filePath)
        {
            string data = string.Empty;
            StreamReader reader = null;
            try
            {
                var path = GetRootOrLocalFilePath(filePath);
                
                if (IsFileExist(filePath))
                {
                    // The existence check uses the raw name while the open uses the resolved path;
                    // both go through the same resolution, so they refer to the same file.
                    reader = new StreamReader(new FileStream(path, FileMode.Open));
                    data = reader.ReadToEnd();
                }
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return data;
        }

        /// <summary>
        /// Takes a full path with no root mapping, but still requires external storage to be
        /// mounted, even when the path points elsewhere.
        /// </summary>
        public string ReadExternalFile(string filePath)
        {
            string data = string.Empty;
            StreamReader reader = null;
            var state = Android.OS.Environment.ExternalStorageState;
            try
            {
                if (File.Exists(filePath) && state.Equals(Android.OS.Environment.MediaMounted))
                {
                    reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read));
                    data = reader.ReadToEnd();
                }
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

             return data;
        }

        /// <summary>
        /// Returns the file's lines without their terminators, an empty array for an empty file,
        /// and null when the file is missing or reading throws.
        /// </summary>
        public string[] ReadAllLinesFromFile(string filePath)
        {
            string[] data = null;
            StreamReader reader = null;
            try
            {
                var path = GetRootOrLocalFilePath(filePath);
                if (IsFileExist(filePath))
                {
                    List<string> lines = new List<string>();
                    reader = new StreamReader(new FileStream(path, FileMode.Open));
                    while (!reader.EndOfStream)
                    {
                        lines.Add(reader.ReadLine());
                    }
                    data = lines.ToArray();
                }
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return data;
        }
        /// <summary>
        /// Extracts one archive into a folder. The destination is first deleted recursively, so no
        /// entries from an earlier extraction remain; if extraction then throws, the folder is left
        /// empty or partly filled and false is returned.
        /// </summary>
        public bool UnzipLDPtoLXD(string sourcePath, string destinationPath, bool shouldAppendRootPath = true)
        {
            bool isUnZipped = false;
            try
            {
                if (shouldAppendRootPath)
                {
                    sourcePath = Path.Combine(ROOT_FOLDER_PATH, sourcePath);
                    destinationPath = Path.Combine(ROOT_FOLDER_PATH, destinationPath);
                }
                if (Directory.Exists(destinationPath))
                {
                    Directory.Delete(destinationPath, true);
                }
                Directory.CreateDirectory(destinationPath);
                // The final true argument lets entries overwrite files of the same name that the
                // archive itself writes more than once.
                System.IO.Compression.ZipFile.ExtractToDirectory(sourcePath, destinationPath, true);
                isUnZipped = true;
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return isUnZipped;
        }

        /// <summary>
        /// Has two sources. With root mapping, every ".lpk" in a folder under the internal root is
        /// extracted and then removed. Without it, sourcePath names a folder of app assets whose
        /// entries are all treated as zip archives and extracted to destinationPath exactly as
        /// given.
        /// </summary>
        public bool UnzipLPKtoLDP(string sourcePath, string destinationPath,bool shouldAppendRootPath = true)
        {
            var isUnZipped = false;
            var fileName = new string[] { };
            try
            {
                if (shouldAppendRootPath)
                {
                    sourcePath = Path.Combine(ROOT_FOLDER_PATH, sourcePath);
                    destinationPath = Path.Combine(ROOT_FOLDER_PATH, destinationPath);
                    // extractToDirectory logs its own failures and returns normally, so one bad
                    // archive does not stop the loop, and true can still be returned.
                    Array.ForEach(Directory.GetFiles(sourcePath, "*.lpk"), file =>
                    {
                        extractToDirectory(file, destinationPath);
                    });
                }
                else
                {
                    AssetManager assets = NativeAppUtility.ActivityContext.Assets;
                    // AssetManager.List returns names relative to the asset folder, so each one is
                    // joined back onto sourcePath before it is opened.
                    string[] _files =  assets.List(sourcePath);
                    foreach (string file in _files)
                    {
                        ZipUtils.DecompressZipFile(assets.Open(Path.Combine(sourcePath, file)), destinationPath);
                    }
                }
                isUnZipped = true;
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                isUnZipped = false;
            }

            return isUnZipped;
        }

        /// <summary>
        /// Deletes the archive only after DecompressZipFile returns; if decompression throws, the
        /// archive stays in place for a later attempt.
        /// </summary>
        private void extractToDirectory(string fileName, string destinationPath)
        {
            try
            {
                ZipUtils.DecompressZipFile(new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite), destinationPath);
                File.Delete(fileName);
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }
        /// <summary>
        /// Same as extractToDirectory, except the caller supplies the stream; fileName is only used
        /// to delete the archive afterwards.
        /// </summary>
        private void ExtractStreamToDirectory(string fileName, Stream fileStream, string destinationPath)
        {
            try
            {
                ZipUtils.DecompressZipFile(fileStream, destinationPath);
                File.Delete(fileName);
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// T is unconstrained, so StreamWriter.Write(object) is chosen and writes data.ToString();
        /// a string is written as is. StreamWriter uses UTF-8 by default, and closing it in finally
        /// flushes and closes the FileStream.
        /// </summary>
        public bool Write<T>(string filePath, T data)
        {
            bool isWritten = false;
            FileStream writeStream = null;
            StreamWriter streamWriter = null;
            try
            {
                writeStream = openOrCreateFile(filePath);                
                if (writeStream != null)
                {
                    streamWriter = new StreamWriter(writeStream);
                    streamWriter.Write(data);
                }
                isWritten = true;
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
            return isWritten;
        }

        /// <summary>
        /// BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so the file holds
        /// exactly the given bytes. A null array throws, which is logged, and false is returned.
        /// </summary>
        public bool WriteLPKFiles(string filePath, byte[] data)
        {
            bool isWritten = false;
            FileStream writeStream = null;
            BinaryWriter streamWriter = null;
            try
            {
                writeStream = openOrCreateFile(filePath);
                if (writeStream != null)
                {
                    streamWriter = new BinaryWriter(writeStream);
                    streamWriter.Write(data);
                }
                isWritten = true;
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }
            return isWritten;
        }

        /// <summary>
        /// Returns the full resolved path only when the file exists, otherwise an empty string, so
        /// callers can test for emptiness instead of calling IsFileExist themselves.
        /// </summary>
        public string GetFilePath(string gdcFileName)
        {
            string filePath = string.Empty;
            try
            {
                if (IsFileExist(gdcFileName))
                {
                    filePath = GetRootOrLocalFilePath(gdcFileName);
                }
            }
            catch (IOException ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return filePath;
        }

        /// <summary>
        /// Central routing rule. For example, "plan.gdc" with storage mounted becomes
        /// EXTERNAL_STORAGE_FOLDER_PATH/plan.gdc, and "Local/x.lpk" becomes
        /// ROOT_FOLDER_PATH/Local/x.lpk. The ".gdc" test is case-sensitive, and because
        /// Path.Combine returns an absolute second argument unchanged, full paths pass through as
        /// they are.
        /// </summary>
        private string GetRootOrLocalFilePath(string filePath)
        {
            string state = Android.OS.Environment.ExternalStorageState;
            if (filePath.EndsWith(".gdc") && state.Equals(Android.OS.Environment.MediaMounted))
            {
                filePath = Path.Combine(EXTERNAL_STORAGE_FOLDER_PATH, filePath);
            }
            else
            {
                filePath = Path.Combine(ROOT_FOLDER_PATH, filePath);
            }
            return filePath;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders.
        /// </summary>
        private void CreateDirIfNotExist(string directoyPath)
        {
            if (!Directory.Exists(directoyPath))
            {
                Directory.CreateDirectory(directoyPath);
            }
        }

        /// <summary>
        /// Scans the ".ldp" packages in LanrovelPackages and appends one OfflineDriveDetails per
        /// device description into the list passed in. That list is the shared output, so the
        /// caller reads it after Run completes.
        /// </summary>
        class TaskUnzipLDPs : Java.Lang.Object, Java.Lang.IRunnable
        {
            /// <summary>
            /// Names of candidate package files to scan.
            /// </summary>
            private List<FileDataModel> listFileDateModel;
            /// <summary>
            /// Caller-owned output list that Run appends to.
            /// </summary>
            private List<OfflineDriveDetails> offlineDevices;
            /// <summary>
            /// Leaves both lists null, so Run needs an instance made through the other constructor.
            /// </summary>
            public TaskUnzipLDPs()
            {

            }

            /// <summary>
            /// Stores the caller's list references, so devices appended during Run are visible to
            /// the caller through its own list.
            /// </summary>
            public TaskUnzipLDPs(List<FileDataModel> listFileDateModel, List<OfflineDriveDetails> offlineDevices)
            {
                this.listFileDateModel = listFileDateModel;
                this.offlineDevices = offlineDevices;
            }
            public void Run()
            {
                foreach (FileDataModel file in listFileDateModel)
                {
                    // A case-insensitive substring test, so "a.LDP" and "a.ldp.bak" both pass it;
                    // the suffix check further on then drops names that do not end in ".LDP".
                    if (file.FileName.IndexOf(".ldp", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        try
                        {
                            ZipFile _zipFile = null;

                            ZipInputStream zipInputStream;
                            // Packages are always read from the packages folder under the static
                            // internal root, whatever folder the names were listed from.
                            var ldpPath = Path.Combine("LanrovelEngineeringPackages", "LanrovelPackages");
                            var completeFilePath = Path.Combine(ROOT_FOLDER_PATH, ldpPath, file.FileName);
                            Stream inputStream = new FileStream(completeFilePath, FileMode.Open, FileAccess.ReadWrite);

                            try
                            {
                                if (completeFilePath.ToUpper().EndsWith(".LDP"))
                                {
                                    List<ZipEntry> deviceLxds = new List<ZipEntry>();

                                    // Two readers are opened on the same file: ZipInputStream
                                    // walks the entries in order, and ZipFile later gives an input
                                    // stream for each chosen entry for parsing.
                                    _zipFile = new ZipFile(completeFilePath);
                                    zipInputStream = new ZipInputStream(inputStream);
                                    ZipEntry ze;
                                    //iterate through zip file entries
                                    while ((ze = zipInputStream.NextEntry) != null)
                                    {
                                        //skip directories
                                        if (!ze.IsDirectory && !ze.Name.ToUpper().EndsWith(".DE-DE.LXD")
                                            && !ze.Name.ToUpper().EndsWith(".EN-US.LXD") && ze.Name.ToUpper().EndsWith(".LXD"))
                                        {
                                            // Keeps plain ".lxd" device entries and skips the
                                            // German and US English localized variants,
                                            // case-insensitively; for example "Drive.lxd" is kept
                                            // and "Drive.de-DE.lxd" is skipped.
                                            deviceLxds.Add(ze);
                                        }
                                    }
                                    // The archive's file name, not its full path, becomes the
                                    // source recorded on each device.
                                    offlineDevices.AddRange(GetDetailsFromLXDs(file.FileName, deviceLxds, _zipFile));

                                    zipInputStream.Close();
                                    inputStream.Close();
                                }
                            }
                            finally
                            {
                                // ZipFile is closed in finally, so it is released even when
                                // parsing throws.
                                if (_zipFile != null)
                                {
                                    _zipFile.Close();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The catch sits inside the loop, so a failing archive is logged and
                            // the next one is still scanned.
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                        }

                    }

                }
            }

        }
        /// <summary>
        /// Splits a list into consecutive chunks of numberOfElements, keeping order; for example 5
        /// items with size 2 give [0,1], [2,3], [4]. A size of zero throws DivideByZeroException.
        /// </summary>
        private static List<List<FileDataModel>> SplitToSublists(List<FileDataModel> source, int numberOfElements)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / numberOfElements)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }
        /// <summary>
        /// Turns each chosen entry into an OfflineDriveDetails that carries the archive name, the
        /// entry name and the companion localized entry name. An empty list returns an empty list.
        /// </summary>
        private static List<OfflineDriveDetails> GetDetailsFromLXDs(string sourcePath, List<ZipEntry> deviceLxds, ZipFile zipFile)
        {
            var returnDevices = new List<OfflineDriveDetails>();
            if (deviceLxds.Count > 0)
            {
                foreach (var entry in deviceLxds)
                {
                    // Takes the text before the first '.' and appends the German suffix; for
                    // example "Drive.v2.lxd" becomes "Drive.de-DE.lxd". Only the name is built;
                    // that entry is not read here.
                    var tempName = entry.Name.Split('.')[0] + ".de-DE.lxd";
                    // Identity and DescriptionInformation are each parsed from their own entry
                    // stream, since a parse reads on past its element.
                    OfflineDriveDetails offlineDriveDetails = new OfflineDriveDetails(XMLParserService.ParseLXD<Identity>(zipFile.GetInputStream(entry)),
                        XMLParserService.ParseLXD<DescriptionInformation>(zipFile.GetInputStream(entry)), sourcePath, entry.Name, tempName);
                    returnDevices.Add(offlineDriveDetails);
                }
            }
            return returnDevices;
        }

        /// <summary>
        /// Copies a stream to a file in 1024-byte chunks through Java streams, creating any missing
        /// parent folders first. FileOutputStream replaces an existing file, and both streams are
        /// closed in finally even when the copy throws.
        /// </summary>
        private void WriteStreamToFile(Stream stream, string destFilePath)
        {
            Java.IO.BufferedInputStream inputStream = new Java.IO.BufferedInputStream(stream);
            Java.IO.File theFile = new Java.IO.File(destFilePath);
            if(!theFile.ParentFile.Exists())
            {
                theFile.ParentFile.Mkdirs();
            }
            Java.IO.OutputStream output = null;
            try
            {
                output = new Java.IO.FileOutputStream(theFile);
                byte[] buffer = new byte[1024];
                int length;
                // Read returns -1 at end of stream, and a short read writes only the bytes it
                // actually got.
                while ((length = inputStream.Read(buffer)) != -1)
                {
                    output.Write(buffer, 0, length);
                }                
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            finally
            {
                 if (inputStream != null)
                {
                    inputStream.Close();
                }
               if (output != null)
                {
                    output.Close();
                }
            }
        }
        /// <summary>
        /// Builds demo device entries from the bundled "Simulation" assets. Each asset is copied to
        /// the same cache file, so when there are several, the last one copied is the one scanned;
        /// scanning then follows the same entry filter as TaskUnzipLDPs.Run.
        /// </summary>
        public List<OfflineDriveDetails> GetSimulatedDriveDetails()
        {
            var returnDevices = new List<OfflineDriveDetails>();
            var assetManager = NativeAppUtility.ActivityContext.Assets;
            var filesList = assetManager.List("Simulation");
            if(filesList != null)
            {
                string destFilePath = Path.Combine(NativeAppUtility.ActivityContext.CacheDir.AbsolutePath, "temp.LDP");
                foreach (var fileName in filesList)
                {
                    Stream stream = assetManager.Open(Path.Combine("Simulation", fileName));
                    this.WriteStreamToFile(stream, destFilePath);
                }

                try
                {
                    ZipFile _zipFile = null;

                    ZipInputStream zipInputStream;

                    var completeFilePath = destFilePath;
                    Stream inputStream = new FileStream(completeFilePath, FileMode.Open, FileAccess.ReadWrite);

                    try
                    {
                        if (completeFilePath.ToUpper().EndsWith(".LDP"))
                        {
                            List<ZipEntry> deviceLxds = new List<ZipEntry>();

                            _zipFile = new ZipFile(completeFilePath);
                            zipInputStream = new ZipInputStream(inputStream);
                            ZipEntry ze;
                            //iterate through zip file entries
                            while ((ze = zipInputStream.NextEntry) != null)
                            {
                                //skip directories
                                if (!ze.IsDirectory && !ze.Name.ToUpper().EndsWith(".DE-DE.LXD")
                                    && !ze.Name.ToUpper().EndsWith(".EN-US.LXD") && ze.Name.ToUpper().EndsWith(".LXD"))
                                {
                                    deviceLxds.Add(ze);
                                }
                            }
                            // "temp.LDP" becomes the recorded source name, which sets simulated
                            // devices apart from those read from real package archives.
                            returnDevices.AddRange(GetDetailsFromLXDs("temp.LDP", deviceLxds, _zipFile));

                            zipInputStream.Close();
                            inputStream.Close();
                        }
                    }
                    finally
                    {
                        if (_zipFile != null)
                        {
                            _zipFile.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }

            }
            return returnDevices;
        }
        /// <summary>
        /// Read from the context on every call, not cached.
        /// </summary>
        public string GetCacheFolderPath()
        {
            return NativeAppUtility.ActivityContext.CacheDir.AbsolutePath;
        }

        /// <summary>
        /// Same folder as EXTERNAL_STORAGE_FOLDER_PATH, but read fresh, so it works before
        /// CreateFileStructure has run.
        /// </summary>
        public string GetScopedStorageLocation()
        {
            return NativeAppUtility.ActivityContext.GetExternalFilesDir(null).AbsolutePath;
        }
        /// <summary>
        /// Builds a plain-text report of installed packages: error-hint entries with name and
        /// version, then device descriptions with name only. On failure it returns whatever was
        /// appended before the exception.
        /// </summary>
        public StringBuilder GetLpKnamesFromLocationStrings()
        {
            StringBuilder builder = new StringBuilder();

            try
            {
                builder.Append("\n ERRORHINTS \n");
                var PackageDictionaryErrorHints = XMLParserService.GetPackageData<PackageDictionary>(System.IO.File.OpenRead(fileManager.GetFilePath(PackageType.ERRORHINTSLOCAL, DirType.INTERNAL, "app.packages.dictionary")));
                int i = 1;
                foreach (PackageInfoClass package_info in PackageDictionaryErrorHints.PackageInfo)
                {
                    // The "000" format pads the counter to three digits, so 7 becomes "007"; from
                    // 1000 on, the full number is printed.
                    builder.Append($"{i:000}" + " - " + package_info.Description.Name + " " + package_info.Identification.Version.ToString() + "\n");
                    i++;
                }

                builder.Append("\nDEVICE DESCRIPTIONS\n");
                // Reads the firmware dictionary that AppPackageDictionary writes; if that file is
                // missing, OpenRead throws and the report stops after the error-hint section.
                var PackageDictionaryDevice = XMLParserService.GetPackageData<PackageDictionary>(System.IO.File.OpenRead(fileManager.GetFilePath(PackageType.FIRMWARE, DirType.INTERNAL, "app.packages.dictionary")));
                i = 1;
                foreach (PackageInfoClass package_info in PackageDictionaryDevice.PackageInfo)
                {
                    builder.Append($"{i:000}" + " - " + package_info.Description.Name + "\n");
                    i++;
                }
            }
            catch(Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return builder;
        }

        /// <summary>
        /// Error hints are rebuilt before firmware; an exception thrown by the first call, such as
        /// a missing folder, stops the second from running.
        /// </summary>
        public void CreateAppPackageDictionary()
        {
            AppPackageDictionary(PackageType.ERRORHINTSLOCAL);
            AppPackageDictionary(PackageType.FIRMWARE);
        }

        /// <summary>
        /// Rebuilds app.packages.dictionary from the *.manifest files in the package's internal
        /// folder. Firmware manifests live in the LanrovelPackages subfolder. Directory.GetFiles
        /// runs outside the try, so a missing folder throws to the caller.
        /// </summary>
        public void AppPackageDictionary(PackageType packageType)
        {
            string path = fileManager.GetDirPath(packageType, DirType.INTERNAL);
            if (packageType == PackageType.FIRMWARE)
            {
                path = Path.Combine(path, "LanrovelPackages");
            }
            var fileNarray = Directory.GetFiles(path, "*.manifest");

            // Placeholder only; it is replaced by each parsed manifest in the loop.
            var PackageManifest = new PackageManifest();
            var PackageDictionary = new PackageDictionary();
            PackageDictionary.PackageInfo = new List<PackageInfoClass>();

            try
            {
                // With no manifests nothing is written, so any earlier dictionary file is left
                // untouched.
                if (fileNarray.Length != 0)
                {
                    foreach (string file in fileNarray)
                    {
                        PackageManifest = GetDetailsFromMANIFESTfile(file);
                        var info = new PackageInfoClass();
                        info.Description = PackageManifest.Description;
                        info.FileInfo = PackageManifest.FileInfo;
                        info.History = PackageManifest.History;
                        info.Identification = PackageManifest.Identification;
                        info.Module = PackageManifest.Module;
                        info.ModuleInfo = PackageManifest.ModuleInfo;
                        info.Property = PackageManifest.Property;
                        PackageDictionary.PackageInfo.Add(info);
                    }
                    // Ordinal comparison is case-sensitive, so "Zeta" sorts before "alpha"; a
                    // manifest without a Description throws here and no dictionary is written.
                    PackageDictionary.PackageInfo.Sort((x, y) => String.Compare(x.Description.Name, y.Description.Name, StringComparison.Ordinal));
                    // Local time in month/day/year order, with the hour on a 12-hour clock and no
                    // AM/PM marker.
                    PackageDictionary.DateTime = DateTime.Now.ToString("MM/dd/yyyy h:mm:ss");
                    PackageDictionary.SchemaVersion = 1.1f;
                    var xmlDictString = XMLParserService.SerializeObject(PackageDictionary);
                    // A null serialization result skips the write, leaving the old dictionary in
                    // place.
                    if(xmlDictString != null)
                    {
                        var destPath = fileManager.GetFilePath(packageType, DirType.INTERNAL, "app.packages.dictionary");
                        
                        // The XML is wrapped in a UTF-8 memory stream so WriteStreamToFile can
                        // copy it over the previous dictionary file.
                        var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlDictString));
                        this.WriteStreamToFile(stream, destPath);
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }


        /// <summary>
        /// Parses one manifest file; any exception reaches the caller's catch, which then leaves
        /// the dictionary unwritten.
        /// </summary>
        private PackageManifest GetDetailsFromMANIFESTfile(string filePathForLPKManifest)
        {
            var packageManifest = new PackageManifest();
            
            FileStream fileStream = File.OpenRead(filePathForLPKManifest);
            packageManifest = XMLParserService.GetPackageData<PackageManifest>(fileStream);
            

            return packageManifest;
        }
    }
}
