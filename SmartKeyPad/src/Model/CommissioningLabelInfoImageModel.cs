using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    ///  Commissioning Label text and image info model
    /// </summary>
    public class CommissioningLabelInfoImageModel : CommissioningLabelInfoTextModel
    {
        /// <summary>
        /// Image shown with the label and its info text.
        /// </summary>
        private string itemImage;

        public string ItemImage
        {
            get => this.itemImage;

            set
            {
                ChangeAndNotify(ref itemImage, value);
            }
        }

    }
}
