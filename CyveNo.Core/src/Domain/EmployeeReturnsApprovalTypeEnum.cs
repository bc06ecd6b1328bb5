/*
 * Two annual-returns step codes: validation is 1 and approval is 2.
 */
namespace CyveNo.Core.Domain
{
    public enum EmployeeReturnsApprovalTypeEnum
    {
        AnnualReturnsValidation = 1,
      
        AnnualReturnsApproval = 2,

        Validation = AnnualReturnsValidation,
        Approval = AnnualReturnsApproval,
    }
}
