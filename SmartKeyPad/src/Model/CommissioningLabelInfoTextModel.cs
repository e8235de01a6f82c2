using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    ///  Commissioning Label text and text info model
    /// </summary>
    public class CommissioningLabelInfoTextModel : CommissioningLabelTextModel
    {
        /// <summary>
        /// Extra info text shown with the label.
        /// </summary>
        private string itemInfoText;

        public string ItemInfoText
        {
            get => this.itemInfoText;

            set
            {
                ChangeAndNotify(ref itemInfoText, value);
            }
        }
    }
}
