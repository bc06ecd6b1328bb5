/*
 * Stores an issued tax certificate, keyed by TccNo. The taxpayer's name, address, business and
 * income source are held as plain text, next to foreign keys to the merchant, fiscal period,
 * revenue office, taxpayer and signatory. Payment details, applications and reversals point back
 * at it through TccNo.
 */
namespace CyveNo.Data
{
    using System;
    using System.Collections.Generic;
    
public class TaxCertificate
    {
        /// <summary>
        /// Collections start as empty HashSets, so payment details, applications or reversals can
        /// be added to a new certificate before it is saved.
        /// </summary>
        public TaxCertificate()
        {
            this.TaxCertificatePaymentDetails = new HashSet<TaxCertificatePaymentDetail>();
            this.TccApplications = new HashSet<TccApplication>();
            this.TccReversals = new HashSet<TccReversal>();
        }
    
        /// <summary>
        /// This is a database identity, not the key: it is filled in after SaveChanges, whereas
        /// TccNo must be set beforehand.
        /// </summary>
        public long TccId { get; set; }
        public int MerchantId { get; set; }
        public string TccNo { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public int TaxYear { get; set; }
        public Nullable<int> AssessmentYear { get; set; }
        public string Utin { get; set; }
        public string CourtesyTitle { get; set; }
        public string Lastname { get; set; }
        public string Firstname { get; set; }
        public string Othernames { get; set; }
        public string Address { get; set; }
        public string BusinessName { get; set; }
        public long RevenueOfficeId { get; set; }
        public string ProcessingStation { get; set; }
        public string IncomeSource { get; set; }
        public System.DateTime IssuedDate { get; set; }
        public System.DateTime ExpiryDate { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<bool> IsApproved { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Nullable, so the signatory link is optional. EF matches it by name to
        /// TaxCertificateSignatory's SignatoryId key.
        /// </summary>
        public Nullable<int> SignatoryId { get; set; }
        public bool IsDownloadToOldCyveNo { get; set; }
        public Nullable<int> IncomeSourceClassifyId { get; set; }
        public bool IsDownloadedToPDMS { get; set; }
        public bool IsMailSent { get; set; }
    
        public virtual FiscalPeriod FiscalPeriod { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual RevenueOffice RevenueOffice { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
        public virtual ICollection<TaxCertificatePaymentDetail> TaxCertificatePaymentDetails { get; set; }
        public virtual ICollection<TccApplication> TccApplications { get; set; }
        public virtual ICollection<TccReversal> TccReversals { get; set; }
        public virtual TaxCertificateSignatory TaxCertificateSignatory { get; set; }
    }
}
