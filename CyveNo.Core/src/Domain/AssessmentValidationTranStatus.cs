/*
 * Three stages numbered from zero, so an unset value reads as View.
 */
namespace CyveNo.Core.Domain
{
    public enum AssessmentValidationTranStatus
    {
        View = 0,
        Validation = 1,
        Approval = 2,

        ValidateAssessAssessment = Validation,
        NewValidation = Validation,
        AssessmentAuthorization = Validation,
        NewReturnFiling = Validation,
        ApprovalAssessment = Approval,
        NewApproval = Approval,
        Approved = Approval,

        None = 3,
        Validated = 4,
        Assessments = 5,
        Dispute = 6
    }
}
