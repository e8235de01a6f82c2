using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Label drawn by its own platform renderer.
    /// </summary>
    public class CustomLabel : Label
    {
    }
}
