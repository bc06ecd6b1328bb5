/*
 * Holds one merchant's outgoing mail server details (host, port, credentials, sender display name
 * and an SSL flag) plus the Merchant reference.
 */
namespace CyveNo.Data
{
    public partial class MerchantMailSetting
    {
        public int MerchantId { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string SenderDisplayName { get; set; }
        public bool EnableSsl { get; set; }

        public virtual Merchant Merchant { get; set; }
    }
}
