using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad
{
    /// <summary>
    /// XAML markup extension giving the LocalisedString text of a key, as in
    /// {smartKeyPad:Translate TXT_KEY}; code sets Text and calls ProvideValue itself.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Resource key of the text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Looks the key up in the culture LocalisedString uses; no key gives an empty text.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return string.Empty;
            }
            return LocalisedString.ResourceManager.GetString(Text, LocalisedString.Culture);
        }
    }
}
