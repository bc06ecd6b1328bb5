/*
 * Shapes assessment data for display and review. AssessmentDisplayView extends
 * PayerAssessmentDetails with period, transaction and income-source classification.
 * AssessmentDisplayDetailsView splits each income, relief or tax-exempt category into the maker's
 * entry plus a list of approvals, with documents attached. Relief and tax-exempt makers use
 * subclasses of AssessmentDetailsItem that add spent, granted or policy fields, while their
 * approvals stay plain AssessmentDetailsItem. AssessmentDisplayDetailsResponse carries one
 * assessment, its income sources and a status.
 */
using System; 
using System.Collections.Generic; 

using CyveNo.Core.Extensions;

using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
    public class AssessmentDisplayView : PayerAssessmentDetails
    {
        public int PeriodId { get; set; }
        public Guid TransactionId { get; set; }
        public int? IncomeSourceClassify { get; set; }
        public string IncomeSourceClassifyName { get; set; }

        public bool ActionStatus { get; set; }
        public bool UserActionStatus { get; set; }

        /// <summary>
        /// A null classification reads as Business. Any stored number is cast straight to the enum,
        /// so a value with no named member passes through unchanged rather than failing.
        /// </summary>
        public IncomeSourceClassificationType GetIncomeSourceClassificationType => IncomeSourceClassify == null
            ? IncomeSourceClassificationType.Business
            : (IncomeSourceClassificationType)IncomeSourceClassify.Value;
    }

    public class AssessmentDisplayDetailsView
    {
        public string UserRoleCaption { get; set; }
        public AssessmentDisplayDetailsItem BusinessIncome { get; set; }
        public AssessmentDisplayDetailsItem Employment { get; set; }
        public AssessmentDisplayDetailsItem NonTaxable { get; set; }
        public AssessmentDisplayDetailsItem IncomeWithTax { get; set; }
        public AssessmentDisplayDetailsItem OtherIncome { get; set; }

        public AssessmentDisplayDetailsItemReliefs ChildrenAllowance { get; set; }
        public AssessmentDisplayDetailsItemReliefs DependentRelative { get; set; }
        public AssessmentDisplayDetailsItemTaxExempt LifeAssurance { get; set; }
        public AssessmentDisplayDetailsItemTaxExempt HealthInsurance { get; set; }
        public AssessmentDisplayDetailsItemTaxExempt Pension { get; set; }
        public AssessmentDisplayDetailsItemTaxExempt HousingFund { get; set; }

        public List<AssessmentDocItem> DocItems { get; set; }
    }

    /// <summary>
    /// Pairs the maker's entry for one category with the approvers' entries. Neither Maker nor
    /// Approvals is created here, so both stay null until assigned.
    /// </summary>
    public class AssessmentDisplayDetailsItem
    {
        public AssessmentDetailsItem Maker { get; set; }
        public List<AssessmentDetailsItem> Approvals { get; set; }
    }

    /// <summary>
    /// Same pairing as AssessmentDisplayDetailsItem, but Maker carries the relief fields; approvals
    /// keep the base item type.
    /// </summary>
    public class AssessmentDisplayDetailsItemReliefs
    {
        public AssessmentDetailsItemReliefs Maker { get; set; }
        public List<AssessmentDetailsItem> Approvals { get; set; }
    }

    /// <summary>
    /// Same pairing again, with a tax-exempt Maker that adds provider, policy number and amount
    /// spent.
    /// </summary>
    public class AssessmentDisplayDetailsItemTaxExempt
    {
        public AssessmentDetailsItemTaxExempt Maker { get; set; }
        public List<AssessmentDetailsItem> Approvals { get; set; }
    }

    public class AssessmentDetailsItem
    {
        public long AssessmentDetailId { get; set; }
        public int IncomeTypeId { get; set; }
        /// <summary>
        /// Computed from IncomeTypeId on each read and has no setter, so change IncomeTypeId to
        /// change it.
        /// </summary>
        public AssessmentIncomeTypeEnum IncomeTypeEnum => (AssessmentIncomeTypeEnum)IncomeTypeId;
        
        public long AssessmentId { get; set; }
        public int PeriodId { get; set; }
        public int AssessmentYear { get; set; }
        public decimal Amount { get; set; }
        public string Comments { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool ItemStatus { get; set; }
        public int UserRoleType { get; set; }
        
        /// <summary>
        /// Read-only cast of UserRoleType, working the same way as IncomeTypeEnum.
        /// </summary>
        public AssessmentUserRoleTypeEnum UserRoleTypeEnum => (AssessmentUserRoleTypeEnum)UserRoleType;
    }

    public class AssessmentDetailsItemReliefs : AssessmentDetailsItem
    {
        public decimal AmountSpent { get; set; }
        public decimal AmountGranted { get; set; }
        public int PersonCount { get; set; }
    }

    public class AssessmentDetailsItemTaxExempt : AssessmentDetailsItem
    {
        public string ProviderName { get; set; }
        public string PolicyNo { get; set; }
        public decimal AmountSpent { get; set; }
    }

    /// <summary>
    /// IncomeSources is not created here, so it reads null unless a list was assigned.
    /// </summary>
    public class AssessmentDisplayDetailsResponse
    {
        public AssessmentDisplayView AssessmentItem { get; set; }
        public string SenderApprovalStatus { get; set; }
        public List<AssessmentDisplayDetailsItemResponse> IncomeSources { get; set; }
        public bool Status { get; set; }
    }

    public class AssessmentDisplayDetailsItemResponse
    {
        public decimal Income { get; set; }
        public string Comments { get; set; }
        public int IncomeTypeId { get; set; }

        /// <summary>
        /// Read-only cast of IncomeTypeId; unnamed numbers are kept as they are.
        /// </summary>
        public AssessmentIncomeTypeEnum IncomeTypeEnum => (AssessmentIncomeTypeEnum)IncomeTypeId;
    }
}
