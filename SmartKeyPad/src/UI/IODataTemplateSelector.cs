/*
 * Returns IOProgressDetailsTemplate for IOModel items whose IsIOProgressbarVisible is set,
 * IODetailsTemplate for other IOModels, and null for anything else.
 */
using SmartKeyPad.Model;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    class IODataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Unassigned templates make the selector return null.
        /// </summary>
        public DataTemplate IODetailsTemplate { get; set; }
        public DataTemplate IOProgressDetailsTemplate { get; set; }
        public IODataTemplateSelector()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (!(item is IOModel model))
                return null;

            return model.IsIOProgressbarVisible ? IOProgressDetailsTemplate : IODetailsTemplate;
        }
    }
}
