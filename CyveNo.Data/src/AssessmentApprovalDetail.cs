/*
 * One approval record of an assessment, holding only the approving user's id.
 */
using System;

namespace CyveNo.Data
{
    public partial class AssessmentApprovalDetail
    {
        public long AssessmentApprovalDetailId { get; set; }
        public long UserId { get; set; }
    }
}
