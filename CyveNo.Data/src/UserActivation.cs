/*
 * Stores an activation code issued to a user relation for one activation type. It holds issue and
 * expiry dates, use tracking and an invalidation flag; UserRelationId and ActivationTypeId are its
 * required links.
 */
namespace CyveNo.Data
{
    using System;
    
public class UserActivation
    {
        public long ActivationId { get; set; }
        public string ActivationCode { get; set; }
        public System.DateTime IssuedDate { get; set; }
        /// <summary>
        /// Nothing in this class ties ExpiryDate to IssuedDate, or IsUsed to UsedDate.
        /// </summary>
        public System.DateTime ExpiryDate { get; set; }
        public string EmailAddress { get; set; }
        public bool IsUsed { get; set; }
        public string UsedBy { get; set; }
        public Nullable<System.DateTime> UsedDate { get; set; }
        public long UserRelationId { get; set; }
        public int ActivationTypeId { get; set; }
        public bool IsInvalidated { get; set; }
    
        public virtual PlatformUserRelation PlatformUserRelation { get; set; }
        public virtual UserActivationType UserActivationType { get; set; }
    }
}
