/*
 * Holds one employee's annual return row for a tax agent, period and year: its income, deduction,
 * relief and tax amounts, approval counters and soft-delete fields. Its per-type item amounts hang
 * off it as EmployeeAnnualReturnsItem rows linked by EmployeeReturnsId. PayerName joins Surname
 * and Othernames and passes the result through the ToTitleCase extension.
 */
using System;
using System.Collections.Generic;
using GalriNo.Extensions;

namespace CyveNo.Data
{
    public partial class EmployeeAnnualReturn
    {
        public EmployeeAnnualReturn()
        {
            // The items collection starts empty rather than null, so callers can add items to a
            // new return straight away.
            this.EmployeeAnnualReturnsItems = new HashSet<EmployeeAnnualReturnsItem>();
        }

        public long EmployeeReturnsId { get; set; }
        public int MerchantId { get; set; }
        public int PeriodID { get; set; }
        public int Year { get; set; }
        public int Months { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string Utin { get; set; }
        public string StaffId { get; set; }
        public string Surname { get; set; }
        public string Othernames { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal TotalDeductions { get; set; }
        public decimal Reliefs { get; set; }
        public decimal TaxDeducted { get; set; }
        public decimal TaxPayable { get; set; }
        /// <summary>
        /// NetTax is nullable, unlike the other amount fields, so a row can exist with no net tax
        /// figure.
        /// </summary>
        public Nullable<decimal> NetTax { get; set; }
        public System.Guid TransactionId { get; set; }
        public string BatchId { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public string RegMode { get; set; }
        public int ReturnsClass { get; set; }
        public int MaxApprovalCount { get; set; }
        public int ApprovalCount { get; set; }
        public Nullable<bool> IsValidated { get; set; }
        public Nullable<bool> IsApproved { get; set; }
        /// <summary>
        /// ReversedEmployeeAnnualReturns looks up returns with IsDeleted == false; DeletedBy and
        /// DeletedDate go with this flag.
        /// </summary>
        public bool IsDeleted { get; set; }
        public string DeletedBy { get; set; }
        public Nullable<System.DateTime> DeletedDate { get; set; }

        /// <summary>
        /// A null Surname or Othernames joins as an empty string, so the name can carry an outer
        /// space before title-casing.
        /// </summary>
        public string PayerName => (Surname + " " + Othernames).ToTitleCase();

        public virtual TaxAgent TaxAgent { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
        public virtual ICollection<EmployeeAnnualReturnsItem> EmployeeAnnualReturnsItems { get; set; }
    }
}
