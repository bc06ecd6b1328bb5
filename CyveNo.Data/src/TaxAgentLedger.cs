/*
 * Records one ledger line for a tax agent under a merchant, with its reference, narration,
 * optional credit or debit, a balance and a transaction type.
 */
using System;

namespace CyveNo.Data
{
    public partial class TaxAgentLedger
    {
        public long LedgerId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string ReferenceNo { get; set; }
        public string Narration { get; set; }
        /// <summary>
        /// Credit and Debit may each be null while Balance cannot; nothing here ties Balance to
        /// them arithmetically.
        /// </summary>
        public Nullable<decimal> Credit { get; set; }
        public Nullable<decimal> Debit { get; set; }
        public decimal Balance { get; set; }
        public int LedgerTransTypeId { get; set; }
        public string Remarks { get; set; }
        public int MerchantId { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }

        public virtual LedgerTransType LedgerTransType { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual TaxAgent TaxAgent { get; set; }
    }
}
