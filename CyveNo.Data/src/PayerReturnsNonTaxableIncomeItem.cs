/*
 * Holds one non-taxable amount for one returns item on one assessment, with references to both.
 */
namespace CyveNo.Data
{
    public partial class PayerReturnsNonTaxableIncomeItem
    {
        public long AssessmentId { get; set; }
        public int ReturnsItemId { get; set; }
        public decimal Amount { get; set; }

        public virtual Assessment Assessment { get; set; }
        public virtual TaxPayerReturnsItem TaxPayerReturnsItem { get; set; }
    }
}
