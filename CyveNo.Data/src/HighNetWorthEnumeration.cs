/*
 * Flags a tax payer, by reference number, with a minimum income and a validity flag. It also
 * tracks a request to remove the flag: who asked, who approved, when, and a proposed new minimum.
 */
using System;

namespace CyveNo.Data
{
    public partial class HighNetWorthEnumeration
    {
        public int HighNetWorthId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public decimal MinimumIncome { get; set; }
        public bool IsValid { get; set; }
        public DateTime DateCreated { get; set; }
        public string CreateBy { get; set; }
        public decimal? ProposedMinimumIncome { get; set; }
        /// <summary>
        /// The unflag fields are all nullable, so null means no value recorded. UnFlaggedRequest
        /// and IsUnFlaggedApproved can each be null, false or true.
        /// </summary>
        public bool? UnFlaggedRequest { get; set; }
        public string UnFlaggedRequestBy { get; set; }
        public DateTime? UnFlaggedRequestDate { get; set; }
        public string UnFlaggedRequestApprovedBy { get; set; }
        public DateTime? UnFlaggedRequestApprovedDate { get; set; }
        public bool? IsUnFlaggedApproved { get; set; }

        public virtual TaxPayer TaxPayer { get; set; }
    }
}
