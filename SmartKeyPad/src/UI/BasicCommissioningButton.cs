using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Button of the basic commissioning pages; the platform button renderer gives it white text.
    /// </summary>
    public class BasicCommissioningButton : Button
    {
    }
}
