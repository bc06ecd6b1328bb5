/*
 * Turns employee annual returns into approved PAYE assessments, moves monthly returns through
 * validation and approval, and calls a remote tax service. `CreateAssessment` finds any valid
 * assessment for the payer and year, and resolves the tax agent's revenue office. It then either
 * updates that assessment or invalidates it and adds a new one, maps the employee to the agent
 * through a stored procedure, and posts to the general ledger. Monthly returns move in two stages:
 * validation picks returns whose `IsValidated` is null, approval picks validated returns whose
 * `IsApproved` is null. Each decision is recorded as an `EmployeeReturnsApproval` with one detail
 * per return. All queries share `_context` and filter on `_merchant`.
 */
namespace CyveNo.Data.Entity
{
    using GalriNo.EntityFramework.Extensions;
    using GalriNo.Extensions;
    using GalriNo.Json.Extensions;
    using GalriNo.WebApi.Clients;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity.Validation;
    using System.Data.SqlClient;
    using System.Linq;
    using CyveNo.Core.Domain;
    using CyveNo.Core.Domain.Dto;
    using CyveNo.Core.Domain.Tax;
    using CyveNo.Core.Domain.ViewModel;
    using CyveNo.Core.Logging;
    using CyveNo.Core.Utilities;
    using EmployeeReturnsTypeEnum = CyveNo.Core.Domain.EmployeeReturnsType;

    public partial class EntityManager : GalriNo.DisposableObject
    {
        #region Employees

        /// <summary>
        /// Creates an assessment for an employee annual return
        /// </summary>
        public Assessment CreateAssessment(EmployeeAnnualReturn annualReturn, string taxAgentReferenceNumber, ServiceUserInfo userInfo)
        {
            // Any exception is logged and rethrown, so the caller still sees it.
            try
            {
                // Null is returned, with nothing changed, for a null return, a missing payer
                // reference, or an agent that is missing or has no revenue office.
                if (annualReturn == null) return null;

                var taxPayerRefNo = annualReturn.TaxPayerReferenceNumber;

                // The return's own payer reference wins, and the linked tax payer's reference is
                // the fallback.
                if (string.IsNullOrWhiteSpace(taxPayerRefNo))
                    taxPayerRefNo = annualReturn.TaxPayer?.TaxPayerReferenceNumber;

                if (string.IsNullOrWhiteSpace(taxPayerRefNo))
                    return null;

                // Looks for a valid, undeleted assessment for the same payer and year.
                var existingAssessment = _context.Assessments.FirstOrDefault(x =>
                        x.TaxPayerReferenceNumber == taxPayerRefNo
                        && x.AssessmentYear == annualReturn.Year
                        && x.IsValid == true
                        && x.IsDeleted == false);

                var agentRevenueOffice = _context.TaxAgents
                    .FirstOrDefault(x => x.TaxAgentReferenceNumber == taxAgentReferenceNumber)?.RevenueOfficeId;

                // This check comes before any change, so an unknown agent leaves the existing
                // assessment as it was.
                if (agentRevenueOffice == null)
                    return null;

                // An assessment that is neither approved nor validated is replaced: it is marked
                // invalid here, and a new one is built below.
                if (existingAssessment != null && existingAssessment.IsApproved != true && existingAssessment.IsValidated != true)
                {
                    existingAssessment.GrossIncomeEmployer = annualReturn.GrossIncome;
                    // mark as invalid
                    existingAssessment.IsValid = false;
                    existingAssessment.IsFresh = false; // Not a New Record
                }

                else if (existingAssessment != null)
                {
                    // An assessment that is already approved or validated is kept. Only its
                    // credit, receipt and employer gross are updated, with no new assessment,
                    // agent mapping or ledger post.
                    existingAssessment.TaxCredit = annualReturn.TaxDeducted;
                    existingAssessment.PaymentReceipt = $"PAYE {annualReturn.Year}";
                    existingAssessment.GrossIncomeEmployer = annualReturn.GrossIncome;
                    return existingAssessment;
                }

                // The cast follows the null check above.
                var newAssessment = CreateEmployeeAssessment(annualReturn, (long)agentRevenueOffice, userInfo?.UserId);
                // The new assessment is only added to the context and is not saved in this method.
                _context.Assessments.Add(newAssessment);
                // The stored procedure goes through `DBUtility`, not `_context`, so it runs right
                // away, before the assessment is saved.
                MapEmployeeToTaxAgent(taxAgentReferenceNumber, taxPayerRefNo);
                // The format is "Fullname<Username>"; a null `userInfo` gives "<>".
                var createdBy = $"{userInfo?.Fullname}<{userInfo?.Username}>";
                _context.PostToGeneralLedger(new List<Assessment>() { newAssessment }.MapToGeneralLedgerDtoEmployed(createdBy));
                return newAssessment;
            }
            catch (Exception e)
            {
                CyveNoLog.LogException(e);
                throw;
            }
        }


