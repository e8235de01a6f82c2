/*
 * Unzip returns an empty string for any path, without reading it.
 */
namespace SmartKeyPad.Utility
{
    public class ZipHandlingUtility
    {
        public static string Unzip(string zipfilepath)
        {
            return "";
        }
    }
}
