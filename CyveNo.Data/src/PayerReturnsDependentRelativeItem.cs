/*
 * Holds one dependent relative on an assessment, with a phone number, the dependent's income and
 * the amount spent on them.
 */
namespace CyveNo.Data
{
    public partial class PayerReturnsDependentRelativeItem
    {
        public long DependentRelativeItemId { get; set; }
        public string DependentName { get; set; }
        public string PhoneNo { get; set; }
        public decimal DependentIncome { get; set; }
        public decimal AmountSpent { get; set; }
        public long AssessmentId { get; set; }
        /// <summary>
        /// LookupTypeId and LookupItemCode are two int keys stored beside the GenericLookupItem
        /// reference.
        /// </summary>
        public int LookupTypeId { get; set; }
        public int LookupItemCode { get; set; }

        public virtual Assessment Assessment { get; set; }
        public virtual GenericLookupItem GenericLookupItem { get; set; }
    }
}
