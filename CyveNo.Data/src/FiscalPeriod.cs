/*
 * Describes one fiscal period: start and end dates, a month count, a tax year and name, and open,
 * default and active flags. It is the shared parent for assessments, annual and monthly returns,
 * remittance uploads, deduction accounts, approvals, tax certificates and TCC applications, each
 * reached through its own collection. No property here checks or updates another.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class FiscalPeriod
    {
        /// <summary>
        /// Every collection is created empty here, so code can call Add on a fresh period at once.
        /// The public setters still let a caller replace any collection with null later.
        /// </summary>
        public FiscalPeriod()
        {
            AssessmentDetails = new HashSet<AssessmentDetail>();
            Assessments = new HashSet<Assessment>();
            TaxPayerAnnualReturns = new HashSet<TaxPayerAnnualReturn>();
            AnnualRemittanceUploads = new HashSet<AnnualRemittanceUpload>();
            EmployeeAnnualReturns = new HashSet<EmployeeAnnualReturn>();
            EmployeeAnnualReturnsTemps = new HashSet<EmployeeAnnualReturnsTemp>();
            EmployeeAnnualReturnsTempSummaries = new HashSet<EmployeeAnnualReturnsTempSummary>();
            EmployeeMonthlyDeductionAccounts = new HashSet<EmployeeMonthlyDeductionAccount>();
            EmployeeMonthlyReturns = new HashSet<EmployeeMonthlyReturn>();
            EmployeeReturnsApprovals = new HashSet<EmployeeReturnsApproval>();
            MonthlyDeductionReturns = new HashSet<MonthlyDeductionReturn>();
            TaxCertificates = new HashSet<TaxCertificate>();
            TaxPaymentAssessments = new HashSet<TaxPaymentAssessment>();
            TccApplications = new HashSet<TccApplication>();
        }

        public int PeriodID { get; set; }
        public DateTime StartPeriod { get; set; }
        public DateTime EndPeriod { get; set; }
        /// <summary>
        /// Months is a plain stored value. Nothing here derives it from StartPeriod and EndPeriod,
        /// so changing the dates leaves it as it was.
        /// </summary>
        public int Months { get; set; }
        /// <summary>
        /// IsDefault, IsOpen and IsActive are independent booleans. This class does not stop
        /// several periods from being default or open at the same time.
        /// </summary>
        public bool IsDefault { get; set; }
        public bool IsOpen { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// TaxYear is stored apart from the dates, so nothing here makes it match the year of
        /// StartPeriod or EndPeriod.
        /// </summary>
        public int TaxYear { get; set; }
        public string PeriodName { get; set; }
        public DateTime DateCreated { get; set; }

        public virtual ICollection<AssessmentDetail> AssessmentDetails { get; set; }
        public virtual ICollection<Assessment> Assessments { get; set; }
        public virtual ICollection<TaxPayerAnnualReturn> TaxPayerAnnualReturns { get; set; }
        public virtual ICollection<AnnualRemittanceUpload> AnnualRemittanceUploads { get; set; }
        public virtual ICollection<EmployeeAnnualReturn> EmployeeAnnualReturns { get; set; }
        public virtual ICollection<EmployeeAnnualReturnsTemp> EmployeeAnnualReturnsTemps { get; set; }
        public virtual ICollection<EmployeeAnnualReturnsTempSummary> EmployeeAnnualReturnsTempSummaries { get; set; }
        public virtual ICollection<EmployeeMonthlyDeductionAccount> EmployeeMonthlyDeductionAccounts { get; set; }
        public virtual ICollection<EmployeeMonthlyReturn> EmployeeMonthlyReturns { get; set; }
        public virtual ICollection<EmployeeReturnsApproval> EmployeeReturnsApprovals { get; set; }
        public virtual ICollection<MonthlyDeductionReturn> MonthlyDeductionReturns { get; set; }
        public virtual ICollection<TaxCertificate> TaxCertificates { get; set; }
        public virtual ICollection<TaxPaymentAssessment> TaxPaymentAssessments { get; set; }
        public virtual ICollection<TccApplication> TccApplications { get; set; }
    }
}
