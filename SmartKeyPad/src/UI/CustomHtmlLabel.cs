using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Label whose text may be HTML; the page binds TextType to choose.
    /// </summary>
    public class CustomHtmlLabel : Label
    {
    }
}
