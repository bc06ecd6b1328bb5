/*
 * Links one record, by its string RecordId, to an approval identified by ReturnsApprovalId.
 */
using System;

namespace CyveNo.Data
{
    public partial class EmployeeReturnsApprovalDetail
    {
        public long ReturnsApprovalDetailId { get; set; }
        public int ReturnsApprovalId { get; set; }
        public string RecordId { get; set; }
    }
}
