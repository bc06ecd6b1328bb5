/*
 * Holds the two shapes of a personal income tax return: one keyed by a period and one filed
 * directly with an assessment number, fiscal period string, uploaded documents and totals. Both
 * constructors pre-create their lists and sub-objects so form binding and calculation code can add
 * rows without null checks, and both set IsTaxRequired to true.
 */
using GalriNo.Utilities;
using System.Collections.Generic;

namespace CyveNo.Core.Domain
{

    public class TaxPayerIncomeTaxReturnsViewModel
    {
        /// <summary>
        /// TaxInfo and StudentAllowRevenueOffices are not created here and stay null until
        /// assigned.
        /// </summary>
        public TaxPayerIncomeTaxReturnsViewModel()
        {
            Period = new NameValue<int, int>();
            BusinessIncome = new List<TaxReturnsBusinessIncomeViewModel>();
            EmploymentIncome = new List<TaxPayerReturnsEmploymentInfo>();
            NonTaxableIncome = new List<TaxReturnsIncomeAmountViewModel>();
            IncomeWithDeduction = new List<TaxReturnsIncomeTaxDeductedViewModel>();
            OtherIncome = new List<TaxReturnsIncomeAmountViewModel>();
            ChildrenAllowance = new List<TaxPayerReturnsChildrenAllowanceInfo>();
            DependentRelative = new List<TaxPayerReturnsDependentRelativeInfo>();
            SpecialDisability = new TaxPayerReturnsSpecialDisabilityInfo();
            LifeAssurance = new TaxPayerReturnsLifeAssuranceInfo();
            Insurance = new List<TaxPayerReturnsInsuranceInfo>();
            Pension = new TaxPayerReturnsPensionInfo();
            // HousingFund reuses TaxPayerReturnsPensionInfo, so it carries the same name, policy
            // number and amount fields as Pension.
            HousingFund = new TaxPayerReturnsPensionInfo();
            IsTaxRequired = true;
        }

      
        public long?[] StudentAllowRevenueOffices { get; set; }

        public string TaxPayerReferenceNumber { get; set; }

        public string PayerUtin { get; set; }

        /// <summary>
        /// A pair of integers; the constructor creates it so its fields can be set directly.
        /// </summary>
        public NameValue<int, int> Period { get; set; }

        public ReturnsTaxInfo TaxInfo { get; set; }

        public List<TaxReturnsBusinessIncomeViewModel> BusinessIncome { get; set; }

        public List<TaxPayerReturnsEmploymentInfo> EmploymentIncome { get; set; }

        public List<TaxReturnsIncomeAmountViewModel> NonTaxableIncome { get; set; }

        public List<TaxReturnsIncomeTaxDeductedViewModel> IncomeWithDeduction { get; set; }

        public List<TaxReturnsIncomeAmountViewModel> OtherIncome { get; set; }

        public List<TaxPayerReturnsChildrenAllowanceInfo> ChildrenAllowance { get; set; }

        public List<TaxPayerReturnsDependentRelativeInfo> DependentRelative { get; set; }

        public TaxPayerReturnsSpecialDisabilityInfo SpecialDisability { get; set; }

        public TaxPayerReturnsLifeAssuranceInfo LifeAssurance { get; set; }

        public List<TaxPayerReturnsInsuranceInfo> Insurance { get; set; }

        public TaxPayerReturnsPensionInfo Pension { get; set; }

        public TaxPayerReturnsPensionInfo HousingFund { get; set; }

        /// <summary>
        /// Defaults to true through the constructor, not through the bool default of false.
        /// </summary>
        public bool IsTaxRequired { get; set; }
        public int IncomeSourceClassifyId { get; set; }

        public long EmployeeReturnsId { get; set; }
    }

    /// <summary>
    /// Unlike the model above it has no children or dependant lists and no Period, and it carries
    /// fiscal period, assessment and uploaded documents.
    /// </summary>
    public class DirectTaxPayerIncomeTaxReturnsViewModel
    {
        public DirectTaxPayerIncomeTaxReturnsViewModel()
        {
            BusinessIncome = new List<TaxReturnsBusinessIncomeViewModel>();
            DocumentUploadDetails = new List<DocumentUploadDetails>();
            EmploymentIncome = new List<TaxPayerReturnsEmploymentInfo>();
            NonTaxableIncome = new List<TaxReturnsIncomeAmountViewModel>();
            IncomeWithDeduction = new List<TaxReturnsIncomeTaxDeductedViewModel>();
            OtherIncome = new List<TaxReturnsIncomeAmountViewModel>();
            LifeAssurance = new TaxPayerReturnsLifeAssuranceInfo();
            Insurance = new List<TaxPayerReturnsInsuranceInfo>();
            Pension = new TaxPayerReturnsPensionInfo();
            HousingFund = new TaxPayerReturnsPensionInfo();
            IsTaxRequired = true;
            // A new Guid per constructed instance; assigning the property later replaces it.
            TransactionId = System.Guid.NewGuid();
        }

        public string TaxPayerReferenceNumber { get; set; }
        public string AssessmentNo { get; set; }

        public string PayerUtin { get; set; }

        public string TaxFiscalPeriod { get; set; }

        public ReturnsTaxInfo TaxInfo { get; set; }
        
        /// <summary>
        /// Not created by the constructor, so it stays null until the caller assigns it; TaxInfo is
        /// likewise left null.
        /// </summary>
        public ServiceUserInfo ServiceUserInfo { get; set; }

        public List<TaxReturnsBusinessIncomeViewModel> BusinessIncome { get; set; }
        public List<DocumentUploadDetails> DocumentUploadDetails { get; set; }
        public List<TaxPayerReturnsEmploymentInfo> EmploymentIncome { get; set; }

        public List<TaxReturnsIncomeAmountViewModel> NonTaxableIncome { get; set; }

        public List<TaxReturnsIncomeTaxDeductedViewModel> IncomeWithDeduction { get; set; }

        public List<TaxReturnsIncomeAmountViewModel> OtherIncome { get; set; }

        public TaxPayerReturnsLifeAssuranceInfo LifeAssurance { get; set; }

        public List<TaxPayerReturnsInsuranceInfo> Insurance { get; set; }

        public TaxPayerReturnsPensionInfo Pension { get; set; }

        public TaxPayerReturnsPensionInfo HousingFund { get; set; }

        public bool IsTaxRequired { get; set; }
        public int IncomeSourceClassifyId { get; set; }
        public System.Guid TransactionId { get; set; }
        /// <summary>
        /// Also left null by the constructor, unlike in TaxPayerIncomeTaxReturnsViewModel.
        /// </summary>
        public TaxPayerReturnsSpecialDisabilityInfo SpecialDisability { get; set; }
        /// <summary>
        /// Plain stored totals: nothing in this class computes them from the income lists.
        /// </summary>
        public decimal ActiveIncome { get; set; }
        public decimal TotalDeductions { get; set; }
    }
}
