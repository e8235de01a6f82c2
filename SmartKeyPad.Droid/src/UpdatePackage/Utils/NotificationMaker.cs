using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace SmartKeyPad.Droid.UpdatePackage.Utils
{
    /// <summary>
    /// Tells the user the outcome of a package update, with the names of the updated packages when
    /// there are any. It is shown as a long toast, which closes by itself like an auto-cancelling
    /// notification.
    /// </summary>
    public class NotificationMaker
    {
        private readonly Context context;
        private readonly string text;

        public NotificationMaker(Context context, string title, string content, bool autoCancel)
            : this(context, title, content, new List<string>(), autoCancel)
        {
        }

        public NotificationMaker(Context context, string title, string content, List<string> lines, bool autoCancel)
        {
            this.context = context;
            text = title + ": " + content;
            if (lines.Count > 0)
            {
                text += " (" + string.Join(", ", lines) + ")";
            }
        }

        public void Show()
        {
            Toast.MakeText(context, text, ToastLength.Long).Show();
        }
    }
}
