/*
 * Holds one year's income, tax, receipt number and certificate number for a transaction; income
 * and tax may be null.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class TccInfo
    {
        public int Year { get; set; }
        public decimal? Income { get; set; }
        public decimal? Tax { get; set; }
        public string ReceiptNo { get; set; }
        public Guid TransactionId { get; set; }
        public string TccNo { get; set; }
        public string Id { get; set; }
        public string PayerName { get; set; }
        public string PayerUtin { get; set; }
        public string TaxPayerReferenceNo { get; set; }
        public string TaxAgentPayerId { get; set; }
        public string TaxAgentUtin { get; set; }
        public string TaxAgentName { get; set; }
        public int? TaxYear { get; set; }
        public string Description { get; set; }
    }
}
