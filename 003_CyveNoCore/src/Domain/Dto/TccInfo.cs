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
    }
}
