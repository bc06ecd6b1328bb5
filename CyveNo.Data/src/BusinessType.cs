/*
 * A business type by id and name, tied to its business type class through the nullable
 * BusinessClassId.
 */
using System;

namespace CyveNo.Data
{
    public partial class BusinessType
    {
        public int BusinessTypeId { get; set; }
        public string BusinessTypeName { get; set; }
        public Nullable<int> BusinessClassId { get; set; }

        public virtual BusinessTypeClass BusinessTypeClass { get; set; }
    }
}
