/*
 * Records one approval step on a TCC application. It stores the outcome, the approver's name and
 * date, comments, an approval type and the PlatformUser who acted.
 */
namespace CyveNo.Data
{
    using System;
    using System.Collections.Generic;
    
    public class TccApprovalDetail
    {
        public TccApprovalDetail()
        {
            this.TccReversals = new HashSet<TccReversal>();
        }
    
        public long TccApprovalDetailId { get; set; }
        public int MerchantId { get; set; }
        public long TccApplicationId { get; set; }
        public bool ApprovalStatus { get; set; }
        public string ApprovedBy { get; set; }
        public System.DateTime ApprovedDate { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Non-nullable, so every step must reference an existing PlatformUser through that
        /// entity's UserId key.
        /// </summary>
        public long UserId { get; set; }
        public int ApprovalType { get; set; }
        public string ItemRefNo { get; set; }
    
        public virtual Merchant Merchant { get; set; }
        public virtual PlatformUser PlatformUser { get; set; }
        public virtual TccApplication TccApplication { get; set; }
        /// <summary>
        /// TccApprovalDetail and TccReversal each hold a collection of the other and neither has a
        /// foreign key, so by convention EF maps them as many-to-many through a join table.
        /// </summary>
        public virtual ICollection<TccReversal> TccReversals { get; set; }
    }
}
