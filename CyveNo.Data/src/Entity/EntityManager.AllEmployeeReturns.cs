/*
 * Finds one tax payer's employee annual returns for a year under the current merchant and releases
 * them only when at least one is approved. Rows match when either PeriodID or Year equals the
 * year. Each row is projected with its employer name and four deduction amounts, each fetched by
 * sub-query. The list and Status true are set only on the approved path; every other path returns
 * a message alone.
 */
using GalriNo;
using GalriNo.Extensions;
using Newtonsoft.Json;
using Z.EntityFramework.Plus;

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.ViewModel;
using GalriNo.Domain;
using System.Data.Entity.Core.Objects;
using System.Transactions;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        public CyveNoResponse<List<TaxReturnsEmployeeDetails>> GetAllTaxReturnsEmployeeDetails(string payerReferenceNumber, int year)
        {
            var resp = new CyveNoResponse<List<TaxReturnsEmployeeDetails>>();
            if (string.IsNullOrWhiteSpace(payerReferenceNumber))
            {
                resp.StatusMessage = "Payer Utin cannot be null/empty";
                return resp;
            }
            if (year <= 0)
            {
                resp.StatusMessage = "Tax return year is not valid";
                return resp;
            }
            // Year is tested against both PeriodID and Year, so a row matches if either column
            // holds it; for example, year 2022 finds a row whose Year is 2022 even when its
            // PeriodID is not 2022.
            var taxQry  = _context.EmployeeAnnualReturns.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerReferenceNumber && (x.PeriodID==year || x.Year==year) && !x.IsDeleted);
            // Each deduction field is a correlated sub-query on a fixed item type id.
            // FirstOrDefault gives the default value of Amount when the return has no item of that
            // id, and only the first item when it has several.
            var taxReturnDetails = taxQry.Select(x => new TaxReturnsEmployeeDetails()
            {
                EmployeeReturnsId = x.EmployeeReturnsId,
                EmployerName = x.TaxAgent.TaxAgentName,
                GrossIncome = x.GrossIncome,
                TaxPaid = x.TaxDeducted,
                NoOfMonths = x.Months,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                ApprovalStatus = x.IsApproved == true,
                Pension = _context.EmployeeAnnualReturnsItems.Where(i => i.EmployeeReturnsId == x.EmployeeReturnsId && i.ReturnsTypeItemId == 3).Select(i => i.Amount).FirstOrDefault(),
                HealthInsurance = _context.EmployeeAnnualReturnsItems.Where(i => i.EmployeeReturnsId == x.EmployeeReturnsId && i.ReturnsTypeItemId == 4).Select(i => i.Amount).FirstOrDefault(),
                HousingFund = _context.EmployeeAnnualReturnsItems.Where(i => i.EmployeeReturnsId == x.EmployeeReturnsId && i.ReturnsTypeItemId == 5).Select(i => i.Amount).FirstOrDefault(),
                LifeAssurance = _context.EmployeeAnnualReturnsItems.Where(i => i.EmployeeReturnsId == x.EmployeeReturnsId && i.ReturnsTypeItemId == 6).Select(i => i.Amount).FirstOrDefault(),
            }).ToList();

            if (taxReturnDetails == null || taxReturnDetails.Count() == 0)
            {
                resp.StatusMessage = "Employment Income has not been provided by the employer. Kindly contact the employer to file annual returns for the selected year,";
                return resp;
            }
            // A single approved row is enough to return every matched row, unapproved ones
            // included; for example, two returns with one approved yields both.
            if(taxReturnDetails.Any(x=>x.ApprovalStatus == true))
            {
                resp.ResponseObject = taxReturnDetails;
                resp.StatusMessage = "Employment Income Found";
                resp.Status = true;
            }
            else
            {
                resp.StatusMessage = "Employment Income is awaiting approval.";
            }
            return resp;
        }
    }
}
