using System;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Data.Entity
{
    /// <summary>
    /// A posting to a tax payer's general ledger, before it is written.
    /// </summary>
    public class GeneralLedgerDto
    {
        public int MerchantId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string ReferenceNo { get; set; }
        public string Narration { get; set; }
        public decimal Amount { get; set; }
        public LedgerType LedgerType { get; set; }
        public string Remarks { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    /// <summary>
    /// A posting to a tax agent's ledger, before it is written.
    /// </summary>
    public class TaxAgentLedgerDto
    {
        public int MerchantId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string ReferenceNo { get; set; }
        public string Narration { get; set; }
        public decimal Amount { get; set; }
        public LedgerType LedgerType { get; set; }
        public string Remarks { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
