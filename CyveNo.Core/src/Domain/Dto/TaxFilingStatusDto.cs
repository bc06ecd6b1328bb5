/*
 * Carries an assessment's filing, validation and approval dates with a status code and message, or
 * the three dates alone.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class TaxFilingStatusInfo
    {
        public long AssessmentId { get; set; }
        /// <summary>
        /// These dates are non-nullable, so an unset step reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime FiledDate { get; set; }
        public DateTime ValidatedDate { get; set; }
        public DateTime ApprovedDate { get; set; }
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }


    public class TaxFilingStatusDto
    {
        public DateTime FiledDate { get; set; }
        public DateTime ValidatedDate { get; set; }
        public DateTime ApprovedDate { get; set; }
    }
}
