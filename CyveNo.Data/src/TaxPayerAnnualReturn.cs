/*
 * Stores a taxpayer's annual return, keyed by the caller-assigned string PayerReturnsId. It holds
 * the return's money totals, approval counters, validation and approval flags, and deletion
 * fields. It links to a merchant, fiscal period, taxpayer and registration channel.
 */
namespace CyveNo.Data
{
    using System;

    public class TaxPayerAnnualReturn
    {
        public string PayerReturnsId { get; set; }
        public int MerchantId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public int Year { get; set; }
        /// <summary>
        /// The money columns are stored as given; this class derives none of GrossIncome, reliefs,
        /// deductions, TaxableIncome, TaxPayable, TaxCredit or NetPayable from the others.
        /// </summary>
        public decimal GrossIncome { get; set; }
        public decimal TotalReliefs { get; set; }
        public decimal TotalDeductions { get; set; }
        public decimal TaxableIncome { get; set; }
        public decimal TaxPayable { get; set; }
        public decimal TaxCredit { get; set; }
        public decimal NetPayable { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.Guid TransactionId { get; set; }
        public int MaxApprovalCount { get; set; }
        public int ApprovalCount { get; set; }
        public Nullable<bool> IsValidated { get; set; }
        public Nullable<bool> IsApproved { get; set; }
        public bool IsDeleted { get; set; }
        public string DeletedBy { get; set; }
        public Nullable<System.DateTime> DeletedDate { get; set; }
        /// <summary>
        /// Foreign key to RegistrationChannel, whose key is also RegMode, so EF links the two by
        /// name.
        /// </summary>
        public string RegMode { get; set; }
        public virtual FiscalPeriod FiscalPeriod { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual RegistrationChannel RegistrationChannel { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
    }
}
