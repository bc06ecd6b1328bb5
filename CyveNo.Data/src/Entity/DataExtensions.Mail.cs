using System;
using System.IO;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;

namespace CyveNo.Data.Entity
{
    public static partial class DataExtensions
    {
        /// <summary>Sends an HTML mail through the SMTP settings of the configuration (system.net/mailSettings).</summary>
        public static void SendMail(string toAddress, string fromAddress, string subject, string body, string fromName)
        {
            SendMailWithAttachments(toAddress, fromAddress, subject, body, null, fromName);
        }

        /// <summary>
        /// Sends an HTML mail with its attachments through the SMTP settings of the configuration (a pickup directory
        /// there wins over the server); without a sender address the configured one (smtp from) is used. The
        /// attachments are released once sent.
        /// </summary>
        public static void SendMailWithAttachments(string toAddress, string fromAddress, string subject, string body, List<Attachment> attachments, string fromName)
        {
            using (var message = new MailMessage())
            using (var client = new SmtpClient())
            {
                // Mono's SmtpClient doesn't take the delivery method from the configuration by itself.
                var section = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
                if (section != null && section.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    // A relative folder is taken from the application's root (the web root under ASP.NET).
                    var folder = section.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    if (!Path.IsPathRooted(folder))
                        folder = Path.Combine(System.Web.HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, folder);
                    Directory.CreateDirectory(folder);
                    client.PickupDirectoryLocation = folder;
                }

                var sender = string.IsNullOrWhiteSpace(fromAddress) ? section?.From : fromAddress;
                if (!string.IsNullOrWhiteSpace(sender))
                {
                    message.From = new MailAddress(sender, fromName);
                }

                message.To.Add(toAddress);
                message.Subject = subject;
                // the HTML goes in a view beside an empty text body, the shape Mono writes well with attachments
                message.Body = string.Empty;
                message.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(body ?? string.Empty, Encoding.UTF8, "text/html"));
                foreach (var attachment in attachments ?? new List<Attachment>())
                {
                    message.Attachments.Add(attachment);
                }

                client.Send(message);
            }
        }
    }
}
