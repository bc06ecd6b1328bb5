/*
 * Records one ledger entry for a tax payer reference under a merchant and a transaction type. It
 * holds optional credit and debit amounts, a required balance, narration, remarks and the creator.
 */
using System;

namespace CyveNo.Data
{
    public partial class GeneralLedger
    {
        public long LedgerId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string ReferenceNo { get; set; }
        public string Narration { get; set; }
        /// <summary>
        /// Credit and Debit are nullable, so a row may carry either, both or neither. Balance is
        /// non-nullable and reads as 0 when never set.
        /// </summary>
        public decimal? Credit { get; set; }
        public decimal? Debit { get; set; }
        public decimal Balance { get; set; }
        public int LedgerTransTypeId { get; set; }
        public string Remarks { get; set; }
        public int MerchantId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }

        public virtual LedgerTransType LedgerTransType { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
    }
}
