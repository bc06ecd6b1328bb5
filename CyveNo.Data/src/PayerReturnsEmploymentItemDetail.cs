/*
 * Pairs an employment item with a returns item and holds the amount and net tax for that pair.
 */
namespace CyveNo.Data
{
    public partial class PayerReturnsEmploymentItemDetail
    {
        public long PayerEmploymentItemId { get; set; }
        public int ReturnsItemId { get; set; }
        public decimal Amount { get; set; }
        public decimal NetTax { get; set; }

        public virtual PayerReturnsEmploymentItem PayerReturnsEmploymentItem { get; set; }
        public virtual TaxPayerReturnsItem TaxPayerReturnsItem { get; set; }
    }
}
