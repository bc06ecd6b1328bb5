/*
 * Holds one returns approval record with its type, returns kind, agent reference, optional period,
 * year, batch, approval outcome, approver, date and comments, together with its detail records.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class EmployeeReturnsApproval
    {
        public EmployeeReturnsApproval()
        {
            // Because the detail set starts empty, callers can add details without a null check.
            this.EmployeeReturnsApprovalDetails = new HashSet<EmployeeReturnsApprovalDetail>();
        }

        public int ReturnsApprovalId { get; set; }
        public int ReturnsApprovalTypeId { get; set; }
        public int ReturnsType { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public Nullable<int> PeriodID { get; set; }
        public int Year { get; set; }
        public string BatchId { get; set; }
        public bool ApprovalStatus { get; set; }
        public string ApprovedBy { get; set; }
        /// <summary>
        /// This date is not nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public System.DateTime ApprovalDate { get; set; }
        public string Comments { get; set; }
        public long UserId { get; set; }

        public virtual ICollection<EmployeeReturnsApprovalDetail> EmployeeReturnsApprovalDetails { get; set; }
    }
}
