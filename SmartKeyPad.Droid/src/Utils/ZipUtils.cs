using System.IO;
using System.IO.Compression;

namespace SmartKeyPad.Droid.Utils
{
    /// <summary>
    /// Unpacks package archives.
    /// </summary>
    public static class ZipUtils
    {
        /// <summary>
        /// Writes every entry of the zip read from the stream under the destination folder, keeping
        /// the entry's folders and replacing files of the same name; the stream is closed.
        /// </summary>
        public static void DecompressZipFile(Stream zipStream, string destinationPath)
        {
            using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Read))
            {
                archive.ExtractToDirectory(destinationPath, true);
            }
        }
    }
}
