using Plugin.Messaging;

namespace SmartKeyPad.Util
{
    /// <summary>
    /// Hands a mail to the phone's mail app.
    /// </summary>
    public static class EmailComposerUtility
    {
        /// <param name="attachmentPath">A file to attach, or empty for none.</param>
        public static void SendEmail(string to, string subject, string body, string attachmentPath)
        {
            IEmailTask emailMessenger = CrossMessaging.Current.EmailMessenger;
            if (!emailMessenger.CanSendEmail)
            {
                return;
            }
            EmailMessageBuilder builder = new EmailMessageBuilder().To(to).Subject(subject).BodyAsHtml(body);
            if (!string.IsNullOrEmpty(attachmentPath))
            {
                builder.WithAttachment(attachmentPath, "application/octet-stream");
            }
            emailMessenger.SendEmail(builder.Build());
        }
    }
}
