using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// List of the logbook page; its platform renderer allows pull-to-refresh only at the top.
    /// </summary>
    public class LogbookListView : ListView
    {
    }
}
