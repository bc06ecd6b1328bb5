/*
 * Records validator and approver decisions on tax assessments and employee annual returns for the
 * current merchant, and builds queries over tax agent annual and monthly returns.
 * PostAssessmentForValidation checks the payer and its pending assessments. It turns each editable
 * income group of the display item into AssessmentDetail rows through ProcessAssessmentIncome,
 * flags the assessments, and for approvals posts ledger entries before a single SaveChanges. The
 * query methods return IQueryable objects built on _context, so they run only when the caller
 * enumerates them. PostTaxAgentAnnualReturnsForValidationDetails applies a validation or approval
 * status to the selected annual returns and saves an approval record with them. Failures are
 * caught and reported through the response's StatusMessage instead of being thrown.
 */
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Linq.Extensions;
using GalriNo.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : GalriNo.DisposableObject
    {
        /// <summary>
        /// Status stays false unless every check passes and the save succeeds; on success
        /// ResponseObject holds the TransactionId of each updated assessment. transType chooses the
        /// stage: NewValidation works on assessments not yet validated, NewApproval on validated
        /// ones not yet approved.
        /// </summary>
        public CyveNoResponse<IEnumerable<Guid>> PostAssessmentForValidation(MasterAssessmentDisplayItem masterDisplayItem, string payerReferenceNumber, AssessmentValidationTranStatus transType, ServiceUserInfo userInfo)
        {
            CyveNoResponse<IEnumerable<Guid>> result = new CyveNoResponse<IEnumerable<Guid>>();
            CyveNoLog.Log.Debug(masterDisplayItem);
            try
            {
                // SingleOrDefault throws when more than one active payer matches; the general
                // catch below turns that into the status message.
                TaxPayer entity = _context.TaxPayers.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerReferenceNumber && x.IsActive);
                if (entity == null)
                {
                    result.StatusMessage = "Unknown Payer Information";
                    return result;
                }
                List<AssessmentYearInfo> years = masterDisplayItem.YearInfo;
                // assessIds is a deferred sequence over YearInfo, enumerated once inside the
                // query's Contains and again by Count() further down.
                var assessIds = years.Select(x => x.AssessmentId);
                List<NameValue<AssessYearIndexEnum, int>> yearIndexList = masterDisplayItem.YearList;
                // WhereIf adds its predicate only when its condition is true. For NewValidation
                // only rows with IsValidated null remain; for NewApproval only rows with
                // IsValidated true and IsApproved null; any other transType adds no stage filter.
                var assessments = _context.Assessments.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerReferenceNumber && x.IsValid && assessIds.Contains(x.AssessmentId))
                        .WhereIf(transType == AssessmentValidationTranStatus.NewValidation, x => x.IsValidated == null).WhereIf(transType == AssessmentValidationTranStatus.NewApproval, x => x.IsValidated == true && x.IsApproved == null).ToList();
                if (!assessments.Any())
                {
                    result.StatusMessage = "Unknown Assessment Information";
                    return result;
                }
                // Rejects partial matches. For example, three years posted with only two still
                // pending in this stage gives 2 != 3, and nothing is written. Duplicate ids in
                // YearInfo also cause a mismatch, because Contains returns each matching row once.
                if (assessments.Count != assessIds.Count())
                {
                    result.StatusMessage = "Inconsistent Assessments Count. Kindly refresh the page and try again";
                    return result;
                }
                var assessmentDetails = new List<AssessmentDetail>();
                // Every transType other than NewValidation is treated as the approver role,
                // including values that skipped the stage filter above.
                AssessmentUserRoleTypeEnum userRole = transType == AssessmentValidationTranStatus.NewValidation ? AssessmentUserRoleTypeEnum.Validator : AssessmentUserRoleTypeEnum.Approver;
                // Value is always true, so every detail row's ItemStatus and every assessment flag
                // set below become true. Name takes the form "Fullname<Username>" and becomes
                // CreatedBy.
                var userInfoStatus = new NameValue<bool>() { Name = userInfo.Fullname + "<" + userInfo.Username + ">", Value = true };
                // Only display items that pass TransactionQuery.IsValidDisplayItem and are
                // editable count. Each non-empty income category adds one detail row per
                // assessment, tagged with that category's income type.
                var validDisplayItem = masterDisplayItem.BusinessItems.Where(TransactionQuery.IsValidDisplayItem).Where(x => x.IsEditable).ToList();
                if (validDisplayItem.Any())
                {
                    assessmentDetails.AddRange(ProcessAssessmentIncome(assessments, validDisplayItem, yearIndexList, AssessmentIncomeTypeEnum.Business, userRole, userInfoStatus));
                }
                validDisplayItem = masterDisplayItem.EmploymentIncome.Where(TransactionQuery.IsValidDisplayItem).Where(x => x.IsEditable).ToList();
                if (validDisplayItem.Any())
                {
                    assessmentDetails.AddRange(ProcessAssessmentIncome(assessments, validDisplayItem, yearIndexList, AssessmentIncomeTypeEnum.Employment, userRole, userInfoStatus));
                }
                validDisplayItem = masterDisplayItem.NonTaxableIncome.Where(TransactionQuery.IsValidDisplayItem).Where(x => x.IsEditable).ToList();
                if (validDisplayItem.Any())
                {
                    assessmentDetails.AddRange(ProcessAssessmentIncome(assessments, validDisplayItem, yearIndexList, AssessmentIncomeTypeEnum.NonTaxable, userRole, userInfoStatus));
                }
                validDisplayItem = masterDisplayItem.IncomeWithDeduction.Where(TransactionQuery.IsValidDisplayItem).Where(x => x.IsEditable).ToList();
                if (validDisplayItem.Any())
                {
                    assessmentDetails.AddRange(ProcessAssessmentIncome(assessments, validDisplayItem, yearIndexList, AssessmentIncomeTypeEnum.IncomeWithDeduction, userRole, userInfoStatus));
                }
                validDisplayItem = masterDisplayItem.OtherIncome.Where(TransactionQuery.IsValidDisplayItem).Where(x => x.IsEditable).ToList();
                if (validDisplayItem.Any())
                {
                    assessmentDetails.AddRange(ProcessAssessmentIncome(assessments, validDisplayItem, yearIndexList, AssessmentIncomeTypeEnum.Other, userRole, userInfoStatus));
                }
                // Logs only the OtherIncome selection, because that was the last value assigned to
                // validDisplayItem.
                CyveNoLog.Log.Info(validDisplayItem);

                // Empty when no category had a valid editable item; the assessments are then left
                // unflagged and nothing is saved.
                if (!assessmentDetails.Any())
                {
                    result.StatusMessage = "Assessment Validation Failed";
                    return result;
                }
                // Flags are set only after the details are built, so the flag changes and the new
                // detail rows go to the database in the same SaveChanges call.
                foreach (var ad in assessments)
                {
                    switch (userRole)
                    {
                        case AssessmentUserRoleTypeEnum.Validator:
                            ad.IsValidated = userInfoStatus.Value;
                            break;
                        case AssessmentUserRoleTypeEnum.Approver:
                            ad.IsApproved = userInfoStatus.Value;
                            break;
                    }
                }
                if (userRole == AssessmentUserRoleTypeEnum.Approver)
                {
                    // The ledger is posted only for approvals. It uses the current local time and
                    // PayerType.Corporate, and it runs before the details are added and saved.
                    _context.PostToGeneralLedger(assessments.MapToGeneralLedgerDto(userInfo.Fullname + "<" + userInfo.Username + ">", DateTime.Now, PayerType.Corporate));
                }
                // One SaveChanges persists the new details together with the IsValidated or
                // IsApproved changes made above.
                _context.AssessmentDetails.AddRange(assessmentDetails);
                _context.SaveChanges();
                result.Status = true;
                result.ReferenceNumber = entity.TaxPayerReferenceNumber;
                result.StatusMessage = "Transaction Successful";
                result.ResponseObject = assessments.Select(x => x.TransactionId);
            }
            catch (DbEntityValidationException dbEx)
            {
                // Humanize turns the entity validation errors into a serializable form. The JSON
                // goes both to the caller as the status message and to the error log.
                var errors = dbEx.Humanize();
                result.StatusMessage = errors.ToJsonString(true, true);
                CyveNoLog.Log.Error(errors.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", dbEx);
            }
            catch (Exception ex)
            {
                result.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Builds one AssessmentDetail per assessment for a single income type. The assessment's
        /// year is looked up in yearIndexList, and Single throws if that year is missing or listed
        /// twice. The index's display name is the property name read from each display item, so
        /// each year column supplies its own amount and comment.
        /// </summary>
        private List<AssessmentDetail> ProcessAssessmentIncome(List<Assessment> assessments, List<AssessmentDisplayItem> income, List<NameValue<AssessYearIndexEnum, int>> yearIndexList, AssessmentIncomeTypeEnum incomeType, AssessmentUserRoleTypeEnum roleTypeEnum, NameValue<bool> userInfoStatus)
        {
            List<AssessmentDetail> assessmentDetails = new List<AssessmentDetail>();
            foreach (var assessment in assessments)
            {
                var assessYearIndex = yearIndexList.Single(x => x.Name == assessment.AssessmentYear).Value;
                decimal amount = 0;
                string comments = null;
                var pName = assessYearIndex.ToDisplayName();
                // Later items overwrite earlier ones. The last TextBox with a non-blank value sets
                // the amount, and the last Dropdown sets the comment even when that is null. For
                // example, TextBox values "1,200.50" then "300" give 300. When no TextBox has a
                // value, the amount stays 0.
                foreach (var c in income)
                {
                    switch (c.EditorType)
                    {
                        case AssessmentEditorType.TextBox:
                            string value = ContextExtensions.GetObjectProperty<AssessmentDisplayItem, string>(c, pName);
                            if (value.IsNotNullOrWhiteSpace())
                            {
                                // Thousands separators are removed before conversion, so
                                // "1,250.00" becomes 1250.00.
                                amount = value.Replace(",", "").To<decimal>();
                            }
                            break;
                        case AssessmentEditorType.Dropdown:
                            comments = ContextExtensions.GetObjectProperty<AssessmentDisplayItem, string>(c, pName);
                            break;
                    }
                }
                // CreatedDate is local time per row, so rows created in one call can differ
                // slightly.
                assessmentDetails.Add(new AssessmentDetail()
                {
                    IncomeTypeId = (int)incomeType,
                    AssessmentId = assessment.AssessmentId,
                    PeriodID = assessment.PeriodID,
                    AssessmentYear = assessment.AssessmentYear,
                    Amount = amount,
                    Comments = comments,
                    CreatedDate = DateTime.Now,
                    CreatedBy = userInfoStatus.Name,
                    ItemStatus = userInfoStatus.Value,
                    UserRoleType = (int)roleTypeEnum
                });
            }
            return assessmentDetails;
        }
        
        /// <summary>
        /// A null input gives an empty query instead of an exception. Self-service users see only
        /// returns filed under their own agent reference number. Other users see returns whose
        /// agent belongs to one of input.RevenueOffices.
        /// </summary>
        public IQueryable<TaxAgentAnnualReturnSummaryViewModel> GetTaxAgentAnnualReturnsSummary(PayerSearchInput input)
        {
            if (input == null)
            {
                return Enumerable.Empty<TaxAgentAnnualReturnSummaryViewModel>().AsQueryable();
            }
            var query = _context.EmployeeAnnualReturns
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber != null && !x.IsDeleted)
                .Include(x => x.TaxAgent);
            if (input.IsSelfServiceUser)
            {
                query = query.Where(x => x.TaxAgentReferenceNumber == input.ReferenceNumber);
            }
            else
            {
                // The filter is translated to SQL, so agents with no revenue office never match
                // the list.
                query = query.Where(x => input.RevenueOffices.Contains(x.TaxAgent.RevenueOfficeId.Value));
            }
            return query.MapToTaxAgentAnnualReturnSummaryViewModelsPage();
        }

        /// <summary>
        /// Monthly counterpart of the annual summary. It also loads Month and projects into the
        /// same summary view model type.
        /// </summary>
        public IQueryable<TaxAgentAnnualReturnSummaryViewModel> GetTaxAgentMonthlyReturnsSummary(PayerSearchInput input)
        {
            if (input == null)
            {
                return Enumerable.Empty<TaxAgentAnnualReturnSummaryViewModel>().AsQueryable();
            }
            var query = _context.EmployeeMonthlyReturns
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber != null && !x.IsDeleted)
                .Include(x => x.TaxAgent).Include(x => x.Month);
            if (input.IsSelfServiceUser)
            {
                query = query.Where(x => x.TaxAgentReferenceNumber == input.ReferenceNumber);
            }
            else
            {
                query = query.Where(x => input.RevenueOffices.Contains(x.TaxAgent.RevenueOfficeId.Value));
            }
            return query.MapToTaxAgentMonthlyReturnSummaryViewModels();
        }

        /// <summary>
        /// Runs at once. SingleOrDefault returns null when nothing matches and throws when the
        /// mapped query yields more than one row.
        /// </summary>
        public TaxAgentAnnualReturnSummaryViewModel GetTaxAgentAnnualReturnsSummary(string taxAgentReferenceNumber, int year)
        {
            return _context.EmployeeAnnualReturns
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == taxAgentReferenceNumber && x.Year == year && !x.IsDeleted).MapToTaxAgentAnnualReturnSummaryViewModels().SingleOrDefault();            
        }
        /// <summary>
        /// Unlike the other lookups, this one filters only on agent, year and month, so it is not
        /// limited to the current merchant and does not exclude deleted rows.
        /// </summary>
        public TaxAgentAnnualReturnSummaryViewModel GetTaxAgentMonthlyReturnsSummary(string taxAgentReferenceNumber, int year, int month)
        {
            return _context.EmployeeMonthlyReturns
                .Where(x => x.TaxAgentReferenceNumber == taxAgentReferenceNumber && x.Year == year && x.MonthId == month)
                .MapToTaxAgentMonthlyReturnSummaryViewModels()
                .SingleOrDefault();
        }

        /// <summary>
        /// Deferred query of every non-deleted annual return line for one agent and year in the
        /// current merchant.
        /// </summary>
        public IQueryable<TaxAgentAnnualReturnDetailsViewModel> GetTaxAgentAnnualReturnsDetails(string taxAgentReferenceNumber, int year)
        {
            return _context.EmployeeAnnualReturns.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == taxAgentReferenceNumber
                    && x.Year == year && !x.IsDeleted).MapToTaxAgentAnnualReturnDetailsViewModels();
        }
        /// <summary>
        /// Same as the annual details query, further narrowed to one MonthId.
        /// </summary>
        public IQueryable<TaxAgentAnnualReturnDetailsViewModel> GetTaxAgentMonthlyReturnsDetails(string taxAgentReferenceNumber, int year, int month)
        {
            return _context.EmployeeMonthlyReturns.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == taxAgentReferenceNumber
                    && x.Year == year && x.MonthId == month && !x.IsDeleted).MapToTaxAgentMonthlyReturnDetailsViewModels();
        }

        /// <summary>
        /// A null office list becomes empty, so Contains matches nothing and the query yields no
        /// rows.
        /// </summary>
        public IQueryable<TaxAgentAnnualReturnSummaryViewModel> GetTaxAgentAnnualReturnsForValidation(List<long> revenueOffices, bool isApproval)
        {
            revenueOffices = revenueOffices ?? new List<long>();
            IQueryable<EmployeeAnnualReturn> query = _context.EmployeeAnnualReturns
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber != null && !x.IsDeleted
                && x.TaxAgent.RevenueOfficeId.HasValue && revenueOffices.Contains(x.TaxAgent.RevenueOfficeId.Value));

            // Rows rejected at validation (IsValidated false) match neither branch, so they drop
            // out of both the validation and the approval queues.
            if (isApproval)
            {
                query = query.Where(x => x.IsValidated == true && x.IsApproved == null);
            }
            else
            {
                query = query.Where(x => x.IsValidated == null);
            }

            return query.MapToTaxAgentAnnualReturnSummaryViewModelsWithCreatedDate();
        }

        /// <summary>
        /// bat must equal BatchId, which limits the results to one uploaded batch of the agent's
        /// return for that year.
        /// </summary>
        public IQueryable<TaxAgentAnnualReturnDetailsViewModel> GetTaxAgentAnnualReturnsForValidationDetails(string taxAgentReferenceNumber, int year, bool isApproval, string bat)
        {
            IQueryable<EmployeeAnnualReturn> query = _context.EmployeeAnnualReturns
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == taxAgentReferenceNumber && x.BatchId == bat
                && x.Year == year && !x.IsDeleted);

            if (isApproval)
            {
                query = query.Where(x => x.IsValidated == true && x.IsApproved == null);
            }
            else
            {
                query = query.Where(x => x.IsValidated == null);
            }

            return query.MapToTaxAgentAnnualReturnDetailsViewModels();
        }

        /// <summary>
        /// Applies a single validation or approval decision (input.Status) to every return that
        /// GetFilteredAnnualReturns selects from input. The status is written, the approval count
        /// is raised, rejected returns are deleted and approved ones get an assessment. One save
        /// call persists all of it.
        /// </summary>
        public CyveNoResponse PostTaxAgentAnnualReturnsForValidationDetails(AnnualReturnsInputViewModel input, ServiceUserInfo userInfo)
        {
            CyveNoResponse result = new CyveNoResponse();
            try
            {
                List<EmployeeAnnualReturn> returns = GetFilteredAnnualReturns(input).ToList();
                if (!returns.Any())
                {
                    result.StatusMessage = "Unknown Returns Information";
                    return result;
                }

                string createdBy = userInfo.Fullname + "<" + userInfo.Username + ">";
                int approvalTypeId = GetReturnsApprovalTypeId(input.IsApproval);
                // The approval record is built from the returns before their statuses change. It
                // is added to the context only after the loop, so it is saved together with the
                // return updates.
                EmployeeReturnsApproval approval = CreateReturnsApprovalRecord(input, userInfo, createdBy, approvalTypeId, returns);

                foreach (var annualReturn in returns.ToList())
                {
                    if (input.IsApproval)
                    {
                        annualReturn.IsApproved = input.Status;
                    }
                    else
                    {
                        annualReturn.IsValidated = input.Status;
                    }
                    // Counts decisions per return; for example, a return that is validated and
                    // later approved goes from 0 to 2.
                    annualReturn.ApprovalCount += 1;

                    // A false status at either stage removes the return and its related items,
                    // recorded under createdBy.
                    if (!input.Status)
                    {
                        DeleteReturnAndRelatedItems(annualReturn, createdBy);
                    }

                    if (input.IsApproval)
                    {
                        // IsApproved was just set to input.Status, so an assessment is created
                        // only for an approval with a true status, using the request's reference
                        // number.
                        if (annualReturn.IsApproved.GetValueOrDefault())
                        {
                            CreateAssessment(annualReturn, input.ReferenceNumber, userInfo);
                        }
                    }
                }

                _context.EmployeeReturnsApprovals.Add(approval);
                // If anything above throws, this save is skipped and the exception message is
                // returned with Status false.
                _context.SaveChanges();
                result.Status = true;
                result.StatusMessage = "Transaction Successful";
            }
            catch (Exception ex)
            {
                result.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }
            return result;
        }
    }
}
