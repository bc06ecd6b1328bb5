/*
 * Records one log row that links a payment (PaymentId, to PaymentNormalisation) to an assessment
 * (AssessmentId) within a TaxPaymentAssessment batch. It stores amounts and balances for both
 * sides, a sequence number and TCC flags.
 */
namespace CyveNo.Data
{
    using System;

    public class TaxPaymentAssessmentLog 
    {
        public long PaymentAssessmentLogId { get; set; }
        public long PaymentAssesmentId { get; set; }
        public long PaymentId { get; set; }
        public long AssessmentId { get; set; }
        public string AssessmentNo { get; set; }
        public decimal AssessmentAmount { get; set; }
        public decimal AssessmentBalance { get; set; }
        public decimal PaymentAmount { get; set; }
        public decimal PaymentBalance { get; set; }
        public int SequenceNo { get; set; }
        public bool IsPaymentNormalised { get; set; }
        /// <summary>
        /// There is no navigation property for this id, so it is a plain nullable column and not a
        /// mapped link to TccApplication.
        /// </summary>
        public Nullable<long> TccApplicationId { get; set; }
        public bool TccReversed { get; set; }
    
        public virtual Assessment Assessment { get; set; }
        public virtual PaymentNormalisation PaymentNormalisation { get; set; }
        public virtual TaxPaymentAssessment TaxPaymentAssessment { get; set; }
    }
}
