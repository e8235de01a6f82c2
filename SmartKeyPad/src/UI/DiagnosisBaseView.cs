using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Base of the views shown in the diagnosis carousel; each view sets the tab it belongs to,
    /// which the tab bar converters look up.
    /// </summary>
    public class DiagnosisBaseView : ContentView
    {
        public DiagnosisTabPages CurrentDiagnosisTabPage { get; set; }
    }
}
