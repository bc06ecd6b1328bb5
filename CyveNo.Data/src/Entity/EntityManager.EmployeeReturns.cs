/*
 * Read-only lookups over the tax context. Each builds its DTO inside an EF projection, so only the
 * listed columns are read. The employee-return lookup is scoped to the current merchant and wraps
 * its answer in a status response. The other three are not merchant-scoped, and they return null,
 * or an empty list, when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Transactions;
using GalriNo;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using System.Data.Entity;
using CyveNo.Core.Domain.ViewModel;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        public CyveNoResponse<TaxReturnsEmployeeDetails> GetTaxReturnsEmployeeDetails(string payerReferenceNumber, int year)
        {
            var response = new CyveNoResponse<TaxReturnsEmployeeDetails>();
            // Both checks return before any query runs, with Status left at its default.
            if (string.IsNullOrWhiteSpace(payerReferenceNumber))
            {
                response.StatusMessage = "Payer Utin cannot be null/empty";
                return response;
            }
            if (year <= 0)
            {
                response.StatusMessage = "Tax return year is not valid";
                return response;
            }
            // The requested year is compared with PeriodID. Sorting on IsApproved descending puts
            // an approved return first when the payer has both approved and unapproved rows for
            // the period. The employer name is read through the TaxAgent navigation property.
            var result = _context.EmployeeAnnualReturns.Where(x =>
                (x.MerchantId == _merchant.MerchantId) && (x.TaxPayerReferenceNumber == payerReferenceNumber) &&
                (x.PeriodID == year) && (!x.IsDeleted)).OrderByDescending(x => x.IsApproved).Select(x => new TaxReturnsEmployeeDetails()
                {
                    EmployeeReturnsId = x.EmployeeReturnsId,
                    EmployerName = x.TaxAgent.TaxAgentName,
                    GrossIncome = x.GrossIncome,
                    TaxPaid = x.TaxDeducted,
                    TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                    TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                    ApprovalStatus = (x.IsApproved == true)
                }).FirstOrDefault();
            // No row means the employer has filed nothing for this payer and period.
            if (result == null)
            {
                response.StatusMessage = "Employment Income has not been provided by the employer. Kindly contact the employer to file annual returns for the selected year";
                return response;
            }
            // An unapproved return comes back with Status unset and no ResponseObject. Only the
            // message tells the caller that it exists.
            if (result.ApprovalStatus)
            {
                response.ResponseObject = result;
                response.StatusMessage = "Employment Income Found";
                response.Status = true;
            }
            else
            {
                response.StatusMessage = $"Employment Income is awaiting approval.";
            }
            return response;
        }

        /// <summary>
        /// Matches on the payer reference and on AssessmentYear rendered as text, so
        /// TaxFiscalPeriod must be the plain year digits. Deleted rows are excluded, but invalid or
        /// unapproved ones are kept, and nothing is filtered by merchant.
        /// </summary>
        public async Task<List<AssessmentRecordDto>> GetAssessmentRecord(string taxPayerReferenceNumber, string TaxFiscalPeriod)
        {
            var assessments = await _context.Assessments.Where(x => ((x.TaxPayerReferenceNumber == taxPayerReferenceNumber) &&
                                                               (x.AssessmentYear.ToString() == TaxFiscalPeriod)
                                                               && (x.IsDeleted == false)))
                .Select(x => new AssessmentRecordDto
                {
                    AssessmentId = x.AssessmentId,
                    AssessmentDate = x.AssessmentDate,
                    AssessmentYear = x.AssessmentYear,
                    AssessmentNo = x.AssessmentNo,
                    MerchantId = x.MerchantId,
                    PeriodID = x.PeriodID,
                    TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                    Months = x.Months,
                    AssessmentCount = x.AssessmentCount,
                    GrossIncome = x.GrossIncome,
                    TotalReliefs = x.TotalReliefs,
                    TotalDeductions = x.TotalDeductions,
                    TaxableIncome = x.TaxableIncome,
                    TaxPayable = x.TaxPayable,
                    TaxCredit = x.TaxCredit,
                    TaxPaid = x.TaxPaid,
                    NetPayable = x.NetPayable,
                    CreatedBy = x.CreatedBy,
                    CreatedDate = x.CreatedDate,
                    TransactionId = x.TransactionId,
                    IsPaymentNormalise = x.IsPaymentNormalise,
                    PaymentReceipt = x.PaymentReceipt,
                    RegMode = x.RegMode,
                    IsValid = x.IsValid,
                    IsValidated = x.IsValidated,
                    IsApproved = x.IsApproved,
                    AssessmentNote = x.AssessmentNote,
                    IsDeleted = x.IsDeleted,
                    DeletedBy = x.DeletedBy,
                    DeletedDate = x.DeletedDate,
                    RevenueOfficeId = x.RevenueOfficeId,
                    IncomeSourceClassifyId = x.IncomeSourceClassifyId,
                    MaxApprovalCount = x.MaxApprovalCount,
                    ApprovalCount = x.ApprovalCount,
                    IsUploaded = x.IsUploaded,
                    IsFresh = x.IsFresh,
                    UserId = x.UserId,
                    IsMailSent = x.IsMailSent,
                    IsDownloadedToPDMS = x.IsDownloadedToPDMS,
                    PaymentCode = x.PaymentCode
                }).ToListAsync();
            return assessments;
        }

        public async Task<FiscalPeriodDto> GetFiscalPeriodByYear(string taxYear)
        {
            // A value that does not parse leaves Taxyear1 at 0, so the query then looks for
            // TaxYear 0.
            int.TryParse(taxYear, out var Taxyear1);
            // When several periods share a tax year, the first row in database order is returned.
            // The result is null when none exists.
            var fpDto = await _context.FiscalPeriods.Where(x => x.TaxYear == Taxyear1).Select(x => new FiscalPeriodDto()
            {
                DateCreated = x.DateCreated,
                EndPeriod = x.EndPeriod,
                IsActive = x.IsActive,
                IsDefault = x.IsDefault,
                IsOpen = x.IsOpen,
                Months = x.Months,
                PeriodID = x.PeriodID,
                PeriodName = x.PeriodName,
                StartPeriod = x.StartPeriod,
                TaxYear = x.TaxYear
            }).FirstOrDefaultAsync();

            return fpDto;

        }

        public async Task<TssUserInfo> GetCyvenoUserInfo(int selfServiceRoleId)
        {

            // Maps the first row for the role to UserId and SelfServiceRoleId. The result is null
            // when the role has no row.
            var userRoles = await _context.FcdbUserRoles.Where(x => (x.ssrole == selfServiceRoleId)).Select(x =>
              new TssUserInfo
              {
                  UserId = x.ssuser,
                  SelfServiceRoleId = x.ssrole
              }).FirstOrDefaultAsync();
            return userRoles;
        }
    }
}
