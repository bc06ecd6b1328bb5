/*
 * Pairs a life assurance policy with a returns item and holds a single amount for that pair.
 */
namespace CyveNo.Data
{
    public partial class PayerReturnsLifeAssuranceItemDetail
    {
        public long LifeAssuranceItemId { get; set; }
        public int ReturnsItemId { get; set; }
        public decimal Amount { get; set; }

        public virtual PayerReturnsLifeAssuranceItem PayerReturnsLifeAssuranceItem { get; set; }
        public virtual TaxPayerReturnsItem TaxPayerReturnsItem { get; set; }
    }
}
