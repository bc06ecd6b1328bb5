/*
 * A business type class by id, name and class type.
 */
using System;

namespace CyveNo.Data
{
    public partial class BusinessTypeClass
    {
        public int BusinessClassId { get; set; }
        public string BusinessClassName { get; set; }
        public string ClassType { get; set; }
    }
}
