/*
 * A row of data for the monitoring-counter page: a title and an info text, each routed through
 * ChangeAndNotify when set. Both start as the localised "unknown" text, so an entry that is never
 * filled still shows something.
 */
using SmartKeyPad.Service;
using SmartKeyPad.Utility;

namespace SmartKeyPad.Model
{
    public class MonitorCounterDataModel:SmartKeyPadBaseModel
    {

        // Monitoring counter page title
        private string monitoringCounterTitle = string.Empty;
        private string monitoringCounterInfo = string.Empty;


        /// <summary>
        /// Both values go through the property setters, not the field initialisers, so the
        /// "unknown" text replaces the empty strings right away.
        /// </summary>
        public MonitorCounterDataModel()
        {
            MonitoringCounterInfo = LocalisedString.TXT_UNKNOWN;
            MonitoringCounterTitle = LocalisedString.TXT_UNKNOWN;
        }

        public string MonitoringCounterTitle
        {
            get { return monitoringCounterTitle; }
            set { ChangeAndNotify(ref monitoringCounterTitle, value); }
        }

        public string MonitoringCounterInfo
        {
            get { return monitoringCounterInfo; }
            set { ChangeAndNotify(ref monitoringCounterInfo, value); }
        }
    }
}
