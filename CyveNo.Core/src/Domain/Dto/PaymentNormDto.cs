/*
 * Describes one received payment with the payer's reference, UTIN and name, and how much of it has
 * been used and how much remains.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class PaymentNormDto
    {
        public long PaymentId { get; set; }
        public string PaymentReferenceNumber { get; set; }
        public DateTime PaymentDate { get; set; }
        public string ReceiptNo { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Both figures are stored independently of Amount; nothing here checks that AmountUsed
        /// plus AmountRemaining equals Amount.
        /// </summary>
        public decimal AmountUsed { get; set; }
        public decimal AmountRemaining { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string ReferenceNumber { get; set; }
        public string Utin { get; set; }
        public string Name { get; set; }
        public int MerchantId { get; set; }

    }
}
