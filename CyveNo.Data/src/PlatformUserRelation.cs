/*
 * Links a class type, tax payer and tax agent reference numbers and an optional user id, and
 * collects the activation records for that link.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class PlatformUserRelation
    {
        public PlatformUserRelation()
        {
            this.UserActivations = new HashSet<UserActivation>();
        }

        public long UserRelationId { get; set; }
        public string ClassType { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        /// <summary>
        /// UserId may be null; it is stored apart from the PlatformUser reference.
        /// </summary>
        public long? UserId { get; set; }

        public virtual UserClassType UserClassType { get; set; }
        public virtual PlatformUser PlatformUser { get; set; }
        public virtual ICollection<UserActivation> UserActivations { get; set; }
        public virtual TaxAgent TaxAgent { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
    }
}
