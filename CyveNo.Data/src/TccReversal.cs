/*
 * Stores a request to reverse a tax certificate, identified by TccNo and the taxpayer's reference
 * number. It holds validation and approval flags, approval counters and an IsDeleted flag. Its
 * approval steps are reached through TccApprovalDetails.
 */
namespace CyveNo.Data
{
    using System;
    using System.Collections.Generic;
    
public class TccReversal
    {
        public TccReversal()
        {
            this.TccApprovalDetails = new HashSet<TccApprovalDetail>();
        }
    
        public long TccReversalId { get; set; }
        public int MerchantId { get; set; }
        /// <summary>
        /// Links the reversal to a certificate through TaxCertificate's key. As a string it may be
        /// null, and TaxCertificate is then null as well.
        /// </summary>
        public string TccNo { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string ItemRefNo { get; set; }
        public Nullable<bool> IsValidated { get; set; }
        public Nullable<bool> IsApproved { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public int MaxApprovalCount { get; set; }
        public int ApprovalCount { get; set; }
        public bool IsDeleted { get; set; }
    
        public virtual Merchant Merchant { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
        public virtual TaxCertificate TaxCertificate { get; set; }
        public virtual ICollection<TccApprovalDetail> TccApprovalDetails { get; set; }
    }
}
