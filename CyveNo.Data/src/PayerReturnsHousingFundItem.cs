/*
 * Holds one housing fund policy on an assessment, with the provider, the policy number and total
 * contributions as a decimal.
 */
namespace CyveNo.Data
{
    public partial class PayerReturnsHousingFundItem
    {
        public long HousingFundItemId { get; set; }
        public string ProviderName { get; set; }
        public string PolicyNo { get; set; }
        public decimal TotalContributions { get; set; }
        public long AssessmentId { get; set; }

        public virtual Assessment Assessment { get; set; }
    }
}
