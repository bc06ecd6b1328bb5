/*
 * Shapes assessment objection results: a summary holding the total count, and a list of detail
 * rows that each name an assessment, an objection, a gross income and a tax amount.
 */
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class AssessmentObjectionTotalCountDto
    {
        public int TotalCount { get; set; }
    }

    public class AssessmentObjectionDetailsDto1
    {
        public long AssessmentId { get; set; }
        public int ObjectionId { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal Tax { get; set; }
    }

    /// <summary>
    /// Flattens the total count and one detail row into a single row shape, so TotalCount repeats
    /// on every row.
    /// </summary>
    public class AssessmentObjectionInfo
    {
        public int TotalCount { get; set; }
        public long AssessmentId { get; set; }
        public int ObjectionId { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal Tax { get; set; }
    }

    public class AssessmentObjectionSummaryAndDetailsDto
    {
        public AssessmentObjectionTotalCountDto Summary { get; set; }
        public List<AssessmentObjectionDetailsDto1> Details { get; set; }
    }
}
