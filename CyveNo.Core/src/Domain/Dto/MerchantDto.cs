/*
 * Plain carrier for a merchant's code, display name and logo URL.
 */
namespace CyveNo.Core.Domain.Dto
{
    public class MerchantDto
    {
        public string MerchantCode { get; set; }
        public string MerchantName { get; set; }
        public string MerchantLogoUrl { get; set; }
    }
}
