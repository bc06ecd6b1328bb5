/*
 * Holds one free-text other income line on an assessment: a description and a decimal amount.
 */
namespace CyveNo.Data
{
    public partial class PayerReturnsOtherIncomeItem
    {
        public long PayerOtherIncomeItemId { get; set; }
        public string IncomeDescription { get; set; }
        public decimal Amount { get; set; }
        public long AssessmentId { get; set; }

        public virtual Assessment Assessment { get; set; }
    }
}
