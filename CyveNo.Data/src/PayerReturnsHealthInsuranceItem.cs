/*
 * Holds one health insurance policy on an assessment, giving the provider, the policy number and
 * total deductions as a decimal.
 */
namespace CyveNo.Data
{
    public partial class PayerReturnsHealthInsuranceItem
    {
        public long HealthInsuranceItemId { get; set; }
        public string ProviderName { get; set; }
        public string PolicyNo { get; set; }
        public decimal TotalDeductions { get; set; }
        public long AssessmentId { get; set; }

        public virtual Assessment Assessment { get; set; }
    }
}
