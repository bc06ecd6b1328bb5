/*
 * Twelve assessment item codes, 1 to 12. Blank lines group them into income kinds (1-6),
 * dependants (7-8) and insurance, pension and housing items (9-12).
 */
namespace CyveNo.Core.Domain
{
    public enum AssessmentIncomeTypeEnum
    {
        BusinessIncome = 1,
        EmploymentIncome = 2,
        NonTaxableIncome = 3,
        IncomeWithDeduction = 4,
        OtherIncome = 5,
        OtherSources = 6,

        ChildrenAllowance = 7,
        DependentRelative = 8,

        LifeAssurance = 9,
        HealthInsurance = 10,
        Pension = 11,
        HousingFund = 12,

        /// <summary>
        /// Every name from here on reuses a value above and adds no new code, so turning such a
        /// value back into a name may give either the alias or the original member.
        /// </summary>
        Business = BusinessIncome,
        Employment = EmploymentIncome,
        NonTaxable = NonTaxableIncome,
        IncomeWithTax = IncomeWithDeduction,
        /// <summary>
        /// NonTaxableIncomeWithDeductions is 4 through IncomeWithDeduction, not 3 like NonTaxable.
        /// </summary>
        NonTaxableIncomeWithDeductions = IncomeWithDeduction,
        Deduction = IncomeWithDeduction,
        /// <summary>
        /// Other is 5, and no alias points to OtherSources (6).
        /// </summary>
        Other = OtherIncome,
        DependantRelativeExpense = DependentRelative,
        MedicalInsurance = HealthInsurance,
        Health = HealthInsurance,
        PensionFund = Pension,
        PensionScheme = Pension,
        Housing = HousingFund
    }
}
