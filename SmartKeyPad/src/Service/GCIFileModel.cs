namespace SmartKeyPad.Service
{
    /// <summary>
    /// The file details of a GCI file request.
    /// </summary>
    public class GCIFileModel
    {
        public string FileName { get; set; }

        public string Mode { get; set; }

        public int FileHandle { get; set; }

        public int SegmentOffset { get; set; }

        public int SegmentLength { get; set; }
    }
}
