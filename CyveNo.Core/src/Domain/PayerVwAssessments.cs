/*
 * A payer's assessments for one period, together with the payments mapped against them.
 * PayerVwAssessments holds the payer keys and two sequences. The first is assessment summaries in
 * the nested PayerAssessDetails type. The second is AssessmentPaymentMapping entries, each listing
 * its AssessmentPaymentDetails. PayerAssessmentDetails is a separate summary type that
 * AssessmentDisplayView builds on.
 */
using System;
using System.Collections.Generic; 
using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
    public class PayerVwAssessments
    {
        /// <summary>
        /// Both sequences start as empty lists, so a payer with no assessments enumerates without a
        /// null check unless null is assigned later.
        /// </summary>
        public PayerVwAssessments()
        {
            Assessments = new List<PayerAssessDetails>();
            AssessmentPaymentMappings = new List<AssessmentPaymentMapping>();
        }
		
		public int MerchantId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string Utin { get; set; }
        public int PeriodId { get; set; }
        public int TaxYear { get; set; }

        /// <summary>
        /// Exposed as IEnumerable, so callers replace the sequence rather than add to it through
        /// this property.
        /// </summary>
        public IEnumerable<PayerAssessDetails> Assessments { get; set; }
        public IEnumerable<AssessmentPaymentMapping> AssessmentPaymentMappings { get; set; }

        /// <summary>
        /// Nested, so outside code names it PayerVwAssessments.PayerAssessDetails. It lacks the
        /// TotalIncome and reference number that PayerAssessmentDetails has.
        /// </summary>
        public class PayerAssessDetails
        {
            public long AssessmentId { get; set; }
            public string AssessmentNo { get; set; }
            public int TaxYear { get; set; }
            public decimal AssessmentAmount { get; set; }
            public decimal GrossIncome { get; set; }
            public string PaymentReceipt { get; set; }
        }
    }

    public class PayerAssessmentDetails
    {
        public long AssessmentId { get; set; }
        public string AssessmentNo { get; set; }
        public int TaxYear { get; set; }
        public decimal AssessmentAmount { get; set; }
        /// <summary>
        /// Nullable while GrossIncome is not, so a missing total stays null instead of reading as
        /// zero.
        /// </summary>
        public decimal? TotalIncome { get; set; }
        public decimal GrossIncome { get; set; }
        public string PaymentReceipt { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
    }

    public class AssessmentPaymentMapping
    {
        public AssessmentPaymentMapping()
        {
            // Starts empty, so an assessment with no payments has an empty list rather than null.
            PaymentDetails = new List<AssessmentPaymentDetails>();
        }

        public long AssessmentId { get; set; }
        public string AssessmentNo { get; set; }
        public int TaxYear { get; set; }
        public decimal AssessmentAmount { get; set; }
        public List<AssessmentPaymentDetails> PaymentDetails { get; set; }
    }

    public class AssessmentPaymentDetails
    {
        public long PaymentId { get; set; }
        public string PaymentRefNumber { get; set; }
        public decimal AssessmentAmount { get; set; }
        public decimal AssessmentBalance { get; set; }
        public decimal PaymentAmount { get; set; }
        public decimal PaymentBalance { get; set; }
        public int SequenceNo { get; set; }
        public string ReceiptNo { get; set; }
        public long AssessmentId { get; set; }
        public string AssessmentNo { get; set; }
        public decimal AssessmentLiability { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal AmountUsed { get; set; }
        /// <summary>
        /// Nullable, so null means no application id is linked to this payment.
        /// </summary>
        public long? TccApplicationId { get; set; }
        public bool IsReusable { get; set; }
        public bool IsReversed { get; set; }
        public bool TccIsApproved { get; set; }
        public int TaxYear { get; set; }
        public bool IsPaymentNormalised { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
