/*
 * Pairs a state code with a merchant code as two strings.
 */
namespace CyveNo.Data
{
    public partial class StateMerchantRelation
    {
        public string StateCode { get; set; }
        public string MerchantCode { get; set; }
    }
}
