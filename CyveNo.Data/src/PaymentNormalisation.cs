/*
 * Stores one received payment for a merchant, with its reference, date, payer details, receipt
 * number, revenue code and name, and how much of it has been used.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class PaymentNormalisation
    {
        /// <summary>
        /// Starts the log collection empty so entries can be added without a null check.
        /// </summary>
        public PaymentNormalisation()
        {
            this.TaxPaymentAssessmentLogs = new HashSet<TaxPaymentAssessmentLog>();
        }

        public long PaymentId { get; set; }
        public int MerchantId { get; set; }
        public string PaymentReferenceNumber { get; set; }
        public System.DateTime PaymentDate { get; set; }
        public string PayerName { get; set; }
        public string PayerUtin { get; set; }
        public string ReceiptNo { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountUsed { get; set; }
        /// <summary>
        /// Amount, AmountUsed and AmountRemaining are stored separately. Nothing here derives one
        /// from the others, and only AmountRemaining can be null.
        /// </summary>
        public Nullable<decimal> AmountRemaining { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxPayerReferenceNumber { get; set; }

        public virtual Merchant Merchant { get; set; }
        public virtual TaxAgent TaxAgent { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
        public virtual ICollection<TaxPaymentAssessmentLog> TaxPaymentAssessmentLogs { get; set; }
    }
}
