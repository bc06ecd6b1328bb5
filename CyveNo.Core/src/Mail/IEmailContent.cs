/*
 * Shape of a mail message passed to IMailService.Send; the sender, recipients, copies and
 * attachments are NameValue entries from GalriNo.Utilities.
 */
using GalriNo.Utilities;
using System.Collections.Generic;

namespace CyveNo.Core.Mail
{
    public interface IEmailContent
    {
        NameValue From { get; set; }

        IList<NameValue> To { get; set; }

        IList<NameValue> Cc { get; set; }

        string Subject { get; set; }

        string Body { get; set; }

        IList<NameValue> Attachments { get; set; }
    }
}