        private IQueryable<EmployeeAnnualReturn> GetFilteredAnnualReturns(AnnualReturnsInputViewModel input)
        {
            // Narrows to one agent, batch and year of this merchant, excluding deleted returns.
            var filter = _context.EmployeeAnnualReturns.Where(x => x.MerchantId == _merchant.MerchantId
                                                                   && x.TaxAgentReferenceNumber ==
                                                                   input.ReferenceNumber
                                                                   && x.BatchId == input.BatchId
                                                                   && x.Year == input.Year && !x.IsDeleted);
            // Validation takes returns not yet validated; approval takes validated returns with no
            // decision yet.
            return !input.IsApproval ? filter.Where(x => x.IsValidated == null) : filter.Where(x => x.IsValidated == true && x.IsApproved == null);
        }

        private int GetReturnsApprovalTypeId(bool isApproval)
        {
            return isApproval ? (int)EmployeeReturnsApprovalTypeEnum.Approval : (int)EmployeeReturnsApprovalTypeEnum.Validation;
        }

        private EmployeeReturnsApproval CreateReturnsApprovalRecord(AnnualReturnsInputViewModel input, ServiceUserInfo userInfo, string createdBy, int typeId, IEnumerable<EmployeeAnnualReturn> annualReturns)
        {
            // `userInfo` is dereferenced, so it must not be null. Each return becomes one detail
            // whose `RecordId` is its id as a string.
            return new EmployeeReturnsApproval()
            {
                TaxAgentReferenceNumber = input.ReferenceNumber,
                ReturnsApprovalTypeId = typeId,
                ApprovalDate = DateTime.Now,
                ApprovalStatus = input.Status,
                ApprovedBy = createdBy,
                Year = input.Year,
                UserId = userInfo.UserId,
                Comments = input.Comments,
                ReturnsType = (int)EmployeeReturnsTypeEnum.Annual,
                BatchId = input.BatchId,
                EmployeeReturnsApprovalDetails = annualReturns.Select(x => new EmployeeReturnsApprovalDetail
                {
                    RecordId = x.EmployeeReturnsId.ToString()
                }).ToList()
            };
        }

        private void DeleteReturnAndRelatedItems(EmployeeAnnualReturn annualReturn, string createdBy)
        {
            // Queues removal of the return's item rows and of the return itself; nothing is
            // written until the context saves.
            var employeeAnnualReturnsItems = _context.EmployeeAnnualReturnsItems
                .Where(x => x.EmployeeReturnsId == annualReturn.EmployeeReturnsId).ToList();

            _context.EmployeeAnnualReturnsItems.RemoveRange(employeeAnnualReturnsItems);

            annualReturn.IsDeleted = true;
            annualReturn.DeletedDate = DateTime.Now;
            annualReturn.DeletedBy = createdBy;
            _context.EmployeeAnnualReturns.Remove(annualReturn);
        }

