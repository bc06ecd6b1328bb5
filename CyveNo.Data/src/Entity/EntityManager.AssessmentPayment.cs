/*
 * Builds the list of approved assessments that a taxpayer's tax clearance check relies on, scoped
 * to the current merchant held in `_merchant` and read through the shared `_context`.
 * `ApprovedAssessmentsForTcc` gets its period ids from the context, picks the newest valid
 * assessments in those periods and maps them to view models. For each one it fills `TotalIncome`
 * from the row itself or from per-assessment income sums. Two private `GetTotalIncomeBatch`
 * overloads do the summing: one keyed by assessment id over five income item tables, one keyed by
 * period over approved annual returns.
 */
using GalriNo.Exceptions;
using GalriNo.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Transactions;
using System.Web;
using System.Web.Http;

using Newtonsoft.Json;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.ViewModel;
using Z.EntityFramework.Plus;
using System.Data.Entity.Validation;
using CyveNo.Core.Extensions;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : GalriNo.DisposableObject
    {
        #region public List<AssessmentViewModel> ApprovedAssessmentsForTcc(string taxPayerReferenceNumber, int periodId)

        /// <summary>
        /// Returns at most three view models, newest assessment year first, or an empty list when
        /// nothing matches; `periodId` only selects which period set the context supplies.
        /// </summary>
        public List<AssessmentViewModel> ApprovedAssessmentsForTcc(string taxPayerReferenceNumber, int periodId)
        {
            var tccAssessmentYearList = _context.GetCurrentTccAssessmentYearList(periodId);
            // Only the `Value` of each year entry is used, as the set of `PeriodID`s an assessment
            // must fall in.
            var periodList = tccAssessmentYearList.Select(x => x.Value).ToList();

            // The ordering comes before `Take(3)`, so the three rows kept are those with the
            // highest `AssessmentYear`; deleted, invalid or other-merchant rows are never counted
            // toward the three.
            var query = _context.Assessments.Where(x => x.MerchantId == _merchant.MerchantId
                                                        && x.IsValid && !x.IsDeleted
                                                        && x.TaxPayerReferenceNumber == taxPayerReferenceNumber
                                                        && periodList.Contains(x.PeriodID))
                .OrderByDescending(x => x.AssessmentYear)
                .Take(3);

            // `query` is still an unexecuted query, so mapping it and selecting ids from it below
            // each send their own database request over the same filter.
            var assessments = query.MapToAssessmentViewModels(AssessmentValidationTranStatus.Assessments);

            // Batch compute TotalIncome for all assessment IDs
            var dAssessmentIds = query.Select(x => x.AssessmentId).ToList();
            // Gives one summed total per id in `dAssessmentIds`, with 0 for an id that has no
            // income items at all.
            var totalIncomes = GetTotalIncomeBatch(dAssessmentIds);

            GetTotalIncomeBatch(taxPayerReferenceNumber, new List<int> { periodId });

            var finalResult = assessments.ToList().Select(x => {
                // Priority: stored TotalIncome > batch computed total > GrossIncome
                decimal totalIncomeValue;
                // When the id is missing, `totalIncomeValue` stays 0, which makes the fallback
                // below pick `GrossIncome`; e.g. a stored `TotalIncome` of null with a batch sum
                // of 0 and a `GrossIncome` of 5000 yields 5000.
                totalIncomes.TryGetValue(x.AssessmentId, out totalIncomeValue);
              
                // Every field is copied unchanged except `TotalIncome`, so a field added to the
                // view model must be added here too or it comes back empty.
                return new AssessmentViewModel
                {
                    AssessmentId = x.AssessmentId,
                    AssessmentYear = x.AssessmentYear,
                    AssessmentCount = x.AssessmentCount,
                    AssessmentDate = x.AssessmentDate,
                    AssessmentNo = x.AssessmentNo,
                    TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                    CourtesyTitle = x.CourtesyTitle,
                    PayerUtin = x.PayerUtin,
                    PayerName = x.PayerName,
                    MerchantId = x.MerchantId,
                    Months = x.Months,
                    PeriodId = x.PeriodId,
                    TransactionId = x.TransactionId,
                    TotalIncome = x.TotalIncome ?? (totalIncomeValue > 0 ? totalIncomeValue : x.GrossIncome),
                    GrossIncome = x.GrossIncome,
                    TotalReliefs = x.TotalReliefs,
                    TotalDeductions = x.TotalDeductions,
                    TaxableIncome = x.TaxableIncome,
                    TaxCredit = x.TaxCredit,
                    TaxPayable = x.TaxPayable,
                    TaxPaid = x.TaxPaid,
                    NetPayable = x.NetPayable,
                    PaymentReceipt = x.PaymentReceipt,
                    RegMode = x.RegMode,
                    IsValid = x.IsValid,
                    CreatedDate = x.CreatedDate,
                    CreatedBy = x.CreatedBy,
                    TransType = x.TransType,
                    IsValidated = x.IsValidated,
                    IsApproved = x.IsApproved,
                    RevenueOfficeId = x.RevenueOfficeId,
                    RevenueOfficeName = x.RevenueOfficeName,
                    IncomeSourceDefinition = x.IncomeSourceDefinition,
                    IsEmployed = x.IsEmployed,
                    IsDisapproved = x.IsDisapproved,
                    Comments = x.Comments,
                    BusinessName = x.BusinessName,
                    EncodedAssessmentNo=x.EncodedAssessmentNo
                };
            }).ToList();

            return finalResult;
        }

        #endregion

        #region private/public methods

        /// <summary>
        /// Batch computes TotalIncome (income items + employment items) for multiple assessment IDs
        /// </summary>
        private Dictionary<long, decimal> GetTotalIncomeBatch(List<long> assessmentIds)
        {
            // An empty id list returns at once, so none of the five grouped queries below is run.
            if (!assessmentIds.Any()) return new Dictionary<long, decimal>();

            // Each source is summed per assessment in the database and brought back as an
            // id-to-total map; an assessment with no rows in a table is simply absent from that
            // map.
            var incomeWithDeduction = _context.PayerReturnsIncomeWithDeductionItems
                .Where(x => assessmentIds.Contains(x.AssessmentId))
                .GroupBy(x => x.AssessmentId)
                .Select(g => new { AssessmentId = g.Key, Total = g.Sum(x => x.GrossAmount) })
                .ToDictionary(x => x.AssessmentId, x => x.Total);

            var nonTaxable = _context.PayerReturnsNonTaxableIncomeItems
                .Where(x => assessmentIds.Contains(x.AssessmentId))
                .GroupBy(x => x.AssessmentId)
                .Select(g => new { AssessmentId = g.Key, Total = g.Sum(x => x.Amount) })
                .ToDictionary(x => x.AssessmentId, x => x.Total);

            var business = _context.PayerReturnsBusinessItems
                .Where(x => assessmentIds.Contains(x.AssessmentId))
                .GroupBy(x => x.AssessmentId)
                .Select(g => new { AssessmentId = g.Key, Total = g.Sum(x => x.NetProfit) })
                .ToDictionary(x => x.AssessmentId, x => x.Total);

            var otherIncome = _context.PayerReturnsOtherIncomeItems
                .Where(x => assessmentIds.Contains(x.AssessmentId))
                .GroupBy(x => x.AssessmentId)
                .Select(g => new { AssessmentId = g.Key, Total = g.Sum(x => x.Amount) })
                .ToDictionary(x => x.AssessmentId, x => x.Total);

            // Employment amounts sit on detail rows that carry no assessment id, so they are
            // joined to their parent employment item to group by that item's `AssessmentId`.
            var employment = _context
                .PayerReturnsEmploymentItemDetails
                .Join(_context.PayerReturnsEmploymentItems,
                    d => d.PayerEmploymentItemId,
                    e => e.PayerEmploymentItemId,
                    (d, e) => new { d, e })
                .Where(h => assessmentIds.Contains(h.e.AssessmentId))
                .GroupBy(h => h.e.AssessmentId)
                .Select(g => new { AssessmentId = g.Key, Total = g.Sum(h => h.d.Amount) })
                .ToDictionary(x => x.AssessmentId, x => x.Total);

            // Combine all sources per assessment
            var result = new Dictionary<long, decimal>();
            // Every requested id gets an entry, and a source with no rows adds 0; e.g. gross
            // amounts 1000, business profit 400 and nothing else give 1400. A repeated id rewrites
            // the same key with the same sum.
            foreach (var aid in assessmentIds)
            {
                incomeWithDeduction.TryGetValue(aid, out var v1);
                nonTaxable.TryGetValue(aid, out var v2);
                business.TryGetValue(aid, out var v3);
                otherIncome.TryGetValue(aid, out var v4);
                employment.TryGetValue(aid, out var v5);
                result[aid] = v1 + v2 + v3 + v4 + v5;
            }
            return result;
        }

        /// <summary>
        /// Batch computes TotalIncome from approved EmployeeAnnualReturns (TCC validation path).
        /// A period whose GrossIncome sum is NULL contributes 0.
        /// </summary>
        private Dictionary<int, decimal> GetTotalIncomeBatch(string taxPayerReferenceNumber, List<int> periodIds)
        {
            // A null, empty or whitespace reference throws before any other check, even when
            // `periodIds` is empty.
            if (string.IsNullOrWhiteSpace(taxPayerReferenceNumber))
                throw new ArgumentException("Invalid taxpayer reference number", nameof(taxPayerReferenceNumber));

            if (periodIds == null || !periodIds.Any())
                return new Dictionary<int, decimal>();

            // Exclude non-positive period ids from search criteria
            var searchPeriodIds = periodIds.Where(x => x > 0).Distinct().ToList();
            // If every id was zero or negative, an empty map is returned and no query runs.
            if (!searchPeriodIds.Any())
                return new Dictionary<int, decimal>();

            // Only approved rows count, and a row whose `IsDeleted` is null counts as not deleted.
            // Casting to `decimal?` lets a sum over null `GrossIncome` values come back as null,
            // which `?? 0` turns into 0.
            var tccAssessmentValidationTotals = _context.EmployeeAnnualReturns.AsNoTracking()
                .Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber
                            && searchPeriodIds.Contains(x.PeriodID)
                            && x.IsApproved == true
                            && x.IsDeleted != true)
                .GroupBy(x => x.PeriodID)
                .Select(g => new
                {
                    PeriodID = g.Key,
                    TotalIncome = g.Sum(x => (decimal?)x.GrossIncome) ?? 0
                })
                .ToDictionary(x => x.PeriodID, x => x.TotalIncome);

            // Initialize dictionary with all valid periods defaulting to 0
            var result = new Dictionary<int, decimal>();
            // Each searched period gets a key, with 0 when it has no approved returns, so callers
            // can index any positive id they passed without checking for it first.
            foreach (var id in searchPeriodIds)
            {
                tccAssessmentValidationTotals.TryGetValue(id, out var value);
                result[id] = value;
            }
            return result;
        }

        #endregion
    }
}
