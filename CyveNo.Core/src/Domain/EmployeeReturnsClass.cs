/*
 * Annual returns class, as stored in ReturnsClass: the upload page offers 1 (new return) and 3 (additional return),
 * the same numbers as UploadReturnsTypeEnum.
 */
namespace CyveNo.Core.Domain
{
    public enum EmployeeReturnsClass
    {
        Additional = UploadReturnsTypeEnum.AdditionalReturns,
    }
}
