/*
 * Builds the validation grid for a tax payer's assessments: one column per allowed assessment
 * year, and rows per income type. GetAssessmentDetailsForValidation loads the merchant's valid,
 * non-deleted assessments for the years from GetCurrentTccAssessmentYearList. It numbers those
 * years in ascending order as AssessYearIndexEnum values and calls GetAssessmentIncome once per
 * income type. GetAssessmentIncome puts the applicant or system figure of each year in an
 * "Applicant's Figures" row and merges the other details into one value row and one comment row
 * per role. It then appends an editable value row and comment row for the acting role.
 * GetRoleTypeEnumString supplies the role prefix of those row names.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using GalriNo;
using GalriNo.Domain;
using GalriNo.Extensions;
using GalriNo.Utilities;
using Newtonsoft.Json;
using CyveNo.Core.Domain;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        public CyveNoResponse<MasterAssessmentDisplayItem> GetAssessmentDetailsForValidation(string payerReferenceNumber, AssessmentValidationTranStatus transType)
        {
            CyveNoResponse<MasterAssessmentDisplayItem> response = new CyveNoResponse<MasterAssessmentDisplayItem>();
            var allowedYears = _context.GetCurrentTccAssessmentYearList();
            var currentTccYears = allowedYears.Select(x => x.Name).ToList();
            // Years are indexed after sorting, so the oldest year gets index 1; for example, years
            // 2023, 2021, 2022 map to 2021→1, 2022→2, 2023→3, whatever order the list came in.
            var indexedTccYear = allowedYears.OrderBy(x => x.Name).Select((x, i) => new NameValue<AssessYearIndexEnum, int>
            {
                Value = (AssessYearIndexEnum)(i + 1),
                Name = x.Name
            }).ToList();

            // Details are eagerly included because GetAssessmentIncome reads AssessmentDetails
            // after this query has run. Only years in the allowed list are loaded, newest first.
            var assessments = _context.Assessments.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerReferenceNumber && x.IsValid && !x.IsDeleted && currentTccYears.Contains(x.AssessmentYear)).Include(x => x.AssessmentDetails).OrderByDescending(x => x.AssessmentYear).ToList();

            if (!assessments.Any())
            {
                response.StatusMessage = "Unknown Assessment Information";
                return response;
            }

            // The limit of three matches the Year1 to Year3 columns that are read later from each
            // row.
            if (assessments.Count() > 3)
            {
                response.StatusMessage = "Inconsistent Assessments Count";
                return response;
            }

            //Get the role type here
            AssessmentUserRoleTypeEnum roleType = transType == AssessmentValidationTranStatus.AssessmentAuthorization
                ? AssessmentUserRoleTypeEnum.Authorizer1
                : AssessmentUserRoleTypeEnum.Authorizer2;

            // Only the assessments that TransactionQuery.AssessmentFilterByRoleType keeps for the
            // acting role feed YearInfo and EditableYears. All loaded assessments still feed the
            // income rows.
            var yearInfo = assessments.Where(TransactionQuery.AssessmentFilterByRoleType(roleType)).Select(x => new AssessmentYearInfo
            {
                Year = x.AssessmentYear,
                AssessmentId = x.AssessmentId
            }).ToList();

            // Each call works over the same loaded assessments and their included details, one
            // income type per call.
            List<AssessmentDisplayItem> businessItems = GetAssessmentIncome(assessments, indexedTccYear, AssessmentIncomeTypeEnum.BusinessIncome, roleType);
            List<AssessmentDisplayItem> employmentIncome = GetAssessmentIncome(assessments, indexedTccYear, AssessmentIncomeTypeEnum.EmploymentIncome, roleType);
            List<AssessmentDisplayItem> nonTaxableIncome = GetAssessmentIncome(assessments, indexedTccYear, AssessmentIncomeTypeEnum.NonTaxableIncome, roleType);
            List<AssessmentDisplayItem> incomeWithDeduction = GetAssessmentIncome(assessments, indexedTccYear, AssessmentIncomeTypeEnum.NonTaxableIncomeWithDeductions, roleType);
            List<AssessmentDisplayItem> otherIncome = GetAssessmentIncome(assessments, indexedTccYear, AssessmentIncomeTypeEnum.OtherIncome, roleType);

            response.ResponseObject = new MasterAssessmentDisplayItem
            {
                YearList = indexedTccYear,
                EditableYears = yearInfo.Select(x => x.Year).ToList(),
                BusinessItems = businessItems,
                EmploymentIncome = employmentIncome,
                NonTaxableIncome = nonTaxableIncome,
                IncomeWithDeduction = incomeWithDeduction,
                OtherIncome = otherIncome,
                YearInfo = yearInfo
            };

            response.Status = true;
            // The whole response, every row included, goes to the info log.
            CyveNoLog.Log.Info(response);
            return response;
        }

        /// <summary>
        /// Builds the same rows as GetAssessmentIncome, but adds a separate value row and comment
        /// row for every other detail of each assessment. A role with details in two years
        /// therefore gets two pairs of rows, each filled for one year only, and the editable value
        /// row starts empty.
        /// </summary>
        private List<AssessmentDisplayItem> GetAssessmentIncomeOld(List<Assessment> assessments, List<NameValue<AssessYearIndexEnum, int>> yearIndexList, AssessmentIncomeTypeEnum incomeType, AssessmentUserRoleTypeEnum roleTypeEnum)
        {
            List<AssessmentDisplayItem> items = new List<AssessmentDisplayItem>();
            List<AssessmentDisplayItem> childItems = new List<AssessmentDisplayItem>();
            var incomeTypeId = (int)incomeType;
            // Amounts are written as N2 strings and dates as dd/MM/yyyy; for example, 1234.5
            // becomes "1,234.50" under a culture that groups with commas.
            AssessmentDisplayItem applicantFigures = new AssessmentDisplayItem { ItemName = "Applicant's Figures" };
            AssessmentDisplayItem dateSubmitted = new AssessmentDisplayItem { ItemName = "Date Submitted" };

            foreach (var assessment in assessments)
            {
                // SingleOrDefault throws if an assessment holds more than one Applicant or System
                // detail for this income type, and nothing here catches it.
                AssessmentDetail assessDetail = assessment.AssessmentDetails.SingleOrDefault(x => x.IncomeTypeId == incomeTypeId
                                                                                                  && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Applicant, AssessmentUserRoleTypeEnum.System));
                if (assessDetail != null)
                {
                    // Single finds the year's column index. The assessment's year is always in the
                    // list because the query filtered on it.
                    var yearIndex = yearIndexList.Single(x => x.Name == assessment.AssessmentYear).Value;
                    applicantFigures.SetObjectProperty(yearIndex.ToDisplayName(), $"{assessDetail.Amount:N2}");
                    dateSubmitted.SetObjectProperty(yearIndex.ToDisplayName(), $"{assessDetail.CreatedDate:dd/MM/yyyy}");

                    // These are the remaining details of the same income type, such as checker or
                    // authorizer entries.
                    var others = assessment.AssessmentDetails.Where(x => x.AssessmentDetailId != assessDetail.AssessmentDetailId 
                                                                         && x.IncomeTypeId == incomeTypeId).ToList();

                    if (others.Any())
                    {
                        foreach (AssessmentDetail ad in others)
                        {
                            var role = GetRoleTypeEnumString(ad.RoleTypeEnum);
                            AssessmentDisplayItem values = new AssessmentDisplayItem { ItemName = role + " Values" };
                            AssessmentDisplayItem comments = new AssessmentDisplayItem { ItemName = role + " Comments" };
                            values.SetObjectProperty(yearIndex.ToDisplayName(), $"{ad.Amount:N2}");
                            comments.SetObjectProperty(yearIndex.ToDisplayName(), ad.Comments ?? "");

                            childItems.Add(values);
                            childItems.Add(comments);
                        }

                    }
                }
            }

            // The applicant and date rows are added only if at least one of the three year columns
            // got a figure.
            if (applicantFigures.Year1.IsNotNullOrWhiteSpace() || applicantFigures.Year2.IsNotNullOrWhiteSpace() || applicantFigures.Year3.IsNotNullOrWhiteSpace())
            {
                items.AddRange(new[] { applicantFigures, dateSubmitted });
            }

            if (childItems.Any())
            {
                items.AddRange(childItems);
            }

            // An income type with no details of any kind returns an empty list, without editable
            // rows.
            if (!items.Any())
            {
                return items;
            }

            // The caller only passes Authorizer1 or Authorizer2, so the prefix is never null here.
            var roleType = GetRoleTypeEnumString(roleTypeEnum);
            AssessmentDisplayItem editableValues = new AssessmentDisplayItem { IsEditable = true, EditorType = AssessmentEditorType.NumericInput, ItemName = roleType + " Values" };
            AssessmentDisplayItem editableComments = new AssessmentDisplayItem { IsEditable = true, EditorType = AssessmentEditorType.Text, ItemName = roleType + " Comments" };

            items.AddRange(new[] { editableValues, editableComments });

            return items;
        }

        /// <summary>
        /// Gathers the other details of all assessments first and then merges them by role. Each
        /// role gets one value row and one comment row spanning all its years, instead of one pair
        /// per detail.
        /// </summary>
        private List<AssessmentDisplayItem> GetAssessmentIncome(List<Assessment> assessments, List<NameValue<AssessYearIndexEnum, int>> yearIndexList, AssessmentIncomeTypeEnum incomeType, AssessmentUserRoleTypeEnum roleTypeEnum)
        {
            List<AssessmentDisplayItem> items = new List<AssessmentDisplayItem>();
            List<AssessmentDisplayItem> childItems = new List<AssessmentDisplayItem>();
            var incomeTypeId = (int)incomeType;
            AssessmentDisplayItem applicantFigures = new AssessmentDisplayItem { ItemName = "Applicant's Figures" };
            AssessmentDisplayItem dateSubmitted = new AssessmentDisplayItem { ItemName = "Date Submitted" };

            //Store all other assessment details
            List<AssessmentDetail> assessmentDetails = new List<AssessmentDetail>();

            foreach (var assessment in assessments)
            {
                // As in the per-detail version, more than one Applicant or System detail for this
                // income type makes SingleOrDefault throw.
                AssessmentDetail assessDetail = assessment.AssessmentDetails.SingleOrDefault(x => x.IncomeTypeId == incomeTypeId
                                                                                                  && x.RoleTypeEnum.IsIn(AssessmentUserRoleTypeEnum.Applicant, AssessmentUserRoleTypeEnum.System));
                if (assessDetail != null)
                {
                    var yearIndex = yearIndexList.Single(x => x.Name == assessment.AssessmentYear).Value;
                    applicantFigures.SetObjectProperty(yearIndex.ToDisplayName(), $"{assessDetail.Amount:N2}");
                    dateSubmitted.SetObjectProperty(yearIndex.ToDisplayName(), $"{assessDetail.CreatedDate:dd/MM/yyyy}");

                    // Non-applicant details of this income type are pooled across all years for
                    // the merge below.
                    var others = assessment.AssessmentDetails.Where(x => x.AssessmentDetailId != assessDetail.AssessmentDetailId
                                                                         && x.IncomeTypeId == incomeTypeId).ToList();

                    if (others.Any())
                    {
                        assessmentDetails.AddRange(others);
                    }
                }
            }

            AssessmentDisplayItem others1 = null;
            AssessmentDisplayItem others2 = null;
            AssessmentUserRoleTypeEnum? currentRole = null;
            // Sorting by role makes each role's details contiguous, so a change of role marks the
            // end of a pair. For example, Authorizer1 details for years 1 and 2 followed by an
            // Authorizer2 detail give a Checker's pair with two filled columns, then an
            // Authorizer's pair.
            foreach (AssessmentDetail detail in assessmentDetails.OrderBy(x => x.RoleTypeEnum))
            {
                // The detail's own AssessmentYear picks its column; Single throws if that year is
                // not among the indexed years.
                var yearIndex = yearIndexList.Single(x => x.Name == detail.AssessmentYear).Value;
                var role = GetRoleTypeEnumString(detail.RoleTypeEnum);
                // others1 and others2 are always created and reset together, so testing others1
                // covers both.
                if (currentRole != detail.RoleTypeEnum && others1 != null)
                {
                    childItems.Add(others1);
                    childItems.Add(others2);
                    others1 = null;
                    others2 = null;
                }

                currentRole = detail.RoleTypeEnum;
                if (others1 == null)
                {
                    others1 = new AssessmentDisplayItem {ItemName = role + " Values"};
                }

                if (others2 == null)
                {
                    others2 = new AssessmentDisplayItem { ItemName = role + " Comments" };
                }
                

                // If one role has two details for the same year, the later one overwrites the
                // earlier in that column.
                others1.SetObjectProperty(yearIndex.ToDisplayName(), $"{detail.Amount:N2}");
                others2.SetObjectProperty(yearIndex.ToDisplayName(), detail.Comments ?? "");
            }


            // The last role's pair is never flushed inside the loop, so it is added here.
            if (others1 != null)
            {
                childItems.Add(others1);
            }

            if (others2 != null)
            {
                childItems.Add(others2);
            }

            if (applicantFigures.Year1.IsNotNullOrWhiteSpace() || applicantFigures.Year2.IsNotNullOrWhiteSpace() || applicantFigures.Year3.IsNotNullOrWhiteSpace())
            {
                items.AddRange(new[] { applicantFigures, dateSubmitted });
            }

            if (childItems.Any())
            {
                items.AddRange(childItems);
            }

            if (!items.Any())
            {
                return items;
            }

            var roleType = GetRoleTypeEnumString(roleTypeEnum);
            AssessmentDisplayItem editableValues = new AssessmentDisplayItem { IsEditable = true, EditorType = AssessmentEditorType.NumericInput, ItemName = roleType + " Values" };
            AssessmentDisplayItem editableComments = new AssessmentDisplayItem { IsEditable = true, EditorType = AssessmentEditorType.Text, ItemName = roleType + " Comments" };

            // The editable value row starts with the applicant's N2-formatted figure for each
            // year; the editable comment row starts empty.
            editableValues.Year1 = applicantFigures.Year1;
            editableValues.Year2 = applicantFigures.Year2;
            editableValues.Year3 = applicantFigures.Year3;

            items.AddRange(new[] { editableValues, editableComments });

            return items;
        }

        /// <summary>
        /// Authorizer1 maps to "Checker's" and Authorizer2 to "Authorizer's", the prefixes of role
        /// row names.
        /// </summary>
        private string GetRoleTypeEnumString(AssessmentUserRoleTypeEnum roleTypeEnum)
        {
            switch (roleTypeEnum)
            {
                case AssessmentUserRoleTypeEnum.Authorizer1:
                    return "Checker's";
                case AssessmentUserRoleTypeEnum.Authorizer2:
                    return "Authorizer's";
            }

            // Any other role, such as Applicant or System, yields null, which string concatenation
            // treats as empty.
            return null;
        }
    }
}
