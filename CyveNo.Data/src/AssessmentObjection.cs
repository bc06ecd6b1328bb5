/*
 * An objection to an assessment: the gross income and tax objected with, its validation and
 * approval state and counts, and who raised it and when, with collections of details and
 * documents.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class AssessmentObjection
    {
        /// <summary>
        /// Both collections start empty, so details and documents can be added before the objection
        /// is saved.
        /// </summary>
        public AssessmentObjection()
        {
            this.AssessmentObjectionDetails = new HashSet<AssessmentObjectionDetail>();
            this.AssessmentObjectionDocuments = new HashSet<AssessmentObjectionDocument>();
        }

        public int ObjectionId { get; set; }
        public long AssessmentId { get; set; }
        public string ObjectionRefNo { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal Tax { get; set; }
        public bool IsValid { get; set; }
        public Nullable<bool> IsValidated { get; set; }
        public Nullable<bool> IsApproved { get; set; }
        public int MaxApprovalCount { get; set; }
        public int ApprovalCount { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }

        public virtual Assessment Assessment { get; set; }
        public virtual ICollection<AssessmentObjectionDetail> AssessmentObjectionDetails { get; set; }
        public virtual ICollection<AssessmentObjectionDocument> AssessmentObjectionDocuments { get; set; }
    }
}