        private void MapEmployeeToTaxAgent(string taxAgentReferenceNumber, string taxPayerReferenceNumber)
        {
            var sqlCommand = new SqlCommand("[dbo].[mapEmployeeToTaxAgent]")
            {
                CommandType = CommandType.StoredProcedure
            };

            sqlCommand.Parameters.AddWithValue("@MerchantCode", Convert.ToString(_merchant.MerchantCode));
            sqlCommand.Parameters.AddWithValue("@TaxAgentReferenceNumber", Convert.ToString(taxAgentReferenceNumber));
            sqlCommand.Parameters.AddWithValue("@TaxPayerReferenceNumber",
                Convert.ToString(taxPayerReferenceNumber));

            // `@ErrMsg` and `@ErrID` are output parameters, read back after the call.
            sqlCommand.Parameters.Add("@ErrMsg", SqlDbType.VarChar, 500);
            sqlCommand.Parameters["@ErrMsg"].Direction = ParameterDirection.Output;

            sqlCommand.Parameters.Add("@ErrID", SqlDbType.Int, 2);
            sqlCommand.Parameters["@ErrID"].Direction = ParameterDirection.Output;

            DBUtility.ExecuteSqlCommand(sqlCommand, Constants.Conns);

            // A positive `@ErrID` is only logged as information; nothing is thrown.
            if ((int)sqlCommand.Parameters["@ErrID"].Value > 0)
            {
                CyveNoLog.Log.Info("Update Central Registration with TaxAgentReference Number " + taxAgentReferenceNumber + " For Payer with " + taxPayerReferenceNumber);
            }
        }

        /// <summary>
        /// The validation stage always gets an empty list. For approval, records for the given
        /// batch are returned first. If there are none, every annual record for the agent and year
        /// is returned, whatever its batch.
        /// </summary>
        public List<AgentReturnsApprovalDetails> GetTaxAgentReturnsApprovalDetails(string taxAgentReferenceNumber, int year, bool isApproval, string batchId = null)
        {
            List<AgentReturnsApprovalDetails> returnsApprovalDetailsBatcherdList = new List<AgentReturnsApprovalDetails>();
            if (!isApproval)
                return new List<AgentReturnsApprovalDetails>();
            returnsApprovalDetailsBatcherdList = _context.EmployeeReturnsApprovals.Where(a => a.TaxAgentReferenceNumber == taxAgentReferenceNumber 
                        && a.Year == year && a.ReturnsType == (int)EmployeeReturnsTypeEnum.Annual && a.BatchId == batchId)
                        .MapToAgentReturnsApprovalDetails().ToList();
            if(returnsApprovalDetailsBatcherdList.Any())
            {
                return returnsApprovalDetailsBatcherdList;
            }
            else
            {
                return _context.EmployeeReturnsApprovals.Where(a => a.TaxAgentReferenceNumber == taxAgentReferenceNumber
                        && a.Year == year && a.ReturnsType == (int)EmployeeReturnsTypeEnum.Annual)
                        .MapToAgentReturnsApprovalDetails().ToList();
            }
        }
        #endregion

        #region Monthly Returns

        public IQueryable<TaxAgentAnnualReturnSummaryViewModel> GetTaxAgentMonthlyReturnsForValidation(List<long> revenueOffices, bool isApproval)
        {
            // Keeps this merchant's undeleted returns that have an agent whose revenue office is
            // in `revenueOffices`.
            var records = _context.EmployeeMonthlyReturns.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber != null && !x.IsDeleted && revenueOffices.Contains(x.TaxAgent.RevenueOfficeId.Value));

            // The stage filter is the same as in `GetFilteredAnnualReturns`.
            if (isApproval)
                records = records.Where(x => x.IsValidated == true && x.IsApproved == null);
            else
                records = records.Where(x => x.IsValidated == null);

            return records.MapToTaxAgentMonthlyReturnSummaryViewModels();
        }

