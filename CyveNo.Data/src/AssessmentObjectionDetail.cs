/*
 * One approval step on an objection: the gross income and tax, whether it was approved, and the
 * approver's name, user id, date and comment.
 */
using System;

namespace CyveNo.Data
{
    public partial class AssessmentObjectionDetail
    {
        public long AssessmentObjectionDetailId { get; set; }
        public int ObjectionId { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal Tax { get; set; }
        public bool ApprovalStatus { get; set; }
        public string ApprovedBy { get; set; }
        public System.DateTime ApprovedDate { get; set; }
        public string ApprovedComment { get; set; }
        public long UserId { get; set; }
    }
}
