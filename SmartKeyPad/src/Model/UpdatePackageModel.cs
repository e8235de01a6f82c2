/*
 * Records whether a package update finished and the last update time as text, in plain properties
 * that raise no change notification.
 */
namespace SmartKeyPad.Model
{
    public class UpdatePackageModel

        {
        public bool IsPackageUpdateCompleted { get => isPackageUpdateCompleted; set => isPackageUpdateCompleted = value; }
        public string LastUpdatedTime { get => lastUpdatedTime; set => lastUpdatedTime = value; }

        private bool isPackageUpdateCompleted;
        private string lastUpdatedTime;
    }
}
