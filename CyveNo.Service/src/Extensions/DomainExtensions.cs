/*
 * Converts lists of employee annual-return staging records into two other shapes. One is a DTO
 * that copies each field across, and the other is a tax info model that keeps only the transaction
 * id, a month count, income and deductions. Both are extension methods that project with LINQ
 * Select and finish with ToList, so each returns a new list of the same length and order as its
 * input.
 */
using CyveNo.Core.Domain.Tax;
using CyveNo.Data;
using CyveNo.Service.Organisation.Dto;

using GalriNo.Extensions;

using System.Collections.Generic;
using System.Linq;

namespace CyveNo.Service.Extensions
{
    public static class DomainExtensions
    {
        /// <summary>
        /// Copies fields one to one, except that the DTO's StaffTin is taken from the record's
        /// Utin; amounts and Months stay as the strings stored on the record.
        /// </summary>
        public static List<EmployeeAnnualReturnsTempDto> MapToAnnualReturnsTempDtos(this List<EmployeeAnnualReturnsTemp> employeeAnnualReturnsTemps)
        {
            return employeeAnnualReturnsTemps.Select(x => new EmployeeAnnualReturnsTempDto
            {
                EmployeeTempId = x.EmployeeTempId,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                Surname = x.Surname,
                Othernames = x.Othernames,
                Year = x.Year,
                StaffTin = x.Utin,
                StaffId = x.StaffId,
                Months = x.Months,
                Income = x.Income,
                BenefitInKind = x.BenefitInKind,
                Pension = x.Pension,
                HealthInsurance = x.HealthInsurance,
                HousingFund = x.HousingFund,
                LifeAssurance = x.LifeAssurance,
                TaxDeducted = x.TaxDeducted,
                ResponseMessage = x.ResponseMessage,
                ResponseStatus = x.ResponseStatus
            }).ToList(); ;
        }

        public static List<TaxInfoModel> MapToTaxInfoModels(this List<EmployeeAnnualReturnsTemp> annualReturns)
        {
            // Months is forced to 1 whenever ReturnsType is 2, so such a record counts as a single
            // month whatever its Months text holds; any other type converts Months with To<int>,
            // for example "12" becomes 12.
            return annualReturns.Select(x => new TaxInfoModel
            {
                ID = x.TransactionId,
                Months = x.ReturnsType == 2 ? 1 : x.Months.To<int>(),
                TotalIncome = x.Income.ToDecimalOrDefault(),
                TotalDeductions = x.Deductions.ToDecimalOrDefault()
            }).ToList();
        }
    }
}
