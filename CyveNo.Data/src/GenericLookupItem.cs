/*
 * One coded entry in a generic lookup list, carrying its list's LookupTypeId and its own
 * LookupItemCode. It is linked to the dependent relative items that use it.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class GenericLookupItem
    {
        public GenericLookupItem()
        {
            PayerReturnsDependentRelativeItems = new HashSet<PayerReturnsDependentRelativeItem>();
        }

        public int LookupTypeId { get; set; }
        public int LookupItemCode { get; set; }
        public string LookupItemName { get; set; }

        public virtual ICollection<PayerReturnsDependentRelativeItem> PayerReturnsDependentRelativeItems { get; set; }
        public virtual GenericLookupType GenericLookupType { get; set; }
    }
}
