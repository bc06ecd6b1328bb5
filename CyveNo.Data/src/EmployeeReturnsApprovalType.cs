/*
 * Lookup row pairing a returns approval type id with its name.
 */
using System;

namespace CyveNo.Data
{
    public partial class EmployeeReturnsApprovalType
    {
        public int ReturnsApprovalTypeId { get; set; }
        public string ReturnsApprovalTypeName { get; set; }
    }
}
