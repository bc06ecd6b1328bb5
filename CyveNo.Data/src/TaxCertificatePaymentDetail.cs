/*
 * Stores one payment line on a tax certificate, keyed by TccNo and AssessmentId together. It
 * records the tax year, income, tax paid and receipt for one assessment, and links to
 * TaxCertificate and Assessment through those two keys.
 */
namespace CyveNo.Data
{
    using System;
    public class TaxCertificatePaymentDetail
    {
        public string TccNo { get; set; }
        public long AssessmentId { get; set; }
        public int TaxYear { get; set; }
        public Nullable<decimal> TotalIncome { get; set; }
        public Nullable<decimal> TaxPaid { get; set; }
        public string PaymentReceipt { get; set; }
    
        public virtual Assessment Assessment { get; set; }
        public virtual TaxCertificate TaxCertificate { get; set; }
    }
}