        public IQueryable<TaxAgentAnnualReturnDetailsViewModel> GetTaxAgentMonthlyReturnsForValidationDetails(string taxAgentReferenceNumber, int year, int month, bool isApproval)
        {
            // Narrows to one agent, year and month.
            var records = _context.EmployeeMonthlyReturns.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == taxAgentReferenceNumber && x.Year == year && x.MonthId == month && !x.IsDeleted);

            if (isApproval)
                records = records.Where(x => x.IsValidated == true && x.IsApproved == null);
            else
                records = records.Where(x => x.IsValidated == null);

            return records.MapToTaxAgentMonthlyReturnDetailsViewModels();
        }

        /// <summary>
        /// Applies one decision to every pending monthly return of the agent's month. A rejection
        /// soft-deletes the returns, and an approval also creates deduction accounts. Everything is
        /// saved at once.
        /// </summary>
        public CyveNoResponse PostTaxAgentMonthlyReturnsForValidationDetails(AnnualReturnsInputViewModel input, ServiceUserInfo userInfo)
        {
            var result = new CyveNoResponse();

            try
            {
                var filter = _context.EmployeeMonthlyReturns.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == input.ReferenceNumber && x.Year == input.Year && x.MonthId == input.Month && !x.IsDeleted);

                filter = input.IsApproval ? filter.Where(x => x.IsValidated == true && x.IsApproved == null) : filter.Where(x => x.IsValidated == null);

                // When nothing is pending, nothing is written and `Status` stays false.
                if (filter.Any() == false)
                {
                    result.StatusMessage = "Unknown Returns Information";
                    return result;
                }

                var typeId = input.IsApproval
                    ? (int)EmployeeReturnsApprovalTypeEnum.Approval
                    : (int)EmployeeReturnsApprovalTypeEnum.Validation;

                var createdBy = $"{userInfo.Fullname}<{userInfo.Username}>";

                var returnsApproval = new EmployeeReturnsApproval()
                {
                    TaxAgentReferenceNumber = input.ReferenceNumber,
                    ReturnsApprovalTypeId = typeId,
                    ApprovalDate = DateTime.Now,
                    ApprovalStatus = input.Status,
                    ApprovedBy = createdBy,
                    UserId = userInfo.UserId,
                    Comments = input.Comments,
                    ReturnsType = (int)EmployeeReturnsTypeEnum.Monthly,
                    EmployeeReturnsApprovalDetails = filter.ToList().Select(x => new EmployeeReturnsApprovalDetail
                    {
                        RecordId = x.MonthlyReturnsId.ToString()
                    }).ToList()
                };

                // Enumerating the query loads tracked entities, so the changes made here are saved
                // by `SaveChanges` below.
                foreach (var monthlyReturn in filter)
                {
                    if (input.IsApproval)
                        monthlyReturn.IsApproved = input.Status;
                    else
                        monthlyReturn.IsValidated = input.Status;

                    // The count rises on every decision, whether validation or approval,
                    // acceptance or rejection.
                    monthlyReturn.ApprovalCount += 1;

                    // A rejection soft-deletes the return, which drops it out of both stage
                    // filters.
                    if (!input.Status)
                    {
                        monthlyReturn.IsDeleted = true;
                        monthlyReturn.DeletedDate = DateTime.Now;
                        monthlyReturn.DeletedBy = createdBy;
                    }
                }

                // Create Monthly Deduction Account Here
                if (input.IsApproval && input.Status)
                {
                    // The query runs again against the database, where the decision is not yet
                    // written, so it yields the same returns.
                    _context.EmployeeMonthlyDeductionAccounts.AddRange(filter.MapToEmployeeMonthlyDeductionAccounts(createdBy));
                }

                _context.EmployeeReturnsApprovals.Add(returnsApproval);

                // The return updates, the approval record and any deduction accounts are saved
                // together.
                _context.SaveChanges();

                result.Status = true;
                result.StatusMessage = "Transaction Successful";

            }
            catch (DbEntityValidationException e)
            {
                // On a validation failure the errors are serialized into `StatusMessage` and
                // logged.
                var errorMessage = e.Humanize();

                result.StatusMessage = errorMessage.ToJsonString(true);

                CyveNoLog.Log.Error(errorMessage.ToJsonString(true));

                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", e);
            }
            catch (Exception e)
            {
                result.StatusMessage = e.Message;

                CyveNoLog.LogException(e);
            }

            return result;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The assessment is created already valid, validated and approved. Tax payable and tax
        /// credit both equal the tax deducted, and tax paid starts at 0.
        /// </summary>
        private Assessment CreateEmployeeAssessment(EmployeeAnnualReturn annualReturn, long agentRevenueOffice, long? userId)
        {
            var employeeAnnualReturn = annualReturn;

            // The payer reference falls back to the linked tax payer, as in `CreateAssessment`.
            var taxPayerRefNo = string.IsNullOrWhiteSpace(annualReturn.TaxPayerReferenceNumber) ? annualReturn.TaxPayer?.TaxPayerReferenceNumber : annualReturn.TaxPayerReferenceNumber;
            // The next count is taken per merchant, payer and period.
            var nextAssessmentCount = _context.GetNextAssessmentNo(_merchant.MerchantId, taxPayerRefNo, annualReturn.PeriodID);
            // The UTIN comes from the linked tax payer when it is loaded, otherwise from the
            // return. The assessment number is UTIN/year/count, so a count of 3 ends in "/3".
            var payeUTIN = employeeAnnualReturn.TaxPayer != null ? employeeAnnualReturn.TaxPayer.PayerUtin : employeeAnnualReturn.Utin;

            var newAssessment = new Assessment
            {
                MerchantId = _merchant.MerchantId,
                AssessmentDate = DateTime.Now,
                AssessmentYear = employeeAnnualReturn.Year,
                AssessmentCount = nextAssessmentCount,
                AssessmentNo = $"{payeUTIN}/{employeeAnnualReturn.Year}/{nextAssessmentCount}",
                TaxPayerReferenceNumber = taxPayerRefNo,
                PeriodID = employeeAnnualReturn.PeriodID,
                Months = 12,
                GrossIncomeEmployer = employeeAnnualReturn.GrossIncome,
                GrossIncome = employeeAnnualReturn.GrossIncome,
                TotalIncome = employeeAnnualReturn.GrossIncome,
                TotalReliefs = employeeAnnualReturn.Reliefs,
                TotalDeductions = employeeAnnualReturn.TotalDeductions,
                TaxCredit = employeeAnnualReturn.TaxDeducted,
                TaxPayable = employeeAnnualReturn.TaxDeducted,
                TaxPaid = 0,
                IsPaymentNormalise = true,
                TransactionId = Guid.NewGuid(),
                CreatedBy = employeeAnnualReturn.CreatedBy,
                CreatedDate = DateTime.Now,
                IsValid = true,
                IsValidated = true, // no longer need to validate
                IsApproved = true, // no longer need to approve
                RegMode = employeeAnnualReturn.RegMode,
                RevenueOfficeId = agentRevenueOffice,
                PaymentReceipt = $"PAYE {employeeAnnualReturn.Year}",
                IsFresh = true,
                UserId = userId,
                IncomeSourceClassifyId = (int)IncomeSourceClassificationEnum.Paye
            };

            return newAssessment;
        }

        /// <summary>
        /// Same shape as `CreateEmployeeAssessment`, with these differences: no payer-reference
        /// fallback, no employer gross, a tax credit of 0, and tax paid equal to the tax deducted.
        /// </summary>
        private Assessment CreateEmployeeAssessments(EmployeeAnnualReturn annualReturn, long agentRevenueOffice, long? userId)
        {
            var employeeAnnualReturn = annualReturn;

            var nextAssessmentCount = _context.GetNextAssessmentNo(_merchant.MerchantId, annualReturn.TaxPayerReferenceNumber, annualReturn.PeriodID);
            var payeUTIN = employeeAnnualReturn.TaxPayer != null ? employeeAnnualReturn.TaxPayer.PayerUtin : employeeAnnualReturn.Utin;

            return new Assessment
            {
                MerchantId = _merchant.MerchantId,
                AssessmentDate = DateTime.Now,
                AssessmentYear = employeeAnnualReturn.Year,
                AssessmentCount = nextAssessmentCount,
                AssessmentNo = $"{payeUTIN}/{employeeAnnualReturn.Year}/{nextAssessmentCount}",
                TaxPayerReferenceNumber = employeeAnnualReturn.TaxPayerReferenceNumber,
                PeriodID = employeeAnnualReturn.PeriodID,
                Months = 12,
                GrossIncome = employeeAnnualReturn.GrossIncome,
                TotalIncome = employeeAnnualReturn.GrossIncome,
                TotalReliefs = employeeAnnualReturn.Reliefs,
                TotalDeductions = employeeAnnualReturn.TotalDeductions,
                TaxCredit = 0,
                TaxPayable = employeeAnnualReturn.TaxDeducted,
                TaxPaid = employeeAnnualReturn.TaxDeducted,
                IsPaymentNormalise = true,
                TransactionId = Guid.NewGuid(),
                CreatedBy = employeeAnnualReturn.CreatedBy,
                CreatedDate = DateTime.Now,
                IsValid = true,
                IsValidated = true, // no longer need to validate
                IsApproved = true, // no longer need to approve
                RegMode = employeeAnnualReturn.RegMode,
                RevenueOfficeId = agentRevenueOffice,
                PaymentReceipt = $"PAYE {employeeAnnualReturn.Year}",
                IsFresh = true,
                UserId = userId,
                IncomeSourceClassifyId = (int)IncomeSourceClassificationEnum.Paye
            };
        }
        #endregion

        #region Post Tax Calculation Microservice
        /// <summary>
        /// Posts the list and year to "Tax/Returns" at the service URL read from the merchant's
        /// local settings, and returns the list the wrapper gives back.
        /// </summary>
        public List<TaxInfoModel> PostToService(List<TaxInfoModel> taxList, int year)
        {
            var body = new TaxCompositeBody
            {
                Year = year,
                TaxInfoModels = taxList
            };

            // get our httpClient object
            var httpClient = new MiHttpServiceWrapper(GetMerchantLocalSettingValue<string>(MerchantLocalSettingEnum.CyraliaBankTaxServiceUrl));

            var postTaxCalcResponse = httpClient.PostToRemoteService<TaxCompositeBody, List<TaxInfoModel>>("Tax/Returns", body);

            return postTaxCalcResponse;
        }
        #endregion

        #region Additional Returns - Only called by Upload Additional Returns Function for Employees
        /// <summary>
        /// Recomputes tax on the combined income of every stored, undeleted return with the same
        /// UTIN and period for this merchant. The remote computation supplies tax payable and
        /// reliefs.
        /// </summary>
        private Assessment CreateEmployeeAssessmentForAdditionalReturns(EmployeeAnnualReturn annualReturn, long agentRevenueOffice, long? userId)
        {
            var employeeAnnualReturn = annualReturn;

            var nextAssessmentCount = _context.GetNextAssessmentNo(_merchant.MerchantId, annualReturn.TaxPayerReferenceNumber, annualReturn.PeriodID);
            var payeUTIN = employeeAnnualReturn.TaxPayer != null ? employeeAnnualReturn.TaxPayer.PayerUtin : employeeAnnualReturn.Utin;

            var annualReturns = _context.EmployeeAnnualReturns.Where(y => y.MerchantId == _merchant.MerchantId && y.Utin == payeUTIN && y.PeriodID == annualReturn.PeriodID && y.IsDeleted == false).ToList();

            // `Convert.ToDecimal` turns a null into 0, so gross incomes of 100, null and 50 sum to
            // 150.
            decimal totalGrossIncome = annualReturns.Sum(h => Convert.ToDecimal(h.GrossIncome));

            decimal totalTaxPaid = annualReturns.Sum(h => Convert.ToDecimal(h.TaxDeducted));

            decimal totalReliefsAndDeductions = annualReturns.Sum(h => Convert.ToDecimal(h.TotalDeductions));

            // The list holds a single entry, so the loop below runs once.
            var model = new List<TaxInfoModel>
                {
                    new TaxInfoModel
                    {
                        ID = employeeAnnualReturn.TransactionId,
                        Months = 12,
                        TotalIncome = totalGrossIncome.ToDecimalOrDefault(),
                        TotalDeductions = 0.0M
                    }
                };

            var newTax = new List<TaxInfoModel>();
            foreach (var item in model)
            {
                var taxComputeRequest = new TaxComputeRequest
                {
                    GrossIncome = Convert.ToDecimal(item.TotalIncome),
                    NoOfMonths = Convert.ToInt32(item.Months),
                    TaxFiscalPeriod = !string.IsNullOrEmpty(annualReturn.Year.ToString()) ? annualReturn.Year.ToString() : (DateTime.Now.Year + 1).ToString(),
                };

                // Blocks the calling thread until the asynchronous computation finishes.
                var computeResponse = ComputeTaxBasedFinacialAct2023Async(taxComputeRequest).GetAwaiter().GetResult();

                if (computeResponse is not null && computeResponse.Succeeded && computeResponse.Data is not null)
                {
                    newTax.Add(new TaxInfoModel
                    {
                        TaxPayable = Math.Round(Convert.ToDecimal(computeResponse.Data.FinalProRatedTaxPayable), 2),
                        TotalReliefs = Math.Round(Convert.ToDecimal(computeResponse.Data.TotalReliefs), 2),
                    });
                }
                else
                {
                    // A failed or empty result throws, so no assessment is built.
                    throw new InvalidOperationException("Tax computation returned no result.");
                }
            }

            var assessment = new Assessment()
            {
                MerchantId = _merchant.MerchantId,
                AssessmentDate = DateTime.Now,
                AssessmentYear = employeeAnnualReturn.Year,
                AssessmentCount = nextAssessmentCount,
                AssessmentNo = $"{payeUTIN}/{employeeAnnualReturn.Year}/{nextAssessmentCount}",
                TaxPayerReferenceNumber = employeeAnnualReturn.TaxPayerReferenceNumber,
                PeriodID = employeeAnnualReturn.PeriodID,
                Months = 12,
                GrossIncome = totalGrossIncome,
                TotalIncome = totalGrossIncome,
            };

            // Reliefs and tax payable are rounded to 2 places, with 0 as the fallback.
            assessment.TotalReliefs = newTax.FirstOrDefault()?.TotalReliefs ?? 0;
            // Deductions are the summed return deductions, while reliefs come from the service.
            assessment.TotalDeductions = totalReliefsAndDeductions.ToDecimalOrDefault();
            assessment.TaxCredit = 0;
            assessment.TaxPayable = newTax.FirstOrDefault()?.TaxPayable ?? 0;
            // Tax paid is the total tax already deducted across the summed returns.
            assessment.TaxPaid = totalTaxPaid;
            assessment.IsPaymentNormalise = true;
            assessment.TransactionId = Guid.NewGuid();
            assessment.CreatedBy = employeeAnnualReturn.CreatedBy;
            assessment.CreatedDate = DateTime.Now;
            assessment.IsValid = true;
            assessment.IsValidated = true; // no longer need to validate
            assessment.IsApproved = true; // no longer need to approve
            assessment.RegMode = employeeAnnualReturn.RegMode;
            assessment.RevenueOfficeId = agentRevenueOffice;
            assessment.PaymentReceipt = $"PAYE {employeeAnnualReturn.Year}";
            assessment.IsFresh = true;
            assessment.UserId = userId;
            assessment.IncomeSourceClassifyId = (int)IncomeSourceClassificationEnum.Paye;

            return assessment;
        }
        #endregion
    }
}
