using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// A drive found on the network, opened from a parameter-set file or simulated: what
    /// identification read from it, the description that matched it and its connection state.
    /// </summary>
    public class DriveModel : SmartKeyPadBaseModel
    {
        private Color tintColor = Color.Transparent;
        private WriteProtectionState writeProtectionState;

        public DriveModel()
        {
        }

        /// <summary>
        /// A copy of another drive.
        /// </summary>
        public DriveModel(DriveModel other)
        {
            Name = other.Name;
            IpAddress = other.IpAddress;
            ProductType = other.ProductType;
            ProductName = other.ProductName;
            DeviceVersion = other.DeviceVersion;
            DeviceType = other.DeviceType;
            ActiveTA = other.ActiveTA;
            SegmentSize = other.SegmentSize;
            DriveDescription = other.DriveDescription;
            OfflineDriveDetails = other.OfflineDriveDetails;
            DeviceDescriptionMatched = other.DeviceDescriptionMatched;
            WriteProtectionState = other.WriteProtectionState;
            ErrorHintProductStr = other.ErrorHintProductStr;
            OpticalTrackingAddress = other.OpticalTrackingAddress;
            OpticalTrackingSubAddress = other.OpticalTrackingSubAddress;
            OpticalTrackingWriteValue = other.OpticalTrackingWriteValue;
            DescriptionFileName = other.DescriptionFileName;
            GDCFileName = other.GDCFileName;
            UpdatePackageMessage = other.UpdatePackageMessage;
            tintColor = other.tintColor;
        }

        /// <summary>
        /// Device name (2001:0).
        /// </summary>
        public string Name { get; set; }

        public string IpAddress { get; set; }

        /// <summary>
        /// Product code, the EncodedType of the matching description.
        /// </summary>
        public string ProductType { get; set; }

        /// <summary>
        /// Product name from the matching description.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// The product name again, under the name the drive icon binds to.
        /// </summary>
        public string ProductTypeCheck
        {
            get => ProductName;
            set => ProductName = value;
        }

        public string DeviceVersion { get; set; }

        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Active technology application of an i900 (2013:1).
        /// </summary>
        public string ActiveTA { get; set; }

        /// <summary>
        /// Largest GCI request the drive takes, in bytes.
        /// </summary>
        public int SegmentSize { get; set; }

        public DriveDescription DriveDescription { get; set; }

        public OfflineDriveDetails OfflineDriveDetails { get; set; }

        public bool DeviceDescriptionMatched { get; set; }

        /// <summary>
        /// The drive's access protection (2040:0); a change tells the parameter lists to set again
        /// which parameters are editable.
        /// </summary>
        public WriteProtectionState WriteProtectionState
        {
            get { return writeProtectionState; }
            set
            {
                writeProtectionState = value;
                MessagingCenter.Send(this, AppConstants.EVENT_NOTIFIER_UPDATED_ACCESS_PROTECTION_STATE);
            }
        }

        public string ErrorHintProductStr { get; set; }

        /// <summary>
        /// The parameter that flashes the drive's LED, and the value that starts it.
        /// </summary>
        public int OpticalTrackingAddress { get; set; }

        public int OpticalTrackingSubAddress { get; set; }

        public int OpticalTrackingWriteValue { get; set; }

        /// <summary>
        /// Package and file of a drive opened from a parameter-set file.
        /// </summary>
        public string DescriptionFileName { get; set; }

        public string GDCFileName { get; set; }

        public object UpdatePackageMessage { get; set; } = string.Empty;

        /// <summary>
        /// Highlight of the drive in a list.
        /// </summary>
        public Color TintColor
        {
            get => tintColor;
            set => ChangeAndNotify(ref tintColor, value);
        }
    }
}
