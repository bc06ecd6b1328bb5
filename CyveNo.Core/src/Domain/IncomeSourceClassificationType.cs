/*
 * Ten income source classification kinds numbered 1 to 10. Zero matches none of them.
 */
namespace CyveNo.Core.Domain
{
    public enum IncomeSourceClassificationType
    {
        Business = 1,
        Employment = 2,
        Pension = 3,
        Student = 4,
        NotResident = 5,
        Unemployed = 6,
        DualEmployment = 7, //Business + Employment
        DualIncome = DualEmployment,
        FreeLance = 8,
        Corporate = 9,
        LimitedLiability = 10,
    }
}
