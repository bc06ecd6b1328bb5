/*
 * Lookup row pairing an employer returns type id with its name.
 */
using System;

namespace CyveNo.Data
{
    public partial class EmployerReturnsType
    {
        public int ReturnsTypeId { get; set; }
        public string ReturnsTypeName { get; set; }
    }
}
