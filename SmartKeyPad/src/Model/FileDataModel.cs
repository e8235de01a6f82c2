namespace SmartKeyPad.Model
{
    /// <summary>
    /// A file in one of the app's folders.
    /// </summary>
    public class FileDataModel
    {
        public string FileName { get; set; }

        /// <summary>
        /// Date of a parameter-set file, as its header gives it.
        /// </summary>
        public string LastFileModificationTime { get; set; }
    }
}
