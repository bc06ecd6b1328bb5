/*
 * Data carriers for objections to an assessment. AssessmentObjectionDto is the objection as filed.
 * AssessmentObjectionViewModel is the listed objection with its approval counts, and its details
 * subclass adds per-approver entries and document paths. AssessmentObjecttionDetailsApprovalDto
 * carries one approver's decision together with the user role.
 */
using System; 
using System.Collections.Generic; 

using CyveNo.Core.Extensions;

using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
    public class AssessmentObjectionDto
    {
        public string TaxPayerReferenceNumber { get; set; }
        public string Comments { get; set; }
        public bool Status { get; set; }
        public decimal Income { get; set; }
        public long AssessmentId { get; set; }
        public string AssessmentNo { get; set; }
    }

    public class AssessmentObjectionViewModel
    {
        public int ObjectionId { get; set; }
        public string PayerUtin { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string PayerName { get; set; }
        public string AssessmentNo { get; set; }
        public long AssessmentId { get; set; }
        public string ObjectionRefNo { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal Tax { get; set; }
        public bool IsValid { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// Both counts are plain stored numbers; nothing in this class ties ApprovalCount to
        /// MaxApprovalCount.
        /// </summary>
        public long MaxApprovalCount { get; set; }
        public long ApprovalCount { get; set; }
    }

    public class AssessmentObjectionDetailsViewModel : AssessmentObjectionViewModel
    {
        /// <summary>
        /// Typed as IEnumerable, so a deferred query assigned here runs again on each enumeration.
        /// </summary>
        public IEnumerable<AssessmentObjectionDetailsDto> ObjectionDetails { get; set; }
        public List<string> DocumentPaths { get; set; }
    }

    public class AssessmentObjectionDetailsDto
    {
        public int ObjectionDetailId { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal Tax { get; set; }
        public bool ApprovalStatus { get; set; }
        public string ApprovedBy { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an entry with no approval date set holds DateTime.MinValue.
        /// </summary>
        public DateTime ApprovedDate { get; set; }
        public string ApprovedComment { get; set; }
        public long UserId { get; set; }
        public long MaxApprovalCount { get; set; }
        public long ApprovalCount { get; set; }
    }

    public class AssessmentObjecttionDetailsApprovalDto
    {
        public string ObjectionRefNo { get; set; }
        public long AssessmentId { get; set; }
        public int ObjectionId { get; set; }
        public string ReferenceNumber { get; set; }
        public decimal GrossIncome { get; set; }
        public string Comments { get; set; }
        public bool Status { get; set; }
        public bool IsApproval { get; set; }
        public int UserRole { get; set; }
        /// <summary>
        /// Casts UserRole to AppUserRoleEnum on each read, with no check that the number is a named
        /// member.
        /// </summary>
        public AppUserRoleEnum GetUserRoleEnum => (AppUserRoleEnum)UserRole;
    }
}
