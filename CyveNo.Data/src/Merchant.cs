/*
 * Represents a merchant, the owner that many other records hang from. Tax payers, platform users,
 * revenue offices, tax agents, ledgers, returns, assessments, certificates and TCC rows each reach
 * it through a collection here. Besides its name, code and contact details, it carries flags for
 * being active, for user-platform relations and for requiring an account balance. Mail and general
 * settings are single references, while local settings form a collection of MerchantLocalSetting
 * rows.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class Merchant
    {
        /// <summary>
        /// The constructor creates each of the twenty collections as an empty set, so code can add
        /// to or enumerate them on a new merchant without a null check. MerchantMailSetting and
        /// MerchantSetting are not set here and stay null until assigned.
        /// </summary>
        public Merchant()
        {
            Assessments = new HashSet<Assessment>();
            GeneralLedgers = new HashSet<GeneralLedger>();
            TaxPayerAnnualReturns = new HashSet<TaxPayerAnnualReturn>();
            TaxPayerReturnsItems = new HashSet<TaxPayerReturnsItem>();
            EmployeeAnnualReturns = new HashSet<EmployeeAnnualReturn>();
            EmployeeAnnualReturnsTemps = new HashSet<EmployeeAnnualReturnsTemp>();
            EmployeeMonthlyDeductionAccounts = new HashSet<EmployeeMonthlyDeductionAccount>();
            EmployeeMonthlyReturns = new HashSet<EmployeeMonthlyReturn>();
            MerchantLocalSettings = new HashSet<MerchantLocalSetting>();
            PaymentNormalisations = new HashSet<PaymentNormalisation>();
            PlatformUsers = new HashSet<PlatformUser>();
            RevenueOffices = new HashSet<RevenueOffice>();
            TaxAgents = new HashSet<TaxAgent>();
            TaxAgentLedgers = new HashSet<TaxAgentLedger>();
            TaxCertificates = new HashSet<TaxCertificate>();
            TaxCertificateSignatories = new HashSet<TaxCertificateSignatory>();
            TaxPayers = new HashSet<TaxPayer>();
            TccApplications = new HashSet<TccApplication>();
            TccApprovalDetails = new HashSet<TccApprovalDetail>();
            TccReversals = new HashSet<TccReversal>();
        }

        public int MerchantId { get; set; }
        public string MerchantName { get; set; }
        /// <summary>
        /// MerchantCode, PhoneNumber and EmailAddress are free strings with no format or presence
        /// check in this class.
        /// </summary>
        public string MerchantCode { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// IsUserPlatformRelations and IsAccountBalanceRequired are plain stored flags. Nothing in
        /// this class reads them or ties them to other properties.
        /// </summary>
        public bool IsUserPlatformRelations { get; set; }
        public bool IsAccountBalanceRequired { get; set; }

        public virtual ICollection<Assessment> Assessments { get; set; }
        public virtual ICollection<GeneralLedger> GeneralLedgers { get; set; }
        public virtual ICollection<TaxPayerAnnualReturn> TaxPayerAnnualReturns { get; set; }
        public virtual ICollection<TaxPayerReturnsItem> TaxPayerReturnsItems { get; set; }
        public virtual ICollection<EmployeeAnnualReturn> EmployeeAnnualReturns { get; set; }
        public virtual ICollection<EmployeeAnnualReturnsTemp> EmployeeAnnualReturnsTemps { get; set; }
        public virtual ICollection<EmployeeMonthlyDeductionAccount> EmployeeMonthlyDeductionAccounts { get; set; }
        public virtual ICollection<EmployeeMonthlyReturn> EmployeeMonthlyReturns { get; set; }
        /// <summary>
        /// A merchant can hold many local setting rows, each with its own SettingTypeCode. Mail and
        /// general settings allow only one object each.
        /// </summary>
        public virtual ICollection<MerchantLocalSetting> MerchantLocalSettings { get; set; }
        public virtual MerchantMailSetting MerchantMailSetting { get; set; }
        public virtual MerchantSetting MerchantSetting { get; set; }
        public virtual ICollection<PaymentNormalisation> PaymentNormalisations { get; set; }
        public virtual ICollection<PlatformUser> PlatformUsers { get; set; }
        public virtual ICollection<RevenueOffice> RevenueOffices { get; set; }
        public virtual ICollection<TaxAgent> TaxAgents { get; set; }
        public virtual ICollection<TaxAgentLedger> TaxAgentLedgers { get; set; }
        public virtual ICollection<TaxCertificate> TaxCertificates { get; set; }
        public virtual ICollection<TaxCertificateSignatory> TaxCertificateSignatories { get; set; }
        public virtual ICollection<TaxPayer> TaxPayers { get; set; }
        public virtual ICollection<TccApplication> TccApplications { get; set; }
        public virtual ICollection<TccApprovalDetail> TccApprovalDetails { get; set; }
        public virtual ICollection<TccReversal> TccReversals { get; set; }
    }
}
