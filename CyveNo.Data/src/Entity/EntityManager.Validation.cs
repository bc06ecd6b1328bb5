/*
 * Builds the view a validator or reviewer sees for one tax assessment. The assessment is loaded
 * once, scoped to the current merchant, and handed to one helper per income or relief category.
 * Each helper splits the category's detail rows into a single maker entry (Individual or Preparer
 * role) and a list of approval entries (Validator or Reviewer role). The relief and tax-exempt
 * helpers also read the assessment's payer-return item collections to add totals, capped amounts,
 * provider names or policy numbers. The result is wrapped in a CyveNoResponse whose Status and
 * message tell the caller whether the lookup succeeded.
 */
#region REFERENCES

using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using CyveNo.Core.Domain;

using GalriNo;
using GalriNo.Collections.Extensions;
using GalriNo.Extensions;

#endregion

namespace CyveNo.Data.Entity
{
    public partial class EntityManager
    {
        #region VALIDATING

        #region GETTING ASSESSMENT DETAILS FOR VALIDATION

        /// <summary>
        /// Looks up the assessment by merchant, taxpayer reference and id together, so an id that
        /// belongs to another merchant or payer finds nothing. It then assembles one display item
        /// per income and relief category, plus the list of attached documents. transType only
        /// decides which role caption is shown; it does not filter which approval rows are
        /// returned.
        /// </summary>
        public CyveNoResponse<AssessmentDisplayDetailsView> GetAssessmentDisplayDetailsForValidation(string payerReferenceNumber, long assessmentId, AssessmentValidationTranStatus transType)
        {
            // Created before the lookup so the not-found branch can return it with only a message
            // set.
            var validationResponse = new CyveNoResponse<AssessmentDisplayDetailsView>();

            // GET ASSESSMENT
            var assessment = _context.Assessments.Include(x => x.AssessmentDetails).Include(x => x.PayerReturnsChildrenAllowanceItems).FirstOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerReferenceNumber && x.AssessmentId == assessmentId);
            // On a miss, ResponseObject is never assigned and Status stays as the response type
            // constructs it, so callers should check Status before reading the object.
            if (assessment == null)
            {
                validationResponse.StatusMessage = "Unknown assessment informtion";
                return validationResponse;
            }

            // Materialised once so the five plain income categories below filter the same
            // in-memory list instead of each enumerating the navigation collection again.
            var assessmentDetail = assessment.AssessmentDetails.ToList();

            //CAPTION
            var roleType = transType == AssessmentValidationTranStatus.Validation ? AssessmentUserRoleTypeEnum.Validator : AssessmentUserRoleTypeEnum.Reviewer ;
            // Validation maps to the Validator caption and every other transType maps to Reviewer.
            // A null from GetRoleTypeEnumString becomes an empty caption on the next line.
            var roleTypeEnumString = GetRoleTypeEnumString(roleType);

            //OBJECT
            var displayDetailsView = new AssessmentDisplayDetailsView()
            {
                UserRoleCaption = roleTypeEnumString ?? "",
                BusinessIncome = GetAssessmentDisplayDetailsItem(assessmentDetail, AssessmentIncomeTypeEnum.BusinessIncome),
                Employment = GetAssessmentDisplayDetailsItem(assessmentDetail, AssessmentIncomeTypeEnum.Employment),
                NonTaxable = GetAssessmentDisplayDetailsItem(assessmentDetail, AssessmentIncomeTypeEnum.NonTaxable),
                IncomeWithTax = GetAssessmentDisplayDetailsItem(assessmentDetail, AssessmentIncomeTypeEnum.IncomeWithTax),
                OtherIncome = GetAssessmentDisplayDetailsItem(assessmentDetail, AssessmentIncomeTypeEnum.OtherIncome),
                ChildrenAllowance = GetAssessmentDisplayDetailsItemChild(assessment, AssessmentIncomeTypeEnum.ChildrenAllowance),
                DependentRelative = GetAssessmentDisplayDetailsItemDependent(assessment, AssessmentIncomeTypeEnum.DependentRelative),
                LifeAssurance = GetAssessmentDisplayDetailsItemLifeAssurance(assessment, AssessmentIncomeTypeEnum.LifeAssurance),
                HealthInsurance = GetAssessmentDisplayDetailsItemHealthInsurance(assessment, AssessmentIncomeTypeEnum.HealthInsurance),
                Pension = GetAssessmentDisplayDetailsItemPension(assessment, AssessmentIncomeTypeEnum.PensionScheme),
                HousingFund = GetAssessmentDisplayDetailsItemHousingFund(assessment, AssessmentIncomeTypeEnum.HousingFund),
                DocItems = assessment.AssessmentDocuments.Select(x => new AssessmentDocItem {FilePath = x.DocumentPath, FileType = x.IncomeTypeId}).ToList()
            };

