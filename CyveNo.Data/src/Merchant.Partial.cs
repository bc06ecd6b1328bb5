/*
 * Gives Merchant a read-only Code that returns its MerchantCode.
 */
namespace CyveNo.Data
{
    public partial class Merchant
    {
        public string Code => MerchantCode;
    }
}
