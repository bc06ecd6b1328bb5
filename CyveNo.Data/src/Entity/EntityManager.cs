/*
 * Answers merchant-scoped read queries over taxpayers, tax agents and fiscal periods, and stages
 * uploaded annual returns. Every query filters on the shared `_merchant.MerchantId`, and most read
 * through the shared `_context`. Listing methods return `IQueryable` projections so callers can
 * page or filter further before execution, while single-record lookups use `SingleOrDefault` and
 * yield null when nothing matches. The dashboard summary batches its counts as
 * Z.EntityFramework.Plus futures and builds its cards from them. `InsertAnnualReturnsTemp` writes
 * a summary row and its child rows in one save and reports the outcome through a response object
 * rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using GalriNo;
using GalriNo.Domain;
using GalriNo.EntityFramework;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Linq.Extensions;
using GalriNo.Utilities;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;
using Z.EntityFramework.Plus;

namespace CyveNo.Data.Entity;

public partial class EntityManager : DisposableObject
{
    /// <summary>
    /// Builds five dashboard cards, each pairing a count limited to the user's revenue offices
    /// (`Count`) with a merchant-wide count (`TotalCount`). The return, assessment and certificate
    /// cards count only the current fiscal period.
    /// </summary>
    public List<DashboardSummaryDto> GetPayerTypeSummary(ServiceUserInfo userInfo)
    {
        var merchantId = _merchant.MerchantId;

        // Keeps distinct positive office ids, so {3, 3, 0, -1, 5} becomes {3, 5}. A null user, or
        // `RevenueOffices` that is not a `List<long>`, gives an empty list, and every
        // office-scoped count is then zero.
        var revenueOffices = (userInfo?.RevenueOffices as List<long>)?.Distinct().Where(x => x > 0).ToList() ?? [];

        // `FutureValue` defers each count so the pending futures run together in one round trip
        // when a `.Value` is first read, instead of one query per card.
        var payerSummary = _context.TaxPayers.Where(x => x.MerchantId == merchantId).DeferredCount().FutureValue();
        var agentSummary = _context.TaxAgents.Where(x => x.MerchantId == merchantId).DeferredCount().FutureValue();

        // Payers without a revenue office are never counted here but are included in
        // `payerSummary`, so `Count` can be lower than `TotalCount` even for a user holding every
        // office.
        var officePayerSummary = _context.TaxPayers
            .Where(x => x.MerchantId == merchantId && x.RevenueOfficeId.HasValue
                                                   && revenueOffices.Contains(x.RevenueOfficeId.Value)).DeferredCount()
            .FutureValue();
        var officeAgentSummary = _context.TaxAgents
            .Where(x => x.MerchantId == merchantId && x.RevenueOfficeId.HasValue
                                                   && revenueOffices.Contains(x.RevenueOfficeId.Value)).DeferredCount()
            .FutureValue();

        //this block computes the fiscal year.
        var fiscalPeriod = _context.GetCurrentFiscalYear();
        // `PeriodID` scopes the period-based counts, and `TaxYear` appears only in the card
        // titles.
        var periodId = fiscalPeriod.PeriodID;
        var year = fiscalPeriod.TaxYear;

        //get the annual return summary
        var officeAnnualReturnSummary = _context.EmployeeAnnualReturns
            .Where(x => x.MerchantId == merchantId
                        && x.TaxAgentReferenceNumber != null
                        && !x.IsDeleted && x.PeriodID == periodId).DeferredCount().FutureValue();

        // An annual return has its office taken from its tax agent's `RevenueOfficeId`. Returns
        // whose agent has no office fall only into the merchant-wide total.
        var officeAnnualReturnSummaryId = _context.EmployeeAnnualReturns
            .Where(x => x.MerchantId == merchantId
                        && x.TaxAgentReferenceNumber != null
                        && !x.IsDeleted && x.PeriodID == periodId
                        && x.TaxAgent.RevenueOfficeId.HasValue
                        && revenueOffices.Contains(x.TaxAgent.RevenueOfficeId.Value)).DeferredCount().FutureValue();

        //get the Assessment summary
        var officeAssessmentSummary = _context.Assessments
            .Where(x =>
                x.MerchantId == merchantId
                && !x.IsDeleted && x.PeriodID == periodId).DeferredCount().FutureValue();

        //get the Tcc summary
        var officeTccSummary = _context.TaxCertificates
            .Where(x => x.MerchantId == merchantId && !x.IsDeleted && x.PeriodID == periodId)
            .DeferredCount().FutureValue();

        //get the Assessment summary by office
        var assessmentSummaryByOffice = _context.Assessments
            .Where(x =>
                x.MerchantId == merchantId
                && !x.IsDeleted && x.PeriodID == periodId
                && revenueOffices.Contains(x.RevenueOfficeId)).DeferredCount().FutureValue();

        //get the Tcc summary by office
        var tccSummaryByOffice = _context.TaxCertificates
            .Where(x => x.MerchantId == merchantId && !x.IsDeleted
                                                   && revenueOffices.Contains(x.RevenueOfficeId)
                                                   && x.PeriodID == periodId)
            .DeferredCount().FutureValue();

        // Cards are listed in display order. Every `.Value` read here is what runs the deferred
        // counts.
        var result = new List<DashboardSummaryDto>
        {
            new()
            {
                Name = $"Annual Returns ({year})",
                Count = officeAnnualReturnSummaryId.Value,
                Url = PageRedirectionUrl.AnnualReturns.EnsureEndsWith('/') ?? "",
                TotalCount = officeAnnualReturnSummary.Value,
                Icon = "fa fa-calendar-check"
            },
            new()
            {
                Name = $"Assessments  ({year})",
                Count = assessmentSummaryByOffice.Value,
                Url = PageRedirectionUrl.ViewAssessments.EnsureEndsWith('/') ?? "",
                TotalCount = officeAssessmentSummary.Value,
                Icon = "fa fa-file-alt"
            },
            new()
            {
                Name = $"TCC  ({year})",
                Count = tccSummaryByOffice.Value,
                Url = PageRedirectionUrl.ViewTaxClearanceCertificates.EnsureEndsWith('/') ?? "",
                TotalCount = officeTccSummary.Value,
                Icon = "fa fa-certificate"
            },
            new()
            {
                Name = "Taxpayers",
                Count = officePayerSummary.Value,
                Url = PageRedirectionUrl.ViewPayers.EnsureEndsWith('/') ?? "",
                TotalCount = payerSummary.Value,
                Icon = "fa fa-users"
            },
            new()
            {
                Name = "Tax Agents",
                Count = officeAgentSummary.Value,
                Url = PageRedirectionUrl.ViewAgents.EnsureEndsWith('/') ?? "",
                TotalCount = agentSummary.Value,
                Icon = "fa fa-user-tie"
            }
        };

        // A new list on each call, so callers may change it freely.
        return result;
    }

    /// <summary>
    /// Gives the selectable payer types as display names with the integer values of `PayerType`.
    /// These are the values `GetTaxPayerBasicInfo` expects.
    /// </summary>
    public List<NameValue<int>> GetTaxPayerTypes()
    {
        return new List<NameValue<int>>()
        {
            new("Employed", (int) PayerType.Employee),
            new("Self-Employed/Others", (int) PayerType.SelfEmployed)
        };
    }

    public IQueryable<TaxPayerBasicInfoDto> GetTaxPayerBasicInfo(int payerType)
    {
        // Only active payers of this merchant that already have a `PayerUtin` are listed.
        var query = _context.TaxPayers.Where(x => x.MerchantId == _merchant.MerchantId && x.IsActive
                                                                                      && x.PayerUtin != null);

        // Employment is inferred from whether the payer is linked to a tax agent reference.
        if (payerType == (int) PayerType.Employee)
        {
            query = query.Where(x => x.TaxAgentReferenceNumber != null);
        }
        else
        {
            // Any value other than `Employee`, including an unknown integer, falls into this
            // branch and returns payers with no agent reference.
            query = query.Where(x => x.TaxAgentReferenceNumber == null);
        }

        return query.MapToTaxPayerBasicInfoDto();
    }

    public IQueryable<TaxAgentBasicInfoDto> GetTaxAgentBasicInfo()
    {
        // Only active agents of this merchant with a `TaxAgentUtin` are listed.
        return _context.TaxAgents.Where(x => x.MerchantId == _merchant.MerchantId && x.IsActive
                                                                                  && x.TaxAgentUtin != null)
            .MapToTaxAgentBasicInfoDto();
    }

    /// <summary>
    /// For getting single taxagent. Eg when using reference number
    /// </summary>
    public TaxAgentBasicInfoDto GetTaxAgentBasicInfo(string agentReferenceNumber)
    {
        // Returns null when no agent matches. `SingleOrDefault` throws if the merchant has more
        // than one agent with the same reference.
        return _context.TaxAgents
            .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == agentReferenceNumber)
            .MapToTaxAgentBasicInfoDto().SingleOrDefault();
    }

    /// <summary>
    /// Lists payers in the given revenue offices, optionally limited to active payers and to
    /// employed or self-employed payers. It is read without change tracking.
    /// </summary>
    public IQueryable<TaxPayerViewModel> GetTaxPayers(List<long> revenues, PayerType? payerType = null,
        bool isActiveOnly = true,
        bool exemptPayerWithoutRevenueOffice = true)
    {
        var query = _context.TaxPayers.AsNoTracking().Where(x =>
            x.MerchantId == _merchant.MerchantId
            && (!isActiveOnly || x.IsActive)
            && x.PayerUtin != null);

        // With `revenues` = {3}, a payer in office 3 is kept in both branches and one in office 4
        // is dropped in both. A payer with no office is dropped when this flag is true and kept
        // when it is false.
        if (exemptPayerWithoutRevenueOffice)
        {
            query = query.Where(x => x.RevenueOfficeId.HasValue && revenues.Contains(x.RevenueOfficeId.Value));
        }
        else
        {
            query = query.Where(x => !x.RevenueOfficeId.HasValue || revenues.Contains(x.RevenueOfficeId.Value));
        }


        // A null `payerType` applies no employment filter. Otherwise the test matches
        // `GetTaxPayerBasicInfo`: `Employee` means an agent reference is present.
        if (payerType != null)
        {
            if (payerType == PayerType.Employee)
            {
                query = query.Where(x => x.TaxAgentReferenceNumber != null);
            }
            else
            {
                query = query.Where(x => x.TaxAgentReferenceNumber == null);
            }
        }

        return query.MapToPayerViewModels();
    }


    /// <summary>
    /// Only for Lite Registration
    /// </summary>
    public TaxPayerViewModel GeTaxPayer(string payerReferenceNumber)
    {
        // The same reference lookup as the methods below, differing only in the projection used.
        // Each returns null when nothing matches and throws on duplicates within the merchant.
        return _context.TaxPayers
            .Where(x => x.TaxPayerReferenceNumber == payerReferenceNumber &&
                        x.MerchantId == _merchant.MerchantId)
            .MapToPayerViewModelsFull().SingleOrDefault();
    }

    /// <summary>
    /// For Payer Details Page
    /// </summary>
    public TaxPayerBasicInfoDto GetTaxPayerBasic(string payerReferenceNumber)
    {
        return _context.TaxPayers
            .Where(x => x.TaxPayerReferenceNumber == payerReferenceNumber &&
                        x.MerchantId == _merchant.MerchantId)
            .MapToTaxPayerBasicInfoDto().SingleOrDefault();
    }

    /// <summary>
    /// For Payer Details Page
    /// </summary>
    public TaxPayerDetailsDto GetTaxPayerDetails(string payerReferenceNumber)
    {
        return _context.TaxPayers
            .Where(x => x.TaxPayerReferenceNumber == payerReferenceNumber &&
                        x.MerchantId == _merchant.MerchantId)
            .MapToTaxPayerDetailsDtos().SingleOrDefault();
    }

    public TaxPayerViewModel GetPayer(string payerReferenceNumber)
    {
        return _context.TaxPayers
            .Where(x => x.TaxPayerReferenceNumber == payerReferenceNumber &&
                        x.MerchantId == _merchant.MerchantId)
            .MapToPayerViewModels().SingleOrDefault();
    }

    /// <summary>
    /// Returns the `TaxPayer` entity itself through the context's default tracking, so changes made
    /// to it can be persisted by a later `SaveChanges` on the same context.
    /// </summary>
    public TaxPayer GetTaxPayerData(string payerReferenceNumber)
    {
        return _context.TaxPayers
            .SingleOrDefault(x => x.TaxPayerReferenceNumber == payerReferenceNumber &&
                                  x.MerchantId == _merchant.MerchantId);
    }

    /// <summary>
    /// A null search input yields an empty queryable instead of an exception, so callers can still
    /// compose and enumerate the result.
    /// </summary>
    public IQueryable<TaxAgentViewModel> GetTaxAgents(PayerSearchInput payerSearchInput, bool isActiveOnly = true)
    {
        if (payerSearchInput == null)
        {
            return Enumerable.Empty<TaxAgentViewModel>().AsQueryable();
        }

        // Besides merchant and active status, the two `WhereIf` filters are keyed on
        // `PayerWithUtinOnly` and on `PayerUtin` being non-blank.
        var query = _context.TaxAgents.Where(x => x.MerchantId == _merchant.MerchantId && (!isActiveOnly || x.IsActive))
            .WhereIf(payerSearchInput.PayerWithUtinOnly, payer => payer.TaxAgentUtin != null)
            .WhereIf(!payerSearchInput.PayerUtin.IsNullOrWhiteSpace(),
                payer => payer.TaxAgentUtin == payerSearchInput.PayerUtin);

        // Self-service users see only the agent whose reference equals their own
        // `ReferenceNumber`. Other users see agents in the offices listed in `RevenueOffices`.
        query = payerSearchInput.IsSelfServiceUser
            ? query.Where(x => x.TaxAgentReferenceNumber == payerSearchInput.ReferenceNumber)
            : query.Where(x => payerSearchInput.RevenueOffices.Contains(x.RevenueOfficeId.Value));


        return query.MapTaxAgentViewModels();
    }


    public TaxAgentViewModel GeTaxAgent(string taxAgentReferenceNumber)
    {
        // Full view model of one agent of this merchant, or null when the reference is unknown.
        return _context.TaxAgents
            .Where(x => x.TaxAgentReferenceNumber == taxAgentReferenceNumber &&
                        x.MerchantId == _merchant.MerchantId)
            .MapTaxAgentViewModelsFull().SingleOrDefault();
    }

    public IQueryable<TaxPayerViewModel> GeTaxAgentPayers(string taxAgentReferenceNumber)
    {
        // Active payers with a `PayerUtin` who are linked to the given agent reference.
        return _context.TaxPayers
            .Where(x => x.MerchantId == _merchant.MerchantId
                        && x.TaxAgentReferenceNumber == taxAgentReferenceNumber
                        && x.PayerUtin != null
                        && x.IsActive)
            .MapToPayerViewModels();
    }

    /// <summary>
    /// Returns open, active fiscal periods as (`TaxYear`, `PeriodID`) pairs, newest tax year first.
    /// This is the shape `InsertAnnualReturnsTemp` takes as its `period`.
    /// </summary>
    public List<NameValue<int, int>> GetFiscalYear(bool includeCurrentYear = false)
    {
        return
        [
            .. _context.FiscalPeriods.Where(x => x.IsOpen && x.IsActive)
                .Select(x => new NameValue<int, int>
                {
                    Name = x.TaxYear,
                    Value = x.PeriodID
                }).OrderByDescending(x => x.Name)
        ];
    }

    public List<NameValue<int, int>> GetAssessmentYears(bool includeCurrentYear = false)
    {
        // Active periods, open or not. The period whose `TaxYear` equals the current calendar year
        // is dropped unless `includeCurrentYear` is true.
        return
        [
            .._context.FiscalPeriods.Where(x => x.IsActive
                                               && (includeCurrentYear || x.TaxYear != DateTime.Today.Year))
                .Select(x => new NameValue<int, int>
                {
                    Name = x.TaxYear,
                    Value = x.PeriodID
                }).OrderByDescending(x => x.Name)
        ];
    }

    /// <summary>
    /// Stages a batch of annual return rows under one summary record. `period.Value` is the
    /// `PeriodID` and `period.Name` the year, as produced by `GetFiscalYear`.
    /// </summary>
    public CyveNoResponse<long> InsertAnnualReturnsTemp(List<AnnualReturnsTempDto> annualReturns,
        string taxAgentReferenceNumber,
        NameValue<int, int> period,
        NameValue<long> user, string regMode, int returnType)
    {
        var result = new CyveNoResponse<long>();

        // A null or empty list returns at once with only a message set. Nothing is written and
        // `Status` is not set to true.
        if (annualReturns is not {Count: > 0})
        {
            result.StatusMessage = "User list cannot be empty";
            return result;
        }

        try
        {
            // `ProcessedCount` starts at zero against `RecordCount`. Both rows and summary record
            // `ReturnsType` as 1, whatever `returnType` is.
            var employeesSummary = new EmployeeAnnualReturnsTempSummary
            {
                TaxAgentReferenceNumber = taxAgentReferenceNumber,
                PeriodID = period.Value,
                Year = period.Name,
                RecordCount = annualReturns.Count,
                ProcessedCount = 0,
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now,
                ReturnsType = 1
            };

            // One batch id, as 32 hex digits without hyphens, is shared by every row of this
            // upload. Each row also gets its own `TransactionId`.
            var batchId = Guid.NewGuid().ToString("N");

            // A zero or negative return type is stored as 1 in `ReturnsClass`. For example, -2
            // becomes 1, while 3 stays 3.
            if (returnType <= 0)
            {
                returnType = 1;
            }

            // Rows copy the summary's `CreatedDate` and `CreatedBy`, so the whole batch carries
            // one timestamp and creator.
            employeesSummary.EmployeeAnnualReturnsTemps = annualReturns.Select(item => new EmployeeAnnualReturnsTemp
            {
                Utin = item.Utin,
                Surname = item.Surname,
                Othernames = item.Othernames,
                StaffId = item.StaffId,
                Months = item.Months,
                Income = item.Income,
                TaxDeducted = item.TaxDeducted,
                BenefitInKind = item.BenefitInKind,
                Pension = item.Pension,
                HealthInsurance = item.HealthInsurance,
                HousingFund = item.HousingFund,
                LifeAssurance = item.LifeAssurance,
                Year = period.Name,
                TaxAgentReferenceNumber = taxAgentReferenceNumber,
                BatchId = batchId,
                PeriodID = period.Value,
                RegMode = regMode,
                CreatedDate = employeesSummary.CreatedDate,
                CreatedBy = employeesSummary.CreatedBy,
                TransactionId = Guid.NewGuid(),
                MerchantId = _merchant.MerchantId,
                ReturnsType = 1,
                ReturnsClass = returnType
            }).ToList();

            // Adding only the summary also inserts the attached child rows, and the single
            // `SaveChanges` writes them together.
            _context.EmployeeAnnualReturnsTempSummaries.Add(employeesSummary);
            _context.SaveChanges();
            result.Status = true;
            result.StatusMessage = "Annual Returns Submitted Successfully";
            // Read after `SaveChanges`, so the key of the saved summary is returned to the caller.
            result.ResponseObject = employeesSummary.EmployeeTempSummaryId;
        }
        catch (DbEntityValidationException e)
        {
            // Validation failures are turned into readable errors and returned as JSON in
            // `StatusMessage`, as well as being logged.
            var errors = e.Humanize();

            result.StatusMessage = errors.ToJsonString();

            CyveNoLog.Log.Error(errors.ToJsonString());
            CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", e);
        }
        catch (Exception ex)
        {
            // Any other failure returns only the exception message to the caller; the full
            // exception goes to the log. `Status` is left unset on every failure path.
            result.StatusMessage = ex.Message;
            CyveNoLog.LogException(ex);
        }

        return result;
    }

}
