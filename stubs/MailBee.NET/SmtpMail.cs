// Stand-in for MailBee.SmtpMail of the MailBee.NET library: the SMTP client (Smtp, its server list) that
// CyveNo sends mail with. Send hands the message on to System.Net.Mail.SmtpClient, which reads
// <system.net><mailSettings><smtp> from the application's config: with a pickup directory there, the
// message is written there as an .eml file; with network delivery it goes to the first server added here.
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Net;
using System.Net.Configuration;
using System.Net.Mail;
using MailBee.Mime;

namespace MailBee.SmtpMail
{
    public class SmtpServer
    {
        public string Name { get; set; }

        public string AccountName { get; set; }

        public string Password { get; set; }

        public int Port { get; set; } = 25;

        /// <summary>When true, a message still goes out to the accepted recipients if the server refuses some.</summary>
        public bool AllowRefusedRecipients { get; set; }
    }

    public class SmtpServerCollection : Collection<SmtpServer>
    {
        public SmtpServer Add(string serverName, string accountName, string password)
        {
            var server = new SmtpServer { Name = serverName, AccountName = accountName, Password = password };
            Add(server);
            return server;
        }
    }

    public class Smtp
    {
        public SmtpServerCollection SmtpServers { get; } = new SmtpServerCollection();

        public Mime.MailMessage Message { get; } = new Mime.MailMessage();

        public EmailAddress From => Message.From;

        public EmailAddressCollection To => Message.To;

        public EmailAddressCollection Cc => Message.Cc;

        public string Subject
        {
            get { return Message.Subject; }
            set { Message.Subject = value; }
        }

        public string BodyHtmlText
        {
            get { return Message.BodyHtmlText; }
            set { Message.BodyHtmlText = value; }
        }

        /// <summary>Sends Message through the first server; failures are thrown.</summary>
        public bool Send()
        {
            SmtpServer server = SmtpServers.Count > 0 ? SmtpServers[0] : null;
            int recipients = Message.To.Count + Message.Cc.Count;

            using (var message = Message.ToNetMailMessage())
            using (var client = new SmtpClient())
            {
                // A pickup directory in the config wins over the server. Mono's SmtpClient doesn't take the
                // delivery method from the config by itself, so it is read here.
                var section = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                if (section != null && section.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    // A relative folder is taken from the application's root (the web root under ASP.NET).
                    var folder = section.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    if (!System.IO.Path.IsPathRooted(folder))
                        folder = System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, folder);
                    System.IO.Directory.CreateDirectory(folder);
                    client.PickupDirectoryLocation = folder;
                }
                else
                {
                    if (server == null)
                        throw new SmtpException("No SMTP server has been added.");
                    client.Host = server.Name;
                    client.Port = server.Port;
                    if (!string.IsNullOrEmpty(server.AccountName))
                        client.Credentials = new NetworkCredential(server.AccountName, server.Password);
                }

                try
                {
                    client.Send(message);
                }
                catch (SmtpFailedRecipientException e) when (server != null && server.AllowRefusedRecipients
                    && (e is SmtpFailedRecipientsException all ? all.InnerExceptions.Length : 1) < recipients)
                {
                    // Some recipients were refused; the others got the message.
                    return true;
                }
            }

            return true;
        }
    }
}
