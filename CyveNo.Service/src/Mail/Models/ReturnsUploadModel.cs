/*
 * Models handed to the email templates as data. The base class holds the merchant branding fields
 * that MailManager fills in before sending, and each subclass adds the fields its own email needs.
 */
namespace CyveNo.Service.Mail.Models
{
    /// <summary>
    /// MailManager overwrites MerchantName and MerchantLogoFilePath on every send, while
    /// MerchantCode is left as the caller set it.
    /// </summary>
    public class MailServiceBaseViewModel
    {
        public string MerchantName { get; set; }
        public string MerchantCode { get; set; }
        public string MerchantLogoFilePath { get; set; }
    }
    public class ActivationEmailViewModel : MailServiceBaseViewModel
    {
        public string PayerUtin { get; set; }
        public string PayerName { get; set; }
        public string Email { get; set; }
        public string ActivationCode { get; set; }
        /// <summary>
        /// If this is left blank, the forgot-password send builds the link from the server URL and
        /// ActivationCode.
        /// </summary>
        public string ActivationUrl { get; set; }
        public Core.Domain.UserType UserType { get; set; }
    }
    public class TaxCertificateNotificationViewModel : MailServiceBaseViewModel
    {
        public string Fullname { get; set; }        
    }  
    public class AssessmentNoticeViewModel : MailServiceBaseViewModel
    {
        public string PayerUtin { get; set; }
        public string PayerName { get; set; }
        public string StatusMessage { get; set; }
        public string StatusClass { get; set; }
        public string LineMessage { get; set; }
    }
    /// <summary>
    /// The caller fills these fields, and MailManager adds only the branding before sending.
    /// </summary>
    public class ReturnsUploadViewModel : MailServiceBaseViewModel
    {
        public string PayerName { get; set; }
        public string StatusMessage { get; set; }
        public string MerchantEmail { get; set; }
        public int CurrentYear { get; set; }
        public string PayerUtin { get; set; }
        public string StatusClass { get; set; }
        public string LineMessage { get; set; }
    }
}
