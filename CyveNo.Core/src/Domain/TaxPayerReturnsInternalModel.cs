/*
 * Holds the sub-records of a return: employment with its income lines, children, dependant
 * relatives, disability, life assurance, insurance and pension. TaxPayerIncomeTaxReturnsViewModel
 * and DirectTaxPayerIncomeTaxReturnsViewModel hold these records in lists or single fields.
 */
using GalriNo.Utilities;
using System;
using System.Collections.Generic;

namespace CyveNo.Core.Domain
{

    public class TaxPayerReturnsEmploymentInfo
    {
        public String Name { get; set; }
        public DateTime? EmploymentDate { get; set; }
        public String Designation { get; set; }
        public DateTime? PromotionDate { get; set; }
        /// <summary>
        /// Not created in this class, so it is null until set.
        /// </summary>
        public List<TaxReturnsIncomeAmountViewModel> EmploymentIncomeSource { get; set; }

    }
    public class TaxPayerReturnsChildrenAllowanceInfo
    {
        public string ChildName { get; set; }
        /// <summary>
        /// Nullable, unlike BirthDate in TaxReturnsChildrenAllowanceViewModel.
        /// </summary>
        public DateTime? BirthDate { get; set; }
        public string SchoolVocation { get; set; }
        public string CountryCode { get; set; }
        public decimal Amount { get; set; }

    }

    public class TaxPayerReturnsDependentRelativeInfo
    {
        public String Name { get; set; }
        public String PhoneNo { get; set; }
        /// <summary>
        /// A raw int with no enum accessor, unlike TaxReturnsDependentAllowanceViewModel.GetNature.
        /// </summary>
        public int Nature { get; set; }
        public decimal Income { get; set; }
        public decimal AmountSpent { get; set; }
    }
    public class TaxPayerReturnsSpecialDisabilityInfo
    {
        public bool IsDisabled { get; set; }
        public NameValue Nature { get; set; }
        public NameValue Equipment { get; set; }
    }

    public class TaxPayerReturnsLifeAssuranceInfo
    {
        public bool IsInsured { get; set; }
        public NameValue InsuredPerson { get; set; }
        /// <summary>
        /// Computed on each read: true only when InsuredPerson is set and its Value is exactly "SF"
        /// (case-sensitive), so "sf" or a null InsuredPerson gives false.
        /// </summary>
        public bool IsSelfInsured => InsuredPerson != null && InsuredPerson.Value == "SF";
        public String InsuranceName { get; set; }
        public String PolicyNo { get; set; }
        public decimal SumInsured { get; set; }
        public DateTime? MaturityDate { get; set; }
        /// <summary>
        /// Not created in this class; it stays null even though the view models create the
        /// surrounding object.
        /// </summary>
        public List<TaxReturnsIncomeAmountViewModel> LifeAssuranceSource { get; set; }

    }

    public class TaxPayerReturnsInsuranceInfo
    {
        public string ReturnsName { get; set; }
        public string IssurancePolicyNo { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// Used for both Pension and HousingFund on the return models.
    /// </summary>
    public class TaxPayerReturnsPensionInfo
    {
        public string Name { get; set; }
        public string PolicyNo { get; set; }
        public decimal Amount { get; set; }
    }
}
