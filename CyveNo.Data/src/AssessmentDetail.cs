/*
 * One income line of an assessment: its type, period, year, amount and comment, with the role and
 * user that entered it.
 */
using System;
using CyveNo.Core.Domain;

namespace CyveNo.Data
{
    public partial class AssessmentDetail
    {
        public long AssessmentDetailId { get; set; }
        public long AssessmentId { get; set; }
        public int IncomeTypeId { get; set; }
        public int PeriodID { get; set; }
        public int AssessmentYear { get; set; }
        public decimal Amount { get; set; }
        public string Comments { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public bool ItemStatus { get; set; }
        public int UserRoleType { get; set; }
        public long? UserId { get; set; }

        /// <summary>
        /// Both enum views are plain casts of the stored ints, so an id with no named member still
        /// yields an enum value instead of failing.
        /// </summary>
        public AssessmentIncomeTypeEnum IncomeTypeEnum => (AssessmentIncomeTypeEnum)IncomeTypeId;
        public AssessmentUserRoleTypeEnum RoleTypeEnum => (AssessmentUserRoleTypeEnum)UserRoleType;
    }
}
