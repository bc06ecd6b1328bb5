/*
 * Five return types. Values 1 to 4 match AssessmentIncomeTypeEnum numbers, but LifeAssurance is 5
 * here and 9 there.
 */
namespace CyveNo.Core.Domain
{
    public enum TaxReturnsTypeEnum
    {
        BusinessIncome = 1,
        EmploymentIncome = 2,
        NonTaxableIncome = 3,
        IncomeWithTaxDeduction = 4,
        LifeAssurance = 5
    }
}
