/*
 * Records the validation and approval stages of a certificate application, each with a nullable
 * outcome, reviewer, date and comments.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class TccApplicationDto
    {
       
        public bool? IsValidated { get; set; }
        public string ValidatedBy { get; set; }
        public DateTime? ValidatedDate { get; set; }
        public string ValidatorComments { get; set; }
        public bool? IsApproved { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? ApprovedDate { get; set; }
        public string ApprovedComments { get; set; }
    }
}
