/*
 * Holds a registered tax agent: its reference number, name, identifiers, contact details, type,
 * merchant, address and revenue office. It also gathers the payments, returns, ledger entries, tax
 * payers and contact persons tied to that agent. Six single references and thirteen collections
 * hang off each instance.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class TaxAgent
    {
        /// <summary>
        /// Starts all thirteen collections as empty HashSets, so new returns, ledger rows or
        /// contacts can be added without a null check; the six single references stay null until
        /// assigned.
        /// </summary>
        public TaxAgent()
        {
            this.PlatformUserRelations = new HashSet<PlatformUserRelation>();
            this.PaymentNormalisations = new HashSet<PaymentNormalisation>();
            this.AnnualRemittanceUploads = new HashSet<AnnualRemittanceUpload>();
            this.EmployeeAnnualReturns = new HashSet<EmployeeAnnualReturn>();
            this.EmployeeAnnualReturnsTemps = new HashSet<EmployeeAnnualReturnsTemp>();
            this.EmployeeAnnualReturnsTempSummaries = new HashSet<EmployeeAnnualReturnsTempSummary>();
            this.EmployeeMonthlyDeductionAccounts = new HashSet<EmployeeMonthlyDeductionAccount>();
            this.EmployeeMonthlyReturns = new HashSet<EmployeeMonthlyReturn>();
            this.EmployeeReturnsApprovals = new HashSet<EmployeeReturnsApproval>();
            this.MonthlyDeductionReturns = new HashSet<MonthlyDeductionReturn>();
            this.TaxAgentLedgers = new HashSet<TaxAgentLedger>();
            this.TaxPayers = new HashSet<TaxPayer>();
            this.ContactPersons = new HashSet<ContactPerson>();
        }

        public long TaxAgentId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentName { get; set; }
        /// <summary>
        /// TaxAgentUtin, JtbUtin and FinalUTIN are three separate strings; nothing here derives
        /// FinalUTIN from the other two.
        /// </summary>
        public string TaxAgentUtin { get; set; }
        public Nullable<System.DateTime> RegistrationDate { get; set; }
        public string RegistrationNo { get; set; }
        public string OfficeLandLine { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public string AgentTypeCode { get; set; }
        /// <summary>
        /// AddressId and MerchantId are non-nullable and default to 0, while BusinessTypeId and
        /// RevenueOfficeId may be null. Each id is stored apart from its navigation reference, so
        /// setting one leaves the other as it was.
        /// </summary>
        public long AddressId { get; set; }
        public int MerchantId { get; set; }
        /// <summary>
        /// IsActive defaults to false, and an unassigned CreatedDate is DateTime.MinValue.
        /// </summary>
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<int> BusinessTypeId { get; set; }
        public Nullable<long> RevenueOfficeId { get; set; }
        /// <summary>
        /// RegMode and AgentTypeCode are plain strings kept beside the RegistrationChannel and
        /// TaxAgentType references.
        /// </summary>
        public string RegMode { get; set; }
        public string JtbUtin { get; set; }
        public string FinalUTIN { get; set; }

        public virtual BusinessType BusinessType { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual RegistrationChannel RegistrationChannel { get; set; }
        public virtual RevenueOffice RevenueOffice { get; set; }
        public virtual TaxAgentType TaxAgentType { get; set; }
        /// <summary>
        /// PlatformUserRelation, PaymentNormalisation, MonthlyDeductionReturn and TaxAgentLedger
        /// each hold a TaxAgent reference back to this type.
        /// </summary>
        public virtual ICollection<PlatformUserRelation> PlatformUserRelations { get; set; }
        public virtual ICollection<PaymentNormalisation> PaymentNormalisations { get; set; }
        public virtual ICollection<AnnualRemittanceUpload> AnnualRemittanceUploads { get; set; }
        public virtual ICollection<EmployeeAnnualReturn> EmployeeAnnualReturns { get; set; }
        public virtual ICollection<EmployeeAnnualReturnsTemp> EmployeeAnnualReturnsTemps { get; set; }
        public virtual ICollection<EmployeeAnnualReturnsTempSummary> EmployeeAnnualReturnsTempSummaries { get; set; }
        public virtual ICollection<EmployeeMonthlyDeductionAccount> EmployeeMonthlyDeductionAccounts { get; set; }
        public virtual ICollection<EmployeeMonthlyReturn> EmployeeMonthlyReturns { get; set; }
        public virtual ICollection<EmployeeReturnsApproval> EmployeeReturnsApprovals { get; set; }
        public virtual ICollection<MonthlyDeductionReturn> MonthlyDeductionReturns { get; set; }
        public virtual ICollection<TaxAgentLedger> TaxAgentLedgers { get; set; }
        public virtual Address Address { get; set; }
        public virtual ICollection<TaxPayer> TaxPayers { get; set; }
        public virtual ICollection<ContactPerson> ContactPersons { get; set; }
    }
}
