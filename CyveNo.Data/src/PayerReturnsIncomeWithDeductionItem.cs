/*
 * Holds the gross amount and the tax deducted for one returns item on one assessment, and has no
 * single id property of its own.
 */
namespace CyveNo.Data
{
    public partial class PayerReturnsIncomeWithDeductionItem
    {
        public long AssessmentId { get; set; }
        public int ReturnsItemId { get; set; }
        public decimal GrossAmount { get; set; }
        public decimal TaxDeducted { get; set; }

        public virtual Assessment Assessment { get; set; }
        public virtual TaxPayerReturnsItem TaxPayerReturnsItem { get; set; }
    }
}
