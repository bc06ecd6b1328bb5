/*
 * Lookup keyed by the string ClassType, which the caller sets because EF does not generate string
 * keys. It starts with empty collections for the business type classes and user relations that
 * reference it.
 */
namespace CyveNo.Data
{
    using System.Collections.Generic;
    
    public class UserClassType
    {
        public UserClassType()
        {
            this.BusinessTypeClasses = new HashSet<BusinessTypeClass>();
            this.PlatformUserRelations = new HashSet<PlatformUserRelation>();
        }
    
        public string ClassType { get; set; }
        public string ClassTypeName { get; set; }
    
        public virtual ICollection<BusinessTypeClass> BusinessTypeClasses { get; set; }
        public virtual ICollection<PlatformUserRelation> PlatformUserRelations { get; set; }
    }
}
