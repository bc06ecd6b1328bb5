/*
 * A merchant's SMTP settings (host, port, login, SSL, sender name) with the merchant's name, logo
 * and address for the mail templates.
 */
namespace CyveNo.Core.Domain.Dto
{
    public class MailSettingsDto
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool EnableSsl { get; set; }
        public string SenderDisplayName { get; set; }
        public string MerchantName { get; set; }
        public string MerchantLogo { get; set; }
        public string MerchantUrl { get; set; }
    }
}
