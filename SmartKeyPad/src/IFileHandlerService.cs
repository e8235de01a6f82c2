/*
 * Declares the platform file operations that shared code relies on: building the app's folders and
 * package dictionary, locating the root, cache and scoped-storage folders, listing, reading,
 * writing and deleting files, unpacking archives, and listing simulated drives.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SmartKeyPad.Model;

namespace SmartKeyPad
{
    /// <summary>
    /// The platform's file storage: the app's folders, packages and parameter-set files.
    /// </summary>
    public interface IFileHandlerService
    {
        void CreateFileStructure();
        void CreateAppPackageDictionary();
        string GetRootFolderPath();
        string GetCacheFolderPath();
        string GetScopedStorageLocation();
        string GetFilePath(string gdcFileName);
        bool DeleteFile(string filePath);
        /// <summary>
        /// The three listing methods and both unzip methods share a shouldAppendRootPath flag that
        /// defaults to true, so a caller must pass false to turn it off.
        /// </summary>
        FileDataModel[] GetFileListOnPath(string path, bool shouldAppendRootPath = true);
        FileDataModel[] GetGDCFileListOnPath(string path, bool shouldAppendRootPath = true);
        FileInfo[] GetFilesOnPath(string path, string searchPattern, bool shouldAppendRootPath = true);
        string Read(string filePath);
        string ReadExternalFile(string filePath);
        string[] ReadAllLinesFromFile(string filePath);
        /// <summary>
        /// Write accepts data of any type T, while WriteLPKFiles takes raw bytes; both return a
        /// bool.
        /// </summary>
        bool Write<T>(string filePath, T data);
        bool WriteLPKFiles(string filePath, byte[] data);
        bool UnzipLDPtoLXD(string sourcePath, string destinationPath, bool shouldAppendRootPath = true);
        bool UnzipLPKtoLDP(string sourcePath, string destinationPath, bool shouldAppendRootPath = true);
        List<OfflineDriveDetails> GetSimulatedDriveDetails();
        StringBuilder GetLpKnamesFromLocationStrings();
    }
}
