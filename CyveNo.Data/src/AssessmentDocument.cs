/*
 * A document path filed against an assessment for one income type.
 */
using System;

namespace CyveNo.Data
{
    public partial class AssessmentDocument
    {
        public long AssessmentDocumentId { get; set; }
        public long AssessmentId { get; set; }
        public int IncomeTypeId { get; set; }
        public string DocumentPath { get; set; }
    }
}
