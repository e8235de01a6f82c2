/*
 * Maps each carousel page view model to the view that shows it, using its CarouselViewType to pick
 * one of six DataTemplates. The templates are built once in the constructor, so every item of a
 * given type gets the same instance. Items that are not CarouselViewModelBase, or whose type has
 * no case, get null.
 */
using Xamarin.Forms;
using SmartKeyPad.ViewModel;
using SmartKeyPad.Model;

namespace SmartKeyPad.UI
{
    class ContentTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// One template per handled CarouselViewType; readonly, so the mapping cannot change after
        /// construction.
        /// </summary>
        private readonly DataTemplate diagnosisSumamryTemplate;
        private readonly DataTemplate iOTemplate;
        private readonly DataTemplate logbookTemplate;
        private readonly DataTemplate fieldbusTemplate;
        private readonly DataTemplate processControlTemplate;
        private readonly DataTemplate monitoringCounterTemplate;

        /// <summary>
        /// Each template wraps a view type, so a fresh view is created from it for every item the
        /// control displays.
        /// </summary>
        public ContentTemplateSelector()
        {
            diagnosisSumamryTemplate = new DataTemplate(typeof(DiagnosisSummaryView));
            logbookTemplate = new DataTemplate(typeof(LogBookView));
            iOTemplate = new DataTemplate(typeof(IOView));
            fieldbusTemplate = new DataTemplate(typeof(FieldBusView));
            processControlTemplate = new DataTemplate(typeof(ProcessControlView));
            monitoringCounterTemplate = new DataTemplate(typeof(MonitoringCounterView));
        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The pattern match both checks the type and binds identifier for the switch below.
            if (!(item is CarouselViewModelBase identifier))
                return null;

            switch(identifier.CarouselViewType)
            {
                case CarouselViewType.DiagnosisSummary:
                    return diagnosisSumamryTemplate;
                case CarouselViewType.LogBook:
                    return logbookTemplate;
                case CarouselViewType.IO:
                    return iOTemplate;
                case CarouselViewType.FieldBus:
                    return fieldbusTemplate;
                case CarouselViewType.ProcessControl:
                    return processControlTemplate;
                case CarouselViewType.MonitoringCounter:
                    return monitoringCounterTemplate;
                // Any CarouselViewType value not listed above yields no template.
                default:
                    return null;

            }
        }
    }
}
