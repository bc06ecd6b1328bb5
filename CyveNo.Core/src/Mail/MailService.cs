/*
 * Sends e-mail over SMTP using host, port, SSL setting and login from MailSettingsDto. Each Send
 * builds a new SmtpClient and a MailMessage from the content's From, To, Cc, subject, body and
 * attachments, then sends synchronously. The template overload renders a Razor template file into
 * the body first, as TssMailService does.
 */
using System.Collections.Generic;
using System.Net.Mail;
using GalriNo.IO;
using RazorEngine.Templating;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Core.Mail
{
    public class MailService : IMailService
    {
        private readonly MailSettingsDto _mailSettings;
    
        public MailService(MailSettingsDto mailSettings)
        {
            _mailSettings = mailSettings;
        }

        public void Send<TEntity>(TEntity emailConent) 
            where TEntity : IEmailContent
        {
            // Each call makes its own client and message, so no SMTP state carries over between
            // sends.
            using (SmtpClient smtp = GetSmtpClient())
            using (MailMessage mailMessage = GetMailMessage(emailConent))
            {
                smtp.Send(mailMessage);
            }
        }

        public void Send<TEntity, TModel>(TEntity emailConent, string templateFilePath, TModel model) where TEntity : IEmailContent
        {
            var service = RazorEngineService.Create();
            string content = FileHelper.GetContent(templateFilePath);
            emailConent.Body = service.RunCompile(content, "template", typeof(TModel), model);

            Send(emailConent);
        }

        private MailMessage GetMailMessage<TEntity>(TEntity emailContent)
            where TEntity : IEmailContent
        {
            MailMessage mailMessage = new MailMessage();
            // Without From, the configured Username becomes the sender address and
            // SenderDisplayName its display name.
            MailAddress fromMailAddress = (emailContent.From != null) 
                ? new MailAddress(emailContent.From.Value, emailContent.From.Name)
                : new MailAddress(_mailSettings.Username, _mailSettings.SenderDisplayName);
            mailMessage.From = fromMailAddress;
            //-- To Email Addressses
            foreach (MailAddress mailAddress in GetMaillAddresses(emailContent.To))
            {
                mailMessage.To.Add(mailAddress);
            }
            //-- Carbon Copy Email Addressses
            foreach (MailAddress mailAddress in GetMaillAddresses(emailContent.Cc))
            {
                mailMessage.CC.Add(mailAddress);
            }
            //-- Subject and Body
            mailMessage.Subject = emailContent.Subject;
            mailMessage.Body = emailContent.Body;
            // The message is marked as HTML.
            mailMessage.IsBodyHtml = true;
            //--Attachments
            foreach (GalriNo.Utilities.NameValue attachment in emailContent.Attachments)
            {
                // Each attachment's Value is opened as a file path, and its Name is not used.
                mailMessage.Attachments.Add(new Attachment(attachment.Value));
            }
            return mailMessage;
        }

        public IList<MailAddress> GetMaillAddresses(IList<GalriNo.Utilities.NameValue> emails)
        {
            IList<MailAddress> mailAddresses = new List<MailAddress>();

            // Value is the address and Name the display name. A malformed address makes
            // MailAddress throw, which stops the whole send.
            foreach (var email in emails)
            {
                mailAddresses.Add(new MailAddress(email.Value, email.Name));
            }

            return mailAddresses;
        }
             
        private SmtpClient GetSmtpClient()
        {
            // Host, port, login and SSL come from the settings given at construction, and delivery
            // goes straight over the network.
            SmtpClient smtp = new SmtpClient
            {
                Host = _mailSettings.Host,
                Port = _mailSettings.Port,
                UseDefaultCredentials = true,
                Credentials = new System.Net.NetworkCredential(_mailSettings.Username, _mailSettings.Password),
                EnableSsl = _mailSettings.EnableSsl,             
                DeliveryMethod = SmtpDeliveryMethod.Network
            };

            return smtp;
        }
    }
}