            // Status and the success message are set only after every category has been built, so
            // an exception in any helper leaves no half-filled success response.
            validationResponse.ResponseObject = displayDetailsView;
            validationResponse.Status = true;
            validationResponse.StatusMessage = "Transaction Successful";
            return validationResponse;
        }

        //ITEMS
        private AssessmentDisplayDetailsItem GetAssessmentDisplayDetailsItem
        (List<AssessmentDetail> assessmentDetails, AssessmentIncomeTypeEnum incomeTypeEnum)
        {
            // Maker is the first row for this income type entered by an Individual or Preparer, or
            // null when there is none. Approvals keeps every Validator or Reviewer row for the
            // same type and is empty rather than null when none exist.
            return new AssessmentDisplayDetailsItem()
            {
                Maker = DataExtensions.MapToAssessmentDetailsItems
                    (assessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Individual, AssessmentUserRoleTypeEnum.Preparer))).FirstOrDefault(),

                Approvals = DataExtensions.MapToAssessmentDetailsItems
                    (assessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Validator, AssessmentUserRoleTypeEnum.Reviewer))).ToList()
            };
        }

        /// <summary>
        /// Unlike the plain helper, Maker is projected by hand so that the children-allowance
        /// totals can be attached to it. If there is no maker row, Maker is null and the totals are
        /// not exposed anywhere in the view.
        /// </summary>
        private AssessmentDisplayDetailsItemReliefs GetAssessmentDisplayDetailsItemChild(Assessment assessment, AssessmentIncomeTypeEnum incomeTypeEnum)
        {
            // AmountSpent is the raw sum of all child items.
            var amountSpent = assessment.PayerReturnsChildrenAllowanceItems.Sum(x => x.Amount);
            // Each child's amount is capped at 2500 before summing. For example, items of 3000 and
            // 1000 give a spent total of 4000 and a granted total of 2500 + 1000 = 3500. An empty
            // collection gives 0 for both.
            var amountGranted = assessment.PayerReturnsChildrenAllowanceItems.Sum(x => x.Amount > 2500m ? 2500m : x.Amount);
            // The number of child items, shown as PersonCount. It is the count of entries, not of
            // distinct children.
            var childCount = assessment.PayerReturnsChildrenAllowanceItems.Count;

            // The same three totals are copied onto the maker entry. The approval rows are mapped
            // through DataExtensions without them.
            return new AssessmentDisplayDetailsItemReliefs()
            {
                Maker = assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Individual, AssessmentUserRoleTypeEnum.Preparer)).Select(x => new AssessmentDetailsItemReliefs()
                {
                    AssessmentDetailId = x.AssessmentDetailId,
                    AssessmentId = x.AssessmentId,
                    IncomeTypeId = x.IncomeTypeId,
                    PeriodId = x.PeriodID,
                    AssessmentYear = x.AssessmentYear,
                    Amount = x.Amount,
                    Comments = x.Comments,
                    CreatedDate = x.CreatedDate,
                    CreatedBy = x.CreatedBy,
                    ItemStatus = x.ItemStatus,
                    UserRoleType = x.UserRoleType,
                    AmountSpent = amountSpent,
                    AmountGranted = amountGranted,
                    PersonCount = childCount
                }).FirstOrDefault(),

                Approvals = DataExtensions.MapToAssessmentDetailsItems
                    (assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Validator, AssessmentUserRoleTypeEnum.Reviewer))).ToList()
            };
        }

        /// <summary>
        /// Mirrors the children-allowance helper but reads the dependent-relative items and uses a
        /// different per-item cap.
        /// </summary>
        private AssessmentDisplayDetailsItemReliefs GetAssessmentDisplayDetailsItemDependent(Assessment assessment, AssessmentIncomeTypeEnum incomeTypeEnum)
        {
            // Sums the AmountSpent field of the items, not an Amount field as the children helper
            // does.
            var amountSpent = assessment.PayerReturnsDependentRelativeItems.Sum(x => x.AmountSpent);
            // Each relative's amount is capped at 2000 before summing. For example, 1500 and 2600
            // give spent 4100 and granted 1500 + 2000 = 3500.
            var amountGranted = assessment.PayerReturnsDependentRelativeItems.Sum(x => x.AmountSpent > 2000m ? 2000m : x.AmountSpent);
            var itemCount = assessment.PayerReturnsDependentRelativeItems.Count;

            return new AssessmentDisplayDetailsItemReliefs()
            {
                Maker = assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Individual, AssessmentUserRoleTypeEnum.Preparer)).Select(x => new AssessmentDetailsItemReliefs()
                {
                    AssessmentDetailId = x.AssessmentDetailId,
                    AssessmentId = x.AssessmentId,
                    IncomeTypeId = x.IncomeTypeId,
                    PeriodId = x.PeriodID,
                    AssessmentYear = x.AssessmentYear,
                    Amount = x.Amount,
                    Comments = x.Comments,
                    CreatedDate = x.CreatedDate,
                    CreatedBy = x.CreatedBy,
                    ItemStatus = x.ItemStatus,
                    UserRoleType = x.UserRoleType,
                    AmountSpent = amountSpent,
                    AmountGranted = amountGranted,
                    PersonCount = itemCount
                }).FirstOrDefault(),

                Approvals = DataExtensions.MapToAssessmentDetailsItems
                    (assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Validator, AssessmentUserRoleTypeEnum.Reviewer))).ToList()
            };
        }

        /// <summary>
        /// Only the first life-assurance header is read. Any further headers on the assessment do
        /// not affect the amount, provider or policy shown.
        /// </summary>
        private AssessmentDisplayDetailsItemTaxExempt GetAssessmentDisplayDetailsItemLifeAssurance(Assessment assessment, AssessmentIncomeTypeEnum incomeTypeEnum)
        {
            // May be null when the payer entered no life-assurance return, and every value below
            // is guarded for that case.
            var header = assessment.PayerReturnsLifeAssuranceItems.FirstOrDefault();

            // Sums the detail lines under that one header. With no header, this falls back to 0
            // rather than null.
            var amountSpent = header != null ? header.PayerReturnsLifeAssuranceItemDetails.Sum(x => x.Amount) : 0;
            var provideName = header?.InsuranceName;
            var policyNo = header?.PolicyNo;

            return new AssessmentDisplayDetailsItemTaxExempt()
            {
                Maker = assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Individual, AssessmentUserRoleTypeEnum.Preparer)).Select(x => new AssessmentDetailsItemTaxExempt()
                {
                    AssessmentDetailId = x.AssessmentDetailId,
                    AssessmentId = x.AssessmentId,
                    IncomeTypeId = x.IncomeTypeId,
                    PeriodId = x.PeriodID,
                    AssessmentYear = x.AssessmentYear,
                    Amount = x.Amount,
                    Comments = x.Comments,
                    CreatedDate = x.CreatedDate,
                    CreatedBy = x.CreatedBy,
                    ItemStatus = x.ItemStatus,
                    UserRoleType = x.UserRoleType,
                    ProviderName = provideName,
                    PolicyNo = policyNo,
                    AmountSpent = amountSpent
                }).FirstOrDefault(),

                Approvals = DataExtensions.MapToAssessmentDetailsItems
                    (assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Validator, AssessmentUserRoleTypeEnum.Reviewer))).ToList()
            };
        }

        /// <summary>
        /// Unlike life assurance, pension and housing fund, this helper aggregates across every
        /// health-insurance item instead of taking only the first.
        /// </summary>
        private AssessmentDisplayDetailsItemTaxExempt GetAssessmentDisplayDetailsItemHealthInsurance(Assessment assessment, AssessmentIncomeTypeEnum incomeTypeEnum)
        {
            // Total of TotalDeductions over all items, which is 0 when there are none.
            var amountSpent = assessment.PayerReturnsHealthInsuranceItems.Sum(x => x.TotalDeductions);
            // Provider names and policy numbers are each joined into one comma-delimited string,
            // in the collection's enumeration order, so the two strings line up entry by entry.
            var provideName = assessment.PayerReturnsHealthInsuranceItems.ToDelimitedString(x => x.ProviderName, ",");
            var policyNo = assessment.PayerReturnsHealthInsuranceItems.ToDelimitedString(x => x.PolicyNo, ",");

            return new AssessmentDisplayDetailsItemTaxExempt()
            {
                Maker = assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Individual, AssessmentUserRoleTypeEnum.Preparer)).Select(x => new AssessmentDetailsItemTaxExempt()
                {
                    AssessmentDetailId = x.AssessmentDetailId,
                    AssessmentId = x.AssessmentId,
                    IncomeTypeId = x.IncomeTypeId,
                    PeriodId = x.PeriodID,
                    AssessmentYear = x.AssessmentYear,
                    Amount = x.Amount,
                    Comments = x.Comments,
                    CreatedDate = x.CreatedDate,
                    CreatedBy = x.CreatedBy,
                    ItemStatus = x.ItemStatus,
                    UserRoleType = x.UserRoleType,
                    ProviderName = provideName,
                    PolicyNo = policyNo,
                    AmountSpent = amountSpent
                }).FirstOrDefault(),

                Approvals = DataExtensions.MapToAssessmentDetailsItems
                    (assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Validator, AssessmentUserRoleTypeEnum.Reviewer))).ToList()
            };
        }

        /// <summary>
        /// Reads a single pension header and uses its precomputed TotalContributions as the spent
        /// amount, instead of summing detail lines.
        /// </summary>
        private AssessmentDisplayDetailsItemTaxExempt GetAssessmentDisplayDetailsItemPension(Assessment assessment, AssessmentIncomeTypeEnum incomeTypeEnum)
        {
            // Only the first pension item counts. If there is none, the amount is 0 and the
            // provider and policy are null.
            var header = assessment.PayerReturnsPensionItems.FirstOrDefault();

            // Zero stands in for the amount when no header exists, so AmountSpent is never null
            // here.
            var amountSpent = header != null ? header.TotalContributions : 0;
            var provideName = header?.ProviderName;
            var policyNo = header?.PolicyNo;

            return new AssessmentDisplayDetailsItemTaxExempt()
            {
                Maker = assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Individual, AssessmentUserRoleTypeEnum.Preparer)).Select(x => new AssessmentDetailsItemTaxExempt()
                {
                    AssessmentDetailId = x.AssessmentDetailId,
                    AssessmentId = x.AssessmentId,
                    IncomeTypeId = x.IncomeTypeId,
                    PeriodId = x.PeriodID,
                    AssessmentYear = x.AssessmentYear,
                    Amount = x.Amount,
                    Comments = x.Comments,
                    CreatedDate = x.CreatedDate,
                    CreatedBy = x.CreatedBy,
                    ItemStatus = x.ItemStatus,
                    UserRoleType = x.UserRoleType,
                    ProviderName = provideName,
                    PolicyNo = policyNo,
                    AmountSpent = amountSpent
                }).FirstOrDefault(),

                Approvals = DataExtensions.MapToAssessmentDetailsItems
                    (assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Validator, AssessmentUserRoleTypeEnum.Reviewer))).ToList()
            };
        }

        /// <summary>
        /// Same first-header pattern as the pension helper, applied to the housing-fund items.
        /// </summary>
        private AssessmentDisplayDetailsItemTaxExempt GetAssessmentDisplayDetailsItemHousingFund(Assessment assessment, AssessmentIncomeTypeEnum incomeTypeEnum)
        {
            // Further housing-fund items after the first are ignored. With none, the amount is 0
            // and the provider and policy are null.
            var header = assessment.PayerReturnsHousingFundItems.FirstOrDefault();

            var amountSpent = header != null ? header.TotalContributions : 0;
            var provideName = header?.ProviderName;
            var policyNo = header?.PolicyNo;

            return new AssessmentDisplayDetailsItemTaxExempt()
            {
                Maker = assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Individual, AssessmentUserRoleTypeEnum.Preparer)).Select(x => new AssessmentDetailsItemTaxExempt()
                {
                    AssessmentDetailId = x.AssessmentDetailId,
                    AssessmentId = x.AssessmentId,
                    IncomeTypeId = x.IncomeTypeId,
                    PeriodId = x.PeriodID,
                    AssessmentYear = x.AssessmentYear,
                    Amount = x.Amount,
                    Comments = x.Comments,
                    CreatedDate = x.CreatedDate,
                    CreatedBy = x.CreatedBy,
                    ItemStatus = x.ItemStatus,
                    UserRoleType = x.UserRoleType,
                    ProviderName = provideName,
                    PolicyNo = policyNo,
                    AmountSpent = amountSpent
                }).FirstOrDefault(),

                Approvals = DataExtensions.MapToAssessmentDetailsItems
                    (assessment.AssessmentDetails.Where(x => x.IncomeTypeEnum == incomeTypeEnum && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Validator, AssessmentUserRoleTypeEnum.Reviewer))).ToList()
            };
        }

        #endregion

        #endregion
    }
}
