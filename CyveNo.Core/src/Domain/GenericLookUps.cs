/*
 * Holds the lookup lists offered on income tax return forms and the row models those forms fill
 * in: income lines with amounts, lines with tax deducted, business income, and children and
 * dependant allowances.
 */
using GalriNo.Utilities;
using System.Collections.Generic;

namespace CyveNo.Core.Domain
{
    public class GenericLookUps
    {
        public List<TaxReturnsBusinessIncomeViewModel> BusinessIncome { get; set; }
        public List<TaxReturnsIncomeAmountViewModel> EmploymentIncome { get; set; }
        public List<TaxReturnsIncomeAmountViewModel> NonTaxableIncome { get; set; }
        public List<TaxReturnsIncomeTaxDeductedViewModel> IncomeWithDeduction { get; set; }
        public List<TaxReturnsIncomeAmountViewModel> OtherIncome { get; set; }
        /// <summary>
        /// NameValue&lt;int&gt; pairs pair a display name with an integer key; the disability,
        /// dependency and equipment lists use this simpler shape rather than amount rows.
        /// </summary>
        public List<NameValue<int>> NatureOfDisability { get; set; }

        public List<NameValue<int>> RelativeDependencyNature { get; set; }
        public List<NameValue<int>> SpecialEquipment { get; set; }

        public List<TaxReturnsIncomeAmountViewModel> LifeAssurance { get; set; }
    }

    public class TaxReturnsIncomeAmountViewModel
    {
        public int ReturnsId { get; set; }
        public string ReturnsName { get; set; }
        public decimal Amount { get; set; }
        public int ReturnsTypeId { get; set; }
    }

    /// <summary>
    /// Inherits ReturnsId, ReturnsName, Amount and ReturnsTypeId, so any list of amount rows can
    /// also hold these and add the tax already deducted.
    /// </summary>
    public class TaxReturnsIncomeTaxDeductedViewModel : TaxReturnsIncomeAmountViewModel
    {        
        public decimal AmountDeducted { get; set; }
    }

    public class TaxReturnsBusinessIncomeViewModel
    {   
        public string BusinessName { get; set; }
        /// <summary>
        /// Non-nullable, so an unset date reads as DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime CommencedDate { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal Amount { get; set; }
        public string IncomeSource { get; set; }
        public string IncomeSourceName { get; set; }
        public string BusinessTypeId { get; set; }
        public string BusinessTypeName { get; set; }

        /// <summary>
        /// Business or LandSourceSectionCode
        /// </summary>
        public string IncomeSourceType { get; set; }
        public decimal Withholding { get; set; }
    }

    public class TaxReturnsChildrenAllowanceViewModel
    {        
        public string ChildName { get; set; }
        /// <summary>
        /// Non-nullable here, whereas TaxPayerReturnsChildrenAllowanceInfo.BirthDate is nullable,
        /// so a missing date becomes DateTime.MinValue when copied across.
        /// </summary>
        public System.DateTime BirthDate { get; set; }
        public string SchoolVocation { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public decimal Amount { get; set; }
       
    }

    public class TaxReturnsDependentAllowanceViewModel
    {        
        public string Name { get; set; }
        public string PhoneNo { get; set; }
        public int Nature { get; set; }
        /// <summary>
        /// A plain cast with no range check: an int with no matching DependencyNatureEnum member
        /// still casts and carries that raw number.
        /// </summary>
        public DependencyNatureEnum GetNature => (DependencyNatureEnum)Nature;
        public decimal Income { get; set; }
        public decimal AmountSpent { get; set; }
      
    }
}
