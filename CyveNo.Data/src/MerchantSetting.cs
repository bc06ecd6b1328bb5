/*
 * Holds one merchant's logo URL, ReCaptcha key pair and host name, together with the Merchant
 * reference.
 */
namespace CyveNo.Data
{
    public partial class MerchantSetting
    {
        public int MerchantId { get; set; }
        public string LogoUrl { get; set; }
        public string ReCaptchaSiteKey { get; set; }
        public string ReCaptchaSecretKey { get; set; }
        public string HostName { get; set; }

        public virtual Merchant Merchant { get; set; }
    }
}
