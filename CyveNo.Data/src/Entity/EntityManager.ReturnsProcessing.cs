/*
 * Turns a staged upload batch into permanent annual or monthly returns, builds the queries that
 * pick tax-agent returns awaiting validation or approval, and gathers pending notifications into
 * one list. The two Process methods share one shape. Each staged row of the summary becomes a
 * return with six amount items, gross and deduction totals computed from those items, and the
 * merchant's maximum approval count stamped on it. The batch is saved in one SaveChanges, then its
 * taxpayers are passed to MapEmployeeToTaxAgent with the summary's tax agent. Failures inside
 * their try blocks come back as a CyveNoResponse carrying a message rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using GalriNo.Web;
using System.Data.Entity.Infrastructure;
using GalriNo.Extensions;
using GalriNo.EntityFramework.Extensions;
using CyveNo.Core.Domain;
using GalriNo.Utilities;
using Newtonsoft.Json;
using GalriNo;
using CyveNo.Core.Logging;
using GalriNo.Json.Extensions;
using Z.EntityFramework.Plus;
using GalriNo.Domain;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Converts every staged row of the summary into an EmployeeAnnualReturn and persists the
        /// whole batch; the response carries Status true once the save has succeeded, or the
        /// validation or exception text otherwise.
        /// </summary>
        public CyveNoResponse ProcessAnnualReturns(EmployeeAnnualReturnsTempSummary employeeAnnualReturnsTempSummary)
        {
            CyveNoResponse cyveNoResponse = new CyveNoResponse();

            // Materialised outside the try block, so a null EmployeeAnnualReturnsTemps collection
            // throws to the caller instead of becoming a failed response.
            var annualReturnsTemps = employeeAnnualReturnsTempSummary.EmployeeAnnualReturnsTemps.ToList();
            try
            {

                // Read once for the batch and copied onto every return built below.
                var maxApprovalCount = GetMerchantLocalSettingValue<int>(MerchantLocalSettingEnum.MaximumApprovalCount);

                // The first projection pairs each staged row with its six amount items, so the
                // second projection can both attach the items and total them.
                var annualReturns = annualReturnsTemps
                    .Select(a => new { a, item = new List<EmployeeAnnualReturnsItem>
                    {
                        new EmployeeAnnualReturnsItem
                        {
                            // Item ids 1 to 6 are assigned to Income, BenefitInKind, Pension,
                            // HealthInsurance, HousingFund and LifeAssurance in that order, and
                            // the totals below depend on casting these ids to
                            // EmployerReturnsTypeItemEnum. For example, items whose ids cast to
                            // Income and BenefitInKind holding 1000 and 200, with the other four
                            // holding 50, 30, 0 and 0, give GrossIncome 1200 and TotalDeductions
                            // 80.
                            ReturnsTypeItemId = 1,
                            Amount = a.Income.ToDecimalOrDefault()
                        },
                        new EmployeeAnnualReturnsItem
                        {
                            ReturnsTypeItemId = 2,
                            Amount = a.BenefitInKind.ToDecimalOrDefault()
                        },
                        new EmployeeAnnualReturnsItem
                        {
                            ReturnsTypeItemId = 3,
                            Amount = a.Pension.ToDecimalOrDefault()
                        },
                        new EmployeeAnnualReturnsItem
                        {
                            ReturnsTypeItemId = 4,
                            Amount = a.HealthInsurance.ToDecimalOrDefault()
                        },
                        new EmployeeAnnualReturnsItem
                        {
                            ReturnsTypeItemId = 5,
                            Amount = a.HousingFund.ToDecimalOrDefault()
                        },
                        new EmployeeAnnualReturnsItem
                        {
                            ReturnsTypeItemId = 6,
                            Amount = a.LifeAssurance.ToDecimalOrDefault()
                        },

                    }})
                    .Select(a => new EmployeeAnnualReturn
                    {
                        MerchantId = _merchant.MerchantId,

                        PeriodID = a.a.PeriodID,
                        Year = a.a.Year,
                        Months = a.a.Months.To<int>(),

                        TaxAgentReferenceNumber = a.a.TaxAgentReferenceNumber,
                        TaxPayerReferenceNumber = a.a.TaxPayerReferenceNumber,
                        Utin = a.a.Utin,
                        StaffId = a.a.StaffId,

                        Surname = a.a.Surname,
                        Othernames = a.a.Othernames,

                        EmployeeAnnualReturnsItems = a.item,

                        GrossIncome = a.item.Where(x => ((EmployerReturnsTypeItemEnum)x.ReturnsTypeItemId).IsIn(EmployerReturnsTypeItemEnum.Income,
                            EmployerReturnsTypeItemEnum.BenefitInKind)).Sum(x => x.Amount),
                        TotalDeductions = a.item.Where(x => ((EmployerReturnsTypeItemEnum)x.ReturnsTypeItemId).NotIn(EmployerReturnsTypeItemEnum.Income,
                            EmployerReturnsTypeItemEnum.BenefitInKind)).Sum(x => x.Amount),
                        Reliefs = a.a.Reliefs.ToDecimalOrDefault(),
                        TaxDeducted = a.a.TaxDeducted.ToDecimalOrDefault(),
                        TaxPayable = a.a.TaxPayable.ToDecimalOrDefault(),

                        TransactionId = a.a.TransactionId,

                        BatchId = a.a.BatchId,

                        CreatedDate = a.a.CreatedDate,
                        CreatedBy = a.a.CreatedBy,
                        RegMode = a.a.RegMode,
                        MaxApprovalCount = maxApprovalCount,
                        ReturnsClass = a.a.ReturnsClass,

                    })
                    .ToList();

                // All returns are added and saved together, so one entity that fails validation
                // fails the whole batch and none of it is written.
                _context.EmployeeAnnualReturns.AddRange(annualReturns);
                _context.SaveChanges();

                // Status is set before the tax-agent mapping runs, so if that mapping throws, the
                // catch fills in its message while Status stays true and the returns remain saved.
                cyveNoResponse.Status = true;

                // Passes the taxpayer reference of every saved return, the summary's tax agent
                // reference and the current merchant to MapEmployeeToTaxAgent.
                _context.MapEmployeeToTaxAgent(annualReturns.Select(x => x.TaxPayerReferenceNumber),
                    employeeAnnualReturnsTempSummary.TaxAgentReferenceNumber, _merchant);

            }
            catch (System.Data.Entity.Validation.DbEntityValidationException exception)
            {
                // Humanize turns the entity validation errors into a list that is serialised to
                // JSON for both the caller and the log; the exception itself is logged separately.
                var errors = exception.Humanize();
                cyveNoResponse.StatusMessage = errors.ToJsonString(true, true);
                CyveNoLog.Log.Error(errors.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", exception);
            }
            catch (Exception exception)
            {
                // Any other failure returns only the exception message; the full exception goes to
                // the log.
                cyveNoResponse.StatusMessage = exception.Message;
                CyveNoLog.LogException(exception);
            }

            return cyveNoResponse;
        }

        /// <summary>
        /// Same flow as ProcessAnnualReturns, but it builds EmployeeMonthlyReturn records from the
        /// same staged row type: Months becomes MonthId, the staged Period becomes PeriodValue, and
        /// no ReturnsClass is copied.
        /// </summary>
        public CyveNoResponse ProcessMonthlyReturns(EmployeeAnnualReturnsTempSummary employeeAnnualReturnsTempSummary)
        {
            CyveNoResponse cyveNoResponse = new CyveNoResponse();

            // As in the annual method, this runs before the try block.
            var annualReturnsTemps = employeeAnnualReturnsTempSummary.EmployeeAnnualReturnsTemps.ToList();
            try
            {

                var maxApprovalCount = GetMerchantLocalSettingValue<int>(MerchantLocalSettingEnum.MaximumApprovalCount);

                var monthlyReturns = annualReturnsTemps
                    .Select(a => new { a, item = new List<EmployeeMonthlyReturnsItem>
                    {
                        new EmployeeMonthlyReturnsItem
                        {
                            // Same id-to-amount layout as the annual items, so the gross and
                            // deduction totals are computed the same way.
                            ReturnsTypeItemId = 1,
                            Amount = a.Income.ToDecimalOrDefault()
                        },
                        new EmployeeMonthlyReturnsItem
                        {
                            ReturnsTypeItemId = 2,
                            Amount = a.BenefitInKind.ToDecimalOrDefault()
                        },
                        new EmployeeMonthlyReturnsItem
                        {
                            ReturnsTypeItemId = 3,
                            Amount = a.Pension.ToDecimalOrDefault()
                        },
                        new EmployeeMonthlyReturnsItem
                        {
                            ReturnsTypeItemId = 4,
                            Amount = a.HealthInsurance.ToDecimalOrDefault()
                        },
                        new EmployeeMonthlyReturnsItem
                        {
                            ReturnsTypeItemId = 5,
                            Amount = a.HousingFund.ToDecimalOrDefault()
                        },
                        new EmployeeMonthlyReturnsItem
                        {
                            ReturnsTypeItemId = 6,
                            Amount = a.LifeAssurance.ToDecimalOrDefault()
                        },

                    }})
                    .Select(a => new EmployeeMonthlyReturn
                    {
                        MerchantId = _merchant.MerchantId,

                        PeriodID = a.a.PeriodID,
                        Year = a.a.Year,
                        MonthId = a.a.Months.To<int>(),
                        PeriodValue = a.a.Period,



                        TaxAgentReferenceNumber = a.a.TaxAgentReferenceNumber,
                        TaxPayerReferenceNumber = a.a.TaxPayerReferenceNumber,
                        Utin = a.a.Utin,
                        StaffId = a.a.StaffId,

                        Surname = a.a.Surname,
                        Othernames = a.a.Othernames,

                        EmployeeMonthlyReturnsItems = a.item,

                        GrossIncome = a.item.Where(x => ((EmployerReturnsTypeItemEnum)x.ReturnsTypeItemId).IsIn(EmployerReturnsTypeItemEnum.Income,
                            EmployerReturnsTypeItemEnum.BenefitInKind)).Sum(x => x.Amount),
                        TotalDeductions = a.item.Where(x => ((EmployerReturnsTypeItemEnum)x.ReturnsTypeItemId).NotIn(EmployerReturnsTypeItemEnum.Income,
                            EmployerReturnsTypeItemEnum.BenefitInKind)).Sum(x => x.Amount),
                        Reliefs = a.a.Reliefs.ToDecimalOrDefault(),
                        TaxDeducted = a.a.TaxDeducted.ToDecimalOrDefault(),
                        TaxPayable = a.a.TaxPayable.ToDecimalOrDefault(),

                        TransactionId = a.a.TransactionId,

                        BatchId = a.a.BatchId,

                        CreatedDate = a.a.CreatedDate,
                        CreatedBy = a.a.CreatedBy,
                        RegMode = a.a.RegMode,
                        MaxApprovalCount = maxApprovalCount,

                    })
                    .ToList();

                _context.EmployeeMonthlyReturns.AddRange(monthlyReturns);
                // One save for the whole monthly batch; the returns and their item collections are
                // inserted together.
                _context.SaveChanges();

                // As in the annual method, Status is true before the mapping call, so a mapping
                // failure still reports true alongside an error message.
                cyveNoResponse.Status = true;

                _context.MapEmployeeToTaxAgent(monthlyReturns.Select(x => x.TaxPayerReferenceNumber),
                    employeeAnnualReturnsTempSummary.TaxAgentReferenceNumber, _merchant);

            }
            catch (System.Data.Entity.Validation.DbEntityValidationException exception)
            {
                var errors = exception.Humanize();
                cyveNoResponse.StatusMessage = errors.ToJsonString(true, true);
                CyveNoLog.Log.Error(errors.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", exception);
            }
            catch (Exception exception)
            {
                cyveNoResponse.StatusMessage = exception.Message;
                CyveNoLog.LogException(exception);
            }

            return cyveNoResponse;
        }

        /// <summary>
        /// Builds, without running, the query for this merchant's non-deleted monthly returns that
        /// carry a tax agent reference. IsValidated and IsApproved are tri-state, with null meaning
        /// not yet decided. With isApproval, the query keeps returns already validated as true and
        /// not yet approved or rejected. Otherwise it keeps returns not yet validated, whatever
        /// their approval value.
        /// </summary>
        private IQueryable<EmployeeMonthlyReturn> GetTaxAgentMonthlyReturnsForValidation(bool isApproval)
        {
            var monthlyReturnsQuery = _context.EmployeeMonthlyReturns.Where(x =>
                x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber != null && x.IsDeleted == false);

                if (isApproval)
                {
                    monthlyReturnsQuery = monthlyReturnsQuery.Where(x => x.IsValidated == true && x.IsApproved == null);
                }
                else
                {
                    monthlyReturnsQuery = monthlyReturnsQuery.Where(x => x.IsValidated == null);

                }

                return monthlyReturnsQuery;
            }

        /// <summary>
        /// Annual counterpart of GetTaxAgentMonthlyReturnsForValidation with the same filters; the
        /// query runs only when the caller enumerates it.
        /// </summary>
        private IQueryable<EmployeeAnnualReturn> GetTaxAgentAnnualReturnsForValidation(bool isApproval)
        {
            var annualReturnsQuery = _context.EmployeeAnnualReturns.Where(x =>
                x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber != null && x.IsDeleted == false);

            if (isApproval)
            {
                annualReturnsQuery = annualReturnsQuery.Where(x => x.IsValidated == true && x.IsApproved == null);
            }
            else
            {
                annualReturnsQuery = annualReturnsQuery.Where(x => x.IsValidated == null);

            }

            return annualReturnsQuery;
        }

        /// <summary>
        /// Collects eight pending-item sources into one list in a fixed order: annual returns,
        /// annual returns for approval, monthly returns, monthly returns for approval, payer
        /// returns, payer returns for approval, Tcc application, then Tcc approval. The optional
        /// userId is passed unchanged to every source.
        /// </summary>
        public List<TssNotificationSummary> GetPendingNotification(long? userId = null)
        {
            var pendingAnnualReturns = GetPendingAnnualReturns(false, userId);
            var pendingAnnualReturnsForApproval = GetPendingAnnualReturns(true, userId);
            var pendingMonthlyReturns = GetPendingMonthlyReturns(false, userId);
            var pendingMonthlyReturnsForApproval = GetPendingMonthlyReturns(true, userId);
            var pendingPayerReturns = GetPendingPayerReturns(false, userId);
            var pendingPayerReturnsForApproval = GetPendingPayerReturns(true, userId);
            var pendingTccApplication = GetPendingTccApplication(userId);
            var pendingTccApproval = GetPendingTccApproval(userId);

            // Every source is obtained before anything is appended, and each is materialised with
            // ToList as it is added.
            var model = new List<TssNotificationSummary>();

            model.AddRange(pendingAnnualReturns.ToList());
            model.AddRange(pendingAnnualReturnsForApproval.ToList());
            model.AddRange(pendingMonthlyReturns.ToList());
            model.AddRange(pendingMonthlyReturnsForApproval.ToList());
            model.AddRange(pendingPayerReturns.ToList());
            model.AddRange(pendingPayerReturnsForApproval.ToList());
            model.AddRange(pendingTccApplication.ToList());
            model.AddRange(pendingTccApproval.ToList());

            return model;
        }


    }
}
