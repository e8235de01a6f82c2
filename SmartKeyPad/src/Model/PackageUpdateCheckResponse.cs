/*
 * Result of an update check: whether an update is needed, and a message that is empty when the
 * constructor is not given one.
 */
namespace SmartKeyPad.Model
{
    public class PackageUpdateCheckResponse
    {
        public bool IsUpdatedRequired { get => isUpdateRequired; set => isUpdateRequired = value; }
        public string Message { get => message; set => message = value; }

        public PackageUpdateCheckResponse(bool isUpdateRequired, string message = "")
        {
            this.isUpdateRequired = isUpdateRequired;
            this.message = message;
        }

        private string message;
        private bool isUpdateRequired;
    }
}
