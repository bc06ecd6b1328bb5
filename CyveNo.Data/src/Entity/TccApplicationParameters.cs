/*
 * Plain property bag grouping PayerUtin, MerchantCode and MerchantId, with no logic.
 */
namespace CyveNo.Data.Entity
{
    public class TccApplicationParameters
    {
        public string PayerUtin { get; set; }
        public string MerchantCode { get; set; }
        public int MerchantId { get; set; }
    }
}
