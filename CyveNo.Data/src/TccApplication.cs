/*
 * Stores an application for a tax certificate, keyed by TccApplicationId by convention. It holds
 * the taxpayer and period, the validation fields, the approval fields and the approval counters.
 * Individual approval steps are TccApprovalDetail rows that point back through TccApplicationId.
 */
namespace CyveNo.Data
{
    using System;
    using System.Collections.Generic;
    
public class TccApplication
    {
        public TccApplication()
        {
            this.TccApprovalDetails = new HashSet<TccApprovalDetail>();
        }
    
        public long TccApplicationId { get; set; }
        public int MerchantId { get; set; }
        public string ApplicationNo { get; set; }
        public System.DateTime ApplicationDate { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public int TaxYear { get; set; }
        public string PayerName { get; set; }
        public string PayerUtin { get; set; }
        public string RequestedBy { get; set; }
        /// <summary>
        /// A string, so it may be null, and an application can be saved before any certificate
        /// exists. Once TccNo is set, it must match a TaxCertificate key, which EF then exposes
        /// through TaxCertificate.
        /// </summary>
        public string TccNo { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// IsValidated and IsApproved are nullable bools, so each has a third state beside true and
        /// false. Both are separate from the non-nullable IsValid.
        /// </summary>
        public Nullable<bool> IsValidated { get; set; }
        public string ValidatedBy { get; set; }
        public Nullable<System.DateTime> ValidatedDate { get; set; }
        public string ValidatorComments { get; set; }
        public Nullable<bool> IsApproved { get; set; }
        public string ApprovedBy { get; set; }
        public Nullable<System.DateTime> ApprovedDate { get; set; }
        public string ApprovedComments { get; set; }
        public int MaxApprovalCount { get; set; }
        public int ApprovalCount { get; set; }
        public bool IsPushed { get; set; }
        /// <summary>
        /// No navigation is declared for UserId, so it is stored as a plain nullable column.
        /// </summary>
        public Nullable<long> UserId { get; set; }
    
        public virtual FiscalPeriod FiscalPeriod { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
        public virtual TaxCertificate TaxCertificate { get; set; }
        public virtual ICollection<TccApprovalDetail> TccApprovalDetails { get; set; }
    }
}
