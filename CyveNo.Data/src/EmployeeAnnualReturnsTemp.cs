/*
 * Holds one staging row of an employee annual return, linked to an
 * EmployeeAnnualReturnsTempSummary by EmployeeTempSummaryId. Most amounts are kept as raw strings,
 * and TaxPayable alone is a nullable decimal, so any numeric conversion happens outside this
 * class.
 */
using System;

namespace CyveNo.Data
{
    public partial class EmployeeAnnualReturnsTemp
    {
        public long EmployeeTempId { get; set; }
        public long EmployeeTempSummaryId { get; set; }
        public int MerchantId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public string Period { get; set; }
        public int Year { get; set; }
        public string BatchId { get; set; }
        public string Utin { get; set; }
        public string StaffId { get; set; }
        public string Surname { get; set; }
        public string Othernames { get; set; }
        /// <summary>
        /// Months and the amount fields below are strings here but int and decimal on
        /// EmployeeAnnualReturn, so moving a row across needs parsing that can fail.
        /// </summary>
        public string Months { get; set; }
        public string Income { get; set; }
        public string BenefitInKind { get; set; }
        public string Pension { get; set; }
        public string HealthInsurance { get; set; }
        public string HousingFund { get; set; }
        public string LifeAssurance { get; set; }
        public string TaxDeducted { get; set; }
        public string Deductions { get; set; }
        public string Reliefs { get; set; }
        public Nullable<decimal> TaxPayable { get; set; }
        public System.Guid TransactionId { get; set; }
        public int ReturnsType { get; set; }
        public int ReturnsClass { get; set; }
        public string RegMode { get; set; }
        /// <summary>
        /// ResponseStatus and ResponseMessage hold a per-row outcome flag and its text.
        /// </summary>
        public bool ResponseStatus { get; set; }
        public string ResponseMessage { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }
    }
}
