/*
 * Header for a batch of payment-to-assessment log rows belonging to one taxpayer and fiscal
 * period. It carries a batch number and reversal fields, and its log rows reference it through
 * PaymentAssesmentId.
 */
namespace CyveNo.Data
{
    using System;
    using System.Collections.Generic;
    
public class TaxPaymentAssessment
    {
        public TaxPaymentAssessment()
        {
            this.TaxPaymentAssessmentLogs = new HashSet<TaxPaymentAssessmentLog>();
        }
    
        public long PaymentAssesmentId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public int TaxYear { get; set; }
        public string BatchNumber { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        /// <summary>
        /// IsReversed is not nullable while ReversedDate is, so a row can be saved without a
        /// reversal date.
        /// </summary>
        public bool IsReversed { get; set; }
        public string ReversedBy { get; set; }
        public Nullable<System.DateTime> ReversedDate { get; set; }
    
        public virtual FiscalPeriod FiscalPeriod { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
        public virtual ICollection<TaxPaymentAssessmentLog> TaxPaymentAssessmentLogs { get; set; }
    }
}
