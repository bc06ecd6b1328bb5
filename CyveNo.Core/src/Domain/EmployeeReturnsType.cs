/*
 * Employer returns kinds, as stored in ReturnsType (ids of EmployerReturnsTypes: 1 Annual Returns, 2 Monthly Returns).
 */
namespace CyveNo.Core.Domain
{
    public enum EmployeeReturnsType
    {
        Annual = 1,
        Monthly = 2,
    }
}
