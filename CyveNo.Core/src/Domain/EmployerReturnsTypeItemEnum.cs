/*
 * Six return item codes. Pension is 3 here, not 11 as in AssessmentIncomeTypeEnum.
 */
namespace CyveNo.Core.Domain
{
    public enum EmployerReturnsTypeItemEnum
    {
        Income = 1,
        BenefitInKind = 2,

        Pension = 3,
        HealthInsurance = 4,
        HousingFund = 5,
        LifeAssurance = 6,
    }
}
