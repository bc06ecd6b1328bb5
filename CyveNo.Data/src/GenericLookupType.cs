/*
 * Names one generic lookup list and holds its items, which carry the same LookupTypeId. The
 * constructor starts that set empty.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class GenericLookupType
    {
        public GenericLookupType()
        {
            GenericLookupItems = new HashSet<GenericLookupItem>();
        }

        public int LookupTypeId { get; set; }
        public string LookupTypeName { get; set; }

        public virtual ICollection<GenericLookupItem> GenericLookupItems { get; set; }
    }
}
