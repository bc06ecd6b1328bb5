using System.Collections.Generic;
using System.Net.Mail;
using GalriNo.Utilities;


namespace CyveNo.Core.Mail
{
    /// <summary>
    /// Holds one e-mail's sender, recipients, copies, subject, body and attachments for
    /// MailService. The constructor starts the three lists empty so they can be iterated without
    /// null checks. From is left null, which makes MailService use the configured sender.
    /// </summary>
    public class EmailContent : IEmailContent
    {
        public NameValue From { get; set; }
        public IList<NameValue> To { get; set; }
        public IList<NameValue> Cc { get; set;}
        public string Subject { get; set;}
        public string Body { get; set;}
        public IList<NameValue> Attachments { get; set;}

        public EmailContent()
        {
            Attachments = new List<NameValue>();
            To = new List<NameValue>();
            Cc = new List<NameValue>();
        }     
    }
}
