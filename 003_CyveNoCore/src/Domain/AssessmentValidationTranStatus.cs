/*
 * Three stages numbered from zero, so an unset value reads as View.
 */
namespace CyveNo.Core.Domain
{
    public enum AssessmentValidationTranStatus
    {
        View = 0,
        Validation = 1,
        Approval = 2
    }
}
