// Stand-in for the Xam.Plugins.Messaging library (not served by the package registry): the mail
// app's part. A composed mail is written with its attachment into the outbox folder of the data
// folder ($SMARTKEYPAD_DATA, default ~/.local/share/SmartKeyPad), where the phone stand-in reports it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Plugin.Messaging
{
    public interface IEmailMessage
    {
        IList<string> Recipients { get; }

        string Subject { get; }

        string Message { get; }

        bool IsHtml { get; }

        IList<string> Attachments { get; }
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }

        void SendEmail(IEmailMessage email);
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new OutboxMessaging();
    }

    public class EmailMessageBuilder
    {
        private readonly EmailMessage message = new EmailMessage();

        public EmailMessageBuilder To(string to)
        {
            message.Recipients.Add(to);
            return this;
        }

        public EmailMessageBuilder Subject(string subject)
        {
            message.Subject = subject;
            return this;
        }

        public EmailMessageBuilder BodyAsHtml(string htmlBody)
        {
            message.Message = htmlBody;
            message.IsHtml = true;
            return this;
        }

        /// <summary>
        /// contentType is ignored and only the path is kept, whereas the library's builder stores
        /// the content type with the attachment.
        /// </summary>
        public EmailMessageBuilder WithAttachment(string filePath, string contentType)
        {
            message.Attachments.Add(filePath);
            return this;
        }

        public IEmailMessage Build()
        {
            return message;
        }

        private class EmailMessage : IEmailMessage
        {
            public IList<string> Recipients { get; } = new List<string>();

            public string Subject { get; set; }

            public string Message { get; set; }

            public bool IsHtml { get; set; }

            public IList<string> Attachments { get; } = new List<string>();
        }
    }

    internal class OutboxMessaging : IMessaging, IEmailTask
    {
        public IEmailTask EmailMessenger => this;

        /// <summary>
        /// Fixed to true in this stub, whereas the library reports whether the device can actually
        /// send mail.
        /// </summary>
        public bool CanSendEmail => true;

        /// <summary>
        /// Writes the mail as outbox/mail-TIME.txt and copies each attachment beside it.
        /// </summary>
        public void SendEmail(IEmailMessage email)
        {
            string dataFolder = Environment.GetEnvironmentVariable("SMARTKEYPAD_DATA");
            if (string.IsNullOrEmpty(dataFolder))
            {
                dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "SmartKeyPad");
            }
            string outbox = Path.Combine(dataFolder, "outbox");
            Directory.CreateDirectory(outbox);
            string name = "mail-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff");

            var text = new StringBuilder();
            text.AppendLine("To: " + string.Join(", ", email.Recipients));
            text.AppendLine("Subject: " + email.Subject);
            text.AppendLine("Content-Type: " + (email.IsHtml ? "text/html" : "text/plain"));
            foreach (string attachment in email.Attachments)
            {
                if (File.Exists(attachment))
                {
                    string copy = Path.Combine(outbox, name + "-" + Path.GetFileName(attachment));
                    File.Copy(attachment, copy, true);
                    text.AppendLine("Attachment: " + copy);
                }
            }
            text.AppendLine();
            text.AppendLine(email.Message);
            File.WriteAllText(Path.Combine(outbox, name + ".txt"), text.ToString());
        }
    }
}
