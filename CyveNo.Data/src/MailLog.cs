/*
 * One logged mail: sender, recipient, subject and body as sent, the WalletPlatformClient value and
 * free comments.
 */
using System;

namespace CyveNo.Data
{
    public partial class MailLog
    {
        public long MailLogId { get; set; }
        public string WalletPlatformClient { get; set; }
        public string SenderAddress { get; set; }
        public string SenderFullName { get; set; }
        public string RecipientAddress { get; set; }
        public string Subject { get; set; }
        public string EmailBody { get; set; }
        public string Comments { get; set; }
    }
}
