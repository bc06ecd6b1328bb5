/*
 * Represents a registered tax payer under a merchant, with personal details, contact data, an
 * address, identifiers and links to a tax agent, revenue office and state. Its collections tie the
 * payer to assessments, ledger entries, returns, deduction accounts, payment records, certificates
 * and TCC applications or reversals. Two computed properties format a display name and a one-line
 * address from the stored fields and the related Address, LGA and State.
 */
using GalriNo.Extensions;
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class TaxPayer
    {
		/// <summary>
		/// Orders the parts as last name, first name, then other names before calling ToTitleCase.
		/// A null Othernames leaves a trailing space, so "obi", "ada" and null pass "obi ada " on.
		/// </summary>
		public string PayerName => (this.LastName + " " + this.FirstName + " " + this.Othernames).ToTitleCase();
		/// <summary>
		/// Address must be set before reading this, because it is dereferenced without a null check
		/// and a null Address throws NullReferenceException; only LGA and State are null-guarded.
		/// Missing parts keep their separators: HouseNo "5", AddressLine1 "Main St", AddressLine2
		/// null, City "Ikeja" and no LGA give "5 Main St  Ikeja  ". Unlike PayerName, the result is
		/// not passed to ToTitleCase.
		/// </summary>
		public string PayerAddress =>
			this.Address.HouseNo + " "
			+ this.Address.AddressLine1 + " "
			+ this.Address.AddressLine2 + " "
			+ this.Address.City + " "
			+ this.Address.LGA?.LgaName + " "
			+ this.Address.LGA?.State?.StateName;

		/// <summary>
		/// Each collection starts as an empty set. Single references such as Address, Merchant,
		/// Gender and HighNetWorthEnumeration are left null until assigned.
		/// </summary>
		public TaxPayer()
        {
            Assessments = new HashSet<Assessment>();
            GeneralLedgers = new HashSet<GeneralLedger>();
            TaxPayerAnnualReturns = new HashSet<TaxPayerAnnualReturn>();
            PlatformUserRelations = new HashSet<PlatformUserRelation>();
            PaymentNormalisations = new HashSet<PaymentNormalisation>();
            TaxPaymentAssessments = new HashSet<TaxPaymentAssessment>();
            EmployeeAnnualReturns = new HashSet<EmployeeAnnualReturn>();
            EmployeeMonthlyDeductionAccounts = new HashSet<EmployeeMonthlyDeductionAccount>();
            EmployeeMonthlyReturns = new HashSet<EmployeeMonthlyReturn>();
            TaxCertificates = new HashSet<TaxCertificate>();
            TccApplications = new HashSet<TccApplication>();
            TccReversals = new HashSet<TccReversal>();
        }

        public long TaxPayerId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        /// <summary>
        /// PayerUtin, JtbUtin and FinalUTIN are separate strings, and nothing in this class derives
        /// one from another.
        /// </summary>
        public string PayerUtin { get; set; }
        public string CourtesyTitle { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Othernames { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// GenderId, MaritalStatusId, RevenueOfficeId and StateOfOrigin are nullable, so a payer
        /// can be stored without them. AddressId and MerchantId are non-nullable and read as 0
        /// until set.
        /// </summary>
        public int? GenderId { get; set; }
        public int? MaritalStatusId { get; set; }
        public string CountryCode { get; set; }
        public string Occupation { get; set; }
        public long AddressId { get; set; }
        public string PostalAddress { get; set; }
        public string JtbUtin { get; set; }
        public string StaffId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public int MerchantId { get; set; }
        public long? RevenueOfficeId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsActive { get; set; }
        public bool IsRegConfirmed { get; set; }
        public string RegMode { get; set; }
        public string EmployerName { get; set; }
        public string EmployerAddress { get; set; }
        public int? StateOfOrigin { get; set; }
        public string FinalUTIN { get; set; }

        public virtual ICollection<Assessment> Assessments { get; set; }
        public virtual ICollection<GeneralLedger> GeneralLedgers { get; set; }
        public virtual HighNetWorthEnumeration HighNetWorthEnumeration { get; set; }
        public virtual ICollection<TaxPayerAnnualReturn> TaxPayerAnnualReturns { get; set; }
        public virtual Country Country { get; set; }
        public virtual Gender Gender { get; set; }
        public virtual MaritalStatu MaritalStatu { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual RegistrationChannel RegistrationChannel { get; set; }
        public virtual RevenueOffice RevenueOffice { get; set; }
        public virtual State State { get; set; }
        public virtual ICollection<PlatformUserRelation> PlatformUserRelations { get; set; }
        public virtual ICollection<PaymentNormalisation> PaymentNormalisations { get; set; }
        public virtual ICollection<TaxPaymentAssessment> TaxPaymentAssessments { get; set; }
        public virtual ICollection<EmployeeAnnualReturn> EmployeeAnnualReturns { get; set; }
        public virtual ICollection<EmployeeMonthlyDeductionAccount> EmployeeMonthlyDeductionAccounts { get; set; }
        public virtual ICollection<EmployeeMonthlyReturn> EmployeeMonthlyReturns { get; set; }
        public virtual Address Address { get; set; }
        public virtual TaxAgent TaxAgent { get; set; }
        public virtual ICollection<TaxCertificate> TaxCertificates { get; set; }
        public virtual TaxPayerBiometric TaxPayerBiometric { get; set; }
        public virtual ICollection<TccApplication> TccApplications { get; set; }
        public virtual ICollection<TccReversal> TccReversals { get; set; }
    }
}
