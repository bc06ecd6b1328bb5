/*
 * Lookup of activation types, keyed by ActivationTypeId, through which both platform users and
 * user activations can be reached. Both collections start empty on a new instance.
 */
namespace CyveNo.Data
{
    using System.Collections.Generic;
    
public class UserActivationType
    {
        public UserActivationType()
        {
            this.PlatformUsers = new HashSet<PlatformUser>();
            this.UserActivations = new HashSet<UserActivation>();
        }
    
        public int ActivationTypeId { get; set; }
        public string ActivationTypeName { get; set; }
    
        public virtual ICollection<PlatformUser> PlatformUsers { get; set; }
        public virtual ICollection<UserActivation> UserActivations { get; set; }
    }
}
