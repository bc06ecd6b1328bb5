/*
 * Tracks approval for one assessment with creator, creation time, an approval flag, comments and
 * an int status; an unset CreatedDate is DateTime.MinValue.
 */
using System;

namespace CyveNo.Data
{
    public partial class PayerReturnsIncomeWithDeductionRelation
    {
        public long IncomeWithDeductionRelationId { get; set; }
        public long AssessmentId { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public bool IsApproved { get; set; }
        public string Comments { get; set; }
        public int TranStatus { get; set; }

        public virtual Assessment Assessment { get; set; }
    }
}
